/*
 * Adds a role. Any request that is not a POST only shows the form. A POST copies the posted
 * fields, rejects a duplicate name, and fixes the role's location from the session. In SSO mode it
 * registers the role with the remote user-center web service, saves it locally and asks the
 * service to initialise it; otherwise it saves locally only. Success is logged and forwarded to
 * "success"; every failure goes to "error" with a message.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.User.Data;
using SolraDex.ezWeb.Log;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Template;

using System.Web;
using System.Data;
using System.Data.SqlClient;

namespace SolraDex.User.Web.Controller
{
    public class AddBAP_ROLEAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            // The session NODE_ID is required even just to display the form.
            BAP_ROLE modifyrole = new BAP_ROLE();
            modifyrole.NodeID = new Guid(HttpContext.Current.Session["NODE_ID"].ToString());
            BAP_ROLEDAO roleDAO = new BAP_ROLEDAO();
            form.Ctx.Put("object", modifyrole);
            form.Ctx.Put("action", "actionAdd");
            form.Ctx.Put("datasource", new DataSource());

            string sSOFlag = "";
            bool isSSOFlag = new SolraDex.User.Web.Controller.Root.LogonAction().CheckIsSSOMode();
            if (isSSOFlag)
            {
                sSOFlag = "true";
            }
            else
            {
                sSOFlag = "false";
            }

            // The view gets the mode as the string "true" or "false" under the key "SSOFlag".
            form.Ctx.Put("SSOFlag", sSOFlag);
            if (request.RequestType != "POST")
            {
                return mapping.FindForward("first");
            }
            else
            {
                if (request.Params["ROLE_ID"] != null) modifyrole.ROLE_ID = new Guid(request.Params["ROLE_ID"]);
                if (request.Params["NAME"] != null) modifyrole.NAME = request.Params["NAME"];
                if (request.Params["ROLE_DESC"] != null) modifyrole.ROLE_DESC = request.Params["ROLE_DESC"];
                // The name check runs before the location is resolved and before any remote call,
                // so a duplicate name never reaches the web service.
                if (roleDAO.IsExist(modifyrole.NAME))
                {
                    form.Ctx.Put("error", string.Format("已存在名称为{0}的角色", modifyrole.NAME));
                    return mapping.FindForward("error");
                }

                string locationidStr = string.Empty;
                // OPP_LOCATION_ID takes priority unless it is missing or the empty Guid; in that
                // case LOCATION_ID must be present in the session.
                if (HttpContext.Current.Session["OPP_LOCATION_ID"] == null || string.Concat(HttpContext.Current.Session["OPP_LOCATION_ID"]) == "00000000-0000-0000-0000-000000000000")
                {
                    locationidStr = HttpContext.Current.Session["LOCATION_ID"].ToString();
                }
                else
                {
                    locationidStr = HttpContext.Current.Session["OPP_LOCATION_ID"].ToString();
                }
                modifyrole.LocationID = new Guid(locationidStr);

                // The mode is checked a second time here, so the save path follows this result
                // rather than the flag already given to the view.
                if (new SolraDex.User.Web.Controller.Root.LogonAction().CheckIsSSOMode())//集中版
                {
                    string roleid = "";
                    SSOWebService.UserCenterService userCenterService = new SSOWebService.UserCenterService();
                    // The SSO_ServicePath setting must exist; if it is missing, ToString throws.
                    string userCenterServicePath = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
                    // An empty proxy makes the web service call go directly, without a proxy.
                    userCenterService.Proxy = System.Net.GlobalProxySelection.GetEmptyWebProxy();
                    userCenterService.Url = userCenterServicePath;
                    // AddRole returns the new role id as text; a null or empty result is treated
                    // as a refusal.
                    roleid = userCenterService.AddRole(modifyrole.NAME, modifyrole.ROLE_DESC, modifyrole.NodeID, modifyrole.LocationID);
                    if ((roleid ?? "") != "")
                    {
                        // The id issued by the service replaces any posted ROLE_ID, so the local
                        // and remote records share one id.
                        modifyrole.ROLE_ID = new Guid(roleid);
                        try
                        {
                            // The DataSet returned by SaveSSORole is handed to InitRole; a false
                            // result is reported as a failure to initialise the synchronised role.
                            DataSet ds = roleDAO.SaveSSORole(modifyrole);
                            bool refresh = userCenterService.InitRole(ds, roleid);
                            if (!refresh)
                            {
                                form.Ctx.Put("error", "同步初始化角色失败！");
                                return mapping.FindForward("error");
                            }
                        }
                        catch (System.Exception)//保存角色信息失败
                        {
                            form.Ctx.Put("error", string.Format("已经存在了{0}的角色", modifyrole.NAME));
                            return mapping.FindForward("error");
                        }
                    }
                    else//集中通信添加角色信息失败
                    {
                        form.Ctx.Put("error", string.Format("已经存在了{0}的角色", modifyrole.NAME));
                        return mapping.FindForward("error");
                    }
                }
                else
                {
                    // Local mode saves the role with the posted ROLE_ID, or with the default Guid
                    // when none was posted.
                    roleDAO.Save(modifyrole);
                }
                string content = "BAP_ROLE,Role_ID=" + modifyrole.ROLE_ID
                           + "&NodeID=" + modifyrole.NodeID
                           + "&NAME=" + modifyrole.NAME
                           + "&ROLE_DESC=" + modifyrole.ROLE_DESC;
                // The role is logged against table BAP_ROLE as an Add, keyed by ROLE_ID.
                ezlogger.DataModify(content, "", "BAP_ROLE", DataOpType.Add, modifyrole.ROLE_ID + "");
                return mapping.FindForward("success");
            }
        }
        private static IevLog ezlogger = LogManage.getLogger(typeof(AddBAP_ROLEAction));
    }
}
