/*
 * Manages rows of the Admin table: deleting by one ID or a comma-separated list, optionally
 * limited to one UserID, looking accounts up by name or by name and password, and changing a
 * password. Every call goes through one Conn, which opens and closes the connection per statement.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;

namespace belroren.Data
{

	public class DB_Admin 
	{
		private Conn conn = null;
		private string TableName = null;
		public DB_Admin()
		{
			conn = new Conn();
			TableName = "Admin";
		}

		/// <summary>
		/// Rebuilds an ID list from integers only: each comma-separated part is trimmed and parsed,
		/// so " 3, 07 ,12" becomes "3,7,12". A part that is not an integer, including the empty
		/// part in "3,,4", makes the whole result null.
		/// </summary>
		private static string SafeIds(string ids)
		{
			if(ids==null) return null;
			string[] parts=ids.Split(',');
			for(int k=0;k<parts.Length;k++)
			{
				int n;
				if(!int.TryParse(parts[k].Trim(),out n)) return null;
				parts[k]=n.ToString();
			}
			return string.Join(",",parts);
		}

		public bool DeleteByUserID(string ids,int UserID) 
		{
			// An empty list returns false before any SQL runs; a null list passes this test and is
			// rejected by SafeIds.
			if(ids=="") return false;
			ids=SafeIds(ids);
			if(ids==null) return false;
			int i=conn.Execute("DELETE FROM ["+TableName+"] WHERE UserID="+UserID+" AND ID IN("+ids+")");
			return i>0;
		}

		public bool DeleteByUserID(int ID,int UserID)
		{
			int i=conn.Execute("DELETE FROM ["+TableName+"] WHERE UserID="+UserID+" AND ID="+ID);
			return i>0;
		}

		public bool Delete(string ids)
		{
			if(ids=="") return false;
			ids=SafeIds(ids);
			if(ids==null) return false;
			int i=conn.Execute("DELETE FROM ["+TableName+"] WHERE ID IN("+ids+")");
			return i>0;
		}

		public bool Delete(int ID)
		{
			int i=conn.Execute("DELETE FROM ["+TableName+"] WHERE ID="+ID);
			return i>0;
		}

		public DataTable GetDataByID(int ID)
		{
			return conn.GetDataTable("SELECT * FROM ["+TableName+"] WHERE ID="+ID);
		}
		public DataTable GetDataByAdminName(string AdminName)
		{
			return conn.GetDataTable("SELECT * FROM ["+TableName+"] WHERE AdminName=@AdminName",
				conn.CreateParameter("@AdminName", System.Data.DbType.String,AdminName)
				);
		}

		public DataTable GetDataByAP(string AdminName,string PassedWord)
		{
			// The two parameters are bound in the order their placeholders appear in the WHERE
			// clause.
			return conn.GetDataTable("SELECT * FROM ["+TableName+"] WHERE AdminName=@AdminName AND PassedWord=@PassedWord",
				conn.CreateParameter("@AdminName", System.Data.DbType.String,AdminName),
				conn.CreateParameter("@PassedWord", System.Data.DbType.String,PassedWord)
				);
		}

		public bool Modify(int ID,string PassedWord)
		{
			IDbDataParameter PassedWordParam = conn.CreateParameter("@PassedWord", System.Data.DbType.String,PassedWord);
			string sql="UPDATE ["+TableName+"] SET PassedWord=@PassedWord WHERE ID="+ID ;
			int i=conn.Execute(sql,PassedWordParam);
			// Succeeds only when exactly one row changed; an unknown ID returns false.
			return i==1;
		}

		public bool ModifyByAdminName(string AdminName,string PassedWord)
		{
			IDbDataParameter[] cmdParams=new IDbDataParameter[2];
			cmdParams[0] = conn.CreateParameter("@PassedWord", System.Data.DbType.String,PassedWord);
			// Only the name is trimmed; the password is written exactly as given.
			cmdParams[1] = conn.CreateParameter("@AdminName", System.Data.DbType.String,AdminName.Trim());
			string sql="UPDATE ["+TableName+"] SET PassedWord=@PassedWord WHERE AdminName=@AdminName" ;
			int i=conn.Execute(sql,cmdParams);
			return i>0;
		}
	}
}
