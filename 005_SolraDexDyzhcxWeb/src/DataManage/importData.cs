/*
 * Imports an uploaded zip of XML table dumps into the database under the current node. Execute
 * calls XMLtoDB, which saves the upload and has UnZipFile turn each XML entry into a DataTable
 * keyed by its file name without .xml. It refuses a package whose node already maps to a d00 or
 * equals the current node, rewrites the node tree row under the current node, then inserts rows of
 * four known tables where no row with the same NodeID and ItemKey exists. Messages for the page go
 * into the form context as "success" or "fileWrong".
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web;
using System.Collections;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.IO;
using System.Xml;
using System.Data.SqlClient;
using ICSharpCode.SharpZipLib.Zip;
using SolraDex.Dyzhcx.Web.Util;

namespace SolraDex.Dyzhcx.Web.DataManage
{
	public class importData : SolraDex.ezWeb.Controller.Action
	{
		/// <summary>
		/// Pairs a parsed DataTable with the table name taken from its XML file name.
		/// </summary>
		public class DBTable
		{
			public string tablename;
			public DataTable dt;
		}
		public importData()
		{
			
		}
		/// <summary>
		/// Both outcomes use the success forward; the page tells them apart by the "success" or
		/// "fileWrong" context entry.
		/// </summary>
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{	
			string localNodeID=request["nodeID"];
			string receiveNodeID=request["receiveNode"];
            if (XMLtoDB(request, form))
			{
				 form.Ctx.Put("success","数据包导入成功！");
                 return mapping.FindForward("success");
			}
			else
			{
                return mapping.FindForward("success");
			}
		}

		/// <summary>
		/// Doubles single quotes for use inside a quoted T-SQL literal; null stays null.
		/// </summary>
		private static string SqlEscape(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Brackets the name and doubles any ']' so it stays one identifier, e.g. a]b becomes
		/// [a]]b].
		/// </summary>
		private static string SqlQuoteName(string name)
		{
			return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
		}

        /// <summary>
        /// Lists every column caption in order, then one value per row item. Text that is empty,
        /// which includes DBNull, becomes null, and every other value is sent as a quoted string,
        /// so SQL Server does the type conversion. For table T with columns A and B and the row (5,
        /// DBNull) the result is " insert into [T]([A],[B]) values('5', null ) ".
        /// </summary>
        public string insertRow(DataTable table, DataRow row, string tablename)
		{
			string sql=" insert into ["+tablename+"](";
			for(int i=0;i<table.Columns.Count;i++)
			{
				sql+=SqlQuoteName(table.Columns[i].Caption) +',';
			}
            sql = sql.TrimEnd(',');
			sql+=") values(";
			for(int j=0;j<row.ItemArray.Length;j++)
			{
				if(row.ItemArray[j].ToString()==null||row.ItemArray[j].ToString()==""||row.ItemArray[j].ToString().Length==0)
				{
                    sql += " null ,";
				}
				else
				{
                    sql = sql + "'" + SqlEscape(row.ItemArray[j].ToString()) + "',";
				}
			}
			// Drops the comma left after the last value.
			sql=sql.Substring(0,sql.Length-1);
			sql+=") ";

			return sql;
		}
		public bool XMLtoDB(HttpRequest request,ActionForm form)
		{
			if(request.Files.Count<1)
			{
				form.Ctx.Put("fileWrong", "上传数据包失败！");
				return false;
			}

			HttpPostedFile objFile=request.Files[0];
			string fn = objFile.FileName;
			// Splitting on backslash, slash and colon keeps only the last segment, so a client
			// path such as C:\dir\pack.zip is saved as pack.zip in the receive folder.
			string[] fns=fn.Split(new char[]{'\\','/',':'});
			string filename=fns[fns.Length-1];
            string savePath = SolraDex.ezWeb.Constant.AppPath + "\\modules\\dyzhcx\\dataZIP\\receive";
			string fullname=System.IO.Path.Combine(savePath,filename);

			// The extension check is case-sensitive and runs before the save; removing ".zip" from
			// the path then names the extraction folder.
			if(!fullname.EndsWith(".zip"))
			{
				form.Ctx.Put("fileWrong", "上传数据包解压失败！请检查文件是否正确！");
				return false;
			}
			request.Files[0].SaveAs(fullname);
			string Unzipsavepath=fullname.Replace(".zip","");
			Hashtable hash=UnZipFile(fullname,Unzipsavepath);
			string localNodeID=request["nodeID"];

			//获取子节点数据
			DBTable dbtnode=(DBTable)hash["s_LeadAttention_Input_NodeTree"];
			string receivenodeid=dbtnode.dt.Rows[0][0].ToString();

            // If d01_node_r already maps this node ID to a d00, the import stops before anything
            // is written.
            string sql="select d00 from d01_node_r where nodeid='"+SqlEscape(receivenodeid)+"'";
			Object obj=SolraDex.Dyzhcx.Data.DataSource.ExecuteScalar(sql);
			if(obj!=null)
			{
				form.Ctx.Put("fileWrong", "目前数据库中已经存在有数据包中对应的组织（人员）详细信息。该包不能导入！");
				return false;
			}
			string nodename=dbtnode.dt.Rows[0][2].ToString();
			

			if(localNodeID==receivenodeid)
			{
				form.Ctx.Put("fileWrong", "上传数据包中的节点和当前节点相同，请您请核实数据包！");
				return false;
			}

			if(dbtnode.dt.Rows.Count>0)
			{
				// Each pass deletes and reinserts the same single node row, built from the first
				// row's ID and name, and makes it a child of the current node with the receiveD00
				// request value as D00.
				foreach(DataRow row in dbtnode.dt.Rows)
				{
					sql=" begin  delete from [s_LeadAttention_Input_NodeTree] where nodeid='"+SqlEscape(receivenodeid)+"' insert into [s_LeadAttention_Input_NodeTree](NodeID,NodeName,ParentID,D00) values('"+SqlEscape(receivenodeid)+"','"+SqlEscape(nodename)+"','"+SqlEscape(localNodeID)+"','"+SqlEscape(request["receiveD00"])+"') end ";
					SolraDex.Dyzhcx.Data.DataSource.ExecuteNonQuery(sql);
				}
			}

			//获取常规数据

			DBTable dbt=(DBTable)hash["s_LeadAttention_Input_D01"];
			// Each data table is optional and skipped when absent. A row is inserted only when no
			// row with the same NodeID and ItemKey exists, so importing a package again leaves
			// earlier rows unchanged.
			if(dbt!=null)
			{
                if (dbt.dt.Rows.Count > 0)
				{
					foreach(DataRow row in dbt.dt.Rows)
					{
                        // The existence check reads item 0 as NodeID and item 1 as ItemKey, so
                        // each XML table must have those two columns first, in that order.
                        sql = "if(not exists(select * from [" + dbt.tablename + "]  where NodeID='" + SqlEscape(row.ItemArray[0].ToString()) + "' and ItemKey='" + SqlEscape(row.ItemArray[1].ToString()) + "')) begin " + this.insertRow(dbt.dt, row, dbt.tablename) + " end";
						SolraDex.Dyzhcx.Data.DataSource.ExecuteNonQuery(sql);
					}
				}
			}
			DBTable dbt3=(DBTable)hash["s_LeadAttention_Input_A01_P3"];
			if(dbt3!=null)
			{
                if (dbt3.dt.Rows.Count > 0)
				{
					foreach(DataRow row in dbt3.dt.Rows)
					{
						sql="if(not exists(select * from [" + dbt3.tablename + "]  where NodeID='" + SqlEscape(row.ItemArray[0].ToString()) + "' and ItemKey='" + SqlEscape(row.ItemArray[1].ToString()) + "'))  begin " + this.insertRow(dbt3.dt,row,dbt3.tablename) +" end ";
						SolraDex.Dyzhcx.Data.DataSource.ExecuteNonQuery(sql);
					}
				}
			}
            DBTable dbt2 = (DBTable)hash["s_LeadAttention_Input_A01_P2"];
            if(dbt2!=null)
			{
                if (dbt2.dt.Rows.Count > 0)
				{
					foreach(DataRow row in dbt2.dt.Rows)
					{
						sql="if(not exists(select * from [" + dbt2.tablename + "]  where NodeID='" + SqlEscape(row.ItemArray[0].ToString()) + "' and ItemKey='" + SqlEscape(row.ItemArray[1].ToString()) + "'))  begin " + this.insertRow(dbt2.dt,row,dbt2.tablename) +" end ";
						SolraDex.Dyzhcx.Data.DataSource.ExecuteNonQuery(sql);
					}
				}
			}
            DBTable dbt1 = (DBTable)hash["s_LeadAttention_Input_A01_P1"];
            if(dbt1!=null)
			{
                if (dbt1.dt.Rows.Count > 0)
				{
					foreach(DataRow row in dbt1.dt.Rows)
					{
						sql="if(not exists(select * from [" + dbt1.tablename + "]  where NodeID='" + SqlEscape(row.ItemArray[0].ToString()) + "' and ItemKey='" + SqlEscape(row.ItemArray[1].ToString()) + "'))  begin " + this.insertRow(dbt1.dt,row,dbt1.tablename) +" end ";
						SolraDex.Dyzhcx.Data.DataSource.ExecuteNonQuery(sql);
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Extracts every named file entry flat into UnZipFilePath, dropping folder paths, and
		/// reads each one as an XML DataSet with its inline schema. The first table is stored under
		/// the file name without .xml. Returns null when the zip does not exist; a later entry with
		/// the same name overwrites the earlier file and table.
		/// </summary>
		public Hashtable UnZipFile(string ZipFile,string UnZipFilePath)
		{
			if(File.Exists(ZipFile))
			{
				if(!Directory.Exists(UnZipFilePath))
					Directory.CreateDirectory(UnZipFilePath);
				ZipInputStream s=new ZipInputStream(File.OpenRead(ZipFile));
				ZipEntry theEntry;
				Hashtable hash=new Hashtable();
				while((theEntry=s.GetNextEntry())!= null)
				{
					string fileName=Path.GetFileName(theEntry.Name);
					if(fileName!=string.Empty)
					{
						string finalfilename=UnZipFilePath + "\\"+fileName;
						FileStream streamWriter=File.Create(finalfilename);
						// Copies the current entry in 2048-byte chunks until Read returns 0 at the
						// end of that entry.
						int size=2048;
						byte[] data=new byte[2048];
						while (true)
						{
							size=s.Read(data,0,data.Length);
							if(size>0)
							{
								streamWriter.Write(data,0,size);
							}
							else
							{
								break;
							}
						}
						streamWriter.Close();
						if(File.Exists(finalfilename))
						{
							DataSet ds=new DataSet();
							XmlReaderSettings settings=new XmlReaderSettings();
							// DTDs are refused and no resolver is used, so the XML reader fetches
							// no outside resources.
							settings.DtdProcessing=DtdProcessing.Prohibit;
							settings.XmlResolver=null;
							using(XmlReader reader=XmlReader.Create(finalfilename,settings))
							{
								ds.ReadXml(reader,XmlReadMode.ReadSchema);
							}
							// Only the first table of each file is kept.
							DataTable dt = ds.Tables[0];
							DBTable db=new DBTable();
							db.dt=dt;
							db.tablename=fileName.Replace(".xml","");
							hash[fileName.Replace(".xml","")]=db;
						}
					}
				}
				s.Close();
				return hash;
			}
			else
				return null;
		}
	}
}
