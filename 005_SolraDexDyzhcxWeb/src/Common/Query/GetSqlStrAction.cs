/*
 * Serves a query-result listing and fills the form context that the "success" view renders. It
 * first picks the SQL to run, in this order: a checked-results subquery wrapped in a display
 * template, a ready SQL string from the context, or SQL built from a query template with its
 * ${...} parameters filled in. It then counts the matching rows, fetches one page with nested SQL
 * Server TOP queries, and sets the paging flags. Execute writes every result into form.Ctx.
 * SetParamValue, GetCurPageTableDY, GetPageCount and GetReverseOrder do the string rewriting and
 * paging arithmetic it relies on.
 */
namespace SolraDex.Dyzhcx.Web.Common.Query
{
    using SolraDex.Dyxxgl.Data;
    using SolraDex.Dyzhcx.Data.LeadAttention.Common;
    using SolraDex.Dyzhcx.Web.Util;
    using SolraDex.ezWeb.Action;
    using SolraDex.ezWeb.Controller;
    using NVelocity.Context;
    using System;
    using System.Configuration;
    using System.Data;
    using System.Text.RegularExpressions;
    using System.Web;

    /// <summary>
    /// Controller action whose Execute reads request and context values, builds and runs the query,
    /// and hands everything to the view through form.Ctx rather than through return values.
    /// </summary>
    public class GetSqlStrAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Resolves inputs and defaults, chooses the SQL source, counts rows, loads the current
        /// page, then writes data, paging flags and template metadata into the context. Every path
        /// ends in the "success" forward, including the early return on a query error in the
        /// non-list styles.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string templateId = Common.GetContextValue_GUID(form, request, "tempid");
            string displayTempId = Common.GetContextValue_GUID(form, request, "displaytempid");
            string paraValue = Common.GetContextValue(form, request, "para");
            // Concatenating with "" turns a missing context entry into an empty string, so the
            // later != "" tests also cover null.
            string sqlString = form.Ctx.Get("sqlstring") + "";
            string strD00Name = "";
            // The d00 value is looked up under "strD00" first, then "d00" through the form helper,
            // and last straight from the request. Whichever is found is used to fetch d0104 from
            // d01 for display as strNameD00, with single quotes doubled inside the literal.
            string strD00 = Common.GetContextValue(form, request, "strD00") + "";
            if (strD00 == "")
            {
                strD00 = Common.GetContextValue(form, request, "d00") + "";
            }
            if (strD00 == "")
            {
                strD00 = request["d00"] + "";
                if (strD00 != "")
                {
                    strD00Name = DataSource.ExecuteScalar("select d0104 from d01 where d00='" + strD00.Replace("'", "''") + "'") + "";
                }
            }
            else
            {
                strD00Name = DataSource.ExecuteScalar("select d0104 from d01 where d00='" + strD00.Replace("'", "''") + "'") + "";
            }
            string setPageSize = Common.GetContextValue(form, request, "pagesize");
            string setCurPage = Common.GetContextValue(form, request, "curpage");
            string pageCount = Common.GetContextValue(form, request, "pagecount");
            string setDataListStyle = Common.GetContextValue(form, request, "dataliststyle");
            string setIsShowAll = Common.GetContextValue(form, request, "isshowall");
            string resultString = Common.GetContextValue(form, request, "resultxml");
            string curCheckResultsSql = form.Ctx.Get("A00orB00Sql") + "";
            string type = Common.GetContextValue(form, request, "sqlType");
            string operSelectedFlag = Common.GetContextValue(form, request, "forward");
            string dataType = string.Empty;
            // With no template id, dataType stays empty and the switch below falls to its default.
            if (templateId != string.Empty)
            {
                dataType = BAP_QUERY_DISPLAY_TEMPLATEDAO.getTypeOfData(templateId);
            }
            string downFunc = "";
            // Maps the template's data type to the suffix stored as "urllast": "A" gives person,
            // "D" gives organ, "B" gives unit, and anything else, including empty, gives person.
            switch (dataType)
            {
                case "A":
                    downFunc = "person";
                    break;

                case "D":
                    downFunc = "organ";
                    break;

                case "B":
                    downFunc = "unit";
                    break;

                default:
                    downFunc = "person";
                    break;
            }
            form.Ctx.Put("urllast", downFunc);
            string tempType = Common.GetContextValue(form, request, "tempType");
            // The view always receives a tempType; "N" is used when none was sent.
            if (tempType != "")
            {
                form.Ctx.Put("tempType", tempType);
            }
            else
            {
                form.Ctx.Put("tempType", "N");
            }
            string strSql = "";
            string strPrePage = "";
            string strNextPage = "";
            // Page-change links posted back by the view go to this address.
            string pageurl = "/Dyzhcx/Common/Query/GetSqlStrForFY.do";
            int index = 0;
            DataTable newdt = new DataTable();
            DataTable dt = new DataTable();
            string keyName = "";
            // Incoming strings arrive URL-encoded. sqlString is decoded only when "judge" is
            // absent, so a caller that sets judge must send it already decoded. curCheckResultsSql
            // is always decoded.
            paraValue = HttpUtility.UrlDecode(paraValue);
            string judge = Common.GetContextValue(form, request, "judge");
            if (judge == "")
            {
                sqlString = HttpUtility.UrlDecode(sqlString);
            }
            curCheckResultsSql = HttpUtility.UrlDecode(curCheckResultsSql);
            BAP_QUERY_DISPLAY_TEMPLATEDAO displayTemp_dao = new BAP_QUERY_DISPLAY_TEMPLATEDAO();

            BAP_QUERY_DISPLAY_TEMPLATE displayTemp = new BAP_QUERY_DISPLAY_TEMPLATE();

            // A display template id counts as given only when it is non-empty and not the all-zero
            // Guid text. Both comparisons test against the same empty-Guid string.
            if ((displayTempId != "") && (displayTempId != Guid.Empty.ToString()) && (displayTempId != "00000000-0000-0000-0000-000000000000"))
            {
                displayTemp = displayTemp_dao.GetBAP_QUERY_DISPLAY_TEMPLATE(displayTempId);
                // The template's GroupId becomes the sql type, and the key column is that letter
                // plus "00"; for example GroupId "B" gives keyName "B00", which the
                // checked-results join below uses.
                type = displayTemp.GroupId;
                keyName = type + "00";
                // Loads every display template linked to the query template, so the view can offer
                // them as alternatives under "Objectdisplayid".
                string strObjectTempSql = @"select bd.* from bap_query_display_template as bd inner join BAP_QUERY_TEMPLATE_RELATION  
                                         on BAP_QUERY_TEMPLATE_RELATION.DisplayTemplateID=bd.DisplayTemplateID and 
                                         BAP_QUERY_TEMPLATE_RELATION.TemplateID='" + templateId + "'";
                form.Ctx.Put("Objectdisplayid", DataSource.ExecuteQuery(strObjectTempSql));
            }
            else
            {
                // With no display template but a checked-results subquery, a fixed display
                // template and key column are chosen by type: "B" selects b00, and every other
                // type selects a00.
                if (curCheckResultsSql != "")
                {
                    if (type == "B")
                    {
                        keyName = "b00";
                        displayTempId = "{37E87531-0519-45CE-ACC7-6E55AC6F54FD}";
                    }
                    else
                    {
                        keyName = "a00";
                        displayTempId = "64880636-8C5D-4AD1-9E32-BE670BB20AAD";
                    }
                }
                // Loads whatever id is current at this point, which may still be the incoming
                // value when there is no checked-results subquery.
                displayTemp = displayTemp_dao.GetBAP_QUERY_DISPLAY_TEMPLATE(displayTempId);
            }
            // Defaults for paging and layout: show-all off, page 1, list layout and 23 rows per
            // page.
            if (setIsShowAll == "")
            {
                setIsShowAll = "0";
            }
            if (setCurPage == "")
            {
                setCurPage = "1";
            }
            if (setDataListStyle == "")
            {
                setDataListStyle = "list";
            }
            if (setPageSize == "")
            {
                setPageSize = "23";
            }
            string sql;
            // Picks the SQL source. The checked-results subquery takes priority over the ready
            // sqlString, which takes priority over template-generated SQL.
            if (curCheckResultsSql != "")
            {
                // Joins the subquery as r1 on the key column of the type's main table. For type
                // "B" and keyName "b00" this appends " inner join (subquery) r1 on r1.b00=B01.b00"
                // after the template's select and join parts.
                sql = displayTemp.SqlSelect + " " + displayTemp.SqlJoin + " inner join ("
                        + curCheckResultsSql + ") r1 on r1." + keyName + "=" + type + "01." + keyName;
                if (displayTemp.SqlWhere != "")
                {
                    sql = sql + " where " + displayTemp.SqlWhere;
                }
                strSql = sql;
            }
            else if (sqlString != "")
            {
                // A ready SQL string is used as given, with CRLF pairs flattened to spaces so
                // later substring searches see a single line.
                strSql = sqlString;
                strSql = strSql.Replace("\r\n", " ");
            }
            else
            {
                // Template-driven path: if no display template is known yet, the query template
                // supplies its default one.
                if (displayTempId.Equals(string.Empty))
                {
                    BAP_QUERY_TEMPLATEDAO querytemp_dao = new BAP_QUERY_TEMPLATEDAO();
                    displayTempId = querytemp_dao.GetBAP_QUERY_DISPLAY_TEMPLATEID(templateId);
                }
                string resultsql = "";
                resultString = string.Empty;
                InfoQueryResultAction resultAction = new InfoQueryResultAction();
                InfoQueryDataListAction dataDataList = new InfoQueryDataListAction();
                // The SQL and its XML description are generated only when there is a query
                // template. Otherwise resultsql stays empty and only the parameter pass below runs
                // on it.
                if (templateId + "" != string.Empty)
                {
                    string debig = "";
                    if (strD00 == "")
                    {
                        strD00 = request["d00"];
                    }
                    // A client-side "undefined" is discarded in favour of the raw request value.
                    if (strD00 == "undefined")
                    {
                        strD00 = request["d00"];
                    }
                    // Both calls receive identical arguments. One returns the SQL text and the
                    // other the XML description of the same query, which is later lowercased and
                    // stored as "resultxml".
                    resultsql = resultAction.GetSqlString(request, form, templateId, displayTempId, debig, strD00, operSelectedFlag);
                    resultString = resultAction.GetSqlXML(request, form, templateId, displayTempId, debig, strD00, operSelectedFlag);
                    // Parameter values are filled into the XML for data types other than A and D,
                    // and also for the common-query flag whatever the data type.
                    if (((dataType != "A") && (dataType != "D")))
                    {
                        resultString = SetParamValue(resultString, paraValue);
                    }
                    if (operSelectedFlag == "dyxxgl_changyongchaxun")
                    {
                        resultString = SetParamValue(resultString, paraValue);
                    }
                }
                resultsql = resultsql.Replace("\r\n", " ");
                if (resultsql.ToUpper().IndexOf(" distinct ") > 0 && resultsql.ToUpper().IndexOf(" order ") > 0)
                {
                    resultsql = resultsql.Replace(" distinct ", " ");
                }
                // Template SQL always passes through SetParamValue, which returns it lowercased
                // with unfilled optional conditions replaced by 1=1.
                resultsql = SetParamValue(resultsql, paraValue);
                strSql = resultsql;
            }
            // The list layout gets its page from SQL paging below. The other layouts first run a
            // probe query and gather photo and link settings.
            if (setDataListStyle == "list")
            {
                if (setPageSize == "")
                {
                    setPageSize = "23";
                }
                // A second query narrows the previous result. It keeps the previous select list,
                // puts " from A01 " plus the new sub-SQL after it, and then appends what followed
                // " a01 " in the previous FROM clause.
                string secondQuery = Common.GetContextValue(form, request, "secondQuery");
                if (secondQuery != "")
                {
                    string previousSql = form.Ctx.Get("resultsql") + "";
                    InfoQueryResultAction secondQueryAction = new InfoQueryResultAction();
                    string secondSql = secondQueryAction.GetSql_subString(request, form, templateId, displayTempId);
                    secondSql = SetParamValue(secondSql, paraValue);
                    previousSql = HttpUtility.UrlDecode(previousSql);
                    // For a previous SQL of "select x from a01 where c order by y", the tail is "
                    // from a01 where c order by y". The next line cuts it to " where c order by
                    // y", giving "select x from A01 <secondSql> where c order by y".
                    string previousSqlTail = previousSql.Substring(previousSql.ToLower().IndexOf(" from "), previousSql.Length - previousSql.ToLower().IndexOf(" from "));
                    previousSqlTail = previousSqlTail.Substring(previousSqlTail.ToLower().IndexOf(" a01 ") + 4, previousSqlTail.Length - previousSqlTail.ToLower().IndexOf(" a01 ") - 4);
                    previousSql = previousSql.Substring(0, previousSql.ToLower().IndexOf(" from ")) + " from A01 " + secondSql + previousSqlTail;
                    strSql = previousSql;
                }
                // Tabs become spaces because the later clause searches look for words surrounded
                // by spaces.
                strSql = strSql.Replace('\t', ' ');
            }
            else
            {
                Exception Ex;
                try
                {
                    // Runs a distinct query over the fixed person columns with the same FROM and
                    // WHERE. A failure here is what triggers the syntax-error message below.
                    string photoStrSql = getPhotoSQL(strSql, " a01.a00 ,A01.A0101 ,A01.BJXa0106,dbo.GetPersonBaseInf(A01.A00) as PersonBaseInf ");
                    dt = DataSource.ExecuteQuery(photoStrSql);
                    // The first display column bound to field A00, in pindex order, decides
                    // whether photo and link settings are loaded at all.
                    string firstColName = DataSource.ExecuteScalar("select top 1 columnname from BAP_QUERY_DISPLAY_COLUMNS where displaytemplateid ='" + displayTempId + "' and fldcod='A00' order by pindex") + "";
                    if (firstColName != string.Empty)
                    {
                        try
                        {
                            // Photo and report layouts show 10 records per page. They also take
                            // the link settings of the template's A01/A0101 column when any of its
                            // link fields is non-empty.
                            if ((setDataListStyle == "photo") || (setDataListStyle == "report"))
                            {
                                setPageSize = "10";
                                string link_url = "select link_url,link_style,link_event from BAP_QUERY_DISPLAY_COLUMNS where displaytemplateid='" + displayTempId + "' and tblcod='A01' and fldcod='A0101' and (link_url<>'' or link_style<>'' or link_event <>'' ) ";
                                DataTable linkurl_dt = DataSource.ExecuteQuery(link_url);
                                if (linkurl_dt.Rows.Count > 0)
                                {
                                    form.Ctx.Put("link_url", linkurl_dt.Rows[0][0] + "");
                                    form.Ctx.Put("link_style", linkurl_dt.Rows[0][1] + "");
                                    form.Ctx.Put("link_event", linkurl_dt.Rows[0][2] + "");
                                }
                            }
                            // The photo path comes from the ZHAOPIAN_PATH appSetting. A missing
                            // key yields an empty string.
                            string zhaopianPath = System.Configuration.ConfigurationManager.AppSettings["ZHAOPIAN_PATH"] + "";
                            form.Ctx.Put("zhaopianpath", zhaopianPath);
                        }
                        catch (Exception ex_p)
                        {
                            // Errors while reading link or photo settings are caught here, so the
                            // page still renders without them.
                            Ex = ex_p;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Ex = ex;
                    // A failed probe query stops the action early. The view receives only the
                    // error text and none of the paging keys set below.
                    form.Ctx.Put("DataListErrInfo", "sql语法错误，不能正确查询数据库。" + "\t" + Ex.Message);
                    return mapping.FindForward("success");
                }
            }



            // Total matching rows, which drives page count, show-all and the last-page arithmetic.
            int maxRec = 0;
            if ((request["curnumber"] + "") != "")
            {
                // A "curnumber" sent back by an earlier page skips recounting. It must be numeric
                // or int.Parse throws.
                maxRec = int.Parse(request["curnumber"].Trim());
            }
            else
            {
                string strMax = string.Empty;
                int fromIndex = 0;
                // Counting works on the lowercased SQL up to "order by". The SQL must contain
                // "order by" here, since an IndexOf of -1 makes Substring throw.
                sql = strSql.ToLower();
                sql = sql.Substring(0, sql.IndexOf("order by"));
                // With a WHERE clause, the count is done in SQL by the key of the main table. The
                // table is recognised inside a window that ends 13 characters after the first
                // "from".
                if (sql.IndexOf("where") > 0)
                {
                    fromIndex = sql.IndexOf("from") + 13;
                    // For "select ... from a01 where ..." the trimmed prefix contains "from a01"
                    // past position 0, so the count becomes "select count(distinct a01.a00) from
                    // a01 where ...". zb02 and partymana count a.Dmcod, b01 counts b00, d01 counts
                    // d00, and any other table is counted through count(*) over a derived table.
                    if (sql.Substring(0, fromIndex).Trim().IndexOf("from a01") > 0)
                    {
                        strMax = "select count(distinct a01.a00) " + sql.Substring(sql.IndexOf("from"));
                    }
                    else if (sql.Substring(0, fromIndex).Trim().IndexOf("from zb02") > 0)
                    {
                        strMax = "select count(distinct a.Dmcod) " + sql.Substring(sql.IndexOf("from"));
                    }
                    else if (sql.Substring(0, fromIndex).Trim().IndexOf("from partymana") > 0)
                    {
                        strMax = "select count(distinct a.Dmcod) " + sql.Substring(sql.IndexOf("from"));
                    }
                    else if (sql.Substring(0, fromIndex).Trim().IndexOf("from b01") > 0)
                    {
                        strMax = "select count(distinct b01.b00) " + sql.Substring(sql.IndexOf("from"));
                    }
                    else if (sql.Substring(0, fromIndex).Trim().IndexOf("from d01") > 0)
                    {
                        strMax = "select count(distinct d01.d00) " + sql.Substring(sql.IndexOf("from"));
                    }
                    else
                        strMax = string.Format("select count(*) from ({0}) tb1", sql);
                    // The scalar must be non-null and numeric, since ToString and int.Parse run on
                    // it directly.
                    maxRec = int.Parse(DataSource.ExecuteScalar(strMax).ToString());
                }
                else
                {
                    // Without a WHERE clause, the full query is run and its rows counted in
                    // memory.
                    dt = DataSource.ExecuteQuery(strSql);
                    maxRec = dt.Rows.Count;
                }
            }


            // 展示全部数据时
            if (int.Parse(setPageSize) > maxRec || setIsShowAll == "1")
            {
                // When a page would hold every row, or show-all is set, everything is loaded as a
                // single page. For example, pagesize 23 with 15 rows gives pagesize "15", page 1
                // of 1. With 0 rows the page size becomes "0".
                setPageSize = (maxRec).ToString();
                setCurPage = "1";
                pageCount = "1";
                newdt = DataSource.ExecuteQuery(strSql);
            }
            else
            {
                // Otherwise only the current page is fetched from SQL, and the page count is the
                // rounded-up quotient from GetPageCount.
                newdt = GetCurPageTableDY(maxRec, strSql, setPageSize, setCurPage);
                pageCount = GetPageCount(setPageSize, maxRec).ToString();
            }
            string templateName = SolraDex.Dyzhcx.Data.LeadAttention.Common.BAP_QUERY_TEMPLATE.GetNameByTemplateID(templateId);
            form.Ctx.Put("templateName", templateName);

            form.Ctx.Put("pageChangeUrl", pageurl);
            form.Ctx.Put("data", newdt);
            form.Ctx.Put("strsql", strSql);
            form.Ctx.Put("pagesize", setPageSize);
            form.Ctx.Put("curpage", setCurPage);
            form.Ctx.Put("rowcount", maxRec);
            form.Ctx.Put("AllCount", maxRec);
            form.Ctx.Put("pagecount", pageCount);
            form.Ctx.Put("forward", "success");
            //检查是否是首页和尾页

            string strFirstPage = "";
            string strLast = "";
            // Navigation flags for the view, each "yes" or empty. On page 3 of 5 all four are
            // "yes". On page 1 of 1 all four stay empty.
            if (int.Parse(setCurPage) != 1)
            {
                strFirstPage = "yes";
            }
            if (int.Parse(setCurPage) != int.Parse(pageCount))
            {
                strLast = "yes";
            }
            if (int.Parse(setCurPage) - 1 > 0)
            {
                strPrePage = "yes";
            }
            if (int.Parse(setCurPage) + 1 <= int.Parse(pageCount))
            {
                strNextPage = "yes";
            }
            // The result XML is lowercased, matching the lowercasing that SetParamValue applies to
            // the SQL.
            if (resultString + "" != "") resultString = resultString.ToLower();
            form.Ctx.Put("prepage", strPrePage);
            form.Ctx.Put("lastpage", strLast);
            form.Ctx.Put("firstpage", strFirstPage);
            form.Ctx.Put("nextpage", strNextPage);
            form.Ctx.Put("pagesize", setPageSize);
            form.Ctx.Put("para", paraValue);
            form.Ctx.Put("dataliststyle", setDataListStyle);
            form.Ctx.Put("isshowall", setIsShowAll);
            // Zero-based offset of the page's first row, for row numbering; for example pagesize
            // 23 on page 3 gives 23 * 2 = 46.
            index = int.Parse(setPageSize) * (int.Parse(setCurPage) - 1);
            form.Ctx.Put("index", index);
            form.Ctx.Put("resultxml", resultString);
            BAP_QUERY_DISPLAY_COLUMNSDAO BAP_QUERY_DICOLUMNS = new BAP_QUERY_DISPLAY_COLUMNSDAO();
            // Column definitions are only put into the context when the display template has any,
            // so the view must treat a missing "dtColumns" as none.
            DataTable dtColumns = BAP_QUERY_DICOLUMNS.GetBAP_QUERY_DISPLAY_COLUMNSTable_by_DisplayTemplateId(displayTempId);
            if (dtColumns.Rows.Count > 0)
            {
                form.Ctx.Put("dtColumns", dtColumns);
            }
            // KeyCount is written only when its text form is non-empty.
            if (displayTemp.KeyCount + "" != "")
            {
                form.Ctx.Put("keycount", displayTemp.KeyCount.ToString());
            }
            string sqlFrom = Common.GetContextValue(form, request, "csqlfrom");
            form.Ctx.Put("strsqlfrom", sqlFrom);
            form.Ctx.Put("strNameD00", strD00Name);
            form.Ctx.Put("displaytempid", displayTempId);
            form.Ctx.Put("tempid", templateId);
            form.Ctx.Put("d00", strD00);
            form.Ctx.Put("queryFlag", operSelectedFlag);
            form.Ctx.Put("sqlType", type);
            // A DataSource instance is handed to the view for any lookups it runs while rendering.
            form.Ctx.Put("dataSource", new DataSource());
            return mapping.FindForward("success");
        }


        /// <summary>
        /// Rounded-up page count. For example 47 rows at 23 per page gives 2 remainder 1, so 3
        /// pages. Zero or negative row counts give 0, and a page size of "0" with rows present
        /// throws on division.
        /// </summary>
        public int GetPageCount(string _pagesize, int rowcount)
        {
            //一页显示的记录数
            int pageSize = int.Parse(_pagesize);
            int intPageCount;
            if (rowcount > 0)
            {
                //计算总页数
                intPageCount = rowcount / pageSize;
                int remainder = rowcount % pageSize;
                // A positive remainder adds the partial last page, while a zero remainder keeps
                // the quotient unchanged.
                if (remainder > 0)
                {
                    intPageCount++;
                }
                else if (remainder == 0)
                {
                    intPageCount = intPageCount;
                }
                else
                {
                    intPageCount--;
                }
            }
            else
            {
                intPageCount = 0;
            }
            return intPageCount;
        }

        /// <summary>
        /// In-memory paging over an already loaded table: copies the rows from pagesize*(page-1) up
        /// to the smaller of pagesize*page and the row count into an empty copy of the schema. For
        /// example 50 rows, size 23, page 3 gives rows 46 to 49.
        /// </summary>
        public DataTable GetCurPageTable(DataTable _dt, string _pagesize, string _pageNo)
        {
            int pagesize = int.Parse(_pagesize);
            int pageindex = int.Parse(_pageNo);
            //每页显示的总记录数
            int iPageSize;
            DataTable resultdt = new DataTable();
            // Clone copies the columns and constraints but no rows, so ImportRow below can add
            // rows with the same shape.
            resultdt = _dt.Clone();
            //判断当前页是否是最后一页
            if ((_dt.Rows.Count - pagesize * pageindex) < 0)
            {
                //是则显示剩余的全部记录数
                iPageSize = _dt.Rows.Count;
            }
            else
            {
                //否则显示指定的总记录数
                iPageSize = pagesize * pageindex;
            }
            //设置循环范围
            //开始循环语句
            int i = pagesize * (pageindex - 1);
            // A page number beyond the data makes the start index exceed the end, so the loop adds
            // nothing and an empty table is returned.
            for (; i < iPageSize; i++)
            {
                //循环生成该页记录的表格并添加数据
                resultdt.ImportRow(_dt.Rows[i]);
            }
            return resultdt;
        }

        /// <summary>
        /// Flips the direction of each comma-separated ORDER BY item, treating an item with no
        /// direction as ascending. For example "a desc, b" becomes "a asc,b desc". The nested
        /// paging queries use it to read from the end of the ordering.
        /// </summary>
        public static string GetReverseOrder(string order)
        {
            string[] parts = order.Split(',');
            for (int n = 0; n < parts.Length; n++)
            {
                string p = parts[n].Trim();
                string lower = p.ToLower();
                // The tests are case-insensitive and need a space before the keyword. The original
                // text is kept apart from the last 5 or 4 characters.
                if (lower.EndsWith(" desc")) p = p.Substring(0, p.Length - 5) + " asc";
                else if (lower.EndsWith(" asc")) p = p.Substring(0, p.Length - 4) + " desc";
                else p = p + " desc";
                parts[n] = p;
            }
            return string.Join(",", parts);
        }

        /// <summary>
        /// Fetches one page with nested TOP queries and no row-number function. Page 1 takes the
        /// top rows. The last page takes the trailing rows in reverse order and re-sorts them.
        /// Middle pages approach from whichever end is nearer. The SQL must contain an ORDER BY,
        /// and its first "by" and first "order" must belong to that clause.
        /// </summary>
        public DataTable GetCurPageTableDY(int total, string sql, string _pagesize, string _pageno)
        {
            int pagesize = int.Parse(_pagesize);
            int pageindex = int.Parse(_pageno);
            // Everything after the first "by" is the ordering, and everything before the first
            // "order" is the base query that gets wrapped.
            string strOrder = sql.Substring(sql.IndexOf("by") + 2);
            sql = sql.Substring(0, sql.IndexOf("order"));
            bool multiColumnOrder = false;
            // With several order columns, each item that mentions neither asc nor desc gets "
            // asc", so the full list with its directions can be reused or reversed verbatim.
            if (strOrder.IndexOf(",") > 0)
            {
                multiColumnOrder = true;
                string strTemp = string.Empty;
                char[] commaSeparator = { ',' };
                string[] arrorder = strOrder.Split(commaSeparator);
                for (int n = 0; n < arrorder.Length; n++)
                {
                    // These tests are plain substring searches, so an item whose column name
                    // contains "asc" or "desc" is left as it is.
                    if ((arrorder[n].IndexOf("asc") < 0) && (arrorder[n].IndexOf("desc") < 0))
                    {
                        arrorder[n] = arrorder[n] + " asc";
                    }
                    strTemp = strTemp + arrorder[n] + ",";
                }
                strOrder = strTemp.TrimEnd(commaSeparator);
            }
            else
            {
                // With one order column only its name is kept and any stated direction is dropped,
                // and the templates below apply asc or desc themselves. The trimmed text must
                // contain a space after the name, or Substring receives -1 and throws.
                multiColumnOrder = false;
                strOrder = strOrder.Trim();
                strOrder = strOrder.Substring(0, strOrder.IndexOf(" "));
            }
            string strASC = "asc";
            string strDESC = "desc";
            // First page: when the base query has no "top 0", its select list is rewritten to
            // start with "select distinct top <pagesize>" and the recognised key column. The
            // result is then ordered ascending and cut to pagesize rows.
            if (pageindex == 1)
            {
                int fromIndex = 0;
                // The rewrite is skipped for queries containing "top 0" and for those where "from"
                // is not found past position 0.
                if (sql.IndexOf("top 0") < 0)
                {
                    if (sql.IndexOf("from") > 0)
                    {
                        // As in Execute, the main table is recognised within 13 characters after
                        // the first "from".
                        fromIndex = sql.IndexOf("from") + 13;
                        if (sql.Substring(0, fromIndex).Trim().IndexOf("from a01") > 0)
                        {
                            // For "select a01.a00, a01.a0101 from a01 ..." the text from the first
                            // "a00" is kept, giving "select distinct top 23 a01.a00, a01.a0101
                            // from a01 ...".
                            sql = "select distinct top " + pagesize + " a01." + sql.Substring(sql.IndexOf("a00"));
                        }
                        else if (sql.Substring(0, fromIndex).Trim().IndexOf("from zb02") > 0)
                        {
                            sql = "select distinct top " + pagesize + " a." + sql.Substring(sql.IndexOf("dmcod"));
                        }
                        else if (sql.Substring(0, fromIndex).Trim().IndexOf("from partymana") > 0)
                        {
                            sql = "select distinct top " + pagesize + " a." + sql.Substring(sql.IndexOf("dmcod"));
                        }
                        else if (sql.Substring(0, fromIndex).Trim().IndexOf("from d01") > 0)
                        {
                            // For d01 and b01 the cut happens at the key's alias ("as d00" or "as
                            // [d00]", and likewise for b00), with the qualified key column put in
                            // front. When neither alias form is present the query stays as it is.
                            if (sql.IndexOf("as d00") > -1)
                            {
                                sql = "select distinct top " + pagesize + " d01.d00 " + sql.Substring(sql.IndexOf("as d00"));
                            }
                            else if (sql.IndexOf("as [d00]") > -1)
                            {
                                sql = "select distinct top " + pagesize + " d01.d00 " + sql.Substring(sql.IndexOf("as [d00]"));
                            }
                        }
                        else if (sql.Substring(0, fromIndex).Trim().IndexOf("from b01") > 0)
                        {
                            if (sql.IndexOf("as [b00]") > -1)
                            {
                                sql = "select distinct top " + pagesize + " b01.b00 " + sql.Substring(sql.IndexOf("as [b00]"));
                            }
                            else if (sql.IndexOf("as b00") > -1)
                            {
                                sql = "select distinct top " + pagesize + " b01.b00 " + sql.Substring(sql.IndexOf("as b00"));
                            }
                        }
                    }
                }
                if (!multiColumnOrder)
                {
                    string tmpsql1 = "select top {3} * from ({0} ) tb1 order by {1} {2}";
                    return DataSource.ExecuteQuery(string.Format(tmpsql1, sql, strOrder, strASC, pagesize));
                }
                else
                {
                    string tmpsql1 = "select top {3} * from ({0} ) tb1 order by {1} {2}";
                    // With several order columns the directions are already inside strOrder, so an
                    // empty string fills the direction slot.
                    return DataSource.ExecuteQuery(string.Format(tmpsql1, sql, strOrder, "", pagesize));
                }
            }
            // Rounded-up page count, recomputed here to detect the last page; for example 50 rows
            // at 23 per page gives 3.
            int intPageSize = total / pagesize;
            if (total % pagesize > 0)
            {
                intPageSize++;
            }
            // Last page: only the leftover rows are taken, from the end of the ordering, then
            // re-sorted into normal order.
            if (pageindex == intPageSize)
            {
                int fromIndex = 0;
                //是则显示剩余的全部记录数
                int iPageSize = total % pagesize;
                // A full last page keeps pagesize rows. For example 46 rows at 23 per page gives a
                // remainder of 0, so 23.
                if (iPageSize == 0) iPageSize = pagesize;
                if (sql.IndexOf("top 0") < 0)
                {
                    if (sql.IndexOf("from") > 0)
                    {
                        fromIndex = sql.IndexOf("from") + 13;
                        if (sql.Substring(0, fromIndex).Trim().IndexOf("from partymana") > 0)
                        {
                            sql = "select distinct top " + pagesize + " a." + sql.Substring(sql.IndexOf("dmcod"));
                        }
                        else if (sql.Substring(0, fromIndex).Trim().IndexOf("from a01") > 0)
                        {
                            sql = "select distinct top " + pagesize + " a01." + sql.Substring(sql.IndexOf("a00"));
                        }
                        else if (sql.Substring(0, fromIndex).Trim().IndexOf("from zb02") > 0)
                        {
                            sql = "select distinct top " + pagesize + " a." + sql.Substring(sql.IndexOf("dmcod"));
                        }
                        else if (sql.Substring(0, fromIndex).Trim().IndexOf("from d01") > 0)
                        {
                            sql = "select distinct top " + pagesize + " d01." + sql.Substring(sql.IndexOf("d00"));
                        }
                        else if (sql.Substring(0, fromIndex).Trim().IndexOf("from b01") > 0)
                        {
                            sql = "select distinct top " + pagesize + " b01." + sql.Substring(sql.IndexOf("b00"));
                        }
                    }
                }
                if (!multiColumnOrder)
                {
                    // With 50 rows at 23 per page, the inner query takes the top 4 by the column
                    // descending, which are the last 4 rows, and the outer query orders those 4
                    // ascending.
                    string tmpsql2 = "select * from ( select top {3} * from ({0}) tb1  order by {1} {2}) tb2  order by {1} {4}";
                    return DataSource.ExecuteQuery(string.Format(tmpsql2, sql, strOrder, strDESC, iPageSize, strASC));
                }
                else
                {
                    // For several order columns the column slot is left empty. The reversed list
                    // drives the inner TOP and the original list drives the outer sort.
                    string strOrderR = GetReverseOrder(strOrder); ;
                    string tmpsql2 = "select * from ( select top {3} * from ({0}) tb1  order by {1} {2}) tb2  order by {1} {4}";
                    return DataSource.ExecuteQuery(string.Format(tmpsql2, sql, "", strOrderR, iPageSize, strOrder));
                }
            }
            else
            {
                // Middle pages: iPageSize is the number of rows up to the end of this page, and
                // cal is the number of rows after it.
                int iPageSize = pageindex * pagesize;
                int cal = total - iPageSize;
                // The page is reached from the front when fewer rows precede its end than follow
                // it, and from the back otherwise, which keeps the inner TOP smaller.
                if (iPageSize < cal)
                {
                    int fromIndex = 0;
                    if (sql.IndexOf("top 0") < 0)
                    {
                        if (sql.IndexOf("from") > 0)
                        {
                            fromIndex = sql.IndexOf("from") + 13;
                            if (sql.Substring(0, fromIndex).Trim().IndexOf("from a01") > 0)
                            {
                                sql = "select distinct top " + iPageSize + " a01." + sql.Substring(sql.IndexOf("a00"));
                            }
                            else if (sql.Substring(0, fromIndex).Trim().IndexOf("from zb02") > 0)
                            {
                                sql = "select distinct top " + iPageSize + " a." + sql.Substring(sql.IndexOf("dmcod"));
                            }
                            else if (sql.Substring(0, fromIndex).Trim().IndexOf("from partymana") > 0)
                            {
                                sql = "select distinct top " + iPageSize + " a." + sql.Substring(sql.IndexOf("dmcod"));
                            }
                            else if (sql.Substring(0, fromIndex).Trim().IndexOf("from b01") > 0)
                            {
                                sql = "select distinct top " + iPageSize + " b01." + sql.Substring(sql.IndexOf("b00"));
                            }
                            else if (sql.Substring(0, fromIndex).Trim().IndexOf("from d01") > 0)
                            {
                                sql = "select distinct top " + iPageSize + " d01." + sql.Substring(sql.IndexOf("d00"));
                            }
                        }
                    }
                    if (!multiColumnOrder)
                    {
                        // Front approach, for example 100 rows, size 10, page 3: the top 30
                        // ascending, then the top 10 of those descending (rows 21 to 30), then
                        // ascending again.
                        string tmpsql3 = "select * from ( select top {0} * from ( select top {1} * from ({2}) tb1 order by {3} {4} ) tb2 order by {3} {5} ) tb3 order by {3} {4}";
                        return DataSource.ExecuteQuery(string.Format(tmpsql3, pagesize, iPageSize, sql, strOrder, strASC, strDESC));
                    }
                    else
                    {
                        string strOrderR = GetReverseOrder(strOrder); ;
                        string tmpsql3 = "select * from ( select top {0} * from ( select top {1} * from ({2}) tb1 order by {3} {4} ) tb2 order by {3} {5} ) tb3 order by {3} {4}";
                        // With several order columns the original list fills the ascending slots
                        // and the reversed list fills the descending one.
                        return DataSource.ExecuteQuery(string.Format(tmpsql3, pagesize, iPageSize, sql, "", strOrder, strOrderR));
                    }
                }
                else
                {
                    //是则显示剩余的全部记录数
                    if (!multiColumnOrder)
                    {
                        // Back approach, for example 100 rows, size 10, page 8: cal is 20, so the
                        // top 30 descending are rows 71 to 100, and the top 10 of those ascending
                        // are rows 71 to 80.
                        string tmpsql4 = "select top {0} * from ( select top {1} * from ({2}) tb1 order by {3} {4}) tb2 order by {3} {5}";
                        return DataSource.ExecuteQuery(string.Format(tmpsql4, pagesize, cal + pagesize, sql, strOrder, strDESC, strASC));
                    }
                    else
                    {
                        string strOrderR = GetReverseOrder(strOrder); ;
                        string tmpsql4 = "select top {0} * from ( select top {1} * from ({2}) tb1 order by {3} {4}) tb2 order by {3} {5}";
                        return DataSource.ExecuteQuery(string.Format(tmpsql4, pagesize, cal + pagesize, sql, "", strOrderR, strOrder));
                    }
                }
            }
        }

        /// <summary>
        /// 根据前台传来的参数列表赋值参数
        /// </summary>
        /// <param name="resultstring"></param>
        /// <param name="paramstr">参数列表 如：参数ID1=值1^参数ID2=值2^参数ID3=值3</param>
        /// <returns></returns>
        public string SetParamValue(string resultstring, string paramstr)
        {
            // Fills "${name}" placeholders from a "^"-separated name=value list, then replaces
            // every |...| segment that still holds a "$" with "1=1" and removes the remaining
            // pipes. The result is always lowercased. For example "where |a01.x='${p1}'| and ..."
            // with no p1 supplied becomes "where 1=1 and ...".
            if (paramstr != "")
            {
                string[] params_array = paramstr.Split('^');
                for (int i = 0; i < params_array.Length; i++)
                {
                    if (params_array[i] != "")
                    {
                        string[] para_value = { "", "" };
                        // Each non-empty item is split at its first '='. An item without '=' makes
                        // Substring receive -1 and throws.
                        para_value[0] = params_array[i].Substring(0, params_array[i].IndexOf('='));
                        para_value[1] = params_array[i].Substring(params_array[i].IndexOf('=') + 1);
                        // Parameter names lose their spaces and have underscores turned into
                        // hyphens before matching, so "p_1" fills "${p-1}".
                        para_value[0] = para_value[0].Replace(" ","");
                        para_value[0] = para_value[0].Replace("_", "-");
                        int n = resultstring.ToLower().IndexOf(para_value[0].ToLower());
                        // The name is searched case-insensitively in the text. A match at position
                        // 0, or no match, leaves that parameter unapplied.
                        if (n > 0)
                        {
                            string codetablname = GetCodeTableName(para_value[0]);
                            string strReplace = para_value[1].Replace("'", "''");
                            if (codetablname != "")
                            {
                                // A parameter bound to a code table has its value converted
                                // through that table, with '|' passed as the separator. Otherwise
                                // the value is used with its single quotes doubled.
                                strReplace = QueryCommon.GetValue_Dmcod(para_value[1], codetablname, '|');
                            }

                            // The whole text is lowercased on each replacement, so matching and
                            // output are case-insensitive.
                            resultstring = resultstring.ToLower().Replace("${" + para_value[0].ToLower() + "}", strReplace);
                        }
                    }
                }
            }
            // The loop repeats while a "$" remains past position 0. It stops once no
            // pipe-delimited segment contains one, so a "$" outside any such segment is left in
            // place.
            while (resultstring.IndexOf('$') > 0)
            {
                // The pattern matches one '|', then any run of non-pipe characters containing at
                // least one '$', then the closing '|'.
                Regex re = new Regex(@"\|[^|]*\$+[^|]*\|");
                Match mh = re.Match(resultstring);
                if (mh.Success)
                {
                    string matchText = mh.Value;
                    resultstring = resultstring.Replace(matchText, "1=1");
                }
                else
                {
                    break;
                }
            }
            // Pipes only mark optional segments, so every pipe left after the replacements is
            // removed.
            resultstring = resultstring.ToLower().Replace("|", "");
            return resultstring;
        }

        /// <summary>
        /// Builds "select distinct &lt;PhotoStr&gt;" over the same FROM and WHERE, dropping any
        /// ORDER BY. It returns an empty string unless " from " and " a01 " both occur past
        /// position 0.
        /// </summary>
        private string getPhotoSQL(string SQLStr, string PhotoStr)
        {
            string rtnStr = "";
            if (SQLStr.ToLower().IndexOf(" from ") > 0 && SQLStr.ToLower().IndexOf(" a01 ") > 0)
            {
                if (SQLStr.ToLower().IndexOf(" order ") > 0)
                    rtnStr = "select distinct " + PhotoStr + " " + SQLStr.Substring(SQLStr.ToLower().IndexOf(" from "), SQLStr.ToLower().IndexOf(" order ") - SQLStr.ToLower().IndexOf(" from "));
                else
                    rtnStr = "select distinct " + PhotoStr + " " + SQLStr.Substring(SQLStr.ToLower().IndexOf(" from "));
            }
            return rtnStr;
        }

        /// <summary>
        /// Pages people in memory. It walks the source rows, counts each distinct A00 once
        /// (1-based), and for the ones numbered mixRec to maxRec loads their person fields from
        /// A01. For example mixRec 11 and maxRec 20 yield the 11th to 20th distinct people, and the
        /// walk stops at the 21st.
        /// </summary>
        private DataTable sortA00(DataTable srcdt, string A00ColumnName, int mixRec, int maxRec)
        {
            DataTable dt = new DataTable();
            DataColumn dc = new DataColumn("A00");
            dt.Columns.Add(dc);
            dc = new DataColumn("A0101");
            dt.Columns.Add(dc);
            dc = new DataColumn("BJXa0106");
            dt.Columns.Add(dc);
            dc = new DataColumn("PersonBaseInf");
            dt.Columns.Add(dc);
            string keystr = "";
            int index = 0;
            foreach (DataRow dr in srcdt.Rows)
            {
                string A00 = dr[A00ColumnName].ToString();
                // Seen keys are kept in one string as |key| pairs. An empty A00 is found at
                // position 0, so it is never counted.
                if (keystr.IndexOf(A00) < 0)
                {
                    keystr = keystr + "|" + A00 + "|";
                    index++;
                    // A00 values with no matching A01 row still use up a position in the window,
                    // so the result can hold fewer than maxRec - mixRec + 1 rows.
                    if (index >= mixRec && index <= maxRec)
                    {
                        DataTable personInfo = DataSource.ExecuteQuery("select  a01.a00 ,A01.A0101 ,A01.BJXa0106,dbo.GetPersonBaseInf(A01.A00) as PersonBaseInf from A01 where A01.A00='" + A00 + "'");
                        if (personInfo.Rows.Count > 0)
                        {
                            DataRow newdr = dt.NewRow();
                            newdr[0] = personInfo.Rows[0]["A00"] + "";
                            newdr[1] = personInfo.Rows[0]["A0101"] + "";
                            newdr[2] = personInfo.Rows[0]["BJXa0106"] + "";
                            newdr[3] = personInfo.Rows[0]["PersonBaseInf"] + "";
                            dt.Rows.Add(newdr);
                        }
                    }
                    else if (index > maxRec)
                    {
                        break;
                    }
                }
            }
            return dt;
        }

        /// <summary>
        /// Reorders already loaded person rows: the output follows srcdt's A00 order, takes the
        /// fields from the first matching row of dscdt, and includes each A00 at most once. Keys
        /// absent from dscdt are skipped.
        /// </summary>
        private DataTable sortA00(DataTable srcdt, DataTable dscdt, string A00ColumnName)
        {
            DataTable dt = new DataTable();
            DataColumn dc = new DataColumn("A00");
            dt.Columns.Add(dc);
            dc = new DataColumn("A0101");
            dt.Columns.Add(dc);
            dc = new DataColumn("BJXa0106");
            dt.Columns.Add(dc);
            dc = new DataColumn("PersonBaseInf");
            dt.Columns.Add(dc);
            foreach (DataRow dr in srcdt.Rows)
            {
                string A00 = dr[A00ColumnName].ToString();
                // The A00 value is put into a DataTable filter expression between single quotes.
                DataRow[] lookupMatches = dscdt.Select("A00='" + A00 + "'");
                if (lookupMatches.Length > 0)
                {
                    // Checking the output table keeps a key that repeats in srcdt from being added
                    // twice.
                    DataRow[] outputMatches = dt.Select("A00='" + A00 + "'");
                    if (outputMatches.Length == 0)
                    {
                        DataRow[] lookupRows = dscdt.Select("A00='" + A00 + "'");
                        if (lookupRows.Length > 0)
                        {
                            DataRow lookupRow = lookupRows[0];
                            DataRow newdr = dt.NewRow();
                            newdr.ItemArray = new object[] { lookupRow["A00"] + "", lookupRow["A0101"] + "", lookupRow["BJXa0106"] + "", lookupRow["PersonBaseInf"] + "" };
                            dt.Rows.Add(newdr);
                        }
                    }
                }
            }
            return dt;
        }

        /// <summary>
        /// 获取参数的码表名
        /// </summary>
        /// <param name="paraid">参数ID</param>
        /// <returns>码表名</returns>
        public string GetCodeTableName(string paraid)
        {
            // Looks up the code table bound to a parameter id, with single quotes doubled inside
            // the literal.
            string querysql = "Select CodeTableName from BAP_QUERY_PARAMETER where paraID='" + paraid.Replace("'", "''") + "'";
            // A null scalar becomes an empty string through the concatenation, and SetParamValue
            // reads an empty name as no code table.
            return DataSource.ExecuteScalar(querysql) + "";
        }
    }
}
