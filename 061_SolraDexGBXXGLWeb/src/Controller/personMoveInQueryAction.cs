/*
 * Searches the people moved into the current user's node, skipping moves in state 4. Filters are
 * name text, the day of endtime, and state. It joins A01, every A01_node_move column, the
 * destination node name and A01_function, ordered by A01_order. The result is paged in memory, 20
 * rows by default, and a request without "action" forwards to "first".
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
    class personMoveInQueryAction : Action
    {
        public personMoveInQueryAction()
        {

        }
        public override ActionForward Execute(HttpRequest request, HttpResponse response,ActionForm form, ActionMapping mapping)
        {
            string action = request["action"] ?? "";

            if (action == "")
               return mapping.FindForward("first");
            string person = request["person"] ?? "";
            // This variable holds the "endtime" request value, and the filter built from it
            // compares against the endtime column.
            string starttime = request["endtime"] ?? "";
            string State = request["State"] ?? ""; //流动状态
            IList list = null;
            int pageno = 0, pagesize = 20, total = 0;
            if ((request["pageno"] ?? "") != "")
                pageno = int.Parse(request["pageno"]);
            if ((request["pagesize"] ?? "") != "")
                pagesize = int.Parse(request["pagesize"]);
            if (starttime !="")
            {
                // Matches rows whose endtime falls on the same calendar day as the given value.
                starttime = " and DATEDIFF(day, '" + starttime.Trim().Replace("'", "''") + "',endtime)=0";
            }
            if (State != "")
            {
                State = " and  State='" + State.Replace("'", "''") + "'";
            }
            person = person.Replace("'", "''");
            string nodeid = UserRight.GetNodeId();

            // Moves with state 4 are excluded in the join itself; an explicit State filter is
            // added on top of that.
            string sql = "select distinct A01.A00,A01.A0101,A01f.a02_a0215_all as zw,Z_Node_ZENVEREX_R.[name] as nodename,A01_node_Move.* ,A01f.A01_order"
                +" from A01 " +
                "  inner join A01_node_move on A01_node_move.A00=a01.a00 and A01_node_move.state<>4 "+
                 " inner join Z_Node_ZENVEREX_R on Z_Node_ZENVEREX_R.nodeid=A01_node_move.Node_Des and Z_Node_ZENVEREX_R.nodeid='" + nodeid + "' left join A01_function a01f on A01f.A00=a01.a00 where   (replace(a0101,'　','') like '%" + person + "%' or a0102 like '%" + person + "%') " ;
            sql = sql +starttime + State+" order by a01f.A01_order Asc ";


            list = GetPage(pageno, pagesize, ref total, sql);
            form.Ctx.Put("persondt", list);

            DataSource.SetPagerData(form, total, pagesize, pageno);

            return mapping.FindForward("success");
        }
        /// <summary>
        /// Loads every matching row, reports the full count through total, and returns only the
        /// rows of zero-based page pageno.
        /// </summary>
        public IList GetPage(int pageno, int pagesize, ref int total, string sql)
        {
            DataTable dt = DataSource.ExecuteQuery(sql);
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
