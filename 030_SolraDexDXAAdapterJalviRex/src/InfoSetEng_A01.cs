/*
 * Specializes the info-set engine for the A01 table, whose BJXA0106 column carries a photo. ToXml
 * reads the rows, puts the content of each photo file into that column and writes the table as XML
 * with its schema. GetSqlFromXmlData goes the other way: it writes each incoming photo to a
 * {A00}.jpg file and stores the file name in its place. It then turns every row into an SQL
 * statement from the ImportNewRule templates.
 */
using System;
using System.Data;
using System.Collections;

namespace SolraDex.DXA.Adapter.JalviRex
{
	/// <summary>
	/// InfoSetEng_A01 的摘要说明。
	/// </summary>
	public class InfoSetEng_A01:InfoSetEng
	{
		/// <summary>
		/// Copies every setting of an existing engine, including its connection, log and
		/// infostruct, so the A01 logic works on the same request.
		/// </summary>
		public InfoSetEng_A01(InfoSetEng infoset)
		{
			base.DataTableXml=infoset.DataTableXml;
			base.InfoGroupName=infoset.InfoGroupName;
			base.Key=infoset.Key;
			base.OperateType=infoset.OperateType;
			base.RecordKey=infoset.RecordKey;
			base.SingleTable=infoset.SingleTable;
			base.SystemID=infoset.SystemID;
			base.TableName=infoset.TableName;
			base.UserNodeID=infoset.UserNodeID;
			base.infostruct=infoset.Infostruct;
			base.Log=infoset.Log;
			base.conn=infoset.Conn;
			base.WithPicture=infoset.WithPicture;
		}

		public InfoSetEng_A01():base()
		{
		}

		public override string ToXml()
		{
			string xindexstr="BJXA0106";
			string picpath;
			// Photos are looked up in AppVariable.PicPath when it is set, otherwise in the 照片
			// folder under the application base directory.
			if(AppVariable.PicPath.Trim().Length>0)
			{
				picpath=AppVariable.PicPath;
			}
			else
			{
				picpath=AppDomain.CurrentDomain.BaseDirectory+"/照片/";
			}

			string strXML=null;

			string sql=null;
			SingleTable=IsSingleTable();
			sql=GetSqlToXmlData();

			DataSet ds=DataSource.ExecuteDataSet(conn,sql);

			//获得图片数据
			if(OperateType!=EnumCommon.HandleTypes.Delete)
				if(WithPicture)
				{
					for(int i=0;i<ds.Tables[0].Rows.Count;i++)
					{
						if(System.IO.File.Exists(picpath+"{"+ds.Tables[0].Rows[i]["A00"].ToString()+"}.jpg"))
						{
							ds.Tables[0].Rows[i][xindexstr]=CommonsMethod.GetpicString(picpath+"{"+ds.Tables[0].Rows[i]["A00"].ToString()+"}.jpg");
						}
						else
						{
							if(ds.Tables[0].Rows[i][xindexstr].ToString().Trim().Length>0)
							{
								if(System.IO.File.Exists(ds.Tables[0].Rows[i][xindexstr].ToString().Trim()))
								{
									ds.Tables[0].Rows[i][xindexstr]=CommonsMethod.GetpicString(ds.Tables[0].Rows[i][xindexstr].ToString().Trim());			
								}
								else
								{
									ds.Tables[0].Rows[i][xindexstr]=null;
								}
							}							                          
													
						}				
					}
				}

			// MyDataTable reshapes the result before it is written, and WriteSchema puts the
			// column definitions into the XML along with the rows.
			MyDataTable mydataTable=new MyDataTable(ds.Tables[0]);
			DataTable dt=mydataTable.getdatatable();

			System.IO.TextWriter writer=new System.IO.StringWriter();
			dt.WriteXml(writer,System.Data.XmlWriteMode.WriteSchema);
			strXML=writer.ToString();
		
		
			return strXML;
		}

		public override  ArrayList GetSqlFromXmlData()
		{
			Log.WriteLoge("开始解析A01");
			
			string xindexstrA="BJXA0106";
			ArrayList sSqlArrayList=new ArrayList();
		
			// The rule table from ImportRule feeds ImportNewRule, which builds the three templates
			// for TableName.
			ImportRule importrule= new ImportRule(infostruct,TableName);
			
			ImportNewRule newRule;
			newRule=new ImportNewRule(importrule.RuleTable,TableName,infostruct);
			newRule.Tblcod=TableName;

			string realSql="";
			// Only Add, Update and Delete pick a template; any other type leaves realSql empty, so
			// each row gives an empty statement.
			switch(OperateType)
			{
					
				case EnumCommon.HandleTypes.Add:
					realSql=newRule.InsertRule;
					Log.WriteLoge("获取A01 rule成功,获取A01的Add模版为:"+realSql);
					break;
				case EnumCommon.HandleTypes.Update:
					realSql=newRule.UpdateRule;
					Log.WriteLoge("获取A01 rule成功,获取A01的Update模版为:"+realSql);
					break;
				case EnumCommon.HandleTypes.Delete:
					realSql=newRule.DeleteRule;
					Log.WriteLoge("获取A01 rule成功,获取A01的Delete模版为:"+realSql);
					break;
			}
			
			if(OperateType!=EnumCommon.HandleTypes.Delete)
			{
				for(int i=0;i<DataTableXml.Rows.Count;i++)
				{
					string tempSql=realSql;
					// Add and Update both walk UpdateSort and fill a fresh copy of the template
					// for each row, taking each field's type code from SortType.
					for(int j=0;j<newRule.UpdateSort.Count;j++)
					{
						//替换图片

						if(newRule.UpdateSort[j].ToString().ToUpper()==xindexstrA)
						{
							Log.WriteLoge("开始转化照片");
							string datapic=DataTableXml.Rows[i][newRule.UpdateSort[j].ToString().ToUpper()].ToString();
							if(datapic.Trim().Length>0)
							{
								Log.WriteLoge("此人员有照片");
								string filename="{"+DataTableXml.Rows[i]["A00"].ToString()+"}.jpg";
								Log.WriteLoge("生成人员照片为:"+filename);
								DataTableXml.Rows[i][newRule.UpdateSort[j].ToString().ToUpper()]=filename;
								try
								{
									byte[] pic=System.Convert.FromBase64String(datapic);
									string picdir=AppVariable.PicPath.Trim().Length>0?AppVariable.PicPath+"\\":AppDomain.CurrentDomain.BaseDirectory+"/照片/";
									System.IO.FileStream fs = new System.IO.FileStream(picdir+filename, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
									System.IO.BinaryWriter w = new System.IO.BinaryWriter(fs);
									for(int k=0;k<pic.Length;k++)
									{
										w.Write(pic[k]);
									}

									w.Flush();
									w.Close();
									Log.WriteLoge("照片已经生成");
								}
								catch(Exception ex)
								{
									Log.WriteError("照片生成失败:失败原因:"+ex.Message.ToString());
								}
							}
							else
							{
								Log.WriteLoge("此人员没有照片");
							}

						}			
				

						if(OperateType==EnumCommon.HandleTypes.Update)
						{
							ImportRule.ReplaceSql(ref tempSql,DataTableXml.Rows[i][newRule.UpdateSort[j].ToString().ToUpper()].ToString(),newRule.SortType[newRule.UpdateSort[j].ToString().ToUpper()].ToString(),newRule.UpdateSort[j].ToString().ToUpper());
						}
						else if(OperateType==EnumCommon.HandleTypes.Add)
						{
							ImportRule.ReplaceSql(ref tempSql,DataTableXml.Rows[i][newRule.UpdateSort[j].ToString().ToUpper()].ToString(),newRule.SortType[newRule.UpdateSort[j].ToString().ToUpper()].ToString(),newRule.UpdateSort[j].ToString().ToUpper());
						}
						else if(OperateType==EnumCommon.HandleTypes.Delete)
						{
							ImportRule.ReplaceSql(ref tempSql,DataTableXml.Rows[i][newRule.UpdateSort[j].ToString().ToUpper()].ToString(),newRule.SortType[newRule.UpdateSort[j].ToString().ToUpper()].ToString(),newRule.UpdateSort[j].ToString().ToUpper());
						}
					}
					Log.WriteLoge("生成A01最终SQL:"+tempSql);
					sSqlArrayList.Add(tempSql);
					
				}
			}
			else
			{
				// Deletes ignore the template and use the deletesql column of the first row as
				// sent; an empty table gives no statement.
				if(DataTableXml.Rows.Count>0)
				{
					Log.WriteLoge("获取删除SQL为"+DataTableXml.Rows[0]["deletesql"].ToString());
					sSqlArrayList.Add(DataTableXml.Rows[0]["deletesql"].ToString());
				}
				
			
			}
			return sSqlArrayList;
		}
	}
}
