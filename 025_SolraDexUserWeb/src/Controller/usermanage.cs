/*
 * Prepares the page for managing one user's functions. Given an id, it flags whether SSO mode is
 * on, lists the selectable systems, and supplies the user's id, logon name and divurl. Without an
 * id it forwards to the same page with nothing set.
 */
using System;
using System.Web;
using System.Web.SessionState;

using SolraDex.User.Data;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Data;
using System.Collections;
using SolraDex.User.Web.User;

using SolraDex.User.Web.Controller.Root;
namespace SolraDex.User.Web.Controller
{
    class usermanage : SolraDex.ezWeb.Controller.Action
    {
		/// <summary>
		/// Used as divurl whenever the request does not carry one.
		/// </summary>
		private string divurl = @"/user/BAP_User_Function_R.do";
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form , ActionMapping mapping )
        {										
			string UserName = "未知";
			if (request["id"] != null)
			{
				//判断当前环境是否是SSO模式
				if ( new LogonAction().CheckIsSSOMode() )
				{
					form.Ctx.Put("SSOFlag", "true");										
				}
				else
				{
					form.Ctx.Put("SSOFlag", "false");					
				}

				//添加系统选择
				PurviewDao dao = new PurviewDao();
				DataTable SystemTable = dao.GetSystemListUser();
				ArrayList objSystemTable = new ArrayList();
				for (int i = 0; i < SystemTable.Rows.Count; i++)
				{
					JB_SystemID objSystem = new JB_SystemID();
					// SystemID must be numeric text, since it goes through Convert.ToInt32.
					objSystem.SystemID = Convert.ToInt32(SystemTable.Rows[i]["SystemID"].ToString());
					objSystem.SystemName = SystemTable.Rows[i]["SystemName"].ToString();
					objSystemTable.Add(objSystem);
				}
				form.Ctx.Put("Systems", objSystemTable);

				form.Ctx.Put("userid", request["id"].ToString());
				BAP_USERDAO userdao = new BAP_USERDAO();
				// The user found by the id supplies LOGON_NAME, which replaces the default
				// UserName.
				BAP_USER user = userdao.GetBAP_USER(request["id"].ToString());
				UserName = user.LOGON_NAME;
				form.Ctx.Put("username", UserName);

				if (request["divurl"] != null)
				{
					form.Ctx.Put("divurl", request["divurl"].ToString());
				}
				else
				{
					form.Ctx.Put("divurl", divurl);
				}
				return mapping.FindForward("success");
			}
			else
			{
				return mapping.FindForward("success");
			}
			
			
        }
    }
}
