/*
 * Lists units from b01 whose name fields contain a search text, limited to nodes under the current
 * user's node, and returns one page of them sorted by name. Execute reads departName, nodeid,
 * pageno and pagesize and builds the SQL. GetPage runs the full query, counts every row and copies
 * only the requested slice. The page rows, pager data and total go into the form context before
 * forwarding to success.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.Data;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using NVelocity.Context;
using SolraDex.DXA.Adapter.JalviRex;
using Aspose.Words;
using Aspose.Words.Tables;
using Aspose.Cells;


namespace SolraDex.GBXXGL.Web.Controller
{
    class GBDepartQueryAction : SolraDex.ezWeb.Controller.Action
    {
        public GBDepartQueryAction()
        {

        }

        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {


            string depart = string.Empty;
            string nodeid = string.Empty;
            string curUserNodeID = UserRight.GetNodeId();
            string clause = string.Empty;
            if ((request["departName"] ?? "") != "")
            {
                depart = request["departName"] ?? "";
            }

            if ((request["nodeid"] ?? "") != "")
            {
                nodeid = request["nodeid"] ?? "";
            }
            IList ilist = null;
            int pageno = 0;
            int pagesize = 20;
            int total = 0;

            if ((request["pageno"] ?? "") != "")
            {
                // pageno is zero-based. A non-numeric value makes int.Parse throw.
                pageno = int.Parse(request["pageno"]);
            }

            if ((request["pagesize"] ?? "") != "")
            {
                pagesize = int.Parse(request["pagesize"]);
            }

            // Doubling single quotes keeps each value inside the quoted SQL literal it is spliced
            // into.
            depart = depart.Replace("'", "''");
            nodeid = nodeid.Replace("'", "''");

            string strSql = "select distinct b01.b00,b01.b0101 as name,zb04.dmcpt as xingzhi,zb03.dmcpt as jibie from b01 "
                + " left join zb04 on zb04.dmcod=b01.b0131 "
                + " left join zb03 on zb03.dmcod=b01.b0127 "
                + " inner join zb02 on zb02.dmcod=b01.b00 "
                + " inner join b01_node_r "
                + " on b01.b00=b01_node_r.b00 "
                + " and PK='1' "
                + " where (b01.b0104 like '%" + depart + "%' or zb02.dmhnd like '%" + depart + "%') and bjxb0199='1' ";
            clause = UserRight.GetNodeChildren(curUserNodeID, false);
            // The comma list from GetNodeChildren becomes a quoted IN list, so 5,7 becomes
            // '5','7'.
            clause = "'" + clause.Replace(",", "','") + "'";
            if (nodeid != string.Empty)
            {
                // A chosen node must also lie in the user's subtree, so picking a node outside it
                // returns no rows.
                strSql = strSql + " and b01_node_r.NodeID='" + nodeid + "'";
                strSql = strSql + " and b01_node_r.nodeid in (" + clause + ")";
            }
            else
            {
                if (clause.Length > 0)
                    strSql = strSql + " and b01_node_r.nodeid in (" + clause + ")";
                else
                    strSql += " and 1<>1 ";
            }

            strSql += " order by name Asc ";

            ilist = GetPage(pageno, pagesize, ref total, strSql);
            form.Ctx.Put("departdt", ilist);
            DataSource.SetPagerData(form, total, pagesize, pageno);

            form.Ctx.Put("total", total);

            return mapping.FindForward("success");
        }

        public IList GetPage(int pageno, int pagesize, ref int total, string sql)
        {
            DataTable dt = DataSource.ExecuteQuery(sql);
            total = dt.Rows.Count;
            IList list = new System.Collections.ArrayList(pagesize);
            // The slice starts at pageno*pagesize and stops at the page end or the last row. With
            // pageno 2, pagesize 20 and 45 rows, it copies rows 40 to 44.
            for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
            {
                list.Add(dt.Rows[i]);
            }
            return list;
        }

    }


}
