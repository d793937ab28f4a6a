/*
 * Runs a filtered, paged person search. Request parameters build a WHERE clause, which is combined
 * with the user's person-right subquery, and the full result is fetched. PageCtrl then slices out
 * one page and computes the page count and the previous/next flags. Paging depends on the whole
 * result being loaded first, because the page count comes from dt.Rows.Count. All values go into
 * the form context for the view, including the generated SQL and the URL used for page changes.
 */
using System;
using System.Data;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.GBXXGL.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
    class PLWHquery : SolraDex.ezWeb.Controller.Action
    {
        public PLWHquery() { }
        public override ActionForward Execute(System.Web.HttpRequest request,
                                                         System.Web.HttpResponse response,
                                      ActionForm form,
                                      ActionMapping mapping)
        {
            string strpersoninf = request["personinf"] == null ? "" : request["personinf"];
            string strunitinf = request["unitinf"] == null ? "" : request["unitinf"];
            string strisbjxa0109 = request["isBjxA0109"] == null ? "" : request["isBjxA0109"];
            string strNodeID = UserRight.GetNodeId();
            string strpagesize = request["pagesize"] == null ? "" : request["pagesize"];
            string strcurpage = request["curpage"] == null ? "" : request["curpage"];
            string strpagecount = request["pagecount"] == null ? "" : request["pagecount"];
            string strisshowall = request["isshowall"] == null ? "" : request["isshowall"];
            string strsqlstring = request["sqlstring"] == null ? "" : request["sqlstring"];
            string strsql = "";
            string strPersonRight = UserRight.GetPersonRight();
            // Curpage defaults to 1 when absent. Pagesize is passed on as given, and the size
            // PageCtrl actually used is read back from pages._pagesize.
            if (strcurpage == "")
            {
                strcurpage = "1";
            }
            PageCtrl pages = new PageCtrl();

            // Single quotes are doubled so the user text stays inside the SQL string literals
            // built below.
            strunitinf = strunitinf.Replace("'", "''");
            strpersoninf = strpersoninf.Replace("'", "''");
            string strWhere = "";
            // Any value other than "0", including an absent parameter, limits results to rows with
            // BJXA0109 = '1'.
            if (strisbjxa0109 != "0")
            {
                strWhere = "where   a01.BJXA0109 = '1' ";
            }
            // Each filter either opens the clause with where or is appended with and, depending on
            // whether strWhere is still empty.
            if (strunitinf != "")
            {
                strWhere = (strWhere == "") ? "where a02_function.a0201B = '" + strunitinf + "'  " : strWhere + " and a02_function.a0201B = '" + strunitinf + "'  ";
            }
            if (strpersoninf != "")
            {
                // A list split by commas or semicolons becomes an exact IN match against a0101 or
                // a0102 with spaces removed; for example, "Li,Wang" yields in ('Li','Wang'). A
                // single term instead becomes a substring LIKE match on either column.
                if (strpersoninf.IndexOf(",") >= 0 || strpersoninf.IndexOf(";") >= 0)
                {
                    strWhere = (strWhere == "") ? " where (replace(a0101,' ','') in ('" + strpersoninf.Replace(",", "','").Replace(";", "','") + "') or replace(a0102,' ','') in ('" + strpersoninf.Replace(",", "','").Replace(";", "','") + "')) " : strWhere + " and (replace(a0101,' ','') in ('" + strpersoninf.Replace(",", "','").Replace(";", "','") + "') or replace(a0102,' ','') in ('" + strpersoninf.Replace(",", "','").Replace(";", "','") + "')) ";
                }
                else
                {
                    strWhere = (strWhere == "") ? " where (a0101 like '%" + strpersoninf + "%' or a0102 like '%" + strpersoninf + "%') " : strWhere + " and (a0101 like '%" + strpersoninf + "%' or a0102 like '%" + strpersoninf + "%') ";
                }
            }
            // The a02_function left join can yield several rows per person, but no a02 column is
            // selected, so distinct collapses them. The inner join on the right subquery keeps
            // only people the user may see.
            strsql = "select  distinct a01.a00,a0101 as name ,a0107 as birthday, gb22611.dmcpt as sex ,a01f.A02_A0215_all as job,a01f.A01_Order from a01  " +
                     "left join a02_function on a02_function.a00 = a01.a00 " +
                     "left join gb22611 on a01.a0104 = gb22611.DmCod  left join A01_Function a01f on a01f.a00 = a01.a00 " +
                     "inner join (" + strPersonRight + ") ur on ur.a00 = a01.a00 " + strWhere + " order by a01f.A01_Order";
            strsqlstring = strsql;
            DataTable dt = DataSource.ExecuteQuery(strsql);

            // The page count comes from the total row count, and the same pagesize, curpage and
            // isshowall values then select the rows of the page to show.
            strpagecount = pages.GetPageCount(strpagesize, dt.Rows.Count, strisshowall).ToString();
            DataTable showtb = pages.Get_ShowTable(dt, strpagesize, strcurpage, strisshowall);
            string ishaveprepage = pages.IsHavePrePage(strcurpage);
            string ishavenextpage = pages.IsHaveNextPage(strcurpage, strpagecount);
            form.Ctx.Put("AllCount", dt.Rows.Count);

            form.Ctx.Put("strsql", strsql);
            form.Ctx.Put("pagesize", pages._pagesize);
            form.Ctx.Put("curpage", strcurpage);
            form.Ctx.Put("pagecount", strpagecount);
            form.Ctx.Put("prepage", ishaveprepage);
            form.Ctx.Put("nextpage", ishavenextpage);

            form.Ctx.Put("persondt", showtb);

            form.Ctx.Put("isshowall", strisshowall);
            form.Ctx.Put("pageChangeUrl", "/gbxxgl/piliangweihu/PLWHquery.do");

            return mapping.FindForward("success");

        }
    }
}
