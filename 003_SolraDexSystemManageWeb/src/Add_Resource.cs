/*
 * Placeholder action for adding a resource. It reads nothing from the request, stores nothing in
 * the context and always forwards to the "success" mapping.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

namespace SolraDex.SystemManage.Web
{
	/// <summary>
	/// 添加资源Action. 
	/// </summary>
	/// 
	/// <para>名称:Add_Resource</para>
    /// <para>说明:添加资源Action</para>
	///
	public class Add_Resource :Action
	{

		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			return mapping.FindForward("success");
		}
	}
}
