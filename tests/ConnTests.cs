/*
 * Checks Conn against the fresh database copy that DataTest makes for each test. The tests cover
 * which file a connection string opens and what happens when that file is missing. They also cover
 * plain and parameterised SQL through the read and write calls, saved queries run by name, and
 * transactions that commit or roll back. Several asserts read Conn.Connected afterwards, since a
 * call is expected to close the connection it opened.
 */
extern alias data;
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using belroren.Data;
using Xunit;
using OleDbParameter = data::System.Data.OleDb.OleDbParameter;

public class ConnTests : DataTest
{
	[Fact]
	public void C1_OpensTheDataFileThatTheConnectionStringNames()
	{
		// DefaultConnection was read before DataTest pointed the shared string at the copy, so
		// this is the program's own default.
		Assert.Equal("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Application.StartupPath + "\\data.db", DefaultConnection);
		string other = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
		File.Copy(DbPath, other);
		try
		{
			// Written as the default is, with a Windows backslash before the file name.
			string otherConnection = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Path.GetTempPath().TrimEnd('/') + "\\" + Path.GetFileName(other);
			Assert.Equal(1, new Conn(otherConnection).Execute("INSERT INTO Area(Title) VALUES('East')"));
			Assert.Equal(1, new Conn(otherConnection).ExecuteCount("SELECT COUNT(*) FROM Area"));
			// A plain Conn uses the shared string, which DataTest set to this test's copy; a count
			// of 0 there shows the insert reached only the other file.
			Assert.Equal(0, new Conn().ExecuteCount("SELECT COUNT(*) FROM Area"));
		}
		finally
		{
			File.Delete(other);
		}
	}

	[Fact]
	public void C1_AMissingFileFailsToOpen()
	{
		string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
		Conn conn = new Conn("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + missing);
		// Assert.Throws needs exactly Exception, not a subclass, so the open failure must be
		// wrapped.
		Exception e = Assert.Throws<Exception>(() => conn.GetDataTable("SELECT * FROM Area"));
		Assert.StartsWith("数据库连接失败...", e.Message);
		Assert.False(conn.Connected);
		// Opening checks that the file exists first, so no empty database is left behind.
		Assert.False(File.Exists(missing));
	}

	[Fact]
	public void C2_RunsSqlPlainAndWithParameters()
	{
		Conn conn = new Conn();
		Assert.Equal(1, conn.Execute("INSERT INTO Area(Title) VALUES('East')"));
		Assert.Equal(1, conn.Execute("INSERT INTO Area(Title) VALUES(@Title)", conn.CreateParameter("@Title", DbType.String, "West")));
		Assert.Equal(2, conn.ExecuteCount("SELECT COUNT(*) FROM Area"));
		Assert.Equal(1, conn.ExecuteCount("SELECT COUNT(*) FROM Area WHERE Title=@Title", conn.CreateParameter("@Title", DbType.String, "West")));
		// ID 1 holds because each test starts on an empty copy.
		Assert.Equal("East", conn.GetScalar("SELECT Title FROM Area WHERE ID=1"));
		Assert.Equal("West", conn.GetScalar("SELECT Title FROM Area WHERE ID=@ID", conn.CreateParameter("@ID", DbType.Int32, 2)));
		Assert.Equal("East,West", Column(conn.GetDataTable("SELECT Title FROM Area ORDER BY ID"), "Title"));
		// The Jet-style '+' beside a quoted literal is turned into SQLite's '||'; "es" occurs in
		// West but not in East.
		Assert.Equal("West", Column(conn.GetDataTable("SELECT Title FROM Area WHERE Title LIKE '%'+@Part+'%'",
			conn.CreateParameter("@Part", DbType.String, "es")), "Title"));
		Assert.Equal(2, conn.GetDataSet("SELECT * FROM Area").Tables[0].Rows.Count);
	}

	[Fact]
	public void C2_GetReaderReadsEveryRowAndTheConnKeepsWorking()
	{
		Sql("INSERT INTO Area(Title) VALUES('East'),('West')");
		Conn conn = new Conn();
		using (IDataReader dr = conn.GetReader("SELECT Title FROM Area ORDER BY ID"))
		{
			Assert.True(dr.Read());
			Assert.Equal("East", dr["Title"]);
			Assert.True(dr.Read());
			Assert.Equal("West", dr["Title"]);
			Assert.False(dr.Read());
		}
		using (IDataReader dr = conn.GetReader("SELECT Title FROM Area WHERE ID=@ID", conn.CreateParameter("@ID", DbType.Int32, 2)))
		{
			Assert.True(dr.Read());
			Assert.Equal("West", dr["Title"]);
		}
		Assert.Equal(2, conn.ExecuteCount("SELECT COUNT(*) FROM Area"));
		// Still false after two readers and a count, so the connection is not left open.
		Assert.False(conn.Connected);
	}

	[Fact]
	public void C3_RunsSavedQueriesByName()
	{
		Sql("INSERT INTO Area(Title) VALUES('East')");
		// Views stand in here for saved queries; the overloads that take an OleDbParameter array
		// run the name as SELECT * FROM [name].
		Sql("CREATE VIEW AreaList AS SELECT ID,Title FROM Area");
		Sql("CREATE VIEW AreaCount AS SELECT COUNT(*) FROM Area");
		Conn conn = new Conn();
		Assert.Equal("East", Column(conn.GetDataTable("AreaList", new OleDbParameter[0]), "Title"));
		Assert.Equal(1, Convert.ToInt32(conn.GetScalar("AreaCount", new OleDbParameter[0])));
		using (IDataReader dr = conn.GetReader("AreaList", new OleDbParameter[0]))
		{
			Assert.True(dr.Read());
			Assert.Equal("East", dr["Title"]);
		}
		// The result is not checked, only that the connection is closed afterwards.
		conn.Execute("AreaList", new OleDbParameter[0]);
		Assert.False(conn.Connected);
	}

	[Fact]
	public void C4_ATransactionCommits()
	{
		Conn conn = new Conn();
		conn.BeginTransaction();
		conn.ExecuteTransaction("INSERT INTO Area(Title) VALUES('East')");
		conn.ExecuteTransaction("INSERT INTO Area(Title) VALUES(@Title)", conn.CreateParameter("@Title", DbType.String, "West"));
		// Reads inside the transaction see its own uncommitted rows.
		Assert.Equal(2, Convert.ToInt32(conn.ExecuteTransactionScalar("SELECT COUNT(*) FROM Area")));
		Assert.Equal("West", conn.ExecuteTransactionScalar("SELECT Title FROM Area WHERE ID=@ID", conn.CreateParameter("@ID", DbType.Int32, 2)));
		Assert.Equal("East,West", Column(conn.getDataTableCommand("SELECT Title FROM Area ORDER BY ID"), "Title"));
		conn.Commit();
		Assert.False(conn.Connected);
		// A new Conn sees both rows, so the commit reached the file.
		Assert.Equal(2, Count("SELECT COUNT(*) FROM Area"));
	}

	[Fact]
	public void C4_RollbackUndoesTheTransaction()
	{
		Conn conn = new Conn();
		conn.BeginTransaction();
		conn.ExecuteTransaction("INSERT INTO Area(Title) VALUES('East')");
		conn.Rollback();
		// A separate Conn sees no rows once the insert is rolled back.
		Assert.Equal(0, Count("SELECT COUNT(*) FROM Area"));
	}
}
