/*
 * Searches people with BJXA0109 = '1' in the DBConStrQY database, by unit node and by name
 * fragment, ordered by A01_Order. PageCtrl then pages the result. The view receives the full
 * table, its row count, the SQL text, the paging state and the slice for the current page. The
 * request may name the forward to use.
 */
namespace SolraDex.GBXXGL.Web.Controller
{
    using SolraDex.ezWeb.Action;
    using System;
    using System.Data;
    using System.Data.SqlClient;

    internal class PLWHGetGBInfoFromGBAll : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string personInfo = (request["personinf"] != null) ? request["personinf"] : "";
            string unitInfo = (request["unitinf"] != null) ? request["unitinf"] : "";
            // Paging values stay strings and go to PageCtrl as they are. An empty curpage becomes
            // "1".
            string pageSize = (request["pagesize"] != null) ? request["pagesize"] : "";
            string curPage = (request["curpage"] != null) ? request["curpage"] : "";
            string pageCount = (request["pagecount"] != null) ? request["pagecount"] : "";
            string isShowAll = (request["isshowall"] != null) ? request["isshowall"] : "";
            string sqlString = (request["sqlstring"] != null) ? request["sqlstring"] : "";
            // Quotes are doubled before these two values are joined into the SQL text.
            personInfo = personInfo.Replace("'", "''");
            unitInfo = unitInfo.Replace("'", "''");
            string forward = "";
            // The Forward request value picks the mapping forward. When it is absent or empty,
            // "success" is used.
            if (request["Forward"] != null)
            {
                forward = request["Forward"].ToString();
            }
            string sql = "";
            if (curPage == "")
            {
                curPage = "1";
            }
            PageCtrl ctrl = new PageCtrl();
            string condition = "";
            if (unitInfo != "")
            {
                // unitinf is matched against a01_node_r.nodeid, which keeps only people linked to
                // that node.
                condition = "and a01_node_r.nodeid = '" + unitInfo + "'  ";
            }
            if (personInfo != "")
            {
                // The fragment is tried against a0101 with spaces removed, a0101 as stored, and
                // a0102. A name stored with an inner space still matches the same name typed
                // without it.
                condition = condition + "and (replace(a01.a0101,' ','') like '%" + personInfo + "%' or a01.a0101 like '%" + personInfo + "%' or a0102 like '%" + personInfo + "%') ";
            }
            // gb22611 and A01_Function are left joins, so people with no sex code or function row
            // still appear with nulls. The inner join to a01_node_r can repeat a person once per
            // node, and DISTINCT folds identical rows back together.
            sql = "select  distinct a01.a00,a0101 as name ,a0107 as birthday, gb22611.dmcpt as sex ,a01f.A02_A0215_all as job,a01f.A01_Order from a01  left join gb22611 on a01.a0104 = gb22611.DmCod  left join A01_Function a01f on a01f.a00 = a01.a00 inner join a01_node_r on a01.a00=a01_node_r.a00 where   a01.BJXA0109 = '1'" + condition + " order by a01f.A01_Order";
            sqlString = sql;
            DataTable personTable = null;
            SqlConnection conn = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStrQY"]);
            try
            {
                conn.Open();
                SqlCommand selectCommand = conn.CreateCommand();
                selectCommand.CommandType = CommandType.Text;
                selectCommand.CommandText = sql;
                SqlDataAdapter adapter = new SqlDataAdapter(selectCommand);
                DataSet dataSet = new DataSet();
                adapter.Fill(dataSet);
                personTable = dataSet.Tables[0];
            }
            catch (Exception exception)
            {
                throw new ApplicationException(sql + exception);
            }
            finally
            {
                conn.Close();
            }
            // The page count comes from the full row count. Get_ShowTable then cuts out the rows
            // for curPage, and the previous and next flags are derived from curPage and that
            // count.
            pageCount = ctrl.GetPageCount(pageSize, personTable.Rows.Count, isShowAll).ToString();
            DataTable pageTable = ctrl.Get_ShowTable(personTable, pageSize, curPage, isShowAll);
            string prePage = ctrl.IsHavePrePage(curPage);
            string nextPage = ctrl.IsHaveNextPage(curPage, pageCount);
            form.Ctx.Put("Dt_All", personTable);
            form.Ctx.Put("AllCount", personTable.Rows.Count);
            form.Ctx.Put("strsql", sql);
            // The view gets PageCtrl's _pagesize field rather than the raw pagesize request value.
            form.Ctx.Put("pagesize", ctrl._pagesize);
            form.Ctx.Put("curpage", curPage);
            form.Ctx.Put("pagecount", pageCount);
            form.Ctx.Put("prepage", prePage);
            form.Ctx.Put("nextpage", nextPage);
            form.Ctx.Put("persondt", pageTable);
            form.Ctx.Put("isshowall", isShowAll);
            // Page links point back to this same action, so changing page repeats the search with
            // the new curpage.
            form.Ctx.Put("pageChangeUrl", "/gbxxgl/piliangweihu/PLWHGetGBInfoFromGBAll.do");
            if ("" == forward)
            {
                forward = "success";
            }
            return mapping.FindForward(forward);
        }
    }
}
