/*
 * Re-runs the stored checks for the units and templates listed in paraList and passes the saved
 * results to the view. Each ';' entry names a unit, period, catalog, template and check scope. For
 * each entry, Execute loads the template's area, display-area and merged-cell tables and expands
 * the unit into the units returned by GetChildUnit. Every matching check condition then runs
 * through CheckDao for each of those units. Results are saved with CheckUtil, the entries that
 * produced them are rebuilt into outputParalist, and check errors collect in ExpDesc instead of
 * stopping the run.
 */
using SolraDex.ezWeb.Controller;
using System;
using System.Collections.Generic;
using System.Web;
using SolraDex.ezWeb.Action;
using System.Data;
using System.Data.SqlClient;
using SolraDex.Stat.Data;
using System.Collections;
using SolraDex.Stat.Web.Check;
using SolraDex.Stat.Web.MeldaLin.Collect;
using SolraDex.Stat.Web.Util;
using NVelocity.Context;
using SolraDex.DXA.Adapter.StatDataManage;
using ICSharpCode.SharpZipLib.Zip;

namespace SolraDex.Stat.Web.MeldaLin
{
    class ReverseAction : global::SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            CheckUtil checkUtil = new CheckUtil();
            ArrayList checkList = new ArrayList();
            string SystemID=new SysUtil().SystemID;
            List<string> ExpDesc=new List<string>();
            List<string> childUlist = new List<string>();
            //校核反显参数
            string paraList = WebUtil.GetWebPara(request, form, "paraList");
            // Every entry must hold at least five comma fields, unit, period, catalog, template
            // and scope, for example u1,p1,c1,t1,1.
            string[] p = paraList.Split(';');
            string outputParalist = "";
            foreach (string arg in p)
            {
                string[] param = arg.Split(',');
                string unitID=param[0].Replace("'", "''");
                // Pid is also escaped for ] because it is placed inside the bracketed table name
                // [stat_RptCheckInfo{Pid}] below.
                string Pid = param[1].Replace("'", "''").Replace("]", "]]");
                string Cid=param[2].Replace("'", "''");
                string tID= param[3].Replace("'", "''");
                int checkScope = Convert.ToInt32(param[4]);//是当前校核还是全校

                DataTable dtArea=new DataTable();
                DataTable dtAreaDisplay = new DataTable();
                DataTable dtCellMerge = new DataTable();

                string strSql="select * from Stat_RptAreaDfn where tid='"+tID+"'";
                // A failed query leaves the table empty, and the checks still run with it.
                try
                {
                    dtArea = DataSource.ExecuteQuery(strSql);//取得表区域
                }
                catch
                {
                }

                strSql = "select * from Stat_RptAreaDfnDisplay where tid='" + tID + "'";
                try
                {
                    dtAreaDisplay = DataSource.ExecuteQuery(strSql); //显示区
                }
                catch
                {
                }


                strSql = "select * from stat_cellmerge where tid='"+tID+"'";
                try
                {
                    dtCellMerge = DataSource.ExecuteQuery(strSql);   //获得合并单元格的情况
                }
                catch
                {
                }
                //得到所有地区编码
                childUlist = GetChildUnit(unitID, SystemID, Pid);
                foreach (string childUnit in childUlist)
                {
                    //获取校核条件
                    string strSqlCheck = string.Format("Select * from Stat_rptcheckcdt where Tid = '{0}' And CheckScope = '{1}'", tID, checkScope);
                    DataTable dtCheck = DataSource.ExecuteQuery(strSqlCheck);
                    if (dtCheck.Rows.Count > 0)
                    {
                        CheckDao checkDao = new CheckDao();
                        foreach (DataRow dr in dtCheck.Rows)
                        {
                            // Scope 1 runs RowCheck, 2 ColCheck and 3 RowColCheck; any other value
                            // runs TableRelCheck. All four take the same arguments.
                            RptCheckCdt checkCondition = new RptCheckCdt();
                            checkCondition.checkScope = Convert.ToInt32(dr["checkScope"]);
                            checkCondition.checkType = Convert.ToInt32(dr["checkType"]);

                            checkCondition.checkDsc = dr["checkDsc"] + "";
                            checkCondition.checkCdt = dr["checkCdt"] + "";

                            //行校核
                            if (checkScope == 1)
                            {
                                try
                                {
                                    // Only a non-empty result is saved and reported. The saved
                                    // rows are then read back from the period's own
                                    // stat_RptCheckInfo table for this unit, template and scope.
                                    ArrayList rtList = checkDao.RowCheck(checkCondition, childUnit, Pid, Cid, tID, dtArea, dtAreaDisplay, dtCellMerge);
                                    if (rtList.Count > 0)
                                    {
                                        //保存校核信息
                                        checkUtil.SaveCheckInfoListWithDelete(rtList);
                                        // Each append adds ;unit,pid,cid,tid,scope, so the string
                                        // always starts with a semicolon, which is cut before
                                        // output.
                                        outputParalist = string.Format("{0};{1},{2},{3},{4},{5}", outputParalist, childUnit, Pid, Cid, tID, checkCondition.checkScope);
                                        // One table is added per condition that produced results,
                                        // so a unit with several such conditions appears several
                                        // times in checkList.
                                        checkList.Add(DataSource.ExecuteQuery(string.Format("Select * from [stat_RptCheckInfo{0}] where Uid='{1}' and Tid = '{2}' and checkScope='{3}'",Pid, childUnit,tID,checkCondition.checkScope)));
                                    }
                                }
                                catch (Exception ee)
                                {
                                    // The message and stack trace are kept, and the loop moves on
                                    // to the next condition.
                                    ExpDesc.Add("行校核错误： " + ee.Message + ee.StackTrace);
                                }
                            }
                            else if (checkScope == 2)//列
                            {
                                try
                                {
                                    ArrayList rtList = checkDao.ColCheck(checkCondition, childUnit, Pid, Cid, tID, dtArea, dtAreaDisplay, dtCellMerge);
                                    if (rtList.Count > 0)
                                    {
                                        //保存校核信息
                                        checkUtil.SaveCheckInfoListWithDelete(rtList);
                                        outputParalist = string.Format("{0};{1},{2},{3},{4},{5}", outputParalist, childUnit, Pid, Cid, tID, checkCondition.checkScope);
                                        checkList.Add(DataSource.ExecuteQuery(string.Format("Select * from [stat_RptCheckInfo{0}] where Uid='{1}' and Tid = '{2}' and checkScope='{3}'", Pid, childUnit, tID, checkCondition.checkScope)));
                                    }
                                }
                                catch (Exception ee)
                                {
                                    ExpDesc.Add("列校核错误: " + ee.Message + ee.StackTrace);
                                }
                            }
                            //行列
                            else if (checkScope == 3)
                            {
                                try
                                {
                                    ArrayList rtList = checkDao.RowColCheck(checkCondition, childUnit, Pid, Cid, tID, dtArea, dtAreaDisplay, dtCellMerge);
                                    if (rtList.Count > 0)
                                    {
                                        //保存校核信息
                                        checkUtil.SaveCheckInfoListWithDelete(rtList);
                                        outputParalist = string.Format("{0};{1},{2},{3},{4},{5}", outputParalist, childUnit, Pid, Cid, tID, checkCondition.checkScope);
                                        checkList.Add(DataSource.ExecuteQuery(string.Format("Select * from [stat_RptCheckInfo{0}] where Uid='{1}' and Tid = '{2}' and checkScope='{3}'", Pid, childUnit, tID, checkCondition.checkScope)));
                                    }
                                }
                                catch (Exception ee)
                                {
                                    ExpDesc.Add("行列校核错误: " + ee.Message + ee.StackTrace);
                                }
                            }
                            else //表间
                            {
                                try
                                {
                                    ArrayList rtList = checkDao.TableRelCheck(checkCondition, childUnit, Pid, Cid, tID, dtArea, dtAreaDisplay, dtCellMerge);
                                    if (rtList.Count > 0)
                                    {
                                        //保存校核信息
                                        checkUtil.SaveCheckInfoListWithDelete(rtList);
                                        outputParalist = string.Format("{0};{1},{2},{3},{4},{5}", outputParalist, childUnit, Pid, Cid, tID, checkCondition.checkScope);
                                        checkList.Add(DataSource.ExecuteQuery(string.Format("Select * from [stat_RptCheckInfo{0}] where Uid='{1}' and Tid = '{2}' and checkScope='{3}'", Pid, childUnit, tID, checkCondition.checkScope)));
                                    }
                                }
                                catch (Exception ee)
                                {
                                    ExpDesc.Add("表间校核错误: " + ee.Message + ee.StackTrace);
                                }
                            }

                        }
                    }
                }
            }

            if (ExpDesc.Count > 0)
            {
                form.Ctx.Put("ExpDesc", ExpDesc);
            }
            if (outputParalist != "")
            {
                // Drops the leading semicolon: ;u1,p1,c1,t1,1;u2,p1,c1,t1,1 becomes
                // u1,p1,c1,t1,1;u2,p1,c1,t1,1.
                outputParalist = outputParalist.Substring(1);
                form.Ctx.Put("outputParalist", outputParalist);
            }
            // childUlist and checkList are always set, and are empty when nothing ran.
            form.Ctx.Put("childUlist", childUlist);
            form.Ctx.Put("checkList", checkList);
            form.Ctx.Put("systemID", SystemID);

            return mapping.FindForward("success");
        }

        /// <summary>
        /// Lists the units to check under parentUid. SysUtil flags decide whether all units and all
        /// states are collected, and Common builds the unit query for the parent's hierarchy. The
        /// Uid values are read through Stat_RptUnits in the order returned; no match gives an empty
        /// list.
        /// </summary>
        private List<string> GetChildUnit(string parentUid, string SystemID, string Cid)
        {
            List<string> childUIDList = new List<string>();

            string sql="";
            DataTable dt = null;
  
            bool IsAllCollectUnit = SysUtil.IsCollectAllUnit(Cid); //根据需求判断是否全部归集
            bool IsAllCollectState = SysUtil.IsCollectAllState(Cid); //根据需求判断是否全部归集

                string HiberaName = Common.GetHiberName(parentUid);//获取树名

                string SelectSql =Common.GetUnitSql(IsAllCollectUnit, IsAllCollectState, parentUid, HiberaName);//得到查询地区的sql

                sql = string.Format("Select Uid From Stat_RptUnits Where Uid in ({0}) ", SelectSql);
                dt = DataSource.ExecuteQuery(sql);

            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // The first column is Uid, the only column selected above.
                    childUIDList.Add(dr[0].ToString());
                }
            }
            return childUIDList;
        }
    }

}
