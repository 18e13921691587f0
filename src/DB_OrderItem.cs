/*
 * Reads and writes order line items in the OrderItem table. GetDataByOrderID returns every column
 * for an order and GetDataByOID a fixed subset, and Delete takes one ID or a comma-separated list.
 * Add and Modify send the five text fields as OLE DB parameters and write the numeric fields into
 * the SQL text. Any change to the column list must therefore be made in both the statement and the
 * parameter array.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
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
		/// Works as in DB_Admin: "5, 9" yields "5,9". Any part that does not parse as an integer
		/// makes the result null, so Delete returns false without running SQL.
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

		public DataTable GetDataByOID(int OrderID)
		{
			// Only these five columns come back, so callers of GetDataByOID cannot read the price,
			// weight or code fields.
			return conn.GetDataTable("SELECT ID,ProductName,ProduRemark,Num,Quantity FROM ["+TableName+"] WHERE OrderID="+OrderID);
		}

		public bool Delete(string ids)
		{
			if(ids=="") return false;
			ids=SafeIds(ids);
			if(ids==null) return false;
			// True when at least one listed row was removed, even if other IDs in the list did not
			// exist.
			int i=conn.Execute("DELETE FROM ["+TableName+"] WHERE ID IN("+ids+")");
			return i>0;
		}

		public bool Delete(int ID)
		{
			int i=conn.Execute("DELETE FROM ["+TableName+"] WHERE ID="+ID);
			return i>0;
		}

		/// <summary>
		/// Text fields go through parameters. The numbers are concatenated into the SQL, formatted
		/// with the invariant culture so that 1.5 stays "1.5" under a comma decimal separator.
		/// </summary>
		public bool Modify(int ID,string ProductName,string ProduRemark,decimal Num,decimal Quantity,decimal PerPrice,decimal Volume,decimal Weight,decimal ProductPrice,decimal PremiumRate,decimal InsuranceFee,string Package,int ClassID, string ProductCode, string PriceType)
		{
			// Array order must follow the placeholders' order in the statement, because binding is
			// positional: ProductName, ProduRemark, Package, ProductCode, PriceType.
			IDbDataParameter[] fieldParams=new IDbDataParameter[5];
			fieldParams[0] = conn.CreateParameter("@ProductName", System.Data.DbType.String,ProductName);
			fieldParams[1] = conn.CreateParameter("@ProduRemark", System.Data.DbType.String,ProduRemark);
			fieldParams[2] = conn.CreateParameter("@Package", System.Data.DbType.String,Package);
			fieldParams[3] = conn.CreateParameter("@ProductCode", System.Data.DbType.String,ProductCode);
			fieldParams[4] = conn.CreateParameter("@PriceType",System.Data.DbType.String,PriceType);
			// ClassID and ID are ints and need no culture setting; a decimal keeps its scale, so
			// 12.50m is written as 12.50.
			string sql="UPDATE ["+TableName+"] SET ProductName=@ProductName,ProduRemark = @ProduRemark, Num = "+Num.ToString(CultureInfo.InvariantCulture)+
				",Quantity="+Quantity.ToString(CultureInfo.InvariantCulture)+",PerPrice="+PerPrice.ToString(CultureInfo.InvariantCulture)+",Volume="+Volume.ToString(CultureInfo.InvariantCulture)+",Weight="+Weight.ToString(CultureInfo.InvariantCulture)+",ProductPrice="+ProductPrice.ToString(CultureInfo.InvariantCulture)+
				",PremiumRate="+PremiumRate.ToString(CultureInfo.InvariantCulture)+",InsuranceFee="+InsuranceFee.ToString(CultureInfo.InvariantCulture)+", Package = @Package,ClassID="+ClassID+",ProductCode=@ProductCode,PriceType=@PriceType WHERE ID="+ID;
			int i=conn.Execute(sql,fieldParams);
			// True only when exactly one row matched the ID.
			return i==1;
		}
		
		public bool Add(int OrderID,string ProductName,string ProduRemark,decimal Num,decimal Quantity,decimal PerPrice,decimal Volume,decimal Weight,decimal ProductPrice,decimal PremiumRate,decimal InsuranceFee,string Package,int ClassID,string ProductCode, string PriceType)
		{
			IDbDataParameter[] fieldParams=new IDbDataParameter[5];
			fieldParams[0] = conn.CreateParameter("@ProductName", System.Data.DbType.String,ProductName);
			fieldParams[1] = conn.CreateParameter("@ProduRemark", System.Data.DbType.String,ProduRemark);
			fieldParams[2] = conn.CreateParameter("@Package", System.Data.DbType.String,Package);
			fieldParams[3] = conn.CreateParameter("@ProductCode", System.Data.DbType.String,ProductCode);
			fieldParams[4] = conn.CreateParameter("@PriceType",System.Data.DbType.String,PriceType);
			// Same placeholder order as Modify; the fifteen listed columns must match the fifteen
			// values one for one.
			string sql="INSERT INTO ["+TableName+"](OrderID,ProductName,ProduRemark, Num,Quantity,PerPrice,Volume,Weight,ProductPrice,PremiumRate,InsuranceFee, Package,ClassID,ProductCode,PriceType) VALUES("+OrderID+",@ProductName, @ProduRemark, "+Num.ToString(CultureInfo.InvariantCulture)+", "+Quantity.ToString(CultureInfo.InvariantCulture)+", "+PerPrice.ToString(CultureInfo.InvariantCulture)+", "+Volume.ToString(CultureInfo.InvariantCulture)+", "+Weight.ToString(CultureInfo.InvariantCulture)+", "+ProductPrice.ToString(CultureInfo.InvariantCulture)+", "+PremiumRate.ToString(CultureInfo.InvariantCulture)+", "+InsuranceFee.ToString(CultureInfo.InvariantCulture)+", @Package, "+ClassID+",@ProductCode,@PriceType)";
			int i=conn.Execute(sql,fieldParams);
			// Unlike DB_MainOrdersDetail.Add, no new ID is read back; the caller only learns
			// whether one row was inserted.
			return i==1;
		}
	}
}
