/*
 * Lets the signed-in user change their own name and password, then stamps the password change
 * time. The posted User_ID must equal the session user's id. The session user object itself is
 * edited and saved locally. In SSO mode the new password goes to the user-center web service
 * first, and the local save happens only if that call succeeds.
 */
using System;
using System.Web;
using System.Web.SessionState;
 
using SolraDex.User.Data;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Log;
using SolraDex.Security;

using SolraDex.User.Web.Controller.Root;
using SolraDex.User.Web.SSOWebService;

namespace SolraDex.User.Web.Controller
{
	public class UpdateBAP_USERPassWord : SolraDex.ezWeb.Controller.Action
	{

        //写入BAP_USER的更新时间 
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form , ActionMapping mapping )
		{
			HttpSessionState session = HttpContext.Current.Session;
			BAP_USER bap_user = session["User"] as BAP_USER;
			
			int passwordSecurityLevel = 0;
			try
			{
				passwordSecurityLevel = SolraDex.User.Web.User.PasswordManager.PasswordManager.getPasswordSecurityLevel();
			}
			catch(Exception e)
			{
			
			}
			form.Ctx.Put("passwordSecurityLevel", passwordSecurityLevel);
			
			form.Ctx.Put("object", bap_user);
			BAP_USERDAO bap_userdao = new BAP_USERDAO();			
			BAP_USER user = bap_user;
			// Without User_ID the page is only being opened, so it is shown through "success".
			if(request.Params["User_ID"] == null)
				return mapping.FindForward( "success" );
			// Refuses any id other than the session user's, so only one's own record can be
			// changed here.
			if(new System.Guid(request.Params["User_ID"]) != bap_user.User_ID)
				return mapping.FindForward( "error" );
			user.User_ID = new System.Guid(request.Params["User_ID"]);			
			BAP_USER tmpbap_user = bap_userdao.GetBAP_USER(user.User_ID.ToString() );

			if(request.Params["NAME"] != null)
				user.NAME = request.Params["NAME"];
			if(request.Params["user_pass"] != null)
			{
				String requestPassword = request.Params["user_pass"];
				// A value equal to the stored PASSWORD is kept; anything else is encrypted, so
				// resubmitting the stored value is not encrypted again.
				if(requestPassword == tmpbap_user.PASSWORD)
					user.PASSWORD = tmpbap_user.PASSWORD;
				else
					user.PASSWORD = CryptoString.Encrypt( request.Params["user_pass"] );
			}
			if(new LogonAction().CheckIsSSOMode())
			{
				//sso新SOAP接口
				UserCenterService service = new UserCenterService();
				string url = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
				// The service address comes from the SSO_ServicePath app setting, and the call
				// goes without a proxy.
				service.Proxy = System.Net.GlobalProxySelection.GetEmptyWebProxy();
				service.Url = url;
				bool isUpdateted = service.UpdatePassword(bap_user.User_ID.ToString(), user.PASSWORD);
            	if (isUpdateted)
				{
					bap_userdao.Update(bap_user, bap_user.User_ID.ToString());
				}
				else
				{
					return mapping.FindForward( "error" );
				}
			}
			else
			{
				bap_userdao.Update(bap_user, bap_user.User_ID.ToString());//需这里更新本地数据库
			}
			
			string sql =@"
                                                            UPDATE BAP_USER SET 
                                                            PasswordUpdateTime = GETDATE() 
                                                            WHERE   BAP_USER.User_ID = '{0}' 
                                                            ";
            sql = string.Format(sql, bap_user.User_ID.ToString());
			// Stamped on every save here, whether or not the password changed; an error is put in
			// the context rather than stopping the request.
			try
            {
                DataSource.ExecuteNonQuery(sql);
            }
            catch (Exception e)
            { form.Ctx.Put("error", e.Message); }
			
			response.Write("<script>alert('保存成功')</script>");
			return mapping.FindForward("first");
		}
	}
}
