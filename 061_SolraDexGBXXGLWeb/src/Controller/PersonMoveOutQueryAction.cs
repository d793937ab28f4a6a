/*
 * Searches the people moved out of the current user's node, by name text, the day of starttime,
 * and state. It joins A01, A01_node_move (source = user's node) and Z_Node_ZENVEREX_R (destination
 * name), and orders by A01_order. The query result is paged in memory by GetPage, and SetPagerData
 * gets the full count. A request without "action" only forwards to "first".
 */
using System;
using System.Collections.Generic;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Web;
using System.Collections;
using System.Data;
using SolraDex.GBXXGL.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
    class PersonMoveOutQueryAction : Action
    {
        public PersonMoveOutQueryAction()
        {

        }
        public override ActionForward Execute(HttpRequest request, HttpResponse response,ActionForm form, ActionMapping mapping)
        {
            string action = request["action"] ?? "";

            // A request without "action" shows the empty search page and runs no query.
            if (action == "")
               return mapping.FindForward("first");
            string person = request["person"] ?? "";
            string starttime = request["starttime"] ?? "";
            string State = request["State"] ?? ""; //流动状态
            IList list = null;
            // Paging defaults to page 0 with 20 rows; int.Parse throws on a non-numeric pageno or
            // pagesize.
            int pageno = 0, pagesize = 20, total = 0;
            if ((request["pageno"] ?? "") != "")
                pageno = int.Parse(request["pageno"]);
            if ((request["pagesize"] ?? "") != "")
                pagesize = int.Parse(request["pagesize"]);
            if (starttime !="")
            {
                // DATEDIFF(day, ...)=0 matches any starttime on the same calendar day as the given
                // value.
                starttime = " and DATEDIFF(day, '" + starttime.Trim().Replace("'", "''") + "',starttime)=0";
            }
            if (State != "")
            {
                State = " and  State='" + State.Replace("'", "''") + "'";
            }
            person = person.Replace("'", "''");
            string nodeid = UserRight.GetNodeId();

            // Name text is matched against a0101 with full-width spaces removed, or against a0102;
            // an empty person gives like '%%', which matches all non-null names.
            string sql = "select distinct A01.A00,A01.A0101,A01f.a02_a0215_all as zw,Z_Node_ZENVEREX_R.[name] as nodename,A01_node_Move.RID,A01_node_Move.starttime,A01_node_Move.state ,A01f.A01_order,A01_node_Move.[Desc]"
                +" from A01 " +
                "  inner join A01_node_move on A01_node_move.A00=a01.a00  " +
                 " inner join Z_Node_ZENVEREX_R on Z_Node_ZENVEREX_R.nodeid=A01_node_move.node_Des and A01_node_move.node_src='"+nodeid+"' left join A01_function a01f on A01f.A00=a01.a00 where   (replace(a0101,'　','') like '%" + person + "%' or a0102 like '%" + person + "%') " ;
            sql = sql +starttime + State;

            sql = sql + " order by a01f.A01_order Asc ";

            // total receives the count of all matching rows, while list holds only the requested
            // page.
            list = GetPage(pageno, pagesize, ref total, sql);
            form.Ctx.Put("persondt", list);

            DataSource.SetPagerData(form, total, pagesize, pageno);

            return mapping.FindForward("success");
        }
        /// <summary>
        /// Loads the full result, sets total to its row count, and copies rows from the zero-based
        /// page offset. With pageno 2 and pagesize 20 it copies rows 40 to 59. A page past the end
        /// gives an empty list.
        /// </summary>
        public IList GetPage(int pageno, int pagesize, ref int total, string sql)
        {
            System.Data.DataTable dt = DataSource.ExecuteQuery(sql);
            total = dt.Rows.Count;

            System.Collections.IList list = new System.Collections.ArrayList(pagesize);
            for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && (i < total); i++)
            {
                list.Add(dt.Rows[i]);
            }

            return list;
        }    
    }
}
