/*
 * Runs a SQL query on the DBConStr connection string and saves the result, with its schema, as an
 * XML file in a given folder; the constructor stores the inputs, WriteXmlFile does the work, and
 * disposal frees the connection and table.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Configuration;

namespace SolraDex.DataMoveObbevik.Data
{
	/// <summary>
	///和SQL的数据连接和数据的操作
	/// </summary>
	internal class ExportObj:IDisposable
	{
		private string strSql;
		private string BagPath;
		private string XmlFileName;
		private SqlConnection conn;
		private DataTable dt;
		private bool disposed=false;
		
		public ExportObj(string BagPath,string strSql,string XmlFileName)
		{
			this.BagPath=BagPath;
			this.strSql=strSql;
			this.XmlFileName=XmlFileName;

		}

		public void WriteXmlFile()
		{  
			String fName="";
			
			conn=new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
			
			conn.Open();
			SqlCommand cmd=new SqlCommand(strSql, conn);
			// Timeout is in seconds, so 6000 allows 100 minutes.
			cmd.CommandTimeout=6000;
			dt =new DataTable();
			SqlDataAdapter adp=new SqlDataAdapter(cmd);
			
			adp.Fill(dt);
			dt.TableName = XmlFileName;
			// For example, C:\out and a.xml give C:\out\a.xml.
			fName=BagPath+"\\"+XmlFileName;
			// WriteSchema stores the column types inline, so the file can be read back with them.
			dt.WriteXml(fName,XmlWriteMode.WriteSchema);
			dt.Dispose();
			adp.Dispose();
			conn.Close();
		}

		void IDisposable.Dispose()
		{

			try
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}
			catch
			{
				throw new Exception("The method or operation is not implemented.");
			}
		}
		private void Dispose ( bool p )
		{
			// The flag makes repeated calls do nothing.
			if(!this.disposed)
			{
				if(this.conn!=null)
				{
					this.conn.Dispose();
				}
				if(this.dt!=null)
				{
					this.dt.Dispose();
				}
			}
			this.disposed=true;
	
		}
	}
}
