/*
 * Clears stored report data for an HTTP request. Execute reads uid, cid, gid, tid and type from
 * the request. It selects the matching rows of Stat_RptUnitRptRelate with a WHERE clause that adds
 * one key for each step from type C to G to T, and passes that query to Delete. For every selected
 * row, Delete removes that row's Uid and Tid entries from five tables whose names end in the
 * request's cid. The outcome text goes into form.Ctx under "result", and the forward is always
 * "success".
 */
using System.Web;
using System.Web.UI;
using System.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Stat.Data;
using SolraDex.Stat.Web.Util;
using System.Xml.Xsl;
using System;

namespace SolraDex.Stat.Web.MeldaLin
{
    /// <summary>
    /// ClearAction
    /// </summary>
    class ClearAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// 构造一个ClearAction.
        /// </summary>
        public ClearAction()
        {

        }
        /// <summary>
        /// Implementation of Action method, which will call the handler managed custom business logic.
        /// </summary>
        public override ActionForward Execute(HttpRequest request,
            HttpResponse response,
            ActionForm form, ActionMapping mapping)
        {
            // Stays "success" unless a step in the try block throws; then it holds the exception
            // message.
            string rst = "success";
            string SystemID = new SysUtil().SystemID;
            string NodeID = new SysUtil().NodeID;
            string userID = new SysUtil().UserID;
            string uid = string.Empty;
            string cid = string.Empty;
            string gid = string.Empty;
            string tid = string.Empty;
            string type = string.Empty;
            uid = request["uid"] ?? "";
            cid = request["cid"] ?? "";
            gid = request["gid"] ?? "";
            tid = request["tid"] ?? "";
            type = (request["type"] ?? "");
            // An empty or missing type skips all work and still reports success.
            if (type != "")
            {
                string sql = "Select * from Stat_RptUnitRptRelate ";
                string UserInfo = SysUtil.GetUserInfo(SystemID, NodeID, userID);
                CommonDAO cdao = new CommonDAO();
                try
                {
                    string cName = "";
                    if (type == "C")
                    {
                        // For type "G" with uid A, cid 5 and gid 2, the query becomes Select *
                        // from Stat_RptUnitRptRelate where Uid='A' and Cid='5' and Gid = '2'; type
                        // "T" adds Tid in the same way.
                        sql += "where Uid='{0}' and Cid='{1}'";
                        // Single quotes are doubled so that each value stays inside its quoted
                        // literal.
                        sql = string.Format(sql, uid.Replace("'", "''"), cid.Replace("'", "''"));
                        cName = SysUtil.GetControlInfo(type, uid, cid, "", "");

                        Delete(sql, cid);

                    }
                    else if (type == "G")
                    {
                        sql += "where Uid='{0}' and Cid='{1}' and Gid = '{2}'";
                        sql = string.Format(sql, uid.Replace("'", "''"), cid.Replace("'", "''"), gid.Replace("'", "''"));
                        cName = SysUtil.GetControlInfo(type, uid, cid, gid, "");
                        Delete(sql, cid);
                    }
                    else if (type == "T")
                    {
                        sql += "where Uid='{0}' and Cid='{1}' and Gid = '{2}' and Tid='{3}'";
                        sql = string.Format(sql, uid.Replace("'", "''"), cid.Replace("'", "''"), gid.Replace("'", "''"), tid.Replace("'", "''"));
                        cName = SysUtil.GetControlInfo(type, uid, cid, gid, tid);
                        Delete(sql, cid);
                    }
                    else if (type == "U")
                    {
                    }
                    // Reached for every type. Type "U" and unknown values delete nothing, and
                    // cName stays empty, but the success line is still logged.
                    string result = UserInfo + "针对" + cName + "执行清除数据操作成功";
                    SysUtil.log(result);
                }
                catch (Exception ex)
                {
                    // A failure in the lookup, in any delete or in the logging replaces the result
                    // with the exception message.
                    rst = ex.Message;
                }
            }

            form.Ctx.Put("result", rst);
            return mapping.FindForward("success");
        }

        /// <summary>
        /// Runs the selection query and, for each row, deletes that row's Uid and Tid entries from
        /// five tables. The table suffix comes from the Cid argument, not from the row, so Cid "7"
        /// targets [Stat_RptData7], [Stat_RptComment7] and so on.
        /// </summary>
        private void Delete(string sql,string Cid)
        {
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count> 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    string Uid = row["Uid"].ToString();
                    string cid = row["Cid"].ToString();
                    string gid = row["Gid"].ToString();
                    string Tid = row["Tid"].ToString();
                    string[] tables = { "[Stat_RptData{0}]", "[Stat_RptComment{0}]", "[Stat_RptPostil{0}]", "[Stat_RptCheckInfo{0}]", "[Stat_RptCheckState{0}]" };
                    foreach (string table in tables)
                    {
                        // Closing brackets are doubled so the cid stays inside the bracketed name.
                        string tableName = string.Format(table, Cid.Replace("]", "]]"));
                        string deleteSql = "Delete from {0} where Uid='{1}' and Tid='{2}'";
                        deleteSql = string.Format(deleteSql, tableName, Uid.Replace("'", "''"), Tid.Replace("'", "''"));
                        // One statement runs per table per row, so three matching rows give
                        // fifteen deletes.
                        DataSource.ExecuteNonQuery(deleteSql);
                    }
                }

                
            }
        }
    }
}
