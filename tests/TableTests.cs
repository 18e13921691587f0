/*
 * Exercises the data-access classes for administrators, customers, drivers, routes, transport
 * modes, print templates and main orders against a database, one test per behaviour. Each test
 * seeds rows, either with raw SQL through the inherited Sql helper or with the class's own Add
 * method, then calls the class and checks the returned bool, count, ID or DataTable. Column
 * results are compared with comma-joined strings, so the expected text also fixes the order in
 * which the query returns rows. The asserted IDs 1 and 2 assume every test starts from empty
 * tables whose identities begin at 1.
 */
using System.Data;
using System.Linq;
using belroren.Data;
using Xunit;

/// <summary>
/// Sql, Count, Column, AssertDeletes and AddMainOrder come from DataTest, and each test name starts
/// with a prefix for the class it covers.
/// </summary>
public class TableTests : DataTest
{
	[Fact]
	public void A1_SignInCheckAndLookUps()
	{
		Sql("INSERT INTO Admin(UserID,AdminName,PassedWord) VALUES(1,'boss','secret')");
		DB_Admin admin = new DB_Admin();
		Assert.Single(admin.GetDataByAP("boss", "secret").Rows);
		// "Secret" differs from the stored password only by one capital letter and finds no row,
		// so this sign-in lookup tells letter case apart.
		Assert.Empty(admin.GetDataByAP("boss", "Secret").Rows);
		Assert.Equal("boss", admin.GetDataByID(1).Rows[0]["AdminName"]);
		Assert.Equal("secret", admin.GetDataByAdminName("boss").Rows[0]["PassedWord"]);
	}

	[Fact]
	public void A2_ChangesAPassword()
	{
		Sql("INSERT INTO Admin(UserID,AdminName,PassedWord) VALUES(1,'boss','secret')");
		DB_Admin admin = new DB_Admin();
		Assert.True(admin.Modify(1, "first"));
		Assert.Single(admin.GetDataByAP("boss", "first").Rows);
		// No administrator has UserID 9, so Modify reports false instead of throwing.
		Assert.False(admin.Modify(9, "first"));
		// The padded " boss " still matches, so ModifyByAdminName trims the name before comparing.
		Assert.True(admin.ModifyByAdminName(" boss ", "second"));
		Assert.Single(admin.GetDataByAP("boss", "second").Rows);
	}

	[Fact]
	public void A3_DeletesAdministrators()
	{
		DB_Admin admin = new DB_Admin();
		// Each method group is passed twice so that overload resolution can pick two different
		// signatures: one taking a single ID and one taking a comma-separated ID string, as used
		// further down.
		AssertDeletes("Admin", admin.Delete, admin.Delete, admin.DeleteByUserID, admin.DeleteByUserID);
	}

	[Fact]
	public void CU1_AddsAndModifiesCustomers()
	{
		DB_Customer customer = new DB_Customer();
		// The seven-argument form of Add leaves out the four trailing company and bank fields.
		Assert.True(customer.Add(1, "East", "Zhang", "13800", "021-100", "Road 1", 0));
		Assert.True(customer.Add(1, "West", "Li", "13900", "021-200", "Road 2", 1, "Acme", "ICBC", "Li Si", "6222"));
		Assert.Equal("Acme,ICBC,Li Si,6222", string.Join(",", customer.GetDataByUserIDID(2).Rows[0].ItemArray.Skip(8)));
		// The first argument is the row ID and the second is the owning UserID; Modify(1, 2, ...)
		// further down fails for that reason.
		Assert.True(customer.Modify(1, 1, "North", "Zhang San", "13700", "021-300", "Road 3", 1, "Beta", "BOC", "Zhang", "6333"));
		// After the ID, the row's columns are UserID, name, the two numbers, address, area, type
		// flag and then the four extra fields. The area therefore comes after the address here,
		// although it is the second argument of Add and Modify.
		Assert.Equal("1,Zhang San,13700,021-300,Road 3,North,1,Beta,BOC,Zhang,6333",
			string.Join(",", customer.GetDataByUserIDID(1).Rows[0].ItemArray.Skip(1)));
	}

	[Fact]
	public void CU2_SearchesCustomers()
	{
		DB_Customer customer = new DB_Customer();
		customer.Add(1, "", "Zhang San", "13800", "021-100", "", 0, "Acme Ltd", "", "", "");
		customer.Add(1, "", "Li Si", "13900", "021-200", "", 1, "Beta", "", "", "");
		customer.Add(2, "", "Zhang Wu", "13800", "021-100", "", 0);
		// Empty text filters and a null type return every customer of user 1, while user 2's Zhang
		// Wu is left out.
		Assert.Equal("Li Si,Zhang San", Column(customer.GetDataByUserID(1, "", "", "", "", null), "CustomerName"));
		// " Zhang " is trimmed and then matched as part of a name, so only Zhang San is found.
		Assert.Equal("Zhang San", Column(customer.GetDataByUserID(1, " Zhang ", "", "", "", null), "CustomerName"));
		Assert.Equal("Li Si", Column(customer.GetDataByUserID(1, "", "139", "", "", null), "CustomerName"));
		// "-100" and "cme" are only fragments of the stored values, which shows that the number
		// and company filters match substrings.
		Assert.Equal("Zhang San", Column(customer.GetDataByUserID(1, "", "", "-100", "cme", null), "CustomerName"));
		Assert.Equal("Li Si", Column(customer.GetDataByUserID(1, "", "", "", "", 1), "CustomerName"));
		// A name filter plus type 1 matches nobody, so the filters are combined with AND.
		Assert.Empty(customer.GetDataByUserID(1, "Zhang", "", "", "", 1).Rows);
		// The extra argument limits the result to the named column, and a CTypeName column is
		// added that turns the type flag into a text label.
		DataTable named = customer.GetDataByUserID(1, "", "", "", "", null, "CustomerName");
		Assert.Equal("CTypeName,CustomerName", string.Join(",", named.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
		Assert.Equal("收货人,发货人", Column(named, "CTypeName"));
		Assert.Equal("Zhang San,Li Si", Column(customer.GetAllFillDropDown(1), "CustomerName"));
	}

	[Fact]
	public void CU3_ReadsOneCustomerWithItsArea()
	{
		// These inserts give East ID 1 and West ID 2.
		Sql("INSERT INTO Area(Title) VALUES('East'),('West')");
		DB_Customer customer = new DB_Customer();
		customer.Add(1, "West", "Zhang", "13800", "021-100", "", 0);
		// The customer was added with the area text "West", and the AreaID read back is 2, so the
		// area title is resolved to its ID.
		Assert.Equal("2", Column(customer.GetDataByUserIDID(1, 1), "AreaID"));
		Assert.Empty(customer.GetDataByUserIDID(2, 1).Rows);
		Assert.Equal("Zhang", Column(customer.GetDataByUserIDID(1), "CustomerName"));
	}

	[Fact]
	public void CU4_FindsDuplicateNumbersButNotTheRowBeingEdited()
	{
		DB_Customer customer = new DB_Customer();
		customer.Add(1, "", "Zhang", "13800", "021-100", "", 0);
		// CheckEx returns true as soon as either of the non-empty numbers matches an existing row;
		// an exclude ID of 0 leaves out no row.
		Assert.True(customer.CheckEx(0, "021-100", ""));
		Assert.True(customer.CheckEx(0, "", "13800"));
		Assert.True(customer.CheckEx(0, "021-999", "13800"));
		Assert.False(customer.CheckEx(0, "021-999", "13999"));
		// Passing the customer's own ID 1 hides that row, so editing a customer does not count its
		// own numbers as duplicates.
		Assert.False(customer.CheckEx(1, "021-100", "13800"));
		// When both numbers are empty, the result is false rather than a match on empty values.
		Assert.False(customer.CheckEx(0, "", ""));
		Assert.Equal(1, customer.CheckDataByTel("021-100"));
		// "021" is only a prefix of the stored "021-100", so CheckDataByTel counts exact matches
		// only.
		Assert.Equal(0, customer.CheckDataByTel("021"));
	}

	[Fact]
	public void CU5_DeletesCustomers()
	{
		DB_Customer customer = new DB_Customer();
		AssertDeletes("Customer", customer.Delete, customer.Delete, customer.DeleteByUserID, customer.DeleteByUserID);
	}

	[Fact]
	public void D1_AddsAndModifiesDrivers()
	{
		DB_Driver driver = new DB_Driver();
		Assert.True(driver.Add(1, "Li", "HU-A1", "3101", "021-100", "13800", "Pudong", "Fast", "D1", "N1"));
		Assert.True(driver.Modify(1, 1, "Li Si", "HU-B2", "3102", "021-200", "13900", "Minhang", "Slow", "D2", "N2"));
		Assert.False(driver.Modify(9, 1, "Li Si", "HU-B2", "3102", "021-200", "13900", "Minhang", "Slow", "D2", "N2"));
		Assert.Equal("Li Si,HU-B2,3102,021-200,13900,Minhang,Slow,D2,N2", string.Join(",",
			new[] { "Driver", "CarCode", "IDCode", "Tel", "Phone", "Address", "Company", "DriverCode", "DriverNum" }
				.Select(c => driver.GetDataByUserIDID(1).Rows[0][c])));
		// Driver 1 belongs to user 1, so deleting it as user 2 fails; the second argument is the
		// owner.
		Assert.False(driver.DeleteByUserID(1, 2));
		Assert.True(driver.DeleteByUserID(1, 1));
	}

	[Fact]
	public void D2_SearchesDrivers()
	{
		DB_Driver driver = new DB_Driver();
		driver.Add(1, "Li Si", "HU-A1", "", "021-100", "13800", "Pudong", "Fast", "", "");
		driver.Add(1, "Wang", "HU-B2", "", "021-200", "13900", "Minhang", "Slow", "", "");
		// The list is newest first, with Wang (ID 2) before Li Si.
		Assert.Equal("Wang,Li Si", Column(driver.GetDataByUserID(1, "", "", "", "", "", ""), "Driver"));
		Assert.Equal("Li Si", Column(driver.GetDataByUserID(1, " Li ", "", "", "", "", ""), "Driver"));
		// All six filters match fragments of Wang's fields: the plate, phone, mobile, company and
		// address.
		Assert.Equal("Wang", Column(driver.GetDataByUserID(1, "", "B2", "200", "139", "Slow", "Min"), "Driver"));
		Assert.Empty(driver.GetDataByUserID(1, "Li", "B2", "", "", "", "").Rows);
		// GetAllData ignores the user and uses the same newest-first order.
		Assert.Equal("Wang,Li Si", Column(driver.GetAllData(), "Driver"));
		Assert.Equal("Li Si", Column(driver.GetDataByUserIDID(1, 1), "Driver"));
	}

	[Fact]
	public void D3_FindsADuplicatePlateButNotTheRowBeingEdited()
	{
		DB_Driver driver = new DB_Driver();
		driver.Add(1, "Li", "HU-A1", "", "", "", "", "", "", "");
		Assert.True(driver.CheckEx(0, "HU-A1"));
		Assert.False(driver.CheckEx(1, "HU-A1"));
		Assert.False(driver.CheckEx(0, "HU-B2"));
		Assert.False(driver.CheckEx(0, ""));
	}

	[Fact]
	public void D4_DeletesDrivers()
	{
		DB_Driver driver = new DB_Driver();
		AssertDeletes("Driver", driver.Delete, driver.Delete, driver.DeleteByUserID, driver.DeleteByUserID);
	}

	[Fact]
	public void X1_AddsRoutesWithTheirIDsAndModifiesThem()
	{
		DB_Xianlu xianlu = new DB_Xianlu();
		// Add returns the new route's ID instead of a bool.
		Assert.Equal(1, xianlu.Add(1, "Shanghai", "Beijing", 2, 5));
		Assert.Equal(2, xianlu.Add(1, "Shanghai", "Wuhan", 1, 0));
		Assert.True(xianlu.Modify(2, 1, "Shanghai", "Chengdu", 3, 4));
		// From the fourth column on, the row holds the destination and then the two numbers, all
		// replaced by Modify.
		Assert.Equal("Chengdu,3,4", string.Join(",", xianlu.GetDataByID(2).Rows[0].ItemArray.Skip(3)));
	}

	[Fact]
	public void X2_ReadsRoutes()
	{
		DB_Xianlu xianlu = new DB_Xianlu();
		xianlu.Add(1, "Shanghai", "Beijing", 2, 5);
		xianlu.Add(2, "Guangzhou", "Wuhan", 1, 0);
		// This detail stop on route 1 adds an extra origin–destination pair, Shanghai→Tianjin.
		Sql("INSERT INTO XianluDetail(XianluID,AreaText) VALUES(1,'Tianjin')");
		Assert.Equal("Beijing", Column(xianlu.GetDataByID(1), "Destination"));
		Assert.Equal("1", Column(xianlu.GetDataByUserID(1), "ID"));
		Assert.Equal("Wuhan", Column(xianlu.GetDataByUserIDID(2, 2), "Destination"));
		// Route 1 belongs to user 1, so asking for it as user 2 returns nothing.
		Assert.Empty(xianlu.GetDataByUserIDID(1, 2).Rows);
		Assert.Equal("Shanghai→Beijing", Column(xianlu.GetDataByUserIDFill(1), "Title"));
		DataTable pairs = xianlu.GetOriginDestination();
		// The pairs are sorted here because the test does not depend on the query's own row order.
		Assert.Equal("Guangzhou→Wuhan,Shanghai→Beijing,Shanghai→Tianjin",
			string.Join(",", pairs.Rows.Cast<DataRow>().Select(r => r["Origin"] + "→" + r["Destination"]).OrderBy(s => s)));
	}

	[Fact]
	public void X3_DeletesRoutes()
	{
		DB_Xianlu xianlu = new DB_Xianlu();
		AssertDeletes("Xianlu", xianlu.Delete, xianlu.Delete, xianlu.DeleteByUserID, xianlu.DeleteByUserID);
	}

	[Fact]
	public void T1_AddsModifiesAndChecksTransportModes()
	{
		DB_Transport transport = new DB_Transport();
		// Add trims the title, so Checked finds "Truck" without the spaces.
		Assert.True(transport.Add(" Truck "));
		Assert.True(transport.Checked("Truck"));
		Assert.False(transport.Checked("Air"));
		Assert.True(transport.Modify(1, "Air"));
		Assert.True(transport.Checked("Air"));
		Assert.False(transport.Modify(9, "Sea"));
	}

	[Fact]
	public void T2_ReadsTransportModes()
	{
		DB_Transport transport = new DB_Transport();
		transport.Add("Truck");
		transport.Add("Air");
		// Transport modes come back in the order they were added, unlike the newest-first template
		// lists.
		Assert.Equal("Truck,Air", Column(transport.GetAllData(), "Title"));
		Assert.Equal("Air", Column(transport.GetDataByID(2), "Title"));
		// The title " Truck" is trimmed before the lookup.
		Assert.Equal("1", Column(transport.GetDataByTitle(" Truck"), "ID"));
	}

	[Fact]
	public void T3_DeletesTransportModes()
	{
		DB_Transport transport = new DB_Transport();
		AssertDeletes("Transport", transport.Delete, transport.Delete);
	}

	[Fact]
	public void P1_AddsModifiesAndFindsPrintTemplates()
	{
		DB_OrderPrintTem order = new DB_OrderPrintTem();
		Assert.Equal(1, order.Add("A4", "a.png", "b.png", "c.png", "<p/>"));
		Assert.Equal(2, order.Add("A5", "", "", "", ""));
		Assert.True(order.Modify(2, "A5 wide", "d.png", "e.png", "f.png", "<div/>"));
		Assert.Equal("A5 wide,d.png,e.png,f.png,<div/>", string.Join(",", order.GetDataByID(2).Rows[0].ItemArray.Skip(1).Take(5)));
		// isExist counts other rows with this title; the second argument is an ID to exclude, and
		// 0 excludes none.
		Assert.Equal(1, order.isExist("A4", 0));
		Assert.Equal(0, order.isExist("A4", 1));
		DB_MainOrderPrintTem main = new DB_MainOrderPrintTem();
		Assert.Equal(1, main.Add("List", "<p/>"));
		Assert.True(main.Modify(1, "List wide", "<div/>"));
		Assert.Equal("List wide,<div/>", string.Join(",", main.GetDataByID(1).Rows[0].ItemArray.Skip(1).Take(2)));
		Assert.Equal(1, main.isExist("List wide", 0));
		Assert.Equal(0, main.isExist("List wide", 1));
	}

	[Fact]
	public void P2_ReadsPrintTemplatesAndKeepsOneDefault()
	{
		DB_OrderPrintTem order = new DB_OrderPrintTem();
		order.Add("A4", "", "", "", "");
		order.Add("A5", "", "", "", "");
		Assert.Equal("A5,A4", Column(order.GetAllData(), "Title"));
		// GetDefaultID gives 0 while no template is marked as the default.
		Assert.Equal(0, order.GetDefaultID());
		Assert.True(order.SetDefault(1));
		Assert.True(order.SetDefault(2));
		// Setting template 2 as the default cleared template 1, so only one default remains.
		Assert.Equal(2, order.GetDefaultID());
		// These flags follow the newest-first order, so A5 (ID 2) shows 1 and A4 shows 0.
		Assert.Equal("1,0", Column(order.GetAllData(), "isDefault"));
		DB_MainOrderPrintTem main = new DB_MainOrderPrintTem();
		main.Add("List", "");
		main.Add("Sheet", "");
		Assert.Equal("Sheet,List", Column(main.GetAllData(), "Title"));
		Assert.True(main.SetDefault(2));
		Assert.True(main.SetDefault(1));
		// After SetDefault(1), only List (ID 1, listed second) is the default.
		Assert.Equal("0,1", Column(main.GetAllData(), "isDefault"));
	}

	[Fact]
	public void P3_DeletesPrintTemplates()
	{
		DB_OrderPrintTem order = new DB_OrderPrintTem();
		AssertDeletes("OrderPrintTem", order.Delete, order.Delete);
		DB_MainOrderPrintTem main = new DB_MainOrderPrintTem();
		AssertDeletes("MainOrderPrintTem", main.Delete, main.Delete);
	}

	[Fact]
	public void IDListsWithAnEmptyOrNonNumericPartDeleteNothing()
	{
		// The ID column is set directly in every table, so each one holds exactly IDs 1 and 2.
		string[] tables = { "Admin", "Customer", "Driver", "Xianlu", "Transport", "OrderItem", "OrderPrintTem", "MainOrderPrintTem", "MainOrders" };
		foreach (string table in tables)
			Sql("INSERT INTO [" + table + "](ID) VALUES(1),(2)");
		// Even "1,,2" names only valid IDs, yet it must delete nothing, because the whole list is
		// rejected when any part is empty or not a number.
		foreach (string ids in new[] { "1,,2", "1,x", "" })
		{
			Assert.False(new DB_Admin().Delete(ids));
			Assert.False(new DB_Admin().DeleteByUserID(ids, 0));
			Assert.False(new DB_Customer().Delete(ids));
			Assert.False(new DB_Customer().DeleteByUserID(ids, 0));
			Assert.False(new DB_Driver().Delete(ids));
			Assert.False(new DB_Driver().DeleteByUserID(ids, 0));
			Assert.False(new DB_Xianlu().Delete(ids));
			Assert.False(new DB_Xianlu().DeleteByUserID(ids, 0));
			Assert.False(new DB_Transport().Delete(ids));
			Assert.False(new DB_OrderItem().Delete(ids));
			Assert.False(new DB_OrderPrintTem().Delete(ids));
			Assert.False(new DB_MainOrderPrintTem().Delete(ids));
			Assert.False(new DB_MainOrders().Delete(ids));
			Assert.False(new DB_MainOrders().DeleteByUserID(ids, 0));
			Assert.False(new DB_MainOrders().CheckByUserID(ids, 0, "Zhao"));
		}
		foreach (string table in tables)
			Assert.Equal(2, Count("SELECT COUNT(*) FROM [" + table + "]"));
		// CheckByUserID with a rejected list also marks no order as checked.
		Assert.Equal(0, Count("SELECT COUNT(*) FROM MainOrders WHERE Checked=1"));
	}

	[Fact]
	public void UpdatesOfAnotherUsersRowChangeNothing()
	{
		new DB_Customer().Add(1, "", "Zhang", "", "", "", 0);
		// Customer 1 belongs to user 1, so modifying it as user 2 returns false.
		Assert.False(new DB_Customer().Modify(1, 2, "", "Li", "", "", "", 0, "", "", "", ""));
		new DB_Xianlu().Add(1, "Shanghai", "Beijing", 2, 5);
		Assert.False(new DB_Xianlu().Modify(1, 2, "Shanghai", "Wuhan", 1, 0));
		int mainOrderID = AddMainOrder("M1");
		// The third argument, 2, is the acting user, who does not own the order made by
		// AddMainOrder.
		Assert.False(new DB_MainOrders().Modify(mainOrderID, "M2", 2, System.DateTime.Now, System.DateTime.Now, "", "", "", "", "", "",
			"", 1, "", "", 0m, 0m, 0m, 0m, 0m, ""));
		Assert.False(new DB_MainOrders().CheckByUserID(mainOrderID, 2, "Zhao"));
		Assert.False(new DB_MainOrders().DeleteByUserID(mainOrderID, 2));
		Assert.False(new DB_MainOrders().DeleteByUserID(mainOrderID.ToString(), 2));
		Assert.Equal("Zhang", Column(new DB_Customer().GetDataByUserIDID(1), "CustomerName"));
		Assert.Equal("Beijing", Column(new DB_Xianlu().GetDataByID(1), "Destination"));
		// The code is still M1 and Checked is still 0, which shows that the failed Modify and
		// CheckByUserID calls left the order unchanged.
		Assert.Equal("M1,0", string.Join(",", new[] { "MainOrderCode", "Checked" }.Select(c => new DB_MainOrders().GetDataByID(mainOrderID).Rows[0][c])));
	}
}
