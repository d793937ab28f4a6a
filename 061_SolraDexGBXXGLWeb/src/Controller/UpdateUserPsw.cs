/*
 * Changes the logged-in user's password. The posted password is encrypted with
 * CryptoString.Encrypt and written to bap_user for the session's User_ID. Any exception sets
 * "success" to "false" instead of "true", and the "success" forward is used either way.
 */
using System;
using System.Web;

using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Security;

namespace SolraDex.GBXXGL.Web.Controller
{
    class UpdateUserPsw:Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            try
            {
                string sql = "update bap_user set PASSWORD = '" + CryptoString.Encrypt(request.Params["password"]) + "' where user_id = '" + HttpContext.Current.Session["User_ID"].ToString() + "'; ";
                DataSource.ExecuteNonQuery_2(sql);
                form.Ctx.Put("success", "true");
            }
            catch 
            {
                form.Ctx.Put("success", "false");
            }
            
            return mapping.FindForward("success");
        }
    }
}
