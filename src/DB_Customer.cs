/*
 * Reads and writes customer rows in the Customer table through one Conn instance created per
 * DB_Customer object. Text values from callers are bound as named parameters, while integers such
 * as UserID, ID and CType are written straight into the SQL text. Searches build a WHERE clause
 * from whichever text filters are non-empty and collect a matching parameter list. The
 * parameterless call is used when no text filter applies. Comma-separated ID lists are normalised
 * by CleanIds before any bulk delete, and write methods report success from the affected-row count
 * returned by Conn.Execute.
 */
using System;
using System.Data;
using System.Collections;

namespace belroren.Data
{
	/// <summary>
	/// 用于数据访问的类
	/// </summary>
	public class DB_Customer
	{
		Conn conn;
		/// <summary>
		/// Used without Conn.AppPrefix, whereas the Area table joined in GetDataByUserIDID is
		/// prefixed.
		/// </summary>
		string TableName;
		public DB_Customer()
		{
			conn = new Conn();
			TableName = "Customer";
		}
        /// <summary>
        /// Rebuilds a comma-separated ID list from parsed integers, so only numbers and commas
        /// reach the IN clause. Any part that fails to parse, including an empty part from a
        /// trailing comma, makes the whole result empty, which callers treat as nothing to delete.
        /// Example: " 3, 07" becomes "3,7", and "3,x" becomes "".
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
        /// Returns just ID and CustomerName for one user, in ascending ID order.
        /// </summary>
        public DataTable GetAllFillDropDown(int UserID) {
            return conn.GetDataTable("SELECT ID,CustomerName FROM [" + TableName + "] WHERE UserID=" + UserID +" ORDER BY ID");
        }
		/// <summary>
		/// 按条件读取数据
		/// </summary>
        public DataTable GetDataByUserID(int UserID, string CustomerName, string CustomerPhone, string CustomerTel,string Unit,
            int? CType, string fields)
        {
            // Each non-empty text filter adds an AND clause with a contains-style LIKE
            // ('%'+value+'%') and a parameter holding the trimmed value, so the clauses and the
            // parms list grow in step.
            IDbDataParameter[] idps = null;
            ArrayList parms = new ArrayList();
            string where = "";
            if (!string.IsNullOrEmpty(CustomerName))
            {
                where += "AND (CustomerName LIKE '%'+@CustomerName+'%') ";
                parms.Add(conn.CreateParameter("@CustomerName", DbType.String, CustomerName.Trim()));
            }
            if (!string.IsNullOrEmpty(CustomerTel))
            {
                where += "AND (CustomerTel LIKE '%'+@CustomerTel+'%') ";
                parms.Add(conn.CreateParameter("@CustomerTel", DbType.String, CustomerTel.Trim()));
            }
            if (!string.IsNullOrEmpty(CustomerPhone))
            {
                where += "AND CustomerPhone LIKE '%'+@CustomerPhone+'%' ";
                parms.Add(conn.CreateParameter("@CustomerPhone", DbType.String, CustomerPhone.Trim()));
            }
            if (!string.IsNullOrEmpty(Unit)) {
                where += "AND Unit LIKE '%'+@Unit+'%' ";
                parms.Add(conn.CreateParameter("@Unit", DbType.String, Unit.Trim()));
            }
            // CType is an int?, so only null skips this filter; its value is written into the SQL
            // text and adds no parameter.
            if (CType != null)
                where += "AND CType=" + CType + " ";

            // An empty field list selects every column; the computed CTypeName column is placed
            // before the requested fields in both branches.
            if(fields=="")fields="*";
            // The parameter overload is used only when a text filter added a parameter; a filter
            // on CType alone still takes the plain overload because it adds none.
            if (parms.Count > 0)
            {
                idps = new IDbDataParameter[parms.Count];
                parms.CopyTo(idps, 0);
                // CTypeName labels CType 1 as 收货人 and other values as 发货人. Example: UserID 5 with
                // CustomerName "li" yields WHERE UserID=5 AND (CustomerName LIKE
                // '%'+@CustomerName+'%'), newest IDs first.
                return conn.GetDataTable("SELECT IIf(CType=1,'收货人','发货人') as CTypeName," + fields + 
                    " FROM [" + TableName + "] WHERE UserID=" + UserID + " " + where + " ORDER BY ID DESC", idps);
            }
            else
            {
                return conn.GetDataTable("SELECT IIf(CType=1,'收货人','发货人') as CTypeName," + fields + 
                    " FROM [" + TableName + "] WHERE UserID=" + UserID + " " + where + " ORDER BY ID DESC");
            }
        }
        /// <summary>
        /// Same search returning all columns, equivalent to passing "*" as fields.
        /// </summary>
        public DataTable GetDataByUserID(int UserID, string CustomerName, string CustomerPhone, string CustomerTel,string Unit,int? CType)
        {
            return GetDataByUserID(UserID, CustomerName, CustomerPhone, CustomerTel, Unit,CType,"*");
        }
		/// <summary>
		/// 删除数据
		/// </summary>
		public bool DeleteByUserID(string ids,int UserID)
		{
			// A null, empty or unparsable list returns false before any SQL runs.
			ids = CleanIds(ids);
			if (ids == "") return false;
			 // The UserID condition limits deletion to that user's rows; true means at least one
			 // row was removed, not that every listed ID existed.
			 int retVal= conn.Execute("DELETE FROM ["+TableName+"] WHERE UserID="+UserID+" AND ID IN(" + ids + ")");
			 return retVal>0?true:false;
		}
		public bool DeleteByUserID(int ID, int UserID)
		{
            int retVal = conn.Execute("DELETE FROM [" + TableName + "] WHERE UserID=" + UserID + " AND ID=" + ID + "");
			return retVal > 0 ? true : false;
		}
		public bool Delete(string ids)
		{
			// Same clean-up as DeleteByUserID, but matching rows are removed whichever user owns
			// them.
			ids = CleanIds(ids);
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
		public DataTable GetDataByUserIDID(int UserID,int ID)
		{
            // The LEFT JOIN matches the customer's AreaText to an Area Title, so the customer is
            // still returned with a null AreaID when no title matches, and appears once per Area
            // when several share that title.
            return conn.GetDataTable("SELECT A.*,B.ID as AreaID FROM [" + TableName + "] A LEFT JOIN [" + Conn.AppPrefix + "Area] B ON A.AreaText=B.Title WHERE A.UserID=" + UserID + " AND A.ID=" + ID + "");
		}
        /// <summary>
        /// Reads one customer by ID alone, with no owner condition and no AreaID column.
        /// </summary>
        public DataTable GetDataByUserIDID(int ID)
        {
            return conn.GetDataTable("SELECT * FROM [" + TableName + "] WHERE ID=" + ID + "");
        }
        /// <summary>
        /// Counts customers, across all users, whose CustomerTel equals the given value exactly.
        /// </summary>
        public int CheckDataByTel(string CustomerTel)
        {
            return conn.ExecuteCount("SELECT COUNT(*) FROM [" + TableName + "] WHERE CustomerTel=@CustomerTel",
                conn.CreateParameter("@CustomerTel", DbType.String, CustomerTel));
        }
		/// <summary>
		/// 添加实体
		/// </summary>
        public bool Add(int UserID, string AreaText, string CustomerName, string CustomerPhone, string CustomerTel, 
            string CustomerAddress,int CType)
        {
            // Text fields are bound as parameters while UserID and CType are concatenated as
            // integers; Unit and the bank columns are not set by this overload.
            IDbDataParameter[] idps = new IDbDataParameter[]{
				conn.CreateParameter("@CustomerName", DbType.String, CustomerName),
                conn.CreateParameter("@CustomerPhone", DbType.String, CustomerPhone),
                conn.CreateParameter("@CustomerTel",DbType.String,CustomerTel),
                conn.CreateParameter("@CustomerAddress",DbType.String,CustomerAddress),
                conn.CreateParameter("@AreaText",DbType.String,AreaText)
			 };
            string sql = "INSERT INTO [" + TableName + "](UserID, CustomerName, CustomerPhone, CustomerTel, CustomerAddress,AreaText,CType) "+
                "VALUES(" + UserID + ", @CustomerName, @CustomerPhone, @CustomerTel, @CustomerAddress,@AreaText,"+CType+")";
			int retVal = conn.Execute(sql, idps);
			// Success means exactly one inserted row.
			return retVal == 1 ? true : false;
		}
        /// <summary>
        /// Same as the shorter Add, additionally storing Unit and the three bank fields.
        /// </summary>
        public bool Add(int UserID, string AreaText, string CustomerName, string CustomerPhone, string CustomerTel,
            string CustomerAddress, int CType, string Unit, string BankName, string BankTrueName, string BankCode)
        {
            IDbDataParameter[] idps = new IDbDataParameter[]{
				conn.CreateParameter("@CustomerName", DbType.String, CustomerName),
                conn.CreateParameter("@CustomerPhone", DbType.String, CustomerPhone),
                conn.CreateParameter("@CustomerTel",DbType.String,CustomerTel),
                conn.CreateParameter("@CustomerAddress",DbType.String,CustomerAddress),
                conn.CreateParameter("@AreaText",DbType.String,AreaText),
                conn.CreateParameter("@Unit",DbType.String,Unit),
                conn.CreateParameter("@BankName",DbType.String,BankName),
                conn.CreateParameter("@BankTrueName",DbType.String,BankTrueName),
                conn.CreateParameter("@BankCode",DbType.String,BankCode)
			 };
            string sql = "INSERT INTO [" + TableName + "](UserID, CustomerName, CustomerPhone, CustomerTel, CustomerAddress,AreaText,Unit,"+
                "BankName,BankTrueName,BankCode,CType) "+
                "VALUES(" + UserID + ", @CustomerName, @CustomerPhone, @CustomerTel, @CustomerAddress,@AreaText,@Unit,"+
                "@BankName,@BankTrueName,@BankCode,"+CType+")";
			int retVal = conn.Execute(sql, idps);
			return retVal == 1 ? true : false;
		}
		/// <summary>
		/// 修改
		/// </summary>
        public bool Modify(int ID, int UserID, string AreaText, string CustomerName, string CustomerPhone, string CustomerTel, 
            string CustomerAddress, int CType,string Unit,string BankName,string BankTrueName,string BankCode)
        {
			IDbDataParameter[] idps = new IDbDataParameter[]{
				conn.CreateParameter("@CustomerName", DbType.String, CustomerName),
                conn.CreateParameter("@CustomerPhone", DbType.String, CustomerPhone),
                conn.CreateParameter("@CustomerTel",DbType.String,CustomerTel),
                conn.CreateParameter("@CustomerAddress",DbType.String,CustomerAddress),
                conn.CreateParameter("@AreaText",DbType.String,AreaText),
                conn.CreateParameter("@Unit",DbType.String,Unit),
                conn.CreateParameter("@BankName",DbType.String,BankName),
                conn.CreateParameter("@BankTrueName",DbType.String,BankTrueName),
                conn.CreateParameter("@BankCode",DbType.String,BankCode)
			};
            // The UserID condition means an ID owned by another user updates nothing, so the
            // method returns false.
            string sql = "UPDATE [" + TableName + "] SET CustomerName = @CustomerName, CustomerPhone = @CustomerPhone, CustomerTel = @CustomerTel, CustomerAddress = @CustomerAddress,AreaText=@AreaText,Unit=@Unit,"+
                "BankName=@BankName,BankTrueName=@BankTrueName,BankCode=@BankCode,CType=" + CType + " WHERE UserID = " + UserID + " AND ID=" + ID + "";
			int retVal = conn.Execute(sql, idps);
			return retVal == 1 ? true : false;
		}
        /// <summary>
        /// Reports whether any customer, across all users, already has the given CustomerTel or
        /// CustomerPhone; a positive mID excludes that record so an edit does not match itself.
        /// Both values empty returns false without querying.
        /// </summary>
        public bool CheckEx(int mID, string CustomerTel,string CustomerPhone)
        {
            if (CustomerTel == "" && CustomerPhone == "") return false;
            string sewhere = "";
            string cephone = "";
            if (mID > 0) sewhere = "AND ID<>" + mID + " ";

            //拼接查询条件
            IDbDataParameter[] idps = null;
            ArrayList parms = new ArrayList();
            if (CustomerTel != "")
            {
                cephone += "OR CustomerTel=@CustomerTel ";
                parms.Add(conn.CreateParameter("@CustomerTel", DbType.String, CustomerTel));
            }
            if (CustomerPhone != "")
            {
                cephone += "OR CustomerPhone=@CustomerPhone ";
                parms.Add(conn.CreateParameter("@CustomerPhone", DbType.String, CustomerPhone));
            }
            if (parms.Count > 0)
            {
                idps = new IDbDataParameter[parms.Count];
                parms.CopyTo(idps);
            }
            // Each condition starts with OR, so prefixing another OR creates a leading OROR that
            // is swapped for "WHERE (", and the closing parenthesis is appended in the query.
            // Example: tel "123", phone "456", mID 9 gives WHERE ( CustomerTel=@CustomerTel OR
            // CustomerPhone=@CustomerPhone ) AND ID<>9.
            if (cephone != "")
            {
                cephone = "OR" + cephone;
                cephone = cephone.Replace("OROR", "WHERE (");
            }
            int retVal = 0;
            if (idps != null)
            {
                retVal = conn.ExecuteCount(@"SELECT COUNT(*) FROM [" + TableName + "] " + cephone + ") " + sewhere + "", idps);
            }
            else
            {
                retVal = conn.ExecuteCount(@"SELECT COUNT(*) FROM [" + TableName + "] " + cephone + ") " + sewhere + "");
            }
            
            // True when at least one matching row exists.
            return retVal > 0 ? true : false;
        }
	}
}
