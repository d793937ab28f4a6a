/*
 * Builds the role assignment page for one node. In SSO mode it loads the node's roles and a user's
 * assigned role ids from the remote user center service. Otherwise it loads them from the local
 * role and user-role DAOs. Both paths put the roles in "objects" and the assigned ids in
 * "roleidList". Paging values, the DAO and a data source are then added for the view before
 * forwarding to success.
 */
#region Using Directives

using System;

using System.Data;

using System.Collections;

using SolraDex.User.Data;

using System.Collections.Generic;

using NVelocity.Context;

using SolraDex.ezWeb.Action;

using SolraDex.ezWeb.Controller;


using SolraDex.User.Web.Controller.Root;

#endregion

namespace SolraDex.User.Web.Controller
{
    #region RoleAssign 类

    /// <summary>
    /// RoleAssign 的摘要说明。
    /// </summary>
    public class RoleAssign : SolraDex.ezWeb.Controller.Action
    {
        public RoleAssign()
        {
        }

        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // The role DAO is also exposed to the view as "objectdao", even in SSO mode.
            BAP_ROLEDAO dao = new BAP_ROLEDAO();
            BAP_USER_ROLEDAO userroledao = new BAP_USER_ROLEDAO();

            // With a page size of 100000 and a record count of 0, the page count computed below
            // stays 1.
            int pagevolumn = 100000;
            int pageno = 0;
            int recordno = 0;
            string sort = request.QueryString["sort"];
            form.Ctx.Put("sort", "desc");

            // pageno is zero-based, and int.Parse throws on a non-numeric value.
            if (request.Params["pageno"] != null)
                pageno = int.Parse(request.Params["pageno"]);

            System.Guid curNodeID = new Guid();
            System.Guid curLocationID = new Guid();
            //为了在不同的机构体系下调用中央版，节点的授权需要区分不同的体系，但是结构相同
            if (new LogonAction().CheckIsSSOMode())
            {
                // The remote service is called directly without a proxy, at the configured
                // SSO_ServicePath.
                SSOWebService.UserCenterService objservice = new SSOWebService.UserCenterService();
                string serviceurl = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
                objservice.Proxy = System.Net.GlobalProxySelection.GetEmptyWebProxy();
                objservice.Url = serviceurl;
                if (request["nodeid"] != null)
                {

                    IList uList = new ArrayList();

                    // nodeid must be GUID text, or the Guid constructor throws.
                    curNodeID = new System.Guid((request["nodeid"]).ToString());

                    // locationid is optional here, unlike nodeid.
                    if (!string.IsNullOrEmpty(request["locationid"]))
                        curLocationID = new System.Guid((request["locationid"]).ToString());

                    form.Ctx.Put("curNodeID", curNodeID.ToString());

                    // Rows of the first returned table are copied into an IList, so the view
                    // iterates them the same way as the DAO list in the local branch.
                    DataSet uDs = objservice.GetPageAddLocationID(curNodeID, curLocationID);
                    for (int i = 0; i < uDs.Tables[0].Rows.Count; i++)
                        uList.Add(uDs.Tables[0].Rows[i]);
                    form.Ctx.Put("objects", uList);

                    string roleidList = "";

                    if (request["userid"] != null && request["userid"] != "")
                    {
                        // Without a userid, an empty roleidList is still put, whereas the local
                        // branch puts none.
                        roleidList = objservice.GetRoleListAddtionID(request["userid"], curNodeID.ToString(), curLocationID.ToString());
                    }
                    form.Ctx.Put("roleidList", roleidList);


                }
            }
            else
            {
                // In local mode the location is not used to select roles; only the node filters
                // them.
                if (request["nodeid"] != null)
                {

                    IList uList = new ArrayList();

                    curNodeID = new System.Guid((request["nodeid"]).ToString());
                    uList = dao.GetPage(curNodeID);
                    form.Ctx.Put("objects", uList);

                    if (request["userid"] != null && request["userid"] != "")
                    {
                        string roleidList = userroledao.MakeRoleIDsByUserID(request["userid"].ToString());
                        form.Ctx.Put("roleidList", roleidList);
                    }

                }
            }




            // The raw locationid is echoed to the view, or an empty string when absent.
            form.Ctx.Put("locationID", request["locationid"] ?? "");


            int pagecount = 1;
            // Ceiling division: for example, 250000 records over 100000 per page gives 3 pages.
            // Any count up to one page size keeps 1.
            if (recordno > pagevolumn) pagecount = (recordno % pagevolumn == 0) ? recordno / pagevolumn : (recordno / pagevolumn + 1);
            // The view shows a one-based page number. prePageno and nextPageno are put only when
            // such a page exists.
            form.Ctx.Put("currentPageno", pageno + 1);
            if (pageno > 0)
                form.Ctx.Put("prePageno", pageno - 1);
            if (pageno < pagecount - 1)
                form.Ctx.Put("nextPageno", pageno + 1);
            form.Ctx.Put("pageCount", pagecount);
            form.Ctx.Put("pageLast", pagecount - 1);
            form.Ctx.Put("objectdao", dao);
            form.Ctx.Put("datasource", new DataSource());
            form.Ctx.Put("pageno", pageno);
            return mapping.FindForward("success");
        }
    }
    #endregion
}
