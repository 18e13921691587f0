using System;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;

namespace belroren.Data
{
	/// <summary>
	/// Summary description for DB_OrderItem.
	/// </summary>
	public class DB_OrderItem 
	{
		private Conn conn = null;
		private string TableName = null;
		public DB_OrderItem()
		{
			conn = new Conn();
			TableName = "OrderItem";
		}

		/// <summary>
		/// Same rule as the admin version: it returns "3,7,12" for " 3, 07,12" and null when any
		/// part does not parse.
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

		public DataTable GetDataByOrderID(int OrderID)
		{
			return conn.GetDataTable("SELECT * FROM ["+TableName+"] WHERE OrderID="+OrderID);
		}

		/// <summary>
		/// This returns only the columns needed for a list view; GetDataByOrderID returns every
		/// column.
		/// </summary>
		public DataTable GetDataByOID(int OrderID)
		{
			return conn.GetDataTable("SELECT ID,ProductName,ProduRemark,Num,Quantity FROM ["+TableName+"] WHERE OrderID="+OrderID);
		}

		public bool Delete(string ids)
		{
			// An empty or malformed list returns false without touching the database.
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

		/// <summary>
		/// Text fields go through parameters. The numbers are concatenated into the SQL, so they
		/// are formatted with the current culture; with a comma decimal separator, 1.5 becomes
		/// "1,5" and breaks the column list.
		/// </summary>
		public bool Modify(int ID,string ProductName,string ProduRemark,decimal Num,decimal Quantity,decimal PerPrice,decimal Volume,decimal Weight,decimal ProductPrice,decimal PremiumRate,decimal InsuranceFee,string Package,int ClassID, string ProductCode, string PriceType)
		{
			// OLE DB binds parameters by position, not by name. These five must stay in the same
			// order as their placeholders in the SQL below.
			IDbDataParameter[] fieldParams=new IDbDataParameter[5];
			fieldParams[0] = conn.CreateParameter("@ProductName", System.Data.DbType.String,ProductName);
			fieldParams[1] = conn.CreateParameter("@ProduRemark", System.Data.DbType.String,ProduRemark);
			fieldParams[2] = conn.CreateParameter("@Package", System.Data.DbType.String,Package);
			fieldParams[3] = conn.CreateParameter("@ProductCode", System.Data.DbType.String,ProductCode);
			fieldParams[4] = conn.CreateParameter("@PriceType",System.Data.DbType.String,PriceType);
			string sql="UPDATE ["+TableName+"] SET ProductName=@ProductName,ProduRemark = @ProduRemark, Num = "+Num+
				",Quantity="+Quantity+",PerPrice="+PerPrice+",Volume="+Volume+",Weight="+Weight+",ProductPrice="+ProductPrice+
				",PremiumRate="+PremiumRate+",InsuranceFee="+InsuranceFee+", Package = @Package,ClassID="+ClassID+",ProductCode=@ProductCode,PriceType=@PriceType WHERE ID="+ID;
			int i=conn.Execute(sql,fieldParams);
			// Success means exactly one row was updated.
			return i==1;
		}
		
		public bool Add(int OrderID,string ProductName,string ProduRemark,decimal Num,decimal Quantity,decimal PerPrice,decimal Volume,decimal Weight,decimal ProductPrice,decimal PremiumRate,decimal InsuranceFee,string Package,int ClassID,string ProductCode, string PriceType)
		{
			// The parameter order must follow the placeholder order in the VALUES list:
			// ProductName, ProduRemark, Package, ProductCode, PriceType.
			IDbDataParameter[] fieldParams=new IDbDataParameter[5];
			fieldParams[0] = conn.CreateParameter("@ProductName", System.Data.DbType.String,ProductName);
			fieldParams[1] = conn.CreateParameter("@ProduRemark", System.Data.DbType.String,ProduRemark);
			fieldParams[2] = conn.CreateParameter("@Package", System.Data.DbType.String,Package);
			fieldParams[3] = conn.CreateParameter("@ProductCode", System.Data.DbType.String,ProductCode);
			fieldParams[4] = conn.CreateParameter("@PriceType",System.Data.DbType.String,PriceType);
			string sql="INSERT INTO ["+TableName+"](OrderID,ProductName,ProduRemark, Num,Quantity,PerPrice,Volume,Weight,ProductPrice,PremiumRate,InsuranceFee, Package,ClassID,ProductCode,PriceType) VALUES("+OrderID+",@ProductName, @ProduRemark, "+Num+", "+Quantity+", "+PerPrice+", "+Volume+", "+Weight+", "+ProductPrice+", "+PremiumRate+", "+InsuranceFee+", @Package, "+ClassID+",@ProductCode,@PriceType)";
			int i=conn.Execute(sql,fieldParams);
			return i==1;
		}
	}
}
