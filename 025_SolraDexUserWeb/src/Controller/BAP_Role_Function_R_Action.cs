/*
 * Shows and saves the set of functions that a role holds within one system of the session's node.
 * It puts the root function groups and the role's current function IDs, joined with commas as
 * "HidenData", into the view context. When "function" or "oldfunction" values are posted, it
 * applies the change in one of two ways. In SSO mode the web service RoleAuthenty returns
 * '!'-separated statements that are run locally. Otherwise Function.SaveFunctionOfRole and
 * DeleteFunctionOfRole write the difference directly. After a save attempt it sets "flag_seccess"
 * and reads "HidenData" again, so the view shows what is stored.
 */
namespace SolraDex.User.Web.Controller
{
    using SolraDex.ezWeb.Action;
    using SolraDex.ezWeb.Controller;
    using SolraDex.ezWeb.Log;
    using SolraDex.User.Data;
    using SolraDex.User.Web.Controller.Root;
    using SolraDex.User.Web.SSOWebService;
    using System;
    using System.Collections;
    using System.Configuration;
    using System.Data;
    using System.Net;
    using System.Runtime.CompilerServices;
    using System.Web;
    using System.Web.SessionState;

    internal class BAP_Role_Function_R_Action : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Logger for the DataModify audit entries of role-function changes.
        /// </summary>
        private static IevLog ezlogger = LogManage.getLogger(typeof(BAP_Role_Function_R_Action));

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Read before the user check, so a missing "NODE_ID" throws even for requests that
            // would forward to "error".
            string nodeId = HttpContext.Current.Session["NODE_ID"].ToString();
            bool isSuccess = false;
            HttpSessionState session = HttpContext.Current.Session;
            // Without a BAP_USER in session nothing is loaded or written.
            if (session["User"] as BAP_USER == null)
            {
                return mapping.FindForward("error");
            }
            // System "10000" is used when the request names none.
            string systemId = "10000";
            if (request["systemid"] != null)
            {
                systemId = request["systemid"].ToString();
            }
            // Both start with the same prefix; msg later gets the new function list and desc the
            // old one, and both feed the audit log.
            string msg = "NodeID=" + nodeId + "&Role_ID=" + request["id"] + "&SystemID=" + systemId + "&FunctionID=";
            string desc = "NodeID=" + nodeId + "&Role_ID=" + request["id"] + "&SystemID=" + systemId + "&FunctionID=";
            form.Ctx.Put("systemid", systemId);
            // The group tree is loaded before the "id" check, so it is present even when no role
            // is given.
            form.Ctx.Put("all", this.GetRoot(nodeId.ToString(), systemId));
            if (request["id"] != null)
            {
                string roleId = request["id"].ToString();
                DataTable functionOfRole = new Function().GetFunctionOfRole(nodeId.ToString(), roleId.ToString(), systemId);
                string functionIds = "";
                // Joins IDs then trims the trailing comma, e.g. rows "a","b" give "a,b," then
                // "a,b"; the trim sits inside the count check so an empty string is never cut.
                if (functionOfRole.Rows.Count > 0)
                {
                    for (int j = 0; j < functionOfRole.Rows.Count; j++)
                    {
                        functionIds = functionIds + functionOfRole.Rows[j]["FunctionID"].ToString() + ",";
                    }
                    functionIds = functionIds.Substring(0, functionIds.Length - 1);
                    form.Ctx.Put("HidenData", functionIds);
                }
                if (new LogonAction().CheckIsSSOMode())
                {
                    UserCenterService service = new UserCenterService();
                    string url = ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
                    // Calls go out with no proxy to the URL in the "SSO_ServicePath" app setting;
                    // a missing setting throws on ToString.
                    service.Proxy = GlobalProxySelection.GetEmptyWebProxy();
                    service.Url = url;
                    // With neither list posted, the SSO path only displays the current state.
                    if (request["function"] != null || request["oldfunction"] != null)
                    {
                        string newFunctions = "";
                        string oldFunctions = "";
                        ArrayList sqlList = new ArrayList();
                        string authResult = "";
                        newFunctions = request["function"] ?? "";
                        oldFunctions = request["oldfunction"] ?? "";
                        desc = desc + oldFunctions;
                        msg = msg + newFunctions;
                        authResult = service.RoleAuthenty(roleId, oldFunctions, newFunctions);
                        // When IndexOf finds "error" past the first character, nothing is
                        // executed, "flag_seccess" is false and the old list is logged as "save
                        // error".
                        if (authResult.IndexOf("error") > 0)
                        {
                            isSuccess = false;
                            form.Ctx.Put("flag_seccess", isSuccess);
                            ezlogger.DataModify("save error", desc, "BAP_Role_Function_R", DataOpType.Update, request["id"] ?? "");
                            return mapping.FindForward("success");
                        }
                        // The last split piece is skipped, e.g. "s1!s2!" splits into "s1","s2",""
                        // and only "s1","s2" are queued.
                        string[] statements = authResult.Split(new char[] { '!' });
                        for (int m = 0; m < statements.Length - 1; m++)
                        {
                            sqlList.Add(statements[m]);
                        }
                        try
                        {
                            // An empty statement list counts as failure and returns before
                            // HidenData is refreshed.
                            if (sqlList.Count > 0)
                            {
                                DataSource.ExecuteNonQueryLst(ref sqlList);
                                isSuccess = true;
                            }
                            else
                            {
                                isSuccess = false;
                                form.Ctx.Put("flag_seccess", isSuccess);
                                ezlogger.DataModify(msg, desc, "BAP_Role_Function_R", DataOpType.Update, request["id"] ?? "");
                                return mapping.FindForward("success");
                            }
                        }
                        catch (Exception exception)
                        {
                            isSuccess = false;
                            form.Ctx.Put("flag_seccess", isSuccess);
                            ezlogger.DataModify("save error", desc, "BAP_Role_Function_R", DataOpType.Update, request["id"] ?? "");
                            return mapping.FindForward("success");
                        }
                        // Reached only after ExecuteNonQueryLst succeeds, so the refreshed
                        // HidenData reflects the executed statements.
                        form.Ctx.Put("flag_seccess", isSuccess);
                        functionIds = "";
                        functionOfRole = new Function().GetFunctionOfRole(nodeId.ToString(), roleId.ToString(), systemId);
                        if (functionOfRole.Rows.Count > 0)
                        {
                            for (int k = 0; k < functionOfRole.Rows.Count; k++)
                            {
                                functionIds = functionIds + functionOfRole.Rows[k]["FunctionID"].ToString() + ",";
                            }
                            functionIds = functionIds.Substring(0, functionIds.Length - 1);
                        }
                        form.Ctx.Put("HidenData", functionIds);
                    }
                    return mapping.FindForward("success");
                }
                // Non-SSO path: with nothing posted it returns without setting "flag_seccess".
                if (request["function"] == null && request["oldfunction"] == null)
                {
                    return mapping.FindForward("success");
                }
                try
                {
                    ArrayList functionList = new ArrayList();
                    if (request["function"] != null)
                    {
                        // The presence check uses request[] but the values are read from
                        // request.Form; each ID is stored as "ID=1" for SaveFunctionOfRole.
                        string[] selectedFunctions = request.Form["function"].ToString().Split(new char[] { ',' });
                        msg = msg + request["function"].ToString();
                        functionList = new ArrayList();
                        for (int i = 0; i < selectedFunctions.Length; i++)
                        {
                            functionList.Add(selectedFunctions[i].ToString() + "=1");
                        }
                        new Function().SaveFunctionOfRole(roleId.ToString(), ref functionList);
                        // Deletion happens here only when both lists are posted; old IDs missing
                        // from the new list are removed.
                        if (request["oldfunction"] != null)
                        {
                            desc = desc + request.Form["oldfunction"].ToString();
                            functionList = new ArrayList();
                            foreach (string oldFunction in request.Form["oldfunction"].ToString().Split(new char[] { ',' }))
                            {
                                // This is a substring test on the raw posted text, e.g. old "5"
                                // against "15,20" counts as present and is kept.
                                if (request.Form["function"].ToString().IndexOf(oldFunction.ToString()) == -1)
                                {
                                    functionList.Add(oldFunction.ToString());
                                }
                            }
                            new Function().DeleteFunctionOfRole(roleId.ToString(), ref functionList);
                            ezlogger.DataModify(msg, desc, "BAP_Role_Function_R", DataOpType.Update, request["id"] ?? "");
                        }
                    }
                    else if (request["oldfunction"] != null)
                    {
                        desc = desc + request.Form["oldfunction"].ToString();
                        functionList = new ArrayList();
                        foreach (string oldFunction in request.Form["oldfunction"].ToString().Split(new char[] { ',' }))
                        {
                            functionList.Add(oldFunction.ToString());
                        }
                        new Function().DeleteFunctionOfRole(roleId.ToString(), ref functionList);
                        ezlogger.DataModify(msg, desc, "BAP_Role_Function_R", DataOpType.Update, request["id"] ?? "");
                    }
                    isSuccess = true;
                }
                catch (Exception exception2)
                {
                    isSuccess = false;
                }
                form.Ctx.Put("flag_seccess", isSuccess);
                functionIds = "";
                functionOfRole = new Function().GetFunctionOfRole(nodeId.ToString(), roleId.ToString(), systemId);
                if (functionOfRole.Rows.Count > 0)
                {
                    for (int j = 0; j < functionOfRole.Rows.Count; j++)
                    {
                        functionIds = functionIds + functionOfRole.Rows[j]["FunctionID"].ToString() + ",";
                    }
                    functionIds = functionIds.Substring(0, functionIds.Length - 1);
                }
                form.Ctx.Put("HidenData", functionIds);
            }
            return mapping.FindForward("success");
        }

        /// <summary>
        /// Builds one s_Function_Group per root row; the "GroupId" column is cast directly to Guid,
        /// and a non-numeric systemid makes Convert.ToInt32 throw.
        /// </summary>
        private IList GetRoot(string nodeid, string systemid)
        {
            IList groups = new ArrayList();
            DataTable functionGroupRoot = new Function().GetFunction_GroupRoot(nodeid, Convert.ToInt32(systemid));
            for (int i = 0; i < functionGroupRoot.Rows.Count; i++)
            {
                s_Function_Group group = new s_Function_Group {
                    GroupId = (Guid) functionGroupRoot.Rows[i]["GroupId"],
                    GroupName = functionGroupRoot.Rows[i]["GroupName"].ToString(),
                    NodeId = new Guid(nodeid),
                    SystemId = Convert.ToInt32(systemid)
                };
                groups.Add(group);
            }
            return groups;
        }
    }
}
