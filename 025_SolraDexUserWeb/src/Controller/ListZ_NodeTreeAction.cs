/*
 * Loads the node tree through Z_NodeTreeDAO.GetPage and gives it to the page as objectsNode. The
 * add and update pages use the key objectNode instead.
 */
using System;
using System.Web;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.User.Data;
using System.Collections;

namespace SolraDex.User.Web.Controller
{
	/// <summary>
	///		列出 Z_NodeTreeAction 的摘要说明。
	/// </summary>
	public class ListZ_NodeTreeAction : SolraDex.ezWeb.Controller.Action
	{
		//构造函数
		public ListZ_NodeTreeAction()
		{
				
		}
	
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			Z_NodeTreeDAO node=new Z_NodeTreeDAO();
			IList list = null;
			list=node.GetPage();
			form.Ctx.Put("objectsNode",list);
			// Always returns the success forward. An empty tree is passed to the page as it is.
			return mapping.FindForward("success");
		}
	}
}
