/*
 * Lists the people with a state '1' move whose destination is the current user's node. It shows
 * name, sex text, node name, job, state and start time, ordered by A01_order. The full result is
 * paged in memory, 15 rows per page by default. An "info" request value is passed through to the
 * view.
 */
using System;
using System.Collections.Generic;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Web;
using System.Collections;
using SolraDex.GBXXGL.Web;
using SolraDex.GBXXGL.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
    class personMoveInListAction : Action
    {
        public personMoveInListAction()
        {

        }
        public override ActionForward Execute(HttpRequest request, HttpResponse response,ActionForm form, ActionMapping mapping)
        {	

            IList list = null;
            // The default page size here is 15, unlike the 20 used by the query actions.
            int pageno = 0, pagesize = 15, total = 0;

            if ((request["pageno"] ?? "") != "")
                pageno = int.Parse(request["pageno"]);

            if ((request["pagesize"] ?? "") != "")
                pagesize = int.Parse(request["pagesize"]);
            string nodeid = UserRight.GetNodeId();
            // The inner join to gb22611 drops persons whose a0104 has no matching code. The a02
            // left join can produce several rows per person, which distinct merges only when all
            // selected columns match.
            string Followsql = "select  distinct a01.a00,a0101 as name ,gb22611.dmcpt as sex,Z_Node_ZENVEREX_R.name as nodename,Z_Node_ZENVEREX_R.nodeid,a01f.a02_a0215_all as job,A01_node_move.state as state,A01_node_move.starttime as starttime,a01f.A01_order " +
                          "  from a01 left join a02 on a01.a00 = a02.a00 inner join gb22611 on a01.a0104 = gb22611.DmCod  left join A01_Function a01f on a01f.a00 = a01.a00  left join zb02 on a02.a0201B = zb02.DmCod left join zb08 on a02.a0215b = zb08.DmCod " +
                        
                          " inner join A01_node_move on A01_node_move.a00=a01.a00 ";
            // Restricts rows to moves whose destination node equals the user's node.
            Followsql += " inner join Z_Node_ZENVEREX_R on Z_Node_ZENVEREX_R.nodeid=A01_node_move.node_Des and Z_Node_ZENVEREX_R.nodeid='"+nodeid+"'";
            Followsql += " where A01_node_move.state='1' order by A01_order ";
                        
            list = GetPage(pageno, pagesize, ref total, Followsql);
            form.Ctx.Put("persondt", list);
            DataSource.SetPagerData(form, total, pagesize, pageno);
            if((request["info"] ?? "")!="")
            {
                form.Ctx.Put("info", request["info"] ?? "");
            }
            
            return mapping.FindForward("success");
        }

        /// <summary>
        /// Same in-memory paging as the other actions: total is the full row count and rows from
        /// pageno*pagesize onward fill at most one page.
        /// </summary>
        public IList GetPage(int pageno, int pagesize, ref int total, string sql)
        {

            System.Data.DataTable dt = DataSource.ExecuteQuery(sql);
            total = dt.Rows.Count;

            IList list = new System.Collections.ArrayList(pagesize);
            for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && (i < total); i++)
            {
                list.Add(dt.Rows[i]);
            }

            return list;
        }
    }
}
