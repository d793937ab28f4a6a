/*
 * Converts rows of one database table into XML for transfer and turns received XML back into lists
 * of SQL statements. On export, ToXml picks a query builder from InfoGroupName, OperateType,
 * TableName and Key, runs the query on Conn and serializes the first result table with its schema.
 * For delete operations that query returns a ready delete statement in a deletesql column instead
 * of data. On import, GetSqlFromXmlData reads DataTableXml and builds insert, update, delete or
 * exec statements, using rule templates, a RECORDID comparison or a walk of parent/child code
 * rows. The caller sets the properties first, and Log must be assigned before any import method,
 * since those write to it without a check.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Collections;

namespace SolraDex.DXA.Adapter.JalviRex
{
	/// <summary>
	/// 表和数据传输的类
	/// </summary>
	public class InfoSetEng : IBSMessage
	{
		/// <summary>
		/// Node compared against nodeid when Key carries no node part, in CodNode and
		/// relation-table queries.
		/// </summary>
		private Guid _UserNodeID ;
		private int _SystemID;
		/// <summary>
		/// Chooses between the select, delete, compare and share-removal paths, on both export and
		/// import.
		/// </summary>
		private EnumCommon.HandleTypes _OperateType ;
		/// <summary>
		/// ToXml sets this from IsSingleTable before it chooses the export query, so a value set by
		/// the caller is overwritten there.
		/// </summary>
		private bool _SingleTable;
		/// <summary>
		/// Selects which key column (A00, B00, D00, Dmcod and so on) and which builder the export
		/// and import use.
		/// </summary>
		private EnumCommon.TableOperateTypes _InfoGroupName;
		private string _TableName;
		/// <summary>
		/// Comma-separated list of key values; some table types expect each entry as two values
		/// joined by '='. The builders replace an empty Key with the all-zero GUID text before
		/// using it.
		/// </summary>
		private string _Key;
		private string _RecordKey;
		/// <summary>
		/// Logger written by every import method without a null check.
		/// </summary>
		private WriteLog  log;
		private Guid _InfoNodeID; 
		private bool _withPicture = false;
		private Hashtable _DataKeyValue;
	
        /// <summary>
        /// 写日志类
        /// </summary>
		public WriteLog Log
		{
			get{return log;}
			set{log=value;}
		}
		
        /// <summary>
        /// 是否有图片
        /// </summary>
		public bool WithPicture
		{
			get{return _withPicture;}
			set{_withPicture=value;}
		}
        /// <summary>
        /// 表的xml存储
        /// </summary>
		protected DataSet infostruct;

        /// <summary>
        /// 数据库连接
        /// </summary>
		protected SqlConnection conn;
		
		/// <summary>
		/// Field definitions passed to ImportRule and ImportNewRule when import rules are built for
		/// the A, B, C and D groups.
		/// </summary>
		public DataSet Infostruct
		{
			get{return infostruct;}
			set{infostruct=value;}
		}
		/// <summary>
		/// Connection used by ToXml for the export query; the other lookups go through DataSource
		/// overloads that take no connection.
		/// </summary>
		public SqlConnection Conn
		{
			get{return conn;}
			set{conn=value;}
		}
		public InfoSetEng()
		{
		}
		public int SystemID
		{
			get{return _SystemID;}
			set{_SystemID=value;}
		}
		public EnumCommon.HandleTypes OperateType
		{
			get{return _OperateType;}
			set{_OperateType=value;}
		}
		public Guid UserNodeID
		{
			get{return _UserNodeID;}
			set{_UserNodeID=value;}
		}
		public string Key
		{
			get{return _Key;}
			set{_Key=value;}
		}
		public string TableName
		{
			get{return _TableName;}
			set{_TableName=value;}
		}
		public string RecordKey
		{
			get{return _RecordKey;}
			set{_RecordKey=value;}
		}
		public EnumCommon.TableOperateTypes InfoGroupName
		{
			get{return _InfoGroupName;}
			set{_InfoGroupName=value;}
		}
		public bool SingleTable
		{
			get{return _SingleTable;}
			set{_SingleTable=value;}
		}
		/// <summary>
		/// Received rows read by the import methods; must be set before GetSqlFromXmlData. Its
		/// columns must match what the chosen path reads: the rule columns, RECORDID, deletesql,
		/// ProcedureName/value or dmcod/dmparentcod.
		/// </summary>
		private DataTable _DataTableXml = null; //通过下面的SqlToXml取得
		public DataTable DataTableXml
		{
			get{ return _DataTableXml; }
			set{_DataTableXml= value; }
		}
		#region "属性"
		public string ContainTblcods
		{
			get{ return "";}
		}
		#endregion	
		/// <summary>
		/// 转义SQL字符串中的单引号
		/// </summary>
		private static string EscapeSql(string value)
		{
			// Doubles each single quote so a value can sit inside a T-SQL string literal, e.g.
			// O'Neil becomes O''Neil; null is returned as null.
			return value == null ? null : value.Replace("'", "''");
		}
		/// <summary>
		/// 实现ToXml接口
		/// </summary>
		public virtual string ToXml() //实现ToXml接口
		{
			// A01 and BJJB32 are exported by their own engines, built from this instance so they
			// see the same settings; only the A01 engine also gets the picture flag.
			if(TableName.ToUpper().Trim() == "A01")
			{
				InfoSetEng_A01 engA01 = new InfoSetEng_A01(this);
				engA01.WithPicture = this.WithPicture;
				return engA01.ToXml();
			}
			else if(TableName.ToUpper().Trim() == "BJJB32")
			{
				InfoSetEng_BJJB32 engBJJB32 = new InfoSetEng_BJJB32(this);
				return engBJJB32.ToXml();
			}
			else
			{
                string yuanxml = null;//返回用的xml字符串
				string sqlxml=null; //通过sql 取得的xml源数据
				string sqltoxmlstr = null;     //sql导出xml的字符串
				// Procedure exports skip the single-record lookup and return just the procedure
				// name and Key as one row.
				if(this.InfoGroupName == EnumCommon.TableOperateTypes.Procedure)
				{
					sqltoxmlstr= this.GetSqlToXmlData();
				}
				else
				{
					// Looked up on each call from s_InfsetDefine and stored, so that multi-record
					// tables are handled by RecordID below.
					this.SingleTable = this.IsSingleTable();		

					// Comparison exports always go through GetSqlToXmlData, so A to D groups are
					// read by owner key even for multi-record tables. The importer then gets every
					// record of the owner and can diff them by RECORDID.
					if(this.OperateType == EnumCommon.HandleTypes.ContrastInfoSet)
					{
						sqltoxmlstr= this.GetSqlToXmlData();
					}
					else
					{
						// For multi-record tables, DeleteByX00 sends a delete by owner key; any
						// other operation reads or deletes by RecordID.
						if( this.SingleTable == false)
						{
							if(this.OperateType == EnumCommon.HandleTypes.DeleteByX00)
							{
								sqltoxmlstr= this.GetDeleteSqlToXmlData();
							}
							else
							{
								//修改 记录编号查询方法
								sqltoxmlstr= this.GetRecordSqlToXmlData();
							}
						}
						else
						{ 
							sqltoxmlstr= this.GetSqlToXmlData();
						}
					}
				}
				
				// Builders return an empty string when nothing applies; then no query runs and
				// ToXml returns null rather than an empty string.
				if (sqltoxmlstr != "")
				{	
					// The query runs on Conn, and only its first result table is exported.
					MyDataTable ds=new MyDataTable(DataSource.ExecuteDataSet(conn,sqltoxmlstr).Tables[0]);                
					DataTable dd = ds.getdatatable();                
					System.IO.TextWriter tx = new System.IO.StringWriter();                
					// WriteSchema puts the column names and types ahead of the rows, so the
					// receiver can load the XML back into a typed DataTable.
					dd.WriteXml(tx, XmlWriteMode.WriteSchema);       //取得schema
					sqlxml = tx.ToString();
				}
                	
				yuanxml = sqlxml;
				return yuanxml;
			}
		}
		/// <summary>
		/// Returns the s_fieldsdefine rows for TableName as schema-bearing XML, so the field
		/// definitions can travel with the data.
		/// </summary>
		public virtual string GetInfostruct()
		{
			DataTable newdt = DataSource.ExecuteDataTable("select * From s_fieldsdefine where tblcod='" + EscapeSql(TableName) + "'");
			string TableStructXml = "";
			System.IO.TextWriter tex = new System.IO.StringWriter();
			newdt.WriteXml(tex, XmlWriteMode.WriteSchema); 
			TableStructXml = tex.ToString();
			return TableStructXml;
		}
		public bool IsSingleTable()
		{
			// Starts as true, so a table with no s_InfsetDefine row counts as single-record.
			bool IsSingleTable = true;
			string SqlTmp = "select issinglerecord from s_InfsetDefine where tblcod ='" + EscapeSql(TableName) + "'";
			DataTable tmpDataTable = DataSource.ExecuteDataTable(SqlTmp);
			if (tmpDataTable.Rows.Count > 0)
			{				
				// An empty issinglerecord means multi-record. Any other text must parse as a
				// Boolean ("True"/"False"), or Convert.ToBoolean throws FormatException.
				if(tmpDataTable.Rows[0][0].ToString() != "" && System.Convert.ToBoolean(tmpDataTable.Rows[0][0].ToString()))
				{
					IsSingleTable = true;
				}
				else
				{
					IsSingleTable = false;
				}
			}
			return IsSingleTable;
		}
		public string GetDeleteSqlToXmlData()//byx00
		{
			// An empty Key is swapped for the all-zero GUID text, so the IN list below always has
			// one item; note that this changes the Key property itself.
			if(Key=="")Key="00000000-0000-0000-0000-000000000000";
			string sqlxml="";
			// Only DeleteByX00 produces a query; any other operation returns an empty string.
			if(this.OperateType==EnumCommon.HandleTypes.DeleteByX00)
			{
				string srcSql="";
				switch(this.InfoGroupName)
				{
					// Each group deletes by its owner column, and C uses a00 like A.
					// Comma-separated keys become an IN list, e.g. Key "k1,k2" gives in
					// ('k1','k2').
					case EnumCommon.TableOperateTypes.A:
						srcSql=" delete from "+TableName+" where a00 in ('"+EscapeSql(Key).Replace(",","','")+"')";
						break;
					case EnumCommon.TableOperateTypes.B:
						srcSql=" delete from "+TableName+" where b00 in ('"+EscapeSql(Key).Replace(",","','")+"')";
						break;
					case EnumCommon.TableOperateTypes.C:
						srcSql=" delete from "+TableName+" where a00 in ('"+EscapeSql(Key).Replace(",","','")+"')";
						break;
					case EnumCommon.TableOperateTypes.D:
						srcSql=" delete from "+TableName+" where d00 in ('"+EscapeSql(Key).Replace(",","','")+"')";
						break;
					// An unlisted group leaves srcSql empty, so the query returns one row whose
					// deletesql is empty.
					default:break;
				}
				// Quotes are doubled a second time because the whole delete statement becomes a
				// string literal inside a select. For Key "k1" the result is select ' delete from
				// T where a00 in (''k1'')' as [deletesql], which returns the delete text as data.
				srcSql=srcSql.Replace("'", "''");		
				sqlxml="select '"+srcSql+"'  as  [deletesql]";
			}
			return sqlxml;
		}

        public string GetRecordSqlToXmlData()	//RecordID
		{
			if(Key=="")Key="00000000-0000-0000-0000-000000000000";
		
			string srcSql="";
			string sqlxml="";
			// Multi-record rows are read by RecordID, so here Key holds RecordIDs, not owner keys.
			sqlxml=" select * from "+TableName+" where RecordID in ('"+EscapeSql(Key).Replace(",","','")+"')";
			// Delete swaps the select for a one-row query carrying the delete statement, quoted
			// the same way as in GetDeleteSqlToXmlData.
			if(this.OperateType==EnumCommon.HandleTypes.Delete)
			{
				srcSql=" delete from "+TableName+" where RecordID in ('"+EscapeSql(Key).Replace(",","','")+"')";
				srcSql=srcSql.Replace("'", "''");
				sqlxml="select '"+srcSql+"'  as  [deletesql]";
			}
			return sqlxml;
		}

        public string GetSqlToXmlData()
		{
         
			string sqlxml="";
            if (Key == "") Key = "00000000-0000-0000-0000-000000000000";
			// After the swap above, only a whitespace-only Key fails this test, and then an empty
			// string is returned.
			if(this.Key.Trim().Length>0)
			{
				string tempsql;
				string[] keys,tempkeys;
				int i;
				string keyName;
				switch(this.InfoGroupName)
				{
					// A, B, C and D groups read by their owner column, with C using A00. On
					// Delete, the delete statement is returned as data in deletesql instead.
					case EnumCommon.TableOperateTypes.A:
						sqlxml="select * from "+TableName+"  where A00 in('"+EscapeSql(Key).Replace(",","','")+"')";
						if(this.OperateType==EnumCommon.HandleTypes.Delete)
						{
							tempsql= " delete from "+TableName+"  where A00 in('"+EscapeSql(Key).Replace(",","','")+"')";
							tempsql=tempsql.Replace("'", "''");
							sqlxml="select '"+tempsql+"'  as  [deletesql]";
						}
						break;
					case EnumCommon.TableOperateTypes.B:
						sqlxml="select * from "+TableName+"  where B00 in('"+EscapeSql(Key).Replace(",","','")+"')";
						if(this.OperateType==EnumCommon.HandleTypes.Delete)
						{
							tempsql= "delete from "+TableName+"  where B00 in('"+EscapeSql(Key).Replace(",","','")+"')";
							tempsql=tempsql.Replace("'", "''");
							sqlxml="select '"+tempsql+"'  as  [deletesql]";
						}
						break;
					case EnumCommon.TableOperateTypes.C:
						sqlxml="select * from "+TableName+"  where A00 in('"+EscapeSql(Key).Replace(",","','")+"')";
						if(this.OperateType==EnumCommon.HandleTypes.Delete)
						{
							tempsql= "delete from "+TableName+"  where A00 in('"+EscapeSql(Key).Replace(",","','")+"')";
							tempsql=tempsql.Replace("'", "''");
							sqlxml="select '"+tempsql+"'  as  [deletesql]";
						}
						break;
					case EnumCommon.TableOperateTypes.D:
						sqlxml="select * from "+TableName+"  where D00 in('"+EscapeSql(Key).Replace(",","','")+"')";
						if(this.OperateType==EnumCommon.HandleTypes.Delete)
						{
							tempsql= "delete from "+TableName+"  where D00 in('"+EscapeSql(Key).Replace(",","','")+"')";
							tempsql=tempsql.Replace("'", "''");
							sqlxml="select '"+tempsql+"'  as  [deletesql]";
						}
						break;
					// CodNode: a Key containing '=' lists entries of the form code=nodeid, and
					// only the part after '=' is used. A Key without '=' lists codes within
					// UserNodeID.
					case EnumCommon.TableOperateTypes.CodNode:
						// Every non-empty entry must then contain '=', otherwise Split('=')[1]
						// throws IndexOutOfRangeException. Example: "d1=n1,d2=n2" gives nodeid in
						// ('n1','n2').
						if (Key.IndexOf('=') >= 0)
						{						
							tempkeys = EscapeSql(Key).Split(',');
							string tempcod="";
							for(i=0;i<tempkeys.Length;i++)
							{
								if(tempkeys[i].Trim().Length>0)
								{
									if (tempcod!="") 
									{
										tempcod=tempcod+","+tempkeys[i].Split('=')[1].ToString();
									}
									else
									{
										tempcod=tempkeys[i].Split('=')[1].ToString();
									}
								}
							}
							// If no entry yields a node value, sqlxml stays empty and no export
							// query runs.
							if(tempcod.Trim().Length>0)
							{
								sqlxml="select * from "+TableName+" where nodeid in ('"+tempcod.Replace(",","','")+"')";
							}
							
						}
						else
						{
							// Without '=', Key holds codes and the node is fixed to UserNodeID;
							// Delete returns the matching delete statement as data.
							sqlxml="select * from "+TableName+"  where Dmcod in('"+EscapeSql(Key).Replace(",","','")+"') and nodeid = ('"+UserNodeID+"')"; 
							if(this.OperateType==EnumCommon.HandleTypes.Delete)
							{
								tempsql= "delete from "+TableName+"  where Dmcod in('"+EscapeSql(Key).Replace(",","','")+"') and nodeid = ('"+UserNodeID+"')";
								tempsql=tempsql.Replace("'", "''");
								sqlxml="select '"+tempsql+"'  as  [deletesql]";
							}
						}
						break;
					case EnumCommon.TableOperateTypes.Code:
						sqlxml="select * from "+TableName+"  where Dmcod in('"+EscapeSql(Key).Replace(",","','")+"')";
						if(this.OperateType==EnumCommon.HandleTypes.Delete)
						{
							tempsql= "delete from "+TableName+"  where Dmcod in('"+EscapeSql(Key).Replace(",","','")+"')";
							tempsql=tempsql.Replace("'", "''");
							sqlxml="select '"+tempsql+"'  as  [deletesql]";
						}
						break;        
					// Relation tables and hierarchy tables have their own builders further down.
					case EnumCommon.TableOperateTypes.R:
						sqlxml=GetSqlRelationTbl();
						
						break;
					case EnumCommon.TableOperateTypes.Hiber:
						sqlxml=GetSqlHiberTbl();
						break;
					case EnumCommon.TableOperateTypes.OtherTableType:
						// D01_B01_R keys are d00=b00 pairs; each pair becomes one bracketed
						// condition, and the conditions are joined with or.
						if(this.TableName.Trim().ToUpper()=="D01_B01_R")
						{	
							keys = EscapeSql(Key).Split(',');
							// keyName starts as a single space so the trimmed-length test can spot
							// the first pair. Example: "d1=b1,d2=b2" gives (D00='d1' and B00='b1')
							// or (D00='d2' and B00='b2').
							keyName=" ";
							for(i=0;i<keys.Length;i++)
							{
								if(keys[i].Trim().Length>0)
								{
									if (keyName.Trim().Length==0)
									{										
										keyName=keyName+" (D00='"+keys[i].Split('=')[0].ToString()+"' and B00='"+keys[i].Split('=')[1].ToString()+"') ";
									}
									else
									{
										keyName=keyName+" or (D00='"+keys[i].Split('=')[0].ToString()+"' and B00='"+keys[i].Split('=')[1].ToString()+"')  ";
									}
								}
							}
							sqlxml="select * from "+TableName+" where "+keyName;
							if(this.OperateType==EnumCommon.HandleTypes.Delete)
							{
								tempsql= "delete from "+TableName+" where "+keyName;
								tempsql=tempsql.Replace("'", "''");
								sqlxml="select '"+tempsql+"'  as  [deletesql]";
							}
						}
						else if(this.TableName.Trim().ToUpper()=="T_TRANSFERPERSON")
						{							
							// T_TRANSFERPERSON is keyed by ApplyID and B01_INFOSET_MODIFY_R by
							// B00; both follow the usual select-or-delete pattern.
							sqlxml="select * from T_TRANSFERPERSON  where ApplyID in('"+EscapeSql(Key).Replace(",","','")+"') ";
							if(this.OperateType==EnumCommon.HandleTypes.Delete)
							{
								tempsql= "delete from T_TRANSFERPERSON   where ApplyID in('"+EscapeSql(Key).Replace(",","','")+"') ";
								tempsql=tempsql.Replace("'", "''");
								sqlxml="select '"+tempsql+"'  as  [deletesql]";
							}
						}
						else if(this.TableName.Trim().ToUpper()=="B01_INFOSET_MODIFY_R")
						{							
							sqlxml="select * from b01_infoset_modify_r  where B00 in('"+EscapeSql(Key).Replace(",","','")+"') ";
							if(this.OperateType==EnumCommon.HandleTypes.Delete)
							{
								tempsql= "delete from b01_infoset_modify_r   where B00 in('"+EscapeSql(Key).Replace(",","','")+"') ";
								tempsql=tempsql.Replace("'", "''");
								sqlxml="select '"+tempsql+"'  as  [deletesql]";
							}
						}
						else if(this.TableName.Trim().ToUpper()=="A01_INFOSET_MODIFY_R")
						{
							// With '=', entries are x00=nodeid: the left parts form the owner-key
							// list and the right parts form the nodeid list.
							if (Key.IndexOf('=') >= 0)
							{						
								tempkeys = EscapeSql(Key).Split(',');
								string tempcod="";
								string tempcod2="";
								for(i=0;i<tempkeys.Length;i++)
								{
									if(tempkeys[i].Trim().Length>0)
									{
										if (tempcod2!="") 
										{
											tempcod2=tempcod2+","+tempkeys[i].Split('=')[0].ToString();										
										}
										else
										{
											tempcod2=tempkeys[i].Split('=')[0].ToString();
										}
										if (tempcod!="") 
										{
											tempcod=tempcod+","+tempkeys[i].Split('=')[1].ToString();										
										}
										else
										{
											tempcod=tempkeys[i].Split('=')[1].ToString();
										}
									}
								}
								if(tempcod.Trim().Length>0)
								{
									// The owner column is the first letter of the table name plus
									// "00", which is A00 here.
									sqlxml="select * from "+TableName+" where "+TableName.Substring(0,1).ToString()+"00 in('"+tempcod2.Replace(",","','")+"') and nodeid in ('"+tempcod.Replace(",","','")+"')";							
								}
								else
								{
									sqlxml="select * from "+TableName+" where "+TableName.Substring(0,1).ToString()+"00 in('"+tempcod2.Replace(",","','")+"') ";							
								}
							
								if(this.OperateType==EnumCommon.HandleTypes.Delete)
								{							
									tempsql= "delete from "+TableName+" where "+TableName.Substring(0,1).ToString()+"00 in('"+tempcod2.Replace(",","','")+"') and nodeid in ('"+tempcod.Replace(",","','")+"')";
									tempsql=tempsql.Replace("'", "''");
									sqlxml="select '"+tempsql+"'  as  [deletesql]";
								}
							
							}
							else							
							{							
								// Without '=', Key is a plain A00 list and no node filter is
								// applied.
								sqlxml="select * from "+TableName+"  where A00 in('"+EscapeSql(Key).Replace(",","','")+"')";
								if(this.OperateType==EnumCommon.HandleTypes.Delete)
								{
									tempsql= "delete from "+TableName+"  where A00 in('"+EscapeSql(Key).Replace(",","','")+"')";
									tempsql=tempsql.Replace("'", "''");
									sqlxml="select '"+tempsql+"'  as  [deletesql]";
								}
							}
						}
						else
						{						
							// Any other table of this group is read by A00.
							sqlxml="select * from "+TableName+"  where A00 in('"+EscapeSql(Key).Replace(",","','")+"')";
							if(this.OperateType==EnumCommon.HandleTypes.Delete)
							{
								tempsql= "delete from "+TableName+"  where A00 in('"+EscapeSql(Key).Replace(",","','")+"')";
								tempsql=tempsql.Replace("'", "''");
								sqlxml="select '"+tempsql+"'  as  [deletesql]";
							}
						}
						break;
					case EnumCommon.TableOperateTypes.Procedure:
						// Returns a single row naming the procedure and carrying Key as its
						// argument text; GetSqlFromXmlProcedure later turns this row into an exec.
						sqlxml = "select '" + TableName + "'  as ProcedureName,'" + EscapeSql(Key) + "' as value ";
						break;
					default:
						sqlxml="";
						break;
				}
			}

			return sqlxml;
		}

		/// <summary>
		/// Builds the export query for a hierarchy table whose Key lists child=parent pairs. Each
		/// pair becomes (dmcod='c' and DmParentCod='p'), and the pairs are joined with or.
		/// </summary>
		private string GetSqlHiberTbl()
		{
			//如果是Hiber表的处理
			string sqlxml = "select * from " + TableName;
			string tempstr = "";
			if (this.Key.Trim().Length > 0)
			{
				sqlxml = sqlxml + " where ";				
				// Key is split again on each use, and blank entries are not skipped, so every
				// entry must carry both parts.
				for(int i = 0;i < Key.Split(',').Length;i++)
				{
					string dmcod = "", DmParentCod = "";
					string sqldmcod = "", sqldmparentcod = "";
					if (tempstr.Trim().Length > 0 )
					{
						tempstr = tempstr + " or ";
					}
					// A missing '=' or an empty side raises an exception. Example: "c1=p1,c2=p2"
					// gives where (dmcod='c1' and DmParentCod='p1') or (dmcod='c2' and
					// DmParentCod='p2').
					if(Key.Split(',')[i].IndexOf('=')==-1)
					{
						throw new Exception("需要2个参数，一个是他本身，一个是他的上级,Hiber表");
					}
					else 
					{
						dmcod=EscapeSql(Key.Split(',')[i].Split('=')[0].ToString()); 
						DmParentCod=EscapeSql(Key.Split(',')[i].Split('=')[1].ToString()); 
					}
					if(dmcod.Trim().Length ==0 || DmParentCod.Trim().Length ==0)
					{
						throw new Exception("需要2个参数，一个是他本身，一个是他的上级,Hiber表");
					}

					if(dmcod.Trim().Length > 0 )
					{
						sqldmcod = " dmcod='" + dmcod + "'";
						if(DmParentCod.Trim().Length > 0)
						{
							sqldmparentcod = " and  DmParentCod='" + DmParentCod + "'";
						}
					}
					else
					{
						if(DmParentCod.Trim().Length > 0)
						{
							sqldmparentcod = " DmParentCod='" + DmParentCod + "'";
						}
					}
					if(Convert.ToString (sqldmparentcod + sqldmcod).Trim().Length > 0)
					{
						tempstr = tempstr + " ("+sqldmcod + sqldmparentcod + ") ";
					}
				}

				sqlxml = sqlxml + tempstr;
			}
			// For Delete, the select is replaced by a one-row query whose deletesql holds the
			// delete for the same pairs; with no pairs that text is empty.
			if(this.OperateType == EnumCommon.HandleTypes.Delete)
			{
				string tempsql="";
				if(tempstr.Trim().Length>0)
				{	
					tempsql = "delete from " + TableName + " where  " + tempstr;
					tempsql=tempsql.Replace("'", "''");
				}
				sqlxml="select '"+tempsql+"'  as  [deletesql]";
			}
			return sqlxml;
		}

        /// <summary>
        /// Builds the export query for relation tables that link an owner key to a node.
        /// </summary>
        public string GetSqlRelationTbl()
		{
			string sqlxml = "";
            // Tables in this list are matched through ToLower. Their owner column is the first
            // letter of the name plus "00", e.g. b01_jb01_r uses b00.
            string x01Node = "a01_node_r,b01_node_r,b01_jb01_r,d01_node_r,b01_jb02_r,a01_jb01_r,a01_jb03_r";//关系表，input的key是对应的a00,b00
			ArrayList DataTableRelationType = new ArrayList(x01Node.Split(','));
			if (DataTableRelationType.Contains(TableName.ToLower()))
			{
				// With '=', entries are x00=nodeid pairs. The left parts and the right parts
				// become two separate IN lists, so the query matches any listed owner with any
				// listed node.
				if (this.Key.IndexOf('=') >= 0)//a01_node_r
				{						
					string[] keys = EscapeSql(Key).Split(',');
					string tempcod="";
					string tempcod2="";
					for(int i=0;i<keys.Length;i++)
					{
						if(keys[i].Trim().Length>0)
						{
							if (tempcod2!="") 
							{
								tempcod2=tempcod2+","+keys[i].Split('=')[0].ToString();										
							}
							else
							{
								tempcod2=keys[i].Split('=')[0].ToString();
							}
							if (tempcod!="") 
							{
								tempcod=tempcod+","+keys[i].Split('=')[1].ToString();										
							}
							else
							{
								tempcod=keys[i].Split('=')[1].ToString();
							}
						}
					}
					if(tempcod.Trim().Length>0)
					{
						sqlxml="select * from "+TableName+" where "+TableName.Substring(0,1).ToString()+"00 in('"+tempcod2.Replace(",","','")+"') and nodeid in ('"+tempcod.Replace(",","','")+"')";							
					}
					else
					{
						sqlxml="select * from "+TableName+" where "+TableName.Substring(0,1).ToString()+"00 in('"+tempcod2.Replace(",","','")+"') ";							
					}
							
					if(this.OperateType==EnumCommon.HandleTypes.Delete)
					{							
						string tempsql= "delete from "+TableName+" where "+TableName.Substring(0,1).ToString()+"00 in('"+tempcod2.Replace(",","','")+"') and nodeid in ('"+tempcod.Replace(",","','")+"')";
						tempsql=tempsql.Replace("'", "''");
						sqlxml="select '"+tempsql+"'  as  [deletesql]";
					}					
				}
				else							
				{							
					// Without '=', Key is a list of owners and the node is UserNodeID.
					sqlxml="select * from "+TableName+" where "+TableName.Substring(0,1).ToString()+"00 in('"+EscapeSql(Key).Replace(",","','")+"') and nodeid = '"+UserNodeID+"'"; 
					if(this.OperateType==EnumCommon.HandleTypes.Delete)
					{
						string tempsql= "delete from "+TableName+" where "+TableName.Substring(0,1).ToString()+"00 in('"+EscapeSql(Key).Replace(",","','")+"') and nodeid = ('"+UserNodeID+"')";
						tempsql=tempsql.Replace("'", "''");
						sqlxml="select '"+tempsql+"'  as  [deletesql]";
					}
					//删除国标所属的单位
					if(this.OperateType==EnumCommon.HandleTypes.DelGBShare)
					{
						// DelGBShare deletes the owners' links to every other node except rows
						// with PK 1; DelGBShare2 below drops the PK condition. Each branch
						// replaces sqlxml, and only the one matching OperateType runs.
						string tempsql= "delete from "+TableName+" where "+TableName.Substring(0,1).ToString()+"00 in('"+EscapeSql(Key).Replace(",","','")+"') and nodeid <> '"+UserNodeID+"' and PK<> 1";
						tempsql=tempsql.Replace("'", "''");
						sqlxml="select '"+tempsql+"'  as  [deletesql]";
					}
					//删除国标所属的单位
					if(this.OperateType==EnumCommon.HandleTypes.DelGBShare2)
					{
						string tempsql= "delete from "+TableName+" where "+TableName.Substring(0,1).ToString()+"00 in('"+EscapeSql(Key).Replace(",","','")+"') and nodeid <> '"+UserNodeID+"'";
						tempsql=tempsql.Replace("'", "''");
						sqlxml="select '"+tempsql+"'  as  [deletesql]";
					}

				}
			}
			else
			{
				// Outside the list, only s_systemid_b01_r is handled, keyed by b00, UserNodeID and
				// systemid 2000; any other table gets an empty string and no export.
				if(this.TableName.ToLower() == "s_systemid_b01_r")
				{
					sqlxml="select * from "+TableName+" where b00 in('"+EscapeSql(Key).Replace(",","','")+"') and nodeid = '"+UserNodeID+"'  and systemid=2000"; 
					if(this.OperateType==EnumCommon.HandleTypes.Delete)
					{
						string tempsql= "delete from "+TableName+" where b00 in('"+EscapeSql(Key).Replace(",","','")+"') and nodeid = '"+UserNodeID+"'  and systemid=2000";
						tempsql=tempsql.Replace("'", "''");
						sqlxml="select '"+tempsql+"'  as  [deletesql]";
					}
				}
			}
			return sqlxml;

		}

		/// <summary>
		/// Imports a comparison export. Database rows of the owners in Key are matched to XML rows
		/// by RECORDID: matches get an update, database-only rows get a delete and XML-only rows
		/// get an insert.
		/// </summary>
		private ArrayList GetSqlFromXmlData_ContrastInfoSet()
		{
            if (TableName.ToUpper() == "BJJB32")
            {
                log.WriteLoge("开始解析BJJB32");
                InfoSetEng_BJJB32 engBJJB32 = new InfoSetEng_BJJB32(this);
                return engBJJB32.GetSqlFromXmlData();
            }
            else
            {
                log.WriteLoge("开始解析" + TableName + "GetSqlFromXmlData_ContrastInfoSet");
                RuleBaseClass Rule;
                ArrayList allsql = new ArrayList();
                // Groups other than A, B, C and D only construct ImportRuleSpecial here and return
                // an empty list.
                if (InfoGroupName != EnumCommon.TableOperateTypes.A && InfoGroupName != EnumCommon.TableOperateTypes.B && InfoGroupName != EnumCommon.TableOperateTypes.D && InfoGroupName != EnumCommon.TableOperateTypes.C)
                {
                    Rule = new ImportRuleSpecial(this);// 生成Rule特殊处理 rule失效;
                }
                else
                {
                    ImportRule tmpRule = new ImportRule(this.infostruct, this.TableName);
                    Rule = new ImportNewRule(tmpRule.RuleTable, this.TableName, this.infostruct);
                    // GetX00 names the owner column of the table, so the query below fetches every
                    // row the owners currently hold.
                    string tblKey = Rule.GetX00(TableName);
                    if (this.Key == "")
                        this.Key = "00000000-0000-0000-0000-000000000000";
                    string tempsql = "select * from " + TableName + " where " + tblKey + " in('" + EscapeSql(Key).Replace(",", "','") + "')";//查找xml对应的表中是否存在xml中的key
                    DataTable data = DataSource.ExecuteDataTable(tempsql);
                    string tempRule = "";
                    // The A02_Insert trigger is disabled first and enabled last, so it stays off
                    // for every generated statement in between.
                    if (TableName.ToUpper() == "A02")
                    {
                        allsql.Add("ALTER  TABLE  A02 DISABLE TRIGGER A02_Insert");
                    }
                    log.WriteLoge("tempsql:" + tempsql);
                    log.WriteLoge("开始搜索数据库中有而xml中没有的。给删除掉:" + data.Rows.Count.ToString());
                    for (int i = 0; i < data.Rows.Count; i++)
                    {
                        // Rows are matched on RECORDID. For each matched XML row, every UpdateSort
                        // column is substituted into the update template together with its
                        // SortType.
                        DataRow[] arryRows = DataTableXml.Select(" RECORDID ='" + data.Rows[i]["RECORDID"].ToString() + "'");  //DataTableXml xml转化为Table
                        if (arryRows.Length > 0)
                        {
                            //覆盖  
                            tempRule = Rule.UpdateRule;
                            for (int j = 0; j < arryRows.Length; j++)  //遍历XMl
                            {
                                for (int ruleupdatecount = 0; ruleupdatecount < Rule.UpdateSort.Count; ruleupdatecount++)  //排序规则
                                {
                                    ImportRule.ReplaceSql(ref tempRule, arryRows[j][Rule.UpdateSort[ruleupdatecount].ToString().ToUpper()].ToString(), Rule.SortType[Rule.UpdateSort[ruleupdatecount].ToString().ToUpper()].ToString(), Rule.UpdateSort[ruleupdatecount].ToString().ToUpper());  //根据规则替换 value ''
                                }
                            }
                            log.WriteLoge("获取最后SQL:" + tempRule);
                            allsql.Add(tempRule);
                        }
                        else
                        {
                            // Rows found only in the database get the delete template, filled from
                            // that database row's own values.
                            tempRule = Rule.DeleteRule;
                            log.WriteLoge("SqlRule" + tempRule);
                            for (int ruleupdatecount = 0; ruleupdatecount < Rule.UpdateSort.Count; ruleupdatecount++)  //排序规则
                            {

                                ImportRule.ReplaceSql(ref tempRule, data.Rows[i][Rule.UpdateSort[ruleupdatecount].ToString().ToUpper()].ToString(), Rule.SortType[Rule.UpdateSort[ruleupdatecount].ToString().ToUpper()].ToString(), Rule.UpdateSort[ruleupdatecount].ToString().ToUpper());  //根据规则替换 value ''
                            }
                            log.WriteLoge("获取最后SQL:" + tempRule);
                            allsql.Add(tempRule);
                            log.WriteLoge("获取最后SQLSqlRule" + tempRule);
                        }
                    }
                    
                    //insert
                    for (int i = 0; i < DataTableXml.Rows.Count; i++)
                    {
                        // XML rows whose RECORDID is absent from the database are inserted; each
                        // insert starts from a fresh copy of the template.
                        if (data.Select(" RECORDID ='" + DataTableXml.Rows[i]["RECORDID"].ToString() + "'").Length == 0)
                        {
                            tempRule = Rule.InsertRule;
                            for (int rulecount = 0; rulecount < Rule.UpdateSort.Count; rulecount++)  //Rule.UpdateSort为同步数据时SQL语句条件列
                            {
                                ImportRule.ReplaceSql(ref tempRule, DataTableXml.Rows[i][Rule.UpdateSort[rulecount].ToString().ToUpper()].ToString(), Rule.SortType[Rule.UpdateSort[rulecount].ToString().ToUpper()].ToString(), Rule.UpdateSort[rulecount].ToString().ToUpper());
                            }
                            log.WriteLoge("获取最后SQL:" + tempRule);
                            allsql.Add(tempRule);
                        }
                    }
                    // Tblcod is assigned only after all statements have been built.
                    Rule.Tblcod = this.TableName;
                    if (TableName.ToUpper() == "A02")
                    {
                        allsql.Add("ALTER  TABLE  A02 ENABLE TRIGGER A02_Insert");
                    }
                }
                log.WriteLoge("生成规则成功");
                return allsql;
            }
		}
        /// <summary>
        /// Picks the import path: the Procedure group first, then comparison, otherwise the normal
        /// per-operation path.
        /// </summary>
        public virtual ArrayList GetSqlFromXmlData()
		{
            if (InfoGroupName == EnumCommon.TableOperateTypes.Procedure)
            {
                log.WriteLoge(TableName + "开始执行Procedure解析");
                return GetSqlFromXmlProcedure();
            }
            else if (OperateType == EnumCommon.HandleTypes.ContrastInfoSet)
            {
                log.WriteLoge(TableName + "开始执行ContrastInfoSet解析");
                return GetSqlFromXmlData_ContrastInfoSet();
            }
            else
            {
                log.WriteLoge(TableName + "开始执行Normal解析");
                return GetSqlFromXmlData_Normal();
            }

		}

        /// <summary>
        /// Turns each exported procedure row into "exec name value". The value text is appended
        /// verbatim, so it must already be valid argument syntax; rows with a blank name are
        /// skipped.
        /// </summary>
        private ArrayList GetSqlFromXmlProcedure()//procedure excute
        {
            ArrayList arr = new ArrayList();
            for (int i = 0; i < DataTableXml.Rows.Count; i++)
            {
                if(DataTableXml.Rows[i]["ProcedureName"].ToString().Trim().Length > 0)
                {
                    arr.Add("exec " + DataTableXml.Rows[i]["ProcedureName"].ToString() +" "+ DataTableXml.Rows[i]["value"].ToString());
                }
            }
            return arr;
        }


		/// <summary>
		/// Imports hierarchy rows (dmcod, dmparentcod) into a table that stores each code's
		/// ancestors together with a level.
		/// </summary>
		private ArrayList GetSqlFromXmlHiber()
		{
			ArrayList rtn_AL = new ArrayList();
			ArrayList arr = new ArrayList();
            log.WriteLoge("正在执行Hiber表解析");
			// Delete just forwards every deletesql statement found in the XML.
			if(this._OperateType == EnumCommon.HandleTypes.Delete)
			{
				for(int i =0 ; i < this.DataTableXml.Rows.Count ; i++)
				{					
					rtn_AL.Add(this.DataTableXml.Rows[i]["deletesql"].ToString());
				}
			}
			else
			{
				// Collects, once each, the parents that do not appear as a dmcod in the XML; these
				// are the tops of the received subtrees.
				for(int i = 0 ; i < DataTableXml.Rows.Count; i++ )
				{
					if(DataTableXml.Select("dmcod='" + DataTableXml.Rows[i]["dmparentcod"].ToString() + "'").Length == 0)
					{
						if(!arr.Contains(DataTableXml.Rows[i]["dmparentcod"].ToString()))
						{
							arr.Add(DataTableXml.Rows[i]["dmparentcod"].ToString());
						}
					}
				}				
				for(int p = 0; p< arr.Count; p++)
				{
					// dt holds the database rows of that top code and serves as the working
					// ancestor table for TraverseLevel.
					DataTable dt = DataSource.ExecuteDataTable("select * from " + TableName + " where dmcod='" + EscapeSql(arr[p].ToString()) + "'");
                    log.WriteLoge("和数据库匹配:select * from " + TableName + " where dmcod='" + EscapeSql(arr[p].ToString()) + "'");
					// If the top exists in the database, each received child is deleted and
					// rebuilt under it; children whose parent is the all-zero code only get the
					// delete.
					if(dt.Rows.Count > 0)
					{
                        log.WriteLoge("匹配上了");
						DataRow[] currSonRows = this.GetByParentFromDataTable((string)arr[p], DataTableXml);
						if(currSonRows.Length>0)
						{
							foreach(DataRow dr in currSonRows)
							{
								rtn_AL.Add("delete from " + TableName + " where dmcod='" + EscapeSql(dr["dmcod"].ToString()) + "'");	
								if(dr["dmparentcod"].ToString()!="00000000-0000-0000-0000-000000000000")
								{
                                    TraverseLevel(dr["dmcod"].ToString(), dr["dmparentcod"].ToString(), ref rtn_AL, DataTableXml,ref dt);
								}
							}
						}
					}
					else
					{
                        // If the top is unknown, each of its XML children is re-rooted. Its rows
                        // are deleted, it gets a level-0 link to the all-zero code, that link is
                        // added to dt, and its own children are rebuilt below it.
                        log.WriteLoge("没有匹配上");
						DataRow[] UnitLevel = this.DataTableXml.Select("dmparentcod='" + arr[p] + "'");
						for(int q = 0 ; q < UnitLevel.Length; q++)
						{
							rtn_AL.Add("delete from " + TableName + " where dmcod='" + EscapeSql(UnitLevel[q]["dmcod"].ToString()) + "'");
							rtn_AL.Add(this.getZb02_hiber(UnitLevel[q]["dmcod"].ToString(),"00000000-0000-0000-0000-000000000000",0));
							DataRow o = dt.NewRow();
							o["DmParentLev"] = 0;
							o["dmparentcod"] = "00000000-0000-0000-0000-000000000000" ;
							o["dmcod"] =UnitLevel[q]["dmcod"].ToString();
							dt.Rows.Add(o);
							DataRow[] currSonRows = this.GetByParentFromDataTable(UnitLevel[q]["dmcod"].ToString(),DataTableXml);
							if(currSonRows.Length>0)
							{
								foreach(DataRow dr in currSonRows)
								{
									rtn_AL.Add("delete from " + TableName + " where dmcod='" + EscapeSql(dr["dmcod"].ToString()) + "'");	
									if(dr["dmparentcod"].ToString()!="00000000-0000-0000-0000-000000000000")
									{
										TraverseLevel(dr["dmcod"].ToString(),dr["dmparentcod"].ToString(),ref rtn_AL,DataTableXml,ref dt);
									}
								}
							}
						}
					}
				}
			}
            // Statements are returned in the order they were built; each node's delete comes
            // before its new links, so that order must be kept when the list is executed.
            log.WriteLoge("生成的hiberSQL=:" + CommonsMethod.GetArraySerialization(rtn_AL, ":"));
			return rtn_AL;
		}

        /// <summary>
        /// Rebuilds the ancestor rows of dmcod under DmParent and adds them to UnitLevel in memory,
        /// so that its descendants can copy them; it then recurses into the node's XML children.
        /// </summary>
        private void TraverseLevel(string dmcod, string DmParent, ref ArrayList all, DataTable dt, ref DataTable UnitLevel)
        {
            DataRow[] Currrows = this.GetByParentFromDataTable(dmcod, dt);
            // rows are the known ancestor links of the parent, and each one with a non-zero level
            // gives the child the same ancestor one level deeper. Example: a parent P with (P,G,1)
            // gives child C the upsert (C,G,2), followed below by the direct link (C,P,1).
            DataRow[] rows = UnitLevel.Select("dmcod='" + DmParent + "'");
            all.Add("delete from " + TableName + " where dmcod='" + EscapeSql(dmcod) + "'");
            foreach (DataRow dr in rows)
            {
                // Level-0 links are not inherited.
                if (Convert.ToInt16(dr["DmParentLev"]) == 0)
                {
                }
                else
                {
                    if (dr["DmParentCod"].ToString().ToUpper() != "00000000-0000-0000-0000-000000000000")
                    {
                        all.Add(this.getZb02_hiber(dmcod, dr["DmParentCod"].ToString(), Convert.ToInt16(dr["DmParentLev"]) + 1));
                        DataRow row = UnitLevel.NewRow();
                        row["DmParentCod"] = dr["DmParentCod"].ToString();
                        row["DmParentLev"] = Convert.ToInt16(dr["DmParentLev"]) + 1;
                        row["dmcod"] = dmcod;
                        UnitLevel.Rows.Add(row);
                    }
                }
            }
            
            // The direct parent link is level 1, or 0 when the parent is the all-zero code.
            DataRow newrow = UnitLevel.NewRow();
            newrow["DmParentCod"] = DmParent;
            if (DmParent.ToUpper() == "00000000-0000-0000-0000-000000000000")
            {
                newrow["DmParentLev"] = 0;
            }
            else
            {
                newrow["DmParentLev"] = 1;
            }
            newrow["dmcod"] = dmcod;
            UnitLevel.Rows.Add(newrow);
            all.Add(this.getZb02_hiber(dmcod, DmParent, Convert.ToInt16(newrow["DmParentLev"])));
            // Children are processed only after this node's rows are in UnitLevel, because the
            // recursion looks them up there to find the children's ancestors.
            if (Currrows.Length > 0)
            {
                foreach (DataRow newdr in Currrows)
                {
                    if (newdr["dmparentcod"].ToString() != "00000000-0000-0000-0000-000000000000")
                    {
                        TraverseLevel(newdr["dmcod"].ToString(), newdr["dmparentcod"].ToString(), ref all, dt, ref UnitLevel);
                    }
                }
            }
        }
		
		/// <summary>
		/// Returns an upsert: the level is updated when the (dmcod, DmParentCod) pair exists,
		/// otherwise a row is inserted. The insert lists no columns, so the table's columns must be
		/// dmcod, DmParentCod and DmParentLev, in that order.
		/// </summary>
		private string getZb02_hiber(string dmcod,string DmParentCod,int DmParentLev)
		{
			string sql;
			dmcod = EscapeSql(dmcod);
			DmParentCod = EscapeSql(DmParentCod);
			sql = "if exists (select * from " + TableName + " where dmcod='" + dmcod + "'   and DmParentCod='" + DmParentCod + "')  update " + TableName + " set DmParentLev=" + DmParentLev
				+ "  where dmcod='" + dmcod + "'  and DmParentCod='" + DmParentCod + "'  else    insert into " + TableName + " values('" + dmcod + "','" + DmParentCod + "'," + DmParentLev + ")";
			return sql;
		}
		/// <summary>
		/// Returns the rows of dt whose dmparentcod equals the given code, i.e. its direct
		/// children.
		/// </summary>
		private DataRow[] GetByParentFromDataTable(string dmcod,DataTable dt)
		{
			DataRow[] drs = dt.Select("dmparentcod='" + dmcod + "'");
			return drs;


		}

        /// <summary>
        /// Normal import: A01, BJJB32 and the two hierarchy tables have their own paths, and every
        /// other table fills rule templates row by row.
        /// </summary>
        private ArrayList GetSqlFromXmlData_Normal()
        {
            if (TableName.ToUpper() == "A01")
            {
                log.WriteLoge("开始解析A01");
                InfoSetEng_A01 engA01 = new InfoSetEng_A01(this);
                engA01.WithPicture = this.WithPicture;
                return engA01.GetSqlFromXmlData();
            }
            else if (TableName.ToUpper() == "BJJB32")
            {
                log.WriteLoge("开始解析BJJB32");
                InfoSetEng_BJJB32 engBJJB32 = new InfoSetEng_BJJB32(this);
                return engBJJB32.GetSqlFromXmlData();
            }
            else if (TableName.ToUpper() == "ZB02_HIBER" || TableName.ToUpper() == "PARTYMANA_HIBER")
            {
                return this.GetSqlFromXmlHiber();
            }
            else
            {
                log.WriteLoge("开始解析" + TableName);
                string str = "";
                RuleBaseClass Rule;
                ArrayList allsql = new ArrayList();

                // Non-A/B/C/D groups use ImportRuleSpecial; otherwise the rules come from
                // infostruct through ImportRule and ImportNewRule.
                if (InfoGroupName != EnumCommon.TableOperateTypes.A && InfoGroupName != EnumCommon.TableOperateTypes.B && InfoGroupName != EnumCommon.TableOperateTypes.D && InfoGroupName != EnumCommon.TableOperateTypes.C)
                {
                    Rule = new ImportRuleSpecial(this);// 生成Rule特殊处理
                }
                else
                {
                    ImportRule tmpRule = new ImportRule(this.infostruct, this.TableName);

                    Rule = new ImportNewRule(tmpRule.RuleTable, this.TableName, this.infostruct);
                   
                    Rule.Tblcod = this.TableName;
                }
                log.WriteLoge("生成规则成功");
                // The template is uppercased; OperateTypes other than Add, Update and Delete leave
                // str empty.
                switch (OperateType)
                {
                    case EnumCommon.HandleTypes.Add:
                        str = Rule.InsertRule.ToUpper();	//insert 规则
                        log.WriteLoge("增加规则为:" + str);
                        break;
                    case EnumCommon.HandleTypes.Update:
                        str = Rule.UpdateRule.ToUpper();	//update 规则
                        log.WriteLoge("更新规则为:" + str);
                        break;
                    case EnumCommon.HandleTypes.Delete:
                        // A missing delete rule makes this method return null instead of a list.
                        if (Rule.DeleteRule == null)
                        {
                            log.WriteLoge("删除规则为空");
                            return null;
                        }
                        str = Rule.DeleteRule.ToUpper();		//delete 规则
                        log.WriteLoge("删除规则为:" + str);
                        break;
                }
                log.WriteLoge("获取规则各数组长度如下:");
                log.WriteLoge("rule.updatesort:" + CommonsMethod.GetArrayStr(Rule.UpdateSort, ",").ToString());
                log.WriteLoge("rule.InsertSort:" + CommonsMethod.GetArrayStr(Rule.InsertSort, ",").ToString());
                log.WriteLoge("rule.DeleteSort:" + CommonsMethod.GetArrayStr(Rule.DeleteSort, ",").ToString());

                // The delete variants use only the first XML row's deletesql, since the export for
                // them is a one-row query.
                if (OperateType == EnumCommon.HandleTypes.Delete || OperateType == EnumCommon.HandleTypes.DeleteByX00 || OperateType == EnumCommon.HandleTypes.DelGBShare || OperateType == EnumCommon.HandleTypes.DelGBShare2)	//delete 特殊处理
                {
                    if (DataTableXml.Rows.Count > 0)
                    {
                        log.WriteLoge("获取删除SQL为" + DataTableXml.Rows[0]["deletesql"].ToString());
                        allsql.Add(DataTableXml.Rows[0]["deletesql"].ToString());
                    }
                }
                else						//insert  update
                {
                    if (TableName.ToUpper() == "A02")
                    {
                        allsql.Add("ALTER  TABLE  A02 DISABLE TRIGGER A02_Insert");
                    }
                    // Each XML row gets its own copy of the template, and every UpdateSort column
                    // is substituted with that row's value and SortType, whatever the operation.
                    for (int i = 0; i < DataTableXml.Rows.Count; i++)
                    {
                        try
                        {
                            string tempRule = str;
                            for (int j = 0; j < Rule.UpdateSort.Count; j++)
                            {
                                if (OperateType == EnumCommon.HandleTypes.Update)
                                {
                                    ImportRule.ReplaceSql(ref tempRule, DataTableXml.Rows[i][Rule.UpdateSort[j].ToString().ToUpper()].ToString(), Rule.SortType[Rule.UpdateSort[j].ToString().ToUpper()].ToString(), Rule.UpdateSort[j].ToString().ToUpper());
                                }
                                else if (OperateType == EnumCommon.HandleTypes.Add)
                                {
                                    ImportRule.ReplaceSql(ref tempRule, DataTableXml.Rows[i][Rule.UpdateSort[j].ToString().ToUpper()].ToString(), Rule.SortType[Rule.UpdateSort[j].ToString().ToUpper()].ToString(), Rule.UpdateSort[j].ToString().ToUpper());
                                }
                                else if (OperateType == EnumCommon.HandleTypes.Delete)//delete need update
                                {
                                    ImportRule.ReplaceSql(ref tempRule, DataTableXml.Rows[i][Rule.UpdateSort[j].ToString().ToUpper()].ToString(), Rule.SortType[Rule.UpdateSort[j].ToString().ToUpper()].ToString(), Rule.UpdateSort[j].ToString().ToUpper());
                                }
                            }
                            log.WriteLoge("获取最后SQL:" + tempRule);
                            allsql.Add(tempRule);
                        }
                        catch (Exception ex)
                        {
                            // Failures are logged and rethrown, so no partial list is returned.
                            log.WriteError("出现错误：" + ex.Message.ToString());
                            throw ex;
                        }
                    }
                    if (TableName.ToUpper() == "A02")
                    {
                        allsql.Add("ALTER  TABLE  A02 ENABLE TRIGGER A02_Insert");
                    }
                }
                return allsql;
            }
        }
	}
}
