/*
 * Pages through BAP_QUERY_TEMPLATE rows. Execute combines the session page size with the request's
 * pageno and optional sort key, calls the matching DAO query, and hands rows, pager data, sort
 * state and the DAO to the Velocity context before the "success" forward.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Util;
using SolraDex.Query.Data;
using SolraDex.Query.Web.Model;
using Vf = NVelocity.VelocityContext;

using System.Collections;

namespace SolraDex.Query.Web.Controller
{
	public class ListBAP_QUERY_TEMPLATEAction : Action
	{
		public ListBAP_QUERY_TEMPLATEAction()
		{
		}
	
		#region Execute
		
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			BAP_QUERY_TEMPLATEDAO dao = new BAP_QUERY_TEMPLATEDAO();
			//分页参数
			int pagesize = int.Parse(HttpContext.Current.Session["PageSize"] + "");
			int pageno = 0;
			// Without pageno the page stays 0. A non-numeric pageno or a missing PageSize session
			// entry causes int.Parse to throw.
			if(request["pageno"] != null)
				pageno = int.Parse(request["pageno"]??"");

			//排序参数
			string sortValue = request["sort"]??"";
			int totalSize=0;
			// If no sort key is given, "sort" offers desc. If one is given, "sort" offers the
			// reverse: "code asc" gives desc, and "code desc" gives asc.
			IList lst = null;

			((Vf)(form.Ctx)).Put("cur_sort",sortValue);
			//如果没有排序参数
			if(sortValue=="")
			{
				lst = dao.GetPage(pageno,pagesize, ref totalSize);
				((Vf)(form.Ctx)).Put("sort","desc");
			}
			//有排序参数
			else
			{
				//设置排序方式
				if(sortValue.EndsWith("asc"))
					((Vf)(form.Ctx)).Put("sort","desc");
				else
					((Vf)(form.Ctx)).Put("sort","asc");

				//排序
				lst = dao.GetPageBAP_QUERY_TEMPLATESort(pageno,pagesize, ref totalSize,sortValue);
			}

			// totalSize is only set by the DAO query above, so the pager must be filled after it.
			DataSource.SetPagerData(form,totalSize,pagesize,pageno);


			((Vf)(form.Ctx)).Put("objects",lst);
			((Vf)(form.Ctx)).Put("dao",dao);

			return mapping.FindForward("success");
		}
		
		#endregion
		
		
	}
}
