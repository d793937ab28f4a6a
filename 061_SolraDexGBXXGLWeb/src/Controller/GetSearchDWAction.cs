/*
 * Returns, for units already loaded on the page, those the current role may manage. Each posted id
 * is quoted into an IN list. The query keeps only units in the user's unit-right subquery, linked
 * to the role with PK '1' and having bjxb0199 = '1'. For each unit it returns the id, the b0104
 * name and the zb03 text aliased as jibie.
 */
using System.Linq;
using System.Data;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

namespace SolraDex.GBXXGL.Web.Controller
{
    class GetSearchDWAction : Action
    {
        public GetSearchDWAction() { }
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string dws = request["dw"];//来源于管理维度表已加载的单位
            string nodeid = UserRight.GetNodeId();
            string unitright = UserRight.GetUnitRight();
            // A missing dw parameter makes Split throw on null. An empty one yields a single empty
            // id, so the IN list becomes ''.
            string[] arrdw = dws.Split(',');
            string strdw = "";
            for (int i = 0; i < arrdw.Length; i++)
            {
                strdw = strdw + "'" + arrdw[i].ToString().Replace("'", "''") + "',";
            }
            // Drops the comma after the last quoted id, so "a,b" ends as 'a','b'.
            if (strdw.EndsWith(","))
            {
                strdw = strdw.Substring(0, strdw.Length - 1);
            }

            // unitright is placed as a derived table, so it must be a SELECT that returns a b00
            // column.
            string strSql = "select distinct b01.b00,b01.b0104 as name,zb03.dmcpt as jibie from b01 " +
                     " left join zb03 on zb03.dmcod=b01.b0127 " +
                     " inner join (" + unitright + ")tbldep on b01.b00=tbldep.b00 " +
                     " inner join b01_node_r bn on b01.b00=bn.b00 and bn.nodeid='" + nodeid + "' and PK='1' " +
                     " where b01.b00 in (" + strdw + ") and bjxb0199='1' ";
            DataTable dt = DataSource.ExecuteQuery(strSql);
            form.Ctx.Put("dwdt", dt);
            return mapping.FindForward("success");
        }
    }
}
