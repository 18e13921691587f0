/*
 * Stores routes, each an origin and destination with Days and Hours, in the Xianlu table,
 * qualified by Conn.AppPrefix, through a per-object Conn. Add inserts a route and then queries
 * back its ID. GetOriginDestination merges route endpoints with destinations taken from
 * XianluDetail rows.
 */
using System;
using System.Data;

namespace belroren.Data
{
	/// <summary>
	/// 路线信息
	/// </summary>
	public class DB_Xianlu
	{
		Conn conn;
		string TableName;
		public DB_Xianlu()
		{
            conn = new Conn();
            TableName = Conn.AppPrefix + "Xianlu";
		}
        /// <summary>
        /// Identical ID-list normalisation to the other data classes; an empty result makes the
        /// bulk deletes return false.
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
		#region 删除数据
		/// <summary>
		/// 删除数据
		/// </summary>
		public bool DeleteByUserID(string ids,int UserID)
		{
			ids = CleanIds(ids);
			if (ids == "") return false;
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
		#endregion
		#region 读取实体
		/// <summary>
		/// 读取实体
		/// </summary>
		public DataTable GetDataByUserIDID(int UserID,int ID)
		{
            // Matches on both owner and ID, so another user's route returns an empty table.
            return conn.GetDataTable("SELECT * FROM [" + TableName + "] WHERE UserID=" + UserID + " AND ID=" + ID + "");
		}
        public DataTable GetDataByID(int ID)
        {
            // Reads a route by ID with no owner condition.
            return conn.GetDataTable("SELECT * FROM [" + TableName + "] WHERE ID=" + ID + "");
        }
        public DataTable GetDataByUserID(int UserID)
        {
            return conn.GetDataTable("SELECT * FROM [" + TableName + "] WHERE UserID=" + UserID + "");
        }

        public DataTable GetOriginDestination()
        {
            // UNION without ALL drops duplicate pairs. The second SELECT starts from XianluDetail
            // and pairs each detail's AreaText with its route's Origin; a detail whose XianluID
            // matches no route yields a null Origin because of the LEFT JOIN. XianluDetail is
            // named without Conn.AppPrefix.
            return conn.GetDataTable("SELECT Origin,Destination FROM [" + TableName + "]  union "+
                " SELECT C.Origin as Origin,M.AreaText as Destination FROM [XianluDetail] M LEFT JOIN [" + TableName + "] C " +
                " ON C.ID=M.XianluID");
        }
        public DataTable GetDataByUserIDFill(int UserID)
        {
            // Title joins origin and destination with an arrow; e.g. Origin "A" and Destination
            // "B" give "A→B".
            return conn.GetDataTable("SELECT ID,(Origin+'→'+Destination) as Title,Days,Hours FROM [" + TableName + "] WHERE UserID=" + UserID + "");
        }
		#endregion
		#region 添加实体
		/// <summary>
		/// 添加实体
		/// </summary>
        public int Add(int UserID, string Origin, string Destination,int Days,int Hours)
        {
            IDbDataParameter[] idps = new IDbDataParameter[]{
				conn.CreateParameter("@Origin", DbType.String, Origin),
				conn.CreateParameter("@Destination", DbType.String, Destination)
			};
            // Days and Hours are concatenated as integers; only Origin and Destination are
            // parameters.
            string sql = "INSERT INTO [" + TableName + "](UserID, Origin, Destination,Days,Hours) VALUES(" + UserID + ", @Origin, @Destination,"+Days+","+Hours+")";
			int retVal = conn.Execute(sql, idps);
            //新增成功?查ID返回
            if (retVal > 0)
            {
                idps = new IDbDataParameter[]{
				conn.CreateParameter("@Origin", DbType.String, Origin),
				conn.CreateParameter("@Destination", DbType.String, Destination)};
                // Looks the new ID up by owner, origin and destination: the newest such route.
                object ido=conn.GetScalar("SELECT TOP 1 ID FROM [" + TableName + "] WHERE UserID="+UserID+" AND Origin=@Origin AND Destination=@Destination ORDER BY ID DESC", idps);
                // A missing or null ID falls through to 0, the same value returned when the insert
                // affected no rows.
                if (ido != DBNull.Value && ido != null) return Convert.ToInt32(ido);
            }
            return 0;
		}
		#endregion
		#region 修改
		/// <summary>
		/// 修改
		/// </summary>
		public bool Modify(int ID, int UserID, string Origin, string Destination, int Days, int Hours)
		{
			IDbDataParameter[] idps = new IDbDataParameter[]{
				conn.CreateParameter("@Origin", DbType.String, Origin),
				conn.CreateParameter("@Destination", DbType.String, Destination)
			};
            // Only a route owned by UserID is changed; true requires exactly one updated row.
            string sql = "UPDATE [" + TableName + "] SET Origin = @Origin, Destination = @Destination,Days=" + Days + ",Hours=" + Hours +
                " WHERE UserID = " + UserID + " AND ID=" + ID + "";
			int retVal = conn.Execute(sql, idps);
			return retVal == 1 ? true : false;
		}
		#endregion
	}
}
