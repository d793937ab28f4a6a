/*
 * Searches units for the sharing page, with paging, in the same way as the person search but
 * against zb02 joined to b01. Units must have BJXB0198 = '1' and be linked to the current role,
 * and the iscancle flag decides whether BJXB0199 must equal or differ from '1'. The full result is
 * loaded, PageCtrl derives the page count and the shown slice, and everything goes into the form
 * context with DY2GBUnitQuery.do as the paging address.
 */
using System.Linq;
using System.Data;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
namespace SolraDex.GBXXGL.Web.Controller
{
    class DY2GBQueryUnitAction : Action
    {
        public DY2GBQueryUnitAction() { }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string unitInf = request["unitinf"] == null ? "" : request["unitinf"];
            string nodeid = UserRight.GetNodeId();//角色id


            string strPageSize = request["pagesize"] == null ? "" : request["pagesize"];
            string strCurPage = request["curpage"] == null ? "" : request["curpage"];

            string strPageCount = request["pagecount"] == null ? "" : request["pagecount"];
            string strShowAll = request["isshowall"] == null ? "" : request["isshowall"];
            string strSql = request["sqlstring"] == null ? "" : request["sqlstring"];
            string iscancle = request["iscancle"] == null ? "" : request["iscancle"];
            // iscancle "1" gives BJXB0199 = '1'; anything else gives BJXB0199 <> '1'. Because of
            // isnull, a NULL flag counts as '' and so as not '1'.
            string strC = iscancle == "1" ? "=" : "<>";
            string unitSql = "";
            string unitright = UserRight.GetPersonRight();
            if (strCurPage == "")
            {
                strCurPage = "1";
            }

            PageCtrl pc = new PageCtrl();
            string strUnit = "";
            // The OR in the WHERE clause has no parentheses. The flag and role filters sit in the
            // INNER JOIN conditions, so they still apply to rows matched by either dmcpt or DmHnd.
            unitSql = "select * from zb02 " +
                      "inner join b01 on b01.b00 = zb02.dmcod and (isnull(BJXB0198,'')='1'  and isnull(BJXB0199,'')" + strC + "'1') " +
                      " inner join b01_node_r on zb02.dmcod=b01_node_r.b00 and b01_node_r.nodeid='" + nodeid + "' " +
                      "where  zb02.dmcpt like ('%" + unitInf.Replace("'", "''") + "%') or DmHnd like ('%" + unitInf.Replace("'", "''") + "%')";
            // "strsql" reports the query just built rather than any posted sqlstring.
            strSql = unitSql;
            DataTable dt = DataSource.ExecuteQuery(unitSql);



            // The page count is derived from all loaded rows before Get_ShowTable picks the
            // current page.
            strPageCount = pc.GetPageCount(strPageSize, dt.Rows.Count, strShowAll).ToString();
            DataTable dtTemp = pc.Get_ShowTable(dt, strPageSize, strCurPage, strShowAll);

            string isHavePre = pc.IsHavePrePage(strCurPage);
            string isHaveNext = pc.IsHaveNextPage(strCurPage, strPageCount);

            form.Ctx.Put("AllCount", dt.Rows.Count);

            form.Ctx.Put("strsql", strSql);
            form.Ctx.Put("pagesize", pc._pagesize);
            form.Ctx.Put("curpage", strCurPage);
            form.Ctx.Put("pagecount", strPageCount);
            form.Ctx.Put("prepage", isHavePre);
            form.Ctx.Put("nextpage", isHaveNext);
            form.Ctx.Put("unitdt", dtTemp);
            form.Ctx.Put("isshowall", strShowAll);
            form.Ctx.Put("pageChangeUrl", "/gbxxgl/DY2GB/DY2GBUnitQuery.do");

            return mapping.FindForward("success");
        }
    }

}
