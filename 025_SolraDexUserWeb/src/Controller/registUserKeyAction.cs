/*
 * Resolves a user name from a certificate key id and password, then puts it in the view as
 * "username".
 */
#region Using Directives

using System;

using NVelocity.Context;

using SolraDex.ezWeb.Action;

using SolraDex.ezWeb.Controller;

#endregion

namespace SolraDex.User.Web.Controller
{
    /// <summary>
    /// 根据证书key获取用户名
    /// </summary>
    public class registUserKeyAction : SolraDex.ezWeb.Controller.Action
    {
        public registUserKeyAction()
        {
        }

        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string keyPassword = "";
            string keyID = "";

            // A missing parameter and an empty parameter are both treated as empty.
            if ((request["keypwd"] ?? "") != "")
                keyPassword = request["keypwd"];

            if ((request["keyid"] ?? "") != "")
                keyID = request["keyid"];

            string userName = "";
            string caAuthentication = System.Configuration.ConfigurationManager.AppSettings["CA_Authentification"] ?? "";
            // The CA service is called when CA_Authentification is unset or equals "true" in any
            // letter case. Any other value takes the key id itself as the user name.
            if (caAuthentication == "" || caAuthentication.ToLower() == "true")
            {
                BJCAUserService.UserService userService = new BJCAUserService.UserService();
                string serviceUrl = System.Configuration.ConfigurationManager.AppSettings["CA_ServicePath"] ?? "";
                userService.Proxy = System.Net.GlobalProxySelection.GetEmptyWebProxy();
                userService.Url = serviceUrl;
                userName = userService.getAuthorityByUsernameAndPw(keyID, keyPassword);
            }
            else
            {
                userName = keyID;
            }

            // An empty, null or "0" answer is reported to the view as the string "false".
            if (userName == "0" || userName == "" || userName == null)
            {
                userName = "false";
            }

            form.Ctx.Put("username", userName);
            return mapping.FindForward("success");
        }
    }
}
