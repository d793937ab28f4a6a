/*
 * Lists one page of Stat_RptUnits children under a parent unit, scoped by SYSTEM_ID and NODE_ID
 * from the session. The parent comes from the Uid request value or, when that is missing, from the
 * top unit the DAO returns for the session's system and node. The parent, rows, DAO, sort state
 * and pager totals go into the form context for the success view.
 */
using System;
using System.Web;
using System.Collections;
using System.Data;

using NVelocity;
using NVelocity.App;
using NVelocity.Context;

using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Stat.Data;

namespace SolraDex.Stat.Web.Controller
{
	public class ListStat_RptUnitsAction : Action
	{ 
		public ListStat_RptUnitsAction() : base()
		{
		}
		public override ActionForward Execute( HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping )
		{			
			Stat_RptUnitsDAO dao = new Stat_RptUnitsDAO( );
			// 封装变量定义
            string systemid = HttpContext.Current.Session["SYSTEM_ID"] + "";
            string nodeid = HttpContext.Current.Session["NODE_ID"] + "";
			string ParentUid="";
			if(request["Uid"]!=null)
			{
				ParentUid = request["Uid"].ToString();
			}
			if(ParentUid=="")
			{
				DataTable dt=dao.GetTopUnit(systemid, nodeid);
				// GetTopUnit must return at least one row, or Rows[0] throws; a DBNull uid turns
				// into "" through ToString.
				ParentUid = dt.Rows[0]["uid"].ToString();
			}
            form.Ctx.Put("ParentUid", ParentUid);   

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
			    // ParentUid can still be empty here only when the top unit's uid was empty or
			    // DBNull, and only then is the unscoped page read.
			    if(ParentUid=="")
				    list = dao.GetPage( pageno, pagesize, ref totalrow );
                else
				    list = dao.GetPagebyParentUid(pageno, pagesize, ParentUid, ref totalrow, nodeid, systemid);
				form.Ctx.Put("sort", "desc");
			}
			else {
				// 改变排序标志
				if( sort.EndsWith("asc") )
					form.Ctx.Put("sort", "desc");
				else
					form.Ctx.Put("sort", "asc");

                if(ParentUid=="")
				    list = dao.GetPageStat_RptUnitsSort( pageno, pagesize, ref totalrow, sort );
                else
				    list = dao.GetPageStat_RptUnitsSortByParentUid(pageno, pagesize, ref totalrow, ParentUid, sort);
			}
			DataSource.SetPagerData( form, totalrow, pagesize, pageno );			

			form.Ctx.Put("objects", list);
			form.Ctx.Put("dao", dao );

			return mapping.FindForward( "success" );
		}
		
	}
}
