/*
 * Stores and retrieves print templates in the MainOrderPrintTem table, each row holding a Title,
 * an htmlcontent value and an isDefault flag. Every method goes through the one Conn created with
 * the object. Text values are bound as parameters, while integer IDs and checked ID lists are
 * joined into the SQL text. Add learns the new row's ID by querying for it after the insert, and
 * SetDefault brackets its two updates with BeginTransaction and then Commit or Rollback.
 */
namespace belroren.Data
{
	using System;
	using System.Data;
	using System.Data.SqlClient;

	//配载单样式类
	public class DB_MainOrderPrintTem
	{
		private Conn conn=new Conn();
        public DB_MainOrderPrintTem()
		{
		}

		#region 查询
		/// <summary>
		/// 得到所有记录
		/// </summary>
		public DataTable GetAllData()
		{
            return conn.GetDataTable("SELECT * FROM [MainOrderPrintTem] ORDER BY ID DESC");
		}

		/// <summary>
		/// 查询指定记录
		/// </summary>
		/// <param name="ID">ID</param>
		/// <returns>DataTable</returns>
		public DataTable GetDataByID(int ID)
		{
            return conn.GetDataTable("SELECT * FROM [MainOrderPrintTem] WHERE ID=" + ID);
		}
		#endregion

		#region 增加

		/// <summary>
		/// 增加记录
		/// </summary> 
		/// <returns>是否增加成功</returns>
		public int Add(string Title, string htmlcontent)
		{
			IDbDataParameter[] parms ={ 
			 conn.CreateParameter("@Title",DbType.String,Title),
			 conn.CreateParameter("@htmlcontent", DbType.String, htmlcontent)
				                          };
            int iResult = conn.Execute("INSERT INTO [MainOrderPrintTem](Title,htmlcontent) VALUES(@Title,@htmlcontent)", parms);
            int Result = 0;
            if (iResult > 0)
            {
                // The new ID is taken as the highest ID with the same Title, so when titles repeat
                // the newest row wins. The result stays 0 if the insert changed no rows or the
                // lookup gives null or DBNull.
                object obj = conn.GetScalar("SELECT TOP 1 ID FROM [MainOrderPrintTem] WHERE Title=@Title ORDER BY ID DESC",
                    new IDbDataParameter[] { conn.CreateParameter("@Title", DbType.String, Title) });
                if (obj != null && obj != DBNull.Value)
                {
                    Result = Convert.ToInt32(obj);
                }
            }
            return Result;
		}
		#endregion


		#region 修改
		/// <summary>
		/// 修改
		/// </summary>
		public bool Modify(int ID, string Title, string htmlcontent)
		{
			IDbDataParameter[] parms ={  
			 conn.CreateParameter("@Title",DbType.String ,Title),
			 conn.CreateParameter("@htmlcontent",DbType.String, htmlcontent)
		};
            int iResult = conn.Execute("UPDATE [MainOrderPrintTem] SET Title=@Title,htmlcontent=@htmlcontent WHERE ID=" + ID, parms);
			return iResult > 0 ? true : false;

		}
		#endregion

		#region 删除
		public bool Delete(int ID)
		{
            int iResult = conn.Execute("DELETE FROM [MainOrderPrintTem] WHERE ID="+ID);
			return iResult > 0 ;
		}
		public bool Delete(string IDs)
		{
            // Returns false before touching the table unless IsIDList accepts the string, because
            // the list is joined into the IN clause as it stands.
            if (!IsIDList(IDs)) return false;
            int iResult = conn.Execute("DELETE FROM [MainOrderPrintTem] WHERE ID IN(" + IDs + ")");
			return iResult > 0 ;
		}

        //检查是否为ID列表
        private static bool IsIDList(string IDs)
        {
            // Null or empty gives false. Otherwise each trimmed piece must parse as a long, so "3,
            // 7,12" passes, "3,,7" fails on the empty piece, and "3;7" fails as one unparsable
            // piece.
            if (string.IsNullOrEmpty(IDs)) return false;
            foreach (string s in IDs.Split(','))
            {
                long n;
                if (!long.TryParse(s.Trim(), out n)) return false;
            }
            return true;
        }
		#endregion

		public int isExist(string Title, int m_ID)
		{
			string SqlWhere = "";
			// When row 5 is being edited, the filter gains "AND ID<>5", so the row's own title is
			// not counted. An m_ID of 0 checks every row, and the highest matching ID or 0 is
			// returned.
			if (m_ID > 0)
			{
				SqlWhere = "AND ID<>" + m_ID + "";
			}
            DataTable dt = conn.GetDataTable("SELECT TOP 1 ID FROM [MainOrderPrintTem] WHERE Title=@Title " + SqlWhere + " ORDER BY ID DESC",
                new IDbDataParameter[] { conn.CreateParameter("@Title", DbType.String, Title) });
			if (dt.Rows.Count > 0) return Convert.ToInt32(dt.Rows[0]["ID"]);
			return 0;
		}
        public bool SetDefault(int m_ID)
        {
            conn.BeginTransaction();
            try
            {
                // Clearing every flag before setting one leaves at most one default after Commit.
                // An exception in either update triggers Rollback and a false result.
                conn.ExecuteTransaction("UPDATE [MainOrderPrintTem] SET isDefault=0");
                conn.ExecuteTransaction("UPDATE [MainOrderPrintTem] SET isDefault=1 WHERE ID=" + m_ID);
            }
            catch
            {
                conn.Rollback();
                return false;
            }
            conn.Commit();
            return true;
        }

	}
}
