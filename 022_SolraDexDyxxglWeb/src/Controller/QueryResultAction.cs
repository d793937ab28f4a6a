/*
 * Builds SQL text for a query-result listing by joining clause strings taken from a display
 * template (DisplayTemplateSQLClause) and one or more query templates (TemplateSQLClause). The
 * overloads differ in how a query template's condition is attached: either as "key IN (select
 * distinct key ...)" inside the WHERE, or as an "inner join (...)" derived table keyed on the same
 * column. Role restrictions come from GetRoleLimit, which reads a per-template limit string and
 * fills in the session role id and the two user config lists from GetConfigValue. Parameter
 * placeholders in template conditions are filled from the query string by
 * ReplaceWhereParam_zaldetor. A caller-supplied ordering is kept only when IsOrderClause accepts
 * it; otherwise the display template's own ORDER BY is used, and GetSqlXML returns the same parts
 * as CDATA sections instead of one string.
 */
#region     公共命名空间引用区域
using System;
using System.Collections;
using System.Data;
using System.Xml;
using NVelocity;
using NVelocity.Context;
using NVelocity.App;
using NVelocity.Exception;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Dyxxgl.Data;
using System.Web;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Text.RegularExpressions;
using System.Web.SessionState;
using SolraDex.Dyxxgl.Web.Common;
#endregion

namespace SolraDex.Dyxxgl.Web.Controller
{
    #region     查询结果展现Action类
    /// <summary>	
    /// 项目名称：综合查询
    /// 模块名称：查询结果展现
    /// 文件名称：QueryResultAction.cs
    /// 描述说明：查询结果展现功能的全部处理过程
    ///			  主要有：列表查询处理
    /// </summary>
    public  class QueryResultAction : SolraDex.ezWeb.Controller.Action
    {
        #region   构造函数
        public QueryResultAction()
        {}
        #endregion

        #region  获取SQL语句
        /// <summary>
        /// 获取SQL语句
        /// </summary>
        /// <param name="request">请求</param>
        /// <param name="displayid">查询展示模板</param>
        /// <returns>SQL语句</returns>
        public string GetSqlString(HttpRequest request, string displayid)
        {
            string strfrom = String.Empty;
            string strwhere = String.Empty;
            string strjoin = String.Empty;
            string strdbwhere = String.Empty;
            string strorder = request.QueryString["ordercolumns"] == null ? "" : request.QueryString["ordercolumns"].ToString();
            string strSql = String.Empty;
            string codetablename = String.Empty;

            BAP_QUERY_TEMPLATEDAO objTemplateDAO = new BAP_QUERY_TEMPLATEDAO();
            BAP_QUERY_DISPLAY_TEMPLATEDAO objDisDAO = new BAP_QUERY_DISPLAY_TEMPLATEDAO();
            // The display template is loaded before the empty-id check, so this lookup also runs
            // when displayid is empty.
            BAP_QUERY_DISPLAY_TEMPLATE disTemp = objDisDAO.GetBAP_QUERY_DISPLAY_TEMPLATE(displayid);
            if (displayid != String.Empty)
            {
                string strtempwhere = disTemp.SqlWhere == null ? "" : disTemp.SqlWhere;
                if (strtempwhere != String.Empty)
                {
                    // Adds the keyword only when "where" appears nowhere in the text, so "a=1"
                    // becomes " where a=1". Any text that merely contains the word, such as
                    // "nowhere=1", is left without a WHERE keyword.
                    if (strtempwhere.TrimStart(' ').ToLower().IndexOf("where") < 0)
                    {
                        strtempwhere = " where " + strtempwhere;
                    }
                }
                if (strdbwhere != String.Empty)
                {
                    if (strtempwhere != String.Empty)
                    {
                        strtempwhere = strtempwhere + " and " + strdbwhere;
                    }
                    else
                    {
                        strtempwhere = " where " + strdbwhere;
                    }
                }
                // The parts are joined with single spaces, so empty join, where or order parts
                // leave only extra spaces. An empty displayid skips all of this and returns "".
                strSql = disTemp.SqlSelect + " " + disTemp.SqlJoin + " " + strtempwhere + " " + disTemp.SqlOrderBy;
            }

            return strSql;
        }
        #endregion

        #region 获取SQL语句
        /// <summary>
        ///  获取SQL语句
        /// </summary>
        /// <param name="tempids">查询模板id</param>
        /// <param name="displayid">展示模板ID</param>
        /// <returns>SQL语句</returns>
        public string GetSqlString(HttpRequest request, ActionForm form, string[] tempids, string displayid)
        {
            string strTempID = String.Empty;
            string strwhere = String.Empty;
            string strjoin = String.Empty;
            string strdbwhere = String.Empty;
            // Looks in the form context first, then the query string, then the posted form (the
            // form-first GetContextValue overload).
            string strorder = QueryWebCommon.GetContextValue(form, request, "ordercolumns");
            // Requested ordering that fails IsOrderClause is dropped here, so the display
            // template's ORDER BY is used at the fallback step instead.
            if (strorder != string.Empty && !IsOrderClause(strorder))
            {
                strorder = string.Empty;
            }
            string strSql = String.Empty;
            string codetablename = String.Empty;
            string sqlinnertable = "";
            BAP_QUERY_TEMPLATEDAO objTemplateDAO = new BAP_QUERY_TEMPLATEDAO();
            BAP_QUERY_DISPLAY_TEMPLATEDAO objDisDAO = new BAP_QUERY_DISPLAY_TEMPLATEDAO();
            if (displayid != String.Empty)
            {
                DisplayTemplateSQLClause displayclause = new DisplayTemplateSQLClause(displayid.ToString());
                string strgroupid = displayclause.GroupId;
                string displaywhere = displayclause.WhereClause;
                string strtempwhere = string.Empty;
                string rolelimit = "";
                TemplateSQLClause tempclause = new TemplateSQLClause();
                // The first template id is the primary one: its FromClause and SelectClause give
                // the key column for the role filter and the IN subquery. An empty array throws
                // IndexOutOfRangeException here.
                strTempID = tempids[0];
                if (strTempID != "")
                {
                    tempclause = new TemplateSQLClause(strTempID);
                    // GetRoleLimit returns a subquery text that yields allowed key values, "" when
                    // none is configured, or " select newid() " when placeholders remain unfilled.
                    rolelimit = GetRoleLimit(strTempID);
                    if (rolelimit != string.Empty)
                    {
                        // Example: FromClause "A01", GroupId "A" and a limit L give " and (
                        // A01.A00 in (L) ) ". The clause starts with " and " because it is always
                        // appended after another condition or has that prefix cut off later.
                        rolelimit = " and ( " + tempclause.FromClause + "." + tempclause.GroupId + "00 in (" + rolelimit + ") ) ";
                    }
                    else
                    {
                        // With no configured limit the condition 1<>1 is always false, so the
                        // final query returns no rows for this template.
                        rolelimit = " and ( 1<>1 ) ";
                    }

                    // A SelectClause containing "(" is treated as an expression and not prefixed
                    // with the table name. Example: From "A01", Select "A00" gives "select
                    // distinct A01.A00 from A01".
                    sqlinnertable = "select  distinct " + (tempclause.SelectClause.IndexOf("(") < 0 ? tempclause.FromClause + "." : "") + tempclause.SelectClause + " from " + tempclause.FromClause;

                    IList arrJoinTable = new ArrayList();
                    // Every template, including the first, contributes its condition with
                    // placeholders filled; conditions are each wrapped in parentheses and joined
                    // with " and ".
                    for (int i = 0; i < tempids.Length; i++)
                    {
                        strTempID = tempids[i];
                        TemplateSQLClause tempClause = new TemplateSQLClause(strTempID);
                        if ((tempClause.WhereClause == null ? "" : tempClause.WhereClause) != "")
                        {
                            if (strdbwhere == string.Empty)
                            {
                                strdbwhere = "(" + ReplaceWhereParam_zaldetor(request, strTempID, tempClause.WhereClause) + ")";
                            }
                            else
                            {
                                strdbwhere = strdbwhere + " and (" + ReplaceWhereParam_zaldetor(request, strTempID, tempClause.WhereClause) + ")";
                            }
                        }
                        // Removes any "|" left in the accumulated condition after each template is
                        // added.
                        strdbwhere = strdbwhere.Replace("|", "");
                        if ((tempClause.JoinClause == null ? "" : tempClause.JoinClause) != string.Empty)
                        {
                            // A single template's join text is used verbatim; with several
                            // templates their join items are merged without duplicates and turned
                            // into one join string after the loop.
                            if (tempids.Length == 1)
                            {
                                strjoin = tempClause.JoinClause;
                            }
                            else
                            {
                                arrJoinTable = getSqlJoinTable(arrJoinTable, tempClause.JoinItem);
                            }
                        }
                    }
                    // The merged join is built only when no verbatim join was taken, some items
                    // exist and more than one template was given.
                    if ((strjoin == null ? "" : strjoin) == string.Empty && arrJoinTable.Count > 0 && tempids.Length > 1)
                    {
                        strjoin = SQLClause.GetJoinString(tempclause.FromClause, arrJoinTable, true);
                    }
                }
                // The inner subquery is kept only when some template had a condition; otherwise it
                // is cleared so no IN filter is added.
                if (strdbwhere != "")
                {
                    strdbwhere = " Where " + strdbwhere;
                    sqlinnertable = sqlinnertable + " " + strjoin + strdbwhere;
                }
                else
                {
                    sqlinnertable = "";
                }
                if ((displaywhere == null ? "" : displaywhere) != "")
                {//前台语句处正确输入
                    // Checks for "where" only at position 0 after trimming leading spaces (tabs
                    // are not trimmed), case-insensitively; other text is wrapped as " where (…)".
                    if (displaywhere.TrimStart(new char[] { ' ' }).ToLower().IndexOf("where") != 0)
                    {
                        strtempwhere = " where (" + displaywhere + ")";
                    }
                    else
                    {
                        strtempwhere = displaywhere;
                    }
                    if (sqlinnertable != "")
                    {
                        // Restricts the display rows to keys returned by the inner subquery, using
                        // the same table-prefix rule as the subquery select.
                        strtempwhere = strtempwhere + " and (" + (tempclause.SelectClause.IndexOf("(") < 0 ? tempclause.FromClause + "." : "") + tempclause.SelectClause + " in (" + sqlinnertable + ") ) ";
                    }

                }
                else
                {
                    if (sqlinnertable != "")
                    {
                        // Without a display condition the IN filter alone opens the WHERE clause.
                        strtempwhere = strtempwhere + " where ( " + (tempclause.SelectClause.IndexOf("(") < 0 ? tempclause.FromClause + "." : "") + tempclause.SelectClause + " in (" + sqlinnertable + ") ) ";

                    }
                }

                // The role clause is always appended after any existing condition.
                if (strtempwhere != "")
                {
                    strtempwhere = strtempwhere + " " + rolelimit + " ";
                }
                else
                {
                    // Substring(5) cuts the leading " and ", so " and ( 1<>1 ) " becomes " where
                    // (( 1<>1 ) )". When no template id was given rolelimit is "" and no WHERE is
                    // produced.
                    strtempwhere = rolelimit == "" ? "" : " where (" + rolelimit.Substring(5) + ")";
                }


                // Falls back to the display template's ORDER BY when no valid order was requested.
                if (strorder == string.Empty)
                {
                    strorder = displayclause.OrderClause == null ? "" : displayclause.OrderClause;
                }
                // Final statement is select, display join, where and order; an empty displayid
                // returns "".
                strSql = displayclause.SelectClause + " " + displayclause.JoinClause + " " + strtempwhere + " " + strorder;
            }

            return strSql;
        }
        #endregion

        #region 获取SQL语句
        /// <summary>
        ///  获取SQL语句
        ///  集中监督条件专用
        /// </summary>
        /// <param name="tempid">查询模板id</param>
        /// <param name="displayid">展示模板ID</param>
        /// <returns>SQL语句</returns>
        public string GetSqlString_zaldetor(HttpRequest request, ActionForm form, string tempid, string displayid)
        {
            string strTempID = tempid;
            string strdbwhere = String.Empty;
            string strTempJoin = String.Empty;
            string fromclause = String.Empty;
            string strorder = QueryWebCommon.GetContextValue(form, request, "ordercolumns");
            if (strorder != string.Empty && !IsOrderClause(strorder))
            {
                strorder = string.Empty;
            }
            string strSql = String.Empty;
            string sqlinnertable = "";
            BAP_QUERY_TEMPLATEDAO objTemplateDAO = new BAP_QUERY_TEMPLATEDAO();
            BAP_QUERY_DISPLAY_TEMPLATEDAO objDisDAO = new BAP_QUERY_DISPLAY_TEMPLATEDAO();
            if (displayid != String.Empty)
            {
                DisplayTemplateSQLClause displayclause = new DisplayTemplateSQLClause(displayid.ToString());
                string strgroupid = displayclause.GroupId;
                string displaywhere = displayclause.WhereClause;
                string strtempwhere = string.Empty;
                string rolelimit = "";
                TemplateSQLClause tempclause = new TemplateSQLClause();
                if (strTempID != "")
                {
                    tempclause = new TemplateSQLClause(strTempID);
                    // This variant takes one template and uses the always-true " and ( 1=1 ) " as
                    // its role clause, so GetRoleLimit is not consulted and rows are not narrowed
                    // by role.
                    rolelimit = " and ( 1=1 ) ";
                    sqlinnertable = "select  distinct " + (tempclause.SelectClause.IndexOf("(") < 0 ? tempclause.FromClause + "." : "") + tempclause.SelectClause + " from " + tempclause.FromClause;

                    ArrayList arrJoinTable = new ArrayList();
                    TemplateSQLClause tempClause = new TemplateSQLClause(strTempID);
                    // The template condition is wrapped in parentheses after its ${…} placeholders
                    // are filled from the query string.
                    if ((tempClause.WhereClause == null ? "" : tempClause.WhereClause) != "")
                    {
                        if (strdbwhere == string.Empty)
                        {
                            strdbwhere = "(" + ReplaceWhereParam_zaldetor(request, strTempID, tempClause.WhereClause) + ")";
                        }
                        else
                        {
                            strdbwhere = strdbwhere + " and (" + ReplaceWhereParam_zaldetor(request, strTempID, tempClause.WhereClause) + ")";
                        }
                    }
                    strdbwhere = strdbwhere.Replace("|", "");
                    if ((tempClause.JoinClause == null ? "" : tempClause.JoinClause) != string.Empty)
                    {
                        {
                            // The template's join text is always used verbatim; there is no
                            // merging of join items in this variant.
                            strTempJoin = tempClause.JoinClause;
                        }
                    }

                }
                // As in the array overload, the IN subquery is kept only when the template
                // contributed a condition.
                if (strdbwhere != "")
                {
                    strdbwhere = " Where " + strdbwhere;
                    sqlinnertable = sqlinnertable + " " + strTempJoin + strdbwhere;
                }
                else
                {
                    sqlinnertable = "";
                }
                if ((displaywhere == null ? "" : displaywhere) != "")
                {//前台语句处正确输入
                    if (displaywhere.TrimStart(new char[] { ' ' }).ToLower().IndexOf("where") != 0)
                    {
                        strtempwhere = " where (" + displaywhere + ")";
                    }
                    else
                    {
                        strtempwhere = displaywhere;
                    }
                    if (sqlinnertable != "")
                    {
                        strtempwhere = strtempwhere + " and (" + (tempclause.SelectClause.IndexOf("(") < 0 ? tempclause.FromClause + "." : "") + tempclause.SelectClause + " in (" + sqlinnertable + ") ) ";
                    }

                }
                else
                {
                    if (sqlinnertable != "")
                    {
                        strtempwhere = strtempwhere + " where ( " + (tempclause.SelectClause.IndexOf("(") < 0 ? tempclause.FromClause + "." : "") + tempclause.SelectClause + " in (" + sqlinnertable + ") ) ";

                    }
                }

                if (strtempwhere != "")
                {
                    strtempwhere = strtempwhere + " " + rolelimit + " ";
                }
                else
                {
                    // With no other condition this yields " where (( 1=1 ) )".
                    strtempwhere = rolelimit == "" ? "" : " where (" + rolelimit.Substring(5) + ")";
                }


                if (strorder == string.Empty)
                {
                    strorder = displayclause.OrderClause == null ? "" : displayclause.OrderClause;
                }
                // Same assembly as the array overload: select, display join, where, then requested
                // or template order.
                strSql = displayclause.SelectClause + " " + displayclause.JoinClause + " " + strtempwhere + " " + strorder;
            }

            return strSql;
        }
        #endregion

        #region 获取SQL语句
        /// <summary>
        ///  获取SQL语句
        /// </summary>
        /// <param name="tempid">查询模板id</param>
        /// <param name="displayid">展示模板ID</param>
        /// <returns>SQL语句</returns>
        public string GetSqlString(HttpRequest request, ActionForm form, string tempid, string displayid, string rolelimit)
        {
            // The incoming rolelimit is reset to empty, so within this overload the permission
            // join step adds nothing.
            rolelimit="";
            // Convert.ToString turns a missing session entry into ""; single quotes are doubled
            // because the value is embedded in a quoted SQL literal below.
            string nodeid=Convert.ToString(System.Web.HttpContext.Current.Session["NODE_ID"]).Replace("'", "''");
            string strwhere = String.Empty;
            string strTempJoin = String.Empty;
            string strsqltempjoinorder = String.Empty;
            string strdbwhere = String.Empty;
            string fromclause = String.Empty;
            string strSql = String.Empty;
            string extrafrom="";
            BAP_QUERY_TEMPLATEDAO objTemplateDAO = new BAP_QUERY_TEMPLATEDAO();
            BAP_QUERY_DISPLAY_TEMPLATEDAO objDisDAO = new BAP_QUERY_DISPLAY_TEMPLATEDAO();
            // Runs when either id is non-empty; both clause objects are then built even if one id
            // is empty.
            if (displayid != String.Empty || tempid != String.Empty)
            {
                DisplayTemplateSQLClause displayclause = new DisplayTemplateSQLClause(displayid.ToString());
                TemplateSQLClause sqlclause = new TemplateSQLClause(tempid);
                string strgroupid = displayclause.GroupId;
                string displaywhere = displayclause.WhereClause;
                String strtempwhere = string.Empty;

                //得到由查询模版条件得到的SQL语句
                strdbwhere = "select  distinct " + sqlclause.FromClause + "." + sqlclause.SelectClause + " as col1 from " + sqlclause.FromClause;
                if ((sqlclause.JoinClause == null ? "" : sqlclause.JoinClause) != string.Empty)
                {
                    strTempJoin = sqlclause.JoinClause;
                }
                // The template condition is wrapped as " where ( … ) " unless, after Trim, it
                // already starts with "where".
                if (sqlclause.WhereClause != "")
                {
                    if (sqlclause.WhereClause.Trim().ToLower().IndexOf("where") != 0)
                    {
                        strwhere = " where ( " + sqlclause.WhereClause + " ) ";
                    }
                    else
                    {
                        strwhere = sqlclause.WhereClause.ToString();
                    }
                }
                if (strwhere != "")
                {
                    // Example with From "A01", Select "A00" and condition x: " inner join (select
                    // distinct A01.A00 as col1 from A01  where ( x ) ) cdttable  on
                    // A01.A00=cdttable.col1 ", limiting display rows to keys matching the
                    // condition.
                    extrafrom = strdbwhere + " " + strTempJoin + strwhere;
                    extrafrom = " inner join (" + extrafrom + ") cdttable  on " + sqlclause.FromClause + "." + sqlclause.SelectClause + "=cdttable.col1 ";
                }
                else
                {
                    extrafrom = "";
                }

                //if not topnode
                DYXXGLSuccessAction.checkTopNode();
                // The flag is read right after checkTopNode; a missing isTopNode entry makes
                // ToString throw NullReferenceException.
                if (System.Web.HttpContext.Current.Session["isTopNode"].ToString() != "1")
                {
                    // Only the first character of GroupId names the tables: GroupId "A…" joins
                    // A01_Node_R on A01.A00=Node_R.A00, restricted to the session node or nodes
                    // listed under it as ParentNodeID in Z_NodeTree_PartyHiber.
                    extrafrom = extrafrom + "  inner join "+displayclause.GroupId.Substring(0,1)+"01_Node_R  as Node_R on   " + displayclause.GroupId.Substring(0,1) + "01." +displayclause.GroupId.Substring(0,1) +  "00=Node_R." + displayclause.GroupId.Substring(0,1) + "00" + " and (Node_R.NodeID  in " +
                        " (  select distinct nodeid from dbo.Z_NodeTree_PartyHiber   where ParentNodeID ='" + nodeid + "') or Node_R.NodeID='" + nodeid + "') ";
                }
                else
                {
                    // For the top node the same join is made without a node restriction, so rows
                    // still need a matching Node_R row.
                    extrafrom = extrafrom + "  inner join " + displayclause.GroupId.Substring(0, 1) + "01_Node_R as Node_R on   " + displayclause.GroupId.Substring(0, 1) + "01." + displayclause.GroupId.Substring(0, 1) + "00=Node_R." + displayclause.GroupId.Substring(0, 1) + "00 ";

                }


                // The display condition is used as is when it starts with "where", else prefixed
                // with " where ".
                if ((displaywhere == null ? "" : displaywhere) != "")
                {//前台语句处正确输入
                    if (displaywhere.TrimStart(new char[] { ' ' }).ToLower().IndexOf("where") == 0)
                        strtempwhere = displaywhere;
                    else
                        strtempwhere = " where " + displaywhere;
                }

                //权限控制
                if (rolelimit != "")
                {
                    // Unlike the node join, this uses the whole GroupId: GroupId "A" joins on
                    // A01.A00 =roletable.A00.
                    rolelimit = " inner join (" + rolelimit + ") roletable on " + displayclause.GroupId + "01."+displayclause.GroupId +"00" + " =roletable."+displayclause.GroupId + "00 " + " ";

                }

                //权限控制完成


                string strorder = displayclause.OrderClause == null ? "" : displayclause.OrderClause;
                // Joins are appended straight after the display join in the order role, condition,
                // node; ordering always comes from the display template here.
                strSql = displayclause.SelectClause + " " + displayclause.JoinClause + rolelimit + extrafrom + " " + strtempwhere + " " + strorder;




            }
            return strSql;

        }
        #endregion

        #region 获取SQL语句
        /// <summary>
        ///  获取SQL语句
        /// </summary>
        /// <param name="tempid">查询模板id</param>
        /// <param name="displayid">展示模板ID</param>
        /// <returns>SQL语句</returns>
        public string GetSql_subString(HttpRequest request, ActionForm form, string tempid, string displayid)
        {
            string strwhere = String.Empty;
            string strTempJoin = String.Empty;
            string strsqltempjoinorder = String.Empty;
            string strdbwhere = String.Empty;
            string fromclause = String.Empty;
            string strSql = String.Empty;
            string extrafrom="";
            BAP_QUERY_TEMPLATEDAO objTemplateDAO = new BAP_QUERY_TEMPLATEDAO();
            BAP_QUERY_DISPLAY_TEMPLATEDAO objDisDAO = new BAP_QUERY_DISPLAY_TEMPLATEDAO();
            if (displayid != String.Empty || tempid != String.Empty)
            {
                DisplayTemplateSQLClause displayclause = new DisplayTemplateSQLClause(displayid.ToString());
                TemplateSQLClause sqlclause = new TemplateSQLClause(tempid);
                string strgroupid = displayclause.GroupId;
                string displaywhere = displayclause.WhereClause;
                String strtempwhere = string.Empty;

                //得到由查询模版条件得到的SQL语句
                strTempJoin = "select  distinct " + sqlclause.FromClause + "." + sqlclause.SelectClause + " as col1 from " + sqlclause.FromClause;
                if ((sqlclause.JoinClause == null ? "" : sqlclause.JoinClause) != string.Empty)
                {
                    strdbwhere = sqlclause.JoinClause;
                }
                // Same where-prefix rule as above: wrap unless the trimmed text already starts
                // with "where".
                if (sqlclause.WhereClause.Trim().ToLower().IndexOf("where") != 0 && sqlclause.WhereClause!="")
                {
                    strwhere = " where ( " + sqlclause.WhereClause + " ) ";
                }
                else if (sqlclause.WhereClause != "")
                {
                    strwhere = sqlclause.WhereClause;
                }
                // Each call gets a fresh alias: "A" plus the GUID with hyphens turned to
                // underscores, so it starts with a letter, holds only letters, digits and
                // underscores, and fragments from separate calls do not share an alias.
                System.Guid g = System.Guid.NewGuid();
                String tablename = "A" + g.ToString().Replace("-", "_");
                if (strwhere != "")
                {
                    extrafrom = strTempJoin + " " + strdbwhere + strwhere;
                    extrafrom = " inner join (" + extrafrom + ") "+tablename+" on " + sqlclause.FromClause + "." + sqlclause.SelectClause + "="+tablename+".col1 ";
                }
                else
                {
                    extrafrom = "";
                }


            }
            // Returns only the inner-join fragment, or "" when the template has no condition or
            // both ids are empty.
            return extrafrom;
        }

        /// <summary>
        ///  获取XML语句
        /// </summary>
        /// <param name="tempid">查询模板id</param>
        /// <param name="displayid">展示模板ID</param>
        /// <returns>SQL语句各部分组成的XML</returns>
        public string GetSqlXML(HttpRequest request, ActionForm form, string tempid, string displayid, string rolelimit)
        {
            string strwhere = String.Empty;
            string strTempJoin = String.Empty;
            string strsqltempjoinorder = String.Empty;
            string strdbwhere = String.Empty;
            string fromclause = String.Empty;
            string strSql = String.Empty;
            string extrafrom = "";
            BAP_QUERY_TEMPLATEDAO objTemplateDAO = new BAP_QUERY_TEMPLATEDAO();
            BAP_QUERY_DISPLAY_TEMPLATEDAO objDisDAO = new BAP_QUERY_DISPLAY_TEMPLATEDAO();
            // Builds the same parts as the rolelimit overload of GetSqlString but without the node
            // join, and keeps the caller's rolelimit.
            if (displayid != String.Empty || tempid != String.Empty)
            {
                DisplayTemplateSQLClause displayclause = new DisplayTemplateSQLClause(displayid.ToString());
                TemplateSQLClause sqlclause = new TemplateSQLClause(tempid);
                string strgroupid = displayclause.GroupId;
                string displaywhere = displayclause.WhereClause;
                String strtempwhere = string.Empty;

                //得到由查询模版条件得到的SQL语句
                strTempJoin = "select  distinct " + sqlclause.FromClause + "." + sqlclause.SelectClause + " as col1 from " + sqlclause.FromClause;
                if ((sqlclause.JoinClause == null ? "" : sqlclause.JoinClause) != string.Empty)
                {
                    strdbwhere = sqlclause.JoinClause;
                }
                if (sqlclause.WhereClause.Trim().ToLower().IndexOf("where") != 0 && sqlclause.WhereClause != "")
                {
                    strwhere = " where ( " + sqlclause.WhereClause + " ) ";
                }
                else if (sqlclause.WhereClause != "")
                {
                    strwhere = sqlclause.WhereClause;
                }
                if (strwhere != "")
                {
                    extrafrom = strTempJoin + " " + strdbwhere + strwhere;
                    extrafrom = " inner join (" + extrafrom + ") cdttable  on " + sqlclause.FromClause + "." + sqlclause.SelectClause + "=cdttable.col1 ";
                }
                else
                {
                    extrafrom = "";
                }


                if ((displaywhere == null ? "" : displaywhere) != "")
                {//前台语句处正确输入
                    if (displaywhere.TrimStart(new char[] { ' ' }).ToLower().IndexOf("where") == 0)
                        strtempwhere = displaywhere;
                    else
                        strtempwhere = " where " + displaywhere;
                }

                //权限控制
                if (rolelimit != "")
                {
                    // A non-empty rolelimit becomes a roletable join on the full GroupId, as in
                    // GetSqlString.
                    rolelimit = " inner join (" + rolelimit + ") roletable on " + displayclause.GroupId + "01." + displayclause.GroupId + "00" + " =roletable." + displayclause.GroupId + "00 " + " ";

                }

                //权限控制完成


                string strorder = displayclause.OrderClause == null ? "" : displayclause.OrderClause;
                strSql = displayclause.SelectClause + " " + displayclause.JoinClause + rolelimit + extrafrom + " " + strtempwhere + " " + strorder;

                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                System.Xml.XmlDocumentFragment frag;


                // A fragment is used so that InnerXml yields just the SQL element, with no XML
                // declaration.
                frag = doc.CreateDocumentFragment();
                
                System.Xml.XmlElement xmlsql = doc.CreateElement("SQL");

                System.Xml.XmlElement xmldt = doc.CreateElement("DisplayTempId");
                xmldt.InnerText=displayid;
                System.Xml.XmlElement xmlt = doc.CreateElement("TempId");
                xmlt.InnerText = tempid;
                System.Xml.XmlElement xmlsel = doc.CreateElement("Select");
                System.Xml.XmlElement xmllj = doc.CreateElement("Join");
                System.Xml.XmlElement xmlwh = doc.CreateElement("Where");
                System.Xml.XmlElement xmlor = doc.CreateElement("Order");

                //Create xmlcdata
                System.Xml.XmlCDataSection xmlslsql=doc.CreateCDataSection(displayclause.SelectClause);
                // The Join section carries display join, role join and condition join together, so
                // Select, Join, Where and Order read in order give back the assembled statement
                // apart from separating spaces.
                System.Xml.XmlCDataSection xmljnsql = doc.CreateCDataSection(displayclause.JoinClause + rolelimit + extrafrom);
                System.Xml.XmlCDataSection xmlwhsql = doc.CreateCDataSection(strtempwhere);
                System.Xml.XmlCDataSection xmlorsql = doc.CreateCDataSection(strorder);
                xmlsel.AppendChild(xmlslsql);
                xmllj.AppendChild(xmljnsql);
                xmlwh.AppendChild(xmlwhsql);
                xmlor.AppendChild(xmlorsql);
                xmlsql.AppendChild(xmldt);
                xmlsql.AppendChild(xmlt);
                xmlsql.AppendChild(xmlsel);
                xmlsql.AppendChild(xmllj);
                xmlsql.AppendChild(xmlwh);
                xmlsql.AppendChild(xmlor);


                frag.AppendChild(xmlsql);

                // Result shape:
                // <SQL><DisplayTempId>…</DisplayTempId><TempId>…</TempId><Select>…</Select><Join>…</Join><Where>…</Where><Order>…</Order></SQL>,
                // SQL parts in CDATA so characters like < and & stay literal.
                return frag.InnerXml;
            }
            else
            {
                // Both ids empty gives an empty string, not an empty SQL element.
                return "";
            }

        }
        #endregion

        #region 两个Join数组整理
        /// <summary>
        ///  两个Join数组整理
        /// </summary>
        public IList getSqlJoinTable(IList arrJoinTable, IList CurJoinTable)
        {
            // Merges CurJoinTable into arrJoinTable in place and returns the same list; items must
            // be strings. Example: ["a01"] plus ["A01","B01"] gives ["a01","B01"], since
            // comparison uses ToUpper.
            if (CurJoinTable.Count > 0)
            {
                if (arrJoinTable.Count > 0)
                {
                    foreach (string item in CurJoinTable)
                    {
                        bool flag = false;
                        foreach (string itemArr in arrJoinTable)
                        {
                            if (itemArr.ToUpper() == item.ToUpper())
                            {
                                flag = true;
                                break;
                            }
                        }
                        if (!flag)
                        {
                            // Because the inner check also sees items added earlier in this loop,
                            // repeats within CurJoinTable are added once.
                            arrJoinTable.Add(item);
                        }
                    }
                }
                else
                {
                    // When the target is empty every item is copied without checks, so repeats
                    // within CurJoinTable are kept.
                    foreach (string item in CurJoinTable)
                    {
                        arrJoinTable.Add(item);
                    }
                }
            }
            return arrJoinTable;
        }
        #endregion

        #region 获取权限限制 RoleLimit
        /// <summary>
        /// 获取权限限制 RoleLimit
        /// </summary>
        /// <param name="tempid"></param>
        /// <returns></returns>
        public string GetRoleLimit(string tempid)
        {
            string user_id = Convert.ToString(System.Web.HttpContext.Current.Session["USER_ID"]);
            // GetConfigValue always returns two entries, so the Count check passes whenever it
            // returns.
            ArrayList configvalue = (ArrayList)GetConfigValue(user_id);
            string gblb = "";
            string gbsf = "";
            if (configvalue.Count == 2)
            {
                gblb = configvalue[0].ToString();
                gbsf = configvalue[1].ToString();
            }
            string role_id = Convert.ToString(System.Web.HttpContext.Current.Session["ROLE_ID"]);
            // Reads the limit text for the template; a null result converts to "". Quotes in the
            // id are doubled for the SQL literal.
            string rolelimit = Convert.ToString(DataSource.ExecuteScalar("select Limit  from BAP_Role_QueryTemplate_Limit where templateid ='" + (tempid ?? "").Replace("'", "''") + "'"));
            if (rolelimit != string.Empty)
            {
                if (role_id != "")
                {
                    // Replace is case-sensitive, so only the exact ROLEID token is filled with the
                    // session role id.
                    rolelimit = rolelimit.Replace(ROLEID, role_id);
                }
            }
            if (gblb != "" && gbsf != "")
            {
                // Comma lists become quoted lists, e.g. "x,y" gives "'x','y'". Both lists must be
                // non-empty for either token to be filled.
                gblb = "'" + gblb.Replace(",", "','") + "'";
                gbsf = "'" + gbsf.Replace(",", "','") + "'";
                rolelimit = rolelimit.Replace("$P0109", gblb);
                rolelimit = rolelimit.Replace("$ZB910", gbsf);
            }
            // The case-insensitive check finds any token left unfilled.
            if (rolelimit.ToUpper().IndexOf(ROLEID.ToUpper()) < 0 && rolelimit.ToUpper().IndexOf("$P0109") < 0 && rolelimit.ToUpper().IndexOf("$ZB910") < 0)
            {
            }
            else
            {
                // A leftover token replaces the whole limit with a subquery returning one new
                // random uniqueidentifier, so the caller's IN filter effectively matches nothing.
                rolelimit = " select newid() ";
            }
            return rolelimit;
        }

        /// <summary>
        /// 获取到userconfig中的配置信息
        /// </summary>
        /// <param name="user_id"></param>
        /// <returns></returns>
        public static IList GetConfigValue(string user_id)
        {
            // Always returns exactly two entries: [0] the gblb values and [1] the gbsf values,
            // each comma-joined, or "" when the user has no rows.
            IList configvalue = new ArrayList();
            //取gblb
            DataTable dt = DataSource.ExecuteQuery("select configvalue from Bap_Userconfig where userid='" + (user_id ?? "").Replace("'", "''") + "'  and configkey='gblb'");
            // Rows are joined in query order, e.g. values "01" and "02" give "01,02".
            if (dt.Rows.Count > 0)
            {
                string gblb = "";
                foreach (DataRow dr in dt.Rows)
                {
                    if (gblb == "")
                    {
                        gblb = dr[0].ToString();
                    }
                    else
                    {
                        gblb = gblb + "," + dr[0].ToString();
                    }
                }
                configvalue.Add(gblb);
            }
            else
            {
                configvalue.Add("");
            }
            //取gbsf
            dt = DataSource.ExecuteQuery("select configvalue from Bap_Userconfig where userid='" + (user_id ?? "").Replace("'", "''") + "'  and configkey='gbsf'");
            if (dt.Rows.Count > 0)
            {
                string gbsf = "";
                foreach (DataRow dr in dt.Rows)
                {
                    if (gbsf == "")
                    {
                        gbsf = dr[0].ToString();
                    }
                    else
                    {
                        gbsf = gbsf + "," + dr[0].ToString();
                    }
                }
                configvalue.Add(gbsf);
            }
            else
            {
                configvalue.Add("");
            }
            return configvalue;
        }
        #endregion

        #region 替换条件里的公共条件
        /// <summary>
        ///  替换条件里的公共条件
        /// </summary>
        /// <param name="tempid"></param>
        /// <param name="where"></param>
        /// <returns></returns>
        public static string ReplaceWhereParam_zaldetor(HttpRequest request, string tempid, string where)
        {
            where = where.Replace("|", "");
            // Each parameter row gives a Paraid and an optional code table name.
            DataTable dt = DataSource.ExecuteQuery("select Paraid,codetablename from BAP_QUERY_PARAMETER where templateid ='" + (tempid ?? "").Replace("'", "''") + "'");
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // The query-string key is the Paraid with "-" replaced by "_", first with a
                    // "_value" suffix: Paraid "p-1" tries "p_1_value", then falls back to "p_1".
                    string paraValue = request.QueryString[dr[0].ToString().Replace("-", "_") + "_value"] == null ? "" : request.QueryString[dr[0].ToString().Replace("-", "_") + "_value"];
                    if (paraValue == "")
                    {
                        paraValue = request.QueryString[dr[0].ToString().Replace("-", "_")] == null ? "" : request.QueryString[dr[0].ToString().Replace("-", "_")];
                    }
                    else
                    {
                        // Only a value found under the "_value" key is translated through the code
                        // table, and only when a code table name is set.
                        if (Convert.ToString(dr[1]) != string.Empty)
                        {

                            paraValue = QueryCommon.GetValue_Dmcod(paraValue, dr[1].ToString());
                        }
                    }
                    // The placeholder uses the original Paraid, e.g. "${p-1}", and the value's
                    // quotes are doubled; an empty value leaves the placeholder in the text.
                    if (paraValue != "")
                    {
                        where = where.Replace("${" + dr[0].ToString() + "}", paraValue.Replace("'", "''"));
                    }
                }
            }
            return where;
        }
        #endregion

        #region 特殊字符转换
        /// <summary>
        ///  特殊字符转换
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private string GetEscapeString(string value)
        {
            // Order matters: "+" becomes "%20" first, then lower-case "%2b" becomes "+". Example:
            // "a+b'%2b" becomes "a%20b%27+"; upper-case "%2B" is left as is.
            value = value.Replace("+", "%20");
            value = value.Replace("'", "%27");
            value = value.Replace("!", "%21");
            value = value.Replace("%2b", "+");
            value = value.Replace("%2f", "/");
            return value;
        }
        #endregion

        /// <summary>
        /// Accepts an optional "order by", then comma-separated names made of word characters, dots
        /// and brackets, each optionally followed by asc or desc, ignoring case. "order by A01.A00
        /// desc, [B]" matches; "A00 + 1" does not.
        /// </summary>
        private static bool IsOrderClause(string value)
        {
            return Regex.IsMatch(value,
                @"^\s*(order\s+by\s+)?[\w\.\[\]]+(\s+(asc|desc))?(\s*,\s*[\w\.\[\]]+(\s+(asc|desc))?)*\s*$",
                RegexOptions.IgnoreCase);
        }


        /// <summary>
        /// Token in limit text that GetRoleLimit replaces with the session role id and also
        /// searches for case-insensitively.
        /// </summary>
        public static string ROLEID = "$ROLEID";
    }
    #endregion
}
