/*
 * Reads, inserts, updates and deletes rows of the Orders table and their OrderItem lines by
 * building SQL text and handing it to a shared Conn instance. The two search methods add one LIKE
 * or DateDiff clause per non-empty filter, collect the matching parameters in a list, and then
 * turn the leading "AND" into "WHERE". GetDataForUpLoad also looks up a route's origin and
 * destination pairs and ORs them into the filter. Add inserts the order first, then finds the new
 * ID by OrderCode and writes one OrderItem per grid row. The three helpers at the end turn grid
 * and table cell values into strings, ints and decimals, with "" or 0 as the fallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Collections;

namespace belroren.Data
{
    /// <summary>
    /// Holds no state except the conn field, so every method builds its own SQL and parameters and
    /// runs it straight away, with no transaction spanning several calls.
    /// </summary>
    public class DB_Orders
    {
        /// <summary>
        /// One Conn is created per DB_Orders object and is used by every query, insert, update and
        /// delete in this class.
        /// </summary>
        Conn conn = new Conn();

        /// <summary>
        /// 使用参数获得数据集
        /// </summary>
        /// <returns>返回DataTable数据集合</returns>
        public DataTable GetAllData(string OrderCode, string PrintCode, string Origin, string Destination, string Customer, DateTime? StartSendTime, DateTime? EndSendTime)
        {
            // Passes "*" as the column list, so this overload returns every column of the matching
            // Orders rows.
            return GetAllData(OrderCode, PrintCode, Origin, Destination, Customer, StartSendTime, EndSendTime, "*");
        }
        /// <summary>
        /// Filters are combined with AND; a filter that is null or empty is left out of the query
        /// entirely. The fields text is placed into the SELECT as given.
        /// </summary>
        public DataTable GetAllData(string OrderCode, string PrintCode, string Origin, string Destination, string Customer, DateTime? StartSendTime, DateTime? EndSendTime,string fields)
        {
            // Holds one parameter for each clause added to WhereSql, in the same order, so the
            // text and the parameters stay in step.
            ArrayList AL = new ArrayList();
            // Every clause appended below starts with "AND " so the first one can later be turned
            // into WHERE.
            string WhereSql = "";
            IDbDataParameter[] paramCollection = null;
            // Only null or "" skips a filter. A value of spaces passes this test, trims to "", and
            // the pattern becomes '%'+''+'%', which matches any non-null OrderCode.
            if (!string.IsNullOrEmpty(OrderCode))
            {
                // Substring match on both sides: a filter of "12" matches the codes "12", "A1203"
                // and "X-912".
                WhereSql += "AND OrderCode LIKE '%'+@OrderCode+'%' ";
                AL.Add(conn.CreateParameter("@OrderCode", DbType.String, OrderCode.Trim()));
            }
            if (!string.IsNullOrEmpty(PrintCode))
            {
                WhereSql += "AND PrintCode LIKE '%'+@PrintCode+'%' ";
                AL.Add(conn.CreateParameter("@PrintCode", DbType.String, PrintCode.Trim()));
            }
            if (!string.IsNullOrEmpty(Customer))
            {
                // The single @Customer parameter is used twice, so one value is checked against
                // both the consigner and the recipient column, and a row matches if either
                // contains it.
                WhereSql += "AND (Consigner LIKE '%'+@Customer+'%' OR Recipient LIKE '%'+@Customer+'%') ";
                AL.Add(conn.CreateParameter("@Customer", DbType.String, Customer.Trim()));
            }
            if (!string.IsNullOrEmpty(Origin))
            {
                WhereSql += "AND Origin LIKE '%'+@Origin+'%' ";
                AL.Add(conn.CreateParameter("@Origin", DbType.String, Origin.Trim()));
            }
            if (!string.IsNullOrEmpty(Destination))
            {
                WhereSql += "AND Destination LIKE '%'+@Destination+'%' ";
                AL.Add(conn.CreateParameter("@Destination", DbType.String, Destination.Trim()));
            }
            if (StartSendTime != null)
            {
                // Keeps rows where the DateDiff from SendDate to the start value, in the unit
                // Conn.dd gives, is zero or negative, meaning SendDate falls in the same unit as
                // the start or after it.
                WhereSql += "AND DateDiff(" + Conn.dd + ",SendDate,@StartSendTime)<=0 ";
                AL.Add(conn.CreateParameter("@StartSendTime", DbType.DateTime, StartSendTime.Value));
            }
            if (EndSendTime != null)
            {
                // The mirror of the start test: it keeps rows whose SendDate falls in the same
                // unit as the end value or before it, so the end day itself is included.
                WhereSql += "AND DateDiff(" + Conn.dd + ",SendDate,@EndSendTime)>=0 ";
                AL.Add(conn.CreateParameter("@EndSendTime", DbType.DateTime, EndSendTime.Value));
            }

            // Worked example: "AND OrderCode ... AND Origin ... " gets the prefix "AND", giving
            // "ANDAND OrderCode ... AND Origin ...". The replace then yields "WHERE OrderCode ...
            // AND Origin ...". Only the prefix forms "ANDAND", because every clause keeps a space
            // after its own AND.
            if (WhereSql != "")
            {
                WhereSql = "AND" + WhereSql;
                WhereSql = WhereSql.Replace("ANDAND", "WHERE");
            }
            // An empty column list falls back to "*" so the SELECT stays valid.
            if (fields == "")
                fields = "*";
            DataTable dt;
            // With no filters, the overload without parameters is used, and the query returns the
            // whole table.
            if (AL.Count > 0)
            {
                paramCollection = new IDbDataParameter[AL.Count];
                AL.CopyTo(paramCollection, 0);
                // Rows come back with the highest ID first.
                dt = conn.GetDataTable("SELECT " + fields + " FROM [Orders] " + WhereSql + " ORDER BY ID DESC", paramCollection);
            }
            else
            {
                dt = conn.GetDataTable("SELECT " + fields + " FROM [Orders] " + WhereSql + " ORDER BY ID DESC");
            }
            return dt;
        }

        /// <summary>
        /// Takes the same filters as GetAllData plus an optional route id (xianlu). It always
        /// selects every column.
        /// </summary>
        public DataTable GetDataForUpLoad(string OrderCode, string PrintCode, string Origin, string Destination, string Customer, DateTime? StartSendTime, DateTime? EndSendTime, int? xianlu)
        {
            ArrayList AL = new ArrayList();
            string WhereSql = "";
            IDbDataParameter[] paramCollection = null;
            if (!string.IsNullOrEmpty(OrderCode))
            {
                WhereSql += "AND OrderCode LIKE '%'+@OrderCode+'%' ";
                AL.Add(conn.CreateParameter("@OrderCode", DbType.String, OrderCode.Trim()));
            }
            if (!string.IsNullOrEmpty(PrintCode))
            {
                WhereSql += "AND PrintCode LIKE '%'+@PrintCode+'%' ";
                AL.Add(conn.CreateParameter("@PrintCode", DbType.String, PrintCode.Trim()));
            }
            if (!string.IsNullOrEmpty(Customer))
            {
                WhereSql += "AND (Consigner LIKE '%'+@Customer+'%' OR Recipient LIKE '%'+@Customer+'%') ";
                AL.Add(conn.CreateParameter("@Customer", DbType.String, Customer.Trim()));
            }
            if (!string.IsNullOrEmpty(Origin))
            {
                WhereSql += "AND Origin LIKE '%'+@Origin+'%' ";
                AL.Add(conn.CreateParameter("@Origin", DbType.String, Origin.Trim()));
            }
            if (!string.IsNullOrEmpty(Destination))
            {
                WhereSql += "AND Destination LIKE '%'+@Destination+'%' ";
                AL.Add(conn.CreateParameter("@Destination", DbType.String, Destination.Trim()));
            }
            // The route filter is added after the text filters and before the dates. The
            // parameters for it are numbered by row so their names never clash with the fixed
            // ones.
            if (xianlu != null)
            {
                string wheres = "";
                // The first SELECT gives the route's own Origin and Destination. The second adds
                // one row per XianluDetail AreaText, with an empty Origin, and that empty origin
                // later matches any order origin through LIKE '%%'. UNION also drops duplicate
                // pairs. xianlu is an int?, so it is concatenated as plain digits.
                DataTable xianlu_dt = conn.GetDataTable("SELECT Origin,Destination FROM [Xianlu] WHERE ID=" + xianlu + " union SELECT '' as Origin,AreaText as Destination FROM [XianluDetail] WHERE XianluID=" + xianlu + "");
                // Each route row becomes one "(Origin LIKE ... AND Destination LIKE ...)" group.
                // With two rows the result is "(...@XianluOrigin0...@XianluDestination0) OR
                // (...@XianluOrigin1...@XianluDestination1)".
                for (int i = 0; i < xianlu_dt.Rows.Count; i++)
                {
                    string originParam = "@XianluOrigin" + i;
                    string destinationParam = "@XianluDestination" + i;
                    // The first group is written without OR, so the joined text never starts with
                    // a dangling operator.
                    if (wheres == "")
                    {
                        wheres += "(Origin LIKE '%'+" + originParam + "+'%' AND Destination LIKE '%'+" + destinationParam + "+'%') ";
                    }
                    else
                    {
                        wheres += "OR (Origin LIKE '%'+" + originParam + "+'%' AND Destination LIKE '%'+" + destinationParam + "+'%') ";
                    }
                    // GetString turns a null cell into "". A DBNull value also prints as "", so a
                    // missing origin matches any origin.
                    AL.Add(conn.CreateParameter(originParam, DbType.String, GetString(xianlu_dt.Rows[i]["Origin"])));
                    AL.Add(conn.CreateParameter(destinationParam, DbType.String, GetString(xianlu_dt.Rows[i]["Destination"])));
                }
                // If the route lookup returns no rows, no route clause is added and the xianlu
                // filter has no effect on the result.
                if (wheres != "")
                    WhereSql += "AND (" + wheres + ") ";
            }
            if (StartSendTime != null)
            {
                WhereSql += "AND DateDiff(" + Conn.dd + ",SendDate,@StartSendTime)<=0 ";
                AL.Add(conn.CreateParameter("@StartSendTime", DbType.DateTime, StartSendTime.Value));
            }
            if (EndSendTime != null)
            {
                WhereSql += "AND DateDiff(" + Conn.dd + ",SendDate,@EndSendTime)>=0 ";
                AL.Add(conn.CreateParameter("@EndSendTime", DbType.DateTime, EndSendTime.Value));
            }

            // Same rewrite of the first AND into WHERE as in GetAllData.
            if (WhereSql != "")
            {
                WhereSql = "AND" + WhereSql;
                WhereSql = WhereSql.Replace("ANDAND", "WHERE");
            }
            DataTable dt;
            if (AL.Count > 0)
            {
                paramCollection = new IDbDataParameter[AL.Count];
                AL.CopyTo(paramCollection, 0);
                // Newest ID first, like the other search.
                dt = conn.GetDataTable("SELECT * FROM [Orders] " + WhereSql + " ORDER BY ID DESC", paramCollection);
            }
            else
            {
                dt = conn.GetDataTable("SELECT * FROM [Orders] " + WhereSql + " ORDER BY ID DESC");
            }
            return dt;
        }

        /// <summary>
        /// Returns order columns plus the product detail and remark of each linked MainOrdersDetail
        /// row. Because the WHERE tests a MainOrdersDetail column, only orders with a detail row
        /// for this MainOrderID come back. Quantity is the sum of MOPDetail.Num for that detail
        /// row; it is NULL when the row has no MOPDetail entries, since SUM over no rows gives
        /// NULL.
        /// </summary>
        public DataTable GetDataByMainOrderID(int MainOrderID)
        {
            return conn.GetDataTable("SELECT [Orders].*,[MainOrdersDetail].ProductDetail,[MainOrdersDetail].ReMark as ProReMark,(SELECT SUM(Num) FROM [MOPDetail] WHERE [MOPDetail].MODID=[MainOrdersDetail].ID) as Quantity FROM ([Orders] LEFT JOIN [MainOrdersDetail] ON ([MainOrdersDetail].OrderID=[Orders].ID)) WHERE [MainOrdersDetail].MainOrderID=" + MainOrderID);
        }
        /// <summary>
        /// Lists the OrderItem rows recorded in MOPDetail for the given main order, with
        /// MOPDetail.Num returned as LoadNum. The WHERE on MOPDetail drops items that have no entry
        /// there.
        /// </summary>
        public DataTable GetProdDetailByMainOrderID(int MainOrderID)
        {
            return conn.GetDataTable("SELECT [MOPDetail].Num as LoadNum,[OrderItem].* FROM ([OrderItem] LEFT JOIN [MOPDetail] ON ([MOPDetail].PID=[OrderItem].ID)) WHERE [MOPDetail].MainOrderID=" + MainOrderID);
        }

        /// <summary>
        /// 通过ID获得一条完整的数据
        /// </summary>
        /// <param name="ID">订单ID</param>
        /// <returns>返回DataTable数据集合</returns>
        public DataTable GetDataByID(int ID)
        {
            // ID is an int, so the concatenated text is always a plain number. The result has one
            // row, or none if no order has that ID.
            return conn.GetDataTable("SELECT * FROM [Orders] WHERE ID=" + ID);
        }

        /// <summary>
        /// 添加一条数据
        /// </summary>
        /// <returns>新记录的ID，失败返回0</returns>
        public int Add(string OrderCode, string PrintCode, DateTime SendDate, string Origin, string Destination, string CarCode, string Consigner, string ConsignerPhone, string ConsignerTel, string ConsignerUnit, string ConsignerAddress, string ConsignerZipCode, string BankName, string BankTrueName, string BankCode, string Recipient, string RecipientPhone, string RecipientTel, string RecipientUnit, string RecipientAddress, string RecipientZipCode, decimal AgentFee, int AgentFeeType, decimal ReAgentFee, int isControl, int PayType, decimal MainFare, decimal TotalFee, int isPickUp, decimal PickUpFee, int PickType, decimal SendFee, int BackBill, int BillQuantity, DateTime BackDate, string ReMark, string Transport, string Flight, decimal GroundFee, decimal Airfreight, decimal ValueAdded, decimal OtherPrice, decimal PackagePrice, System.Windows.Forms.DataGridView dt)
        {
            // The column list and the VALUES list are written in the same order; adding a column
            // means adding it to both lists and to the parameter array below.
            string sql = "INSERT INTO [Orders](";
            sql += "OrderCode,";
            sql += "PrintCode,";
            sql += "SendDate,";
            sql += "Origin,";
            sql += "Destination,";
            sql += "CarCode,";
            sql += "Consigner,";
            sql += "ConsignerPhone,";
            sql += "ConsignerTel,";
            sql += "ConsignerUnit,";
            sql += "ConsignerAddress,";
            sql += "ConsignerZipCode,";
            sql += "BankName,";
            sql += "BankTrueName,";
            sql += "BankCode,";
            sql += "Recipient,";
            sql += "RecipientPhone,";
            sql += "RecipientTel,";
            sql += "RecipientUnit,";
            sql += "RecipientAddress,";
            sql += "RecipientZipCode,";
            sql += "AgentFee,";
            sql += "AgentFeeType,";
            sql += "ReAgentFee,";
            sql += "isControl,";
            sql += "PayType,";
            sql += "TotalFee,";
            sql += "isPickUp,";
            sql += "PickUpFee,";
            sql += "PickType,";
            sql += "SendFee,";
            sql += "BackBill,";
            sql += "BillQuantity,";
            sql += "BackDate,";
            sql += "ReMark,";
            sql += "Transport,";
            sql += "Flight,";
            sql += "GroundFee,";
            sql += "Airfreight,";
            sql += "ValueAdded,";
            sql += "OtherPrice,";
            sql += "PackagePrice,";
            sql += "MainFare,";
            // Status is bracketed and, as the last column, takes no trailing comma.
            sql += "[Status]";
            sql += ") VALUES(";
            sql += "@OrderCode,";
            sql += "@PrintCode,";
            sql += "@SendDate,";
            sql += "@Origin,";
            sql += "@Destination,";
            sql += "@CarCode,";
            sql += "@Consigner,";
            sql += "@ConsignerPhone,";
            sql += "@ConsignerTel,";
            sql += "@ConsignerUnit,";
            sql += "@ConsignerAddress,";
            sql += "@ConsignerZipCode,";
            sql += "@BankName,";
            sql += "@BankTrueName,";
            sql += "@BankCode,";
            sql += "@Recipient,";
            sql += "@RecipientPhone,";
            sql += "@RecipientTel,";
            sql += "@RecipientUnit,";
            sql += "@RecipientAddress,";
            sql += "@RecipientZipCode,";
            sql += "@AgentFee,";
            sql += "@AgentFeeType,";
            sql += "@ReAgentFee,";
            sql += "@isControl,";
            sql += "@PayType,";
            sql += "@TotalFee,";
            sql += "@isPickUp,";
            sql += "@PickUpFee,";
            sql += "@PickType,";
            sql += "@SendFee,";
            sql += "@BackBill,";
            sql += "@BillQuantity,";
            sql += "@BackDate,";
            sql += "@ReMark,";
            sql += "@Transport,";
            sql += "@Flight,";
            sql += "@GroundFee,";
            sql += "@Airfreight,";
            sql += "@ValueAdded,";
            sql += "@OtherPrice,";
            sql += "@PackagePrice,";
            sql += "@MainFare,";
            // Status is written as the literal 1 rather than as a parameter, so 44 columns are
            // filled by 43 parameters.
            sql += "1";
            sql += ")";

            // The array size must equal the number of @ placeholders above. The entries follow the
            // order of the VALUES list, so index 42 is @MainFare, the last placeholder.
            IDbDataParameter[] paramCollection = new IDbDataParameter[43];
            paramCollection[0] = conn.CreateParameter("@OrderCode", DbType.String, OrderCode);
            paramCollection[1] = conn.CreateParameter("@PrintCode", DbType.String, PrintCode);
            paramCollection[2] = conn.CreateParameter("@SendDate", DbType.DateTime, SendDate);
            paramCollection[3] = conn.CreateParameter("@Origin", DbType.String, Origin);
            paramCollection[4] = conn.CreateParameter("@Destination", DbType.String, Destination);
            paramCollection[5] = conn.CreateParameter("@CarCode", DbType.String, CarCode);
            paramCollection[6] = conn.CreateParameter("@Consigner", DbType.String, Consigner);
            paramCollection[7] = conn.CreateParameter("@ConsignerPhone", DbType.String, ConsignerPhone);
            paramCollection[8] = conn.CreateParameter("@ConsignerTel", DbType.String, ConsignerTel);
            paramCollection[9] = conn.CreateParameter("@ConsignerUnit", DbType.String, ConsignerUnit);
            paramCollection[10] = conn.CreateParameter("@ConsignerAddress", DbType.String, ConsignerAddress);
            paramCollection[11] = conn.CreateParameter("@ConsignerZipCode", DbType.String, ConsignerZipCode);
            paramCollection[12] = conn.CreateParameter("@BankName", DbType.String, BankName);
            paramCollection[13] = conn.CreateParameter("@BankTrueName", DbType.String, BankTrueName);
            paramCollection[14] = conn.CreateParameter("@BankCode", DbType.String, BankCode);
            paramCollection[15] = conn.CreateParameter("@Recipient", DbType.String, Recipient);
            paramCollection[16] = conn.CreateParameter("@RecipientPhone", DbType.String, RecipientPhone);
            paramCollection[17] = conn.CreateParameter("@RecipientTel", DbType.String, RecipientTel);
            paramCollection[18] = conn.CreateParameter("@RecipientUnit", DbType.String, RecipientUnit);
            paramCollection[19] = conn.CreateParameter("@RecipientAddress", DbType.String, RecipientAddress);
            paramCollection[20] = conn.CreateParameter("@RecipientZipCode", DbType.String, RecipientZipCode);
            paramCollection[21] = conn.CreateParameter("@AgentFee", DbType.Decimal, AgentFee);
            paramCollection[22] = conn.CreateParameter("@AgentFeeType", DbType.Int32, AgentFeeType);
            paramCollection[23] = conn.CreateParameter("@ReAgentFee", DbType.Decimal, ReAgentFee);
            paramCollection[24] = conn.CreateParameter("@isControl", DbType.Int32, isControl);
            paramCollection[25] = conn.CreateParameter("@PayType", DbType.Int32, PayType);
            paramCollection[26] = conn.CreateParameter("@TotalFee", DbType.Decimal, TotalFee);
            paramCollection[27] = conn.CreateParameter("@isPickUp", DbType.Int32, isPickUp);
            paramCollection[28] = conn.CreateParameter("@PickUpFee", DbType.Decimal, PickUpFee);
            paramCollection[29] = conn.CreateParameter("@PickType", DbType.Int32, PickType);
            paramCollection[30] = conn.CreateParameter("@SendFee", DbType.Decimal, SendFee);
            paramCollection[31] = conn.CreateParameter("@BackBill", DbType.Int32, BackBill);
            paramCollection[32] = conn.CreateParameter("@BillQuantity", DbType.Int32, BillQuantity);
            paramCollection[33] = conn.CreateParameter("@BackDate", DbType.DateTime, BackDate);
            paramCollection[34] = conn.CreateParameter("@ReMark", DbType.String, ReMark);
            paramCollection[35] = conn.CreateParameter("@Transport", DbType.String, Transport);
            paramCollection[36] = conn.CreateParameter("@Flight", DbType.String, Flight);
            paramCollection[37] = conn.CreateParameter("@GroundFee", DbType.Decimal, GroundFee);
            paramCollection[38] = conn.CreateParameter("@Airfreight", DbType.Decimal, Airfreight);
            paramCollection[39] = conn.CreateParameter("@ValueAdded", DbType.Decimal, ValueAdded);
            paramCollection[40] = conn.CreateParameter("@OtherPrice", DbType.Decimal, OtherPrice);
            paramCollection[41] = conn.CreateParameter("@PackagePrice", DbType.Decimal, PackagePrice);
            paramCollection[42] = conn.CreateParameter("@MainFare", DbType.Decimal, MainFare);
            // The order items are written only when the order insert reports at least one affected
            // row; otherwise nothing more is done and 0 is returned.
            if (conn.Execute(sql, paramCollection) > 0)
            {
                // The new row is found again by its OrderCode: the newest row with that code.
                int ID = conn.ExecuteCount("SELECT TOP 1 ID FROM [Orders] WHERE OrderCode=@OrderCode ORDER BY ID DESC", conn.CreateParameter("@OrderCode", DbType.String, OrderCode));
                // Each grid row whose ProductName cell is non-null becomes one OrderItem row tied
                // to the new ID; rows with a null ProductName are skipped.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (dt.Rows[i].Cells["ProductName"].Value != null)
                    {
                        string sqlx = "INSERT INTO [OrderItem](ProductName,ProduRemark,Num,Quantity,PerPrice,Volume,Weight,ProductPrice,PremiumRate,InsuranceFee,Package,ClassID,OrderID,ProductCode,PriceType) ";
                        // The new order ID is put into the text as a number; the other values go
                        // through parameters.
                        sqlx += "VALUES(@ProductName,@ProduRemark,@Num,@Quantity,@PerPrice,@Volume,@Weight,@ProductPrice,@PremiumRate,@InsuranceFee,@Package,@ClassID," + ID + ",@ProductCode,@PriceType)";
                        // The helpers turn a null cell into "" or 0 and a value that cannot be
                        // converted into 0, so an empty Num or Weight cell is stored as 0 rather
                        // than failing the insert.
                        string ProductName = GetString(dt.Rows[i].Cells["ProductName"].Value);
                        string ProductCode = GetString(dt.Rows[i].Cells["ProductCode"].Value);
                        string ProduRemark = GetString(dt.Rows[i].Cells["ProduRemark"].Value);
                        int Num = MyToInt32(dt.Rows[i].Cells["Num"].Value);
                        int Quantity = MyToInt32(dt.Rows[i].Cells["Quantity"].Value);
                        decimal PerPrice = MyToDecimal(dt.Rows[i].Cells["PerPrice"].Value);
                        decimal Volume = MyToDecimal(dt.Rows[i].Cells["Volume"].Value);
                        decimal Weight = MyToDecimal(dt.Rows[i].Cells["Weight"].Value);
                        decimal ProductPrice = MyToDecimal(dt.Rows[i].Cells["ProductPrice"].Value);
                        string PriceType = GetString(dt.Rows[i].Cells["PriceType"].Value);
                        decimal PremiumRate = MyToDecimal(dt.Rows[i].Cells["PremiumRate"].Value);
                        decimal InsuranceFee = MyToDecimal(dt.Rows[i].Cells["InsuranceFee"].Value);
                        string Package = GetString(dt.Rows[i].Cells["Package"].Value);
                        int ClassID = MyToInt32(dt.Rows[i].Cells["ClassID"].Value);
                        // Fourteen parameters for the fourteen @ names in sqlx, in the order of
                        // its VALUES list; OrderID is the one column given as text.
                        IDbDataParameter[] paramCollectionx = new IDbDataParameter[14];
                        paramCollectionx[0] = conn.CreateParameter("@ProductName", DbType.String, ProductName);
                        paramCollectionx[1] = conn.CreateParameter("@ProduRemark", DbType.String, ProduRemark);
                        paramCollectionx[2] = conn.CreateParameter("@Num", DbType.Int32, Num);
                        paramCollectionx[3] = conn.CreateParameter("@Quantity", DbType.Int32, Quantity);
                        paramCollectionx[4] = conn.CreateParameter("@PerPrice", DbType.Decimal, PerPrice);
                        paramCollectionx[5] = conn.CreateParameter("@Volume", DbType.Decimal, Volume);
                        paramCollectionx[6] = conn.CreateParameter("@Weight", DbType.Decimal, Weight);
                        paramCollectionx[7] = conn.CreateParameter("@ProductPrice", DbType.Decimal, ProductPrice);
                        paramCollectionx[8] = conn.CreateParameter("@PremiumRate", DbType.Decimal, PremiumRate);
                        paramCollectionx[9] = conn.CreateParameter("@InsuranceFee", DbType.Decimal, InsuranceFee);
                        paramCollectionx[10] = conn.CreateParameter("@Package", DbType.String, Package);
                        paramCollectionx[11] = conn.CreateParameter("@ClassID", DbType.Int32, ClassID);
                        paramCollectionx[12] = conn.CreateParameter("@ProductCode", DbType.String, ProductCode);
                        paramCollectionx[13] = conn.CreateParameter("@PriceType", DbType.String, PriceType);
                        // The result of each item insert is not checked, so the order ID is
                        // returned even if an item row was not written.
                        conn.Execute(sqlx, paramCollectionx);
                    }
                }
                // The ID found by the OrderCode lookup above is the value returned, and the caller
                // uses it as the new order's key.
                return ID;
            }
            return 0;
        }


        /// <summary>
        /// 根据ID修改数据
        /// </summary>
        /// <returns>返回true和false,true为成功，false为不成功</returns>
        public bool Modify(string OrderCode, string PrintCode, DateTime SendDate, string Origin, string Destination, string CarCode, string Consigner, string ConsignerPhone, string ConsignerTel, string ConsignerUnit, string ConsignerAddress, string ConsignerZipCode, string BankName, string BankTrueName, string BankCode, string Recipient, string RecipientPhone, string RecipientTel, string RecipientUnit, string RecipientAddress, string RecipientZipCode, decimal AgentFee, int AgentFeeType, decimal ReAgentFee, int isControl, int PayType, decimal MainFare, decimal TotalFee, int isPickUp, decimal PickUpFee, int PickType, decimal SendFee, int BackBill, int BillQuantity, DateTime BackDate, string ReMark, string Transport, string Flight, decimal GroundFee, decimal Airfreight, decimal ValueAdded, decimal OtherPrice, decimal PackagePrice, int ID)
        {
            // Sets the same columns as Add, except Status, which keeps whatever value the row
            // already has.
            string sql = "UPDATE [Orders] SET ";
            sql += "OrderCode=@OrderCode,";
            sql += "PrintCode=@PrintCode,";
            sql += "SendDate=@SendDate,";
            sql += "Origin=@Origin,";
            sql += "Destination=@Destination,";
            sql += "CarCode=@CarCode,";
            sql += "Consigner=@Consigner,";
            sql += "ConsignerPhone=@ConsignerPhone,";
            sql += "ConsignerTel=@ConsignerTel,";
            sql += "ConsignerUnit=@ConsignerUnit,";
            sql += "ConsignerAddress=@ConsignerAddress,";
            sql += "ConsignerZipCode=@ConsignerZipCode,";
            sql += "BankName=@BankName,";
            sql += "BankTrueName=@BankTrueName,";
            sql += "BankCode=@BankCode,";
            sql += "Recipient=@Recipient,";
            sql += "RecipientPhone=@RecipientPhone,";
            sql += "RecipientTel=@RecipientTel,";
            sql += "RecipientUnit=@RecipientUnit,";
            sql += "RecipientAddress=@RecipientAddress,";
            sql += "RecipientZipCode=@RecipientZipCode,";
            sql += "AgentFee=@AgentFee,";
            sql += "AgentFeeType=@AgentFeeType,";
            sql += "ReAgentFee=@ReAgentFee,";
            sql += "isControl=@isControl,";
            sql += "PayType=@PayType,";
            sql += "TotalFee=@TotalFee,";
            sql += "isPickUp=@isPickUp,";
            sql += "PickUpFee=@PickUpFee,";
            sql += "PickType=@PickType,";
            sql += "SendFee=@SendFee,";
            sql += "BackBill=@BackBill,";
            sql += "BillQuantity=@BillQuantity,";
            sql += "BackDate=@BackDate,";
            sql += "ReMark=@ReMark,";
            sql += "Transport=@Transport,";
            sql += "Flight=@Flight,";
            sql += "GroundFee=@GroundFee,";
            sql += "Airfreight=@Airfreight,";
            sql += "ValueAdded=@ValueAdded,";
            sql += "OtherPrice=@OtherPrice,";
            sql += "PackagePrice=@PackagePrice,";
            sql += "MainFare=@MainFare";
            // ID is an int, so the WHERE text is a plain number; only that one row can be changed.
            sql += " WHERE ID=" + ID;

            // Forty-three parameters in the order of the SET list, ending with @MainFare as index
            // 42.
            IDbDataParameter[] paramCollection = new IDbDataParameter[43];
            paramCollection[0] = conn.CreateParameter("@OrderCode", DbType.String, OrderCode);
            paramCollection[1] = conn.CreateParameter("@PrintCode", DbType.String, PrintCode);
            paramCollection[2] = conn.CreateParameter("@SendDate", DbType.DateTime, SendDate);
            paramCollection[3] = conn.CreateParameter("@Origin", DbType.String, Origin);
            paramCollection[4] = conn.CreateParameter("@Destination", DbType.String, Destination);
            paramCollection[5] = conn.CreateParameter("@CarCode", DbType.String, CarCode);
            paramCollection[6] = conn.CreateParameter("@Consigner", DbType.String, Consigner);
            paramCollection[7] = conn.CreateParameter("@ConsignerPhone", DbType.String, ConsignerPhone);
            paramCollection[8] = conn.CreateParameter("@ConsignerTel", DbType.String, ConsignerTel);
            paramCollection[9] = conn.CreateParameter("@ConsignerUnit", DbType.String, ConsignerUnit);
            paramCollection[10] = conn.CreateParameter("@ConsignerAddress", DbType.String, ConsignerAddress);
            paramCollection[11] = conn.CreateParameter("@ConsignerZipCode", DbType.String, ConsignerZipCode);
            paramCollection[12] = conn.CreateParameter("@BankName", DbType.String, BankName);
            paramCollection[13] = conn.CreateParameter("@BankTrueName", DbType.String, BankTrueName);
            paramCollection[14] = conn.CreateParameter("@BankCode", DbType.String, BankCode);
            paramCollection[15] = conn.CreateParameter("@Recipient", DbType.String, Recipient);
            paramCollection[16] = conn.CreateParameter("@RecipientPhone", DbType.String, RecipientPhone);
            paramCollection[17] = conn.CreateParameter("@RecipientTel", DbType.String, RecipientTel);
            paramCollection[18] = conn.CreateParameter("@RecipientUnit", DbType.String, RecipientUnit);
            paramCollection[19] = conn.CreateParameter("@RecipientAddress", DbType.String, RecipientAddress);
            paramCollection[20] = conn.CreateParameter("@RecipientZipCode", DbType.String, RecipientZipCode);
            paramCollection[21] = conn.CreateParameter("@AgentFee", DbType.Decimal, AgentFee);
            paramCollection[22] = conn.CreateParameter("@AgentFeeType", DbType.Int32, AgentFeeType);
            paramCollection[23] = conn.CreateParameter("@ReAgentFee", DbType.Decimal, ReAgentFee);
            paramCollection[24] = conn.CreateParameter("@isControl", DbType.Int32, isControl);
            paramCollection[25] = conn.CreateParameter("@PayType", DbType.Int32, PayType);
            paramCollection[26] = conn.CreateParameter("@TotalFee", DbType.Decimal, TotalFee);
            paramCollection[27] = conn.CreateParameter("@isPickUp", DbType.Int32, isPickUp);
            paramCollection[28] = conn.CreateParameter("@PickUpFee", DbType.Decimal, PickUpFee);
            paramCollection[29] = conn.CreateParameter("@PickType", DbType.Int32, PickType);
            paramCollection[30] = conn.CreateParameter("@SendFee", DbType.Decimal, SendFee);
            paramCollection[31] = conn.CreateParameter("@BackBill", DbType.Int32, BackBill);
            paramCollection[32] = conn.CreateParameter("@BillQuantity", DbType.Int32, BillQuantity);
            paramCollection[33] = conn.CreateParameter("@BackDate", DbType.DateTime, BackDate);
            paramCollection[34] = conn.CreateParameter("@ReMark", DbType.String, ReMark);
            paramCollection[35] = conn.CreateParameter("@Transport", DbType.String, Transport);
            paramCollection[36] = conn.CreateParameter("@Flight", DbType.String, Flight);
            paramCollection[37] = conn.CreateParameter("@GroundFee", DbType.Decimal, GroundFee);
            paramCollection[38] = conn.CreateParameter("@Airfreight", DbType.Decimal, Airfreight);
            paramCollection[39] = conn.CreateParameter("@ValueAdded", DbType.Decimal, ValueAdded);
            paramCollection[40] = conn.CreateParameter("@OtherPrice", DbType.Decimal, OtherPrice);
            paramCollection[41] = conn.CreateParameter("@PackagePrice", DbType.Decimal, PackagePrice);
            paramCollection[42] = conn.CreateParameter("@MainFare", DbType.Decimal, MainFare);
            // Returns true when at least one row was updated; an ID that matches no row gives
            // false.
            if (conn.Execute(sql, paramCollection) > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 根据ID删除一条数据
        /// </summary>
        /// <param name="ID">订单ID</param>
        /// <returns>返回true和false,true为成功，false为不成功</returns>
        public bool Delete(int ID)
        {
            // Removes only the Orders row; OrderItem or detail rows that point to it are not
            // touched here.
            int i = conn.Execute("DELETE FROM [Orders] WHERE ID=" + ID);
            return i > 0;
        }
        /// <summary>
        /// 按照编号字符串删除数据
        /// </summary>
        /// <param name="ids">逗号分隔的订单ID</param>
        /// <returns>返回true和false,true为成功，false为不成功</returns>
        public bool Delete(string ids)
        {
            // A null or empty list returns false at once, without reaching the database.
            if (string.IsNullOrEmpty(ids)) return false;
            List<string> idList = new List<string>();
            // Each comma-separated part is trimmed and parsed, and parts that are not integers are
            // dropped. Example: "3, x ,05" keeps "3" and "5" and becomes IN(3,5), because
            // id.ToString() rewrites "05" as "5".
            foreach (string part in ids.Split(','))
            {
                int id;
                if (int.TryParse(part.Trim(), out id))
                    idList.Add(id.ToString());
            }
            // If no part parsed, no query runs, so an input such as ",,abc" returns false.
            if (idList.Count == 0) return false;
            int i = conn.Execute("DELETE FROM [Orders] WHERE ID IN(" + string.Join(",", idList) + ")");
            // True when any row was deleted, even if some of the listed IDs did not exist.
            return i > 0;
        }

        /// <summary>
        /// Converts a cell or field to text with "" in place of null; a DBNull value also yields
        /// "", because its ToString is empty.
        /// </summary>
        public string GetString(object obj)
        {
            if (obj != null)
                return obj.ToString();
            else
                return "";
        }
        /// <summary>
        /// Convert.ToInt32 returns 0 for null and rounds fractions to the nearest even number
        /// (decimal 2.5 gives 2, 3.5 gives 4). Text that does not parse, such as "abc" or "3.5",
        /// throws, and the catch turns that into 0, as it does for DBNull.
        /// </summary>
        public int MyToInt32(object obj)
        {
            try
            {
                return Convert.ToInt32(obj);
            }
            catch
            {
                return 0;
            }
        }
        /// <summary>
        /// Convert.ToDecimal gives 0 for null and parses text with the current culture, so "12.5"
        /// gives 12.5 where the dot is the decimal mark. Unparseable text and DBNull throw, and the
        /// catch returns 0.
        /// </summary>
        public decimal MyToDecimal(object obj)
        {
            try
            {
                return Convert.ToDecimal(obj);
            }
            catch
            {
                return 0;
            }
        }

    }
}
