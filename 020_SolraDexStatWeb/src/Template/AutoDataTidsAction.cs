/*
 * Generates report data for a set of templates chosen by request parameters, then stores a status
 * message for the view. Template IDs come from an explicit Tids or Tid list, else from a Gid
 * lookup, else from a Cid lookup, each paired with a parent-template list from
 * Stat_RptTemplatesDAO. Child templates are generated first and parent templates last, each
 * through AutoData.GenByUidTidNew with the same uid, cid, pid, gid, system and node values. Pid,
 * SystemID and NodeID fall back to SysUtil values when the request leaves them empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolraDex.Stat.Data;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using Aspose.Cells;
using log4net;
using SolraDex.ezWeb.Context;
using System.Web;
using SolraDex.Stat.Web.Util;

namespace SolraDex.Stat.Web.Template
{
    class AutoDataTidsAction : SolraDex.ezWeb.Controller.Action
    {
        private ILog log = LogManager.GetLogger(typeof(AutoDataTidsAction));
        /// <summary>
        /// Both lists are reassigned on each Execute before use.
        /// </summary>
        private List<string> sonTids = new List<string>();
        private List<string> parentTids = new List<string>();
        public override ActionForward Execute(HttpRequest request, HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, ActionMapping mapping)
        {
            SolraDex.Stat.Web.Util.SysUtil sysUtil = new SolraDex.Stat.Web.Util.SysUtil();
            string result = "success";
            string tids = request["Tids"].ValueOrEmpty();
            string tid = request["Tid"].ValueOrEmpty();
            // Tids wins, and a single Tid is used only when Tids is empty.
            tids = string.IsNullOrEmpty(tids) ? tid : tids;
            string uid = request["Uid"].ValueOrEmpty();
            string cid = request["Cid"].ValueOrEmpty();
            string pid = request["Pid"].ValueOrEmpty();
            pid = string.IsNullOrEmpty(pid) ? sysUtil.CurrentPid : pid;
            string gid = request["Gid"].ValueOrEmpty();
            string systemID = request["SystemID"].ValueOrEmpty();
            systemID = string.IsNullOrEmpty(systemID) ? sysUtil.SystemID : systemID;
            string nodeID = request["NodeID"].ValueOrEmpty();
            nodeID = string.IsNullOrEmpty(nodeID) ? sysUtil.NodeID : nodeID;
            AutoData autoData = new AutoData();

            int n = 0;

            try
            {
                // A missing batch or node stops the run before any generation, while the finally
                // block still writes this message into the context. The forward is "success"
                // either way.
                if (string.IsNullOrEmpty(pid))
                {
                    result = "无法获取当前批次";
                    return mapping.FindForward("success");
                }
                if (string.IsNullOrEmpty(nodeID))
                {
                    result = "无法获取当前节点";
                    return mapping.FindForward("success");
                }
                Stat_RptTemplatesDAO dao = new Stat_RptTemplatesDAO();
                if (!string.IsNullOrEmpty(tids))
                {
                    // Explicit IDs are split on commas as written, so "A, B" yields " B" with its
                    // leading space.
                    sonTids = new List<string>(tids.Split(','));
                    parentTids = dao.GetStat_RptTemplateParentByTids(tids);
                }
                else if (!string.IsNullOrEmpty(gid))
                {
                    sonTids = dao.GetStat_RptTemplateListByUidGid(uid, gid);
                    parentTids = dao.GetStat_RptTemplateParentListByUidGid(uid, gid);
                }
                else
                {
                    sonTids = dao.GetStat_RptTemplateListByUidCid(uid, cid);
                    parentTids = dao.GetStat_RptTemplateParentListByUidCid(uid, cid);
                }

                DateTime start = DateTime.Now;
                log.Info("******************自动生成开始，用户：" + sysUtil.UserID + "******************");
                //子表
                List<string> succList = new List<string>();
                for (int i = 0; i < sonTids.Count; i++)
                {
                    // A child ID is skipped when its upper-cased form is in parentTids, so parents
                    // are never generated twice. For example, Tids "a,B" with parents ["B"]
                    // generates a here and B in the next loop, giving n = 2.
                    if (!string.IsNullOrEmpty(sonTids[i]) && !parentTids.Contains(sonTids[i].ToUpper()))
                    {
                        string tid2 = sonTids[i];

                        new AutoData().GenByUidTidNew(uid, cid, tid2, pid, gid, systemID, nodeID);
                        n++;
                    }
                }
                //父表
                for (int i = 0; i < parentTids.Count; i++)
                {
                    // Every parent is generated after all the children.
                    string tid2 = parentTids[i];

                    new AutoData().GenByUidTidNew(uid, cid, tid2, pid, gid, systemID, nodeID);
                    n++;
                }
                log.Info("******************自动生成结束，报表" + n + "（个），总耗时" + (DateTime.Now - start).TotalSeconds + "（秒）******************\r\n");

            }
            catch (Exception e)
            {
                // A failure stops the remaining templates, and the exception message replaces the
                // result shown to the user.
                log.Error(e);
                result = e.Message;
            }
            finally
            {
                // This also runs on the early returns, so the view always receives a result.
                form.Ctx.Put("result", result);
            }
            return mapping.FindForward("success");
        }
        public static void genByUidTidNewFunc(object obj)
        {
            // Expects at least seven strings, ordered uid, cid, tid, pid, gid, systemID, nodeID.
            string[] arrs = (string[])obj;
            new AutoData().GenByUidTidNew(arrs[0], arrs[1], arrs[2], arrs[3], arrs[4], arrs[5], arrs[6]);
        }


    }

}
