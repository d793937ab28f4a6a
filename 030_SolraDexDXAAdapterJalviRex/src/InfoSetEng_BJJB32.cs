/*
 * Serializes BJJB32 records to XML and turns received XML back into SQL. Each record's
 * bap_zaldetor_file_upload rows travel with it in an extra column, BJJB32_fj. ToXml chooses its
 * source query from OperateType and the table shape, then stores each row's file rows as a nested
 * XML string in that column. GetSqlFromXmlData reverses this: it compares the incoming rows with
 * the stored BJJB32 rows under Key and produces update, delete and insert statements, followed by
 * the file-row items from GetSqlFujian. The returned ArrayList mixes SQL strings with SaveGBJDFJ
 * objects, so whoever runs it must handle both.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;

namespace SolraDex.DXA.Adapter.JalviRex
{
	public class InfoSetEng_BJJB32 :InfoSetEng
	{
		/// <summary>
		/// Copies every setting from an existing InfoSetEng, including the log and connection, so
		/// the BJJB32-specific conversions run against the same record set.
		/// </summary>
		public InfoSetEng_BJJB32(InfoSetEng infoset)
		{
			this.DataTableXml=infoset.DataTableXml;
			this.InfoGroupName=infoset.InfoGroupName;
			this.Key=infoset.Key;
			this.OperateType=infoset.OperateType;
			this.RecordKey=infoset.RecordKey;
			this.SingleTable=infoset.SingleTable;
			this.SystemID=infoset.SystemID;
			this.TableName=infoset.TableName;
			this.UserNodeID=infoset.UserNodeID;
			this.infostruct=infoset.Infostruct;
			this.Log=infoset.Log;
			this.conn = infoset.Conn;
		}
		public InfoSetEng_BJJB32()
		{

		}
		public override string ToXml()
		{//重载父类转换XML方法

			string Str="";
			string strSql=null;
			// 当前是否为单表
			SingleTable=IsSingleTable();
			
			// A contrast request, or any single table, reads its rows through GetSqlToXmlData. A
			// multi-record table reads through GetDeleteSqlToXmlData for DeleteByX00 and through
			// GetRecordSqlToXmlData otherwise.
			if(OperateType==EnumCommon.HandleTypes.ContrastInfoSet)
			{
				strSql=GetSqlToXmlData();//取对比传过来的RECORDID对应的数据行
			}
			else
			{//取传过来的X00对应的数据行
				if(!SingleTable)
				{//如果是分类多条记录表
					if(OperateType==EnumCommon.HandleTypes.DeleteByX00)
					{//如果是删除操作 取所对应数据
						strSql=GetDeleteSqlToXmlData();	
					}
					else
					{//取传过来X00对应的最大或最小的RECORDID对应的数据行
						strSql=GetRecordSqlToXmlData();	
					}

				}
				else
				{//如果表非多条表

					strSql=GetSqlToXmlData();

				}
			}

			DataSet dataSet =DataSource.ExecuteDataSet(conn,strSql);

			if(dataSet.Tables.Count>0)
			{
				// The BJJB32_fj column is added for every operation, so the written schema always
				// contains it. It is only filled when the operation is not Delete.
				dataSet.Tables[0].Columns.Add(new DataColumn("BJJB32_fj",typeof(string)));
				if(OperateType!=EnumCommon.HandleTypes.Delete)
				{
					for(int i=0;i<dataSet.Tables[0].Rows.Count;i++)
					{
						// Each row's recordid is used to fetch its file rows, so the query above
						// must return a recordid column.
						string fujian =GetXmlFujian(dataSet.Tables[0].Rows[i]["recordid"].ToString());
						if(fujian=="")
						{
							// Rows without file rows get null here. On the receiving side the
							// value reads back as an empty string, which selects the delete branch
							// in GetSqlFromXmlData.
							dataSet.Tables[0].Rows[i]["BJJB32_fj"]=null;
						}
						else
						{
							dataSet.Tables[0].Rows[i]["BJJB32_fj"]=fujian;
						}
					}
				}
			}
			
			MyDataTable mydatable =new MyDataTable(dataSet.Tables[0]);
			DataTable dt =mydatable.getdatatable();
			TextWriter writer = new StringWriter() ;
			// The table is written together with its schema, so column types are sent along with
			// the data.
			dt.WriteXml(writer,XmlWriteMode.WriteSchema);
			Str =writer.ToString();
			return Str;

		}

		public override System.Collections.ArrayList GetSqlFromXmlData()
		{
			Log.WriteLoge("开始解析BjjB32");
			
			ArrayList arrList=new ArrayList();
			ImportRule importDefaultRule=new ImportRule(infostruct,TableName);
			// A rule row for BJJB32_fj with flag "false" is added to the rule table before
			// ImportNewRule is built from it, so the extra column is part of the rules that
			// ImportNewRule receives.
			DataRow BJJB32Row=importDefaultRule.RuleTable.NewRow();
			BJJB32Row["tblcod"] ="BJJB32";
			BJJB32Row["fldcod"] ="BJJB32_fj";
			BJJB32Row["flag"] ="false";  //必须先创建附件表 才能生成该表SQL

			

			importDefaultRule.RuleTable.Rows.Add(BJJB32Row);
			ImportNewRule importNewRuleBJJB32=new ImportNewRule(importDefaultRule.RuleTable ,TableName,infostruct);
			// An empty Key is replaced by a fixed GUID text so the IN list below always contains
			// one quoted value.
			if(Key=="")
				Key="00000000-0000-0000-0000-000000000000";
			// Key may hold several comma-separated IDs. For example, "k1,k2" becomes B00
			// in('k1','k2'). Quotes inside the IDs are doubled first.
			string str="select * from BJJB32 where  B00 in('"+Key.Replace("'","''").Replace(",","','")+"')";

			DataTable BJJB32Dt=DataSource.ExecuteDataTable(str);
			string Sql ="";
			// For both delete operations, only the deletesql value from the first XML row is used.
			// No file-row statements are produced in this branch.
			if(OperateType==EnumCommon.HandleTypes.Delete ||OperateType==EnumCommon.HandleTypes.DeleteByX00)
			{

				if(DataTableXml.Rows.Count>0)
				{
					Log.WriteLoge("获取删除SQL为"+DataTableXml.Rows[0]["deletesql"].ToString());
					arrList.Add(DataTableXml.Rows[0]["deletesql"].ToString()); 
				}
			}
			else
			{
				//如果为增加或修改方式
				for(int i=0;i<BJJB32Dt.Rows.Count;i++)
				{
					// A stored row and an incoming row are paired by RECORDID. If several XML rows
					// share a RECORDID, they all substitute into one UpdateRule statement.
					DataRow[] xmlRows=DataTableXml.Select(" RECORDID ='"+BJJB32Dt.Rows[i]["RECORDID"].ToString().Replace("'","''")+"'");
					if (xmlRows.Length>0)
					{
						Sql=importNewRuleBJJB32.UpdateRule;
						for(int j=0;j<xmlRows.Length;j++)
						{
							for(int n=0;n<importNewRuleBJJB32.UpdateSort.Count;n++)
							{
							// Each field named in UpdateSort is looked up in upper case and
							// substituted through ImportRule.ReplaceSql together with its SortType
							// entry.
							ImportRule.ReplaceSql(ref Sql,xmlRows[j][importNewRuleBJJB32.UpdateSort[n].ToString().ToUpper()].ToString(),importNewRuleBJJB32.SortType[importNewRuleBJJB32.UpdateSort[n].ToString().ToUpper()].ToString(),importNewRuleBJJB32.UpdateSort[n].ToString().ToUpper());
							}
						}
						Log.WriteLoge("获取最后SQL:"+Sql);
						arrList.Add(Sql);
					}
					else
					{
						// A stored row whose RECORDID is missing from the XML gets a DeleteRule
						// statement filled with the stored row's own values. As a result, the
						// incoming set replaces the stored set for these keys.
						Sql=importNewRuleBJJB32.DeleteRule;
						for(int k=0;k<importNewRuleBJJB32.UpdateSort.Count;k++)
						{
							ImportRule.ReplaceSql(ref Sql,BJJB32Dt.Rows[i][importNewRuleBJJB32.UpdateSort[k].ToString().ToUpper()].ToString(),importNewRuleBJJB32.SortType[importNewRuleBJJB32.UpdateSort[k].ToString().ToUpper()].ToString(),importNewRuleBJJB32.UpdateSort[k].ToString().ToUpper());
						}
						Log.WriteLoge("获取最后SQL:"+Sql);
						arrList.Add(Sql);
					}
				}
				// This second pass inserts every XML row that has no stored match, so the
				// statements come out in the order updates and deletes, then inserts, then file
				// rows.
				for(int z=0;z<DataTableXml.Rows.Count;z++)
				{
					if (BJJB32Dt.Select(" RECORDID ='"+DataTableXml.Rows[z]["RECORDID"].ToString().Replace("'","''")+"'").Length ==0)
					{
						Sql =importNewRuleBJJB32.InsertRule;
						for(int z1=0;z1<importNewRuleBJJB32.UpdateSort.Count;z1++)
						{
							ImportRule.ReplaceSql(ref Sql,DataTableXml.Rows[z][importNewRuleBJJB32.UpdateSort[z1].ToString().ToUpper()].ToString(),importNewRuleBJJB32.SortType[importNewRuleBJJB32.UpdateSort[z1].ToString().ToUpper()].ToString(),importNewRuleBJJB32.UpdateSort[z1].ToString().ToUpper());
						}
						Log.WriteLoge("获取最后SQL:"+Sql);
						arrList.Add(Sql);
					}
					// A non-empty BJJB32_fj value produces a delete of that record's file rows
					// followed by one SaveGBJDFJ object per file row. An empty value produces only
					// the delete.
					if(DataTableXml.Rows[z]["BJJB32_fj"].ToString()!="" && DataTableXml.Rows[z]["BJJB32_fj"].ToString()!=null)
					{
						ArrayList arrFujian =GetSqlFujian(DataTableXml.Rows[z]["BJJB32_fj"].ToString());

						Log.WriteLoge("生成该条对应的附件SQL:"+CommonsMethod.GetArrayStr(arrFujian,","));
						
						arrList.AddRange(arrFujian);
					}
					else
					{//如果附件的XML内容为空,则删除该附件表
						string SqlDelete ="delete from bap_zaldetor_file_upload where recordid ='"+DataTableXml.Rows[z]["recordid"].ToString().Replace("'","''")+"'";
						Log.WriteLoge("删除该条对应的附件SQL："+SqlDelete);
						arrList.Add(SqlDelete);
					}


				}
			}
			return arrList;
		}

		/// <summary>
		/// 根据RECORDID获取该附件信息
		/// </summary>
		/// <param name="recordid"></param>
		/// <returns></returns>
		private string GetXmlFujian(string recordid)
		{
			// All bap_zaldetor_file_upload rows for one recordid are returned as a single XML
			// document with its schema, or "" when there are none.
			string strSql ="select * from bap_zaldetor_file_upload where recordid = '"+recordid.Replace("'","''")+"'";
			string Str="";
			DataSet dataSet =DataSource.ExecuteDataSet(conn,strSql);
			if(dataSet.Tables[0].Rows.Count ==0)
			{
				return "";
			}
			TextWriter writer = new StringWriter() ;
			dataSet.WriteXml(writer,XmlWriteMode.WriteSchema);
			Str =writer.ToString();
			return Str;
		}

		private ArrayList GetSqlFujian(string DataXmlString)
		{
			ArrayList arrList=new ArrayList();
			TextReader XmlString = new StringReader(DataXmlString);
			DataSet XmlData = new DataSet();
			// The embedded schema restores the column types, so filecontent keeps the type written
			// by GetXmlFujian.
			XmlData.ReadXml(XmlString,XmlReadMode.ReadSchema);
			DataTable tempDt =XmlData.Tables[0];
			
			// The delete uses the first row's recordid. This covers every row, because
			// GetXmlFujian selected them all by a single recordid.
			string DeleteSql="delete from bap_zaldetor_file_upload where recordid = '"+tempDt.Rows[0]["recordid"].ToString().Replace("'","''")+"'";
			Log.WriteLoge("删除bap_zaldetor_file_upload的SQL:"+DeleteSql);
			arrList.Add(DeleteSql);
			SaveGBJDFJ temp ;
			for(int i=0;i<tempDt.Rows.Count;i++)
			{
				temp= new SaveGBJDFJ();
				// Each Guid column is parsed with the Guid constructor, which throws
				// FormatException on text that is not a GUID, such as the empty string an empty
				// column converts to.
				temp.FileID =new Guid(tempDt.Rows[i]["fileid"].ToString());
				temp.PersonID=new Guid(tempDt.Rows[i]["personid"].ToString());
				temp.DeptID=new Guid(tempDt.Rows[i]["deptid"].ToString());
				temp.FileName=tempDt.Rows[i]["filename"].ToString()??"";
				temp.FilePath=tempDt.Rows[i]["filepath"].ToString()??"";
				temp.FileType=tempDt.Rows[i]["filetype"].ToString()??"";
				temp.TblCod =tempDt.Rows[i]["tblcod"].ToString()??"";
				temp.FldCod =tempDt.Rows[i]["fldcod"].ToString()??"";
				temp.FileContent=tempDt.Rows[i]["filecontent"];
				temp.RecordID =new Guid(tempDt.Rows[i]["recordid"].ToString());

				arrList.Add(temp);
			}
			return arrList;

		}

		
	}
	/// <summary>
	/// 提供BJJB32Sql语句实体
	/// </summary>
	public class SaveGBJDFJ
	{
		private Guid fileID;
		private Guid personID;
		private Guid deptID;
		private string fileName;
		private string filePath;
		private string fileType;
		private string tblCod;
		/// <summary>
		/// This holds the raw filecontent value from the DataTable, whatever type the schema gave
		/// that column.
		/// </summary>
		private object fileContent;
		private string fldCod;
		private Guid recordID;

		public Guid FileID
		{
			get
			{
				return fileID;
			}
			set
			{
				fileID=value;
			}
		}
		public Guid PersonID
		{
			get
			{
				return personID;
			}
			set
			{
				personID=value;
			}
		}
        public Guid DeptID
		{
			get
			{
				return deptID;
			}
			set
			{
				deptID=value;
			}
		}
		public string FileName
		{
			get
			{
				return fileName;
			}
			set
			{
				fileName=value;
			}
		}
		public string FilePath
		{
			get
			{
				return filePath;
			}
			set
			{
				filePath=value;
			}
		}
		public string FileType
		{
			get
			{
				return fileType;
			}
			set
			{
				fileType=value;
			}
		}
		public string TblCod
		{
			get
			{
				return tblCod;
			}
			set
			{
				tblCod=value;
			}
		}
		public object FileContent
		{
			get
			{
				return fileContent;
			}
			set
			{
				fileContent=value;
			}
		}
		public string FldCod
		{
			get
			{
				return fldCod;
			}
			set
			{
				fldCod=value;
			}
		}
		public Guid RecordID
		{
			get
			{
				return recordID;
			}
			set
			{
				recordID=value;
			}
		}
	}

}
