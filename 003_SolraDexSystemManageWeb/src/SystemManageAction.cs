/*
 * Placeholder action for the system-management tree page. It reads nothing from the request and
 * always forwards to "success".
 */
using System;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

namespace SolraDex.SystemManage.Web
{
	/// <summary>
	/// SystemManageAction 的摘要说明。
	/// </summary>
	/// 
	/// <para>名称:SystemManageAction</para>
    /// <para>说明:系统管理Action，树形</para>
	///
	class SystemManageAction :Action
	{
	
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{

			return mapping.FindForward("success");
		}
	
	}
}
