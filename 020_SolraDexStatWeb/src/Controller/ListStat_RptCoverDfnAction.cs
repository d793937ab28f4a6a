/*
 * Lists one page of Stat_RptCoverDfn records for the view, putting the rows, the DAO, the current
 * sort and the next sort direction into the form context. An empty sort reads the default page and
 * offers "desc" next; otherwise the sorted query runs and the direction flips. Pager totals go
 * through DataSource.SetPagerData before forwarding to success.
 */
using System;
using System.Web;
using System.Collections;

using NVelocity;
using NVelocity.App;
using NVelocity.Context;

using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Stat.Data;

namespace SolraDex.Stat.Web.Controller
{
	public class ListStat_RptCoverDfnAction : Action
	{ 

		public ListStat_RptCoverDfnAction() : base()
		{

		}

		public override ActionForward Execute( HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping )
		{
			Stat_RptCoverDfnDAO dao = new Stat_RptCoverDfnDAO( );

			// 分页数据定义
			int pagesize = int.Parse( HttpContext.Current.Session["PageSize"] + "" );
			int pageno = 0;
			if( request["pageno"] != null )
				pageno = int.Parse( request["pageno"] + "" );   //当前页数

			// 取排序参数
			string sort = request["sort"] + "";
			
			int totalrow = 0 ;
		    IList list = null;

		    form.Ctx.Put("cur_sort", sort);			

			// 现在开始取当前页数据, 并记录排序变量
			if( sort == "" ) {
				list = dao.GetPage( pageno, pagesize, ref totalrow );
				form.Ctx.Put("sort", "desc");
			}
			else {
				// 改变排序标志
				if( sort.EndsWith("asc") )
					form.Ctx.Put("sort", "desc");
				else
					form.Ctx.Put("sort", "asc");

				list = dao.GetPageStat_RptCoverDfnSort( pageno, pagesize, ref totalrow, sort );
			}
			DataSource.SetPagerData( form, totalrow, pagesize, pageno );			

			form.Ctx.Put("objects", list);
			form.Ctx.Put("dao", dao );

			return mapping.FindForward( "success" );
		}

	}
}
