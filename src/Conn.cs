/*
 * Wraps one OLE DB connection to an Access database and runs SQL text or stored procedures over
 * it. The plain query methods each run the same cycle: OpenConn, build an OleDbCommand, execute,
 * CloseConn, so every call stands alone and returns detached results. The GetReader overloads skip
 * the close and leave the connection open. A transaction needs this order: BeginTransaction, then
 * any ExecuteTransaction, ExecuteTransactionScalar or getDataTableCommand calls, then Commit or
 * Rollback. These calls share one lazily created command in _transCommand and never open or close
 * the connection themselves.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;

namespace belroren.Data
{
	/// <summary>
	/// 数据操作类,ACCESS数据库
	/// </summary>
	public class Conn 
	{
		private OleDbConnection _conn;
		/// <summary>
		/// Holds the open state only as OpenConn and CloseConn set it, not the connection's own
		/// State; both check it, so a repeated open or close does nothing.
		/// </summary>
		private bool _connected = false;
		private IDbTransaction _transaction = null;
		/// <summary>
		/// One command reused by every transactional call; it is created on first use, bound to
		/// _transaction, and disposed by Commit or Rollback.
		/// </summary>
		private IDbCommand _transCommand = null;
		public Conn()
		{
			// Reads the static CurrenConnectionStrings at construction, so assigning it later
			// affects only Conn objects created afterwards.
			_conn = new OleDbConnection(CurrenConnectionStrings);
		}
		public Conn(string connstr)
		{
			_conn = new OleDbConnection(connstr);
		}

		public bool Connected
		{
			get
			{
				return _connected;
			}
		}
        
		/// <summary>
		/// Points the Jet 4.0 OLE DB provider at the file data.db in the folder the executable
		/// started from.
		/// </summary>
		private static string ConnectionStrings
		{
			get
			{
				//取应用的物理路径	
				return "Provider=Microsoft.Jet.OLEDB.4.0;Data Source="+Application.StartupPath+"\\data.db";
			}
		}

		/// <summary>
		/// Initialized once from ConnectionStrings when the type is first used; assigning another
		/// string here redirects the default constructor.
		/// </summary>
		public static string CurrenConnectionStrings = ConnectionStrings;
		/// <summary>
		/// Prepended to table names by DB_MainOrdersDetail; it is empty by default.
		/// </summary>
		public static string AppPrefix = "";
		/// <summary>
		/// Each of these holds a single letter wrapped in single quotes, ready to be concatenated
		/// into SQL text as a string literal.
		/// </summary>
		public static readonly string yy = "'y'";
		public static readonly string MM = "'M'";
		public static readonly string dd = "'d'";
		public static readonly string hh = "'h'";
		public static readonly string mm = "'m'";
		public static readonly string ss = "'s'";

		/// <summary>
		/// 打开连接并储存至_conn
		/// </summary>
		public void OpenConn()
		{
			if (!_connected)
			{
				try
				{
					_conn.Open();
					_connected = true;
				}
				catch(Exception ee)
				{
					// The caught exception is not attached to the new one; only its message text
					// is appended.
					throw new Exception("数据库连接失败..."+ee.Message);
				}
			}
		}

		/// <summary>
		/// 关闭连接
		/// </summary>
		public void CloseConn()
		{
			if (_connected)
			{
				try
				{
					_conn.Close();
					_connected = false;
				}
				catch
				{
					// Any close failure becomes this fixed message, and _connected stays true
					// because the assignment above was skipped.
					throw new Exception("数据库关闭失败！");
				}
			}
		}


		public  int ExecuteCount(string sql) 
		{
			OpenConn();
			OleDbCommand cmd = new OleDbCommand(sql, _conn);
			cmd.CommandTimeout=90;
			// A null result (no row) converts to 0, so "no row" and an ID of 0 look the same to
			// callers; a DBNull result throws.
			int myresult = Convert.ToInt32(cmd.ExecuteScalar());
			CloseConn();
			return myresult;
		}
		public  int Execute(string sql) 
		{
			OpenConn();
			OleDbCommand cmd = new OleDbCommand(sql, _conn);
			cmd.CommandTimeout=90;
			int myresult = 0;

			try
			{
				myresult = cmd.ExecuteNonQuery();
			}
			catch(Exception ex)
			{

				// Closes before rethrowing, so a failed statement does not leave the connection
				// flagged open for the next call.
				CloseConn();
				throw ex;
			}
			CloseConn();
			return myresult;
		}

		public  DataTable GetDataTable(string sql) 
		{
			OpenConn();
			OleDbCommand cmd = new OleDbCommand(sql, _conn);
			cmd.CommandTimeout=90;
			DataTable myDataTable = new DataTable();
			System.Data.Common.DbDataAdapter adapter= new OleDbDataAdapter(cmd);
			adapter.Fill(myDataTable);
			CloseConn();
			return myDataTable;
		}
        
		public  DataSet GetDataSet(string sql)
		{
			OpenConn();
			OleDbCommand cmd = new OleDbCommand(sql,_conn);
			cmd.CommandTimeout=90;
			OleDbDataAdapter adapter= new OleDbDataAdapter(cmd);
			DataSet myDataset=new DataSet();
			adapter.Fill(myDataset);
			CloseConn();
			return myDataset;
		}
		public  object GetScalar(string sql) 
		{			
			OpenConn();
			OleDbCommand cmd = new OleDbCommand(sql, _conn);
			cmd.CommandTimeout=90;
			// Returns the raw first column of the first row, with nothing converted as
			// ExecuteCount does: null when there is no row, DBNull when the value is null.
			object myobj=cmd.ExecuteScalar();
			CloseConn();			
			return myobj;
		}
        public  IDataReader GetReader(string sql)
		{
			OpenConn();
			IDbCommand cmd = new OleDbCommand(sql, _conn);
			cmd.CommandTimeout=90;

			// The connection stays open for the reader; the next call on this Conn closes it.
			return cmd.ExecuteReader();
			
		}

		
		/// <summary>
		/// A call with only a string binds to Execute(sql). Parameters typed IDbDataParameter, as
		/// CreateParameter returns them, bind to the text overload further down. Only arguments
		/// typed OleDbParameter reach this stored procedure version, and the same holds for
		/// GetScalar, GetReader and GetDataTable.
		/// </summary>
		public  int Execute(string procName, params OleDbParameter[] parameters)
		{
			OpenConn();
			OleDbCommand cmd = new OleDbCommand(procName, _conn);
			cmd.CommandTimeout=90;
			cmd.CommandType = CommandType.StoredProcedure;
			foreach(OleDbParameter p in parameters)
				cmd.Parameters.Add(p);
			int myresult = cmd.ExecuteNonQuery();
			CloseConn();
			return myresult;
		}

		/// <summary>
		/// Execute a stored procedure, return a object
		/// </summary>
		/// <param name="procName">procedureName</param>
		/// <param name="parameters">parms</param>
		/// <returns>object</returns>
		public  object GetScalar(string procName, params OleDbParameter[] parameters)
		{
			OpenConn();
			OleDbCommand cmd = new OleDbCommand(procName, _conn);
			cmd.CommandTimeout=90;
			cmd.CommandType = CommandType.StoredProcedure;
			foreach(OleDbParameter p in parameters)
				cmd.Parameters.Add(p);
			object myobj=cmd.ExecuteScalar();
			CloseConn();		
			return myobj;
		}
		/// <summary>
		/// 返回数据阅读器
		/// </summary>
		public  IDataReader GetReader(string procName, params OleDbParameter[] parameters) 
		{
			OpenConn();
			IDbCommand cmd = new OleDbCommand(procName, _conn);
			cmd.CommandTimeout=90;
			cmd.CommandType = CommandType.StoredProcedure;
			foreach(OleDbParameter p in parameters)
				cmd.Parameters.Add(p);
			return cmd.ExecuteReader();
		}
		/// <summary>
		/// Execute a stored procedure,return a DataTable
		/// </summary>
		/// <param name="procName">procedureName</param>
		/// <param name="parameters">parms</param>
		/// <returns>data Table</returns>
		public  DataTable GetDataTable(string procName, params OleDbParameter[] parameters)
		{
			OpenConn();
			OleDbDataAdapter adapter= new OleDbDataAdapter(procName, _conn);
			// This adapter's select command keeps the provider's default timeout; only commands
			// built directly with new OleDbCommand get 90 seconds.
			adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
			foreach(OleDbParameter p in parameters)
				adapter.SelectCommand.Parameters.Add(p);
			DataTable myTable = new DataTable();
			adapter.Fill(myTable);
			CloseConn();
			return myTable;
		}
		/// <summary>
		/// 参数化命令语句
		/// </summary>
		public  int ExecuteCount(string sql, params IDbDataParameter[] parameters) 
		{
			OpenConn();
			OleDbCommand cmd = new OleDbCommand(sql, _conn);
			cmd.CommandTimeout=90;

			
			// OLE DB binds parameters by position, not by name, so the array order must match the
			// order of the placeholders in the SQL text.
			for(int index=0;index<parameters.Length;index++)
			{
				cmd.Parameters.Add(parameters[index]);
			}
			int myresult = Convert.ToInt32(cmd.ExecuteScalar());
			CloseConn();
			return myresult;
		}
		/// <summary>
		/// 参数化命令语句
		/// </summary>
		public  int Execute(string commandText, params IDbDataParameter[] parameters)
		{
			OpenConn();
			OleDbCommand cmd = new OleDbCommand(commandText, _conn);
			cmd.CommandTimeout=90;

			for(int index=0;index<parameters.Length;index++)
			{
				cmd.Parameters.Add(parameters[index]);
			}
			int myresult;
			// The finally keeps _connected in step with the connection whether or not the
			// statement throws.
			try
			{
				myresult = cmd.ExecuteNonQuery();
			}
			finally
			{
				CloseConn();
			}
			return myresult;
		}
		/// <summary>
		/// 参数化命令语句
		/// </summary>
		public  DataTable GetDataTable(string commandText, params IDbDataParameter[] parameters)
		{
			OpenConn();
			OleDbDataAdapter adapter= new OleDbDataAdapter(commandText, _conn);
			foreach(IDbDataParameter p in parameters)
				adapter.SelectCommand.Parameters.Add(p);
			DataTable myTable = new DataTable();
			adapter.Fill(myTable);
			CloseConn();
			return myTable;
		}
		/// <summary>
		/// 参数化命令语句
		/// </summary>
		public  object GetScalar(string commandText, params IDbDataParameter[] parameters) 
		{
			OpenConn();
			OleDbCommand cmd = new OleDbCommand(commandText, _conn);
			cmd.CommandTimeout=90;
			foreach(IDbDataParameter p in parameters)
				cmd.Parameters.Add(p);
			object myobj=cmd.ExecuteScalar();
			CloseConn();
			return myobj;
		}
		/// <summary>
		/// 参数化命令语句
		/// </summary>
		public  IDataReader GetReader(string commandText, params IDbDataParameter[] parameters) 
		{
			OpenConn();
			IDbCommand cmd = new OleDbCommand(commandText, _conn);
			cmd.CommandTimeout=90;
			for(int index=0;index<parameters.Length;index++)
			{
				cmd.Parameters.Add(parameters[index]);
			}
			return cmd.ExecuteReader();
			
		}
		/// <summary>
		/// create a parameter
		/// </summary>
		public  IDbDataParameter CreateParameter(string parameterName, DbType dbType, Object value)
		{
			// The provider maps the DbType set here onto the matching OleDbType; the name only
			// labels the parameter, since binding is positional.
			OleDbParameter myparm = new OleDbParameter();
			myparm.ParameterName=parameterName;
			myparm.DbType=dbType;
			myparm.Value=value;
			return myparm;
		}


		/// <summary>
		/// 用于事务类
		/// </summary>
		public IDbTransaction m_transaction
		{
			get
			{
				return _transaction;
			}
		}
		/// <summary>
		/// 用于TransactionBegin and TransactioExecute
		/// </summary>
		public IDbCommand m_transCommand
		{
			get
			{
				return _transCommand;
			}
		}

		/// <summary>
		/// Begins the transaction.
		/// </summary>
		public  void BeginTransaction()
		{
			OpenConn();
			// The connection stays open until Commit or Rollback closes it. A plain query method
			// called in between would close it, because CloseConn sees _connected as true.
			_transaction=_conn.BeginTransaction();
		}
		/// <summary>
		/// Commits the transaction.
		/// </summary>
		public void Commit()
		{
			// Requires BeginTransaction first, since _transaction is null until then. The finished
			// transaction object is kept and replaced by the next BeginTransaction.
			_transaction.Commit();
			if(_transCommand!=null)
			{
				_transCommand.Dispose();
				_transCommand=null;
			}
			CloseConn();
				
		}
		/// <summary>
		/// RollBack the transaction.
		/// </summary>
		public  void Rollback()
		{
			// Dropping the shared command lets the next transaction create a fresh one bound to
			// its own transaction.
			_transaction.Rollback();
			if(_transCommand!=null)
			{
				_transCommand.Dispose();
				_transCommand=null;
			}
			CloseConn();
		}

		/// <summary>
		/// 执行一条命令语句
		/// </summary>
		public  void ExecuteTransaction(string commandText)
		{			
			// The command is bound to _transaction only at creation, and later calls just swap
			// CommandText. Parameters left by an earlier parameterized call are not cleared here
			// and stay attached.
			if(null==_transCommand)
			{
				_transCommand=new OleDbCommand(commandText, _conn);
				_transCommand.Transaction=_transaction;
			}
			else
			{
				_transCommand.CommandText=commandText;
			}
			_transCommand.ExecuteNonQuery();
		}

		/// <summary>
		/// 使用参数，执行一条命令语句
		/// </summary>
		public  void ExecuteTransaction(string commandText,params IDbDataParameter[] parameters)
		{
			if(null==_transCommand)
			{
				_transCommand=new OleDbCommand(commandText, _conn);
				_transCommand.Transaction=_transaction;
			}
			else
			{
				_transCommand.CommandText=commandText;
			}
			// The command is shared, so without this the previous statement's parameters would be
			// bound ahead of the new ones.
			_transCommand.Parameters.Clear();
			for(int i=0;i<parameters.Length;i++)
			{
				_transCommand.Parameters.Add(parameters[i]);
			}
			_transCommand.ExecuteNonQuery();

		}
		/// <summary>
		/// 执行一条返回第一条记录第一列的命令语句
		/// </summary>
		public  object ExecuteTransactionScalar(string commandText)
		{
			if(null==_transCommand)
			{
				_transCommand=new OleDbCommand(commandText, _conn);
				_transCommand.Transaction=_transaction;
			}
			else
			{
				_transCommand.CommandText=commandText;
			}
			return _transCommand.ExecuteScalar();
		}
		/// <summary>
		/// 使用参数，执行一条返回第一条记录第一列的命令语句
		/// </summary>
		public  object ExecuteTransactionScalar(string commandText,params IDbDataParameter[] parameters)
		{
			if(null==_transCommand)
			{
				_transCommand=new OleDbCommand(commandText, _conn);
				_transCommand.Transaction=_transaction;
			}
			else
			{
				_transCommand.CommandText=commandText;
			}
			_transCommand.Parameters.Clear();
			for(int i=0;i<parameters.Length;i++)
			{
				_transCommand.Parameters.Add(parameters[i]);
			}
			return _transCommand.ExecuteScalar();
		}

		public  DataTable getDataTableCommand(string sql) 
		{
			// Reads inside the current transaction without opening or closing the connection, so
			// BeginTransaction must already have run.
			if(null==_transCommand)
			{
				_transCommand=new OleDbCommand(sql, _conn);
				_transCommand.Transaction=_transaction;
			}
			else
			{
				_transCommand.CommandText=sql;

			}
			DataTable myDataTable = new DataTable();		
			// The cast holds because _transCommand is only ever assigned an OleDbCommand.
			System.Data.Common.DbDataAdapter adapter= new OleDbDataAdapter((OleDbCommand)_transCommand);
			adapter.Fill(myDataTable);	
				
			return myDataTable;
		}
		
		
	}
}
