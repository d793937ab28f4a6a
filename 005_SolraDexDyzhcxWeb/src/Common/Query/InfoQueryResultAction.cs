/*
 * Builds the SQL text for a query result page by combining a display template (its select, join,
 * where and order parts) with one or more query templates, whose filter becomes a "select distinct
 * key" subquery. The display select is tied to that subquery either through an IN condition or
 * through an inner join to an alias such as cdttable. Depending on the overload, the result is
 * then narrowed by a role limit or by an organisation code. Helpers read role limits and user
 * configuration, put request values into ${param} placeholders, merge join-table lists and double
 * single quotes in values written into SQL literals. GetSqlXML returns the parts in an XML
 * fragment instead of a single statement. Session values (USER_ID, ROLE_ID, NODE_ID) are read
 * through HttpContext.Current, so these methods need a live request with session state.
 */
namespace SolraDex.Dyzhcx.Web.Common.Query {

	using SolraDex.Dyxxgl.Data;
	using SolraDex.Dyzhcx.Web.Util;
	using SolraDex.ezWeb.Action;
	using SolraDex.ezWeb.Controller;
	using System;
	using System.Collections;
	using System.Data;
	using System.Web;
	using System.Xml;

	/**
	 * 功能描述：InfoQueryResult.aspx对应的后台处理类
	 */
	public class InfoQueryResultAction : SolraDex.ezWeb.Controller.Action {

		/// <summary>
		/// Holds the placeholder text that GetRoleLimit replaces with the session role id;
		/// GetRoleLimit writes the token as a literal and does not read this field.
		/// </summary>
		public static string ROLEID = "$ROLEID";

		public InfoQueryResultAction() {
		}
        #region GetSqlString
        /// <summary>
        /// Builds a statement from the display template alone: SqlSelect, SqlJoin, the where part
        /// and SqlOrderBy, separated by spaces. When displayid is empty, the result is an empty
        /// string.
        /// </summary>
        public string GetSqlString(System.Web.HttpRequest request, string displayid)
        {
            string joinclause = string.Empty;
            string whereclause = string.Empty;
            string fromclause = string.Empty;
            string tempwhereclause = string.Empty;
            string ordercoulmns = request.QueryString["ordercolumns"] + "";//接收查询列表排序信息
            string strSql = string.Empty;
            string queryGroupId = string.Empty;
            BAP_QUERY_TEMPLATEDAO queryTempDao = new BAP_QUERY_TEMPLATEDAO();
            BAP_QUERY_DISPLAY_TEMPLATEDAO queryDisplayDao = new BAP_QUERY_DISPLAY_TEMPLATEDAO();
            BAP_QUERY_DISPLAY_TEMPLATE displayTemp = queryDisplayDao.GetBAP_QUERY_DISPLAY_TEMPLATE(displayid);

            if (displayid != string.Empty)
            {
                // Concatenating with "" turns a null SqlWhere into an empty string, so the checks
                // below never see null.
                queryGroupId = displayTemp.SqlWhere + "";
                if (queryGroupId != string.Empty)
                {
                    // The word is searched for anywhere in the text, not only at the start. For
                    // example, "status=1" becomes " where status=1", while "WHERE status=1" is
                    // left as it is.
                    if (queryGroupId.TrimStart(' ').ToLower().IndexOf("where") < 0)
                    {
                        queryGroupId = " where " + queryGroupId;
                    }
                }

                if (tempwhereclause != string.Empty)
                {
                    if (queryGroupId != string.Empty)
                    {
                        queryGroupId = queryGroupId + " and " + tempwhereclause;
                    }
                    else
                    {
                        queryGroupId = " where " + tempwhereclause;
                    }
                }
                strSql = displayTemp.SqlSelect + " " + displayTemp.SqlJoin + " " + queryGroupId + " " + displayTemp.SqlOrderBy;
            }
            return strSql;
        }

        /// <summary>
        /// Accepts an optional "order by" followed by comma-separated names made of word
        /// characters, dots and square brackets, each optionally followed by asc or desc, with case
        /// ignored. For example, "order by A01.A00 desc, [B01].name" matches, but "len(name)" fails
        /// because parentheses are not allowed, and the caller then falls back to the template
        /// order.
        /// </summary>
        private static bool IsOrderClause(string value)
        {
            return System.Text.RegularExpressions.Regex.IsMatch(value,
                @"^\s*(order\s+by\s+)?[\w\.\[\]]+(\s+(asc|desc))?(\s*,\s*[\w\.\[\]]+(\s+(asc|desc))?)*\s*$",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Builds a statement for several query templates. Each template's where part, with its
        /// parameters filled in, is ANDed into one filter, and the display template's key must then
        /// lie IN the distinct keys that the filter returns. The first template supplies the key
        /// column, the base table and the role limit. The order comes from the request when
        /// IsOrderClause accepts it, and otherwise from the display template.
        /// </summary>
        public string GetSqlString(System.Web.HttpRequest request, ActionForm form, string[] tempids, string displayid)
        {
            string tempid = string.Empty;
            string joinclause = string.Empty;
            string whereclause = string.Empty;
            string fromclause = string.Empty;
            string tempwhereclause = string.Empty;
            string ordercoulmns = Common.GetContextValue(form, request, "ordercolumns");//接收查询列表排序信息
            string strSql = string.Empty;
            string queryGroupId = string.Empty;
            BAP_QUERY_TEMPLATEDAO queryTempDao = new BAP_QUERY_TEMPLATEDAO();
            BAP_QUERY_DISPLAY_TEMPLATEDAO queryDisplayDao = new BAP_QUERY_DISPLAY_TEMPLATEDAO();

            if (displayid != string.Empty)
            {
                DisplayTemplateSQLClause displaySQL = new DisplayTemplateSQLClause(displayid.ToString());
                string tempWhere = displaySQL.WhereClause;
                string tmpQueryGroup = string.Empty;
                string rolelimit = "";
                TemplateSQLClause tempsql = new TemplateSQLClause();
                // A non-empty displayid with an empty tempids array throws
                // IndexOutOfRangeException here.
                tempid = tempids[0];
                if (tempid != "")
                {
                    tempsql = new TemplateSQLClause(tempid);
                    // The limit text is a subquery that is matched against the base table's
                    // GroupId plus "00" column. For example, FromClause "A01" and GroupId "A" give
                    // " and ( A01.A00 in (<limit>) ) ".
                    rolelimit = GetRoleLimit(tempid);
                    if (rolelimit != string.Empty)
                    {
                        rolelimit = " and ( " + tempsql.FromClause + "." + tempsql.GroupId + "00 in (" + rolelimit + ") ) ";
                    }
                    else
                    {
                        // When no limit row exists, an always-false condition is added, so the
                        // statement returns no rows.
                        rolelimit = " and ( 1<>1 ) ";
                    }
                    // A select clause that contains "(" is treated as an expression and left
                    // unqualified; otherwise it is prefixed with the table. For example, "A00" on
                    // "A01" gives "select  distinct A01.A00 from A01".
                    fromclause = "select  distinct " + ((tempsql.SelectClause.IndexOf("(") < 0) ? tempsql.FromClause + "." : "") + tempsql.SelectClause + " from " + tempsql.FromClause;

                    IList arrJoinTable = new ArrayList();
                    // Each non-empty template filter is wrapped in parentheses and ANDed to the
                    // others. For example, "x=1" and "y=2" give "(x=1) and (y=2)".
                    for (int i = 0; i < tempids.Length; i++)
                    {
                        tempid = tempids[i];
                        TemplateSQLClause tempsqlwhere = new TemplateSQLClause(tempid);
                        if (string.Concat(tempsqlwhere.WhereClause,"") != "")
                        {
                            if (whereclause == string.Empty)
                            {
                                whereclause = "(" + ReplaceWhereParam_zaldetor(request, tempid, tempsqlwhere.WhereClause) + ")";
                            }
                            else
                            {
                                whereclause = whereclause + " and (" + ReplaceWhereParam_zaldetor(request, tempid, tempsqlwhere.WhereClause) + ")";
                            }
                        }
                        // Removes any '|' left in the accumulated filter after each template is
                        // added.
                        whereclause = whereclause.Replace("|", "");
                        if (string.Concat(tempsqlwhere.JoinClause, "") != string.Empty)
                        {
                            // A single template uses its join text word for word. With several
                            // templates, their JoinItem table names are merged without duplicates,
                            // and the joins are built once after the loop.
                            if (tempids.Length == 1)
                            {
                                joinclause = tempsqlwhere.JoinClause;
                            }
                            else
                            {
                                arrJoinTable = getSqlJoinTable(arrJoinTable, tempsqlwhere.JoinItem);
                            }
                        }

                    }//for

                    // The merged list is used only when no join text was set word for word.
                    if (string.Concat(joinclause,"") == string.Empty && arrJoinTable.Count > 0 && tempids.Length > 1)
                    {
                        joinclause = SQLClause.GetJoinString(tempsql.FromClause, arrJoinTable, true);
                    }
                }
                // With no filter at all, there is no key subquery, and only the display where part
                // and the role limit narrow the result.
                if (whereclause != "")
                {
                    whereclause = " Where " + whereclause;
                    tmpQueryGroup = fromclause + " " + joinclause + whereclause;
                }
                else
                {
                    tmpQueryGroup = "";
                }


                if (string.Concat(tempWhere,"") != "")
                {
                    // After leading spaces are trimmed and the text is lowercased, a part that
                    // does not begin with "where" gets " where (...)" around it. A part that
                    // already begins with "where" is kept and only prefixed with a space.
                    if (tempWhere.TrimStart(' ').ToLower().IndexOf("where") != 0)
                    {
                        queryGroupId = " where (" + tempWhere + ")";
                    }
                    else
                    {
                        queryGroupId = " " + tempWhere;
                    }
                    if (tmpQueryGroup != "")
                    {
                        // Adds the key condition after the display filter. For example: " where
                        // (disp) and (A01.A00 in (select  distinct A01.A00 from A01  Where (x=1))
                        // ) ".
                        queryGroupId = queryGroupId + " and (" + ((tempsql.SelectClause.IndexOf("(") < 0) ? tempsql.FromClause + "." : "") + tempsql.SelectClause + " in (" + tmpQueryGroup + ") ) ";
                    }

                }
                else
                {
                    if (tmpQueryGroup != "")
                    {
                        // With no display filter, the key condition starts the where part itself.
                        queryGroupId = queryGroupId + " where ( " + ((tempsql.SelectClause.IndexOf("(") < 0) ? tempsql.FromClause + "." : "") + tempsql.SelectClause + " in (" + tmpQueryGroup + ") ) ";
                    }
                    else
                    {
                    }
                }
                if (queryGroupId != "")
                {
                    queryGroupId = queryGroupId + " " + rolelimit + " ";
                }
                else
                {
                    // Substring(5) removes the leading " and " of the role limit. For example, "
                    // and ( 1<>1 ) " becomes " where (( 1<>1 ) )". If tempids[0] was empty,
                    // rolelimit is still empty here, so this throws ArgumentOutOfRangeException
                    // unless the display filter produced a where part.
                    queryGroupId = " where (" + rolelimit.Substring(5) + ")";
                }
                // The requested order is used only when IsOrderClause accepts it; otherwise the
                // display template's order clause, or empty, takes its place.
                if (ordercoulmns == string.Empty || !IsOrderClause(ordercoulmns))
                {
                    ordercoulmns = string.Concat(displaySQL.OrderClause, "");
                }
                strSql = displaySQL.SelectClause + " " + displaySQL.JoinClause + " " + queryGroupId + " " + ordercoulmns;
            }//if
            return strSql;
        }
        /// <summary>
        /// Single-template form of the multi-template GetSqlString. It applies no role check: the
        /// limit is the always-true " and ( 1=1 ) ", and the template's JoinClause is always used
        /// word for word.
        /// </summary>
        public string GetSqlString_zaldetor(System.Web.HttpRequest request, ActionForm form, string tempid, string displayid)
        {
            string joinclause = string.Empty;
            string whereclause = string.Empty;
            string fromclause = string.Empty;
            string tempwhereclause = string.Empty;
            string ordercoulmns = Common.GetContextValue(form, request, "ordercolumns");//接收查询列表排序信息
            string strSql = string.Empty;
            string queryGroupId = string.Empty;
            BAP_QUERY_TEMPLATEDAO queryTempDao = new BAP_QUERY_TEMPLATEDAO();
            BAP_QUERY_DISPLAY_TEMPLATEDAO queryDisplayDao = new BAP_QUERY_DISPLAY_TEMPLATEDAO();

            if (displayid != string.Empty)
            {
                DisplayTemplateSQLClause displaySQL = new DisplayTemplateSQLClause(displayid.ToString());
                string tempWhere = displaySQL.WhereClause;
                string tmpQueryGroup = string.Empty;
                string rolelimit = "";
                TemplateSQLClause tempsql = new TemplateSQLClause();
                // If tempid is empty, rolelimit stays empty, so the Substring(5) further down
                // throws unless the display template has a where part.
                if (tempid != "")
                {
                    tempsql = new TemplateSQLClause(tempid);
                    rolelimit = " and ( 1=1 ) ";
                    fromclause = "select  distinct " + ((tempsql.SelectClause.IndexOf("(") < 0) ? tempsql.FromClause + "." : "") + tempsql.SelectClause + " from " + tempsql.FromClause;
                    IList arrJoinTable = new ArrayList();
                    TemplateSQLClause tempsqlwhere = new TemplateSQLClause(tempid);
                    if (string.Concat(tempsqlwhere.WhereClause,"") != "")
                    {
                        if (whereclause == string.Empty)
                        {
                            whereclause = "(" + ReplaceWhereParam_zaldetor(request, tempid, tempsqlwhere.WhereClause) + ")";
                        }
                        else
                        {
                            whereclause = whereclause + " and (" + ReplaceWhereParam_zaldetor(request, tempid, tempsqlwhere.WhereClause) + ")";
                        }
                    }
                    whereclause = whereclause.Replace("|", "");
                    if (string.Concat(tempsqlwhere.JoinClause,"") != string.Empty)
                    {
                        joinclause = tempsqlwhere.JoinClause;
                    }
                }
                if (whereclause != "")
                {
                    whereclause = " Where " + whereclause;
                    tmpQueryGroup = fromclause + " " + joinclause + whereclause;
                }
                else
                {
                    tmpQueryGroup = "";
                }


                if (string.Concat(tempWhere,"") != "")
                {
                    if (tempWhere.TrimStart(' ').ToLower().IndexOf("where") != 0)
                    {
                        queryGroupId = " where (" + tempWhere + ")";
                    }
                    else
                    {
                        queryGroupId = " " + tempWhere;
                    }
                    if (tmpQueryGroup != "")
                    {
                        queryGroupId = queryGroupId + " and (" + ((tempsql.SelectClause.IndexOf("(") < 0) ? tempsql.FromClause + "." : "") + tempsql.SelectClause + " in (" + tmpQueryGroup + ") ) ";
                    }

                }
                else
                {
                    if (tmpQueryGroup != "")
                    {
                        queryGroupId = queryGroupId + " where ( " + ((tempsql.SelectClause.IndexOf("(") < 0) ? tempsql.FromClause + "." : "") + tempsql.SelectClause + " in (" + tmpQueryGroup + ") ) ";
                    }
                    else
                    {
                    }
                }
                if (queryGroupId != "")
                {
                    queryGroupId = queryGroupId + " " + rolelimit + " ";
                }
                else
                {
                    // Removes the leading " and " so that the always-true limit becomes the whole
                    // where part when nothing else filtered.
                    queryGroupId = " where (" + rolelimit.Substring(5) + ")";
                }
                if (ordercoulmns == string.Empty || !IsOrderClause(ordercoulmns))
                {
                    ordercoulmns = string.Concat(displaySQL.OrderClause, "");
                }
                strSql = displaySQL.SelectClause + " " + displaySQL.JoinClause + " " + queryGroupId + " " + ordercoulmns;
            }//if
            return strSql;
        }
        /// <summary>
        /// Joins the query template's filtered keys (alias cdttable, column col1) onto the display
        /// select. It then narrows the result by the organisation code strD00, in a way that
        /// depends on the template GroupId ("A", "D" or "B") and on whether queryFlag equals
        /// "dyxxgl_changyongchaxun". The display template's order clause is always used.
        /// </summary>
        public string GetSqlString(System.Web.HttpRequest request, ActionForm form, string tempid, string displayid, string rolelimit, string strD00, string queryFlag)
        {
            rolelimit = "";
            // The node id is written inside a quoted SQL literal, so its single quotes are doubled
            // first.
            string prgid = EscapeSqlValue(Convert.ToString(System.Web.HttpContext.Current.Session["NODE_ID"]));
            string wheretemp = string.Empty;
            string joinclause = string.Empty;
            string whereclause = string.Empty;
            string fromclause = string.Empty;
            string tempwhereclause = string.Empty;
            string strFiltSQL = string.Empty;//生成过滤数据规则sql语句
            string strFiltIsLogin = string.Empty;//查看是否为登录党组织
            string strSql = string.Empty;
            string queryGroupId = string.Empty;
           // When no organisation code is given (empty, or the text "undefined"), the first Dmcod
           // returned by the query below for the session node, ordered by inpfrq, is used instead.
           if (strD00 == "" || strD00 == "undefined")
            {
                string sqlSelect = @"select * from (select distinct a.Dmcod as Dmcod,IsNull(d.D00,'{00000000-0000-0000-0000-000000000000}') as ParentCod,
                                                    a.DmAbr1 as DmCpt, a.inpfrq as inpfrq from partymana a inner join d01 b on a.dmcod = b.d00 inner join D01_Node_R as r 
                                                    on b.d00 = r.D00  inner join partymana_hiber c on a.dmcod = c.dmcod and (c.dmparentlev = 0 or c.dmparentlev = 1) 
                                                    left join D01_Node_R d on c.dmparentcod = d.d00 and d.NodeID = '" + prgid + "'" +
                    "\tleft join PartyMana as p on d.d00 = p.Dmcod\twhere r.NodeID = '" + prgid + "') as OrgCod where ParentCod = '{00000000-0000-0000-0000-000000000000}' and a.canMana=1 order by inpfrq";
                strD00 = SolraDex.Dyxxgl.Data.DataSource.ExecuteScalar(sqlSelect).ToString();
            }
            
            // Escaping after the lookup covers both the caller's value and the looked-up default.
            strD00 = EscapeSqlValue(strD00);
            string sqlLogin = "select isnull(flag,0) from partymana where dmcod='" + strD00 + "'";
            // A missing organisation row gives a null scalar, which is replaced by 0, so strFlag
            // is then "0".
            string strFlag = (SolraDex.Dyxxgl.Data.DataSource.ExecuteScalar(sqlLogin) ?? 0).ToString();
            string joinclause_filt = string.Empty;
            string whereclause_filt = string.Empty;
            BAP_QUERY_TEMPLATEDAO queryTempDao = new BAP_QUERY_TEMPLATEDAO();
            BAP_QUERY_DISPLAY_TEMPLATEDAO queryDisplayDao = new BAP_QUERY_DISPLAY_TEMPLATEDAO();
            if (displayid != string.Empty || tempid != string.Empty)
            {
                DisplayTemplateSQLClause displaySQL = new DisplayTemplateSQLClause(displayid.ToString());
                TemplateSQLClause tempsql = new TemplateSQLClause(tempid);
                // The group here comes from the query template, while GetSql_subString and
                // GetSqlXML take it from the display template.
                queryGroupId = tempsql.GroupId;
                string tempWhere = displaySQL.WhereClause;
                string tmpQueryGroup = string.Empty;

                // The key is always qualified with the table and aliased col1, so the join
                // conditions below can refer to cdttable.col1. For example: "select  distinct
                // A01.A00 as col1 from A01 ".
                fromclause = "select  distinct " + tempsql.FromClause + "." + tempsql.SelectClause + " as col1 from " + tempsql.FromClause + " ";
                if (string.Concat(tempsql.JoinClause, "") != string.Empty)
                {
                    joinclause = tempsql.JoinClause;
                }

                if (tempsql.WhereClause != "")
                {
                    // A filter that does not start with "where" is wrapped, so "x=1" becomes "
                    // where ( x=1 ) ".
                    if (tempsql.WhereClause.Trim().ToLower().IndexOf("where") != 0)
                    {
                        whereclause = " where ( " + tempsql.WhereClause + " ) ";
                    }
                    else
                    {
                        whereclause = tempsql.WhereClause.ToString();
                    }
                }
                if (queryGroupId == "A" && queryFlag == "dyxxgl_changyongchaxun")
                {
                    //查询启用数据相关联的活动数据
                    if (string.Concat(tempWhere,"") != "")
                    {
                        if (tempWhere.TrimStart(' ').ToLower().IndexOf("where") == 0)
                        {
                            // Turns the display where part into an " and ..." suffix. A leading
                            // "where" is cut off (5 characters after trimming), so "where a=1"
                            // becomes " and a=1". The suffix is placed inside the IN subquery that
                            // is opened further down.
                            strFiltSQL = " and" + tempWhere.TrimStart(' ').Substring(5);
                        }
                        else
                        {
                            strFiltSQL = " and " + tempWhere;
                        }
                    }
                }

                // The group and flag branches below are separate if statements, but their
                // conditions exclude each other, so at most one sets tmpQueryGroup.
                if (whereclause != "")
                {
                    if (queryGroupId == "A" && queryFlag != "dyxxgl_changyongchaxun")
                    {
                        //查询可引用的入党积极分子（排除在当前管理组织已经作为入党积极分子及已经在当前管理组织重新入党
                        string tmpsql1 = "";
                        // For flag "0", BJXA0112 must be a child of strD00 whose canMana is 1. For
                        // flag "1", it must equal strD00. Any other flag adds no organisation
                        // condition.
                        if (strFlag == "0")
                        {
                            tmpsql1 = " and a01.BJXA0112 in (select partymana.dmcod from partymana_hiber inner join partymana on partymana_hiber.dmcod=partymana.dmcod  where dmParentcod = '" + strD00 + "' and partymana.canMana=1)";
                        }
                        if (strFlag == "1")
                        {
                            tmpsql1 = " and a01.BJXA0112 = '" + strD00 + "'";
                        }

                        tmpQueryGroup = fromclause + " " + joinclause + whereclause + tmpsql1;
                        tmpQueryGroup = " inner join (" + tmpQueryGroup + ") cdttable  on " + tempsql.FromClause + "." + tempsql.SelectClause + "=cdttable.col1 ";
                    }
                    if (queryGroupId == "D" && queryFlag != "dyxxgl_changyongchaxun")
                    {
                        //查询可引用的组织（排除在当前管理组织已经作为组织）
                        string _sql_tj1 = "";
                        string _sql_tj2 = "";
                        _sql_tj1 = "and c.DmCod in(select partymana.dmcod from partymana_hiber inner join partymana on partymana_hiber.dmcod=partymana.dmcod where c.dmParentcod ='" + strD00 + "' and partymana.canMana=1 )";

                        // Combines the children of strD00 that have canMana=1 with strD00 itself,
                        // through a union. Both halves can add " and ..." because whereclause is
                        // known to be non-empty in this branch.
                        tmpQueryGroup = fromclause + joinclause + " inner join partymana_hiber c on d01.D00 = c.dmcod " + whereclause + _sql_tj1;
                        _sql_tj2 = " union " + fromclause + " " + joinclause + whereclause + " and d01.d00= '"+strD00+"'";
                        tmpQueryGroup = " inner join (" + tmpQueryGroup + _sql_tj2 +") cdttable  on D01.D00=cdttable.col1 ";
                    }
                    // 如果是B方式的查询需要关联委员表用于获取该委员可以查询的组织信息，排除掉该委员不能查询的组织
                    if (queryGroupId == "B" && queryFlag != "dyxxgl_changyongchaxun")
                    {

                        // Keeps organisations whose parent is under strD00, or strD00 itself. The
                        // outer join through b01_d01_r links the B01 rows of the display select.
                        string _sql_tj1 = " and (c.DmparentCod in(select dmcod from partymana_hiber where c.dmParentcod ='" + strD00 + "') or d01.d00 = '" + strD00 + "')";
                        tmpQueryGroup = fromclause + joinclause + " inner join partymana_hiber c on d01.D00 = c.dmcod " + whereclause + _sql_tj1;
                        tmpQueryGroup = " inner join b01_d01_r on b01_d01_r.b00 = b01.b00 inner join (" + tmpQueryGroup + ") cdttable  on B01.B00 =cdttable.col1 ";
                    }
                    if (queryGroupId == "A" && queryFlag == "dyxxgl_changyongchaxun")
                    {
                        tmpQueryGroup = fromclause + " " + joinclause + whereclause;
                        tmpQueryGroup = " inner join (" + tmpQueryGroup + ") cdttable  on " + tempsql.FromClause + "." + tempsql.SelectClause + "=cdttable.col1 ";
                        if (queryFlag == "dyxxgl_changyongchaxun")
                        {
                            // The "in (" opened here is left unclosed on purpose. strFiltSQL is
                            // appended inside it, and the final statement for this group adds " )
                            // " to close it.
                            tmpQueryGroup = tmpQueryGroup + "  where A01.A00 in (select distinct A01.A00 from A01\tleft join (select partymana_hiber.DmCod as DmCod,partymana_hiber.dmParentcod as dmParentcod from PartyMana,partymana_hiber  where PartyMana.DmCod = partymana_hiber.DmCod and partymana_hiber.dmParentcod = '" + strD00 + "' \t                                    ) as a on A01.BJXA0112 = a.DmCod  where  (a01.BJXA0112='" + strD00 + "' or a.dmParentcod='" + strD00 + "')";
                        }
                        else
                        {
                            tmpQueryGroup = tmpQueryGroup + "  where A01.A00 in (select distinct A01.A00 from A01\tleft join (select partymana_hiber.DmCod as DmCod,partymana_hiber.dmParentcod as dmParentcod from PartyMana,partymana_hiber  where PartyMana.DmCod = partymana_hiber.DmCod and partymana_hiber.dmParentcod = '" + strD00 + "' \t                                    ) as a on A01.BJXA0112 = a.DmCod  where  (a01.BJXA0112='" + strD00 + "' or a.dmParentcod='" + strD00 + "'))";
                        }
                    }
                    // 如果是B方式的查询需要关联委员表用于获取该委员可以查询的组织信息，排除掉该委员不能查询的组织
                    if (queryGroupId == "B" && queryFlag == "dyxxgl_changyongchaxun")
                    {
                        string _sql_tj1 = "select distinct B01.B00 as B00 from B01 inner join B01_D01_r on b01.b00=B01_D01_r.b00 inner join d01 on b01_d01_r.d00=d01.d00  INNER JOIN partymana ON d01.d00 = partymana.Dmcod INNER join partymana_hiber on partymana.dmcod = partymana_hiber.dmcod\tand (D01.d00 ='" + strD00 + "' or partymana_hiber.dmParentcod = '" + strD00 + "') ";
                        // Qualifies the bare B00 argument as B01.B00, because this subquery joins
                        // B01 with B01_D01_r, which also has a b00 column.
                        if (whereclause.IndexOf("dbo.GetUnitTypeOfJB005(B00)") > -1)
                        {
                            whereclause = whereclause.Replace("dbo.GetUnitTypeOfJB005(B00)", "dbo.GetUnitTypeOfJB005(B01.B00)");
                        }
                        // This subquery selects B00 instead of col1, so the join compares B01.B00
                        // with cdttable.B00.
                        tmpQueryGroup = _sql_tj1 + joinclause + whereclause;
                        tmpQueryGroup = "  inner join (" + tmpQueryGroup + ") cdttable  on B01.B00 =cdttable.B00 ";

                    }
                    if (queryGroupId == "D" && queryFlag == "dyxxgl_changyongchaxun")
                    {
                        //查询可引用的组织（排除在当前管理组织已经作为组织）
                        string _sql_tj1 = "";
                        string _sql_tj2 = "";

                        // Same shape as the D branch without the flag, except that the inner
                        // select names partymana_hiber.dmcod explicitly.
                        _sql_tj1 = "and c.DmCod in(select partymana_hiber.dmcod from partymana_hiber inner join partymana on partymana_hiber.dmcod=partymana.dmcod where c.dmParentcod ='" + strD00 + "' and partymana.canmana=1)";
                        tmpQueryGroup = fromclause + joinclause + " inner join partymana_hiber c on d01.D00 = c.dmcod " + whereclause + _sql_tj1;
                        _sql_tj2 = " union " + fromclause + " " + joinclause + whereclause + " and d01.d00= '" + strD00 + "'";
                        tmpQueryGroup = " inner join (" + tmpQueryGroup + _sql_tj2 + ") cdttable  on D01.D00=cdttable.col1 ";

                    }
                }
                else
                {
                    tmpQueryGroup = "";
                }
                if (rolelimit != "")
                {
                    rolelimit = " inner join (" + rolelimit + ") roletable on " + displaySQL.GroupId + "01." + displaySQL.GroupId + "00 =roletable." + displaySQL.GroupId + "00  ";
                }
                // The request's order columns are not consulted in this overload.
                string ordercoulmns = string.Concat(displaySQL.OrderClause, "");
                //查询可引用的入党积极分子的基本查询需要滤掉在当前管理组织已经作为入党积极分子及已经在当前管理组织重新入党过的记录
                if (queryGroupId == "A" && queryFlag == "dyxxgl_changyongchaxun")
                {
                    // The " ) " closes the IN subquery left open in the A branch with the flag.
                    strSql = displaySQL.SelectClause + " " + displaySQL.JoinClause + rolelimit + tmpQueryGroup + " " + strFiltSQL + " ) " + ordercoulmns;
                }
                else
                {

                    strSql = displaySQL.SelectClause + " " + displaySQL.JoinClause + rolelimit + tmpQueryGroup + " " + strFiltSQL + " " + ordercoulmns;
                }
            }//if
            return strSql;
        }

        /// <summary>
        /// Returns only the inner-join fragment that ties the display table's key to the query
        /// template's filtered keys, or an empty string when the template has no filter.
        /// </summary>
        public string GetSql_subString(System.Web.HttpRequest request, ActionForm form, string tempid, string displayid)
        {
            string joinclause = string.Empty;
            string whereclause = string.Empty;
            string fromclause = string.Empty;
            string tempwhereclause = string.Empty;
            string strSql = string.Empty;
            string queryGroupId = string.Empty;
            string tmpQueryGroup = string.Empty;
            BAP_QUERY_TEMPLATEDAO queryTempDao = new BAP_QUERY_TEMPLATEDAO();
            BAP_QUERY_DISPLAY_TEMPLATEDAO queryDisplayDao = new BAP_QUERY_DISPLAY_TEMPLATEDAO();

            if (displayid != string.Empty || tempid != string.Empty)
            {
                DisplayTemplateSQLClause displaySQL = new DisplayTemplateSQLClause(displayid.ToString());
                TemplateSQLClause tempsql = new TemplateSQLClause(tempid);
                queryGroupId = displaySQL.GroupId;//--"DisplayGroup"
                string tempWhere = displaySQL.WhereClause;

                fromclause = "select  distinct " + tempsql.FromClause + "." + tempsql.SelectClause + " as col1 from " + tempsql.FromClause;
                if (string.Concat(tempsql.JoinClause, "") != string.Empty)
                {
                    joinclause = tempsql.JoinClause;
                }

                if (tempsql.WhereClause != "")
                {
                    whereclause = tempsql.WhereClause.Trim().ToLower().IndexOf("where") == 0 ? tempsql.WhereClause : " where ( " + tempsql.WhereClause + " ) ";
                }
                //临时表重命名
                System.Guid gid = System.Guid.NewGuid();
                // The alias is "A" followed by a new GUID with hyphens changed to underscores. It
                // is unique per call, so several fragments can be placed in one statement without
                // their aliases clashing, and the leading letter keeps it a valid identifier even
                // when the GUID starts with a digit.
                string prefix = "A" + gid.ToString().Replace("-", "_");
                if (whereclause != "")
                {
                    tmpQueryGroup = fromclause + " " + joinclause + whereclause;
                    tmpQueryGroup = " inner join (" + tmpQueryGroup + ") " + prefix + " on " + tempsql.FromClause + "." + tempsql.SelectClause + "=" + prefix + ".col1 ";
                }
                else
                {
                    tmpQueryGroup = "";
                }
            }//if
            return tmpQueryGroup;
        }

        /// <summary>
        /// Builds the same filter join as GetSqlString, scoped by strD00 for groups A and D when
        /// the flag is not "dyxxgl_changyongchaxun". It returns the parts as an &lt;SQL&gt; element
        /// with DisplayTempId, TempId, Select, Join, Where and Order children. When both ids are
        /// empty, it returns an empty string.
        /// </summary>
        public string GetSqlXML(System.Web.HttpRequest request, ActionForm form, string tempid, string displayid, string rolelimit, string strD00, string queryFlag)
        {
            strD00 = EscapeSqlValue(strD00);
            string joinclause = string.Empty;
            string whereclause = string.Empty;
            string fromclause = string.Empty;
            string tempwhereclause = string.Empty;
            string strSql = string.Empty;
            string queryGroupId = string.Empty;
            BAP_QUERY_TEMPLATEDAO queryTempDao = new BAP_QUERY_TEMPLATEDAO();
            BAP_QUERY_DISPLAY_TEMPLATEDAO queryDisplayDao = new BAP_QUERY_DISPLAY_TEMPLATEDAO();

            if (displayid != string.Empty || tempid != string.Empty)
            {

                DisplayTemplateSQLClause displaySQL = new DisplayTemplateSQLClause(displayid.ToString());
                TemplateSQLClause tempsql = new TemplateSQLClause(tempid);
                queryGroupId = displaySQL.GroupId;//--"DisplayGroup"
                string tempWhere = displaySQL.WhereClause;
                string tmpQueryGroup = string.Empty;

                fromclause = "select  distinct " + tempsql.FromClause + "." + tempsql.SelectClause + " as col1 from " + tempsql.FromClause;
                if (string.Concat(tempsql.JoinClause,"") != string.Empty)
                {
                    joinclause = tempsql.JoinClause;
                }

                if (tempsql.WhereClause != "")
                {
                    whereclause = tempsql.WhereClause.Trim().ToLower().IndexOf("where") == 0 ? tempsql.WhereClause : " where ( " + tempsql.WhereClause + " ) ";
                }
                if (whereclause != "")
                {
                    if (queryGroupId == "A" && queryFlag != "dyxxgl_changyongchaxun")
                    {
                        // Keeps rows whose BJXA0112 equals strD00, is null, or is one of strD00's
                        // children.
                        string _sql_tj1 = "and (a01.BJXA0112 = '" + strD00 + "' or a01.BJXA0112 is null or a01.BJXA0112 in (select dmcod from partymana_hiber  where dmParentcod = '" + strD00 + "'))";
                        tmpQueryGroup = fromclause + " " + joinclause + whereclause + _sql_tj1;
                        tmpQueryGroup = " inner join (" + tmpQueryGroup + ") cdttable  on " + tempsql.FromClause + "." + tempsql.SelectClause + "=cdttable.col1 ";
                    }
                    else if (queryGroupId == "D" && queryFlag != "dyxxgl_changyongchaxun")
                    {
                        // Keeps organisations whose parent is one of strD00's children. The
                        // partymana_hiber join comes before the template's join text here.
                        string _sql_tj1 = "and c.DmparentCod in(select dmcod from partymana_hiber where c.dmParentcod ='" + strD00 + "' )";
                        tmpQueryGroup = fromclause + " inner join partymana_hiber c on d01.D00 = c.dmcod " + joinclause + whereclause + _sql_tj1 ;
                        tmpQueryGroup = " inner join (" + tmpQueryGroup + ") cdttable  on " + tempsql.FromClause + "." + tempsql.SelectClause + "=cdttable.col1 ";

                    }
                    else
                    {
                        tmpQueryGroup = fromclause + " " + joinclause + whereclause;
                        tmpQueryGroup = " inner join (" + tmpQueryGroup + ") cdttable  on " + tempsql.FromClause + "." + tempsql.SelectClause + "=cdttable.col1 ";
                    }
                }
                else
                {
                    tmpQueryGroup = "";
                }
                // The display where part goes into its own Where element and gets a " where "
                // prefix unless it already starts with one.
                if (string.Concat(tempWhere,"") != "")
                {
                    if (tempWhere.TrimStart(' ').ToLower().IndexOf("where") == 0)
                    {
                        tempwhereclause = tempWhere;
                    }
                    else
                    {
                        tempwhereclause = " where " + tempWhere;
                    }
                }

                if (rolelimit != "")
                {
                    // The caller's limit subquery is joined on GroupId plus "01" and "00". For
                    // example, GroupId "A" gives "A01.A00 =roletable.A00".
                    rolelimit = " inner join (" + rolelimit + ") roletable on " + displaySQL.GroupId + "01." + displaySQL.GroupId + "00 =roletable." + displaySQL.GroupId + "00  ";
                }
                string ordercoulmns = string.Concat(displaySQL.OrderClause, "");
                strSql = displaySQL.SelectClause + " " + displaySQL.JoinClause + rolelimit + tmpQueryGroup + " " + tempwhereclause + " " + ordercoulmns;

                XmlDocument objXmlDocument = new XmlDocument();
                XmlDocumentFragment fragment = objXmlDocument.CreateDocumentFragment();
                XmlElement element = objXmlDocument.CreateElement("SQL");
                XmlElement element_DisplayTempId = objXmlDocument.CreateElement("DisplayTempId");
                element_DisplayTempId.InnerText = displayid;
                XmlElement element_TempId = objXmlDocument.CreateElement("TempId");
                element_TempId.InnerText = tempid;
                XmlElement element_select = objXmlDocument.CreateElement("Select");
                XmlElement element_join = objXmlDocument.CreateElement("Join");
                XmlElement element_where = objXmlDocument.CreateElement("Where");
                XmlElement element_order = objXmlDocument.CreateElement("Order");

                // CDATA sections keep characters such as < and & in the SQL text without entity
                // escaping.
                XmlCDataSection sectionselect = objXmlDocument.CreateCDataSection(displaySQL.SelectClause);
                // The Join element carries the display joins followed by the role-limit join and
                // the filter join, in the same order as the assembled statement.
                XmlCDataSection sectionjoin = objXmlDocument.CreateCDataSection(displaySQL.JoinClause + rolelimit + tmpQueryGroup);
                XmlCDataSection sectionwhere = objXmlDocument.CreateCDataSection(tempwhereclause);
                XmlCDataSection sectionorder = objXmlDocument.CreateCDataSection(ordercoulmns);
                element_select.AppendChild(sectionselect);
                element_join.AppendChild(sectionjoin);
                element_where.AppendChild(sectionwhere);
                element_order.AppendChild(sectionorder);
                element.AppendChild(element_DisplayTempId);
                element.AppendChild(element_TempId);
                element.AppendChild(element_select);
                element.AppendChild(element_join);
                element.AppendChild(element_where);
                element.AppendChild(element_order);

                fragment.AppendChild(element);
                // InnerXml of the fragment is just the <SQL> element markup, with no XML
                // declaration.
                return fragment.InnerXml;


            }//if
            else
            {
                return "" ;
            }
        }
        #endregion


        #region public
        #region GetSqlJoinTable 处理关联
        /// <summary>
        /// Adds to arrJoinTable each name from CurJoinTable that is not already there, comparing
        /// case-insensitively, and returns the same list it changed. For example, ["A01","D01"]
        /// plus ["d01","B01"] gives ["A01","D01","B01"]. When arrJoinTable starts empty, every
        /// entry is copied without a duplicate check. Entries must be strings, or the foreach cast
        /// throws.
        /// </summary>
        public IList getSqlJoinTable(IList arrJoinTable, IList CurJoinTable)
        {
            if (CurJoinTable.Count > 0)
            {
                if (arrJoinTable.Count > 0)
                {
                    bool bJoinTableExists;
                    foreach (string curjointable in CurJoinTable)
                    {
                        bJoinTableExists = false;
                        foreach (string jointable in arrJoinTable)
                        {
                            if (jointable.ToUpper() == curjointable.ToUpper())
                            {
                                bJoinTableExists = true;
                                break;
                            }
                        }
                        if (bJoinTableExists == false) //如果该表不存在则将其合并到arrJoinTable
                        {
                            arrJoinTable.Add(curjointable);
                        }

                    }
                }//if
                else
                {
                    foreach (string curjointable in CurJoinTable)
                    {
                        arrJoinTable.Add(curjointable);
                    }
                }
            }//if
            return arrJoinTable;
        }
        #endregion

        #region GetRoleLimit  //获取人员可以访问的数据范围
        /// <summary>
        /// Reads the limit subquery stored for the template. It replaces $ROLEID with the session
        /// role id, and $P0109 and $ZB910 with quoted lists from the user's gblb and gbsf
        /// configuration. If any token is still present afterwards, it returns " select newid() "
        /// instead. When no limit row exists, the result is an empty string.
        /// </summary>
        public string GetRoleLimit(string tempid)
        {
            string USER_ID = Convert.ToString(System.Web.HttpContext.Current.Session["USER_ID"]);
            IList ilConfigList = GetConfigValue(USER_ID);
            string p0109 = "";
            string zb910 = "";
            // GetConfigValue always returns two entries, which may be empty strings.
            if (ilConfigList.Count == 2)
            {
                p0109 = Convert.ToString(ilConfigList[0]);
                zb910 = Convert.ToString(ilConfigList[1]);
            }
            string ROLE_ID = Convert.ToString(System.Web.HttpContext.Current.Session["ROLE_ID"]);


            string sql = "select Limit  from BAP_Role_QueryTemplate_Limit where templateid ='" + EscapeSqlValue(tempid) + "'";
            string strRest = Convert.ToString(DataSource.ExecuteScalar(sql));
            if (strRest != string.Empty && ROLE_ID != "")
            {
                // This replacement is case-sensitive, while the leftover check below uses ToUpper,
                // so a token in lowercase is never replaced and leads to the fallback.
                strRest = strRest.Replace("$ROLEID", ROLE_ID);
            }
            // Both lists must be non-empty; if either is empty, neither token is replaced, and a
            // limit using them falls to the fallback.
            if (p0109 != "" && zb910 != "")
            {
                // Turns a comma list into quoted SQL items, for example "a,b" into "'a','b'".
                p0109 = "'" + p0109.Replace(",", "','") + "'";
                zb910 = "'" + zb910.Replace(",", "','") + "'";
                strRest = strRest.Replace("$P0109", p0109);
                strRest = strRest.Replace("$ZB910", zb910);
            }
            //如果仍有未替换的标识，则返回不匹配任何数据的查询
            if (strRest.ToUpper().IndexOf("$ROLEID") >= 0 || strRest.ToUpper().IndexOf("$P0109") >= 0 || strRest.ToUpper().IndexOf("$ZB910") >= 0)
            {
                strRest = " select newid() ";
            }
            else
            {
            }
            return strRest;
        }

        //获取用户配置信息
        public static IList GetConfigValue(string user_id)
        {
            // Returns a two-element list: index 0 holds the user's gblb values and index 1 the
            // gbsf values. Each is all matching rows joined with commas, or an empty string when
            // there are none. For example, rows "x" and "y" give "x,y".
            IList ilist = new ArrayList();
            DataTable dTable = DataSource.ExecuteQuery("select configvalue from Bap_Userconfig where userid='" + EscapeSqlValue(user_id) + "'  and configkey='gblb'");
            if (dTable.Rows.Count > 0)
            {
                string configvalue = "";
                foreach (DataRow dr in dTable.Rows)
                {
                    if (configvalue == "")
                    {
                        configvalue = Convert.ToString(dr[0]);
                    }
                    else
                    {
                        configvalue = configvalue + "," + dr[0];
                    }
                }
                ilist.Add(configvalue);
            }
            else
            {
                ilist.Add("");
            }

            dTable = DataSource.ExecuteQuery("select configvalue from Bap_Userconfig where userid='" + EscapeSqlValue(user_id) + "'  and configkey='gbsf'");
            if (dTable.Rows.Count > 0)
            {
                string configvalue = "";
                foreach (DataRow dr in dTable.Rows)
                {
                    if (configvalue == "")
                    {
                        configvalue = Convert.ToString(dr[0]);
                    }
                    else
                    {
                        configvalue = configvalue + "," + dr[0];
                    }
                }
                ilist.Add(configvalue);
            }
            else
            {
                ilist.Add("");
            }
            return ilist;
        }
        #endregion

        #region ReplaceWhereParam_zaldetor 替换条件中的参数，适用于干部教育
        /// <summary>
        /// Fills ${Paraid} placeholders in a where part from the query string. For each parameter
        /// of the template, it first reads "&lt;id&gt;_value", with hyphens in the id changed to
        /// underscores. A value found there is converted by QueryCommon.GetValue_Dmcod when a code
        /// table is named, and otherwise has its quotes doubled. If that key is empty, the plain
        /// "&lt;id&gt;" key is used, with its quotes doubled. For example, Paraid "p-1" and query
        /// "p_1=abc" turn "${p-1}" into "abc".
        /// </summary>
        public static string ReplaceWhereParam_zaldetor(System.Web.HttpRequest request, string tempid, string where)
        {
            where = where.Replace("|", "");
            DataTable dt = DataSource.ExecuteQuery("select Paraid,codetablename from BAP_QUERY_PARAMETER where templateid ='" + EscapeSqlValue(tempid) + "'");

            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    string value = request.QueryString[dr[0].ToString().Replace("-", "_") + "_value"] + "";//自定义控件paramQueryString
                    if (value == "")
                    {
                        value = EscapeSqlValue(request.QueryString[dr[0].ToString().Replace("-", "_")] + "");
                    }//自定义控件queryString
                    else
                    {
                        if (Convert.ToString(dr[1]) != string.Empty)
                        {
                            value = QueryCommon.GetValue_Dmcod(value, Convert.ToString(dr[1]));
                        }
                        else
                        {
                            value = EscapeSqlValue(value);
                        }
                    }
                    // An empty value leaves its ${...} placeholder in the returned text.
                    if (value != "")
                    {
                        where = where.Replace("${" + dr[0].ToString() + "}", value);
                    }

                }
            }
            return where;

        }
        #endregion

        #region 对字符串编码
        /// <summary>
        /// Replaces +, ' and ! with %20, %27 and %21, then turns lowercase %2b and %2f back into +
        /// and /. Because + is replaced first, a restored + is kept; for example, "a+b%2bc" becomes
        /// "a%20b+c". Uppercase %2B and %2F are not changed.
        /// </summary>
        private string GetEscapeString(string value)
        {
            value = value.Replace("+", "%20");
            value = value.Replace("'", "%27");
            value = value.Replace("!", "%21");
            value = value.Replace("%2b", "+");
            value = value.Replace("%2f", "/");
            return value;
        }

        /// <summary>
        /// Doubles single quotes so that a value can sit inside a '...' SQL literal; for example,
        /// "O'Neil" becomes "O''Neil". Null is passed through as null.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            if (value == null)
            {
                return null;
            }
            return value.Replace("'", "''");
        }
        #endregion
        #endregion
    }
}
