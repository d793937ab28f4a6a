/*
 * Builds the SQL for a query result list, runs it and puts the result table, its column setup and
 * any person photo rows into `form.Ctx` for the view, then picks a forward. `Execute` works out
 * the page settings and the query and display template ids. If the display template has columns,
 * it gets the SQL from `QueryResultAction` and post-processes it. Forwards starting with
 * "zaldetor" go through `CheckAndReplaceSql`, whose order matters: file swap, role id, where
 * parameters, request values, quoted placeholders to `1=1`, then leftovers to `%%`.
 * `IgnoreParameter` may then drop unfilled conditions. The query runs only if no `${` placeholder
 * remains, and `sortA00` lines up the photo or report rows with the main result.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Web;
using System.Configuration;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Util;
using NVelocity.Context;
using log4net;
using SolraDex.Query.Data;
using System.Data;
using SolraDex.BAP.Util;
using System.Web.SessionState;

namespace SolraDex.Query.Web.Controller
{
    class QueryDataListAction : Action
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(QueryDataListAction));

        public QueryDataListAction()
            : base()
        {
        }

        #region 结果显示
        public override ActionForward Execute(
            HttpRequest request,
            HttpResponse response,
            ActionForm form,
            ActionMapping mapping)
        {
            logger.Info("in QueryDataListAction");
            // Starts as a one-element array holding an empty string, so `tempids[0]` can be read
            // even when no template id is given.
            string[] tempids = { "" };//查询模版id
            string tempid = string.Empty;//模版id
            string displaytempid = string.Empty;//显示模版
            string curForward = QueryWebCommon.GetContextValue(request, form, "forward");


            #region 显示模版变量
            // The page size is only written when the caller supplied one; otherwise any value
            // already in the context is left untouched.
            string PageSize = QueryWebCommon.GetContextValue(request, form, "pagesize");
            if (PageSize !=string.Empty)
            {
                form.Ctx.Put("pagesize", PageSize);
            }

            string DataListStyle = QueryWebCommon.GetContextValue(request, form, "dataliststyle");
            // Any other value, including empty, falls back to "list", so the view only ever sees
            // one of three styles.
            if (DataListStyle != "photo" && DataListStyle != "report")
            {
                DataListStyle = "list";
            }
            form.Ctx.Put("dataliststyle", DataListStyle);

            // These keys are cleared up front because they are set only on the photo/report path
            // below. Values from an earlier pass must not be rendered when this pass doesn't set
            // them.
            form.Ctx.Remove("dtresult_a00");
            form.Ctx.Remove("link_url");
            form.Ctx.Remove("link_style");
            form.Ctx.Remove("link_event");
            form.Ctx.Remove("zhaopianpath");
            #endregion
            if (curForward.Equals(string.Empty))
            {
                curForward = "success";
            }

            // Defaults to "1" when no page number is given.
            string pagenum = getPageNum(request, form);
            BAP_QUERY_TEMPLATEDAO tdao = new BAP_QUERY_TEMPLATEDAO();
            // The id may join several query templates with '|'; for example "a|b" gives tempids
            // {"a","b"} and tempid "a", the one used for lookups.
            String qid=QueryWebCommon.GetContextValue(form, request, "tempid");
            displaytempid = QueryWebCommon.GetContextValue_GUID(form, request, "displaytempid");//页面或者Context中取得显示模版ID

            if (qid != string.Empty)
            {
                tempids = qid.Split('|');
                tempid = tempids[0];
            }

            // Without an explicit display template, the one recorded for the first query template
            // is used.
            if (displaytempid.Equals(string.Empty))
            {
                displaytempid = tdao.GetBAP_QUERY_DISPLAY_TEMPLATEID(tempid);
            }

            // Zero columns, including an empty display id, skips the whole query section; only the
            // forward choice below runs.
            int displaytempColumnCount = getDisplaytempColumnCount(displaytempid);

            if (displaytempColumnCount > 0)
            {
                string sql1 = string.Empty;

                BAP_QUERY_DISPLAY_TEMPLATEDAO TempDao = new BAP_QUERY_DISPLAY_TEMPLATEDAO();
                BAP_QUERY_DISPLAY_TEMPLATE tmpEntity = TempDao.GetBAP_QUERY_DISPLAY_TEMPLATE(displaytempid);
                QueryResultAction qra = new QueryResultAction();
                // Three ways to get the SQL. A zaldetor forward uses only the first template.
                // Other forwards use all templates. With no template at all, the SQL comes from
                // the display template alone.
                if (tempids[0] != null && tempids[0] != string.Empty)
                {
                    if (curForward.StartsWith("zaldetor", StringComparison.Ordinal))
                    {
                        sql1 = qra.GetSqlString_zaldetor(request, form, tempids[0], displaytempid);
                    }
                    else
                    {
                        sql1 = qra.GetSqlString(request, form, tempids, displaytempid);
                    }
                }
                else
                {
                    sql1 = qra.GetSqlString(request, displaytempid);
                }

                #region 处理sql及替换sql

                string csbmjg = "";
                csbmjg = QueryWebCommon.GetContextValue(request, form, "forward");

                // Only zaldetor forwards get file swapping, session and request value
                // substitution.
                if (curForward.StartsWith("zaldetor", StringComparison.Ordinal))
                {
                    sql1 = CheckAndReplaceSql(request, tempid, sql1);
                    logger.Info("after GetSqlString:" + sql1);
                }
                // Line breaks become spaces so later searches for space-delimited keywords also
                // match across lines.
                sql1 = sql1.Replace("\r\n", " ");

                // "0" means parameters are optional, so conditions whose parameter has no value
                // are rewritten instead of blocking the query.
                if (QueryWebCommon.GetContextValue(form, request, "ismustpara") == "0")
                {
                    sql1 = IgnoreParameter(sql1, tempids);
                }
                if (sql1.ToUpper().IndexOf(" distinct ") > 0 && sql1.ToUpper().IndexOf(" order ") > 0)
                {
                    sql1 = sql1.Replace(" distinct ", " ");
                }
                #endregion
                #region 输出查询数据

                // A remaining "${" means a parameter was never filled; the query is skipped and
                // the SQL is shown in the error message instead.
                if (sql1.IndexOf("${") < 0)
                {
                    try
                    {
                        DataTable resultTable = new DataTable();

                        // Only a failure here, in the main query, produces the SQL syntax message;
                        // errors in the photo block are caught inside it.
                        try
                        {
                            resultTable = DataSource.ExecuteQuery(sql1);

                            #region 相片输出

                            // Takes the column name of the first A00 display column by pindex.
                            // Appending "" turns a null scalar into an empty string, which means
                            // no photo data.
                            string A00 = DataSource.ExecuteScalar("select top 1 columnname from BAP_QUERY_DISPLAY_COLUMNS where displaytemplateid ='" + displaytempid + "' and fldcod='A00' order by pindex") + "";
                            if (A00 != string.Empty)
                            {
                                try
                                {
                                    if (DataListStyle == "photo" || DataListStyle == "report")
                                    {
                                        // Link settings come from the A0101 column; only the first
                                        // matching row is used.
                                        string strsql1 = "select link_url,link_style,link_event from BAP_QUERY_DISPLAY_COLUMNS where displaytemplateid='" + tmpEntity.DisplayTemplateID.ToString() + "' and tblcod='A01' and fldcod='A0101' and (link_url<>'' or link_style<>'' or link_event <>'' ) ";

                                        DataTable resultTable1 = DataSource.ExecuteQuery(strsql1);
                                        if (resultTable1.Rows.Count > 0)
                                        {
                                            form.Ctx.Put("link_url", resultTable1.Rows[0][0].ToString());
                                            form.Ctx.Put("link_style", resultTable1.Rows[0][1].ToString());
                                            form.Ctx.Put("link_event", resultTable1.Rows[0][2].ToString());
                                        }

                                        // Wraps the main SQL as a derived table and keeps the A01
                                        // persons whose A00 appears in its A00 column. The
                                        // template's ORDER BY text is removed first because SQL
                                        // Server rejects ORDER BY in a derived table without TOP.
                                        string strsql = "select distinct a01.a00 ,A01.A0101 ,A01.P0192A,dbo.GetPersonBaseInf(A01.A00) as PersonBaseInf from A01 where A01.A00 in (select [" + A00 + "] from (" + (string.IsNullOrEmpty(tmpEntity.SqlOrderBy) ? sql1 : sql1.Replace(tmpEntity.SqlOrderBy, " ")) + ") as srctable )";

                                        DataTable resultTable_A00 = new DataTable();

                                        resultTable_A00 = DataSource.ExecuteQuery(strsql);

                                        // The IN query gives no row order, so the rows are
                                        // reordered to follow the main result.
                                        DataTable dt3 = this.sortA00(resultTable, resultTable_A00, A00);
                                        form.Ctx.Put("dtresult_a00", dt3);

                                    }
                                    // A missing ZHAOPIAN_PATH setting becomes an empty string. The
                                    // path is set whenever an A00 column exists, whatever the list
                                    // style.
                                    string zhaopianpath = System.Configuration.ConfigurationSettings.AppSettings["ZHAOPIAN_PATH"] == null ? "" : System.Configuration.ConfigurationSettings.AppSettings["ZHAOPIAN_PATH"].ToString();
                                        form.Ctx.Put("zhaopianpath", zhaopianpath);
                                }
                                catch (Exception ex) { }
                            }

                            #endregion

                        }
                        catch (Exception ex)
                        {
                            form.Ctx.Put("DataListErrInfo", "sql语法错误，不能正确查询数据库。\t" + ex.Message);
                            return mapping.FindForward("success");
                        }



                        // The result and page number reach the view only when the query succeeded;
                        // both catch blocks return before this point.
                        form.Ctx.Put("dtresult", resultTable);
                        form.Ctx.Put("pagenum", pagenum);
                        if ((tmpEntity.KeyCount + "") != "")
                        {
                            form.Ctx.Put("keycount", tmpEntity.KeyCount.ToString());
                        }
                        // Only "1" is passed on; any other value leaves `isshowall` unset.
                        if (QueryWebCommon.GetContextValue(form, request, "isshowall") == "1")
                        {
                            form.Ctx.Put("isshowall", "1");
                        }

                        BAP_QUERY_DISPLAY_COLUMNSDAO dcDao =
                            new BAP_QUERY_DISPLAY_COLUMNSDAO();



                        BAP_QUERY_DISPLAY_COLUMNS dcEntity =
                            new BAP_QUERY_DISPLAY_COLUMNS();
                        // Column definitions are put only when the display template has rows, so
                        // the view must handle a missing `dtColumns`.
                        DataTable resultTableColumns =
                            dcDao.GetBAP_QUERY_DISPLAY_COLUMNSTable_by_DisplayTemplateId(displaytempid);

                        if (resultTableColumns.Rows.Count > 0)
                        {
                            form.Ctx.Put("dtColumns", resultTableColumns);
                        }

                        if ((tmpEntity.TemplateHtml + "") != "")
                        {
                            form.Ctx.Put("TemplateHtml", tmpEntity.TemplateHtml);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors raised after the query ran, while filling the context, end up
                        // here with a template error message.
                        form.Ctx.Put("DataListErrInfo",
                            "不能正确输出查询数据，可能是模板相关程序语法错误。\n" + ex.Message);
                        return mapping.FindForward("success");
                    }
                }
                else
                {
                    form.Ctx.Put("DataListErrInfo", "请给查询参数赋值 ：" + sql1);
                }

                // The SQL and ids are exposed even when parameters were missing, so the view can
                // show what would have run.
                form.Ctx.Put("sql", "sql:" + sql1);
                form.Ctx.Put("tempid", tempid);
                form.Ctx.Put("distempid", displaytempid);
                #endregion
            }

            // The page name is read from the request first, then from the context. A non-empty
            // value overrides `curForward`, is stored as "next" and sends control to the "next"
            // forward.
            string thispage = request["page"];

            if ((thispage + "") == "")
            {
                thispage = form.Ctx.Get("page") + "";
            }

            if ((thispage + "") != "")
            {
                form.Ctx.Put("next", thispage);
                return mapping.FindForward("next");
            }
            return mapping.FindForward(curForward);
        }
        #endregion
        #region 得到结果表代码
        /// <summary>
        /// Builds a four-column string table in the order of `srcdt`'s rows, taking each row's data
        /// from `dscdt` by A00. Rows with no match are skipped, and repeated A00 values are added
        /// once. Example: source A00s 3,1,3,2 with all three in `dscdt` give output rows 3,1,2.
        /// </summary>
        private DataTable sortA00(DataTable srcdt, DataTable dscdt, string A00ColumnName)
        {
            DataTable dt = new DataTable();
            DataColumn dc = new DataColumn("A00");
            dt.Columns.Add(dc);

            dc = new DataColumn("A0101");
            dt.Columns.Add(dc);

            dc = new DataColumn("P0192A");
            dt.Columns.Add(dc);

            dc = new DataColumn("PersonBaseInf");
            dt.Columns.Add(dc);

            foreach (DataRow drw in srcdt.Rows)
            {
                string A00 = drw[A00ColumnName].ToString();

                DataRow[] foundRows;
                foundRows = dscdt.Select("A00='" + A00 + "'");
                if (foundRows.Length == 0)
                {
                    continue;
                }

                DataRow[] foundRows_rr = dt.Select("A00='" + A00 + "'");
                if (foundRows_rr.Length == 0)
                {
                    DataRow[] foundRows1;
                    foundRows1 = dscdt.Select("A00='" + A00 + "'");
                    if (foundRows1.Length > 0)
                    {
                        DataRow drw1 = foundRows1[0];

                        DataRow dr1 = dt.NewRow();
                        // Appending "" stores every value as a string, with DBNull becoming empty.
                        dr1.ItemArray = new object[] { drw1["A00"] + "", drw1["A0101"] + "", drw1["P0192A"] + "", drw1["PersonBaseInf"] + "" };

                        dt.Rows.Add(dr1);
                    }
                }
            }
            return dt;
        }
        /// <summary>
        /// Returns the number of columns defined for the display template; an empty id returns 0
        /// without touching the database.
        /// </summary>
        private int getDisplaytempColumnCount(string displaytempid)
        {
            int rtn = 0;
            if (!displaytempid.Equals(string.Empty))
            {
                rtn = int.Parse(DataSource.ExecuteScalar("select count(*) from  BAP_QUERY_DISPLAY_COLUMNS where displaytemplateid ='" + displaytempid + "'").ToString());
            }
            return rtn;
        }

        private string getPageNum(HttpRequest request, ActionForm form)
        {
            string pagenum = QueryWebCommon.GetContextValue(request, form, "pagenum");
            if (pagenum.Equals(string.Empty))
            {
                pagenum = "1";
            }
            return pagenum;
        }
        private string getTemp(string tempid, ActionForm form)
        {
            if (tempid.Equals(string.Empty))
            {
                tempid = form.Ctx.Get("tempid") + "";
                try
                {
                    Guid temp = new Guid(tempid);
                }
                catch
                {
                    tempid = string.Empty;
                }
            }
            return tempid;
        }
        private string getDisplayTemp(string displaytempid, ActionForm form)
        {
            if (displaytempid.Equals(string.Empty))
            {
                displaytempid = form.Ctx.Get("tempid") + "";
                try
                {
                    Guid temp = new Guid(displaytempid);
                }
                catch
                {
                    displaytempid = string.Empty;
                }
            }
            return displaytempid;
        }
        #endregion
        #region 过滤不能赋值的参数
        /// <summary>
        /// Repeatedly takes the first `${id}` whose closing brace is exactly 38 characters after
        /// its start, so the id is 36 characters long. Each template condition in the listed
        /// templates that uses that id as a parameter value is replaced with its null-parameter
        /// form.
        /// </summary>
        public string IgnoreParameter(string sql, string[] tempids)
        {
            string replaceSymbol = "${";
            string replaceSymbol_2 = "}";

            int i = sql.IndexOf(replaceSymbol);
            int j = sql.IndexOf(replaceSymbol_2);

            string strTempIds = "";
            // Builds a quoted, comma-separated id list with quotes doubled and empty ids skipped;
            // for example {"a","b"} gives 'a','b'.
            foreach (string i_tid in tempids)
            {
                if (i_tid != string.Empty)
                {
                    if (strTempIds == "")
                    {
                        strTempIds = "'" + i_tid.Replace("'", "''") + "'";
                    }
                    else
                    {

                        strTempIds = strTempIds + ",'" + i_tid.Replace("'", "''") + "'";
                    }
                }
            }

            string lastparam = "";

            // The loop ends when the first "${" and the first "}" are no longer 38 apart. This
            // happens when none remain, or when an earlier "}" or a longer name comes first.
            while (j - i == 38)
            {
                // If the same id is still first after a pass, no condition removed it, so the loop
                // stops instead of spinning.
                if (sql.Substring(i + 2, 36) == lastparam)
                {
                    break;
                }
                lastparam = sql.Substring(i + 2, 36);
                DataTable dt = DataSource.ExecuteQuery("select querysubid from BAP_QUERY_TEMPLATEDESC where templateid in (" + strTempIds + ") and (" +
                    "(value1_isparameter='1' and value1_value='" + lastparam.Replace("'", "''") + "') " +
                    "or (value2_isparameter='1' and value2_value='" + lastparam.Replace("'", "''") + "'))");
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        string subid = dr[0].ToString();
                        BAP_QUERY_TEMPLATEDESCDAO tdao = new BAP_QUERY_TEMPLATEDESCDAO();
                        BAP_QUERY_TEMPLATEDESC tentity = tdao.GetBAP_QUERY_TEMPLATEDESC(subid);
                        sql = sql.Replace(tentity.GetValue(), tentity.GetValue_NullParameter());
                    }
                }

                i = sql.IndexOf(replaceSymbol);
                j = sql.IndexOf(replaceSymbol_2);
            }
            return sql;
        }
        #endregion
        /// <summary>
        /// Replaces each quoted placeholder, '${...}' first and then '$!{...}', together with the
        /// text back to the last space before it, by " 1=1 ". For example, "where A01.A0101='${n}'
        /// and x=1" becomes "where 1=1  and x=1".
        /// </summary>
        public string SetSqlPara2Default(string sql)
        {
            string replaceSymbol = "'${";
            string replaceSymbol_2 = "'$!{";
            string replaceSymbol_end = "}'";

            int i = sql.IndexOf(replaceSymbol);
            if (i < 0)
            {
                i = sql.IndexOf(replaceSymbol_2);
                replaceSymbol = replaceSymbol_2;
            }

            // A placeholder at index 0 yields `i` equal to 0 and ends the loop, as does a result
            // of -1.
            while (i > 0)
            {
                int end = sql.IndexOf(replaceSymbol_end, i) + 2;

                // The trimmed prefix drops the space right before the quote, so `j` lands on the
                // space before the column expression.
                int j = sql.Substring(0, i).Trim().LastIndexOf(" ");
                sql = sql.Substring(0, j) + " 1=1 " + sql.Substring(end);
                i = sql.IndexOf(replaceSymbol);
                if (i < 0)
                {
                    i = sql.IndexOf(replaceSymbol_2);
                    replaceSymbol = replaceSymbol_2;
                }

            }

            return sql;
        }

        private string PageVariable()
        {
            string s1 = ModuleConfig.ViewPath + @"\Query\Display\QueryDataList_variable.htm";
            string s2 = FileUtil.GetFile(s1);
            return s2;
        }

        private string PagePagination()
        {
            string s1 = ModuleConfig.ViewPath + @"\Query\Display\QueryDataList_Pagination.htm";
            string s2 = FileUtil.GetFile(s1);
            return s2;
        }
        private string PageBody()
        {
            string s1 = ModuleConfig.ViewPath + @"\Query\Display\QueryDataList_Body.htm";
            string s2 = FileUtil.GetFile(s1);
            return s2;
        }
        /// <summary>
        /// Only request parameters with names longer than 30 characters are treated as placeholder
        /// ids; shorter names are ignored.
        /// </summary>
        public string ReplaceValueFormRequest(string sql, HttpRequest request)
        {
            foreach (string parameterName in request.Params)
            {
                if (parameterName == null) { continue; }
                string valueString = request.Params[parameterName];
                if (parameterName.Length > 30)
                {
                    // a placeholder outside quotes gets the value as a quoted literal
                    string template = sql;
                    string escapedValue = (valueString + "").Replace("'", "''");
                    // Matches are judged against `template`, the SQL before this replacement, so
                    // `m.Index` stays valid. Split gives an odd count when the quotes before the
                    // match are even, meaning outside quotes. Example: "x = ${id}" becomes "x =
                    // 'v'", while "x = '${id}'" becomes "x = 'v'" with the value inserted bare.
                    sql = System.Text.RegularExpressions.Regex.Replace(sql, System.Text.RegularExpressions.Regex.Escape("${" + parameterName + "}"), m => template.Substring(0, m.Index).Split('\'').Length % 2 == 0 ? escapedValue : "'" + escapedValue + "'");
                }
            }
            return sql;
        }

        /// <summary>
        /// Logs every request parameter, then the query string names, with their values looked up
        /// through `Params`, at Info level.
        /// </summary>
        public void Dump(HttpRequest request)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("params:\r\n");

            foreach (string parameter in request.Params)
            {
                sb.Append(String.Format("{0}={1}\r\n", parameter, request.Params[parameter]));
            }

            sb.Append("QueryString:\r\n");

            foreach (string parameter in request.QueryString)
            {
                sb.Append(String.Format("{0}={1}\r\n", parameter, request.Params[parameter]));
            }

            logger.Info(sb.ToString());
        }

        /// <summary>
        /// With no "replace_sql.$" marker the SQL is returned unchanged and none of the later steps
        /// run. Otherwise, for "replace_sql.$emp_list$", the name between the two '$' signs becomes
        /// `ModulePath\emp_list.sql`. If that file exists, its text replaces the whole SQL.
        /// </summary>
        public string CheckAndReplaceSql(HttpRequest request, string tempid, string resultstring)
        {
            
            Dump(request);

            string sfile = "replace_sql.$";
            int i = resultstring.IndexOf(sfile);

            #region 先替换replace_sql*
            if (i < 0)
            {
                return resultstring;
            }
            else
            {
                int begin = i + sfile.Length;
                // The search starts one past the name's first character, so the closing '$' must
                // follow at least one name character.
                int end = resultstring.IndexOf("$", begin + 1);
                if (end > i)
                {
                    string sqlFile = resultstring.Substring(begin, end - begin) + ".sql";
                    sqlFile = ModuleConfig.ModulePath + @"\" + sqlFile;
                    if (System.IO.File.Exists(sqlFile))
                    {
                        resultstring = FileUtil.GetFile(sqlFile);
                        logger.Info("read file:" + sqlFile);
                        logger.Info("sql:" + resultstring);
                    }
                }
            }
            #endregion

            // A null session role becomes an empty string.
            resultstring = resultstring.Replace(QueryResultAction.ROLEID, System.Web.HttpContext.Current.Session["ROLE_ID"] + "");

            resultstring = QueryResultAction.ReplaceWhereParam_zaldetor(request, tempid,  resultstring);

            // The order matters. Named request values fill their placeholders first, quoted ones
            // still empty become 1=1, and the loop below handles whatever is left.
            resultstring = ReplaceValueFormRequest(resultstring, request);

            resultstring = SetSqlPara2Default(resultstring);

            // Any other `${...}` becomes "%%"; the closing brace is searched from five characters
            // past the start. For example, "like '${abc}'" gives "like '%%'".
            int k = resultstring.IndexOf("${");
            int j = resultstring.IndexOf("}", k + 5);
            while (k > 0 && j > k)
            {
                resultstring = resultstring.Substring(0, k) + "%%" + resultstring.Substring(j + 1);
                k = resultstring.IndexOf("${");
                j = resultstring.IndexOf("}", k + 5);
            }

            logger.Info("after CheckAndReplaceSql:" + resultstring);

            return resultstring;
        }


    }
}
