/*
 * Handles the edit-role request in two passes keyed on the actionUpdate parameter. Without it, the
 * role named by the id query value is loaded and the "first" view is shown. With it, the posted
 * ROLE_ID, NAME and ROLE_DESC are checked for a duplicate name and saved. In SSO mode the change
 * goes first to the user-center web service, and the local row is updated only if that call
 * returns true. Before saving, the stored role is read so that its old values can be logged with
 * the new ones.
 */
using System;
using System.Web;

using SolraDex.ezWeb.Controller;
using SolraDex.User.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Log;
using SolraDex.User.Web.Controller.Root;

namespace SolraDex.User.Web.Controller
{
    /// <summary>
    /// UpdateBAP_ROLEAction 的摘要说明。
    /// </summary>
    public class UpdateBAP_ROLEAction : ezWeb.Controller.Action
    {
        static IevLog ezlogger = LogManage.getLogger(typeof(UpdateBAP_ROLEAction));

        public UpdateBAP_ROLEAction()
		{ }

		
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			BAP_ROLE bap_role = new BAP_ROLE();
            // The node always comes from the session, never from the request.
            bap_role.NodeID = new Guid(HttpContext.Current.Session["NODE_ID"].ToString());
            BAP_ROLEDAO bap_roledao = new BAP_ROLEDAO();
			form.Ctx.Put("action", "actionUpdate");
			form.Ctx.Put("datasource", new DataSource());
            string SSOFlag = "";
            if (new LogonAction().CheckIsSSOMode())
            {
                SSOFlag = "true";
            }
            else
            {
                SSOFlag = "false";
            }
            // The mode is decided here only for the view; the saving pass checks it again with a
            // new LogonAction.
            form.Ctx.Put("SSOFlag", SSOFlag);
			if (request.Params["actionUpdate"] == null)
			{
				// A missing or empty id ends the display pass with the error forward.
				if ((request.QueryString["id"] ?? "") == "")
					return mapping.FindForward("error");
                BAP_ROLEDAO bap_roledao1 = new BAP_ROLEDAO();
                BAP_ROLE bap_role1 = bap_roledao1.GetBAP_ROLE(request.QueryString["id"]);
                form.Ctx.Put("object",bap_role1);
				return mapping.FindForward("first");
			}
			
			// Fields are copied whenever present, so an empty NAME is kept as an empty string;
			// ROLE_ID must parse as a Guid.
			if (request.Params["ROLE_ID"] != null)
				bap_role.ROLE_ID = new Guid(request.Params["ROLE_ID"]);
            if (request.Params["NAME"] != null)
                bap_role.NAME = request.Params["NAME"];
            if (request.Params["ROLE_DESC"] != null)
                bap_role.ROLE_DESC = request.Params["ROLE_DESC"];
				
			if (request["actionUpdate"] != null)
			{
                // The local name check runs in both modes, before any remote call.
                if (bap_roledao.IsExist(bap_role.NAME, bap_role.ROLE_ID))
				{
					form.Ctx.Put("object", bap_role);
                    form.Ctx.Put("error", string.Format("已存在名称为{0}的角色", bap_role.NAME));
					return mapping.FindForward("error");
				}

                // The stored role gives the before-image string for the change log.
                BAP_ROLE old1 = new BAP_ROLEDAO().GetBAP_ROLE(bap_role.ROLE_ID.ToString());
                string obj = "BAP_ROLE," + "Role_ID=" + old1.ROLE_ID + "&NodeID=" + old1.NodeID + "&NAME=" + old1.NAME + "&ROLE_DESC=" + old1.ROLE_DESC;
                if (new LogonAction().CheckIsSSOMode())
                {
                    // The service URL comes from the SSO_ServicePath app setting, and an empty
                    // proxy sends the call directly.
                    SSOWebService.UserCenterService SSOService = new SolraDex.User.Web.SSOWebService.UserCenterService();
                    string SSOServicePath = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
                    SSOService.Proxy = System.Net.GlobalProxySelection.GetEmptyWebProxy();
                    SSOService.Url = SSOServicePath;
                    // A false result is reported to the user as a duplicate name, and the local
                    // row is left unchanged.
                    bool result = SSOService.UpdateRole(bap_role.ROLE_ID, bap_role.NAME, bap_role.ROLE_DESC, bap_role.NodeID);
                    if (!result)
                    {
                        form.Ctx.Put("object", bap_role);
                        form.Ctx.Put("error", string.Format("已存在名称为{0}的角色", bap_role.NAME));
                        return mapping.FindForward("error");
                    }
                    // The local row is updated only after the remote update has succeeded.
                    bap_roledao.Update(bap_role, request["ROLE_ID"].ToString());
                }
                else
                {
                    bap_roledao.Update(bap_role, request.Params["ROLE_ID"]);
                }
                string param = "BAP_ROLE," + "Role_ID=" + bap_role.ROLE_ID + "&NodeID=" + bap_role.NodeID + "&NAME=" + bap_role.NAME + "&ROLE_DESC=" + bap_role.ROLE_DESC;
                // The new and old strings share the same key layout and are logged as a modify of
                // BAP_ROLE under the role's id.
                ezlogger.DataModify(param, obj, "BAP_ROLE", DataOpType.modify, bap_role.ROLE_ID + "");
                return mapping.FindForward("success");
			}
			else
				return mapping.FindForward("error");
		}//end Execute
	}//end class 
}//end namespace
