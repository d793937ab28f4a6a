/*
 * Placeholder action for deleting a constant. The request is not read, and the method always
 * forwards to "success".
 */
using System;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

namespace SolraDex.SystemManage.Web
{
	/// <summary>
	/// Delete_Consatant 的摘要说明。
	/// </summary>
	/// 
	/// <para>名称:Delete_Consatant</para>
    /// <para>说明:删除常量Action</para>
	///
	public class Delete_Consatant: Action
	{
	
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
		
			
			return mapping.FindForward("success");
		}

	}
}
