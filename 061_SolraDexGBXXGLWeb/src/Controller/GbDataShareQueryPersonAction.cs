/*
 * Lists persons of the current node that can be copied, filtered by name and optionally by unit,
 * and returns one page of them. Execute builds a single query that joins the person tables and
 * limits rows to the user's authorised persons. It also keeps only persons whose A01_Node_R row
 * for this node has PK 1 and whose bjxa0198 is 1 or 3. GetPage runs the query, counts all rows and
 * slices out the requested page, which is stored in the form context with the pager data and
 * total.
 */
using System;
using System.Data;
using System.Collections;


using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.BAP.Util;

namespace SolraDex.GBXXGL.Web.Controller
{
    class GbDataShareQueryPersonAction : SolraDex.ezWeb.Controller.Action
    {
        public GbDataShareQueryPersonAction()
        {
        }

        /// <summary>
        /// 干部数据共享基本查询
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        /// <param name="form"></param>
        /// <param name="mapping"></param>
        /// <returns></returns>
        public override ActionForward Execute(System.Web.HttpRequest request,
            System.Web.HttpResponse response,
            ActionForm form,
            ActionMapping mapping)
        {
            // Both inputs have their quotes doubled before being put into the SQL text.
            string person = (request["person"] ?? "").Replace("'", "''");
            string department = (request["department"] ?? "").Replace("'", "''");//关于机关单位的查询？
            string strNodeId = UserRight.GetNodeId();
            string authstr = UserRight.GetPersonRight_All();
            IList dtTemp = null;

            int intPageIndex = 0;
            int intPageSize = 20;
            int total = 0;
            // pageno is zero-based and defaults to 0; pagesize defaults to 20. Non-numeric values
            // make int.Parse throw.
            if ((request["pageno"] ?? "") != "") intPageIndex = int.Parse(request["pageno"]);
            if ((request["pagesize"] ?? "") != "") intPageSize = int.Parse(request["pagesize"]);
            // person is matched as a substring of either a0101 or a0102, so an empty person
            // matches every name.
            string strSql = "select  distinct a01.a00,a0101 as name ,a0107 as birthday, gb22611.dmcpt as sex ,a01f.a02_a0215_all as job,a01f.a05_A0501B as Zwdmcpt,a01f.a05_A0501B_dmcod as Zwdmcod  from a01 left join gb22611 on a01.a0104 = gb22611.DmCod left join a02_function on a02_function.a00=a01.a00 left join A01_Function a01f on a01f.a00 = a01.a00 left join zb02 on a02_function.a0201B = zb02.DmCod  inner join (" + authstr + ")tblperson on a01.a00=tblperson.a00 inner join A01_Node_R on a01.a00 =A01_Node_R.a00 and A01_Node_R.NodeID='" + strNodeId + "' and PK ='1' where (a0101 like '%" + person + "%' or a0102 like '%" + person + "%') and(  bjxa0198='1' or  bjxa0198='3')";//只有非兼职和兼职人员在库中才会需要复制
            //加入查询条件，某单位的人员
            if ((department ?? "") != "")
            {
                // department is a comma list of unit codes turned into a quoted IN list: "D1,D2"
                // becomes 'D1','D2'.
                string[] depcodes = department.Split(',');
                string depcode = "";
                for (int i = 0; i < depcodes.Length; i++)
                    depcode += "'" + depcodes[i].ToString() + "',";
                if (depcode.EndsWith(","))
                    depcode = depcode.Substring(0, depcode.Length - 1);
                strSql += "  and a02_function.a0201B in (" + depcode + ")";
            }

            strSql += " order by a01f.a05_A0501B_dmcod Asc ";

            dtTemp = GetPage(intPageIndex, intPageSize, ref total, strSql);
            //根据auth过滤人员
            form.Ctx.Put("persondt", dtTemp);
            DataSource.SetPagerData(form, total, intPageSize, intPageIndex);
            form.Ctx.Put("total", total);
            return mapping.FindForward("success");
        }
        /// <summary>
        /// 分页使用的查询数据的方法
        /// </summary>
        /// <param name="pageno"></param>
        /// <param name="pagesize"></param>
        /// <param name="total"></param>
        /// <param name="sql"></param>
        /// <returns></returns>
        public IList GetPage(int pageno, int pagesize, ref int total, string sql)
        {
            IList list;
            // The whole result set is loaded and counted, so total is the full row count, not the
            // page size.
            DataTable tdt = DataSource.ExecuteQuery(sql);
            total = tdt.Rows.Count;
            list = new ArrayList(pagesize);
            // Rows from pageno*pagesize up to, but not including, (pageno+1)*pagesize are taken,
            // stopping at total. For example, pageno 2, pagesize 20 and 45 rows give rows 40 to
            // 44. A page beyond the end yields an empty list.
            for (int i = pageno * pagesize; i < pageno * pagesize + pagesize && i < total; i++)
            {
                list.Add(tdt.Rows[i]);
            }
            return list;
        }

    }
}
