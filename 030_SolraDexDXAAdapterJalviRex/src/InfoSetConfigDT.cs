/*
 * Turns a list of table codes and record keys into XML snapshots of their data, and later turns
 * those snapshots back into SQL statements. The table itself is the work list: each row names a
 * table (TBLCOD), its keys, an operation type and an info group. GetTblToXMLString fills
 * TblXmlText and TblInfoStruct for each row, using a table-specific IBSMessage handler when one is
 * found and InfoSetEng otherwise. BuildSqlOperate reads those two columns back, so it only yields
 * SQL after they have been filled, either in this object or in a copy loaded with the schema that
 * GetConfigXmlString writes. The connection, current node and picture flag are shared by every
 * row.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Xml;

namespace SolraDex.DXA.Adapter.JalviRex
{
	/// <summary>
	/// 这个类是为了把从数据库中读出的信息组装成一个XML字符串为信息的录入提供数据源
	/// </summary>
	public class InfoSetConfigDT : DataTable
	{
		/// <summary>
		/// Passed only to InfoSetEng; rows handled by an IBSMessage handler never see it.
		/// </summary>
		bool _withPicture = false;
		/// <summary>
		/// Set to true as soon as any row yields non-empty XML; nothing in this class sets it back
		/// to false.
		/// </summary>
		bool haveDataStr = false;
		#region "属性"

		/// <summary>是否带图片</summary>
		public bool WithPicture 
		{ 
			get {return _withPicture;}
			set {_withPicture=value;}
		}
		/// <summary>
		/// Handed to every handler and engine as UserNodeID.
		/// </summary>
		Guid _CurrentNode;
		public Guid CurrentNode
		{
			get {return _CurrentNode;}
			set {_CurrentNode=value;}

		}
		/// <summary>
		/// If still null when GetTblToXMLString reaches a row, it is filled from ConnnectionControl
		/// and kept for all later rows; BuildSqlOperate uses its own conn parameter instead.
		/// </summary>
		SqlConnection conn;
		public SqlConnection Conn
		{
			get {return conn;}
			set {conn=value;}

		}

		/// <summary>是否有数据</summary>
		public bool HaveDataStr
		{
			get { return haveDataStr; }
		}
		#endregion

		/// <summary>
		/// SystemID, InfoGroupName, SingleTable and PRILevel are typed int, so they later parse as
		/// numeric enum values and sort numerically.
		/// </summary>
		public InfoSetConfigDT():base()
		{
			TableName="InfoSetConfig";
			DataColumn colTBLCOD=new DataColumn("TBLCOD");colTBLCOD.DataType=typeof(string);Columns.Add(colTBLCOD);
			DataColumn colKeys=new DataColumn("Keys");colKeys.DataType=typeof(string);Columns.Add(colKeys);
			DataColumn colOperateType=new DataColumn("OperateType");colOperateType.DataType=typeof(string);Columns.Add(colOperateType);
			DataColumn colProcedure=new DataColumn("Procedure");colProcedure.DataType=typeof(string);Columns.Add(colProcedure);
			DataColumn colSystemID=new DataColumn("SystemID");colSystemID.DataType=typeof(int);Columns.Add(colSystemID);
			DataColumn colUserDefined=new DataColumn("UserDefinedFunction");colUserDefined.DataType=typeof(string);Columns.Add(colUserDefined);
			DataColumn colInfoGroupName=new DataColumn("InfoGroupName");colInfoGroupName.DataType=typeof(int);Columns.Add(colInfoGroupName);			
			DataColumn colSingleTable=new DataColumn("SingleTable");colSingleTable.DataType=typeof(int);Columns.Add(colSingleTable);
			DataColumn colPRI=new DataColumn("PRILevel");colPRI.DataType=typeof(int);Columns.Add(colPRI);
			DataColumn colTblXmlText=new DataColumn("TblXmlText");colTblXmlText.DataType=typeof(string);Columns.Add(colTblXmlText);
			DataColumn colTblInfoStruct=new DataColumn("TblInfoStruct");colTblInfoStruct.DataType=typeof(string);Columns.Add(colTblInfoStruct);
		}
		/// <summary>
		/// Builds the same eleven-column schema and then merges in the rows of dt.
		/// </summary>
		public InfoSetConfigDT(DataTable dt):base()
		{
			TableName=dt.TableName;
			DataColumn colTBLCOD=new DataColumn("TBLCOD");colTBLCOD.DataType=typeof(string);Columns.Add(colTBLCOD);
			DataColumn colKeys=new DataColumn("Keys");colKeys.DataType=typeof(string);Columns.Add(colKeys);
			DataColumn colOperateType=new DataColumn("OperateType");colOperateType.DataType=typeof(string);Columns.Add(colOperateType);
			DataColumn colProcedure=new DataColumn("Procedure");colProcedure.DataType=typeof(string);Columns.Add(colProcedure);
			DataColumn colSystemID=new DataColumn("SystemID");colSystemID.DataType=typeof(int);Columns.Add(colSystemID);
			DataColumn colUserDefined=new DataColumn("UserDefinedFunction");

            // Reuses the source's type for this column so that Merge does not hit a data-type
            // mismatch on it.
            if (dt.Columns.Contains("UserDefinedFunction"))
                colUserDefined.DataType = dt.Columns["UserDefinedFunction"].DataType;
            else
                colUserDefined.DataType = typeof(string);

            Columns.Add(colUserDefined);
			DataColumn colInfoGroupName=new DataColumn("InfoGroupName");colInfoGroupName.DataType=typeof(int);Columns.Add(colInfoGroupName);			
			DataColumn colSingleTable=new DataColumn("SingleTable");colSingleTable.DataType=typeof(int);Columns.Add(colSingleTable);
			DataColumn colPRI=new DataColumn("PRILevel");colPRI.DataType=typeof(int);Columns.Add(colPRI);
			DataColumn colTblXmlText=new DataColumn("TblXmlText");colTblXmlText.DataType=typeof(string);Columns.Add(colTblXmlText);
			DataColumn colTblInfoStruct=new DataColumn("TblInfoStruct");colTblInfoStruct.DataType=typeof(string);Columns.Add(colTblInfoStruct);
			this.Merge(dt);
		}
		/// <summary>
		/// 取Tblcod到XML数据流,供WebWorker中调用InfoSet录入系统使用的
		/// </summary>
		public void GetTblToXMLString()
		{
			// 通过表类名得到继承IBSMessage类的实现并调用他的XXXHandler方法
			// 通过InfoSetEng.GetTblToXMLString(tblcod,key)得到该表的XML信息,
			// 然后放到XMLConfigString中		
			if (this.Rows.Count>0)
			{
				for (int i=0;i<this.Rows.Count;i++)
				{
					bool haveTableObjctHandler = false;
						// Row access through "Tblcod" resolves to the TBLCOD column because
						// DataTable column lookup falls back to a case-insensitive match; the code
						// is upper-cased and wrapped in commas, so "abc" is looked up as ",ABC,".
						IBSMessage objMessage=new BSMsgCommon().GetIBSMessageObj(","+this.Rows[i]["Tblcod"].ToString().ToUpper()+",");
						if (objMessage!=null)
						{
							haveTableObjctHandler=true;
							objMessage.Conn=conn;
							objMessage.Key=this.Rows[i]["Keys"].ToString();
							objMessage.UserNodeID=_CurrentNode;
							// Enum.Parse throws if the text is neither a member name nor a number;
							// InfoGroupName is an int column, so a value such as 2 is parsed as
							// "2" and becomes the member with value 2.
							objMessage.OperateType=(EnumCommon.HandleTypes)
								System.Enum.Parse(typeof(EnumCommon.HandleTypes),
								this.Rows[i]["OperateType"].ToString());
							objMessage.InfoGroupName=(EnumCommon.TableOperateTypes)
								System.Enum.Parse(typeof(EnumCommon.TableOperateTypes),
								this.Rows[i]["InfoGroupName"].ToString());
							if (conn==null)
							{
								ConnnectionControl conCon=new ConnnectionControl();
								conn=conCon.Conn;
							}
							objMessage.Conn=conn;
							objMessage.TableName=this.Rows[i]["TBLCOD"].ToString();
							Rows[i]["TblXmlText"]=objMessage.ToXml();
							// Any non-empty text from a handler counts as data, while the
							// InfoSetEng branch below first trims its result.
							if (Rows[i]["TblXmlText"].ToString() != "")
								haveDataStr = true;
							Rows[i]["TblInfoStruct"] = objMessage.GetInfostruct();
						}
					// 如果没有找到
					if (!haveTableObjctHandler)
					{
						// 把该表的XML信息写入到DataTable的Rows[i][XMLConfigString]中
						// key信息中隐含着他的具体信息将在InfoSetEng.GetTblToXMLString(tblcod,key)中具体解析
						InfoSetEng infoEng=new InfoSetEng();
						infoEng.WithPicture=this.WithPicture;
						infoEng.Conn=conn;
						infoEng.Key=this.Rows[i]["Keys"].ToString();
						infoEng.UserNodeID=_CurrentNode;
						infoEng.OperateType=(EnumCommon.HandleTypes)
								System.Enum.Parse(typeof(EnumCommon.HandleTypes),
								this.Rows[i]["OperateType"].ToString());
						infoEng.InfoGroupName=(EnumCommon.TableOperateTypes)
							System.Enum.Parse(typeof(EnumCommon.TableOperateTypes),
							this.Rows[i]["InfoGroupName"].ToString());
						if (conn==null)
						{
							ConnnectionControl conCon=new ConnnectionControl();
							conn=conCon.Conn;
						}
						infoEng.Conn=conn;
						infoEng.WithPicture=this.WithPicture;
						infoEng.TableName=this.Rows[i]["TBLCOD"].ToString();
						string tblXml=infoEng.ToXml();
						// Blank XML leaves TblXmlText as DBNull, which ToString renders as "", so
						// the later checks in BuildSqlOperate treat it the same as an empty
						// string.
						if (tblXml.Trim().Length>0)
						{
							Rows[i]["TblXmlText"]=tblXml;
							haveDataStr=true;
						}
						Rows[i]["TblInfoStruct"] = infoEng.GetInfostruct();
					}
				}
			}
			// Runs even when the table has no rows, in which case it changes nothing.
			UserFunctionCheck();
		}
		/// <summary>
		/// 遍历整个结构，若存在第一行的UserDefinedFunction 字段内容，
		/// 则将TableName 设为InfoSetConfigUserDefined
		/// </summary>
		private void UserFunctionCheck()
		{
			if ( Rows.Count > 0 )
			{
				// Only the first row is checked, and the new name is carried into the XML that
				// GetConfigXmlString writes.
				if ( Rows[0]["UserDefinedFunction"].ToString().Trim().Length > 0)
				{
					TableName = "InfoSetConfigUserDefined";
				}
			}
		}
		/// <summary>
		/// 得到配置文件中的串直接用XMLReader，InfoSetConfig从而可以被InfoSet分解
		/// InfoSetConfig.GetBusinessesElementListFromXML(XmlReader reader)解析
		/// </summary>
		/// <returns>配置串</returns>
		public string GetConfigXmlString()
		{
			// Regenerates the XML on every call, so every handler and engine runs again.
			GetTblToXMLString();
			TextWriter sw = new StringWriter();
			// WriteSchema keeps the column types in the output, so a reader can rebuild this
			// table's columns and types.
			WriteXml(sw,XmlWriteMode.WriteSchema);
			return sw.ToString();
		}
		/// <summary>
		/// Prohibits DTDs and sets no resolver, so external entities are never fetched while the
		/// stored XML snippets are parsed.
		/// </summary>
		private static XmlReader CreateSafeReader(TextReader tr)
		{
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.DtdProcessing = DtdProcessing.Prohibit;
			settings.XmlResolver = null;
			return XmlReader.Create(tr, settings);
		}
		public ArrayList BuildSqlOperate(WriteLog log,SqlConnection conn)
		{
			ArrayList returnLst =new ArrayList();
			try
			{
				if (this.Rows.Count>0)
				{
					// An empty filter selects every row, sorted by PRILevel; rows with levels 3, 1
					// and 2 are processed as 1, 2, 3, and their SQL is appended in that order.
					DataRow[] InfoSetConfigLst=this.Select("","PRILevel ASC");
					log.WriteLoge("实例化InfoSetEng,共"+InfoSetConfigLst.Length+"组数据");
					for (int j=0;j<InfoSetConfigLst.Length;j++)
					{
						bool haveTableObjctHandler=false;
						// 若该TBLCOD存在实现接口
						IBSMessage objMessage=new BSMsgCommon().GetIBSMessageObj(","+InfoSetConfigLst[j]["Tblcod"].ToString().ToUpper()+",");
						if (objMessage !=null)
						{
							haveTableObjctHandler=true;
							objMessage.Key=InfoSetConfigLst[j]["Keys"].ToString();
							objMessage.UserNodeID=_CurrentNode;
							objMessage.TableName=InfoSetConfigLst[j]["TBLCOD"].ToString();
							objMessage.OperateType=(EnumCommon.HandleTypes)
								System.Enum.Parse(typeof(EnumCommon.HandleTypes),
								InfoSetConfigLst[j]["OperateType"].ToString());
							objMessage.InfoGroupName=(EnumCommon.TableOperateTypes)
								System.Enum.Parse(typeof(EnumCommon.TableOperateTypes),
								InfoSetConfigLst[j]["InfoGroupName"].ToString());
							TextReader tr=new StringReader(InfoSetConfigLst[j]["TblXmlText"].ToString());
							// A row whose XML is empty produces no SQL from its handler.
							if (InfoSetConfigLst[j]["TblXmlText"].ToString()!="")
							{
								DataSet ds=new DataSet();
								ds.ReadXml(CreateSafeReader(tr),XmlReadMode.ReadSchema);
								// Only the first table of the parsed snapshot is handed on.
								objMessage.DataTableXml=ds.Tables[0];
								if ((InfoSetConfigLst[j]["TblInfoStruct"].ToString()) != "")
								{
									tr=new StringReader(InfoSetConfigLst[j]["TblInfoStruct"].ToString());
									ds=new DataSet();
									ds.ReadXml(CreateSafeReader(tr),XmlReadMode.ReadSchema);
									objMessage.Infostruct = ds;
								}
								objMessage.Log=log;
								ArrayList SqlList=objMessage.GetSqlFromXmlData();
								if (SqlList != null)
								{
									returnLst.AddRange(SqlList);
								}
							}
										
						}
						// 如果没有创建接口对象
						if (!haveTableObjctHandler)
						{

							InfoSetEng infoSetEng=new InfoSetEng();
							infoSetEng.Key=InfoSetConfigLst[j]["Keys"].ToString();
							infoSetEng.OperateType=(EnumCommon.HandleTypes)
								System.Enum.Parse(typeof(EnumCommon.HandleTypes),
								InfoSetConfigLst[j]["OperateType"].ToString());
							infoSetEng.RecordKey=InfoSetConfigLst[j]["Keys"].ToString();
							// Convert.ToInt16 throws if SystemID is outside the Int16 range or
							// cannot be converted.
							infoSetEng.SystemID=System.Convert.ToInt16(InfoSetConfigLst[j]["SystemID"]);
							infoSetEng.TableName=InfoSetConfigLst[j]["TBLCOD"].ToString();
							infoSetEng.InfoGroupName=(EnumCommon.TableOperateTypes)
								System.Enum.Parse(typeof(EnumCommon.TableOperateTypes),
								InfoSetConfigLst[j]["InfoGroupName"].ToString());
							// Rows without XML are skipped here, before any parsing; unlike the
							// handler branch, TblInfoStruct is then always parsed.
							if (InfoSetConfigLst[j]["TblXmlText"].ToString()=="")
								continue;
							TextReader tr=new StringReader(InfoSetConfigLst[j]["TblXmlText"].ToString());
							DataSet ds=new DataSet();
							ds.ReadXml(CreateSafeReader(tr),XmlReadMode.ReadSchema);
							infoSetEng.DataTableXml=ds.Tables[0];
							tr=new StringReader(InfoSetConfigLst[j]["TblInfoStruct"].ToString());
							ds=new DataSet();
							ds.ReadXml(CreateSafeReader(tr),XmlReadMode.ReadSchema);
							infoSetEng.Infostruct=ds;
							infoSetEng.Log=log;
							infoSetEng.Conn=conn;
							log.WriteLoge("开始解析第"+(j+1)+"组数据:");
							ArrayList SqlList=infoSetEng.GetSqlFromXmlData();
							if (SqlList != null)
							{
								returnLst.AddRange(SqlList);
							}
						}
					}
					log.WriteLoge("开始搜索存储过程");
					if (InfoSetConfigLst.Length>0)
					{
						// Procedures come only from the first sorted row, the one with the lowest
						// PRILevel, and are appended after all table SQL, so they run last.
						if (InfoSetConfigLst[0]["Procedure"].ToString().Trim().Length>0)
						{
							// 如果有多个存储过程，中间用;号隔开。
							string procedures=InfoSetConfigLst[0]["Procedure"].ToString().Trim();
							// "p1;p2" yields " exec p1" and " exec p2"; a trailing semicolon gives
							// an extra entry of just " exec ".
							string[] proceduresArr=procedures.Split(';');
							for (int j=0;j<proceduresArr.Length;j++)
							{
								log.WriteLoge("找到了存储过程: exec "+proceduresArr[j]);
								returnLst.Add(" exec "+proceduresArr[j]);
							}
						}
						else
						{
							log.WriteLoge("未搜索到存储过程");
						}
					}
				}
			}
			catch (Exception ex)
			{
				log.WriteError("出现异常在:"+ex.Message.ToString());
				// Logs the message and then rethrows, so callers still receive the original
				// exception.
				throw;
			}
			return returnLst;
		}

		/// <summary>
		/// 提交已经接收的更新
		/// </summary>
		/// <param name="log">写日志</param>
		/// <returns>更新是否成功</returns>
		public bool DoBusinessSqlOperate(WriteLog log,SqlConnection conn)
		{
			// Any exception from building or running the SQL is logged, and the method then
			// returns false instead of throwing.
			bool ret = false;
			ArrayList sqlLst = null;
			try
			{
				sqlLst = BuildSqlOperate(log,conn);
				// Builds the full statement list before anything is executed, so a failure while
				// building means no statement is sent.
				DataSource.ExecuteNonQueryLst(ref sqlLst,log,conn);
				log.WriteLoge("SQL语句执行成功,数据更新完成");
				ret=true;
			}
			catch(Exception )
			{
				log.WriteError("SQL语句执行成功,数据更新失败");
				ret=false;
			}
			log.WriteLoge("SQL语句执行成功,数据更新完成");
			return ret;
		}
	}

}
