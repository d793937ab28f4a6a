/*
 * Builds node-management messages that carry table rows between databases, and applies such
 * messages as SQL. CreateMessage reads each named table with one key condition. It packs each
 * table as a row of a "NodeManage" table: row XML with schema for add or edit, delete statement
 * text for delete. It serializes the table to XML and stores it through OprMessage.WriteMsg.
 * ParseMessage, reached through DealData, reads that XML back and turns each row into guarded
 * insert, update or delete text, then runs all of it as one batch. SengMsgToDXS sends message text
 * to the web service address held in z_localnode. All paths log through WriteLoge, whose directory
 * field a non-empty logPath replaces for every later call on the instance.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Xml;
using SqlHelper = SolraDex.BAP.Util.SqlHelper;
using SolraDex.DXA.Adapter.Common;
namespace SolraDex.DXA.Adapter.NodeManage
{
	/// <summary>
	/// Instances keep the log directory in the path field, so one caller's logPath changes where
	/// later calls on the same instance write.
	/// </summary>
	public class NodeUpdate : SolraDex.DXA.Adapter.Common.IBIZDataUpdater
	{
		/// <summary>
		/// 为节点管理定义日志日录
		/// </summary>
		string path=System.IO.Directory.GetCurrentDirectory()+"\\NodeMangeLog\\";
		/// <summary>
		/// 为节点管理定义日志文件名
		/// </summary>
		string FileName="NodeManageLog.txt";
		/// <summary>
		/// Passes an empty log path, so logging goes to whatever directory the instance currently
		/// holds.
		/// </summary>
		public bool DealData(SolraDex.DXA.Adapter.Common.Message msg, System.Data.SqlClient.SqlConnection conn)
		{
			return this.ParseMessage(msg,conn);
		}
	
		/// <summary>
		/// 创建消息体。
		/// </summary>
		/// <param name="curNode">当前代理端的节点号</param>
		/// <param name="strConn">当前连接的数据库连接字符串，</param>
		/// <param name="oppType">当前表的操作类型，大小写不限，只能是Add,Edit,Del之一</param>
		/// <param name="relateTableName">要生成消息体的表名，
		/// 如果要生成多个表的消息则用逗号隔开，如：“z_masternode,z_nodetree,z_outsystemnode” </param>
		/// <param name="keyAndValue">涉及的表中的主键和对应的值例如：“nodeid=00000000000”，
		/// 大小写不限，需要创建包含在relateTableName中的所有表的主键条件，
		/// 表名与参数表名顺序一致，如果一组参数只有一个主键并且这个主键在多个表中字段一致，
		/// 则参数为一组即可，否则必须提供完整的一组条件参数</param>
		/// <param name="logPath">日志存放的地址，如果不提供，则说明不要写日志，空字符串或者用户提供的路径都需要有写日志的权限</param>
		/// <returns>返回消息体的XML字符串，选择默认由系统定义的串行化方式所以为XML格式。</returns>
		public string CreateMessage(string curNode,string strConn,string oppType,string relateTableName ,string keyAndValue ,string logPath)
		{
			string sourceNode="*";
			string soapVersion="1.0.2";
			string MsgText="";
			string SerializeType="3";
			string MessageType="nodeManage";
			string ReDeliver="1";
			string sql="";
			string dbType="";
			string strDBType="";
			string resultMessage="";
			SqlConnection conn=new SqlConnection(strConn);
			this.WriteLoge("当前创建消息的节点号为：["+curNode+"]数据库连接信息为："+conn.DataSource+"/"+conn.Database,logPath);
			oppType= oppType.ToLower();
			dbType=SqlHelper.ExecuteScalar(conn,CommandType.Text,"select cvalue from s_constant where cname='dbtype'").ToString();
			strDBType=dbType.Trim();
			// Maps the trimmed dbtype constant to ReDeliver: "1" gives "1", "2" gives "2", and
			// anything else, including "0" and "3", gives "3". strDBType then becomes a label that
			// is only used in log text.
			switch(strDBType)
			{
				case "1":
					ReDeliver="1";
					strDBType="干部库";
					break;
				case "2":
					ReDeliver="2";
					strDBType="党员库";
					break;
				default:
					ReDeliver="3";
					strDBType="干部党员合库";
					break;
			}
			//创建消息体
			
			System.Data.DataTable serialData=new DataTable("NodeManage");
			// ParseMessage reads these columns by name (tblName, opperateType, tableXML, dbType,
			// physicalnodeid), so renaming one here breaks the receiving side.
			DataColumn tmpCol=new DataColumn("tblName");
			tmpCol.DataType=typeof(string);
			serialData.Columns.Add(tmpCol);
			tmpCol=new DataColumn("opperateType");
			tmpCol.DataType=typeof(string);
			serialData.Columns.Add(tmpCol);
			tmpCol=new DataColumn("systemId");
			tmpCol.DataType=typeof(int);
			serialData.Columns.Add(tmpCol);
			tmpCol=new DataColumn("tableXML");
			tmpCol.DataType=typeof(string);
			serialData.Columns.Add(tmpCol);
			tmpCol=new DataColumn("dbType");
			tmpCol.DataType=typeof(string);
			serialData.Columns.Add(tmpCol);
			tmpCol=new DataColumn("physicalnodeid");
			tmpCol.DataType=typeof(string);
			serialData.Columns.Add(tmpCol);

			System.IO.TextWriter stringout=new System.IO.StringWriter();
			if(relateTableName!="")
			{
				// Trailing commas are trimmed, so "z_masternode,z_nodetree," yields two names; a
				// doubled comma in the middle still yields an empty name.
				string[] tabelArr=relateTableName.TrimEnd(',').Split(',');
				System.Data.DataSet tblConvert=new DataSet("convertXML");
				for (int i=0;i<tabelArr.Length;i++)
				{
					DataRow dr=serialData.NewRow();
					//如果是增加或者编辑的话是以XML形式提供数据
					if(oppType=="add" || oppType=="edit")
					{
						// The same keyAndValue condition is applied to every listed table, so each
						// table must have the columns it names.
						sql = "select * from "+ tabelArr[i].ToString() + " where "+ keyAndValue;
						tblConvert=SqlHelper.ExecuteDataset(conn, CommandType.Text, sql);
						System.IO.TextWriter strOut=new System.IO.StringWriter();
						// The schema is written so that ParseMessage can read with ReadSchema and
						// recover column types; the receiver uses only the first table and its
						// first row.
						tblConvert.WriteXml(strOut,XmlWriteMode.WriteSchema);
						dr["tableXML"]= strOut.ToString(); 
						strOut.Close();
					}
					else
					{
						//如果是删除的话则提供相关的信息
						if(oppType=="delete")
						{
							// ParseMessage later takes only the value after the first '=' or the
							// list inside parentheses, so keyAndValue is expected as "nodeid='A1'"
							// or "nodeid in ('A1','A2')".
							dr["tableXML"]= "delete from "+ tabelArr[i].ToString() +"  where "+ keyAndValue; 
						}
						else
						{
							// An unknown type is only logged; the row is still added below with
							// tableXML left empty.
							WriteLoge("未提供操作类型不能产生消息体",logPath);
						}
					}
					//整合以上的两种操作结果
					dr["tblName"]=tabelArr[i].ToString();
					dr["opperateType"]=oppType;
					dr["systemId"]=1; 
					dr["dbType"]=dbType.Trim();
					string localPhysicalNodeID="";
					try
					{
						// If this query fails, the error is logged and the physical node id stays
						// empty.
						localPhysicalNodeID=SqlHelper.ExecuteScalar(conn,CommandType.Text,"select nodeid from z_localnode").ToString();
					}
					catch(Exception ex)
					{
						WriteLoge("z_localnode中没有记录物理节点号！"+ex.ToString(),logPath);
					}
					// For dbType "0" or "3" the id is doubled with "','" between, e.g. "N1"
					// becomes "N1','N1"; ParseMessage cuts it back at the first "','". For any
					// other value outside "0" to "3" the column stays DBNull.
					if (dr["dbType"].ToString()=="0")
					{
						dr["physicalnodeid"]=localPhysicalNodeID+"','"+localPhysicalNodeID;
					}
						 //1.干部库
					else if (dr["dbType"].ToString()=="1")
					{
						dr["physicalnodeid"]=localPhysicalNodeID;
					}
						 //2.党员库
					else if (dr["dbType"].ToString()=="2")
					{
						dr["physicalnodeid"]=localPhysicalNodeID;
					}
						 //3.合并库
					else if (dr["dbType"].ToString()=="3")
					{
						dr["physicalnodeid"]=localPhysicalNodeID+"','"+localPhysicalNodeID;
					}
					serialData.Rows.Add(dr);
					this.WriteLoge("创建消息的表名为"+tabelArr[i].ToString()+"库类型为：["+strDBType+"]",logPath);
				}
				serialData.WriteXml(stringout,XmlWriteMode.WriteSchema);
				MsgText=stringout.ToString();
				stringout.Close();
			}
			else
				WriteLoge("未提供表名相关的信息不能生成消息体",logPath);
			// The message is written even when MsgText is empty because no table names were given.
			Message msg=new Message("3",curNode,sourceNode,MsgText,soapVersion,ReDeliver,ref conn,dbType,MessageType);
			OprMessage OprMsg=new OprMessage();
			string returnMsg="";
			bool res=OprMsg.WriteMsg(msg,ref conn,ref returnMsg);
			WriteLoge("创建消息状态为："+res.ToString(),logPath);
			// The XML is returned only when WriteMsg reports success, so an empty string means
			// either no tables or a failed write.
			if(res)
				return MsgText;
			else
				return "";
		}

		public bool ParseMessage(Message msg,SqlConnection conn)
		{	
			return ParseMessage(msg,conn,"");
		}
		public bool ParseMessage(string stMsg,SqlConnection conn)
		{
			// Wraps raw message text in a new Message so the XML string can be parsed without a
			// full message.
			Message msg=new Message();	
			msg.MsgText=stMsg;
			return ParseMessage(msg,conn,"");
		}

		public bool ParseMessage(Message msg,SqlConnection conn,string logPath)
		{
			string xmlMsg=msg.MsgText;
			this.WriteLoge("当前操作的节点代理端数据库连接字符串为："+conn.DataSource+"/"+conn.Database,logPath);
			DataTable nodeDt=new DataTable();
			TextReader tr=new StringReader(xmlMsg);
			try
			{
				// A read failure is only logged and nodeDt keeps its state; the table-name check
				// below then decides whether anything runs.
				nodeDt.ReadXml(CreateSafeReader(tr));
			}
			catch (Exception ex)
			{
				WriteLoge("转换XML出错"+ex.StackTrace,logPath);
			}
			int dtCount=nodeDt.Rows.Count;
			string sql="";
			string dbType="";
			TextReader ttr;
			System.Data.DataTable nodeType=new DataTable();
			int tmpA;
			bool dealResult=true;    //处理的结果
			// Only a table named "NodeManage", in any case, as CreateMessage writes it, is
			// processed; anything else returns false without touching the database.
			if (nodeDt.TableName.ToLower()=="nodemanage")
			{
				//循环处理消息体表中的所有记录
				for (tmpA=0;tmpA<dtCount;tmpA++)
				{
					//首先得到的是数据类型
					string physicalNodeID=nodeDt.Rows[tmpA]["physicalnodeid"].ToString();
					// Undoes the doubling done in CreateMessage: "N1','N1" becomes "N1".
					if (physicalNodeID.IndexOf("','")!=-1)
						physicalNodeID=physicalNodeID.Substring(0,physicalNodeID.IndexOf("','"));
					dbType=nodeDt.Rows[tmpA]["dbType"].ToString();
					string tableName=nodeDt.Rows[tmpA]["tblName"].ToString().ToLower();
					//如果消息体中的操作是新增节点的话
					if (nodeDt.Rows[tmpA]["opperateType"].ToString().ToLower()=="add")
					{
						DataSet ds=new DataSet();
						ttr=new StringReader(nodeDt.Rows[tmpA]["tableXML"].ToString());
						ds.ReadXml(CreateSafeReader(ttr),XmlReadMode.ReadSchema);
						// Rows whose carried data set is empty are skipped; the builders use only
						// row 0 of the first table.
						if (ds.Tables[0].Rows.Count<1)
						{
							continue;
						}
						// Statements from all rows accumulate in sql and run together at the end;
						// IsDXSDatabase queries the database again for every add or edit row.
						sql += GetSQLOfAddNode(ds.Tables[0],tableName,physicalNodeID,dbType,this.IsDXSDatabase(conn));
					}
					else if (nodeDt.Rows[tmpA]["opperateType"].ToString().ToLower()=="edit")
					{
						DataSet ds=new DataSet();
						ttr=new StringReader(nodeDt.Rows[tmpA]["tableXML"].ToString());
						ds.ReadXml(CreateSafeReader(ttr),XmlReadMode.ReadSchema);
						if (ds.Tables[0].Rows.Count<1)
						{
							continue;
						}
						sql+=GetSqlOfEditNode(ds.Tables[0],tableName,physicalNodeID,dbType,IsDXSDatabase(conn));
					}
					else if (nodeDt.Rows[tmpA]["opperateType"].ToString().ToLower()=="delete")
					{
						//直接提供一个SQL的删除语句
						string sqlStr=nodeDt.Rows[tmpA]["tableXML"].ToString();//传来的是字符串
						string tmpKeyValue="";
						if (sqlStr.IndexOf('=')!=-1)
						{
							// Takes the text after the first '=', strips spaces and quotes, then
							// escapes it. For example "delete from t  where nodeid='A1'" yields
							// 'A1'. The generated delete always filters on nodeid and runs only if
							// z_nodetree has that node.
							tmpKeyValue="'"+Esc(sqlStr.Split('=')[1].Trim().Trim('\''))+"'";//存放删除的主键的值
							sql=sql+" if exists(select NodeID from z_nodetree where  nodeid="+tmpKeyValue+")";
							sql=sql+"delete from "+QuoteName(tableName)+" where nodeid="+tmpKeyValue+";";
						}
						else if (sqlStr.IndexOf('(')!=-1)
						{
							// For "nodeid in ('A1','A2')" the text after '(' is "'A1','A2')";
							// trimming ')' and splitting on commas gives one guarded delete per
							// id.
							tmpKeyValue=(sqlStr.Split('(')[1]).TrimEnd(')');
							string[] keyArr=tmpKeyValue.Split(',');
							foreach (string valueItem in keyArr) 
							{
								string keyItem="'"+Esc(valueItem.Trim().Trim('\''))+"'";
								sql=sql+" if exists(select NodeID from z_nodetree where  nodeid="+keyItem+")";
								sql=sql+"delete from "+ QuoteName(tableName) +" where nodeid="+keyItem+";";
							}
						}
					}
				}
				//执行SQL如果有错误的话就写到日志中
				
				try
				{
					// All accumulated statements run in one call; any failure logs the full SQL
					// text and returns false.
					SqlHelper.ExecuteNonQuery(conn,CommandType.Text,sql);
				}
				catch(Exception ex)
				{
					this.WriteLoge("解析节点消息出错：操作的SQL语句为"+sql+"异常信息为："+ex.ToString(),logPath);
					return false;
				}
			}
			else
			{
				WriteLoge("没有提供要解析的类型表名，无法完成解析任务！",logPath);
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// 创建不解析DTD和外部实体的XML读取器
		/// </summary>
		private static XmlReader CreateSafeReader(TextReader reader)
		{
			// Reading fails on any DTD, and with no resolver, external references in the message
			// are never fetched.
			XmlReaderSettings settings=new XmlReaderSettings();
			settings.DtdProcessing=DtdProcessing.Prohibit;
			settings.XmlResolver=null;
			return XmlReader.Create(reader,settings);
		}

		/// <summary>
		/// 转义SQL字符串值中的单引号
		/// </summary>
		private static string Esc(string value)
		{
			// Doubles single quotes so a value fits inside a T-SQL string literal, e.g. O'Brien
			// becomes O''Brien.
			return value.Replace("'","''");
		}

		/// <summary>
		/// 为SQL标识符加方括号
		/// </summary>
		private static string QuoteName(string name)
		{
			// Brackets an identifier and doubles any ']', e.g. a]b becomes [a]]b].
			return "["+name.Replace("]","]]")+"]";
		}
		
		//节点党员辅助库向党员干部主库提交劳动。
		public  bool SengMsgToDXS(string msgText,string strConn,string logPath,ref string error)
		{
			//消息类型不用理会系统固定，不验证。
			SqlConnection conn=new SqlConnection(strConn);
			// A log path not containing "NodeLog" is dropped, so logging falls back to the current
			// directory field.
			if (logPath.IndexOf("NodeLog")==-1)
			{
				logPath="";
			}
			if (msgText=="")
				WriteLoge("消息体为空！",logPath);
			DXSWebService.DXSService tempDXS=new SolraDex.DXA.Adapter.NodeManage.DXSWebService.DXSService();
			string sql="select serverurl,isregiste from z_localnode";
			System.Data.DataTable registe=SqlHelper.ExecuteDataset(conn,CommandType.Text,sql).Tables[0];
			int regCount=0;
			regCount= registe.Rows.Count;
			bool result=false;
			if (regCount>0)
			{
				// Only the first z_localnode row is used; the node counts as registered when
				// isregiste is "1" or "true" in any case.
				string isRegiste=registe.Rows[0]["isregiste"].ToString().ToLower();
				string serverURL=registe.Rows[0]["serverurl"].ToString();
				if (isRegiste=="1"||isRegiste=="true")
				{
					// The address is accepted when "http" appears anywhere in it. Call errors are
					// logged and leave result false, while error is filled by the service.
					if (serverURL.ToLower().IndexOf("http")!=-1)
					{
						tempDXS.Url=serverURL;
						try
						{
							result=tempDXS.DealNodeMsg(msgText,ref error);
						}
						catch(System.Exception exp)
						{
							WriteLoge("调用WEB服务异常，请检查是否是地址不合要求"+exp.ToString(),logPath);
						}
					}
					else
					{
						WriteLoge("地址不合格！WebService 的地址为："+serverURL+"注册的状态为："+isRegiste,logPath);
					}
				}
				else
				{
					WriteLoge("节点没有注册！！注册的状态为："+isRegiste,logPath); 
				}
			}
			else
			{
				WriteLoge("请检查你的库中的z_localnode表是否有对应的服务地址和节点号！",logPath);
			}
			WriteLoge("WebService的路径为："+tempDXS.Url+"成功状态为："+result.ToString(),logPath);
			return result;
		}
		public void WriteLoge(string strContent,string logPath)
		{
			// Appending "" treats a null logPath as empty. A non-empty value is stored permanently
			// and is used as a prefix without adding a separator, so it must end with one.
			if(logPath+""!="")
			{
				path=logPath;
			}
			WriteLoge(strContent);
		}
		/// <summary>
		/// 写日志
		/// </summary>
		/// <param name="strContent"></param>
		public void WriteLoge(string strContent)
		{
			// Every exception, including directory or file access failures, is swallowed so
			// logging can never break the caller. Writes that collide on the exclusive
			// FileShare.None lock are lost.
			try
			{
		
				string Path = path;		//文件路径
				// FileName only gates whether logging happens; the actual file name is built from
				// the short date, with '/' replaced by '-'.
				if(FileName =="" || FileName==null)				//文件名
				{ 
				}
				else
				{			
					if(!Directory.Exists(Path))		//检查Path是否存在，如果不存在则新建
					{
						Directory.CreateDirectory(Path);
					}
					strContent+="(记录日志的当前时间为："+System.DateTime.Now.ToLocalTime().ToString()+")";
					string TxtFileName = "NodeNamgeLog"+System.DateTime.Now.ToShortDateString().Replace("/","-")+".txt";	
					Path = Path + TxtFileName;
					FileStream fs;
					if (File.Exists(Path)) 
						fs = new FileStream(Path, FileMode.Append, FileAccess.Write, FileShare.None);
					else 
						fs = new FileStream(Path, FileMode.CreateNew,FileAccess.Write, FileShare.None);
					StreamWriter m_streamWriter = new StreamWriter(fs,System.Text.Encoding.GetEncoding("GB2312"));
					try
					{
						m_streamWriter.WriteLine("");
						m_streamWriter.WriteLine(strContent);
					}
					finally
					{
						if(m_streamWriter != null)
							m_streamWriter.Dispose();
					}
				}
			}
			catch
			{

			}
		}

		/// <summary>
		/// 生成增加节点的SQL语句，如果是在大库中则需要添加物理节点号
		/// </summary>
		/// <param name="dt"></param>
		/// <param name="tblName"></param>
		/// <param name="physicalNodeID"></param>
		private static string GetSQLOfAddNode(System.Data.DataTable dt,string tblName,string physicalNodeID,string dbType,bool isDXS)
		{
			// Builds " if not exists(select * from [t] where nodeid='X') begin insert into
			// [t](...) values(...) end; ". It uses row 0 only, needs a NodeID column, and drops
			// fullname.
			string sqlStr="";
			physicalNodeID="'"+Esc(physicalNodeID)+"'";
			string PHYcolumns="physicalnodeid";
			string columnValues=physicalNodeID;
			// On the main database the single physicalnodeid column becomes two columns. For
			// example, dbType "1" with node N1 inserts 'N1' into zzbphysicalnodeid and null into
			// partyphysicalnodeid.
			if (isDXS)
			{
				PHYcolumns="zzbphysicalnodeid,partyphysicalnodeid";
				switch(dbType)
				{
						//0.全库
					case "0":
					case "3":
						columnValues=physicalNodeID+","+physicalNodeID;
						break;
						//1.干部库
					case "1":
						columnValues=physicalNodeID+",null";
						break;
						//2.党员库
					case "2":
						columnValues="null,"+physicalNodeID;
						break;
					default:
						columnValues=physicalNodeID+","+physicalNodeID;
						break;
				}

			}
			int cCount=dt.Columns.Count;
			sqlStr+=" if not exists(select * from "+QuoteName(tblName);
			sqlStr+=" where  nodeid='"+Esc(dt.Rows[0]["NodeID"].ToString())+"') begin ";
			sqlStr+=" insert into "+QuoteName(tblName)+"(";
			for (int a=0;a<cCount;a++)
			{
				if (dt.Columns[a].ColumnName.ToLower()!="fullname")
					sqlStr+=(dt.Columns[a].ColumnName.ToLower()=="physicalnodeid"?PHYcolumns:QuoteName(dt.Columns[a].ColumnName))+",";
			}
			//去掉最后一个“,”添加后面半截
			sqlStr=sqlStr.ToLower().TrimEnd(',');
			sqlStr+=")";
			string paraStr="values(";
			for (int s=0;s<cCount;s++)
			{
				if (dt.Columns[s].ColumnName.ToLower()!="fullname")
				{
					if (dt.Columns[s].ColumnName.ToLower()=="physicalnodeid")
					{
						paraStr+=columnValues+",";
					}
					else if(dt.Columns[s].ColumnName.ToLower()=="islocal")
					{
						// Incoming rows are always stored with islocal 0; the edit guard relies on
						// this to let later edits update them.
						paraStr+="0,";
					}
					else
					{
						// Only the literal text "null" becomes SQL NULL. DBNull converts to "" and
						// is inserted as an empty string, unlike the edit path.
						paraStr+=(dt.Rows[0][s].ToString()=="null"?"null":"'"+Esc(dt.Rows[0][s].ToString())+"'")+",";
					}
				}
			}
			paraStr=paraStr.TrimEnd(',');
			sqlStr+=paraStr+") end; ";
			return sqlStr;
		}

		/// <summary>
		/// 生成编辑节点的语句
		/// </summary>
		/// <param name="dt"></param>
		/// <param name="tblName"></param>
		/// <param name="physicalNodeID"></param>
		/// <returns></returns>
		private string GetSqlOfEditNode(System.Data.DataTable dt,string tblName,string physicalNodeID,string dbType,bool IsDXS)
		{
			string sqlStr="";
			// An empty physical id becomes SQL null rather than ''.
			string phyValue=physicalNodeID==""?"null":"'"+Esc(physicalNodeID)+"'";
			string physicalSQL="physicalnodeid="+phyValue;
			if (IsDXS)
			{
				switch(dbType)
				{
						//0.全库
					case "0":
					case "3":
						physicalSQL="zzbphysicalnodeid ="+phyValue+",partyphysicalnodeid = "+phyValue;
						break;
						//1.干部库
					case "1":
						physicalSQL="zzbphysicalnodeid ="+phyValue+",partyphysicalnodeid = null";
						break;
						//2.党员库
					case "2":
						physicalSQL="zzbphysicalnodeid =null,partyphysicalnodeid = "+phyValue;
						break;
					default:
						physicalSQL="zzbphysicalnodeid ="+phyValue+",partyphysicalnodeid = "+phyValue;
						break;
				}

			}
			//如果是nodetree的话
			sqlStr+=" if exists(select islocal from "+QuoteName(tblName);
			// tblName arrives lowercased from ParseMessage. The update runs only when the node's
			// z_nodetree row is not local, meaning islocal is null or 0, so rows marked local are
			// never overwritten. Other tables join to z_nodetree to check the same flag.
			if (tblName == "z_nodetree")
				sqlStr+=" where  nodeid='"+Esc(dt.Rows[0]["NodeID"].ToString())+"' and isnull(islocal,0)=0) begin ";
			else
			{
                sqlStr += " inner join z_nodetree zn on zn.nodeid=" + QuoteName(tblName) + ".nodeid ";
				sqlStr+=" where  zn.nodeid='"+Esc(dt.Rows[0]["NodeID"].ToString())+"' and isnull(zn.islocal,0)=0) begin ";
			}
			sqlStr+=" update "+QuoteName(tblName)+" set ";
			for (int a=0;a<dt.Columns.Count;a++)
			{
				// nodeid is left out of the SET list because it identifies the row in the WHERE
				// clause; fullname is never written.
				if (dt.Columns[a].ColumnName.ToLower()!="fullname" && dt.Columns[a].ColumnName.ToLower()!="nodeid")
				{
					if (dt.Columns[a].ColumnName.ToLower()!="physicalnodeid")
					{
						if(dt.Columns[a].ColumnName.ToLower()=="islocal")
							sqlStr+=QuoteName(dt.Columns[a].ColumnName)+"=0,";
						else
							sqlStr+=QuoteName(dt.Columns[a].ColumnName)+"= "+(dt.Rows[0][a].ToString()==""?"null":"'"+Esc(dt.Rows[0][a].ToString())+"'")+",";
					}
					else
						sqlStr+= physicalSQL+ ",";
				}
			}
			sqlStr=sqlStr.TrimEnd(',');
			sqlStr+=" where NodeID='"+Esc(dt.Rows[0]["NodeID"].ToString())+"' end;";
			return sqlStr;
		}
		/// <summary>
		/// 判断是否是党员干部主库还是节点辅助库。
		/// </summary>
		/// <param name="conn">数据库连接</param>
		/// <returns>如果返回true则为主库，否则为节点辅助库</returns>
		private bool IsDXSDatabase(SqlConnection conn)
		{
			bool IsDX = false;
			// A non-null result means the user table z_physicalnode exists; appending "" turns a
			// null result into "", which yields false.
			string getPhysicalNodeInfo="select name from sysobjects where id = object_id(N'z_physicalnode') and OBJECTPROPERTY(id, N'IsUserTable') = 1";
			if(SqlHelper.ExecuteScalar(conn,CommandType.Text,getPhysicalNodeInfo)+""!="")
				IsDX = true;
			return IsDX;
		}

	}
}
