/*
 * Searches cadres for the department adjustment page and pages the results in memory. The SQL is
 * built from a name or pinyin fragment and an optional unit, then limited by an inner join with
 * the user's person-right subquery. Every matching row is loaded. PageCtrl then works out the page
 * count, cuts out the current page, and reports whether a previous or next page exists. These
 * values go back to the view, which pages by calling the same URL again.
 */
using System;
using System.Data;
using System.Web;
using SolraDex.ezWeb.Config;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Data;
using SolraDex.DXA.Adapter.JalviRex;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// 处室调整 查询新增后干部
    /// </summary>
    internal class CSEditQueryAction : ezWeb.Controller.Action
    {
        public CSEditQueryAction() { }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string personinf = request["personinf"] ?? "";
            string unitinf = request["unitinf"] ?? "";
            string nodeID = UserRight.GetNodeId();
            string pagesize = request["pagesize"] ?? "";
            string curpage = request["curpage"] ?? "";
            string pagecount = request["pagecount"] ?? "";
            string isshowall = request["isshowall"] ?? "";
            string sqlstring = request["sqlstring"] ?? "";
            string sqlStringResult = "";
            string personRight = UserRight.GetPersonRight();

            // Paging starts at page "1" when none is posted.
            if (curpage == "")
            {
                curpage = "1";
            }

            //共用分页代码
            PageCtrl page = new PageCtrl();
            string unitInfo="";
            if (unitinf != "")
            {
                // The unit filter matches rows whose a0201B equals the unit, whose BJXA0226 is 1
                // and whose a0255 is not 0. Without a unit, no a02 condition is added.
                unitInfo = "and a02.a0201B = '" + unitinf.Replace("'", "''") + "'" +
                                 "and a02.BJXA0226 = 1 " +
                                 "and a02.a0255<>0 ";
            }
            

            {
                //构造sql
                sqlStringResult = "select  distinct a01.a00,a0101 as name ,a0107 as birthday, gb22611.dmcpt as sex ," +
                               "a01f.A02_A0215_all as job," +
                               "dbo.a01_jb01_node(a01.a00,'" + nodeID + "') as dmcpt " +
                               ",a01f.A01_Order from " +
                               "a01 " +
                               "left join a02 on a02.a00 = a01.a00 " +
                               " left join gb22611 on a01.a0104 = gb22611.DmCod " +
                               " left join A01_Function a01f on a01f.a00 = a01.a00 " +
                               " left join A01_JB01_R ajr on ajr.a00 = a01.a00 " +
                               " left join jb01 on jb01.dmcod = ajr.dmcod " +
                               " inner join ("+ personRight +") ur on ur.a00 = a01.a00 " +
                               "where (a0101 like '%" + personinf.Replace("'", "''") + "%' or a0102 like '%" + personinf.Replace("'", "''") + "%') " +
                               "and a01.BJXA0109 = '1'" + unitInfo +
							   " order by a01f.A01_Order" ;
                // A posted sqlstring is always replaced by the freshly built query, so only the
                // current search text counts.
                sqlstring = sqlStringResult;
            }

            // The whole result set is loaded here. The row count drives the page count, and
            // PageCtrl later cuts out the page to show.
            DataTable allDt = DataSource.ExecuteQuery(sqlStringResult);
            //2.求页数
            pagecount = page.GetPageCount(pagesize, allDt.Rows.Count, isshowall).ToString();
            //3.获取显示列表
            DataTable personTable = page.Get_ShowTable(allDt,pagesize,curpage,isshowall);
            //4.获取前一页和后一页是否存在
            string prepage = page.IsHavePrePage(curpage);
            // The page count computed just above must be passed in here, so this call depends on
            // that order.
            string nextpage = page.IsHaveNextPage(curpage, pagecount);

            form.Ctx.Put("AllCount", allDt.Rows.Count);
            // The SQL is returned to the view so it can be posted back as sqlstring, even though
            // this action rebuilds it anyway.
            form.Ctx.Put("strsql", sqlstring);
            // The page size is read from the PageCtrl instance, not from the raw request
            // parameter.
            form.Ctx.Put("pagesize", page._pagesize);
            form.Ctx.Put("curpage", curpage);
            form.Ctx.Put("pagecount", pagecount);
            form.Ctx.Put("prepage", prepage);//true-显示前一页；false-不显示
            form.Ctx.Put("nextpage", nextpage);
            form.Ctx.Put("persondt", personTable);
            form.Ctx.Put("isshowall", isshowall);
            // The pager posts back to this same action to change pages.
            form.Ctx.Put("pageChangeUrl", "/gbxxgl/CSEdit/CSEditQuery.do");
            return mapping.FindForward("success");
        }
    }
}
