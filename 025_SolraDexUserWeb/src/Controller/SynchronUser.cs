/*
 * Syncs one user from SSO. An id without '?' is fetched with GetBAP_USER and saved, while an id
 * containing '?' has its leading '?' removed and that user is deleted.
 */
using System;
using SolraDex.User.Data;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

namespace SolraDex.User.Web.Controller
{
	/// <summary>
	/// SynchronUser 的摘要说明。
	/// </summary>
	public class SynchronUser:Action
	{
		public SynchronUser()
		{
		}

		public override ActionForward Execute(System.Web.HttpRequest request,System.Web.HttpResponse response,ActionForm form,ActionMapping mapping)
		{
			// A missing or empty id does nothing but still forwards to "success".
			if(request.QueryString["id"] != "" && request.QueryString["id"] != null)
			{
				//新建--修改用户
				SSOBAP_USERDAO dao = new SSOBAP_USERDAO();
				if(request.QueryString["id"].IndexOf('?') == -1)
				{
					BAP_USER userinfo = dao.GetBAP_USER(request.QueryString["id"]==null?"":request.QueryString["id"]);
					dao.Save(userinfo);
				}
				else
				{
					string strId = request.QueryString["id"]==null?"":request.QueryString["id"];
					// For example, "?u7" becomes "u7" before Delete.
					strId = strId.TrimStart('?');
					dao.Delete(strId);					
				}
			}
			return mapping.FindForward("success");
		}
	}
}
