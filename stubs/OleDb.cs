// Stand-in for the Jet OLE DB provider, not Microsoft's System.Data.OleDb: the classes and
// members that Conn calls, handing the work to SQLite through Mono.Data.Sqlite. The Jet SQL
// forms the DB_* classes use are rewritten to SQLite's, and parameters bind by position.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public class OleDbConnection
	{
		internal readonly SqliteConnection Inner;
		private readonly string path;

		static OleDbConnection()
		{
			SqliteFunction.RegisterFunction(typeof(DateDiffFunction));
		}

		public OleDbConnection(string connectionString)
		{
			Match m = Regex.Match(connectionString, @"Data Source\s*=\s*([^;]*)", RegexOptions.IgnoreCase);
			path = m.Groups[1].Value.Trim().Replace('\\', Path.DirectorySeparatorChar);
			Inner = new SqliteConnection("Data Source=" + path);
		}

		// Jet opens only a file that exists; SQLite would make an empty one.
		public void Open()
		{
			if (!File.Exists(path)) throw new FileNotFoundException("Could not find file '" + path + "'.", path);
			Inner.Open();
		}

		public void Close()
		{
			Inner.Close();
		}

		public IDbTransaction BeginTransaction()
		{
			return Inner.BeginTransaction();
		}
	}

	public class OleDbParameter : IDbDataParameter
	{
		public DbType DbType { get; set; }
		public ParameterDirection Direction { get; set; }
		public bool IsNullable { get; set; }
		public string ParameterName { get; set; }
		public string SourceColumn { get; set; }
		public DataRowVersion SourceVersion { get; set; }
		public object Value { get; set; }
		public byte Precision { get; set; }
		public byte Scale { get; set; }
		public int Size { get; set; }
	}

	public class OleDbParameterCollection : ArrayList, IDataParameterCollection
	{
		object IDataParameterCollection.this[string parameterName]
		{
			get { return this[IndexOf(parameterName)]; }
			set { this[IndexOf(parameterName)] = value; }
		}

		public bool Contains(string parameterName)
		{
			return IndexOf(parameterName) >= 0;
		}

		public int IndexOf(string parameterName)
		{
			for (int i = 0; i < Count; i++)
				if (((IDataParameter)this[i]).ParameterName == parameterName) return i;
			return -1;
		}

		public void RemoveAt(string parameterName)
		{
			RemoveAt(IndexOf(parameterName));
		}
	}

	public class OleDbCommand : IDbCommand
	{
		// A string literal, a [bracketed name], a @parameter or a '+'.
		private static readonly Regex Token = new Regex(@"'(?:[^']|'')*'|\[[^\]]*\]|@\w+|\+");
		private static readonly Regex Top = new Regex(@"^\s*SELECT\s+TOP\s+(\d+)\s", RegexOptions.IgnoreCase);
		private readonly OleDbConnection connection;

		public OleDbCommand(string commandText, OleDbConnection connection)
		{
			CommandText = commandText;
			this.connection = connection;
			Parameters = new OleDbParameterCollection();
		}

		public string CommandText { get; set; }
		public int CommandTimeout { get; set; }
		public CommandType CommandType { get; set; }
		public IDbTransaction Transaction { get; set; }
		public UpdateRowSource UpdatedRowSource { get; set; }
		public OleDbParameterCollection Parameters { get; private set; }
		IDataParameterCollection IDbCommand.Parameters { get { return Parameters; } }

		// The data adapter opens and reads through the SQLite connection itself.
		IDbConnection IDbCommand.Connection
		{
			get { return connection.Inner; }
			set { throw new NotSupportedException(); }
		}

		public int ExecuteNonQuery()
		{
			using (SqliteCommand cmd = ToSqlite()) return cmd.ExecuteNonQuery();
		}

		public object ExecuteScalar()
		{
			using (SqliteCommand cmd = ToSqlite()) return cmd.ExecuteScalar();
		}

		public IDataReader ExecuteReader()
		{
			return ToSqlite().ExecuteReader();
		}

		public IDataReader ExecuteReader(CommandBehavior behavior)
		{
			return ToSqlite().ExecuteReader(behavior);
		}

		public IDbDataParameter CreateParameter()
		{
			return new OleDbParameter();
		}

		public void Prepare()
		{
			throw new NotSupportedException();
		}

		public void Cancel()
		{
			throw new NotSupportedException();
		}

		public void Dispose()
		{
		}

		// A saved query is a view: it runs as SELECT * FROM [name]. Other text has Jet's
		// TOP n moved to LIMIT n and '+' beside a text literal made SQLite's '||'. The first
		// parameter fills the first @name, the second the next new @name, and so on.
		private SqliteCommand ToSqlite()
		{
			string sql = CommandType == CommandType.StoredProcedure ? "SELECT * FROM [" + CommandText + "]" : CommandText;
			Match top = Top.Match(sql);
			if (top.Success) sql = "SELECT " + sql.Substring(top.Length) + " LIMIT " + top.Groups[1].Value;
			List<string> names = new List<string>();
			string source = sql;
			sql = Token.Replace(source, t =>
			{
				if (t.Value == "+")
				{
					int before = t.Index - 1, after = t.Index + 1;
					while (before >= 0 && char.IsWhiteSpace(source[before])) before--;
					while (after < source.Length && char.IsWhiteSpace(source[after])) after++;
					bool text = (before >= 0 && source[before] == '\'') || (after < source.Length && source[after] == '\'');
					return text ? "||" : "+";
				}
				if (t.Value[0] == '@' && !names.Contains(t.Value)) names.Add(t.Value);
				return t.Value;
			});
			SqliteCommand cmd = connection.Inner.CreateCommand();
			cmd.CommandText = sql;
			cmd.CommandTimeout = CommandTimeout;
			cmd.Transaction = (SqliteTransaction)Transaction;
			for (int i = 0; i < names.Count && i < Parameters.Count; i++)
			{
				IDataParameter p = (IDataParameter)Parameters[i];
				cmd.Parameters.Add(new SqliteParameter(names[i], p.DbType) { Value = p.Value });
			}
			return cmd;
		}
	}

	public class OleDbDataAdapter : Common.DbDataAdapter
	{
		public OleDbDataAdapter(OleDbCommand selectCommand)
		{
			((IDbDataAdapter)this).SelectCommand = selectCommand;
		}

		public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
			: this(new OleDbCommand(selectCommandText, selectConnection))
		{
		}

		public new OleDbCommand SelectCommand
		{
			get { return (OleDbCommand)((IDbDataAdapter)this).SelectCommand; }
		}
	}

	// Jet's DateDiff(interval, date1, date2): the interval boundaries crossed from date1 to
	// date2, for the codes Conn names: 'y' and 'd' days, 'm' months, 'h' hours, 's' seconds.
	[SqliteFunction(Name = "DateDiff", Arguments = 3, FuncType = FunctionType.Scalar)]
	internal class DateDiffFunction : SqliteFunction
	{
		public override object Invoke(object[] args)
		{
			if (args[1] is DBNull || args[2] is DBNull) return DBNull.Value;
			DateTime from = Convert.ToDateTime(args[1], CultureInfo.InvariantCulture);
			DateTime to = Convert.ToDateTime(args[2], CultureInfo.InvariantCulture);
			long unit;
			switch (Convert.ToString(args[0]).ToLowerInvariant())
			{
				case "y":
				case "d": unit = TimeSpan.TicksPerDay; break;
				case "h": unit = TimeSpan.TicksPerHour; break;
				case "s": unit = TimeSpan.TicksPerSecond; break;
				case "m": return (to.Year - from.Year) * 12L + to.Month - from.Month;
				default: throw new ArgumentException("DateDiff: unknown interval " + args[0]);
			}
			return to.Ticks / unit - from.Ticks / unit;
		}
	}
}
