/*
 * Collects report data for one or more tid values and then starts a background total
 * synchronisation. Execute gathers the keys and reads two option flags from the request. It gets
 * the unit scope and its SQL from SysUtil and Collect.Common, then calls Common.Collect once per
 * tid; when several tids are given, it resolves gid from Stat_RptTemplates. When data is
 * collected, each tid also gets a new thread running SaveAction.ThreadWithState.SynTotalTemplate,
 * which is started and not waited on. Errors end the run and are reported through form.Ctx.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Data;
using System.Text.RegularExpressions;
using System.Threading;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Stat.Data;
using SolraDex.Stat.Web.Util;
using SolraDex.Stat.Web.MeldaLin.Collect;
using log4net;

namespace SolraDex.Stat.Web.MeldaLin
{
    class CollectAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Receives the exception of a failed collection before it is turned into the result text.
        /// </summary>
        ILog logger = LogManager.GetLogger(typeof(CollectAction));

        /**
        * 构造一个CollectAction.
        */
        public CollectAction() { }

        /**
         * 汇总
         */
        public override ActionForward Execute(HttpRequest request,
                 HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string rst = "success";
            string uid = Util.WebUtil.GetWebPara(request,form,"uid");
            string cid = Util.WebUtil.GetWebPara(request, form, "cid");
            string gid = Util.WebUtil.GetWebPara(request, form, "gid");
            string tid = Util.WebUtil.GetWebPara(request, form, "tid");
            string SystemID = new SysUtil().SystemID;
            string NodeID = new SysUtil().NodeID;
            // Appending an empty string turns a missing session value into "".
            string curPid = HttpContext.Current.Session["CurrentPid"] + "";
            bool isCollectPostil=true; // 导入批注标示，默认为导入
            // A missing or empty value keeps the default true. Only the exact text "true" keeps it
            // true, so "false", "True" or "0" all turn it off.
            if ((request["isCollectPostil"] ?? "") != "")
            {
                if (request["isCollectPostil"] == "true")
                {
                    isCollectPostil = true;
                }
                else
                {
                    isCollectPostil = false;
                }
            }

            // Parsed the same way as isCollectPostil.
            bool isCollectData = true; //导入数据标示，默认为导入
            if ((request["isCollectData"] ?? "") != "")
            {
                if (request["isCollectData"] == "true")
                {
                    isCollectData = true;
                }
                else
                {
                    isCollectData = false;
                }
            }

            bool isZD = false;
            // Only this exact SystemID sets isZD; every other value leaves it false.
            if (SystemID == "3002")
            {
                isZD = true;
            }

            // Never changed in this method, so Common.Collect always receives true here.
            bool JbImportFile = true;//，true是设备管理模块文件导入（.cnf），false其他模块文件导入（.xls）
            try
            {
                bool AllUnit = SysUtil.IsCollectAllUnit(cid); //取得导入时是否全部导入
                bool AllState = SysUtil.IsCollectAllState(cid);//取得导入时是否全部导入
                string HiberName = Collect.Common.GetHiberName(uid); //取得本单位的HiberName

                // Built once and reused for every tid in the loop below.
                string UnitSql = Collect.Common.GetUnitSql(AllUnit, AllState, uid, HiberName); //取得导入时本单位或本单位的下属单位
                string tblName = "[Stat_RptData{0}]";
                // For cid 7 this gives [Stat_RptData7]. Closing brackets are doubled so the name
                // stays bracketed.
                tblName = string.Format(tblName, cid.Replace("]", "]]"));//对应的数据表明
                // 导入多张表时
                if ((tid != "" && gid == "") || tid.IndexOf(",") >= 0)
                {
                    // Taken when tid is given without gid, or when tid lists several values. For
                    // example, "3,,4," splits into 3, empty, 4 and empty, and the empty entries
                    // are skipped.
                    string[] aryTid = tid.Split(',');
                    foreach (string id in aryTid)
                    {
                        if (id != "")
                        {
                            // gid is looked up for each tid. A tid with no template row is skipped
                            // without error, and only the first row's Gid is used.
                            string gidSql = "Select distinct Gid From Stat_RptTemplates Where tid='" + id.Replace("'", "''") + "'";
                            DataTable dt = DataSource.ExecuteQuery(gidSql);
                            if (dt.Rows.Count > 0)
                            {
                                // Overwrites the request's gid for this iteration and all later
                                // ones.
                                gid = dt.Rows[0][0].ToString();
                                Common.Collect(uid, cid, gid, id, tblName, UnitSql, isCollectPostil, isZD, JbImportFile, isCollectData);
                                if (isCollectData && id!="")
                                {
                                    SaveAction.ThreadWithState tws = new SaveAction.ThreadWithState(SystemID, NodeID, uid, cid, gid, id, curPid);
                                    // The thread may still be running after this method returns,
                                    // and its outcome is not reported back; a failure to start it
                                    // is ignored.
                                    Thread newThread = new Thread(new ThreadStart(tws.SynTotalTemplate));
                                    try
                                    {
                                        newThread.Start();
                                    }
                                    catch (Exception)
                                    {
                                        
                                    }
                                }
                            }
                        }
                    }

                }//  一张表时
                else
                {
                    // A single tid, possibly empty, is collected with the gid from the request.
                    Common.Collect(uid, cid, gid, tid, tblName, UnitSql, isCollectPostil, isZD, JbImportFile, isCollectData);
                    // No sync thread is started for an empty tid.
                    if (isCollectData && tid != "")
                    {
                        SaveAction.ThreadWithState tws = new SaveAction.ThreadWithState(SystemID, NodeID, uid, cid, gid, tid, curPid);
                        Thread newThread = new Thread(new ThreadStart(tws.SynTotalTemplate));
                        try
                        {
                            newThread.Start();
                        }
                        catch(Exception)
                        {
                            
                        }
                    }
                }
                
            }
            catch (Exception ex)
            {
               
              // An exception on any tid stops the remaining tids. Tids already processed are not
              // revisited, and their threads keep running.
              logger.Error(ex);
                form.Ctx.Put("error", ex);
                string tmp = "failed" + ex.Message;
                // Only CR-LF pairs are removed: "failedTimeout\r\nat X" becomes "failedTimeoutat
                // X", while a lone newline stays.
                rst = System.Text.RegularExpressions.Regex.Replace(tmp, @"\r\n", ""); //去除换行符
            }
            finally
            {
                // Runs on both paths, so the view always finds a result.
                form.Ctx.Put("result", rst);
            }
            // The forward name is the same on failure; callers learn the outcome from the result
            // value.
            return mapping.FindForward("success");
        }


        
    }
}
