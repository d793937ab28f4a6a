/*
 * Searches people by a name fragment, optionally within department nodes and their direct child
 * nodes, and returns one page of results to the view. Execute builds the SQL and GetPage runs it
 * once. The pager data is set from the full row count.
 */
using System;
using System.Data;

using System.Collections;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Util;
using System.Web;
using SolraDex.GBXXGL;
using SolraDex.GBXXGL.Data.DataMoveObbevik;

using NVelocity;
namespace SolraDex.GBDataMove.Web.ExportData
{
    class MoveQueryPersonAction : SolraDex.ezWeb.Controller.Action
    {

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string persons = request["person"];
            // Single quotes are doubled for the LIKE literal. A missing person parameter
            // concatenates as empty, which gives '%%'.
            persons = persons == null ? null : persons.Replace("'", "''");

            string department = request["department"] == null ? "" : request["department"];
            IList theData = null ;
            int pageno = 0;
            int pagesize = 20;
            int totil = 0;
            // pageno is zero-based and pagesize defaults to 20; int.Parse throws on values that
            // are not numbers.
            if ((request["pageno"] == null ? "" : request["pageno"]) != "")
                pageno = int.Parse(request["pageno"]);
            if ((request["pagesize"] == null ? "" : request["pagesize"]) != "")
                pagesize = int.Parse(request["pagesize"]);

            string sql = "select  distinct a01.a00,a0101 as name ,a0107 as birthday, gb22611.dmcpt as sex "
                + ",a01f.a02_a0215_all as job,a01f.a05_A0501B as Zwdmcpt,a01f.A01_order  "
                + " from a01 left join a02 on a01.a00 = a02.a00 "
                + "left join gb22611 on a01.a0104 = gb22611.DmCod "
                + " left join A01_Function a01f on a01f.a00 = a01.a00 "
                + " left join zb02 on a02.a0201B = zb02.DmCod "
                + " left join zb08 on a02.a0215b = zb08.DmCod inner join a01_node_r on a01_node_r.a00=a01.a00 where (replace(a0101,'　','') like " + "'%" + persons + "%'" + " or a0102 like " + "'%" + persons + "%'" + ")";



            if ((department == null ? "" : department) != "")
            {
                string[] strs = department.Split(',');
                string str = "";
                string gbTreeStr = "";
                for (int i = 0; i < strs.Length; i++)
                    str += "'" + strs[i].ToString().Replace("'", "''") + "',";
                if (str.EndsWith(","))
                    str = str.Substring(0, str.Length - 1);

                gbTreeStr = "select * from Z_NodeTree_GBHiber where parentnodeid in (" + str + ")";
                DataTable nodes = SolraDex.GBXXGL.Data.DataMoveObbevik.DataSource.ExecuteQuery(gbTreeStr);
                // Direct child node ids of the given parents are appended, one level only. The
                // trailing comma is trimmed afterwards, which also covers the case with no child
                // rows.
                str += ",";
                for (int i = 0; i < nodes.Rows.Count; i++)
                {
                    str += "'" + nodes.Rows[i]["nodeid"].ToString() + "',";
                }
                if (str.EndsWith(","))
                    str = str.Substring(0, str.Length - 1);
                sql += "  and a01_node_r.nodeid in (" + str + ")";
            }
            sql +=" order by a01f.A01_order Asc ";
                

            theData = GetPage(pageno, pagesize, ref totil, sql);

            form.Ctx.Put("persondt", theData);
            SolraDex.GBXXGL.DataSource.SetPagerData(form, totil, pagesize, pageno);

            return mapping.FindForward("success");

        }
        /// <summary>
        /// 分页
        /// </summary>
        public IList GetPage(int pageno, int pagesize, ref int total, string sql)
        {
            // Loads every matching row, sets total to the full count and copies only the requested
            // slice. With pageno 2 and pagesize 20 it returns rows 40 to 59, and fewer or none
            // past the end.
            DataTable data = SolraDex.GBXXGL.DataSource.ExecuteQuery(sql);

            total = data.Rows.Count;
            IList subData = new ArrayList(pagesize);
            for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
            {
                subData.Add(data.Rows[i]);
            }
            return subData;
        }
    }
}
