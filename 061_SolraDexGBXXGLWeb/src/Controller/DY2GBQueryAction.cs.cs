/*
 * Searches persons for the sharing page, with paging. A keyword matched against a0101 or a0102, an
 * optional unit id and the iscancle flag build one query limited to persons linked to the current
 * role. The whole result is loaded first. PageCtrl then counts the pages and cuts out the current
 * one. The page table, the total row count, the paging state and the generated SQL go into the
 * form context so the view can page through DY2GBQuery.do again.
 */
using System.Linq;
using System.Data;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
namespace SolraDex.GBXXGL.Web.Controller
{
    class DY2GBQueryAction : Action
    {
        public DY2GBQueryAction() { }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string personInf = request["personinf"] == null ? "" : request["personinf"];
            string unitInf = request["unitinf"] == null ? "" : request["unitinf"];
            string iscancle = request["iscancle"] == null ? "" : request["iscancle"];
            // iscancle "1" searches rows with bjxa0198 = '3'; any other value searches rows with
            // '2'.
            string state = iscancle == "1" ? "3" : "2";
            string nodeid = UserRight.GetNodeId();//角色id


            string strPageSize = request["pagesize"] == null ? "" : request["pagesize"];
            string strCurPage = request["curpage"] == null ? "" : request["curpage"];

            string strPageCount = request["pagecount"] == null ? "" : request["pagecount"];
            string strShowAll = request["isshowall"] == null ? "" : request["isshowall"];
            string strSql = request["sqlstring"] == null ? "" : request["sqlstring"];
            string unitSql = "";
            string unitright = UserRight.GetPersonRight();
            if (strCurPage == "")
            {
                strCurPage = "1";
            }

            PageCtrl pc = new PageCtrl();
            string strUnit = "";
            if (unitInf != "")
            {
                // The unit condition is added only for a non-empty unit id. Its leading "and"
                // joins it onto the keyword condition.
                strUnit = "and a02.a0201B = '" + unitInf.Replace("'", "''") + "' ";
            }
            // Both name fields use LIKE with the keyword inside, so an empty keyword matches every
            // name. DISTINCT folds the duplicate rows that the left join to a02 produces when a
            // person has several a02 rows.
            unitSql = "select  distinct a01.a00,a0101 as name ,a0107 as birthday, gb22611.dmcpt as sex ,a01f.A02_A0215_all as job,a01f.A01_Order from a01 " +
                      "left join a02 on a02.a00 = a01.a00 " +
                      "left join gb22611 on a01.a0104 = gb22611.DmCod " +
                      "left join A01_Function a01f on a01f.a00 = a01.a00 " +
                       "inner join A01_Node_r on A01.A00 = A01_node_r.A00 and A01_Node_r.nodeid ='" + nodeid + "'" +
                      "where (a0101 like '%" + personInf.Replace("'", "''") + "%' or a0102 like '%" + personInf.Replace("'", "''") + "%') " + strUnit + " and bjxa0198 = '" + state + "'  order by a01f.A01_Order";
            // The posted sqlstring is overwritten, so "strsql" always holds the query just built.
            strSql = unitSql;
            DataTable dt = DataSource.ExecuteQuery(unitSql);



            // The page count comes from the full row count before the page slice is taken.
            // IsHaveNextPage compares the current page against that count.
            strPageCount = pc.GetPageCount(strPageSize, dt.Rows.Count, strShowAll).ToString();
            DataTable dtTemp = pc.Get_ShowTable(dt, strPageSize, strCurPage, strShowAll);

            string isHavePre = pc.IsHavePrePage(strCurPage);
            string isHaveNext = pc.IsHaveNextPage(strCurPage, strPageCount);

            // AllCount is the unpaged row count, not the size of the page shown.
            form.Ctx.Put("AllCount", dt.Rows.Count);

            form.Ctx.Put("strsql", strSql);
            form.Ctx.Put("pagesize", pc._pagesize);
            form.Ctx.Put("curpage", strCurPage);
            form.Ctx.Put("pagecount", strPageCount);
            form.Ctx.Put("prepage", isHavePre);
            form.Ctx.Put("nextpage", isHaveNext);
            form.Ctx.Put("persondt", dtTemp);
            form.Ctx.Put("isshowall", strShowAll);
            form.Ctx.Put("pageChangeUrl", "/gbxxgl/DY2GB/DY2GBQuery.do");


            return mapping.FindForward("success");
        }
    }

}
