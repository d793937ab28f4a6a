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
        private static IevLog ezlogger = LogManage.getLogger(typeof(BAP_Role_Function_R_Action));

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string str = HttpContext.Current.Session["NODE_ID"].ToString();
            bool flag = false;
            HttpSessionState session = HttpContext.Current.Session;
            if (session["User"] as BAP_USER == null)
            {
                return mapping.FindForward("error");
            }
            string str2 = "10000";
            if (request["systemid"] != null)
            {
                str2 = request["systemid"].ToString();
            }
            string[] g = new string[] { "NodeID=", str, "&Role_ID=", request["id"], "&SystemID=", str2, "&FunctionID=" };
            string msg = string.Concat(g);
            string[] textArray2 = new string[] { "NodeID=", str, "&Role_ID=", request["id"], "&SystemID=", str2, "&FunctionID=" };
            string desc = string.Concat(textArray2);
            form.Ctx.Put("systemid", str2);
            IList list = this.GetRoot(str.ToString(), str2);
            form.Ctx.Put("all", list);
            if (request["id"] != null)
            {
                string str4 = request["id"].ToString();
                DataTable functionOfRole = new Function().GetFunctionOfRole(str.ToString(), str4.ToString(), str2);
                string str5 = "";
                if (functionOfRole.Rows.Count > 0)
                {
                    for (int j = 0; j < functionOfRole.Rows.Count; j++)
                    {
                        str5 = str5 + functionOfRole.Rows[j]["FunctionID"].ToString() + ",";
                    }
                    str5 = str5.Substring(0, str5.Length - 1);
                    form.Ctx.Put("HidenData", str5);
                }
                if (new LogonAction().CheckIsSSOMode())
                {
                    UserCenterService service = new UserCenterService();
                    string url = ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
                    service.Proxy = GlobalProxySelection.GetEmptyWebProxy();
                    service.Url = url;
                    if (request["function"] != null || request["oldfunction"] != null)
                    {
                        string str7 = "";
                        string str8 = "";
                        ArrayList list2 = new ArrayList();
                        string item = "";
                        str7 = request["function"] ?? "";
                        str8 = request["oldfunction"] ?? "";
                        desc = desc + str8;
                        msg = msg + str7;
                        item = service.RoleAuthenty(str4, str8, str7);
                        if (item.IndexOf("error") > 0)
                        {
                            flag = false;
                            form.Ctx.Put("flag_seccess", flag);
                            ezlogger.DataModify("save error", desc, "BAP_Role_Function_R", DataOpType.Update, request["id"] ?? "");
                            return mapping.FindForward("success");
                        }
                        string[] statements = item.Split(new char[] { '!' });
                        for (int m = 0; m < statements.Length - 1; m++)
                        {
                            list2.Add(statements[m]);
                        }
                        try
                        {
                            if (list2.Count > 0)
                            {
                                DataSource.ExecuteNonQueryLst(ref list2);
                                flag = true;
                            }
                            else
                            {
                                flag = false;
                                form.Ctx.Put("flag_seccess", flag);
                                ezlogger.DataModify(msg, desc, "BAP_Role_Function_R", DataOpType.Update, request["id"] ?? "");
                                return mapping.FindForward("success");
                            }
                        }
                        catch (Exception exception)
                        {
                            flag = false;
                            form.Ctx.Put("flag_seccess", flag);
                            ezlogger.DataModify("save error", desc, "BAP_Role_Function_R", DataOpType.Update, request["id"] ?? "");
                            return mapping.FindForward("success");
                        }
                        form.Ctx.Put("flag_seccess", flag);
                        str5 = "";
                        functionOfRole = new Function().GetFunctionOfRole(str.ToString(), str4.ToString(), str2);
                        if (functionOfRole.Rows.Count > 0)
                        {
                            for (int k = 0; k < functionOfRole.Rows.Count; k++)
                            {
                                str5 = str5 + functionOfRole.Rows[k]["FunctionID"].ToString() + ",";
                            }
                            str5 = str5.Substring(0, str5.Length - 1);
                        }
                        form.Ctx.Put("HidenData", str5);
                    }
                    return mapping.FindForward("success");
                }
                if (request["function"] == null && request["oldfunction"] == null)
                {
                    return mapping.FindForward("success");
                }
                try
                {
                    ArrayList list4 = new ArrayList();
                    if (request["function"] != null)
                    {
                        string[] strArray3 = request.Form["function"].ToString().Split(new char[] { ',' });
                        msg = msg + request["function"].ToString();
                        list4 = new ArrayList();
                        for (int i = 0; i < strArray3.Length; i++)
                        {
                            list4.Add(strArray3[i].ToString() + "=1");
                        }
                        new Function().SaveFunctionOfRole(str4.ToString(), ref list4);
                        if (request["oldfunction"] != null)
                        {
                            desc = desc + request.Form["oldfunction"].ToString();
                            list4 = new ArrayList();
                            foreach (string str11 in request.Form["oldfunction"].ToString().Split(new char[] { ',' }))
                            {
                                if (request.Form["function"].ToString().IndexOf(str11.ToString()) == -1)
                                {
                                    list4.Add(str11.ToString());
                                }
                            }
                            new Function().DeleteFunctionOfRole(str4.ToString(), ref list4);
                            ezlogger.DataModify(msg, desc, "BAP_Role_Function_R", DataOpType.Update, request["id"] ?? "");
                        }
                    }
                    else if (request["oldfunction"] != null)
                    {
                        desc = desc + request.Form["oldfunction"].ToString();
                        list4 = new ArrayList();
                        foreach (string str11 in request.Form["oldfunction"].ToString().Split(new char[] { ',' }))
                        {
                            list4.Add(str11.ToString());
                        }
                        new Function().DeleteFunctionOfRole(str4.ToString(), ref list4);
                        ezlogger.DataModify(msg, desc, "BAP_Role_Function_R", DataOpType.Update, request["id"] ?? "");
                    }
                    flag = true;
                }
                catch (Exception exception2)
                {
                    flag = false;
                }
                form.Ctx.Put("flag_seccess", flag);
                str5 = "";
                functionOfRole = new Function().GetFunctionOfRole(str.ToString(), str4.ToString(), str2);
                if (functionOfRole.Rows.Count > 0)
                {
                    for (int j = 0; j < functionOfRole.Rows.Count; j++)
                    {
                        str5 = str5 + functionOfRole.Rows[j]["FunctionID"].ToString() + ",";
                    }
                    str5 = str5.Substring(0, str5.Length - 1);
                }
                form.Ctx.Put("HidenData", str5);
            }
            return mapping.FindForward("success");
        }

        private IList GetRoot(string nodeid, string systemid)
        {
            IList list = new ArrayList();
            DataTable functionGroupRoot = new Function().GetFunction_GroupRoot(nodeid, Convert.ToInt32(systemid));
            for (int i = 0; i < functionGroupRoot.Rows.Count; i++)
            {
                s_Function_Group group = new s_Function_Group {
                    GroupId = (Guid) functionGroupRoot.Rows[i]["GroupId"],
                    GroupName = functionGroupRoot.Rows[i]["GroupName"].ToString(),
                    NodeId = new Guid(nodeid),
                    SystemId = Convert.ToInt32(systemid)
                };
                list.Add(group);
            }
            return list;
        }
    }
}
