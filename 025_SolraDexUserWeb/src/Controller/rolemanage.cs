/*
 * Prepares the role management page for the role given by "id". It lists all systems from
 * PurviewDao as JB_SystemID items and looks up the role's name. It also chooses the URL the page
 * loads into its panel and flags whether SSO mode is active. A request without "id" forwards to
 * error.
 */
#region Using Directives

using System;

using System.Data;

using System.Collections;

using SolraDex.User.Data;


using NVelocity.Context;

using SolraDex.ezWeb.Action;

using SolraDex.ezWeb.Controller;

using SolraDex.User.Web.Controller.Root;

#endregion

namespace SolraDex.User.Web.Controller
{
    #region rolemanage 类

    /// <summary>
    /// rolemanage 的摘要说明。
    /// </summary>
    class rolemanage : SolraDex.ezWeb.Controller.Action
    {
        #region private
        /// <summary>
        /// Default panel URL used when the request gives no divurl.
        /// </summary>
        private readonly string divurl = "/user/BAP_Role_Function_R.do?systemid=100000";
        #endregion

        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Fallback role name, replaced by the role's NAME once the role is loaded.
            string rolename = "未知";

            if (request["id"] != null)
            {
                PurviewDao dao = new PurviewDao();
                DataTable dt = dao.GetSystemListRole();


                ArrayList list = new ArrayList();
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    JB_SystemID obj = new JB_SystemID();
                    // SystemID goes through ToString and ToInt32, so a non-numeric value throws.
                    obj.SystemID = System.Convert.ToInt32(dt.Rows[i]["SystemID"].ToString());
                    obj.SystemName = dt.Rows[i]["SystemName"].ToString();
                    list.Add(obj);
                }
                form.Ctx.Put("Systems", list);

                form.Ctx.Put("roleid", request["id"].ToString());

                BAP_ROLEDAO dao_role = new BAP_ROLEDAO();
                BAP_ROLE obj_ROLEDAO;
                obj_ROLEDAO = dao_role.GetBAP_ROLE(request["id"].ToString());
                rolename = obj_ROLEDAO.NAME;

                form.Ctx.Put("rolename", rolename);
                // A divurl in the request replaces the default panel URL for this response only.
                if (request["divurl"] != null)
                {
                    string divurl = request["divurl"].ToString();
                    form.Ctx.Put("divurl", request["divurl"].ToString());
                }
                else
                {
                    form.Ctx.Put("divurl", this.divurl);
                }

                string SSOFlag = "";

                // The flag is passed as the string "true" or "false", not as a bool.
                if (new LogonAction().CheckIsSSOMode())
                {
                    SSOFlag = "true";
                }
                else
                {
                    SSOFlag = "false";
                }
                form.Ctx.Put("SSOFlag", SSOFlag);

                return mapping.FindForward("success");
            }
            else
            {
                return mapping.FindForward("error");
            }
        }
    }
    #endregion
}
