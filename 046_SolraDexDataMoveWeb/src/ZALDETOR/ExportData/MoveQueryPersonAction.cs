/*
 * Handles a person search. It builds one SQL query from the person text and an optional
 * comma-separated list of departments, runs it, and passes one page of result rows and the pager
 * data to the view. Execute adds the child nodes that Z_NodeTree_GBHiber lists under each
 * requested department, one level deep, before it filters by node. GetPage then loads the full
 * result and takes the requested page out of it in memory.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;

using System.Collections.Generic;

using System.Web;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb;
using SolraDex.BAP.Util;
using SolraDex.GBXXGL.Data;

namespace SolraDex.DataMove.Web.ZALDETOR.ExportData
{
    class MoveQueryPersonAction : SolraDex.ezWeb.Controller.Action
    {
        public MoveQueryPersonAction()
        {

        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Single quotes are doubled so the text can sit inside an SQL string literal. A
            // missing parameter becomes empty, which turns both like patterns into '%%', and that
            // matches any non-null name or a0102.
            string person = (request["person"] ?? "").Replace("'", "''");
            string b00 = request["department"] ?? "";
            IList list = null;
            int pageno = 0;
            int pagesize = 20;
            int total = 0;
            // pageno counts from zero, because GetPage starts at pageno * pagesize. A value that
            // is not a number makes int.Parse throw.
            if ((request["pageno"] ?? "") != "") pageno = int.Parse(request["pageno"]);// 当前页
            if ((request["pagesize"] ?? "") != "") pagesize = int.Parse(request["pagesize"]); // 页大小
            
            string sql = @"select  distinct a01.a00,a0101 as name ,a0107 as birthday, gb22611.dmcpt as sex ,a01f.a02_a0215_all as job,a01f.a05_A0501B as Zwdmcpt,a01f.A01_order  from a01 left join a02 on a01.a00 = a02.a00 left join gb22611 on a01.a0104 = gb22611.DmCod left join A01_Function a01f on a01f.a00 = a01.a00 left join zb02 on a02.a0201B = zb02.DmCod left join zb08 on a02.a0215b = zb08.DmCod inner join a01_node_r on a01_node_r.a00=a01.a00 where (replace(a0101,'　','') like '%" + person + "%' or a0102 like '%" + person + "%')";
            if ((b00 ?? "") != "")
            {
                // Each requested id is quoted with its inner quotes doubled. The result is used
                // first as the parent list for the child query and then as part of the node
                // filter.
                string[] b00arr = b00.Split(',');
                string b00s = "";
                string sql1 = "";
                for (int i = 0; i < b00arr.Length; i++)
                {
                    b00s += "'" + b00arr[i].ToString().Replace("'", "''") + "',";
                }
                if (b00s.EndsWith(",")) b00s = b00s.Substring(0, b00s.Length - 1);
                sql1 = "select * from Z_NodeTree_GBHiber where parentnodeid in (" + b00s + ")";
                DataTable dt = SolraDex.GBXXGL.Data.DataMoveObbevik.DataSource.ExecuteQuery(sql1);
                // The trailing comma is put back so child node ids follow the requested ones. For
                // example, departments x,y with one child z end as 'x','y','z'.
                b00s = b00s+",";
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    b00s += "'" + dt.Rows[i]["nodeid"].ToString() + "',";
                }
                if (b00s.EndsWith(",")) b00s = b00s.Substring(0, b00s.Length - 1);
                sql += "  and a01_node_r.nodeid in (" + b00s + ")";
            }
            // Ordering happens in SQL, so the in-memory paging in GetPage slices an already sorted
            // result.
            sql += " order by a01f.A01_order Asc ";

            list = GetPage(pageno, pagesize, ref total, sql);
            form.Ctx.Put("persondt", list);
            SolraDex.GBXXGL.DataSource.SetPagerData(form, total, pagesize, pageno);
            return mapping.FindForward("success");
        }

        /// <summary>
        /// Runs the whole query, sets total to the full row count for the pager, and returns only
        /// the DataRows from pageno*pagesize up to pagesize rows after that. For example, pageno 2,
        /// pagesize 20 and 45 rows give rows 40 to 44. A page past the end gives an empty list.
        /// </summary>
        public IList GetPage(int pageno, int pagesize, ref int total, string sql)
        {
            DataTable dt = SolraDex.GBXXGL.DataSource.ExecuteQuery(sql);
            total = dt.Rows.Count;
            IList results = new ArrayList(pagesize);
            int beginIndex = pageno * pagesize;
            for (int x = beginIndex; x < beginIndex + pagesize && x < total; x++)
            {
                results.Add(dt.Rows[x]);
            }
            return results;
        }
    }
}
