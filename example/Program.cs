/*
 * Runs the data layer once against a live database. It adds a route, a customer, a driver and a
 * transport type, then a waybill whose goods lines come from a DataGridView, then a manifest on
 * that route. It links the waybill to the manifest, checks the manifest, and prints what the
 * searches return. The IDs returned early feed the later calls, so the steps must run in this
 * order.
 */
using System;
using System.Data;
using System.Windows.Forms;
using belroren.Data;

// One pass through the main flow on the data.db beside this program.
class Program
{
	static void Main()
	{
		// A timestamp to the second, so the waybill, print and manifest codes below differ between
		// runs started in different seconds.
		string code = DateTime.Now.ToString("yyyyMMddHHmmss");
		int xianluID = new DB_Xianlu().Add(1, "Shanghai", "Beijing", 2, 0);
		Console.WriteLine("DB_Xianlu.Add: " + xianluID);
		Console.WriteLine("DB_Customer.Add: " + new DB_Customer().Add(1, "Shanghai", "Zhang San", "13800000000", "021-5550001", "Pudong", 0));
		Console.WriteLine("DB_Driver.Add: " + new DB_Driver().Add(1, "Li Si", "HU-A12345", "310101", "021-5550002", "13900000000", "Minhang", "Fast Freight", "D01", "A2"));
		Console.WriteLine("DB_Transport.Add: " + new DB_Transport().Add("Truck"));

		DataGridView grid = new DataGridView();
		// The goods lines travel by column name; these are the same columns DataTest.AddOrder
		// builds for DB_Orders.Add.
		foreach (string column in new[] { "ProductName", "ProductCode", "ProduRemark", "Num", "Quantity", "PerPrice", "Volume",
			"Weight", "ProductPrice", "PriceType", "PremiumRate", "InsuranceFee", "Package", "ClassID" })
			grid.Columns.Add(column, column);
		grid.Rows.Add("Shirts", "P1", "", 10, 2, 5.5m, 1.2m, 30m, 55m, "piece", 0.01m, 0.55m, "carton", 1);
		grid.Rows.Add("Shoes", "P2", "", 5, 1, 8m, 0.5m, 10m, 40m, "piece", 0.01m, 0.40m, "carton", 1);
		DB_Orders orders = new DB_Orders();
		int orderID = orders.Add("W" + code, "P" + code, DateTime.Now, "Shanghai", "Beijing", "HU-A12345", "Zhang San", "13800000000",
			"021-5550001", "", "Pudong", "200000", "", "", "", "Wang Wu", "13700000000", "010-5550003", "", "Chaoyang", "100000",
			0m, 0, 0m, 0, 1, 95m, 95m, 0, 0m, 0, 0m, 0, 0, DateTime.Now, "", "Truck", "", 0m, 0m, 0m, 0m, 0m, grid);
		// Reading the goods lines back by the new waybill ID shows how many grid rows were stored,
		// here two.
		Console.WriteLine("DB_Orders.Add: " + orderID + ", goods lines: " + new DB_OrderItem().GetDataByOrderID(orderID).Rows.Count);

		// The last argument ties the manifest to the route added first.
		int mainOrderID = new DB_MainOrders().Add("M" + code, 1, DateTime.Now, DateTime.Now.AddDays(2), "Shanghai", "Beijing",
			"Fast Freight", "Li Si", "13900000000", "021-5550002", "Minhang", 1, "HU-A12345", "Li Si", 95m, 50m, 0m, 10m, 10m, "", xianluID);
		Console.WriteLine("DB_MainOrders.Add: " + mainOrderID);
		Console.WriteLine("DB_MainOrdersDetail.Add: " + new DB_MainOrdersDetail().Add(mainOrderID, orderID, "Shirts, Shoes", ""));
		// Checks as user 1, the user the manifest was added under; the tests expect this to move
		// the linked waybill to status 3.
		Console.WriteLine("DB_MainOrders.CheckByUserID: " + new DB_MainOrders().CheckByUserID(mainOrderID, 1, "Zhao Liu"));

		// With today as both bounds the whole day is covered, so the waybill sent just now is
		// found.
		DataTable found = orders.GetAllData("", "", "", "", "", DateTime.Today, DateTime.Today);
		Console.WriteLine("DB_Orders.GetAllData (sent today): " + found.Rows.Count + " waybill(s)");
		found = new DB_MainOrders().GetAllData("", "W" + code, "", "", "");
		// The manifest is found through the waybill code it carries; Rows[0] needs at least one
		// match.
		Console.WriteLine("DB_MainOrders.GetAllData (waybill W" + code + "): " + found.Rows[0]["MainOrderCode"]);
		foreach (DataRow row in orders.GetDataByMainOrderID(mainOrderID).Rows)
			Console.WriteLine("DB_Orders.GetDataByMainOrderID: " + row["OrderCode"] + ", status " + row["Status"]);
	}
}
