/*
 * Keeps detail rows that tie a main order to an order, each with product text and a remark. Add
 * inserts a row, raises the linked order's status and reads back the new ID. Delete and DeleteByID
 * remove a row together with its MOPDetail rows in one transaction on the shared Conn.
 * DeleteByMainOrderID and DeleteByOrderID remove rows of this table only.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;

namespace belroren.Data
{
	/// <summary>
	/// Summary description for DB_MainOrdersDetail.
	/// </summary>
	public class DB_MainOrdersDetail 
	{
		private Conn conn = null;
		private string TableName = null;
		public DB_MainOrdersDetail()
		{
			conn = new Conn();
			// AppPrefix is read here, so it must be set before the object is created.
			TableName = Conn.AppPrefix+"MainOrdersDetail";
		}
		/// <summary>
		/// 添加新记录
		/// </summary>
		/// <returns>新记录的ID</returns>
		public int Add(int MainOrderID,int OrderID,string ProductDetail,string ReMark)
		{
			IDbDataParameter[] fieldParams=new IDbDataParameter[2];
			fieldParams[0] = conn.CreateParameter("@ProductDetail", System.Data.DbType.String,ProductDetail);
			fieldParams[1] = conn.CreateParameter("@ReMark", System.Data.DbType.String,ReMark);
			
			string sql="INSERT INTO ["+TableName+"](MainOrderID,OrderID,ProductDetail,ReMark) VALUES("+MainOrderID+","+OrderID+",@ProductDetail,@ReMark)";
			// The insert, the status update and the ID read are three separate statements, each
			// opening and closing the connection with no transaction around them, so a failure
			// after this line leaves the inserted row in place.
			conn.Execute(sql,fieldParams);

			//执行新增后将订单状态改为2 2006-7-18
			conn.Execute("UPDATE [Orders] SET [Status]=2 WHERE [Status]<2 AND ID="+OrderID);

			// The new ID is read back by the pair of keys, not by identity: the newest row of the
			// pair, and 0 means nothing was found.
			return conn.ExecuteCount("SELECT TOP 1 ID FROM ["+TableName+"] WHERE MainOrderID="+MainOrderID+" AND OrderID="+OrderID+" ORDER BY ID DESC");
		}

		public bool Modify(int Id,string ProductDetail,string ReMark)
		{
			IDbDataParameter[] fieldParams=new IDbDataParameter[2];
			fieldParams[0] = conn.CreateParameter("@ProductDetail", System.Data.DbType.String,ProductDetail);
			fieldParams[1] = conn.CreateParameter("@ReMark", System.Data.DbType.String,ReMark);
			
			string sql="UPDATE ["+TableName+"] SET ProductDetail=@ProductDetail, ReMark=@ReMark WHERE ID="+Id;
			int i=conn.Execute(sql,fieldParams);
			return i>0;
		}

		/// <summary>
		/// 删除指定的记录
		/// </summary>
		/// <returns>bool值</returns>
		public bool Delete(int MainOrderID,int OrderID)
		{
			//先获取MODID编号
			int nModId=conn.ExecuteCount("SELECT ID FROM ["+TableName+"] WHERE MainOrderID="+MainOrderID+" AND OrderID="+OrderID+"");
			// Without TOP, ExecuteCount takes the first returned row's ID, so when several rows
			// share the pair only that one is removed. An ID of 0, or no row, returns false before
			// any transaction starts.
			if(nModId>0)
			{
				string sql="DELETE FROM ["+TableName+"] WHERE ID="+nModId+"";
				string sql1="DELETE FROM [MOPDetail] WHERE MODID="+nModId+"";

				conn.BeginTransaction();
				try
				{
					conn.ExecuteTransaction(sql);
					conn.ExecuteTransaction(sql1);

				}
				catch
				{
					// Rollback also closes the connection, so the method can return straight away.
					conn.Rollback();
					return false;
				}
				conn.Commit();
				return true;
			}
			else
			{
				return false;
			}
		}

		public bool DeleteByID(int Id)
		{
			string sql="DELETE FROM ["+TableName+"] WHERE ID="+Id+"";
			string sql1="DELETE FROM [MOPDetail] WHERE MODID="+Id+"";
			conn.BeginTransaction();
			try
			{
				conn.ExecuteTransaction(sql);
				conn.ExecuteTransaction(sql1);
			}
			catch
			{
				conn.Rollback();
				return false;
			}
			conn.Commit();
			return true;
		}

		public bool DeleteByMainOrderID(int MainOrderID)
		{
			string sql="DELETE FROM ["+TableName+"] WHERE MainOrderID="+MainOrderID+"";
			int i=conn.Execute(sql);
			return i>0;
		}

		public bool DeleteByOrderID(int OrderID)
		{
			string sql="DELETE FROM ["+TableName+"] WHERE OrderID="+OrderID+"";
			int i=conn.Execute(sql);
			return i>0;
		}

		public bool CheckExist(long MainOrderID,long OrderID)
		{
			// COUNT(*) always yields exactly one row, so ExecuteCount returns the real count
			// rather than the no-row 0.
			string sql="SELECT COUNT(*) FROM ["+TableName+"] WHERE MainOrderID="+MainOrderID+" AND OrderID="+OrderID+"";
			int i = conn.ExecuteCount(sql);
			return i>0;
		}
	}
}
