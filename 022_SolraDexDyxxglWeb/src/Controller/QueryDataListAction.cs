/*
 * Builds and runs the data-list query for a display template, then fills the form context with the
 * result table, paging, column and link settings before forwarding to the next view. Execute reads
 * the template ids, page size and list style from the request or form, gets the SQL from
 * QueryResultAction, rewrites its "${...}" placeholders, and runs it through DataSource only when
 * no placeholder is left. The helper methods do the placeholder work: IgnoreParameter swaps
 * unfilled conditions for their null-parameter form, and CheckAndReplaceSql (used for "zaldetor"
 * forwards) can load a .sql file, then fills in the role id and request values and neutralises
 * what remains. All output is shared with the view through form.Ctx.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Web;

using System.Data;

using SolraDex.Dyxxgl.Data;
using SolraDex.DataMove.Data;
using System.Configuration;


using System.IO;
using DataSource = SolraDex.Dyxxgl.Data.DataSource;

namespace SolraDex.Dyxxgl.Web.Controller
{
    /// <summary>
    /// Action that serves the query data-list page; its only state is what it writes into form.Ctx
    /// during Execute.
    /// </summary>
    class QueryDataListAction : SolraDex.ezWeb.Controller.Action 
    {
        public QueryDataListAction()
        {
           
        }
        /// <summary>
        /// Returns the forward named by the "page" value when one is present, otherwise the
        /// "forward" value, which defaults to "success"; query errors return "success" early with
        /// DataListErrInfo set.
        /// </summary>
        public override SolraDex.ezWeb.Action.ActionForward Execute
            (HttpRequest request, HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            // temps starts as {""} so the temps[0] test further down is safe when no tempid was
            // supplied.
            string[] temps = new string[] { "" }; string id = String.Empty; string did = String.Empty;
            string frompage = QueryWebCommon.GetContextValue(request, form, "forward");
            string pagesize = QueryWebCommon.GetContextValue(request, form, "pagesize");
            if (pagesize != String.Empty)
            {
                form.Ctx.Put("pagesize", pagesize);
            }

            string dataliststyle = QueryWebCommon.GetContextValue(request, form, "dataliststyle");
            // Any style other than "photo" or "report", including empty, is normalised to "list".
            if ((dataliststyle != "photo") && (dataliststyle != "report"))
            {
                dataliststyle = "list";
            }
            form.Ctx.Put("dataliststyle", dataliststyle);

            // These keys are cleared up front so that link and photo values from an earlier
            // request on the same form cannot reach a list that does not set them again.
            form.Ctx.Remove("dtresult_a00");
            form.Ctx.Remove("link_url");
            form.Ctx.Remove("link_style");
            form.Ctx.Remove("link_event");
            form.Ctx.Remove("zhaopianpath");

            if (frompage.Equals(String.Empty))
            {
                frompage = "success";
            }

            String pagenum = getPageNum(request, form);

            BAP_QUERY_TEMPLATEDAO ds = new BAP_QUERY_TEMPLATEDAO();
            string tempid = QueryWebCommon.GetContextValue(form, request, "tempid");
            // When no display template is supplied, it is looked up from the first query template
            // id.
            did = QueryWebCommon.GetContextValue_GUID(form, request, "displaytempid");

            if (tempid != String.Empty)
            {
                // A tempid of "a|b" gives temps {"a","b"}, and id becomes "a".
                temps = tempid.Split('|');
                id = temps[0];
            }
            if (did.Equals(String.Empty))
            {
                did = ds.GetBAP_QUERY_DISPLAY_TEMPLATEID(id);
            }

            // With no display columns, the whole query block is skipped and only the forwarding
            // below runs.
            int i = getDisplaytempColumnCount(did);
            if (i > 0)
            {
                string sql = String.Empty;
                BAP_QUERY_DISPLAY_TEMPLATEDAO dtempds = new BAP_QUERY_DISPLAY_TEMPLATEDAO();
                BAP_QUERY_DISPLAY_TEMPLATE bqdt = dtempds.GetBAP_QUERY_DISPLAY_TEMPLATE(did);

                QueryResultAction qs = new QueryResultAction();
                // There are three ways to build the SQL: the zaldetor variant for one template,
                // the general one for all ids in temps, or one built from the display template
                // alone when no query template was given.
                if ((temps[0] ?? "") != "")
                {
                    if (frompage.StartsWith("zaldetor", StringComparison.Ordinal))
                    {
                        sql = qs.GetSqlString_zaldetor(request, form, temps[0], did);
                    }
                    else
                    {
                        sql = qs.GetSqlString(request, form, temps, did);
                    }

                }
                else
                {
                    sql = qs.GetSqlString(request, did);
                }
                string xx = "";
                xx = QueryWebCommon.GetContextValue(request, form, "forward");
                // Only zaldetor forwards go through the .sql file lookup and the request-value
                // substitution in CheckAndReplaceSql.
                if (frompage.StartsWith("zaldetor", StringComparison.Ordinal))
                {
                    sql = CheckAndReplaceSql(request, id, sql);
                }

                // Line breaks are flattened so the later string matching on " distinct " and "
                // order " sees single spaces.
                sql = sql.Replace("\r\n", " ");

                //查询参数没有赋值，则把参数表示的wher条件删除
                if (QueryWebCommon.GetContextValue(form, request, "ismustpara") == "0")
                {
                    sql = IgnoreParameter(sql, temps);
                }

                if (sql.ToUpper().IndexOf(" distinct ") > 0 && sql.ToUpper().IndexOf(" order ") > 0)
                {
                    sql = sql.Replace(" distinct ", " ");
                }

                // A remaining "${" means a parameter was never filled; the query is not run and
                // the SQL is reported to the user instead.
                if (sql.IndexOf("${") < 0)
                {
                    try
                    {

                        System.Data.DataTable dt_result=new System.Data.DataTable ();
                        try
                        {
                             dt_result = DataSource.ExecuteQuery(sql);
                            // This finds the result column that holds the A00 field (the first by
                            // pindex). Appending "" turns a null scalar into an empty string,
                            // which skips the person lookup.
                            string cn_a00 = DataSource.ExecuteScalar("select top 1 columnname from BAP_QUERY_DISPLAY_COLUMNS where displaytemplateid ='" + did.Replace("'", "''") + "' and fldcod='A00' order by pindex") + "";

                            //如果查询结果中有a00信息，从A01表里续取相关个人字段信息
                            if (cn_a00 != String.Empty)
                            {

                                try
                                {
                                    //如果是照片部图形化布局，查相关链接或事件
                                    if ((dataliststyle == "photo") || (dataliststyle == "report"))
                                    {
                                        //取任免表连接
                                        string s_url = "select link_url,link_style,link_event from BAP_QUERY_DISPLAY_COLUMNS where displaytemplateid='" + bqdt.DisplayTemplateID.ToString().Replace("'", "''") + "' and tblcod='A01' and fldcod='A0101' and (link_url<>'' or link_style<>'' or link_event <>'' ) ";
                                        // Only the first matching A01/A0101 column's link settings
                                        // are used.
                                        DataTable dt_url = DataSource.ExecuteQuery(s_url);
                                        if (dt_url.Rows.Count > 0)
                                        {
                                            form.Ctx.Put("link_url", dt_url.Rows[0][0] + "");
                                            form.Ctx.Put("link_style", dt_url.Rows[0][1] + "");
                                            form.Ctx.Put("link_event", dt_url.Rows[0][2] + "");
                                        }


                                        // The template's ORDER BY text is removed before the query
                                        // is wrapped as a derived table, because SQL Server
                                        // rejects ORDER BY in a derived table without TOP. The
                                        // column name is bracket-quoted with "]" doubled.
                                        string ssql = "select distinct a01.a00 ,A01.A0101 ,A01.P0192A,dbo.GetPersonBaseInf(A01.A00) as PersonBaseInf from A01 where A01.A00 in (select [" + cn_a00.Replace("]", "]]") + "] from (" + (String.IsNullOrEmpty(bqdt.SqlOrderBy) ? sql : sql.Replace(bqdt.SqlOrderBy, " ")) + ") as srctable )";
                                        DataTable dt_a00 = new DataTable();
                                        dt_a00 = DataSource.ExecuteQuery(ssql);
                                        // The person rows come back in any order; sortA00 puts
                                        // them back into the order of the main result.
                                        DataTable dtrs = sortA00(dt_result, dt_a00, cn_a00);

                                        form.Ctx.Put("dtresult_a00", dtrs);

                                       
                                    }
                                    // The photo path is stored whenever an A00 column exists,
                                    // whatever the list style.
                                    string zhaopianpath = ConfigurationSettings.AppSettings["ZHAOPIAN_PATH"] + "";
                                    form.Ctx.Put("zhaopianpath", zhaopianpath);
                                }
                                catch (Exception exc)
                                {

                                }
                            }
                            //......end取a00字段,照片路显示相关信息

                        }
                        catch (Exception exc)
                        {
                            // A failing main query returns "success" at once, so dtresult, pagenum
                            // and the column data are not set.
                            form.Ctx.Put("DataListErrInfo", "sql语法错误，不能正确查询数据库。" + "\t" + exc.Message);
                            return mapping.FindForward("success");
                        }
                        form.Ctx.Put("dtresult", dt_result);
                        form.Ctx.Put("pagenum", pagenum);

                        if ((bqdt.KeyCount + "") != String.Empty)
                        {
                            form.Ctx.Put("keycount", bqdt.KeyCount.ToString());
                        }
                        if (QueryWebCommon.GetContextValue(form, request, "isshowall") == "1")
                        {
                            form.Ctx.Put("isshowall", "1");
                        }

                        BAP_QUERY_DISPLAY_COLUMNSDAO dyds = new BAP_QUERY_DISPLAY_COLUMNSDAO();
                        BAP_QUERY_DISPLAY_COLUMNS dycm = new BAP_QUERY_DISPLAY_COLUMNS();
                        // dtColumns is stored only when the template has at least one column row.
                        DataTable dtcolumns = dyds.GetBAP_QUERY_DISPLAY_COLUMNSTable_by_DisplayTemplateId(did);
                        if (dtcolumns.Rows.Count > 0)
                            form.Ctx.Put("dtColumns", dtcolumns);

                        if ((bqdt.TemplateHtml ?? "") != "")
                        {

                            form.Ctx.Put("TemplateHtml", bqdt.TemplateHtml);

                        }

                    }



                    catch (Exception exc)
                    {
                        form.Ctx.Put("DataListErrInfo", "不能正确输出查询数据，可能是模板相关程序语法错误。" + "\n" + exc.Message);
                        return mapping.FindForward("success");
                    }
                }
                else
                {
                    form.Ctx.Put("DataListErrInfo", "请给查询参数赋值 ：" + sql);
                }
                // The final SQL is exposed to the view with a "sql:" prefix, including when it
                // still contains placeholders.
                form.Ctx.Put("sql", "sql:" + sql);
                form.Ctx.Put("tempid", id);
                form.Ctx.Put("distempid", did);
            }

            //跳转      

            string _request_page = request["page"];
            // A "page" value in the request takes precedence, then one stored in the form context;
            // either one sends the request to the "next" forward.
            if ((_request_page ?? "") == "")
            {
                _request_page = form.Ctx.Get("page") + "";
            }

            if ((_request_page ?? "") != "")
            {
                form.Ctx.Put("next", _request_page);
                return mapping.FindForward("next");
            }
            else return mapping.FindForward(frompage);
        }


        /// <summary>
        /// 按照a00q前后顺序对数据结果集进行排序
        /// </summary>
        private DataTable sortA00(DataTable srcdt, DataTable dscdt, string A00ColumnName)
        {


            // The output has four string columns, A00, A0101, P0192A and PersonBaseInf, all filled
            // from the person lookup table.
            DataTable dt = new DataTable();
            DataColumn dc = new DataColumn("A00");
            dt.Columns.Add(dc);
            dc = new DataColumn("A0101");
            dt.Columns.Add(dc);
            dc = new DataColumn("P0192A");

            dt.Columns.Add(dc);
            dc = new DataColumn("PersonBaseInf");

            dt.Columns.Add(dc);
            // This walks the main result in order and emits one row per distinct A00 at its first
            // appearance, and only if the lookup has it. For example, source A00s b, a, b with
            // lookup rows {a, b} give output rows b, a.
            foreach (DataRow dr in srcdt.Rows)
            {

                string a00 = dr[A00ColumnName].ToString();
                // The A00 value is placed directly inside a DataTable.Select filter literal.
                DataRow[] rs = dscdt.Select("A00='" + a00 + "'");
                if (rs.Length > 0)
                {
                    // This skips an A00 already added, so repeated result rows produce one person
                    // row.
                    DataRow[] dtrow = dt.Select("A00='" + a00 + "'");
                    if (dtrow.Length == 0)
                    {
                        DataRow[] drs = dscdt.Select("A00='" + a00 + "'");
                        if (drs.Length > 0)
                        {
                            DataRow drr = drs[0];
                            DataRow r = dt.NewRow();
                            r.ItemArray = new object[] { drr["A00"] + "", drr["A0101"] + "", drr["P0192A"] + "" ,drr["PersonBaseInf"] + "" };
                            dt.Rows.Add(r);
                        }
                    }
                }
            }

            return dt;

        }

        /// <summary>
        /// An empty id returns 0 without querying; otherwise the COUNT(*) scalar is parsed as an
        /// int.
        /// </summary>
        private int getDisplaytempColumnCount(string displaytempid)
        {
            int i = 0;
            if (!displaytempid.Equals(String.Empty))
            {
                String sql = "select count(*) from  BAP_QUERY_DISPLAY_COLUMNS where displaytemplateid ='" + displaytempid.Replace("'", "''") + "'";
                i = int.Parse(DataSource.ExecuteScalar(sql) + "");
            }
            return i;
        }
        /// <summary>
        /// Page number from the request or form, defaulting to "1" when absent.
        /// </summary>
        private String getPageNum(HttpRequest request, SolraDex.ezWeb.Action.ActionForm form)
        {
            String pagenum = QueryWebCommon.GetContextValue(request, form, "pagenum");
            if (pagenum.Equals(String.Empty))
            {
                pagenum = "1";
            }
            return pagenum;
        }

        private String getTemp(String tempid, SolraDex.ezWeb.Action.ActionForm form)
        {
            if (tempid.Equals(String.Empty))
            {
                tempid = form.Ctx.Get("tempid") + "";
                try
                {
                    Guid tst = new Guid(tempid);
                }
                catch
                {
                    tempid = String.Empty;
                }


            }
            return tempid;
        }

        private String getDisplayTemp(String displaytempid, SolraDex.ezWeb.Action.ActionForm form)
        {
            if (displaytempid.Equals(String.Empty))
            {
                displaytempid = form.Ctx.Get("tempid") + "";
                try
                {
                    Guid tst = new Guid(displaytempid);
                }
                catch
                {
                    displaytempid = String.Empty;
                }


            }
            return displaytempid;
        }



        /// <summary>
        /// 参数没有赋值，则忽略改参数的where
        /// </summary>
        public string IgnoreParameter(string sql, string[] tempids)
        {
            #region old
            // The loop below only runs while the first "${" and the first "}" are exactly 38
            // characters apart, i.e. a 36-character token. For example, "${" at 10 and "}" at 48
            // qualify.
            string s1 = "${"; string s2 = "}";
            int p = sql.IndexOf(s1);
            int p2 = sql.IndexOf(s2);
            //直接从查询模板条件表找出这个段落的
            string temps = "";
            // Non-empty template ids become a quoted, comma-separated IN list: {"a","","b"} gives
            // 'a','b'.
            foreach (string temp in tempids)
            {
                if (temp != String.Empty)
                {
                    if (temps == "")
                    {
                        temps = "'" + temp.Replace("'", "''") + "'";
                    }
                    else
                    {
                        temps = temps + ",'" + temp.Replace("'", "''") + "'";
                    }
                }
            }
            string smark = "";
            while (p2 - p == 2 + 36)
            {
                // If the same token is found again, the last pass did not remove it, so the loop
                // stops instead of repeating forever.
                if (sql.Substring(p + 2, 36) == smark)
                {
                    break;
                }
                smark = sql.Substring(p + 2, 36);
                // This finds the template conditions whose first or second value is a parameter
                // equal to this token.
                DataTable dt = DataSource.ExecuteQuery("select querysubid from BAP_QUERY_TEMPLATEDESC where templateid in (" + temps + ") and ((value1_isparameter='1' and value1_value='" + smark.Replace("'", "''") + "') or (value2_isparameter='1' and value2_value='" + smark.Replace("'", "''") + "'))");

                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        string querysubid = dr[0].ToString() + "";
                        BAP_QUERY_TEMPLATEDESCDAO ds = new BAP_QUERY_TEMPLATEDESCDAO();
                        BAP_QUERY_TEMPLATEDESC bqt = ds.GetBAP_QUERY_TEMPLATEDESC(querysubid);
                        // Each matching condition's text is replaced by its null-parameter form.
                        sql = sql.Replace(bqt.GetValue(), bqt.GetValue_NullParameter());
                    }
                }

                // Both positions are searched again from the start of the rewritten SQL, since
                // replacements change its length.
                p = sql.IndexOf(s1);
                p2 = sql.IndexOf(s2);

            }
            return sql;
            #endregion
        }

        /// <summary>
        /// Replaces each quoted placeholder condition, '${...}' or else '$!{...}', with " 1=1 ". It
        /// cuts from the last space before the quote through the closing "}'". For example, "where
        /// x='${k}'" becomes "where 1=1 ". The loop needs the placeholder to sit past index 0.
        /// </summary>
        public string SetSqlPara2Default(string sql)
        {

            string s1 = "'${"; string s2 = "'$!{";
            string s3 = "}'";
            int p = sql.IndexOf(s1); if (p < 0) { p = sql.IndexOf(s2); s1 = s2; }
            while (p > 0)
            {
                // The end position is just past the "}'" that follows this placeholder.
                int end_position = sql.IndexOf(s3, p) + 2;

                // Trimming first means a space directly before the quote does not count, so the
                // operand and operator go with the value.
                int begin_position = sql.Substring(0, p).Trim().LastIndexOf(" ");

                sql = sql.Substring(0, begin_position) + " 1=1 " + sql.Substring(end_position);

                p = sql.IndexOf(s1); if (p < 0) { p = sql.IndexOf(s2); s1 = s2; }
            }
            return sql;
        }


        /// <summary>
        /// Reads the variable-section HTML template from the Query\Display folder under
        /// ModuleConfig.ViewPath; the two methods below do the same for the pagination and body
        /// templates.
        /// </summary>
        private String PageVariable()//获取列模板
        {

            String sourceFile = ModuleConfig.ViewPath + @"\Query\Display\QueryDataList_variable.htm";
            String sb_line = SolraDex.BAP.Util.FileUtil.GetFile(sourceFile);

            return sb_line;
        }
        private String PagePagination()//获取列模板
        {

            String sourceFile = ModuleConfig.ViewPath + @"\Query\Display\QueryDataList_Pagination.htm";
            String sb_line = SolraDex.BAP.Util.FileUtil.GetFile(sourceFile);

            return sb_line;
        }
        private String PageBody()//获取列模板
        {

            String sourceFile = ModuleConfig.ViewPath + @"\Query\Display\QueryDataList_Body.htm";
            String sb_line = SolraDex.BAP.Util.FileUtil.GetFile(sourceFile);

            return sb_line;
        }
        /// <summary>
        /// Fills "${name}" placeholders from request parameters, but only for names longer than 30
        /// characters. Single quotes in values are doubled.
        /// </summary>
        public string ReplaceValueFormRequest(string sql, HttpRequest request)
        {
            foreach (string s in request.Params)
            {
                // A null key in the parameter collection is skipped.
                if (s == null) { continue; }
                string v = request.Params[s];
                if (s.Length > 30)
                {
                    // a placeholder outside quotes gets the value as a quoted literal
                    string template = sql;
                    string escapedValue = (v ?? "").Replace("'", "''");
                    // An even number of split parts means an odd number of quotes before the
                    // match, i.e. the placeholder is already inside a literal and gets the bare
                    // value. In "a='${K}' and b=${K}" the first match is filled bare and the
                    // second is quoted.
                    sql = System.Text.RegularExpressions.Regex.Replace(sql, System.Text.RegularExpressions.Regex.Escape("${" + s + "}"), m => template.Substring(0, m.Index).Split('\'').Length % 2 == 0 ? escapedValue : "'" + escapedValue + "'");
                }
            }
            return sql;
        }

        public void Dump(System.Web.HttpRequest request)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("params:\r\n");
            foreach (string key in request.Params)
            {

                sb.Append(String.Format("{0}={1}\r\n", key, request.Params[key]));
            }
            sb.Append("QueryString:\r\n");
            foreach (string key in request.QueryString)
            {
                sb.Append(String.Format("{0}={1}\r\n", key, request.Params[key]));
            }
        }
        /// <summary>
        /// Turns the zaldetor SQL into runnable text in a fixed order: optional .sql file, role id,
        /// zaldetor where-parameters, request values, quoted defaults, and finally any leftover
        /// placeholders.
        /// </summary>
        public string CheckAndReplaceSql(System.Web.HttpRequest request, string tempid, string resultstring)
        {
            #region replceHtml
            Dump(request);
            // A marker such as "replace_sql.$abc$" makes this method load ModulePath\abc.sql,
            // which replaces the whole text when the file exists; without a marker the text is
            // returned unchanged.
            string tag = "replace_sql.$";
            int posi_tag = resultstring.IndexOf(tag);
            if (posi_tag < 0)
            {
                return resultstring;
            }
            int st1 = posi_tag + tag.Length;
            int end1 = resultstring.IndexOf("$", st1 + 1);
            if (end1 > posi_tag)
            {
                string sqlmodelname = resultstring.Substring(st1, end1 - st1) + ".sql";
                sqlmodelname = ModuleConfig.ModulePath + "\\" + sqlmodelname;
                if (File.Exists(sqlmodelname))
                {
                    resultstring = SolraDex.BAP.Util.FileUtil.GetFile(sqlmodelname);
                }
            }

            // The role-id token is filled from the session's ROLE_ID, or with an empty string when
            // that is missing.
            resultstring = resultstring.Replace(QueryResultAction.ROLEID, System.Web.HttpContext.Current.Session["ROLE_ID"] + "");

            resultstring = QueryResultAction.ReplaceWhereParam_zaldetor(request, tempid, resultstring);
            resultstring = ReplaceValueFormRequest(resultstring, request);

            resultstring = SetSqlPara2Default(resultstring);//把查询条件的值手工赋值一个，whei1=1, or xxx like '% 
            //去掉没有被替换的条件的参数部分.
            int p = resultstring.IndexOf("${"); int p2 = resultstring.IndexOf("}", p + 5);
            while (p > 0 && p2 > p)
            {
                resultstring = resultstring.Substring(0, p) + "%%" + resultstring.Substring(p2 + 1);
                p = resultstring.IndexOf("${"); p2 = resultstring.IndexOf("}", p + 5);
            }


            #endregion
            return resultstring;
        }
    }
}
