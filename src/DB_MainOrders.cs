/*
 * Manages main order records in a table whose name is Conn.AppPrefix followed by MainOrders, and
 * keeps the linked MOPDetail, MainOrdersDetail and Orders rows in step with them. Searches build a
 * WHERE clause from whichever filters are non-empty and bind their values as parameters; IDs, user
 * IDs and decimal amounts are joined into the SQL text. Deletions remove the main row and then
 * cascade: they clear MOPDetail, reset linked Orders to Status 1 and clear MainOrdersDetail.
 * Checking a main order sets its linked Orders to Status 3. The user-scoped variants add a UserID
 * condition, which limits main-row changes to that user's rows.
 */
namespace belroren.Data
{
	using System;
	using System.Data;
	using System.Collections;
	using System.Globalization;
	using System.Data.SqlClient;


  /// <summary>
	/// 运单
	/// </summary>
	public class DB_MainOrders
	{
		//私有变量
		private Conn conn;
		/// <summary>
		/// Set once in the constructor to the prefixed table name and used by every main order
		/// statement, while the related tables are named without the prefix.
		/// </summary>
		private string TableName;
		//构造函数
		public DB_MainOrders()
		{
			conn = new Conn();
			TableName = Conn.AppPrefix +"MainOrders";
		}

		/// <summary>
		/// 得到所有数据
		/// </summary>
		/// <returns>DataTable</returns>
		public DataTable GetAllData(string MainOrderCode,string OrderCode,string CarCode,string Origin,string Destination)
		{
      return GetAllData(MainOrderCode, OrderCode,CarCode, Origin, Destination, "");
		}
    public DataTable GetAllData(string MainOrderCode, string OrderCode, string CarCode, string Origin, string Destination, string Fields)
    {
      IDbDataParameter[] parms = null;
      ArrayList parmList = new ArrayList();
      string RowFilter = "";

      // Each non-empty filter appends a clause starting with "AND " and adds its trimmed value as
      // a parameter. The code fields match as substrings through LIKE with % on both sides.
      if (!string.IsNullOrEmpty(MainOrderCode))
      {
        RowFilter += "AND [MainOrderCode] LIKE '%'+@MainOrderCode+'%' ";
        parmList.Add(conn.CreateParameter("@MainOrderCode", DbType.String, MainOrderCode.Trim()));
      }
      if (!string.IsNullOrEmpty(OrderCode))
      {
        // OrderCode is matched exactly. It selects main orders that have a MainOrdersDetail row
        // whose joined Orders row carries that code, and DISTINCT keeps repeats out of the
        // subquery list.
        RowFilter += "AND [ID] IN(SELECT DISTINCT MO.MainOrderID FROM [MainOrdersDetail] MO LEFT JOIN [Orders] O ON O.ID=MO.OrderID WHERE O.OrderCode=@OrderCode) ";
        parmList.Add(conn.CreateParameter("@OrderCode", DbType.String, OrderCode.Trim()));
      }
      if (!string.IsNullOrEmpty(CarCode))
      {
        RowFilter += "AND [CarCode] LIKE '%'+@CarCode+'%' ";
        parmList.Add(conn.CreateParameter("@CarCode", DbType.String, CarCode.Trim()));
      }
      if (!string.IsNullOrEmpty(Origin))
      {
        RowFilter += "AND [Origin] LIKE '%'+@Origin+'%' ";
        parmList.Add(conn.CreateParameter("@Origin", DbType.String, Origin.Trim()));
      }
      if (!string.IsNullOrEmpty(Destination))
        {
          RowFilter += "AND [Destination] LIKE '%'+@Destination+'%' ";
          parmList.Add(conn.CreateParameter("@Destination", DbType.String, Destination.Trim()));
        }
        if (RowFilter != "")
      {
        // With only CarCode "Z9" given, "AND [CarCode] LIKE ..." becomes "ANDAND [CarCode] LIKE
        // ..." and then "WHERE [CarCode] LIKE ...", while any later clauses keep their "AND".
        RowFilter = "AND" + RowFilter;
        RowFilter = RowFilter.Replace("ANDAND", "WHERE");
      }
      // Fields is placed into the select list exactly as given, so it must be a valid column list;
      // an empty string selects all columns.
      if (Fields == "") Fields = "*";
		// The two branches differ only in whether a parameter array is passed, since with no
		// filters there are no parameters to send.
		if (parmList.Count > 0)
		{
          parms = new IDbDataParameter[parmList.Count];
		  parmList.CopyTo(parms);
          return conn.GetDataTable("SELECT " + Fields + " FROM [" + TableName + "] " + RowFilter + " ORDER BY ID DESC", parms);
		}
		else
		{
          return conn.GetDataTable("SELECT " + Fields + " FROM [" + TableName + "] " + RowFilter + " ORDER BY ID DESC");
		}
    }
    /// <summary>
    /// 得到指定字段的数据
    /// </summary>
    /// <param name="Fields">要返回的字段名</param>
    /// <param name="RowFilter">指定查询条件</param>
    /// <param name="Sort">指定排序</param>
    public DataTable GetDesignateData(string Fields, string RowFilter, string Sort)
    {
      if (Fields == "") Fields = "*";
      // RowFilter and Sort are inserted verbatim, so callers supply the keywords themselves, e.g.
      // "WHERE Checked=0" and "ORDER BY ID DESC". Empty strings give an unfiltered, unordered
      // query.
      return conn.GetDataTable("SELECT " + Fields + " FROM [" + TableName + "] " + RowFilter + " " + Sort);
    }

    //检查是否为ID列表
    private static bool IsIDList(string IDS)
    {
      // Accepts only a non-empty string whose comma-separated pieces all parse as long after
      // trimming. For example, "10, 11" passes, while "10,,11" and "10-11" do not.
      if (string.IsNullOrEmpty(IDS)) return false;
      foreach (string s in IDS.Split(','))
      {
        long n;
        if (!long.TryParse(s.Trim(), out n)) return false;
      }
      return true;
    }

    #region 删除记录

    /// <summary>
    /// 删除指定记录
    /// </summary>
    /// <param name="ID">信息ID</param>
    /// <returns>是否删除成功</returns>
    public bool Delete(int ID)
    {
      // Returns true only when exactly one main row was removed. The cleanup below runs whether or
      // not a row was removed.
      int iResult = conn.Execute("DELETE FROM [" + TableName + "] WHERE ID=" + ID);

      //删除相关数据
      conn.Execute("DELETE FROM [MOPDetail] WHERE MainOrderID=" + ID);
      // Must run before MainOrdersDetail is cleared, because it finds the orders through those
      // rows. Orders with a Status above 0 go back to 1.
      conn.Execute("UPDATE [Orders] SET [Status]=1 WHERE [Status]>0 AND ID IN(SELECT OrderID FROM [MainOrdersDetail] WHERE MainOrderID=" + ID + ")");
      conn.Execute("DELETE FROM [MainOrdersDetail] WHERE MainOrderID=" + ID);

      return iResult == 1 ? true : false;
    }
    public bool DeleteByUserID(int ID, int UserID)
    {
      // The main delete requires a matching UserID. Each cleanup also requires that the main order
      // no longer exists, so if the row belongs to another user and survives, its details and
      // orders are left untouched.
      int iResult = conn.Execute("DELETE FROM [" + TableName + "] WHERE UserID=" + UserID + " AND ID=" + ID);

      //删除相关数据
      conn.Execute("DELETE FROM [MOPDetail] WHERE MainOrderID=" + ID + " AND MainOrderID NOT IN(SELECT ID FROM [" + TableName + "])");
      conn.Execute("UPDATE [Orders] SET [Status]=1 WHERE [Status]>0 AND ID IN(SELECT OrderID FROM [MainOrdersDetail] WHERE MainOrderID=" + ID + " AND MainOrderID NOT IN(SELECT ID FROM [" + TableName + "]))");
      conn.Execute("DELETE FROM [MainOrdersDetail] WHERE MainOrderID=" + ID + " AND MainOrderID NOT IN(SELECT ID FROM [" + TableName + "])");

      return iResult >= 1 ? true : false;
    }


    #endregion
    /// <summary>
    /// 删除指定记录
    /// </summary>
    /// <param name="ID">信息ID列表</param>
    /// <returns>是否删除成功</returns>
    public bool Delete(string ID)
    {
      // The list is checked first because it is joined into every IN clause below. The cascade
      // then mirrors Delete(int) for all listed IDs and returns true if at least one main row
      // went.
      if (!IsIDList(ID)) return false;
      int iResult = conn.Execute("DELETE FROM [" + TableName + "] WHERE ID in(" + ID + ")");

      //删除相关数据
      conn.Execute("DELETE FROM [MOPDetail] WHERE MainOrderID IN(" + ID + ")");
      conn.Execute("UPDATE [Orders] SET [Status]=1 WHERE [Status]>0 AND ID IN(SELECT OrderID FROM [MainOrdersDetail] WHERE MainOrderID IN(" + ID + "))");
      conn.Execute("DELETE FROM [MainOrdersDetail] WHERE MainOrderID IN(" + ID + ")");

      return iResult >= 1 ? true : false;
    }
    public bool DeleteByUserID(string ID, int UserID)
    {
      if (!IsIDList(ID)) return false;
      // Only the listed rows owned by UserID are deleted. The NOT IN guard restricts each cleanup
      // to listed IDs whose main row is now gone, so rows of other users among the IDs keep their
      // details.
      int iResult = conn.Execute("DELETE FROM [" + TableName + "] WHERE UserID=" + UserID + " AND ID in(" + ID + ")");

      //删除相关数据
      conn.Execute("DELETE FROM [MOPDetail] WHERE MainOrderID IN(" + ID + ") AND MainOrderID NOT IN(SELECT ID FROM [" + TableName + "])");
      conn.Execute("UPDATE [Orders] SET [Status]=1 WHERE [Status]>0 AND ID IN(SELECT OrderID FROM [MainOrdersDetail] WHERE MainOrderID IN(" + ID + ") AND MainOrderID NOT IN(SELECT ID FROM [" + TableName + "]))");
      conn.Execute("DELETE FROM [MainOrdersDetail] WHERE MainOrderID IN(" + ID + ") AND MainOrderID NOT IN(SELECT ID FROM [" + TableName + "])");

      return iResult >= 1 ? true : false;
    }

    public bool CheckByUserID(long ID, int UserID, string TrueName)
    {
      // A null TrueName is stored as an empty checker name, and the check time is the current
      // local time.
      IDbDataParameter[] parms = {
        conn.CreateParameter("@Checker", DbType.String, TrueName ?? ""),
        conn.CreateParameter("@CheckTime", DbType.DateTime, DateTime.Now)
      };
      // The Checked=0 condition means a second check of the same order changes nothing and returns
      // false. Linked orders move to Status 3 only when the main row was actually updated.
      int iResult = conn.Execute("UPDATE [" + TableName + "] SET Checked=1, Checker=@Checker,CheckTime=@CheckTime WHERE UserID=" + UserID + " AND Checked=0 AND ID=" + ID + "", parms);
      if (iResult > 0) conn.Execute("UPDATE [Orders] SET Status=3 WHERE ID IN(SELECT DISTINCT OrderID FROM [MainOrdersDetail] WHERE MainOrderID=" + ID + ")");
      return iResult >= 1 ? true : false;
    }

    public bool CheckByUserID(string IDS, int UserID, string TrueName)
    {

      int iResult;
      if (!IsIDList(IDS)) return false;
      IDbDataParameter[] parms = {
        conn.CreateParameter("@Checker", DbType.String, TrueName ?? ""),
        conn.CreateParameter("@CheckTime", DbType.DateTime, DateTime.Now)
      };
      // Unlike the single-ID version, there is no Checked=0 condition, so already checked rows are
      // stamped again with the new checker and time. The nested subquery limits the Orders update
      // to listed IDs owned by UserID.
      iResult = conn.Execute("UPDATE [" + TableName + "] SET Checked=1, Checker=@Checker,CheckTime=@CheckTime WHERE UserID=" + UserID + " AND ID in(" + IDS + ")", parms);
      if (iResult > 0) conn.Execute("UPDATE [Orders] SET Status=3 WHERE ID IN(SELECT DISTINCT OrderID FROM [MainOrdersDetail] WHERE MainOrderID IN(SELECT ID FROM [" + TableName + "] WHERE UserID=" + UserID + " AND ID IN(" + IDS + ")))");
      return iResult >= 1 ? true : false;
    }

		/// <summary>
    /// 查询指定记录
		/// </summary>
		/// <param name="ID">ID</param>
    /// <returns>DataTable</returns>
		public DataTable GetDataByID(long ID)
		{
				return conn.GetDataTable("SELECT * FROM [" + TableName + "] WHERE ID=" + ID);
		}
    /// <summary>
    /// Both conditions must hold, so a row belonging to another user is not returned.
    /// </summary>
    public DataTable GetDataByUserIDID(int UserID, long ID)
    {
      return conn.GetDataTable("SELECT * FROM [" + TableName + "] WHERE UserID=" + UserID + " AND ID=" + ID);
    }
    public DataTable GetDataByUserID(int UserID)
    {
      return conn.GetDataTable("SELECT * FROM [" + TableName + "] WHERE UserID=" + UserID + " ORDER BY ID DESC");
    }

		#region 增加记录

		/// <summary>
		/// 增加记录
		/// </summary>
		/// <returns>是否增加成功</returns>
		public int Add(string MainOrderCode, int UserID, DateTime SendTime, DateTime ArriveTime, string Origin,
      string Destination, string Company, string Contacter, string ContacterPhone, string ContacterTel, string ContacterAddress,
      int TransportType, string CarCode, string Driver,decimal MainFare, decimal NowPay, decimal AgentFee, decimal LoadFee, decimal UnLoadFee, string ReMark, int xianluid)
		{
      // CreateTime and CheckTime both get the current time, formatted to whole seconds and parsed
      // back, which drops the fraction (10:15:30.742 becomes 10:15:30). ActualArrivalTime starts
      // equal to ArriveTime.
      System.Data.IDbDataParameter[] parms ={
                conn.CreateParameter("@MainOrderCode", DbType.String, MainOrderCode),
                conn.CreateParameter("@Origin", DbType.String, Origin),
                conn.CreateParameter("@Destination", DbType.String, Destination),
                conn.CreateParameter("@Company", DbType.String, Company),
                conn.CreateParameter("@Contacter", DbType.String, Contacter),
                conn.CreateParameter("@ContacterPhone", DbType.String, ContacterPhone),
                conn.CreateParameter("@ContacterTel", DbType.String, ContacterTel),
                conn.CreateParameter("@ContacterAddress", DbType.String, ContacterAddress),
                conn.CreateParameter("@CarCode", DbType.String, CarCode),
                conn.CreateParameter("@Driver", DbType.String, Driver),
                conn.CreateParameter("@ReMark", DbType.String, ReMark),
                conn.CreateParameter("@CreateTime", DbType.DateTime, Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"))),
                conn.CreateParameter("@SendTime", DbType.DateTime, SendTime),
                conn.CreateParameter("@ArriveTime", DbType.DateTime, ArriveTime),
                conn.CreateParameter("@ActualArrivalTime", DbType.DateTime, ArriveTime),
                 conn.CreateParameter("@CheckTime", DbType.DateTime, Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"))),
      };
      // UserID, TransportType, the five amounts and xianluid are joined into the text. Decimals
      // use the invariant culture so the separator is always a dot: 12.5m is written as 12.5 even
      // where the current culture would give 12,5.
      string SQL = "INSERT INTO [" + TableName + "](UserID, MainOrderCode, Origin, Destination, Company, Contacter, ContacterPhone, " +
                "ContacterTel, ContacterAddress, CarCode, Driver, ReMark, CreateTime, SendTime, ArriveTime," +
                " ActualArrivalTime, CheckTime, TransportType, MainFare, NowPay, AgentFee, LoadFee, UnLoadFee, XianluID) VALUES(" + UserID + ", @MainOrderCode, @Origin, @Destination, @Company, @Contacter, @ContacterPhone, " +
                "@ContacterTel, @ContacterAddress, @CarCode, @Driver, @ReMark, @CreateTime, @SendTime, @ArriveTime," +
                " @ActualArrivalTime, @CheckTime, " + TransportType + ", " + MainFare.ToString(CultureInfo.InvariantCulture) + ", " + NowPay.ToString(CultureInfo.InvariantCulture) + ", " + AgentFee.ToString(CultureInfo.InvariantCulture) + ", " + LoadFee.ToString(CultureInfo.InvariantCulture) + ", " + UnLoadFee.ToString(CultureInfo.InvariantCulture) + ", " + xianluid + ")";

          int iResult = conn.Execute(SQL, parms);
          // The new ID is looked up as the highest ID with the same MainOrderCode for this user.
          // The method returns 0 when the insert did not affect exactly one row or the lookup
          // finds nothing.
          if (iResult == 1)
          {
            object obj = conn.GetScalar("SELECT TOP 1 ID FROM [" + TableName + "] WHERE MainOrderCode=@MainOrderCode AND UserID=" + UserID + " ORDER BY ID DESC",
              new IDbDataParameter[] { conn.CreateParameter("@MainOrderCode", DbType.String, MainOrderCode) });
            if (obj != null && obj != DBNull.Value) 
                return Convert.ToInt32(obj);
            else
                return 0;
		    }
            else
            return 0;
		}

		#endregion

		#region 修改记录

		/// <summary>
		/// 修改记录
		/// </summary>
		/// <returns>是否修改成功</returns>
		public bool Modify(int ID, string MainOrderCode, int UserID, DateTime SendTime, DateTime ArriveTime, string Origin,
      string Destination, string Company, string Contacter, string ContacterPhone, string ContacterTel, string ContacterAddress,
      int TransportType, string CarCode, string Driver, decimal MainFare, decimal NowPay, decimal AgentFee, decimal LoadFee, decimal UnLoadFee, string ReMark)
		{
       System.Data.IDbDataParameter[] parms ={
              
                conn.CreateParameter("@MainOrderCode", DbType.String, MainOrderCode),
                conn.CreateParameter("@SendTime", DbType.DateTime, SendTime),
                conn.CreateParameter("@ArriveTime", DbType.DateTime, ArriveTime),
                conn.CreateParameter("@Origin", DbType.String, Origin),
                conn.CreateParameter("@Destination", DbType.String, Destination),
                conn.CreateParameter("@Company", DbType.String, Company),
                conn.CreateParameter("@Contacter", DbType.String, Contacter),
                conn.CreateParameter("@ContacterPhone", DbType.String, ContacterPhone),
                conn.CreateParameter("@ContacterTel", DbType.String, ContacterTel),
                conn.CreateParameter("@ContacterAddress", DbType.String, ContacterAddress),
                conn.CreateParameter("@CarCode", DbType.String, CarCode),
                conn.CreateParameter("@Driver", DbType.String, Driver),
                conn.CreateParameter("@ReMark", DbType.String, ReMark),
                      };
       // Only the row with both the given ID and UserID is updated. XianluID, CreateTime,
       // CheckTime, ActualArrivalTime, Checked and Checker are left unchanged, and true means
       // exactly one row changed.
       string SQL = "UPDATE [" + TableName + "] SET MainOrderCode = @MainOrderCode, SendTime = @SendTime, ArriveTime = @ArriveTime, Origin = @Origin, Destination = @Destination, Company = @Company, Contacter = @Contacter, ContacterPhone = @ContacterPhone" +
            ", ContacterTel = @ContacterTel, ContacterAddress = @ContacterAddress, TransportType = " + TransportType + ", CarCode = @CarCode, Driver = @Driver, MainFare = " + MainFare.ToString(CultureInfo.InvariantCulture) + ", NowPay = " + NowPay.ToString(CultureInfo.InvariantCulture) + ", AgentFee = " + AgentFee.ToString(CultureInfo.InvariantCulture) + ", LoadFee = " + LoadFee.ToString(CultureInfo.InvariantCulture) + ", UnLoadFee = " + UnLoadFee.ToString(CultureInfo.InvariantCulture) + ", ReMark = @ReMark WHERE UserID = " + UserID + " AND ID= "+ ID;

       int iResult = conn.Execute(SQL, parms);
			return iResult == 1 ? true : false;
		}
		#endregion
	}
}
