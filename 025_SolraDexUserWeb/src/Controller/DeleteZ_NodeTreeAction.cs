/*
 * Deletes the nodes whose ids arrive comma-separated in the ids query value. CheckDeleteNodes
 * first returns any nodes that block the deletion, and Delete_Node runs only when that list is
 * empty. After a deletion each id gets a data-change log entry. When IsObbevikType holds, a delete
 * message for the affected tables is then built and sent through NodeUpdate. A failed or blocked
 * request ends on the error forward.
 */
using System;
using SolraDex.ezWeb.Controller;
using System.Web;
using System.Web.SessionState;
using SolraDex.ezWeb.Action;
using NVelocity.Context;
using SolraDex.User.Data;
using SolraDex.ezWeb.Log;
using log4net;
using System.Collections;
using SolraDex.DXA.Adapter.NodeManage;
using SolraDex.ezWeb;
using System.Configuration;

namespace SolraDex.User.Web.Controller
{
    public class DeleteZ_NodeTreeAction : Action
    {
        static private IevLog ezlogger = LogManage.getLogger(typeof(DeleteZ_NodeTreeAction));
        public DeleteZ_NodeTreeAction()
        {
        }
        /// <summary> 
        /// 执行Action
        /// </summary>
        /// <param name="request">包含HttpRequest</param>
        /// <param name="response">包含HttpResponse</param>
        /// <param name="form">表单</param>
        /// <param name="mapping">配置管理器</param>
        /// <returns>ActionForward</returns>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // With no query string nothing is done and the request falls through to the error
            // forward.
            if (request.QueryString.Count > 0)
            {
                string ids = request.QueryString["ids"];
                Z_NodeTreeSSODAO_EXT dao = new Z_NodeTreeSSODAO_EXT();
                dao.IsSSO = false;
                string user_id = Convert.ToString(HttpContext.Current.Session["USER_ID"]);
                string node_id = Convert.ToString(HttpContext.Current.Session["NODE_ID"]);
                // A non-empty result lists the nodes that must not be deleted.
                ArrayList RequstNode = dao.CheckDeleteNodes(ids);

                if (RequstNode.Count == 0)
                {
                    if (dao.Delete_Node(ids, user_id, node_id))
                    {
                        string[] ids_array = ids.Split(new char[] { ',' });
                        for (int i = 0; i < ids_array.Length; i++)
                        {
                            ezlogger.DataModify("", "Delete,NodeID=" + ids_array[i], "Z_NodeTree", DataOpType.Delete, ids_array[i].ToString());

                        }
                        if (dao.IsObbevikType())
                        {
                            string connectionString = System.Configuration.ConfigurationSettings.AppSettings["DBConStr"].ToString();
                            string where = "";
                            // Trailing commas are trimmed first so the filter contains no empty
                            // id.
                            string[] conds = ids.TrimEnd(new char[] { ',' }).Split(new char[] { ',' });//删除的节点
                            // Several ids build an IN list: each id is appended followed by ','
                            // and the last two characters are cut before the closing parenthesis.
                            // For example, "a,b," becomes nodeid in ('a','b'). A single id uses an
                            // equality test instead.
                            if (conds.Length > 1)
                            {
                                where = "nodeid in ('";
                                for (int n = 0; n < conds.Length; n++)
                                {
                                    where += conds[n].ToString().Replace("'", "''") + "','";
                                }
                                where = where.Substring(0, where.Length - 2) + ")";
                            }
                            else
                            {
                                where = "nodeid='" + conds[0].ToString().Replace("'", "''") + "'";
                            }

                            string DXS_MessageXML = "";
                            string returnMsg = "";
                            NodeUpdate nodeUpdate = new NodeUpdate();
                            string msgLogFolder = Constant.AppPath + "MessageLog\\NodeLog\\";
                            DXS_MessageXML = nodeUpdate.CreateMessage(node_id,connectionString, "delete", "Z_NodeTree,Z_Node_ZENVEREX_R,Z_Node_PartyStat_R,Z_Node_ZENVEREXStat_R,Z_Node_ZaldetorStat_R", where, msgLogFolder);

                            if (DXS_MessageXML != "")
                            {
                                nodeUpdate.SengMsgToDXS(DXS_MessageXML, connectionString, msgLogFolder, ref returnMsg);
                            }
                        }
                        return mapping.FindForward("success");//跳转到信息页面
                    }
                    else
                        return mapping.FindForward("error");

                }
                else
                {
                    // The blocking nodes go into the context as Request, and the request then
                    // falls through to the error forward.
                    form.Ctx.Put("Request", RequstNode);
                }
            }
            return mapping.FindForward("error");
        }

    }
}
