/*
 * Builds the data for a self-defined person grid. Execute reads the columns, person ids, unit id,
 * paging and preview flags from the request and picks one of three paths: by person ids with a sql
 * value, by person ids alone, or by unit id when no person ids are given. With neither, both
 * tables stay empty. The paged table and the unpaged table then pass through filterDT, which turns
 * line breaks into HTML breaks. The results, the split column list and the total go into the form
 * context, and the view is chosen by the "forward" parameter.
 */
using System;
using System.Data;
using System.Web;
using SolraDex.GBXXGL.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace SolraDex.GBXXGL.Web.Controller
{
    class AddPersonDataToGrid : SolraDex.ezWeb.Controller.Action
    {
        public AddPersonDataToGrid() { }

        /**
        * 添加自定义人员表格数据
         * Cols 人员信息指标
         * A00 人员id，为空时，采用B00单位id
         * B00 单位id，A00与B00都为空时，返回空表
        * sql 不为空时，按A00取数的方式改变
        */
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            BAP_PersonListName_SelfDefining bpl_sd = new BAP_PersonListName_SelfDefining();

            string forword = request["forward"] == null ? "" : request["forward"];
            string strCol = request["Cols"] == null ? "" : request["Cols"];
            // A trailing comma is removed so the split further down does not produce an empty last
            // column.
            strCol = strCol.TrimEnd(',');

            //按单位获取人员时的参数，"A00":null,"B00":""code,
            string strA00 = request["A00"] == null ? "" : request["A00"];
            string strB00 = request["B00"] == null ? "" : request["B00"];

            string querysSql = request["sql"] == null ? "" : request["sql"];

            // A missing or empty pageSize defaults to 9999 rows per page. A non-numeric value
            // makes Int32.Parse throw FormatException.
            int queryPageSize = (request["pageSize"] == null || request["pageSize"] == "") ? 9999 : Int32.Parse(request["pageSize"]);
            // A missing or empty pageIndex defaults to the first page.
            int queryCurentPage = (request["pageIndex"] == null || request["pageIndex"] == "") ? 1 : Int32.Parse(request["pageIndex"]);
            string strQueryCount = "";

            DataTable dtResult = new DataTable();
            DataTable dtAll = new DataTable();//储存所有的查询结果(没有分页的)

            string strIsPreview = request["isPreview"] == null ? "" : request["isPreview"];

            // ！！！ 临时加急功能
            string strParams = request["params"] == null ? "" : request["params"];


            // Only the two person-id paths fill strQueryCount and dtAll through ref. On the unit
            // path the total stays "" and dtAll stays an empty table.
            if (strA00 != "")
            {
                // Only whether sql is present matters here: it selects the NoDemo variant, and
                // that variant is not given strB00.
                if (querysSql != "")
                {
                    dtResult = bpl_sd.GetPersonDataTableByStrColAndA00NoDemo(strCol, strA00, queryPageSize, queryCurentPage, ref strQueryCount, ref dtAll, strIsPreview, strParams);
                }
                else
                {

                    dtResult = bpl_sd.GetPersonDataTableByStrColAndA00(strCol, strA00, strB00, queryPageSize, queryCurentPage, ref strQueryCount, ref dtAll, strIsPreview, strParams);
                }
            }
            else if (strA00 == "" && strB00 != "")
            {
                string strSearchPersonCode = "{F1219A67-7290-4F79-A9B1-5FF4B8B930FE}";

                ResourceOption rso = new ResourceOption();

                string userRight = request["userRight"] == null ? "" : request["userRight"];
                string UnitRight = request["UnitRight"] == null ? "" : request["UnitRight"];
                // With no columns requested, the default code list is used. Because strCol is
                // reassigned here, the "Cols" entry stored later holds these defaults.
                if (strCol == "")
                {
                    strCol = bpl_sd.GetDefaultDmcods();
                }


                dtResult = bpl_sd.GetPersonDataTableByStrColAndB00(strCol, strB00);
            }


            dtResult = filterDT(dtResult);
            dtAll = filterDT(dtAll);
            // Splitting an empty strCol gives a one-element array holding "", so "Cols" is never
            // an empty array.
            string[] str = strCol.Split(',');
            form.Ctx.Put("Cols", str);
            form.Ctx.Put("dt", dtResult);
            form.Ctx.Put("total", strQueryCount);

            form.Ctx.Put("dtAll", dtAll);



            // The forward name comes straight from the request; when it is absent, FindForward
            // receives an empty string.
            return mapping.FindForward(forword);
        }
        /// <summary>
        /// Rewrites in place every cell that holds a carriage return or line feed so the text shows
        /// breaks in HTML, and returns the same table instance. For example, "a\r\nb" becomes
        /// "a&lt;/br&gt;&lt;/br&gt;b" after both replacements, then "a&lt;/br&gt;b" after the
        /// collapse. An empty table passes through unchanged.
        /// </summary>
        private DataTable filterDT(DataTable dt)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    // A DBNull cell converts to an empty string, so it is never rewritten.
                    string value = dt.Rows[i][j].ToString();
                    if (value.IndexOf("\r") > -1 || value.IndexOf("\n") > -1)
                    {
                        if (value.IndexOf("\r") > -1)
                        {
                            value = value.Replace("\r", "</br>");
                        }
                        if (value.IndexOf("\n") > -1)
                        {
                            value = value.Replace("\n", "</br>");
                        }
                        // A single collapse pass is not repeated, so "\n\n\n" ends as "</br></br>"
                        // rather than one break.
                        if (value.IndexOf("</br></br>") > -1)
                        {
                            value = value.Replace("</br></br>", "</br>");
                        }
                        // Tabs are converted only in cells that also contain \r or \n, because
                        // this check sits inside the outer condition.
                        if (value.IndexOf("\t") > -1)
                        {
                            value = value.Replace("\t", "</br>");
                        }
                        dt.Rows[i][j] = value;
                    }
                }
            }
            return dt;
        }
    }
}
