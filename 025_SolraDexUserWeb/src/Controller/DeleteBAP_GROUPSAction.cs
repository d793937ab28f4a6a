/*
 * Deletes one or more groups, given as the ids query value, which may be a comma-separated list of
 * quoted ids. In SSO mode, the group of the first id is loaded to get its NodeID. That node, the
 * session user and locationid are then passed to SSOBAP_GROUPSDAO.Delete, which decides whether
 * the delete succeeds. Without SSO, the local DAO deletes a single id directly or a normalized
 * list through DeleteArray. After a delete, one log entry is written per id. A request with no
 * query string, or a failed lookup or delete, goes to the error view.
 */
namespace SolraDex.User.Web.Controller
{
    using System;
    using System.Web;
    using SolraDex.ezWeb.Log;
    using SolraDex.ezWeb.Action;
    using SolraDex.ezWeb.Controller;
    using SolraDex.User.Data;

    public class DeleteBAP_GROUPSAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// This logger is shared by all instances and records one DataModify entry per deleted
        /// group id.
        /// </summary>
        private static SolraDex.ezWeb.Log.IevLog ezlogger = SolraDex.ezWeb.Log.LogManage.getLogger(typeof(DeleteBAP_GROUPSAction));

        public DeleteBAP_GROUPSAction()
        {
        }

        /// <summary>
 
        /// 根据ID删除群组信息（支持批量删除）
 
        /// </summary>


        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            if (new Controller.Root.LogonAction().CheckIsSSOMode())
            {
                // A request without any query string skips deletion and reaches the error forward
                // at the end.
                if (request.QueryString.Count > 0)
                {
                    //ready to delete
                    SSOBAP_GROUPSDAO groupDAO = new SSOBAP_GROUPSDAO();
                    string NodeId = "";
                    //获得当前选择的节点
                    string locationId = request.QueryString["locationid"].ToString();

                    BAP_GROUPS group = new BAP_GROUPS();
                    string groupid = request.QueryString["ids"];
                    // The batch case applies only when the comma comes after the first character.
                    // For example, "'a','b'" looks up a, taking the first part and stripping its
                    // quotes.
                    if (groupid.IndexOf(",") > 0)
                       {
                        //如果有多个群组被删除 默认取第一个的所属节点ID
                       string tempGroup = groupid.Split(',')[0].Trim('\'');
                       // Only the first group is loaded, and its NodeID stands for the whole
                       // batch, both in the session and in the delete call.
                       group = groupDAO.GetBAP_GROUPS(tempGroup);
                       }
                    else
                          {
                        group = groupDAO.GetBAP_GROUPS(groupid.Trim('\''));
                          }

                    //2009-08-07 收藏页面绑定会话变量增加需要
                    if (group != null)
                        System.Web.HttpContext.Current.Session["OPP_NODE"] = group.NodeID.ToString();
                    

                    // If the group cannot be found, the action returns error before anything is
                    // deleted.
                    if (group != null)
                    {
                        //获得当前群组所属节点 入库判断是否可执行
                        NodeId = group.NodeID.ToString();
                    }
                    else
                        return mapping.FindForward("error");
                    //get current userid
                    string currentUserid = System.Web.HttpContext.Current.Session["USER_ID"] + "";

                    // The raw ids string, with its quotes and commas, is passed unchanged to the
                    // DAO, together with the node, the session user and the location.
                    if (groupDAO.Delete(groupid, group.NodeID.ToString(), currentUserid, locationId))
                    {  
                        // delete success 
                        string[] ArrGid = groupid.Split(',');
                        for (int i = 0; i < ArrGid.Length; i++)
                        {
                            // The SSO log keeps the ids as they were received, so "'a'" is logged
                            // as GroupID='a'.
                            ezlogger.DataModify("", "BAP_Groups," + "GroupID=" + ArrGid[i], "BAP_Groups",
                           SolraDex.ezWeb.Log.DataOpType.DeleteData, ArrGid[i].ToString());
                        }
                        return mapping.FindForward("success");
                    }
                    else
                        return mapping.FindForward("error");
                }
            }
            else
            {
                if (request.QueryString.Count > 0)
                {
                   //ready to delete
                   BAP_GROUPSDAO groupDAO = new BAP_GROUPSDAO();
                   //2012-05-28  更改为支持批量删除,从前台传过来的已经是类似 "'6c4702cf-895f-45d8-b5fd-d4da33eee29a','1d9dca14-coe3-4a4e-96dc-w0d8d6d8698'" 这样的字符串
                   string groupid = request.QueryString["ids"];
                   // A single id goes to Delete as received. A list is first rewritten by
                   // ToQuotedIdList for DeleteArray.
                   if (groupid.IndexOf(",") > 0)
                       groupDAO.DeleteArray(ToQuotedIdList(request.QueryString["ids"]));
                   else
                       groupDAO.Delete(request.QueryString["ids"]);
               
                   string[] ArrGid = groupid.Split(',');
                   for (int i = 0; i < ArrGid.Length; i++)
                   {
                       // Unlike the SSO branch, this log removes every quote from the id.
                       ezlogger.DataModify("", "BAP_Groups," + "GroupID=" + ArrGid[i].Replace("'",""), "BAP_Groups",
                       SolraDex.ezWeb.Log.DataOpType.DeleteData, ArrGid[i].ToString().Replace("'", ""));
                   }
                   return mapping.FindForward("success");
                }
            }
            return mapping.FindForward("error");
        }

        /// <summary>
        /// Normalizes a comma-separated id list into single-quoted items. Each part is trimmed of
        /// spaces and outer quotes, any inner quotes are doubled, and the part is wrapped in quotes
        /// again. For example, " 'a', b" becomes "'a','b'".
        /// </summary>
        private static string ToQuotedIdList(string ids)
        {
            string[] parts = ids.Split(',');
            for (int i = 0; i < parts.Length; i++)
                parts[i] = "'" + parts[i].Trim().Trim('\'').Replace("'", "''") + "'";
            return string.Join(",", parts);
        }
    }
}
