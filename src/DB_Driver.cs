/*
 * Reads and writes driver records in the Driver table, qualified by Conn.AppPrefix, through a Conn
 * instance held per object. Searches assemble optional LIKE filters with matching parameters, and
 * comma-separated ID lists pass through CleanIds before bulk deletes. CheckEx tests whether a car
 * plate is already taken. Text values are bound as parameters, while integer IDs are written into
 * the SQL text.
 */
using System;
using System.Data;
using System.Collections;

namespace belroren.Data
{
	/// <summary>
	/// 司机信息
	/// </summary>
	public class DB_Driver
	{
		Conn conn;
		string TableName;
		public DB_Driver()
		{
			conn = new Conn();
            // The name is composed from Conn.AppPrefix, so every query here targets the prefixed
            // table.
            TableName = Conn.AppPrefix + "Driver";
		}
        /// <summary>
        /// Same list normalisation as in DB_Customer: parsed integers are rejoined with commas, or
        /// an empty string comes back if any part does not parse. Example: "4, 5" becomes "4,5",
        /// and "4,,5" becomes "".
        /// </summary>
        private static string CleanIds(string ids)
        {
            if (string.IsNullOrEmpty(ids)) return "";
            string[] parts = ids.Split(',');
            for (int i = 0; i < parts.Length; i++)
            {
                int n;
                if (!int.TryParse(parts[i].Trim(), out n)) return "";
                parts[i] = n.ToString();
            }
            return string.Join(",", parts);
        }
        /// <summary>
        /// Returns every driver row, newest ID first.
        /// </summary>
        public DataTable GetAllData()
        {
            return conn.GetDataTable("SELECT * FROM [" + TableName + "] ORDER BY ID DESC");
        }
		/// <summary>
		/// 按条件读取数据
		/// </summary>
        public DataTable GetDataByUserID(int UserID, string Driver, string CarCode, string Tel, string Phone, 
            string Company, string Address)
        {
            // Rows are filtered only by the non-empty text arguments; each adds a contains-style
            // LIKE on its bracketed column and a parameter with the trimmed value.
            IDbDataParameter[] idps = null;
            ArrayList parms = new ArrayList();
            string where = "";
            if (!string.IsNullOrEmpty(Driver))
            {
                where += "AND [Driver] LIKE '%'+@Driver+'%' ";
                parms.Add(conn.CreateParameter("@Driver", DbType.String, Driver.Trim()));
            }
            if (!string.IsNullOrEmpty(CarCode))
            {
                where += "AND [CarCode] LIKE '%'+@CarCode+'%' ";
                parms.Add(conn.CreateParameter("@CarCode", DbType.String, CarCode.Trim()));
            }
            if (!string.IsNullOrEmpty(Tel))
            {
                where += "AND [Tel] LIKE '%'+@Tel+'%' ";
                parms.Add(conn.CreateParameter("@Tel", DbType.String, Tel.Trim()));
            }
            if (!string.IsNullOrEmpty(Phone))
            {
                where += "AND [Phone] LIKE '%'+@Phone+'%' ";
                parms.Add(conn.CreateParameter("@Phone", DbType.String, Phone.Trim()));
            }
            if (!string.IsNullOrEmpty(Company))
            {
                where += "AND [Company] LIKE '%'+@Company+'%' ";
                parms.Add(conn.CreateParameter("@Company", DbType.String, Company.Trim()));
            }
            if (!string.IsNullOrEmpty(Address))
            {
                where += "AND [Address] LIKE '%'+@Address+'%' ";
                parms.Add(conn.CreateParameter("@Address", DbType.String, Address.Trim()));
            }
            // Each clause begins with AND, so prefixing AND makes a leading ANDAND that becomes
            // WHERE. Example: Driver "wang" and Tel "138" give WHERE [Driver] LIKE '%'+@Driver+'%'
            // AND [Tel] LIKE '%'+@Tel+'%'; with no filters the query has no WHERE at all.
            if (where != "")
            {
                where = "AND" + where;
                where = where.Replace("ANDAND", "WHERE");
            }
            // Clauses and parameters are added together, so a non-empty where always comes with
            // parameters and the plain overload runs only for the unfiltered query.
            if (parms.Count > 0)
            {
                idps = new IDbDataParameter[parms.Count];
                parms.CopyTo(idps, 0);
                return conn.GetDataTable("SELECT * FROM [" + TableName + "] " + where + " ORDER BY ID DESC", idps);
            }
            else
            {
                return conn.GetDataTable("SELECT * FROM [" + TableName + "] " + where + " ORDER BY ID DESC");
            }
           
        }
		/// <summary>
		/// 删除数据
		/// </summary>
		public bool DeleteByUserID(string ids, int UserID)
		{
			ids = CleanIds(ids);
			if (ids == "") return false;
			// Only rows owned by UserID are deleted; true when at least one row was removed.
			int retVal = conn.Execute("DELETE FROM [" + TableName + "] WHERE UserID=" + UserID + " AND ID IN(" + ids + ")");
			return retVal > 0 ? true : false;
		}
		public bool DeleteByUserID(int ID, int UserID)
		{
			int retVal = conn.Execute("DELETE FROM [" + TableName + "] WHERE UserID=" + UserID + " AND ID=" + ID + "");
			return retVal > 0 ? true : false;
		}
		public bool Delete(string ids)
		{
			ids = CleanIds(ids);
			// An empty result from CleanIds means a null, empty or malformed list, and nothing is
			// deleted.
			if (ids == "") return false;
			int retVal = conn.Execute("DELETE FROM [" + TableName + "] WHERE ID IN(" + ids + ")");
			return retVal > 0 ? true : false;
		}
		public bool Delete(int ID)
		{
			int retVal = conn.Execute("DELETE FROM [" + TableName + "] WHERE ID=" + ID + "");
			return retVal > 0 ? true : false;
		}
		/// <summary>
		/// 读取实体
		/// </summary>
		public DataTable GetDataByUserIDID(int UserID, int ID)
		{
			return conn.GetDataTable("SELECT * FROM [" + TableName + "] WHERE ID=" + ID + "");
		}
        public DataTable GetDataByUserIDID(int ID)
        {
            return conn.GetDataTable("SELECT * FROM [" + TableName + "] WHERE ID=" + ID + "");
        }
		/// <summary>
		/// 添加实体
		/// </summary>
        public bool Add(int UserID, string Driver, string CarCode, string IDCode, string Tel, string Phone, string Address,
            string Company, string DriverCode, string DriverNum)
        {
            // All text fields, including IDCode, Company, DriverCode and DriverNum, are bound as
            // parameters; only UserID is concatenated into the SQL.
            IDbDataParameter[] idps = new IDbDataParameter[]{
				conn.CreateParameter("@Driver", DbType.String, Driver),
                conn.CreateParameter("@CarCode", DbType.String, CarCode),
                conn.CreateParameter("@Tel",DbType.String,Tel),
                conn.CreateParameter("@Phone",DbType.String,Phone),
                conn.CreateParameter("@Address",DbType.String,Address),
                conn.CreateParameter("@IDCode",DbType.String,IDCode),
				conn.CreateParameter("@Company", DbType.String, Company),
                conn.CreateParameter("@DriverCode",DbType.String,DriverCode),
                conn.CreateParameter("@DriverNum",DbType.String,DriverNum)
			};
            string sql = "INSERT INTO [" + TableName + "](UserID, Driver, CarCode,Tel,Phone,Address,IDCode,Company,DriverCode,DriverNum) " +
                "VALUES(" + UserID + ", @Driver, @CarCode,@Tel,@Phone,@Address,@IDCode,@Company,@DriverCode,@DriverNum)";
			int retVal = conn.Execute(sql, idps);
			// Success means exactly one inserted row.
			return retVal == 1 ? true : false;
		}
		/// <summary>
		/// 修改
		/// </summary>
        public bool Modify(int ID, int UserID, string Driver, string CarCode, string IDCode, string Tel, string Phone, string Address,
            string Company, string DriverCode, string DriverNum)
        {
			IDbDataParameter[] idps = new IDbDataParameter[]{
				conn.CreateParameter("@Driver", DbType.String, Driver),
                conn.CreateParameter("@CarCode", DbType.String, CarCode),
                conn.CreateParameter("@Tel",DbType.String,Tel),
                conn.CreateParameter("@Phone",DbType.String,Phone),
                conn.CreateParameter("@Address",DbType.String,Address),
                conn.CreateParameter("@IDCode",DbType.String,IDCode),
				conn.CreateParameter("@Company", DbType.String, Company),
                conn.CreateParameter("@DriverCode",DbType.String,DriverCode),
                conn.CreateParameter("@DriverNum",DbType.String,DriverNum)
			};
            // The row is matched on ID; true means exactly one driver row was updated.
            string sql = "UPDATE [" + TableName + "] SET Driver=@Driver,CarCode = @CarCode,Tel=@Tel,Phone=@Phone,Address=@Address,IDCode=@IDCode,Company=@Company," +
                "DriverCode=@DriverCode,DriverNum=@DriverNum WHERE ID=" + ID + "";
			int retVal = conn.Execute(sql, idps);
			return retVal == 1 ? true : false;
		}
        /// <summary>
        /// 验证车牌号
        /// </summary>
        public bool CheckEx(int mID, string CarCode)
        {
            // An empty plate is reported as not taken without querying.
            if (CarCode == "") return false;
            string sewhere = "";
            // A positive mID excludes that record so an edited driver does not match its own
            // plate; e.g. mID 12 yields WHERE CarCode=@CarCode AND ID<>12.
            if (mID > 0) sewhere = "AND ID<>" + mID + "";
            // A match from any user's drivers counts as taken.
            int retVal = conn.ExecuteCount(@"SELECT COUNT(*) FROM [" + TableName + "] WHERE CarCode=@CarCode " + sewhere + "",
                conn.CreateParameter("@CarCode", DbType.String, CarCode));
            return retVal > 0 ? true : false;
        }
	}
}
