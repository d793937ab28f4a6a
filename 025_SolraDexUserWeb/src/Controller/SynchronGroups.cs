/*
 * Syncs one role from SSO. An id without '?' is fetched with GetBAP_GROUPS and saved locally,
 * while an id containing '?' has its leading '?' stripped and the local copy deleted.
 */
using System;
using SolraDex.User.Data;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

namespace SolraDex.User.Web.Controller
{
	/// <summary>
	/// SynchronGroups 的摘要说明。
	/// </summary>
	public class SynchronGroups:Action
	{
		public SynchronGroups()
		{
		}

		public override ActionForward Execute(System.Web.HttpRequest request,System.Web.HttpResponse response,ActionForm form,ActionMapping mapping)
		{
			// A missing or empty id does nothing and still forwards to "success".
			if(request.QueryString["id"] != "" && request.QueryString["id"] != null)
			{
				SSOBAP_GROUPSDAO dao = new SSOBAP_GROUPSDAO();
				//新建--修改角色
				if(request.QueryString["id"].IndexOf('?') == -1)
				{
					BAP_GROUPS roleinfo = dao.GetBAP_GROUPS(request.QueryString["id"]==null?"":request.QueryString["id"]);
					dao.Save(roleinfo);				
				}
				else
				{
					string strId = request.QueryString["id"]==null?"":request.QueryString["id"];
					// For example, "?abc" becomes "abc" before DeleteLocal.
					strId = strId.TrimStart('?');
					dao.DeleteLocal(strId);
				}
			}
			return mapping.FindForward("success");
		}
	}
}
