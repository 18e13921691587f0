/*
 * Maintains the Transport table, a list of titled entries, with read, add, rename and delete calls
 * on the Conn created in the constructor. Titles are trimmed and bound as parameters, while IDs
 * are joined into the SQL text.
 */
namespace belroren.Data
{
	using System;
	using System.Data;
	using System.Data.SqlClient;

  public class DB_Transport
	{
		private Conn conn;
		private string TableName;

    public DB_Transport()
		{
			conn = new Conn();
			// Unlike the main order table, this name carries no Conn.AppPrefix.
			TableName = "Transport";
		}

    public DataTable GetAllData()
    {
      return conn.GetDataTable("SELECT * FROM [" + TableName + "]");
    }

    #region 删除记录

    //删除记录
    public bool Delete(string ids)
    {
      // The ID list must pass IsIDList before it is placed in IN(...); otherwise the method
      // returns false without running a query.
      if (!IsIDList(ids)) return false;
      int iResult = conn.Execute("DELETE FROM [" + TableName + "] WHERE ID IN(" + ids + ")");
      return iResult > 0 ? true : false;
    }

    //检查是否为ID列表
    private static bool IsIDList(string ids)
    {
      if (string.IsNullOrEmpty(ids)) return false;
      foreach (string s in ids.Split(','))
      {
        long n;
        if (!long.TryParse(s.Trim(), out n)) return false;
      }
      return true;
    }

    /// <summary>
    /// 删除指定记录
    /// </summary>
    /// <param name="ID">信息ID</param>
    /// <returns>是否删除成功</returns>
    public bool Delete(int ID)
    {
      int iResult = conn.Execute("DELETE FROM [" + TableName + "] WHERE ID=" + ID);
      return iResult > 0 ? true : false;
    }
     #endregion

    /// <summary>
    /// 查询指定记录
    /// </summary>
    /// <param name="ID">ID</param>
    /// <returns>DataTable</returns>
    public DataTable GetDataByID(int ID)
    {
        return conn.GetDataTable("SELECT * FROM [" + TableName + "] WHERE ID=" + ID);
    }
    //查询指定记录
    public DataTable GetDataByTitle(string Title)
    {
        // Title is trimmed before binding, so " Van " matches a stored "Van". A null Title throws
        // when Trim is called, before any query.
        return conn.GetDataTable("SELECT * FROM [" + TableName + "] WHERE Title=@Title",
            new IDbDataParameter[] { conn.CreateParameter("@Title", DbType.String, Title.Trim()) });
    }

    /// <summary>
    /// 检查是否存在
    /// </summary>
    /// <param name="Title"></param>
    public bool Checked(string Title)
    {
      IDbDataParameter parms = conn.CreateParameter("@Title", DbType.String, Title.Trim());
      string Sql = "SELECT COUNT(*) FROM [" + TableName + "] WHERE Title=@Title";
      // Counts rows with the trimmed title and returns true for a count of one or more, so an
      // existing title can be detected before Add or Modify.
      int iResult = conn.ExecuteCount(Sql, new IDbDataParameter[] { parms });
      return iResult > 0;
    }
    /// <summary>
    /// 修改记录
    /// </summary>
    /// <returns>是否修改成功</returns>
    public bool Modify(int ID, string Title)
    {
      IDbDataParameter parms = conn.CreateParameter("@Title", DbType.String, Title.Trim());

       string Sql = "UPDATE [" + TableName + "] SET Title=@Title WHERE ID=" + ID;

      int iResult = conn.Execute(Sql, new IDbDataParameter[] { parms });
      // True only when exactly one row changed; an ID with no matching row gives false.
      return iResult == 1 ? true : false;
    }

    /// <summary>
    /// 增加记录
    /// </summary>
    /// <returns>是否增加成功</returns>
    public bool Add(string Title)
    {
      IDbDataParameter parms = conn.CreateParameter("@Title", DbType.String, Title.Trim());
      string Sql = "INSERT INTO [" + TableName + "]([Title]) VALUES(@Title)";
      int iResult = conn.Execute(Sql, new IDbDataParameter[] { parms });
      // Only the trimmed title is inserted, and true means exactly one row was added.
      return iResult == 1 ? true : false;
    }

	}
}
