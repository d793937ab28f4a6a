/*
 * Runs the stored validation conditions against report data and records the results. Check picks
 * unit/catalog/set/table rows from Stat_RptUnitRptRelate. For each row it clears old results,
 * resets the state row, and runs each condition through CheckDao according to its checkScope. It
 * then saves each non-empty error list as one row and recomputes the state from the rows now
 * stored. Results and state live in tables named by appending the catalog id to a base name. Most
 * step failures are caught and collected as message strings in the returned Hashtable instead of
 * being thrown.
 */
using System;
using System.Data;
using System.Collections;
using SolraDex.Stat.Web.MeldaLin;
using SolraDex.Stat.Data;

namespace SolraDex.Stat.Web.Util
{
	/// <summary>
	/// The class has no fields; every method builds SQL text and runs it through DataSource's
	/// static methods, so calls share nothing but the database.
	/// </summary>
	public class CheckUtil
	{
		
		/// <summary>
		/// 获得校核结果json
		/// </summary>
		/// <param name="type"></param>
		/// <param name="uid"></param>
		/// <param name="cid"></param>
		/// <param name="gid"></param>
		/// <param name="tid"></param>
		/// <returns></returns>
		public Hashtable Check(string type,string uid,string cid,string gid,string tid)
		{
			// All four keys (checkExpDesc, checkAddtionDesc, checkUpdateDesc, dt) are added on
			// every path that reaches the end, so callers can read them without checking.
			Hashtable hashTb = new Hashtable();
			ArrayList checkExpDesc = new ArrayList();//校核时执行的校核式信息
			ArrayList checkAddtionDesc = new ArrayList();//附加校核执行内容
			ArrayList checkUpdateDesc = new ArrayList();//校核式执行信息的更新情况
			DataTable dt = new DataTable();
			string selectRptCheckInfo_U_Sql = "";
			// The type narrows the filter step by step: "U" filters on uid only, "C" adds cid, "G"
			// adds gid, and any other value, null included, filters on all four ids.
			if(type=="U")
			{
				selectRptCheckInfo_U_Sql = "select distinct R.tid as [Tid],R.cid as [Cid],R.gid as [Gid],R.uid as [Uid] from Stat_RptUnitRptRelate as R where R.uid='"+SqlValue(uid)+"'";
			}
			else if(type=="C")
			{
				selectRptCheckInfo_U_Sql = " select distinct R.tid as [Tid],R.cid as [Cid],R.gid as [Gid],R.uid as [Uid] from Stat_RptUnitRptRelate as R where R.uid='"+SqlValue(uid)+"' and R.cid = '"+SqlValue(cid)+"'";
			}
			else if(type=="G")
			{
				selectRptCheckInfo_U_Sql = " select distinct R.tid as [Tid],R.cid as [Cid],R.gid as [Gid],R.uid as [Uid] from Stat_RptUnitRptRelate as R where R.uid='"+SqlValue(uid)+"' and R.cid= '"+SqlValue(cid)+"' and R.gid='"+SqlValue(gid)+"'";
			}
			else
			{
				selectRptCheckInfo_U_Sql = "select distinct R.tid as [Tid],R.cid as [Cid],R.gid as [Gid],R.uid as [Uid] from Stat_RptUnitRptRelate as R where R.uid='"+SqlValue(uid)+"' and R.cid= '"+SqlValue(cid)+"' and R.gid='"+SqlValue(gid)+"' and R.tid='"+SqlValue(tid)+"'";
			}
			// Because of distinct, each unit/catalog/set/table combination is processed once; an
			// empty result skips all checking and only adds the not-found message.
			DataTable dt_U = DataSource.ExecuteQuery(selectRptCheckInfo_U_Sql);

			//校核
			if(dt_U.Rows.Count>0)
			{
				
				foreach(DataRow row in dt_U.Rows)
				{
					string u = row["Uid"].ToString();//单位
					string c = row["Cid"].ToString();//目录
					string g = row["Gid"].ToString();//套表
					string t = row["Tid"].ToString();//表
					//获取该表下的所有校核式
					string selectCheckCondition = "select * from Stat_RptCheckCdt where tid='"+SqlValue(t)+"'";
					DataTable dt_checkcondition = DataSource.ExecuteQuery(selectCheckCondition);

                    // One CheckDao serves every condition of this table row.
                    CheckDao check = new CheckDao();

					//删除表中旧内容
					try{
						// Old results must go first, because GetCheckState later derives the state
						// from whatever rows remain for this uid and tid; a failure is recorded
						// and processing continues.
						DeleteCheckInfo(u,c,g,t);
					}
					catch(Exception er)
					{
						checkUpdateDesc.Add("删除表数据阶段异常："+er.Message+er.TargetSite);
					}

					//初始化校核状态
					try{
						// This ensures a state row exists before UpdateCheckState, which only
						// updates and never inserts.
						InitCheckState(u,c,g,t);
					}
					catch(Exception er)
					{
						checkUpdateDesc.Add("初始化校核状态阶段异常："+er.Message+er.TargetSite);
					}

					//校核
					if(dt_checkcondition.Rows.Count>0)
					{
						//查看表中是否有值
						string selectRptData = "select count(*) from [Stat_RptData"+SqlName(c)+"] where uid='"+SqlValue(u)+"' and tid='"+SqlValue(t)+"'";
						// These conversions sit outside any try block, so a failure here ends the
						// whole Check call instead of being collected.
						int rptDataRownum = Convert.ToInt32(DataSource.ExecuteScalar(selectRptData));
						// With no data rows, every condition is skipped without a message; the
						// cleared result table then makes GetCheckState return "3".
						if(rptDataRownum >0)
						{
							//获取区域定义,区域显示定义
							DataTable tableAreaDfn = new DataTable();
							DataTable tableAreaDfnDisplay = new DataTable();
                            DataTable tableCellMerge = new DataTable();
							string selectAreaDfn = "select * from Stat_RptAreaDfn where tid='"+SqlValue(t)+"'";
							try
							{
								// If a definition query throws, the empty DataTable created above
								// is passed to CheckDao instead.
								tableAreaDfn = DataSource.ExecuteQuery(selectAreaDfn);
							}
							catch{}
							selectAreaDfn = "select * from Stat_RptAreaDfnDisplay where tid='"+SqlValue(t)+"'";
							try
							{
								tableAreaDfnDisplay = DataSource.ExecuteQuery(selectAreaDfn);
							}
							catch{}
                            selectAreaDfn = "select * from stat_cellmerge where tid='" + SqlValue(t) + "'";
                            try
                            {
                                tableCellMerge = DataSource.ExecuteQuery(selectAreaDfn);
                            }
                            catch
                            { }

							foreach(DataRow rowCheckCondition in dt_checkcondition.Rows)
							{
								RptCheckCdt checkCdt = new RptCheckCdt();
								// checkScope picks the branch below: 1 for rows, 2 for columns, 3
								// for rows and columns, and any other value goes to the
								// inter-table branch.
								checkCdt.checkScope = Convert.ToInt32(rowCheckCondition["checkScope"]);
								checkCdt.checkType = Convert.ToInt32(rowCheckCondition["checkType"]);
								checkCdt.checkDsc = rowCheckCondition["checkDsc"].ToString();
								checkCdt.checkCdt = rowCheckCondition["checkCdt"].ToString();
								ArrayList arrayRowCheckErrList = new ArrayList();
								ArrayList arrayColCheckErrList = new ArrayList();
								ArrayList arrayRowColCheckErrList = new ArrayList();
								ArrayList arrayTableRelErrList = new ArrayList();

								//行校核
								if(checkCdt.checkScope==1)
								{
									try
									{
										// On failure the list stays empty, so the save step below
										// writes nothing; the message reads the failing condition
										// from the exception's Data["errDsc"].
										arrayRowCheckErrList = check.RowCheck(checkCdt,u,c,g,t,tableAreaDfn,tableAreaDfnDisplay,tableCellMerge);
									}
									catch(Exception failCheckScope)
									{
										checkExpDesc.Add("行校核校核阶段错误:出错的校核式（所在tid:"+t+"  "+failCheckScope.Data["errDsc"]+"），出错方法（"+failCheckScope.TargetSite+"）");
									}

									try
									{
										// SaveCheckInfoList reads element 0, so it is called only
										// for a non-empty list; each condition with errors becomes
										// one stored row.
										if(arrayRowCheckErrList.Count>0)
										{
											SaveCheckInfoList(arrayRowCheckErrList);
										}
									}
									catch(Exception er)
									{
										checkExpDesc.Add("行校核保存阶段错误： "+er.Message+er.TargetSite);
									}
						
								}
								//列校核
								else if(checkCdt.checkScope == 2)
								{
									try
									{
										arrayColCheckErrList = check.ColCheck(checkCdt,u,c,g,t,tableAreaDfn,tableAreaDfnDisplay,tableCellMerge);
									}
									catch(Exception failCheckScope)
									{
										checkExpDesc.Add("列校核校核阶段错误:出错的校核式（所在tid:"+t+"  "+failCheckScope.Data["errDsc"]+"），出错方法（"+failCheckScope.TargetSite+"）");
							
									}

									try
									{
										if(arrayColCheckErrList.Count>0)
										{
											SaveCheckInfoList(arrayColCheckErrList);
										}
									}
									catch(Exception er)
									{
										checkExpDesc.Add("列校核保存阶段错误: "+er.Message+er.TargetSite);
									}
						
								}
								//行列校核
								else if(checkCdt.checkScope == 3)
								{
									try
									{
										arrayRowColCheckErrList = check.RowColCheck(checkCdt,u,c,g,t,tableAreaDfn,tableAreaDfnDisplay,tableCellMerge);
									}
									catch(Exception failCheckScope)
									{
										checkExpDesc.Add("行列校核校核阶段错误:出错的校核式（所在tid:"+t+"  "+failCheckScope.Data["errDsc"]+"），出错方法（"+failCheckScope.TargetSite+"）");
										
									}
									try
									{
										if(arrayRowColCheckErrList.Count>0)
										{
											SaveCheckInfoList(arrayRowColCheckErrList);
										}
									}
									catch(Exception er)
									{
										checkExpDesc.Add("行列校核保存阶段错误: "+er.Message+er.TargetSite);
									}
						
								}
								//表间校核
								else
								{
									try
									{
										arrayTableRelErrList = check.TableRelCheck(checkCdt,u,c,g,t,tableAreaDfn,tableAreaDfnDisplay,tableCellMerge);
									}
									catch(Exception failCheckScope)
									{
										checkExpDesc.Add("表间校核校核错误:出错的校核式（所在tid:"+t+"  "+failCheckScope.Data["errDsc"]+"），出错方法（"+failCheckScope.TargetSite+"）");
										
									}
									try
									{
										if(arrayTableRelErrList.Count>0)
										{
											SaveCheckInfoList(arrayTableRelErrList);
										}
									}
									catch(Exception er)
									{
										checkExpDesc.Add("表间校核保存阶段: "+er.Message+er.TargetSite);
									}
								}
							}
						}
					}
					else
					{
						//如果没有找到校核公式
						checkAddtionDesc.Add("Tid: ("+t+") 没有找到定义的校核式");
					}
					//更改校核状态
					try
					{
						// The state is computed only after all saves, so it reflects every
						// condition that produced errors in this pass.
						string state = GetCheckState(u,c,g,t);
						UpdateCheckState(u,c,g,t,state);
					}
					catch(Exception er)
					{
						checkUpdateDesc.Add("更新校核状态阶段异常："+er.Message+er.TargetSite);
					}
				}
				// The result is read, for each checked table, from the table of that row's own
				// catalog, and filtered by the uid argument.
				Hashtable readTables = new Hashtable();
				foreach(DataRow row in dt_U.Rows)
				{
					string rc = row["Cid"].ToString();
					string rt = row["Tid"].ToString();
					// The key joins cid and tid, so rows that differ only in gid read the same
					// result table once. Example: rows (C1,G1,T1) and (C1,G2,T1) both give
					// "C1]T1".
					if(readTables.ContainsKey(rc+"]"+rt))
					{
						continue;
					}
					readTables.Add(rc+"]"+rt,null);
					string selectResultFromRptCheckInfo = "select * from [Stat_RptCheckInfo"+SqlName(rc)+"] as A where A.uid ='"+SqlValue(uid)+"' and A.tid='"+SqlValue(rt)+"'";
					// dt starts with no columns; Merge takes the schema from the first result and
					// appends the rows of later ones.
					dt.Merge(DataSource.ExecuteQuery(selectResultFromRptCheckInfo));
				}
			}
			else
			{
				checkAddtionDesc.Add("数据库中没有找到相关的记录");
			}
			hashTb.Add("checkExpDesc",checkExpDesc);
			hashTb.Add("checkAddtionDesc",checkAddtionDesc);
			hashTb.Add("checkUpdateDesc",checkUpdateDesc);
			hashTb.Add("dt",dt);
			return hashTb;
		}
		/// <summary>
		/// 删除表中相关校核的内容
		/// </summary>
		/// <param name="uid"></param>
		/// <param name="cid"></param>
		/// <param name="gid"></param>
		/// <param name="tid"></param>
		public void DeleteCheckInfo(string uid,string cid,string gid,string tid)
		{
			
			string Stat_RptCheckInfo = "Stat_RptCheckInfo"+SqlName(cid);
			string deleteFromUID = "delete from ["+Stat_RptCheckInfo+"] where uid='"+SqlValue(uid)+"' and tid='"+SqlValue(tid)+"'";
			// Removes every stored result for this uid and tid, whatever its scope or type.
			DataSource.ExecuteNonQuery(deleteFromUID);
			
		}
		/// <summary>
		/// 获取校核状态
		/// </summary>
		/// <param name="uid"></param>
		/// <param name="cid"></param>
		/// <param name="gid"></param>
		/// <param name="tid"></param>
		/// <returns></returns>
		public string GetCheckState(string uid,string cid,string gid,string tid)
		{
			// The state codes are "0" for errors both inside and between tables, "1" for errors
			// between tables only, "2" for errors inside tables only, and "3" for no errors.
			string checkState = "0";
			string Stat_RptCheckInfo = "[Stat_RptCheckInfo"+SqlName(cid)+"]";

			//查看是否有相关的信息在校核错误表中
			string selectCheckInfo = "select * from "+Stat_RptCheckInfo+" where uid='"+SqlValue(uid)+"' and tid='"+SqlValue(tid)+"'";
			DataTable dtCheckInfo = DataSource.ExecuteQuery(selectCheckInfo);
			
			if(dtCheckInfo.Rows.Count >0)
			{
				string filterTB = "checkScope = '1' or checkScope = '2' or checkScope = '3'";
				string filterNTB = "checkScope = '4'";
				// Rows are counted by scope: scopes 1 to 3 are in-table errors and scope 4 is
				// inter-table. Example: two scope-1 rows and no scope-4 rows give TBnum 2 and
				// NTBnum 0, so the state is "2". Rows with any other scope count in neither group
				// and still yield "3".
				int TBnum  = dtCheckInfo.Select(filterTB).Length;
				int NTBnum = dtCheckInfo.Select(filterNTB).Length;
				if(TBnum ==0&&NTBnum==0)
				{
					checkState = "3";//表内与表间无错误
				}
				else if(TBnum ==0&&NTBnum>0)
				{
					checkState = "1";//表内无错误，表间有错误
				}
				else if(TBnum >0&&NTBnum==0)
				{
					checkState = "2";//表内有错误，表间无错误
				}
				else
				{
					checkState = "0";//有错误
				}
			}
			else
			{
				checkState = "3"; //没有查到相应的记录，说明没有不正确的检核出现，检核状态置为3
			}
			return checkState;
			
		}
		/// <summary>
		/// 更新状态
		/// </summary>
		/// <param name="uid"></param>
		/// <param name="cid"></param>
		/// <param name="gid"></param>
		/// <param name="tid"></param>
		/// <param name="state"></param>
		public void UpdateCheckState(string uid,string cid,string gid,string tid,string state)
		{
			string Stat_RptCheckState = "[Stat_RptCheckState"+SqlName(cid)+"]";
			string updateState = "update "+Stat_RptCheckState+" set state='"+SqlValue(state)+"' where uid='"+SqlValue(uid)+"' and tid='"+SqlValue(tid)+"'";
			// This updates only an existing row, so it depends on InitCheckState having inserted
			// one for this uid and tid.
			DataSource.ExecuteNonQuery(updateState);
		}
		/// <summary>
		/// 初始化状态
		/// </summary>
		/// <param name="uid"></param>
		/// <param name="cid"></param>
		/// <param name="gid"></param>
		/// <param name="tid"></param>
		public void InitCheckState(string uid,string cid,string gid,string tid)
		{
			string Stat_RptCheckState = "[Stat_RptCheckState"+SqlName(cid)+"]";
			string selectFromCheckState = "select * from "+Stat_RptCheckState+" where uid='"+SqlValue(uid)+"' and tid ='"+SqlValue(tid)+"'";
			if(DataSource.ExecuteQuery(selectFromCheckState).Rows.Count==0)
			{
				// The positional insert supplies uid, tid and an empty state, in the table's
				// column order.
				string insertToCheckState = "insert into "+Stat_RptCheckState+" values ('"+SqlValue(uid)+"','"+SqlValue(tid)+"','')";
				DataSource.ExecuteNonQuery(insertToCheckState);
			}
			else
			{
				// An existing row has its state cleared to null until the checks finish.
				string updateState = "update "+Stat_RptCheckState+" set state=null where uid='"+SqlValue(uid)+"' and tid='"+SqlValue(tid)+"'";
				DataSource.ExecuteNonQuery(updateState);
			}
		}
		/// <summary>
		/// 存储校核结果，连接差错坐标
		/// </summary>
		/// <param name="checkErrList"></param>
		public void SaveCheckInfoList(ArrayList checkErrList)
		{
			// The list must be non-empty. Element 0 supplies uid, tid, cid, type and scope for the
			// single row written, so all entries are assumed to share them.
			RptCheckErr  checkErrorDesc = (RptCheckErr)checkErrList[0];
			string tid = checkErrorDesc.tid;
			string uid = checkErrorDesc.uid;
			string cid = checkErrorDesc.cid;
			string checkType = checkErrorDesc.checkType;
			string checkScope = checkErrorDesc.checkScope;
			string w_CheckDesc = checkErrorDesc.checkDesc;
			string Stat_RptCheckInfo = "[Stat_RptCheckInfo"+SqlName(cid)+"]";

			string w_CheckDescs = "";
			string w_CheckResultList = "";
			string w_CheckDescList = "";

			// Three '@'-separated lists are built, one slot per error for descriptions and
			// results. A description equal to the previous entry's is blanked, so "A","A","B"
			// becomes "A@@B".
			for(int i=0;i<checkErrList.Count;i++)
			{
				RptCheckErr rptErrInfo = (RptCheckErr)checkErrList[i];
				
				string wCheckDesc = rptErrInfo.checkDesc;
				if(i!=0)
				{
					RptCheckErr rptPreErrInfo = (RptCheckErr)checkErrList[i-1];
					string wPreCheckDesc = rptPreErrInfo.checkDesc;
					if(wCheckDesc == wPreCheckDesc)
					{
						wCheckDesc = "";
					}
				}
				
				w_CheckDescList += wCheckDesc +"@";
				w_CheckResultList += rptErrInfo.checkResult + "@";
				string nodeTmp = "";
				// Each cell becomes "row,col,relrid", with the node's tid added for scope "4", and
				// cells are joined by ';'. Example: cells (3,2,0) and (4,2,0) give "3,2,0;4,2,0".
				// An error with no cells adds no slot, so this list can hold fewer slots than the
				// result list.
				ArrayList checkRangeList = rptErrInfo.checkRange;
				if(checkRangeList.Count>0)
				{
					foreach(CellNode node in checkRangeList)
					{
						int w_Row = node.Row;
						int w_Col = node.Col;
						string w_Tid = node.Tid;
						int w_Relrid = node.Relrid;

						string td = "";
						if(checkScope !="4")
						{
							td = w_Row+","+w_Col+","+w_Relrid+";";
						}
						else
						{
							td = w_Row+","+w_Col+","+w_Relrid+","+w_Tid+";";
						}
						nodeTmp += td;
					}
					// The trailing ';' is dropped; the Count check guarantees at least one was
					// appended.
					nodeTmp = nodeTmp.Substring(0,nodeTmp.Length-1);
					w_CheckDescs += nodeTmp +"@";
				}
			}
			// The final '@' is trimmed. The description and result lists always have one slot per
			// entry, but the range list may be empty, which is why only it is checked first.
			w_CheckDesc = w_CheckDescList.Substring(0,w_CheckDescList.Length-1);
			string w_CheckDsc = w_CheckDescs.Length>0 ? w_CheckDescs.Substring(0,w_CheckDescs.Length-1) : "";
			string w_CheckResult = w_CheckResultList.Substring(0,w_CheckResultList.Length-1);
			Guid id = System.Guid.NewGuid();
			// The Guid goes in unescaped; its text form contains only hex digits and hyphens.
			string insertInto = "insert into "+Stat_RptCheckInfo+" (ID,UID,TID,CHECKTYPE,CHECKSCOPE,CHECKDESC,CHECKRESULT,CHECKRANGE) values ('"+id+"','"+SqlValue(uid)+"','"+SqlValue(tid)+"','"+SqlValue(checkType)+"','"+SqlValue(checkScope)+"','"+SqlValue(w_CheckDesc)+"','"+SqlValue(w_CheckResult)+"','"+SqlValue(w_CheckDsc)+"')";
			DataSource.ExecuteNonQuery(insertInto);
		}
		
		/// <summary>
		/// This builds the same single row as SaveCheckInfoList, but first removes any stored row
		/// with the same uid, tid, checkType and checkScope, so repeated saves replace the row
		/// instead of adding another. Check does not call it.
		/// </summary>
		public void SaveCheckInfoListWithDelete(ArrayList checkErrList)
		{
			RptCheckErr  checkErrorDesc = (RptCheckErr)checkErrList[0];
			string tid = checkErrorDesc.tid;
			string uid = checkErrorDesc.uid;
			string cid = checkErrorDesc.cid;
			string checkType = checkErrorDesc.checkType;
			string checkScope = checkErrorDesc.checkScope;
			string w_CheckDesc = checkErrorDesc.checkDesc;
			string Stat_RptCheckInfo = "[Stat_RptCheckInfo"+SqlName(cid)+"]";

			string w_CheckDescs = "";
			string w_CheckResultList = "";
			string w_CheckDescList = "";

			for(int i=0;i<checkErrList.Count;i++)
			{
				RptCheckErr rptErrInfo = (RptCheckErr)checkErrList[i];
				
				string wCheckDesc = rptErrInfo.checkDesc;
				if(i!=0)
				{
					RptCheckErr rptPreErrInfo = (RptCheckErr)checkErrList[i-1];
					string wPreCheckDesc = rptPreErrInfo.checkDesc;
					if(wCheckDesc == wPreCheckDesc)
					{
						wCheckDesc = "";
					}
				}
				
				w_CheckDescList += wCheckDesc +"@";
				w_CheckResultList += rptErrInfo.checkResult + "@";
				string nodeTmp = "";
				ArrayList checkRangeList = rptErrInfo.checkRange;
				if(checkRangeList.Count>0)
				{
					foreach(CellNode node in checkRangeList)
					{
						int w_Row = node.Row;
						int w_Col = node.Col;
						string w_Tid = node.Tid;
						int w_Relrid = node.Relrid;

						string td = "";
						if(checkScope !="4")
						{
							td = w_Row+","+w_Col+","+w_Relrid+";";
						}
						else
						{
							td = w_Row+","+w_Col+","+w_Relrid+","+w_Tid+";";
						}
						nodeTmp += td;
					}
					nodeTmp = nodeTmp.Substring(0,nodeTmp.Length-1);
					w_CheckDescs += nodeTmp +"@";
				}
			}
			w_CheckDesc = w_CheckDescList.Substring(0,w_CheckDescList.Length-1);
			string w_CheckDsc = w_CheckDescs.Length>0 ? w_CheckDescs.Substring(0,w_CheckDescs.Length-1) : "";
			string w_CheckResult = w_CheckResultList.Substring(0,w_CheckResultList.Length-1);
			Guid id = System.Guid.NewGuid();

			// This first holds a SELECT that tests for a matching row; the delete runs only when
			// one exists, and both branches then insert the new row.
			string deleteInto = string.Format("Select * from {0} where UID='{1}' and TID = '{2}' and checkType = '{3}' and checkscope = '{4}' ",Stat_RptCheckInfo,SqlValue(uid),SqlValue(tid),SqlValue(checkType),SqlValue(checkScope));
			if(DataSource.ExecuteQuery(deleteInto).Rows.Count>0)
			{
				deleteInto = string.Format("delete from {0} where UID='{1}' and TID = '{2}' and checkType = '{3}' and checkscope = '{4}' ",Stat_RptCheckInfo,SqlValue(uid),SqlValue(tid),SqlValue(checkType),SqlValue(checkScope));
				DataSource.ExecuteNonQuery(deleteInto);
				string insertInto = "insert into "+Stat_RptCheckInfo+" (ID,UID,TID,CHECKTYPE,CHECKSCOPE,CHECKDESC,CHECKRESULT,CHECKRANGE) values ('"+id+"','"+SqlValue(uid)+"','"+SqlValue(tid)+"','"+SqlValue(checkType)+"','"+SqlValue(checkScope)+"','"+SqlValue(w_CheckDesc)+"','"+SqlValue(w_CheckResult)+"','"+SqlValue(w_CheckDsc)+"')";
				DataSource.ExecuteNonQuery(insertInto);
			}
			else
			{
				string insertInto = "insert into "+Stat_RptCheckInfo+" (ID,UID,TID,CHECKTYPE,CHECKSCOPE,CHECKDESC,CHECKRESULT,CHECKRANGE) values ('"+id+"','"+SqlValue(uid)+"','"+SqlValue(tid)+"','"+SqlValue(checkType)+"','"+SqlValue(checkScope)+"','"+SqlValue(w_CheckDesc)+"','"+SqlValue(w_CheckResult)+"','"+SqlValue(w_CheckDsc)+"')";
				DataSource.ExecuteNonQuery(insertInto);
			}
		}

		/// <summary>
		/// SQL字符串值转义
		/// </summary>
		private static string SqlValue(string value)
		{
			// Doubling single quotes keeps a value inside its '...' literal: "a'b" becomes "a''b".
			// Null stays null, and concatenating it yields an empty string, so the filter then
			// compares against ''.
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// SQL表名片段转义
		/// </summary>
		private static string SqlName(string value)
		{
			// Doubling ']' keeps a catalog id inside a bracketed table name: cid "01" gives
			// [Stat_RptCheckInfo01], and "a]b" gives "a]]b".
			return value == null ? null : value.Replace("]", "]]");
		}
	}
}
