/*
 * Searches persons in a01 whose a0101 or a0102 contains the given text and whose bjxa0198 is 1 or
 * 3, and returns one page sorted by a05_A0501B_dmcod. Execute builds the SQL from request values,
 * and GetPage runs it and slices the rows. The page, pager data and total go into the form context
 * before forwarding to success.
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
    class GBPersonQueryAction : SolraDex.ezWeb.Controller.Action
    {
        public GBPersonQueryAction()
        {

        }

        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {


            string personName = string.Empty;
            string nodeid = string.Empty;
            string curUserNodeID = UserRight.GetNodeId();
            string clause = string.Empty;
            if ((request["personName"] ?? "") != "")
            {
                personName = request["personName"] ?? "";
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
                pageno = int.Parse(request["pageno"]);
            }

            if ((request["pagesize"] ?? "") != "")
            {
                pagesize = int.Parse(request["pagesize"]);
            }

            // Doubling single quotes keeps each value inside the quoted SQL literal it is spliced
            // into.
            personName = personName.Replace("'", "''");
            nodeid = nodeid.Replace("'", "''");

            // Only the A01_Node_R row with PK='1' is joined, which is the same link the person
            // save callback replaces. DISTINCT collapses the duplicates that the other left joins
            // can produce.
            string strSql = "select  distinct a01.a00,a0101 as name ,a0107 as birthday, " +
                "gb22611.dmcpt as sex ,a01f.a02_a0215_all as job,a01f.a05_A0501B as Zwdmcpt,"+
            "a01f.a05_A0501B_dmcod as Zwdmcod "+
            " from a01 left join a02 on a01.a00 = a02.a00 left join gb22611 on a01.a0104 = gb22611.DmCod "+
            "left join A01_Function a01f on a01f.a00 = a01.a00 left join zb02 on a02.a0201B = zb02.DmCod "+
            "left join zb08 on a02.a0215b = zb08.DmCod left join A01_JB01_HuaZhuan_R on A01_JB01_HuaZhuan_R.a00 = a01.a00 "+
            "inner join A01_Node_R on a01.a00 =A01_Node_R.a00  and PK ='1' "+
            "where (a0101 like '%" + personName + "%' or a0102 like '%" + personName + "%') and(  bjxa0198='1' or  bjxa0198='3') ";
            // A given nodeid is the only node filter. The user's subtree list from GetNodeChildren
            // is built and applied only when no nodeid is given.
            if (nodeid != string.Empty)
            {
                strSql = strSql + " and A01_Node_R.NodeID='" + nodeid + "'";
            }
            else
            {
                clause = UserRight.GetNodeChildren(curUserNodeID, false);
                // Turns a list such as 5,7 into '5','7' for the IN clause.
                clause = "'" + clause.Replace(",", "','") + "'";
                if (clause.Length > 0)
                    strSql = strSql + " and A01_Node_R.nodeid in (" + clause + ")";
                else
                    strSql += " and 1<>1 ";
            }

            strSql += " order by a01f.a05_A0501B_dmcod Asc ";

            ilist = GetPage(pageno, pagesize, ref total, strSql);
            form.Ctx.Put("persondt", ilist);
            DataSource.SetPagerData(form, total, pagesize, pageno);

            form.Ctx.Put("total", total);

            return mapping.FindForward("success");
        }

        public IList GetPage(int pageno, int pagesize, ref int total, string sql)
        {
            DataTable dt = DataSource.ExecuteQuery(sql);
            total = dt.Rows.Count;
            IList list = new System.Collections.ArrayList(pagesize);
            // Every row is fetched to compute total, but only the slice is kept. With pageno 0,
            // pagesize 20 and 7 rows, all 7 are returned.
            for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
            {
                list.Add(dt.Rows[i]);
            }
            return list;
        }

    }


}
