/*
 * Exercises waybills (DB_Orders), their goods lines (DB_OrderItem), manifests (DB_MainOrders) and
 * manifest-to-waybill links (DB_MainOrdersDetail), each test on a fresh database. The asserts fix
 * how a waybill's Status moves: 1 when added, 2 once linked to a manifest, 3 when that manifest is
 * checked, and back to 1 when the manifest is deleted. Loaded quantities per goods line sit in
 * MOPDetail rows keyed by the link ID. The tests insert those rows with raw SQL and expect them to
 * be summed, listed, and removed along with their links and manifests.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using belroren.Data;
using Xunit;

public class OrderTests : DataTest
{
	/// <summary>
	/// A fixed date, so stored send dates compare exactly and the day bounds below are predictable.
	/// </summary>
	private static readonly DateTime Day = new DateTime(2026, 12, 1);

	[Fact]
	public void O1_AddsAWaybillWithTheGoodsLinesOfTheGrid()
	{
		int orderID = AddOrder("W1", Day);
		Assert.Equal(1, orderID);
		DataRow order = new DB_Orders().GetDataByID(orderID).Rows[0];
		// MainFare 95 and TotalFee 100 come from AddOrder, and a new waybill starts at status 1.
		Assert.Equal("W1,PW1,Zhang,010-200,95,100,1", string.Join(",",
			new[] { "OrderCode", "PrintCode", "Consigner", "RecipientTel", "MainFare", "TotalFee", "Status" }.Select(c => order[c])));
		Assert.Equal(Day, order["SendDate"]);
		DataTable items = new DB_OrderItem().GetDataByOrderID(orderID);
		Assert.Equal("Shirts,Shoes", Column(items, "ProductName"));
		// Reads the first goods line in the listed column order, not the table's.
		Assert.Equal("P1,red,10,2,5.5,1.2,30,55,0.01,0.55,carton,1,piece", string.Join(",", new[] { "ProductCode", "ProduRemark", "Num",
			"Quantity", "PerPrice", "Volume", "Weight", "ProductPrice", "PremiumRate", "InsuranceFee", "Package", "ClassID", "PriceType" }
			.Select(c => items.Rows[0][c])));
	}

	[Fact]
	public void O2_ModifiesAWaybill()
	{
		int orderID = AddOrder("W1", Day);
		DB_Orders orders = new DB_Orders();
		// The waybill ID to change comes last.
		Assert.True(orders.Modify("W1b", "P1b", Day.AddDays(1), "Shanghai", "Chengdu", "HU-B2", "Zhang", "13800", "021-100", "", "", "",
			"", "", "", "Wang", "13900", "010-200", "", "", "", 0m, 0, 0m, 0, 1, 120m, 130m, 0, 0m, 0, 0m, 0, 0, Day, "", "Air", "", 0m,
			0m, 0m, 0m, 0m, orderID));
		DataRow order = orders.GetDataByID(orderID).Rows[0];
		Assert.Equal("W1b,Chengdu,HU-B2,120,130,Air", string.Join(",",
			new[] { "OrderCode", "Destination", "CarCode", "MainFare", "TotalFee", "Transport" }.Select(c => order[c])));
		Assert.Equal(Day.AddDays(1), order["SendDate"]);
	}

	[Fact]
	public void O3_SearchesWaybills()
	{
		AddOrder("W1", Day, "Shanghai", "Beijing", "Zhang", "Wang");
		AddOrder("W2", Day.AddDays(1).AddHours(23), "Guangzhou", "Wuhan", "Li", "Zhang");
		AddOrder("W3", Day.AddDays(2), "Shanghai", "Wuhan", "Zhao", "Qian");
		DB_Orders orders = new DB_Orders();
		// With every filter empty, all waybills come back, the latest first.
		Assert.Equal("W3,W2,W1", Column(orders.GetAllData("", "", "", "", "", null, null), "OrderCode"));
		// The code is trimmed before matching.
		Assert.Equal("W2", Column(orders.GetAllData(" W2 ", "", "", "", "", null, null), "OrderCode"));
		Assert.Equal("W2", Column(orders.GetAllData("", "PW2", "", "", "", null, null), "OrderCode"));
		// A name matches either side: Zhang sent W1 and received W2.
		Assert.Equal("W2,W1", Column(orders.GetAllData("", "", "", "", "Zhang", null, null), "OrderCode"));
		Assert.Equal("W1", Column(orders.GetAllData("", "", "Shanghai", "", "Zhang", null, null), "OrderCode"));
		// Origin and destination match on parts: Shang and Wu leave only W3.
		Assert.Equal("W3", Column(orders.GetAllData("", "", "Shang", "Wu", "", null, null), "OrderCode"));
		// The optional last argument picks the columns returned.
		Assert.Equal(2, orders.GetAllData("W1", "", "", "", "", null, null, "ID,OrderCode").Columns.Count);
	}

	[Fact]
	public void O3_SendDateBoundsAreWholeDaysAndInclusive()
	{
		AddOrder("W1", Day);
		AddOrder("W2", Day.AddDays(1).AddHours(23));
		AddOrder("W3", Day.AddDays(2));
		DB_Orders orders = new DB_Orders();
		// W2 at 23:00 on the next day is after the noon start; W1 on Day is not.
		Assert.Equal("W3,W2", Column(orders.GetAllData("", "", "", "", "", Day.AddDays(1).AddHours(12), null), "OrderCode"));
		// An end bound at midnight still takes in W2 at 23:00 that day, so the end covers its
		// whole day.
		Assert.Equal("W2,W1", Column(orders.GetAllData("", "", "", "", "", null, Day.AddDays(1)), "OrderCode"));
		Assert.Equal("W2", Column(orders.GetAllData("", "", "", "", "", Day.AddDays(1), Day.AddDays(1)), "OrderCode"));
	}

	[Fact]
	public void O4_SearchesWaybillsForLoadingOnARoute()
	{
		// A route from Shanghai to Beijing with one extra stop, Wuhan, in XianluDetail.
		int xianluID = new DB_Xianlu().Add(1, "Shanghai", "Beijing", 1, 0);
		Sql("INSERT INTO XianluDetail(XianluID,AreaText) VALUES(" + xianluID + ",'Wuhan')");
		AddOrder("W1", Day, "Shanghai", "Beijing");
		AddOrder("W2", Day.AddDays(1), "Guangzhou", "Wuhan");
		AddOrder("W3", Day.AddDays(2), "Guangzhou", "Chengdu");
		DB_Orders orders = new DB_Orders();
		// W1 goes to the route's end and W2 to its stop; W3, bound for Chengdu, is left out.
		Assert.Equal("W2,W1", Column(orders.GetDataForUpLoad("", "", "", "", "", null, null, xianluID), "OrderCode"));
		Assert.Equal("W2", Column(orders.GetDataForUpLoad("", "", "Guang", "", "", Day.AddDays(1), null, xianluID), "OrderCode"));
		// With no route 99, nothing narrows the list and every waybill is returned.
		Assert.Equal("W3,W2,W1", Column(orders.GetDataForUpLoad("", "", "", "", "", null, null, 99), "OrderCode"));
	}

	[Fact]
	public void O5_ListsTheWaybillsAndGoodsLinesOnAManifest()
	{
		int w1 = AddOrder("W1", Day), w2 = AddOrder("W2", Day);
		AddOrder("W3", Day);
		int mainOrderID = AddMainOrder("M1");
		DB_MainOrdersDetail detail = new DB_MainOrdersDetail();
		int link = detail.Add(mainOrderID, w1, "two lines", "fragile");
		detail.Add(mainOrderID, w2, "", "");
		Sql("INSERT INTO MOPDetail(MODID,MainOrderID,PID,Num) VALUES(" + link + "," + mainOrderID + ",1,4),(" + link + "," + mainOrderID + ",2,3)");
		DataTable loaded = new DB_Orders().GetDataByMainOrderID(mainOrderID);
		Assert.Equal("W1,W2", Column(loaded, "OrderCode"));
		// Quantity is the sum of the link's loaded numbers, 4 + 3 = 7.
		Assert.Equal("two lines,fragile,7", string.Join(",", new[] { "ProductDetail", "ProReMark", "Quantity" }.Select(c => loaded.Rows[0][c])));
		// W2 has no MOPDetail rows, so its quantity is null rather than 0.
		Assert.Equal(DBNull.Value, loaded.Rows[1]["Quantity"]);
		DataTable goods = new DB_Orders().GetProdDetailByMainOrderID(mainOrderID);
		Assert.Equal("Shirts,Shoes", Column(goods, "ProductName"));
		Assert.Equal("4,3", Column(goods, "LoadNum"));
	}

	[Fact]
	public void O6_DeletesWaybills()
	{
		DB_Orders orders = new DB_Orders();
		AssertDeletes("Orders", orders.Delete, orders.Delete);
		// Parts that are not numbers are left out, and the others still go.
		Assert.True(orders.Delete("4, x,6"));
		// Of 4, x and 6 only the numbers go; 5 is left.
		Assert.Equal("5", Column(new Conn().GetDataTable("SELECT ID FROM Orders"), "ID"));
		// A list with no numbers deletes nothing.
		Assert.False(orders.Delete("x"));
	}

	[Fact]
	public void I1_AddsAndModifiesGoodsLines()
	{
		DB_OrderItem item = new DB_OrderItem();
		// Under de-DE, 5.5 formats as 5,5; reading back 0.5, 0.02 and 0.8 later shows the decimals
		// survive the culture.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		Assert.True(item.Add(7, "Shirts", "red", 10m, 2m, 5.5m, 1.2m, 30m, 55m, 0.01m, 0.55m, "carton", 1, "P1", "piece"));
		Assert.True(item.Modify(1, "Shoes", "blue", 4m, 1m, 8m, 0.5m, 10m, 40m, 0.02m, 0.8m, "bag", 2, "P2", "pair"));
		Assert.False(item.Modify(9, "Shoes", "blue", 4m, 1m, 8m, 0.5m, 10m, 40m, 0.02m, 0.8m, "bag", 2, "P2", "pair"));
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Assert.Equal("7,Shoes,blue,4,1,8,0.5,10,40,0.02,0.8,bag,2,P2,pair",
			string.Join(",", item.GetDataByOrderID(7).Rows[0].ItemArray.Skip(1)));
	}

	[Fact]
	public void I2_ReadsTheGoodsLinesOfAWaybill()
	{
		DB_OrderItem item = new DB_OrderItem();
		item.Add(7, "Shirts", "red", 10m, 2m, 0m, 0m, 0m, 0m, 0m, 0m, "", 0, "", "");
		item.Add(8, "Shoes", "", 5m, 1m, 0m, 0m, 0m, 0m, 0m, 0m, "", 0, "", "");
		Assert.Equal("Shirts", Column(item.GetDataByOrderID(7), "ProductName"));
		DataTable list = item.GetDataByOID(8);
		// This read returns only five summary columns.
		Assert.Equal("ID,ProductName,ProduRemark,Num,Quantity", string.Join(",", list.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
		Assert.Equal("Shoes", Column(list, "ProductName"));
	}

	[Fact]
	public void I3_DeletesGoodsLines()
	{
		DB_OrderItem item = new DB_OrderItem();
		AssertDeletes("OrderItem", item.Delete, item.Delete);
	}

	[Fact]
	public void M1_AddsAndModifiesManifests()
	{
		// Under de-DE the 60.5 fare would format as 60,5; the read-back value shows it was stored
		// as 60.5.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		Assert.Equal(1, AddMainOrder("M1"));
		Assert.Equal(2, AddMainOrder("M2"));
		DB_MainOrders mainOrders = new DB_MainOrders();
		Assert.True(mainOrders.Modify(1, "M1b", 1, Day, Day.AddDays(2), "Shanghai", "Chengdu", "Slow", "Wang", "13700", "021-300",
			"Songjiang", 2, "HU-B2", "Wang Wu", 100m, 60.5m, 5m, 11m, 12m, "late"));
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		DataRow row = mainOrders.GetDataByID(1).Rows[0];
		// Checked stays 0: modifying does not check a manifest.
		Assert.Equal("M1b,Chengdu,Slow,Wang,13700,021-300,Songjiang,HU-B2,Wang Wu,late,2,100,60.5,5,11,12,0", string.Join(",", new[] {
			"MainOrderCode", "Destination", "Company", "Contacter", "ContacterPhone", "ContacterTel", "ContacterAddress", "CarCode",
			"Driver", "ReMark", "TransportType", "MainFare", "NowPay", "AgentFee", "LoadFee", "UnLoadFee", "Checked" }.Select(c => row[c])));
		Assert.Equal(Day.AddDays(2), row["ArriveTime"]);
	}

	[Fact]
	public void M2_SearchesManifests()
	{
		AddMainOrder("M1");
		int m2 = AddMainOrder("M2", 1, "HU-B2", "Guangzhou", "Wuhan");
		int m3 = AddMainOrder("M3", 2);
		new DB_MainOrdersDetail().Add(m2, AddOrder("W1", Day), "", "");
		DB_MainOrders mainOrders = new DB_MainOrders();
		Assert.Equal("M3,M2,M1", Column(mainOrders.GetAllData("", "", "", "", ""), "MainOrderCode"));
		Assert.Equal("M1", Column(mainOrders.GetAllData("M1", "", "", "", ""), "MainOrderCode"));
		// The trimmed waybill code finds M2 through its link to W1.
		Assert.Equal("M2", Column(mainOrders.GetAllData("", " W1 ", "", "", ""), "MainOrderCode"));
		// Car code, origin and destination all match on parts.
		Assert.Equal("M2", Column(mainOrders.GetAllData("", "", "B2", "Guang", "Wu"), "MainOrderCode"));
		// A1 is in the HU-A1 car code of M1 and M3, and Bei in their Beijing destination.
		Assert.Equal("M3,M1", Column(mainOrders.GetAllData("", "", "A1", "", "Bei"), "MainOrderCode"));
		Assert.Single(mainOrders.GetAllData("M1", "", "", "", "", "MainOrderCode").Columns);
		// Takes the column list, the WHERE clause and the ORDER BY clause as raw SQL text.
		Assert.Equal("M3", Column(mainOrders.GetDesignateData("MainOrderCode", "WHERE UserID=2", "ORDER BY ID"), "MainOrderCode"));
		Assert.Equal("M3", Column(mainOrders.GetDataByID(m3), "MainOrderCode"));
		Assert.Equal("M3", Column(mainOrders.GetDataByUserIDID(2, m3), "MainOrderCode"));
		// Both the user and the ID must match; M3 is user 2's.
		Assert.Empty(mainOrders.GetDataByUserIDID(1, m3).Rows);
		Assert.Equal("M2,M1", Column(mainOrders.GetDataByUserID(1), "MainOrderCode"));
	}

	[Fact]
	public void M3_ChecksManifestsAndTheirWaybills()
	{
		int[] orderIDs = { AddOrder("W1", Day), AddOrder("W2", Day), AddOrder("W3", Day), AddOrder("W4", Day) };
		int[] mainOrderIDs = { AddMainOrder("M1"), AddMainOrder("M2"), AddMainOrder("M3"), AddMainOrder("M4", 2) };
		for (int i = 0; i < 4; i++)
			new DB_MainOrdersDetail().Add(mainOrderIDs[i], orderIDs[i], "", "");
		DB_MainOrders mainOrders = new DB_MainOrders();
		// One second back leaves room for the stored check time.
		DateTime before = DateTime.Now.AddSeconds(-1);
		Assert.True(mainOrders.CheckByUserID(mainOrderIDs[0], 1, "Zhao"));
		// A manifest that is already checked is not checked again, so Checker stays Zhao.
		Assert.False(mainOrders.CheckByUserID(mainOrderIDs[0], 1, "Qian"));
		DataRow row = mainOrders.GetDataByID(mainOrderIDs[0]).Rows[0];
		Assert.Equal("1,Zhao", row["Checked"] + "," + row["Checker"]);
		Assert.InRange((DateTime)row["CheckTime"], before, DateTime.Now);
		// W1, on the checked M1, moves to 3; the others are only loaded, at 2.
		Assert.Equal("3,2,2,2", string.Join(",", orderIDs.Select(Status)));
		Assert.True(mainOrders.CheckByUserID(mainOrderIDs[1] + "," + mainOrderIDs[2] + "," + mainOrderIDs[3], 1, "Qian"));
		// M4 is user 2's, so user 1's check of the list leaves W4 at 2 and M4 unchecked.
		Assert.Equal("3,3,3,2", string.Join(",", orderIDs.Select(Status)));
		Assert.Equal("Zhao,Qian,Qian", Column(mainOrders.GetDesignateData("Checker", "WHERE Checked=1", "ORDER BY ID"), "Checker"));
	}

	[Fact]
	public void M4_DeletingManifestsUnloadsTheirWaybills()
	{
		int[] orderIDs = new int[5], mainOrderIDs = new int[5];
		for (int i = 0; i < 5; i++)
		{
			orderIDs[i] = AddOrder("W" + i, Day);
			// M0 to M2 are user 1's and M3 and M4 are user 2's; each is checked by its own user
			// below.
			mainOrderIDs[i] = AddMainOrder("M" + i, i < 3 ? 1 : 2);
			int link = new DB_MainOrdersDetail().Add(mainOrderIDs[i], orderIDs[i], "", "");
			Sql("INSERT INTO MOPDetail(MODID,MainOrderID,PID,Num) VALUES(" + link + "," + mainOrderIDs[i] + ",1,1)");
			new DB_MainOrders().CheckByUserID(mainOrderIDs[i], i < 3 ? 1 : 2, "Zhao");
		}
		// W5 (ID 6) is never loaded and stays at 1 throughout.
		AddOrder("W5", Day);
		DB_MainOrders mainOrders = new DB_MainOrders();
		Assert.True(mainOrders.Delete(mainOrderIDs[0]));
		// Deleting M0 sets W0 back to 1 and removes its loaded line, so 4 of 5 remain.
		Assert.Equal("1,3,3,3,3,1", string.Join(",", Enumerable.Range(1, 6).Select(Status)));
		Assert.Equal(4, Count("SELECT COUNT(*) FROM MOPDetail"));
		// M1 is user 1's, so user 2 cannot delete it.
		Assert.False(mainOrders.DeleteByUserID(mainOrderIDs[1], 2));
		// Only M3 is user 2's; it goes, M1 stays, and the call still returns true.
		Assert.True(mainOrders.DeleteByUserID(mainOrderIDs[3] + "," + mainOrderIDs[1], 2));
		Assert.Equal("1,3,3,1,3,1", string.Join(",", Enumerable.Range(1, 6).Select(Status)));
		// Three manifests are left, each with one link and one loaded line: 3 + 3.
		Assert.Equal(6, Count("SELECT COUNT(*) FROM MOPDetail") + Count("SELECT COUNT(*) FROM MainOrdersDetail"));
		Assert.True(mainOrders.Delete(mainOrderIDs[1] + "," + mainOrderIDs[2]));
		Assert.True(mainOrders.DeleteByUserID(mainOrderIDs[4], 2));
		Assert.Equal("1,1,1,1,1,1", string.Join(",", Enumerable.Range(1, 6).Select(Status)));
		// All manifests, links and loaded lines are gone.
		Assert.Equal(0, Count("SELECT COUNT(*) FROM MainOrders") + Count("SELECT COUNT(*) FROM MainOrdersDetail") + Count("SELECT COUNT(*) FROM MOPDetail"));
	}

	[Fact]
	public void L1_LoadsAWaybillOnAManifest()
	{
		int orderID = AddOrder("W1", Day), mainOrderID = AddMainOrder("M1");
		DB_MainOrdersDetail detail = new DB_MainOrdersDetail();
		Assert.False(detail.CheckExist(mainOrderID, orderID));
		// The new link's ID is returned, and loading sets the waybill to status 2.
		Assert.Equal(1, detail.Add(mainOrderID, orderID, "all", "ok"));
		Assert.Equal(2, Status(orderID));
		Assert.True(detail.CheckExist(mainOrderID, orderID));
		// Modify works by link ID, so link 9 does not exist.
		Assert.True(detail.Modify(1, "half", "late"));
		Assert.False(detail.Modify(9, "half", "late"));
		DataRow row = new DB_Orders().GetDataByMainOrderID(mainOrderID).Rows[0];
		Assert.Equal("half,late", row["ProductDetail"] + "," + row["ProReMark"]);
	}

	[Fact]
	public void L2_UnloadsWaybillsWithTheirLoadedLines()
	{
		int mainOrderID = AddMainOrder("M1");
		DB_MainOrdersDetail detail = new DB_MainOrdersDetail();
		int[] links = new int[3];
		for (int i = 0; i < 3; i++)
		{
			links[i] = detail.Add(mainOrderID, AddOrder("W" + i, Day), "", "");
			Sql("INSERT INTO MOPDetail(MODID,MainOrderID,PID,Num) VALUES(" + links[i] + "," + mainOrderID + ",1,1)");
		}
		// Removes the link of waybill 1 on this manifest; a second call finds none.
		Assert.True(detail.Delete(mainOrderID, 1));
		Assert.False(detail.Delete(mainOrderID, 1));
		Assert.True(detail.DeleteByID(links[1]));
		Assert.Equal("3", Column(new Conn().GetDataTable("SELECT OrderID FROM MainOrdersDetail"), "OrderID"));
		// Removing links by ID also removed their loaded lines, leaving only the third link's.
		Assert.Equal(links[2].ToString(), Column(new Conn().GetDataTable("SELECT MODID FROM MOPDetail"), "MODID"));
		Assert.True(detail.DeleteByOrderID(3));
		Assert.False(detail.DeleteByOrderID(3));
		detail.Add(AddMainOrder("M2"), 1, "", "");
		detail.Add(mainOrderID, 1, "", "");
		// The waybill's links on both manifests go together.
		Assert.True(detail.DeleteByOrderID(1));
		Assert.Equal(0, Count("SELECT COUNT(*) FROM MainOrdersDetail"));
		detail.Add(mainOrderID, 1, "", "");
		detail.Add(mainOrderID, 2, "", "");
		// Every link of the manifest goes at once; a second call finds none.
		Assert.True(detail.DeleteByMainOrderID(mainOrderID));
		Assert.False(detail.DeleteByMainOrderID(mainOrderID));
		Assert.Equal(0, Count("SELECT COUNT(*) FROM MainOrdersDetail"));
	}
}
