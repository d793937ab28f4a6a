/*
 * Runs every defined check condition for each pairing of the comma-separated unit ids and report
 * ids, then collects the saved check results for the view. For each pair, the relate row found by
 * GetOne supplies the unit, year, gid and tid used by everything after it. The old check info is
 * cleared and the state reset before the checks run, so the recomputed state reflects only this
 * run. Each condition's failure is recorded and does not stop the remaining conditions or pairs.
 */
using System;
using System.Web;
using System.Collections;
using System.Data;
using System.Data.SqlClient;

using SolraDex.ezWeb;
using SolraDex.Stat.Data;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using NVelocity.Context;
using SolraDex.Stat.Web.Util;
using SolraDex.Stat.Web.DingZhi;

namespace SolraDex.Stat.Web.MeldaLin
{
	class MutiCheckAction:Action
	{
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			CheckUtil util = new CheckUtil();
			string systemID = System.Web.HttpContext.Current.Session["SYSTEM_ID"]+"";
			string uidList = "";
			string tidList = "";
			string cid	= "";
			bool editable = true;

			uidList = WebUtil.GetWebPara(request,form,"uidlist");
			tidList = WebUtil.GetWebPara(request,form,"tidlist");
			if((request["editable"]??"")!=""){
				editable = ( WebUtil.GetWebPara(request,form,"editable")=="true" )?true:false;
			}

			ArrayList cl = new ArrayList();
			// An empty list splits into one empty id, which GetOne resolves only if such a relate
			// row exists.
			string[] tuidList = uidList.Split(',');
			string[] ttidList = tidList.Split(',');
			cid = WebUtil.GetWebPara(request,form,"cid");

			ArrayList ErrCheckDesc = new ArrayList();
			ArrayList ErrorDescription = new ArrayList();

			foreach(string us in tuidList){
				foreach(string ts in ttidList){
					// Pairs without exactly one relate row are skipped silently.
					RptNode myNode = GetOne(us,ts);
					if(myNode==null)
						continue;
					string uid = myNode.UID;
					string reptid = myNode.CID; //报表年度
                    string gid = myNode.GID;
                    string tid = myNode.TID;
					// cid ends up holding the year of the last matched pair, and that is the value
					// shown in the view.
					cid = reptid;
					
					string sql_selecret = "select * from Stat_RptCheckCdt where tid='"+tid+"'";
					DataTable dt = DataSource.ExecuteQuery(sql_selecret);

					CheckDao cd = new CheckDao();
                 
					// Deleting and then re-initialising the check state before running any
					// condition keeps results from earlier runs out of the state computed below.
					util.DeleteCheckInfo(uid,reptid, gid, tid);
					util.InitCheckState(uid,reptid, gid, tid);

					if(dt.Rows.Count>0){
						// Data and check-info tables are per year, so the table name is built from
						// reptid. A reptid of "2015" reads [Stat_RptData2015].
						string sqlStr = "select count(*) from [Stat_RptData"+reptid+"] where uid='"+uid+"' and tid='"+tid+"'";
						int count  = Convert.ToInt32(DataSource.ExecuteScalar(sqlStr));
						// With no data rows for this unit and report, no condition runs, but the
						// state is still recomputed from the cleared info.
						if(count>0){
                            DataTable dt_AreaDfn = new DataTable();
                            DataTable dt_AreaDfn_Dispay = new DataTable();
                            DataTable dt_CellMerge = new DataTable();
                            string sqlrptr = "select * from Stat_RptAreaDfn where tid='" + tid + "'";
                            // A failing lookup leaves an empty table, and the checks still run
                            // with it.
                            try
                            {
                                dt_AreaDfn = DataSource.ExecuteQuery(sqlrptr);
                            }
                            catch
                            {
                            }
                            sqlrptr = "select * from Stat_RptAreaDfnDisplay where tid='" + tid + "'";
                            try
                            {
                                dt_AreaDfn_Dispay = DataSource.ExecuteQuery(sqlrptr);
                            }
                            catch
                            {
                            }
                            sqlrptr = "select * from stat_cellmerge where tid='" + tid + "'";
                            try
                            {
                                dt_CellMerge = DataSource.ExecuteQuery(sqlrptr);
                            }
                            catch
                            {
                            }
							foreach(DataRow dr in dt.Rows){
								RptCheckCdt rcc = new RptCheckCdt();
								rcc.checkScope = Convert.ToInt32(dr["checkScope"]);
								rcc.checkType = Convert.ToInt32(dr["checkType"]);
								rcc.checkDsc = dr["checkDsc"]+"";
								rcc.checkCdt = dr["checkCdt"]+"";		
			
								ArrayList cktmp = new ArrayList();
								ArrayList cktmp2 = new ArrayList();
								ArrayList cktmp3 = new ArrayList();
								ArrayList cktmp4 = new ArrayList();

								// checkScope 1 dispatches to RowCheck, 2 to ColCheck, 3 to
								// RowColCheck, and any other value to TableRelCheck. Non-empty
								// results are saved at once.
								if(rcc.checkScope==1){
									try{
                                        cktmp = cd.RowCheck(rcc, uid, reptid, gid, tid, dt_AreaDfn, dt_AreaDfn_Dispay, dt_CellMerge);
										if(cktmp.Count>0){
											util.SaveCheckInfoList(cktmp);
										}
									}
									catch(Exception ex){
                                        // The message and stack trace are kept for the view, and
                                        // the loop moves on to the next condition.
                                        ErrorDescription.Add("行校核错误： " + ex.Message + ex.StackTrace);
									}
								}
								else if(rcc.checkScope==2){
									try{
                                        cktmp2 = cd.ColCheck(rcc, uid, reptid, gid, tid, dt_AreaDfn, dt_AreaDfn_Dispay, dt_CellMerge);
										if(cktmp2.Count>0){
											util.SaveCheckInfoList(cktmp2);
										}
									}
									catch(Exception ex){
                                        ErrorDescription.Add("列校核错误: " + ex.Message + ex.StackTrace);
									}
								}
								else if(rcc.checkScope==3){
									try{
                                        cktmp3 = cd.RowColCheck(rcc, uid, reptid, gid, tid, dt_AreaDfn, dt_AreaDfn_Dispay, dt_CellMerge);
										if(cktmp3.Count>0){
											util.SaveCheckInfoList(cktmp3);
										}
									}
									catch(Exception ex){
                                        ErrorDescription.Add("行列校核错误: " + ex.Message + ex.StackTrace);
									}
								}
								else{
									try{
                                        cktmp4 = cd.TableRelCheck(rcc, uid, reptid, gid, tid, dt_AreaDfn, dt_AreaDfn_Dispay, dt_CellMerge);
										if(cktmp4.Count>0){
											util.SaveCheckInfoList(cktmp4);
										}
									}
									catch(Exception ex){
                                        ErrorDescription.Add("表间校核错误: " + ex.Message + ex.StackTrace);
									}
								}
							}

						}
					}
					else{
						// A report with no defined conditions is noted with its tid and otherwise
						// treated like a checked report with no findings.
						ErrCheckDesc.Add("Tid: (" + tid + ") 没有找到定义的校核式");
					}

					// The final state is derived from the info just saved and then written back.
					string csf = util.GetCheckState(uid,reptid, gid, tid);
					util.UpdateCheckState(uid,reptid, gid, tid,csf);

					string sql = "select * from [Stat_RptCheckInfo"+reptid+"]  where uid='"+uid+"' and tid='"+tid+"'";
					DataTable dtInfo = DataSource.ExecuteQuery(sql);
					// Only pairs that produced check info add a table to the list.
					if(dtInfo.Rows.Count>0){
						cl.Add(dtInfo);
					}
				}
			}

			AbstractContext context = (AbstractContext)form.Ctx;
			context.Put("editable",editable);

			context.Put("_uid",uidList);
			context.Put("_tid",tidList);
			context.Put("_cid",cid);

			// "M" tells the view that the results cover several reports.
			context.Put("Type","M");	

			context.Put("systemID",systemID);	

			context.Put("checkList",cl);
			context.Put("ErrorDescription",ErrorDescription);
			return mapping.FindForward("success");
		}


		/// <summary>
		/// Looks up the relate row for a unit and report, doubling single quotes in both ids. It
		/// returns null unless exactly one row matches, so duplicate rows make a pair invisible to
		/// the checks.
		/// </summary>
		private RptNode GetOne(string uid, string tid)
		{
			RptNode node = new RptNode();
			string sql = "select uid,cid,gid,tid from Stat_RptUnitRptRelate where uid='"+uid.Replace("'","''")+"' and tid='"+tid.Replace("'","''")+"'";
			DataTable dt = DataSource.ExecuteQuery(sql);
			if(dt.Rows.Count==1)
			{
				node.UID = dt.Rows[0]["uid"].ToString();
				node.CID = dt.Rows[0]["cid"].ToString();
				node.GID = dt.Rows[0]["gid"].ToString();
				node.TID = dt.Rows[0]["tid"].ToString();
			}
			else
			{
				node = null;
			}
			return node;
		}
	}
}
