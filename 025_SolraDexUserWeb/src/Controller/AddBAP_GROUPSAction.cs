/*
 * Adds a user group in one of two modes, chosen by the logon action's SSO check. Each request
 * first puts a new group into the form context, with its node and the view flags set; with no
 * "actionAdd" parameter it forwards to "first" to show the form. On submit it copies the posted
 * fields onto that group and stores it through the SSO DAO or the local DAO. It then writes a
 * data-modify log entry and forwards to "success", or forwards to "error" when the name is already
 * taken.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Controller;

using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Log;
using SolraDex.ezWeb.Template;
using SolraDex.User.Data;



namespace SolraDex.User.Web.Controller
{
    public class AddBAP_GROUPSAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// 处理Group添缺少逻辑。
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        /// <param name="form"></param>
        /// <param name="mapping"></param>
        /// <returns></returns>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            // A fresh LogonAction decides the mode. Both branches put the same "object" and
            // "action" keys into the context, but they differ in where the node comes from and in
            // how the group is saved.
            bool flag = new SolraDex.User.Web.Controller.Root.LogonAction().CheckIsSSOMode();
            if (flag)
            {
                BAP_GROUPS group_add = new BAP_GROUPS();
                // A posted "oppNode" wins unless it is empty or the empty Guid. Otherwise the
                // session NODE_ID set at logon is used, and it must be present or ToString throws.
                // A malformed oppNode makes the Guid constructor throw FormatException.
                if ((request["oppNode"] ?? "") != "" && (request["oppNode"] ?? "") != "00000000-0000-0000-0000-000000000000")
                    group_add.NodeID = new Guid(request["oppNode"].ToString());
                else
                    group_add.NodeID = new Guid(HttpContext.Current.Session["NODE_ID"].ToString());
                //保存操作单位
                HttpContext.Current.Session["OPP_NODE"] = group_add.NodeID.ToString();
                // In this mode "locationid" must be posted, because ToString on a missing value
                // throws. The same value is passed again to AddSSOGroups.
                form.Ctx.Put("locationid", request["locationid"].ToString());
                
                form.Ctx.Put("ssoFlag", "true");

                form.Ctx.Put("object", group_add);
                form.Ctx.Put("action", "actionAdd");
                // Only the presence of "actionAdd" marks a submit; its value is never read.
                if (request.Params["actionAdd"] == null)
                    return mapping.FindForward("first");
                else
                {
                    // Fields are copied only when the parameter exists. An empty GroupID or
                    // ParentID string still reaches the Guid constructor, which rejects it.
                    if (request.Params["GroupID"] != null) group_add.GroupID = new Guid(request.Params["GroupID"]);
                    if (request.Params["GroupName"] != null) group_add.GroupName = request.Params["GroupName"];
                    if (request.Params["Description"] != null) group_add.Description = request.Params["Description"];
                    if (request.Params["ParentID"] != null) group_add.ParentID = new Guid(request.Params["ParentID"].ToString());
                    SSOBAP_GROUPSDAO SSOBAP_GROUPSDAO = new SSOBAP_GROUPSDAO();
                    // Appending string.Empty turns a missing USER_ID into "" instead of throwing.
                    string UserID = HttpContext.Current.Session["USER_ID"] + string.Empty;
                    // A null result from AddSSOGroups is read as "a group with this name already
                    // exists"; otherwise the returned object is not used.
                    BAP_GROUPS IsExistGroup = SSOBAP_GROUPSDAO.AddSSOGroups(group_add, UserID, request["locationid"].ToString());
                    if (IsExistGroup == null)
                    {
                        form.Ctx.Put("error", string.Format("已存在组名为{0}的组", group_add.GroupName));
                        return mapping.FindForward("error");
                    }

                    // The log payload reads
                    // "BAP_Groups,GroupID=…&NodeID=…&GroupName=…&Description=…&ParentID=…". For
                    // example, GroupName "Sales" yields "&GroupName=Sales" in that string.
                    string content = "BAP_Groups,GroupID=" + group_add.GroupID
                            + "&NodeID=" + group_add.NodeID
                            + "&GroupName=" + group_add.GroupName
                            + "&Description=" + group_add.Description
                            + "&ParentID=" + group_add.ParentID;
                    // The entry is logged against table BAP_Groups as an Add, keyed by the GroupID
                    // text.
                    ezlogger.DataModify(content, "", "BAP_Groups", DataOpType.Add, group_add.GroupID + "");
                    return mapping.FindForward("success");
                }
            }
            else
            {
                // In local mode the node always starts from the session NODE_ID; a posted NodeID
                // can still replace it when the form is submitted.
                BAP_GROUPS group_add = new BAP_GROUPS();
                group_add.NodeID = new Guid(HttpContext.Current.Session["NODE_ID"].ToString());
                BAP_GROUPSDAO pdao = new BAP_GROUPSDAO();
                form.Ctx.Put("ssoFlag", "false");
                form.Ctx.Put("object", group_add);
                form.Ctx.Put("action", "actionAdd");
                // The view receives a DataSource and the groups of the session node, taken from
                // ListBAP_USERAction.NodeGroups.
                form.Ctx.Put("datasource", new DataSource());
                form.Ctx.Put("groups", ListBAP_USERAction.NodeGroups(group_add.NodeID));
                if (request.Params["actionAdd"] == null)
                    return mapping.FindForward("first");
                else
                {
                    // Here an empty parameter counts the same as a missing one, so blank Guid
                    // fields keep their defaults.
                    if ((request.Params["GroupID"] ?? "") != "") group_add.GroupID = new Guid(request.Params["GroupID"]);
                    if ((request.Params["NodeID"] ?? "") != "") group_add.NodeID = new Guid(request.Params["NodeID"]);
                    if ((request.Params["GroupName"] ?? "") != "") group_add.GroupName = request.Params["GroupName"];
                    if ((request.Params["Description"] ?? "") != "") group_add.Description = request.Params["Description"];
                    if ((request.Params["ParentID"] ?? "") != "") group_add.ParentID = new Guid(request.Params["ParentID"]);
                    // Duplicates are detected by GroupName alone, before anything is saved.
                    if (pdao.IsExist(group_add.GroupName))
                    {
                        form.Ctx.Put("error", string.Format("已存在登陆名为{0}的用户", group_add.GroupName));
                        return mapping.FindForward("error");
                    }

                    // The log entry is written only after Save returns, in the same format as in
                    // the SSO branch.
                    pdao.Save(group_add);
                    string content = "BAP_Groups,GroupID=" + group_add.GroupID
                            + "&NodeID=" + group_add.NodeID
                            + "&GroupName=" + group_add.GroupName
                            + "&Description=" + group_add.Description
                            + "&ParentID=" + group_add.ParentID;
                    ezlogger.DataModify(content, "", "BAP_Groups", DataOpType.Add, group_add.GroupID + "");
                    return mapping.FindForward("success");
                }

            }
        }
        /// <summary>
        /// A single static logger is shared by every request this class handles.
        /// </summary>
        private static IevLog ezlogger = LogManage.getLogger(typeof(AddBAP_GROUPSAction));
    }
}
