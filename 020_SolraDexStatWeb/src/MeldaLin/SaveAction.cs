/*
 * Saves one report's cells, posted as an XML body, and then recomputes the values that depend on
 * them. Execute deletes the existing data and comment rows for the uid and tid, has CommonDAO
 * write the posted XML, and removes the rows that match Stat_CellMerge. It then runs
 * ComUtil.Compute and starts a background thread that rebuilds each parent total template. The
 * result "success" or "failed" goes into the form context for the view.
 */
using System;
using System.Data;
using System.Web;
using System.Xml;
using SolraDex.ezWeb.Action;
using SolraDex.Stat.Data;
using SolraDex.Stat.Web.Util;
using SolraDex.ezWeb;
using SolraDex.Stat.Web.Template;
using System.Threading;
using System.Collections;
using SolraDex.Stat.Web.Check;
using NVelocity;
using NVelocity.Context;
using NVelocity.App;
using SolraDex.ezWeb.Controller;
namespace SolraDex.Stat.Web.MeldaLin
{
    /// <summary>
    /// SaveAction 的摘要说明。
    /// </summary>
    internal class SaveAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            System.Xml.XmlDocument dsx = new XmlDocument();

            // A body that is not XML throws here, outside the try below, so it never becomes a
            // "failed" result.
            dsx.Load(request.InputStream);

            string uid = string.Empty;
            if ((request["uid"] ?? "") != "")
            {
                uid = request["uid"].ToString();
            }
            string cid = string.Empty;
            if ((request["cid"] ?? "") != "")
            {
                cid = request["cid"].ToString();
            }
            string gid = string.Empty;
            if ((request["gid"] ?? "") != "")
            {
                gid = request["gid"].ToString();
            }
            string tid = string.Empty;
            if ((request["tid"] ?? "") != "")
            {
                tid = request["tid"].ToString();
            }
            string localNodeID = new SysUtil().NodeID;
            string userID = new SysUtil().UserID;
            string systemid = new SysUtil().SystemID;

            // Quotes are doubled for values placed in literals, and brackets are doubled for cid
            // because it becomes part of bracketed table names.
            string safeUid = uid.Replace("'", "''");
            string safeTid = tid.Replace("'", "''");
            string safeCid = cid.Replace("]", "]]");
            string tablename = "[Stat_RptData" + safeCid + "]";
            string commentname = "[Stat_RptComment" + safeCid + "]";
            CommonDAO dao = new CommonDAO();
            string Condition = "Uid ='" + safeUid + "' and Tid='" + safeTid + "'";
            string sql = "delete from " + tablename + " where " + Condition;
            string sql2 = "delete from " + commentname + " where " + Condition;
            //需要把关联表中面积数据删除，否则合并计算时值为重复加到一起
            string sql4 = "delete d from " + tablename + " d inner join Stat_CellMerge c  " +
                          "on d.tid =c.tid and d.relrid=c.relrid and d.ColId=c.ColId and d.RowId=c.RowId   where Uid ='" + safeUid + "' and d.Tid='" + safeTid + "'";
            // The old rows are deleted before SaveByXml writes the new ones, so a save replaces
            // the report's data instead of adding to it.
            try
            {
                dao.DeleteBySQL(sql);
                dao.DeleteBySQL(sql2);
                dao.SaveByXml(dsx, uid, cid, tid);
                //需要把关联表中面积数据删除，否则合并计算时值为重复加到一起
                dao.DeleteBySQL(sql4);
                string strUserInfo = SysUtil.GetUserInfo(systemid, localNodeID, userID);
                string strControlInfo = SysUtil.GetControlInfo("T", uid, cid, gid, tid);
                string strLogMsg = strUserInfo + "针对" + strControlInfo + "执行保存数据操作成功";
                ComUtil cu = new ComUtil();
                Hashtable errorcells = new Hashtable();
                //计算关联计算公式
                errorcells = cu.Compute("", uid, cid, gid, tid);
                // The session is read on the request thread and handed to ThreadWithState, because
                // the background thread only sees the values copied into it.
                string pid = System.Web.HttpContext.Current.Session["CurrentPid"] + "";
                ThreadWithState tws = new ThreadWithState(systemid, localNodeID, uid, cid, gid, tid, pid);
                // The response does not wait for this thread. Its failures are swallowed inside
                // SynTotalTemplate and never reach the result put below.
                Thread tw = new Thread(new ThreadStart(tws.SynTotalTemplate));
                try
                {
                    tw.Start();
                }
                catch (System.Exception ex)
                {

                }
                // The log entry is written only after the save, the delete and the compute have
                // all succeeded.
                SysUtil.log(strLogMsg);

                form.Ctx.Put("result", "success");               
            }
            catch (System.Exception e)
            {
                form.Ctx.Put("result", "failed");
                form.Ctx.Put("SaveException", e.Message);

            }
            return mapping.FindForward("success");
        }

        /// <summary>
        /// 多线程类
        /// </summary>
        public class ThreadWithState
        {
            /// <summary>
            /// These are copies of the request and session values, and they are the only input
            /// SynTotalTemplate reads.
            /// </summary>
            private string SystemID;
            private string NodeID;
            private string PUID;
            private string PCID;
            private string PGID;
            private string PTID;
            private string PPID;

            public ThreadWithState(string systemid, string nodeid,
                string uid, string cid, string gid, string tid, string pid)
            {
                SystemID = systemid;
                NodeID = nodeid;
                PUID = uid;
                PCID = cid;
                PGID = gid;
                PTID = tid;
                PPID = pid;
            }

            /// <summary>
            /// 同步合计
            /// </summary>
            public void SynTotalTemplate()
            {
                // Any exception ends the work silently, and the parent templates not yet processed
                // are skipped.
                try
                {
                // Each distinct non-empty ParentTid of this cid and tid is a total template. For
                // each one, the unit's old rows are deleted and AutoData.GenByUidTid then
                // regenerates them.
                string sql = "select distinct ParentTid as ptid from " +
                    "Stat_RptCatalogTid where cid='{0}' and " +
                    "tid='{1}' and isnull(convert(nvarchar(36),ParentTid),'')" +
                    "<>''";
                sql = string.Format(sql, (PCID + "").Replace("'", "''"), (PTID + "").Replace("'", "''"));
                DataTable dt = DataSource.ExecuteQuery(sql);
                if (dt.Rows.Count > 0)
                {
                    AutoData ad = new AutoData();
                    foreach (DataRow dr in dt.Rows)
                    {
                        string ptid = dr["ptid"] + "";
                        //删除本级合计模板
                        string sql1 = "delete from [stat_rptdata{0}] where " +
                            "tid='{1}' and uid='{2}'";
                        // The cid is bracket-escaped for the table name, and ptid and uid are
                        // quote-escaped for the literals.
                        sql1 = string.Format(sql1, (PCID + "").Replace("]", "]]"), ptid.Replace("'", "''"), (PUID + "").Replace("'", "''"));
                        DataSource.ExecuteNonQuery(sql1);

                        //触发生成
                        string msg = ad.GenByUidTid(SystemID, NodeID, PUID,
                            PCID, ptid, PPID, PGID);
                    }
                }
                }
                catch (System.Exception)
                {
                }
            }
        }
    }
}
