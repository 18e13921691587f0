using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using belroren.Data;
using Xunit;

// Conn.CurrenConnectionStrings is shared by all, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test runs on its own fresh copy of the data.db that the build makes from src/data.sql.
/// </summary>
public abstract class DataTest : IDisposable
{
	protected static readonly string DefaultConnection = Conn.CurrenConnectionStrings;
	protected readonly string DbPath = Path.Combine(Path.GetTempPath(), "belroren-" + Guid.NewGuid() + ".db");
	private readonly CultureInfo culture = CultureInfo.CurrentCulture;

	protected DataTest()
	{
		File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.db"), DbPath);
		Conn.CurrenConnectionStrings = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + DbPath;
	}

	public void Dispose()
	{
		File.Delete(DbPath);
		CultureInfo.CurrentCulture = culture;
	}

	protected static int Sql(string sql)
	{
		return new Conn().Execute(sql);
	}

	protected static int Count(string sql)
	{
		return new Conn().ExecuteCount(sql);
	}

	protected static int Status(int orderID)
	{
		return Count("SELECT Status FROM Orders WHERE ID=" + orderID);
	}

	/// <summary>The values of one column, in row order, joined with commas.</summary>
	protected static string Column(DataTable table, string name)
	{
		return string.Join(",", table.Rows.Cast<DataRow>().Select(r => r[name]));
	}

	/// <summary>A waybill with two goods lines, handed in on a grid as the desktop program does.</summary>
	protected static int AddOrder(string code, DateTime sendDate, string origin = "Shanghai", string destination = "Beijing",
		string consigner = "Zhang", string recipient = "Wang")
	{
		DataGridView grid = new DataGridView();
		foreach (string column in new[] { "ProductName", "ProductCode", "ProduRemark", "Num", "Quantity", "PerPrice", "Volume",
			"Weight", "ProductPrice", "PriceType", "PremiumRate", "InsuranceFee", "Package", "ClassID" })
			grid.Columns.Add(column, column);
		grid.Rows.Add("Shirts", "P1", "red", 10, 2, 5.5m, 1.2m, 30m, 55m, "piece", 0.01m, 0.55m, "carton", 1);
		grid.Rows.Add("Shoes", "P2", "", 5, 1, 8m, 0.5m, 10m, 40m, "pair", 0.01m, 0.40m, "bag", 2);
		return new DB_Orders().Add(code, "P" + code, sendDate, origin, destination, "HU-A1", consigner, "13800", "021-100", "",
			"Pudong", "200000", "", "", "", recipient, "13900", "010-200", "", "Chaoyang", "100000",
			0m, 0, 0m, 0, 1, 95m, 100m, 0, 0m, 0, 0m, 0, 0, sendDate, "", "Truck", "", 0m, 0m, 0m, 0m, 0m, grid);
	}

	protected static int AddMainOrder(string code, int userID = 1, string carCode = "HU-A1", string origin = "Shanghai",
		string destination = "Beijing")
	{
		return new DB_MainOrders().Add(code, userID, DateTime.Now, DateTime.Now.AddDays(2), origin, destination, "Fast",
			"Li", "13900", "021-200", "Minhang", 1, carCode, "Li Si", 95m, 50.5m, 0m, 10m, 12m, "", 0);
	}

	/// <summary>
	/// The delete calls of one table, on rows 1 to 6; where the table has an owner, rows 1 to 5
	/// are user 1's and row 6 is user 2's.
	/// </summary>
	protected static void AssertDeletes(string table, Func<int, bool> byID, Func<string, bool> byList,
		Func<int, int, bool> byUser = null, Func<string, int, bool> byUserList = null)
	{
		for (int id = 1; id <= 6; id++)
			Sql(byUser == null ? "INSERT INTO [" + table + "](ID) VALUES(" + id + ")"
				: "INSERT INTO [" + table + "](ID,UserID) VALUES(" + id + "," + (id < 6 ? 1 : 2) + ")");
		Assert.True(byID(1));
		Assert.False(byID(1));
		Assert.True(byList(" 2, 3"));
		Assert.Equal(3, Count("SELECT COUNT(*) FROM [" + table + "]"));
		if (byUser == null) return;
		Assert.True(byUser(4, 1));
		Assert.False(byUser(6, 1));
		Assert.True(byUserList("5,6", 1));
		Assert.Equal("6", Column(new Conn().GetDataTable("SELECT ID FROM [" + table + "]"), "ID"));
	}
}
