/*
 * Builds SQL text for query results by combining a stored query template (TemplateSQLClause,
 * picked by a template id) with a display template (DisplayTemplateSQLClause, picked by a display
 * id), and can also wrap the pieces in a small XML fragment. A template's condition becomes a
 * distinct subquery over its key column. That subquery is nested into the display template's
 * statement either as an "in (...)" filter or as an inner join whose key is aliased col1. Request
 * values fill ${paraid} placeholders through ReplaceWhereParam_zaldetor, and getSqlJoinTable
 * merges the join-table lists of several templates. The role-limited methods also read the session
 * values NODE_ID and System_ID and call checkTopNode, which writes the session flag isTopNode that
 * they read right after.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Xml;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Query.Data;
using System.Data;
using System.Text.RegularExpressions;

namespace SolraDex.Query.Web.Controller
{
    public class QueryResultAction : SolraDex.ezWeb.Controller.Action
    { 
        public static string ROLEID = "$ROLEID";

        /// <summary>
        /// Builds a statement from the display template alone: its select, join, normalized where
        /// and order-by parts are joined by single spaces. The result is empty when displayid is
        /// empty. The DAO lookup just below runs before that emptiness check, so it is made for an
        /// empty id too.
        /// </summary>
        public string GetSqlString(HttpRequest request, String displayid)
        {
            string Join = String.Empty; ;
            string where = String.Empty;
            string orderby = String.Empty;
            string reqWhere=String.Empty;
            string orderColumns = request.QueryString["ordercolumns"] ?? "";
            string strSql = String.Empty;
            string selform=String.Empty;
            BAP_QUERY_TEMPLATEDAO bap_query_templatedao = new BAP_QUERY_TEMPLATEDAO();
            BAP_QUERY_DISPLAY_TEMPLATEDAO bap_query_display_templatedao = new BAP_QUERY_DISPLAY_TEMPLATEDAO();

            BAP_QUERY_DISPLAY_TEMPLATE bap_query_display_template = bap_query_display_templatedao.GetBAP_QUERY_DISPLAY_TEMPLATE(displayid);
            if (displayid != String.Empty)
            {
                String st_displaywhere = bap_query_display_template.SqlWhere ?? "";
                if (st_displaywhere != String.Empty)
                {
                    // The test looks for "where" anywhere in the trimmed, lower-cased text, not
                    // only at its start. Any condition that contains the substring is therefore
                    // left without the " where " prefix.
                    if (st_displaywhere.TrimStart(' ').ToLower().IndexOf("where") < 0)
                    {
                        st_displaywhere = " where " + st_displaywhere;
                    }
                }
                if (reqWhere != String.Empty)
                {
                    if (st_displaywhere != String.Empty)
                    {
                        st_displaywhere = st_displaywhere + " and " + reqWhere;
                    }
                    else
                    {
                        st_displaywhere = " where " + reqWhere;
                    } 
                }
                // Null template parts concatenate as empty text, so a display template without a
                // join or order-by still yields a statement, only with extra spaces.
                strSql = bap_query_display_template.SqlSelect + " " + bap_query_display_template.SqlJoin + " " + st_displaywhere + " " + bap_query_display_template.SqlOrderBy;
                
            }
            return strSql;
        }

        /// <summary>
        /// Combines several query templates with one display template. Each template's
        /// parameter-filled condition is ANDed into one distinct subquery over the first template's
        /// key column. The display statement then keeps only rows whose key is in that subquery.
        /// The order-by comes from the request's ordercolumns when it matches IsSafeOrderColumns'
        /// pattern, and otherwise from the display template. tempids must hold at least one
        /// element, or indexing it throws.
        /// </summary>
        public string GetSqlString(HttpRequest request, ActionForm form, string[] tempids, String displayid)
        {
            string Join = String.Empty; ;
            string where = String.Empty;
            string orderby = String.Empty;
            string reqWhere = String.Empty;
            string orderColumns = QueryWebCommon.GetContextValue(form, request, "ordercolumns");
            string strSql = String.Empty;
            string selform = String.Empty;
            string strTemp = String.Empty;
            BAP_QUERY_TEMPLATEDAO bap_query_templatedao = new BAP_QUERY_TEMPLATEDAO();
            BAP_QUERY_DISPLAY_TEMPLATEDAO bap_query_display_templatedao = new BAP_QUERY_DISPLAY_TEMPLATEDAO();

            if (displayid != String.Empty)
            {
                DisplayTemplateSQLClause displayTemp = new DisplayTemplateSQLClause(displayid.ToString());
                string groupid=displayTemp.GroupId;
                string st_displaywhere = displayTemp.WhereClause;
                
                string st_displaywhere2 = string.Empty;
                string notWhere3 = "";

                TemplateSQLClause template = new TemplateSQLClause();

                // The first template id decides the subquery's key column and base table. If it is
                // empty, no subquery is built and notWhere3 stays empty.
                strTemp = tempids[0];
                if (strTemp != "")
                {
                    template = new TemplateSQLClause(strTemp);
                     // This always-true term is appended to the final where. It also serves as the
                     // whole where when nothing else applies: Substring(5) below drops " and " and
                     // leaves " ( 1=1 ) ".
                     notWhere3 = " and ( 1=1 ) ";
                    // A plain select column gets the table name as a prefix, while an expression
                    // containing "(" is used as written. Example: FromClause "A01" and
                    // SelectClause "A00" give "select  distinct A01.A00 from A01".
                    selform = "select  distinct " + (template.SelectClause.IndexOf("(") < 0 ? template.FromClause + "." : "") + template.SelectClause + " from " + template.FromClause;
                    IList Jointable = new ArrayList();
                    // Each template's condition is wrapped in parentheses and ANDed on. Example:
                    // conditions "x=1" and "y=2" give "(x=1) and (y=2)". "|" characters are
                    // removed from the running text after every template.
                    for (int i = 0; i < tempids.Length; i++)
                    {
                        strTemp = tempids[i];
                        TemplateSQLClause template_n = new TemplateSQLClause(strTemp);
                        if ((template_n.WhereClause ?? "") != "")
                        {

                            if (where == string.Empty)
                            {
                                where = "(" + ReplaceWhereParam_zaldetor(request, strTemp, template_n.WhereClause) + ")";                                
                            }
                            else
                            {
                                where = where + " and (" + ReplaceWhereParam_zaldetor(request, strTemp, template_n.WhereClause) + ")";
                            }
                        }
                        
                        where = where.Replace("|", "");
                        if ((template_n.JoinClause ?? "") != string.Empty)
                        {
                            // With one template, its own join clause is used as written. With
                            // several, their JoinItem lists are merged without case-insensitive
                            // duplicates, and the join is generated from the merged list below.
                            if (tempids.Length == 1)
                            {
                                Join = template_n.JoinClause;
                            }
                            else
                            {
                                Jointable = getSqlJoinTable(Jointable, template_n.JoinItem);
                            }
                        }
                    }
                    // The merged join is built only when no single-template join was set. It is
                    // based on the first template's FromClause.
                    if ((Join ?? "") == string.Empty && Jointable.Count > 0 && tempids.Length > 1)
                    {
                        Join = SQLClause.GetJoinString(template.FromClause, Jointable, true);
                    }
                }
                // Without any template condition the subquery is dropped entirely, even if joins
                // were collected.
                if (where != "")
                {

                    where = " Where " + where;
                    strSql = selform + " " + Join + where;
                }
                else
                {
                    strSql = "";
                }
                if ((st_displaywhere ?? "") != "")
                {
                    // A display where that already starts with "where" has those five letters cut
                    // off before being wrapped. Example: "  where a=1" becomes " where ( a=1)".
                    // Any other text is wrapped whole.
                    if (st_displaywhere.TrimStart(' ').ToLower().IndexOf("where") != 0)
                    {
                        st_displaywhere2 = " where (" + st_displaywhere + ")";
                    }
                    else
                    {
                        st_displaywhere2 = " where (" + st_displaywhere.TrimStart(' ').Substring(5) + ")";
                    }
                    if (strSql != "")
                    {
                        // The template subquery restricts the display rows through the key column.
                        // Example: " where (b=2) and (A01.A00 in (select  distinct A01.A00 from
                        // A01  Where (x=1)) ) ".
                        st_displaywhere2 = st_displaywhere2 + " and (" + (template.SelectClause.IndexOf("(") < 0 ? template.FromClause + "." : "") + template.SelectClause + " in (" + strSql + ") ) ";
                    }                      
                }
                else
                {
                    if (strSql != "")
                    {
                        st_displaywhere2 = st_displaywhere2 + " where ( " + (template.SelectClause.IndexOf("(") < 0 ? template.FromClause + "." : "") + template.SelectClause + " in (" + strSql + ") ) ";
                    }
                    else {
                    }
                }

                // Example: when neither a display where nor a subquery exists but the first
                // template id was given, the result is " where ( ( 1=1 ) )". When the first id was
                // empty as well, no where is added at all.
                if (st_displaywhere2 != "")
                {
                    st_displaywhere2 = st_displaywhere2 + " " + notWhere3 + " ";
                }
                else
                {
                    st_displaywhere2 = notWhere3 != "" ? " where (" + notWhere3.Substring(5)+")" : "";
                }
                // Request text that is accepted by the pattern is appended as given, so a value
                // without "order by", such as "name desc", ends up right after the where.
                if (orderColumns == string.Empty || !IsSafeOrderColumns(orderColumns))
                {
                    orderColumns = displayTemp.OrderClause ?? "";
                }
                strSql = displayTemp.SelectClause + " " + displayTemp.JoinClause + " " + st_displaywhere2 + " " + orderColumns;

            }
            return strSql;
        }
        /// <summary>
        /// Returns the distinct subquery for one template, with its key column aliased col1. The
        /// table prefix is added without the "(" check used elsewhere. WhereClause must not be
        /// null, because Trim is called on it.
        /// </summary>
        public string GetQuerySqlString(String tempid)
        {
            string strTemp = tempid;
            string Join = String.Empty; ;
            string where = String.Empty;
            string selform = String.Empty;
            string strwhere = "";
            string strSql = String.Empty;

            TemplateSQLClause template = new TemplateSQLClause(strTemp);
            if (strTemp != "" && template != null)
            {

                selform = "select  distinct " + template.FromClause + "." + template.SelectClause + " as col1 from " + template.FromClause;
                if ((template.JoinClause ?? "") != string.Empty)
                {
                    Join = template.JoinClause;
                }
                // Only conditions longer than five characters are tested for a leading "where".
                // Shorter ones are always wrapped in " where ( ... ) ".
                if (template.WhereClause.Trim().Length > 5)
                {
                    strwhere = template.WhereClause.Trim().ToLower().Substring(0, 5);
                }
                if (strwhere != "where" && template.WhereClause.Trim().Replace(" ", "") != "")
                {
                    where = " where ( " + template.WhereClause + " ) ";

                }
                else if (strwhere == "where" && template.WhereClause.Trim().Replace(" ", "") != "")
                {
                    where = template.WhereClause;

                }
                // The tested text always contains the joining space, so this branch runs whenever
                // the template id is non-empty, even with no join and no condition.
                if(Join+" "+where!="")
                {
                    strSql=selform + " " + Join + where;
                }
            }
            return strSql;
        }
        
        /// <summary>
        /// Single-template form of the tempids overload above. The where composition, the "in
        /// (...)" nesting, the 1=1 fallback and the order-by choice are the same. The template's
        /// join clause is always used as written, and no join-table merge takes place.
        /// </summary>
        public string GetSqlString_zaldetor(HttpRequest request, ActionForm form,  string tempid, String displayid)
        {
            string strTemp = tempid;
            string Join = String.Empty; ;
            string where = String.Empty;
            string orderby = String.Empty;
            string reqWhere = String.Empty;
            string orderColumns = QueryWebCommon.GetContextValue(form, request, "ordercolumns");
            string strSql = String.Empty;
            string selform = String.Empty;
            BAP_QUERY_TEMPLATEDAO bap_query_templatedao = new BAP_QUERY_TEMPLATEDAO();
            BAP_QUERY_DISPLAY_TEMPLATEDAO bap_query_display_templatedao = new BAP_QUERY_DISPLAY_TEMPLATEDAO();

            if (displayid != String.Empty)
            {
                DisplayTemplateSQLClause displayTemp = new DisplayTemplateSQLClause(displayid.ToString());
                string groupid = displayTemp.GroupId;
                string st_displaywhere = displayTemp.WhereClause;
                
                string st_displaywhere2 = string.Empty;
                string notWhere3 = "";

                TemplateSQLClause template = new TemplateSQLClause();
                
                if (strTemp != "")
                {
                    template = new TemplateSQLClause(strTemp);
                    notWhere3 = " and ( 1=1 ) ";
                    
                     selform = "select  distinct " + (template.SelectClause.IndexOf("(") < 0 ? template.FromClause + "." : "") + template.SelectClause + " from " + template.FromClause;
                    
                    
                        IList Jointable = new ArrayList();
                        TemplateSQLClause template_n = new TemplateSQLClause(strTemp);
                        if ((template_n.WhereClause ?? "") != "")
                        {

                            if (where == string.Empty)
                            {
                                where = "(" + ReplaceWhereParam_zaldetor(request, strTemp, template_n.WhereClause) + ")";                                
                            }
                            else
                            {
                                where = where + " and (" + ReplaceWhereParam_zaldetor(request, strTemp, template_n.WhereClause) + ")";
                            }
                        }
                        
                        where = where.Replace("|", "");
                        if ((template_n.JoinClause ?? "") != string.Empty)
                        {
                            
                                Join = template_n.JoinClause;
                            
                        }
                    
                }

                if (where != "")
                {

                    where = " Where " + where;
                    strSql = selform + " " + Join + where;
                }
                else
                {
                    strSql = "";
                }
                if ((st_displaywhere ?? "") != "")
                {
                    if (st_displaywhere.TrimStart(' ').ToLower().IndexOf("where") != 0)
                    {
                        st_displaywhere2 = " where (" + st_displaywhere + ")";
                    }
                    else
                    {
                        st_displaywhere2 = " where (" + st_displaywhere.TrimStart(' ').Substring(5) + ")";
                    }
                    if (strSql != "")
                    {
                        st_displaywhere2 = st_displaywhere2 + " and (" + (template.SelectClause.IndexOf("(") < 0 ? template.FromClause + "." : "") + template.SelectClause + " in (" + strSql + ") ) ";
                    }
                }
                else
                {
                    if (strSql != "")
                    {
                        st_displaywhere2 = st_displaywhere2 + " where ( " + (template.SelectClause.IndexOf("(") < 0 ? template.FromClause + "." : "") + template.SelectClause + " in (" + strSql + ") ) ";
                    }
                    else
                    {
                    }
                }

                if (st_displaywhere2 != "")
                {
                    st_displaywhere2 = st_displaywhere2 + " " + notWhere3 + " ";
                }
                else
                {
                    st_displaywhere2 = notWhere3 != "" ? " where (" + notWhere3.Substring(5) + ")" : "";
                }
                if (orderColumns == string.Empty || !IsSafeOrderColumns(orderColumns))
                {
                    orderColumns = displayTemp.OrderClause ?? "";
                }
                strSql = displayTemp.SelectClause + " " + displayTemp.JoinClause + " " + st_displaywhere2 + " " + orderColumns;

            }
            return strSql;
        }
        /// <summary>
        /// Builds the role-limited statement. The template subquery is attached as an inner join
        /// aliased cdttable on key = col1, and the rolelimit query is joined as roletable. When the
        /// session System_ID is "2000", a join to a node relation table is also added. Parts are
        /// ordered as display select, role join, display join, template and node joins, display
        /// where, and display order.
        /// </summary>
        public string GetSqlString(HttpRequest request, ActionForm form, string tempid, String displayid,String rolelimit)
        {
            // Single quotes are doubled because the node id is embedded inside quoted SQL literals
            // below.
            string shiftnode = (System.Web.HttpContext.Current.Session["NODE_ID"] + "").Replace("'", "''");
            string Join = String.Empty; ;
            string where = String.Empty;
            string orderby = String.Empty;
            string reqWhere = String.Empty;
            string strSql = String.Empty;
            string selform = String.Empty;
            BAP_QUERY_TEMPLATEDAO bap_query_templatedao = new BAP_QUERY_TEMPLATEDAO();
            BAP_QUERY_DISPLAY_TEMPLATEDAO bap_query_display_templatedao = new BAP_QUERY_DISPLAY_TEMPLATEDAO();

            if (displayid != String.Empty || tempid != String.Empty)
            {
                DisplayTemplateSQLClause displayTemp = new DisplayTemplateSQLClause(displayid.ToString());
                TemplateSQLClause template = new TemplateSQLClause(tempid);
                string groupid = displayTemp.GroupId;
                string st_displaywhere = displayTemp.WhereClause;
                string strw = String.Empty;
                selform = "select  distinct " + template.FromClause + "." + template.SelectClause + " as col1 from " + template.FromClause;
                if ((template.JoinClause ?? "") != string.Empty)
                {
                    Join = template.JoinClause;
                }
                string strwhere = "";
                if (template.WhereClause.Trim().Length > 5)
                {
                    strwhere = template.WhereClause.Trim().ToLower().Substring(0,5);
                }
                if (strwhere != "where" && template.WhereClause.Trim().Replace(" ", "") != "")
                {
                    where = " where ( " + template.WhereClause + " ) ";

                }
                else if (strwhere == "where" && template.WhereClause.Trim().Replace(" ", "") != "")
                {
                    where = template.WhereClause;

                }
                if (Join + " " + where != "")
                {
                    strSql = selform + " " + Join + where;
                    // Example: FromClause "A01" and SelectClause "A00" give " inner join (select
                    // distinct A01.A00 as col1 from A01 ...) cdttable  on A01.A00=cdttable.col1 ".
                    strSql = " inner join (" + strSql + ") cdttable  on " + template.FromClause + "." + template.SelectClause + "=cdttable.col1 ";
                }
                else
                {
                    strSql = "";
                }
                // Trim is called on the display where before any null check, so a null WhereClause
                // throws here.
                if ((st_displaywhere.Trim() ?? "") != "")
                {
                    if (st_displaywhere.TrimStart(' ').ToLower().IndexOf("where") == 0)
                    {
                        reqWhere = st_displaywhere;
                    }
                    else
                    {
                        reqWhere = " where " + st_displaywhere;
                    }
                }
                
                
                //web角色权限修正
                if (rolelimit != "")
                {
                    // The role query must return a column named GroupId + "00". Example: GroupId
                    // "X" joins on "X01.X00 =roletable.X00".
                    rolelimit = " inner join (" + rolelimit + ") roletable on " + displayTemp.GroupId + "01." + displayTemp.GroupId + "00 =roletable." + displayTemp.GroupId + "00  ";
                }
                
                
                //受理系统查询节点控制

                if (System.Web.HttpContext.Current.Session["System_ID"] + "" == "2000")
                {
                    //判断是不是顶层节点
                    this.checkTopNode();
                    if (System.Web.HttpContext.Current.Session["isTopNode"].ToString() != "1")
                    {
                        // The relation table and its key are named from the first character of
                        // groupid. For a non-top node, rows are limited to the session node and to
                        // the nodes for which dbo.IsParentChildNode(session node, nodeid) returns
                        // 1. groupid must be non-empty, or Substring(0, 1) throws.
                        strSql = strSql + "  inner join " + groupid.Substring(0, 1) + "01_Node_R  as Node_R on   " + groupid.Substring(0, 1) + "01." + groupid.Substring(0, 1) + "00=Node_R." + groupid.Substring(0, 1) + "00 and (Node_R.NodeID  in  (  select distinct nodeid from Z_NodeTree   where dbo.IsParentChildNode('" + shiftnode + "' , Z_NodeTree.nodeid)=1) or Node_R.NodeID='" + shiftnode + "') ";
                    }
                    else
                    {
                        // A top node gets the same join without the node filter.
                        strSql = strSql + "  inner join " + groupid.Substring(0, 1) + "01_Node_R as Node_R on   " + groupid.Substring(0, 1) + "01." + groupid.Substring(0, 1) + "00=Node_R." + groupid.Substring(0, 1) + "00 ";
                    }
                    
                }
               
                string st_orderby=displayTemp.OrderClause ?? "";
                strSql = displayTemp.SelectClause + " "+rolelimit+" " + displayTemp.JoinClause + strSql + " " + reqWhere + " " + st_orderby;

                //是否具有备案权限查询
                string hasright = QueryWebCommon.GetContextValue(form, request, "hasright");
                // For this one display id, when the context value hasright is "0", the statement
                // built above is wrapped again between the display select and the display join.
                if (hasright == "0" && displayid.ToLower() == "d32c7f78-bef8-4d48-91cc-bb73b25a33e3")
                    strSql = displayTemp.SelectClause + " " + strSql + " " + displayTemp.JoinClause + " " + reqWhere + " " + st_orderby ;
            } 
            return strSql;
        }
       /// <summary>
       /// 检查当前用户节点是否是顶层节点
       /// </summary>
        public void checkTopNode() {
            DataTable dt=DataSource.ExecuteQuery("select parentid from z_nodetree where nodeid='"+(System.Web.HttpContext.Current.Session["Node_ID"] + "").Replace("'", "''")+"'");
            string strselect = dt.Rows[0].ItemArray[0].ToString();
            Guid aa = Guid.Empty;
            if (strselect == aa.ToString())
            {
               System.Web.HttpContext.Current.Session["isTopNode"] = 1; 
            }
            else {
                System.Web.HttpContext.Current.Session["isTopNode"] = 0;
            }
        }
        
        
        /// <summary>
        /// Returns only an inner-join fragment that ties the template's distinct subquery to its
        /// base table on the key column. An empty string is returned when the template has no
        /// condition. The display template is loaded but plays no part in the fragment.
        /// </summary>
        public string GetSql_subString(HttpRequest request, ActionForm form, string tempid, String displayid)
        {
            string Join = String.Empty; ;
            string where = String.Empty;
            string orderby = String.Empty;
            string reqWhere = String.Empty;
            string strSql = String.Empty;
            string selform = String.Empty;

            BAP_QUERY_TEMPLATEDAO bap_query_templatedao = new BAP_QUERY_TEMPLATEDAO();
            BAP_QUERY_DISPLAY_TEMPLATEDAO bap_query_display_templatedao = new BAP_QUERY_DISPLAY_TEMPLATEDAO();

            if (displayid != String.Empty || tempid != String.Empty)
            {
                DisplayTemplateSQLClause displayTemp = new DisplayTemplateSQLClause(displayid.ToString());
                TemplateSQLClause template = new TemplateSQLClause(tempid);
                string groupid = displayTemp.GroupId;
                string st_displaywhere = displayTemp.WhereClause;
                string strw = String.Empty;
                selform = "select  distinct " + template.FromClause + "." + template.SelectClause + " as col1 from " + template.FromClause;
                if ((template.JoinClause ?? "") != string.Empty)
                {
                    Join = template.JoinClause;
                }
                // Here a condition that already starts with "where" is kept whatever its length.
                // Any other non-empty condition is wrapped in " where ( ... ) ".
                if (template.WhereClause.Trim().ToLower().IndexOf("where") != 0 && template.WhereClause.Trim() != "")
                {
                    where = " where ( " + template.WhereClause + " ) ";
                }
                else if (template.WhereClause.Trim() != "")
                {
                    where = " " + template.WhereClause;
                }
                Guid guid = Guid.NewGuid();
                // Each call gets a fresh alias, "A" followed by a new Guid with dashes changed to
                // underscores. Several fragments can therefore be joined into one statement
                // without alias clashes.
                string aliase = "A" + guid.ToString().Replace("-","_");
                
                if (where != "")
                {
                    strSql = selform + " " + Join + where;
                    strSql = " inner join (" + strSql + ") "+aliase+" on " + template.FromClause + "." + template.SelectClause + "=" +aliase+ ".col1 ";
                }
                else
                {
                    strSql = "";
                }
                
            }
            return strSql;
        }
        /// <summary>
        /// 生成SQL的XML
        /// </summary>
        /// <param name="tempid"></param>
        /// <param name="displayid"></param>
        /// <param name="sqlselect"></param>
        /// <param name="sqljoin"></param>
        /// <param name="sqlwhere"></param>
        /// <param name="sqlorder"></param>
        /// <returns></returns>
        public string GetSqlXML(string tempid,string displayid, string sqlselect,string sqljoin,string sqlwhere,string sqlorder)
        {
            XmlDocument xmldoc = new XmlDocument();
            XmlDocumentFragment xmlDocF = xmldoc.CreateDocumentFragment();
            XmlElement xmlEle_SQL = xmldoc.CreateElement("SQL");
            XmlElement xmlEle_T_displayid = xmldoc.CreateElement("DisplayTempId");
            xmlEle_T_displayid.InnerText = displayid;
            XmlElement xmlEle_T_tempid = xmldoc.CreateElement("TempId");
            xmlEle_T_tempid.InnerText = tempid;
            XmlElement xmlEle_S = xmldoc.CreateElement("Select");
            XmlElement xmlEle_J = xmldoc.CreateElement("Join");
            XmlElement xmlEle_W = xmldoc.CreateElement("Where");
            XmlElement xmlEle_O = xmldoc.CreateElement("Order");
            XmlCDataSection xmlCDataSec_S = xmldoc.CreateCDataSection(sqlselect);
            XmlCDataSection xmlCDataSec_J = xmldoc.CreateCDataSection(sqljoin);
            XmlCDataSection xmlCDataSec_W = xmldoc.CreateCDataSection(sqlwhere);
            XmlCDataSection xmlCDataSec_O = xmldoc.CreateCDataSection(sqlorder);
            xmlEle_S.AppendChild(xmlCDataSec_S);
            xmlEle_J.AppendChild(xmlCDataSec_J);
            xmlEle_W.AppendChild(xmlCDataSec_W);
            xmlEle_O.AppendChild(xmlCDataSec_O);
            xmlEle_SQL.AppendChild(xmlEle_T_displayid);
            xmlEle_SQL.AppendChild(xmlEle_T_tempid);
            xmlEle_SQL.AppendChild(xmlEle_S);
            xmlEle_SQL.AppendChild(xmlEle_J);
            xmlEle_SQL.AppendChild(xmlEle_W);
            xmlEle_SQL.AppendChild(xmlEle_O);
            xmlDocF.AppendChild(xmlEle_SQL);
            return xmlDocF.InnerXml;
        }
        /// <summary>
        /// Builds the same pieces as the role-limited GetSqlString and returns them as the XML from
        /// the other GetSqlXML. The Join element holds the display join, the role join and the
        /// template and node joins, in that order. When both ids are empty, the method returns an
        /// empty string instead of XML.
        /// </summary>
        public string GetSqlXML(HttpRequest request, ActionForm form, string tempid, String displayid, String rolelimit)
        {
            string shiftnode = (System.Web.HttpContext.Current.Session["NODE_ID"] + "").Replace("'", "''");
            
            string Join = String.Empty; ;
            string where = String.Empty;
            string orderby = String.Empty;
            string reqWhere = String.Empty;
            string strSql = String.Empty;
            string selform = String.Empty;
            BAP_QUERY_TEMPLATEDAO bap_query_templatedao = new BAP_QUERY_TEMPLATEDAO();
            BAP_QUERY_DISPLAY_TEMPLATEDAO bap_query_display_templatedao = new BAP_QUERY_DISPLAY_TEMPLATEDAO();

            if (displayid != String.Empty || tempid != String.Empty)
            {
                DisplayTemplateSQLClause displayTemp = new DisplayTemplateSQLClause(displayid.ToString());
                TemplateSQLClause template = new TemplateSQLClause(tempid);
                string groupid = displayTemp.GroupId;
                string st_displaywhere = displayTemp.WhereClause;
                string strw = String.Empty;
                selform = "select  distinct " + template.FromClause + "." + template.SelectClause + " as col1 from " + template.FromClause;
                if ((template.JoinClause ?? "") != string.Empty)
                {
                    Join = template.JoinClause;
                }
                // The leading-"where" test applies only to conditions longer than five characters.
                // A shorter non-empty condition adds no filter here.
                if (template.WhereClause.TrimStart(' ') != "")
                {
                    if (template.WhereClause.Length > 5)
                    {
                        string strwhere = template.WhereClause.TrimStart(' ').ToLower().Substring(0, 5);
                        if (strwhere != "where")
                        {
                            where = " where ( " + template.WhereClause + " ) ";
                        }
                        else
                            where = template.WhereClause;
                    }
                }
                if (where.TrimStart(' ') != "")
                {
                    strSql = selform + " " + Join + where;
                    strSql = " inner join (" + strSql + ") cdttable  on " + template.FromClause + "." + template.SelectClause + "=cdttable.col1 ";
                }
                else
                {
                    strSql = "";
                }
                //受理系统查询节点控制
                if (System.Web.HttpContext.Current.Session["System_ID"] + "" == "2000")
                {
                    //判断是不是顶层节点
                    this.checkTopNode();
                    if (System.Web.HttpContext.Current.Session["isTopNode"].ToString() != "1")
                    {
                        strSql = strSql + "  inner join " + displayTemp.GroupId.Substring(0, 1) + "01_Node_R  as Node_R on   " + displayTemp.GroupId.Substring(0, 1) + "01." + displayTemp.GroupId.Substring(0, 1) + "00=Node_R." + displayTemp.GroupId.Substring(0, 1) + "00 and (Node_R.NodeID  in  (  select distinct nodeid from Z_NodeTree   where dbo.IsParentChildNode('" + shiftnode + "' , Z_NodeTree.nodeid)=1) or Node_R.NodeID='" + shiftnode + "') ";
                    }
                    else
                    {
                        strSql = strSql + "  inner join " + displayTemp.GroupId.Substring(0, 1) + "01_Node_R as Node_R on   " + displayTemp.GroupId.Substring(0, 1) + "01." + displayTemp.GroupId.Substring(0, 1) + "00=Node_R." + displayTemp.GroupId.Substring(0, 1) + "00 ";
                    }
                }
                

                if ((st_displaywhere.TrimStart(' ')??"") != "")
                {
                    if (st_displaywhere.TrimStart(' ').ToLower().IndexOf("where") == 0)
                    {
                        reqWhere = st_displaywhere;
                    }
                    else
                    {
                        reqWhere = " where " + st_displaywhere;
                    }
                }
                
                if (rolelimit != "")
                {
                    rolelimit = " inner join (" + rolelimit + ") roletable on " + displayTemp.GroupId + "01." + displayTemp.GroupId + "00 =roletable." + displayTemp.GroupId + "00  ";
                }
                string st_orderby=displayTemp.OrderClause ?? "";
                // The template and node joins are kept aside before strSql is overwritten, because
                // the XML's Join element needs them on their own.
                string joinSql = strSql;
                strSql = displayTemp.SelectClause + " "+rolelimit+" " + displayTemp.JoinClause + strSql + " " + reqWhere + " " + st_orderby;
                //是否具有备案权限查询
                string hasright = QueryWebCommon.GetContextValue(form, request, "hasright");
                if (hasright == "0" && displayid.ToLower() == "d32c7f78-bef8-4d48-91cc-bb73b25a33e3")
                    strSql = displayTemp.SelectClause + " " + strSql + " " + displayTemp.JoinClause + " " + reqWhere + " " + st_orderby;


                XmlDocument xmldoc = new XmlDocument();
                XmlDocumentFragment xmlDocF = xmldoc.CreateDocumentFragment();
                XmlElement xmlEle_SQL = xmldoc.CreateElement("SQL");
                XmlElement xmlEle_T_displayid = xmldoc.CreateElement("DisplayTempId");
                xmlEle_T_displayid.InnerText = displayid;
                XmlElement xmlEle_T_tempid = xmldoc.CreateElement("TempId");
                xmlEle_T_tempid.InnerText = tempid;
                XmlElement xmlEle_S = xmldoc.CreateElement("Select");
                XmlElement xmlEle_J = xmldoc.CreateElement("Join");
                XmlElement xmlEle_W = xmldoc.CreateElement("Where");
                XmlElement xmlEle_O = xmldoc.CreateElement("Order");
                XmlCDataSection xmlCDataSec_S = xmldoc.CreateCDataSection(displayTemp.SelectClause);
                XmlCDataSection xmlCDataSec_J = xmldoc.CreateCDataSection(displayTemp.JoinClause + rolelimit + joinSql);
                XmlCDataSection xmlCDataSec_W = xmldoc.CreateCDataSection(reqWhere);
                XmlCDataSection xmlCDataSec_O = xmldoc.CreateCDataSection(st_orderby);
                xmlEle_S.AppendChild(xmlCDataSec_S);
                xmlEle_J.AppendChild(xmlCDataSec_J);
                xmlEle_W.AppendChild(xmlCDataSec_W);
                xmlEle_O.AppendChild(xmlCDataSec_O);
                xmlEle_SQL.AppendChild(xmlEle_T_displayid);
                xmlEle_SQL.AppendChild(xmlEle_T_tempid);
                xmlEle_SQL.AppendChild(xmlEle_S);
                xmlEle_SQL.AppendChild(xmlEle_J);
                xmlEle_SQL.AppendChild(xmlEle_W);
                xmlEle_SQL.AppendChild(xmlEle_O);
                xmlDocF.AppendChild(xmlEle_SQL);
                return xmlDocF.InnerXml;
            }
            else
                return "";
        }
        #region "SQL拼写"
       
        /// <summary>
        /// Appends to arrJoinTable each entry of CurJoinTable that it does not already hold,
        /// comparing case-insensitively, and returns the same list. Example: ["A01"] merged with
        /// ["a01", "B01"] gives ["A01", "B01"]. Both lists must hold strings, or the foreach casts
        /// throw.
        /// </summary>
        public IList getSqlJoinTable(IList arrJoinTable, IList CurJoinTable)
        {
            if (CurJoinTable.Count > 0)
            {
                if (arrJoinTable.Count > 0)
                {
                    foreach (string str in CurJoinTable)
                    {
                        bool isAdd = false;
                        foreach (string Joinstring in arrJoinTable)
                        {
                            if (Joinstring.ToUpper() == str.ToUpper())
                            {
                                isAdd = true;
                                break;
                            }
                        }
                        if (!isAdd)
                        {
                            arrJoinTable.Add(str);
                        }
                    }
                }
                else
                {
                    // An empty target takes every entry unchecked, so duplicates inside the first
                    // list are kept.
                    foreach (string str in CurJoinTable)
                    {
                        arrJoinTable.Add(str);
                    }
                }
            }
            return arrJoinTable;
        }
       
        #endregion
        #region 个人业务条件查询

        /// <summary>
        /// Returns a list with exactly two entries. The first holds the user's configvalue rows for
        /// key gblb joined by commas, and the second does the same for key gbsf. An entry is an
        /// empty string when there are no rows. Example: rows "1" and "3" give "1,3".
        /// </summary>
        public static IList GetConfigValue(string user_id)
        {
            IList list = new ArrayList();
            DataTable dt = DataSource.ExecuteQuery("select configvalue from Bap_Userconfig where userid='"+(user_id ?? "").Replace("'", "''")+"'  and configkey='gblb'");
            if (dt.Rows.Count > 0)
            {
                string gblb = "";
                foreach (DataRow dr in dt.Rows) { 
                    if (gblb == "") {
                        gblb =dr[0] + "";
                    }
                    else{
                        gblb=gblb+","+dr[0];
                    }
                }
                list.Add(gblb);
            }
            else {
                 list.Add("");
            }

            dt = DataSource.ExecuteQuery("select configvalue from Bap_Userconfig where userid='" + (user_id ?? "").Replace("'", "''") + "'  and configkey='gbsf'");
            if (dt.Rows.Count > 0)
            {
                  string gbsf = "";
                foreach (DataRow dr in dt.Rows) { 
                    if (gbsf == "") {
                        gbsf =dr[0] + "";
                    }
                    else{
                        gbsf=gbsf+","+dr[0];
                    }
                }
                list.Add(gbsf);
                }
            else {
                 list.Add("");
            }
            return list;
        }
        /// <summary>
        /// 替换where条件中的参数问题
        /// </summary>
        /// <param name="request"></param>
        /// <param name="tempid"></param>
        /// <param name="where"></param>
        /// <returns></returns>
        public static string ReplaceWhereParam_zaldetor(HttpRequest request,string tempid, string where)
        {
            // 去掉过度设置的 | 符号
            where = where.Replace("|", "");
            DataTable dt = DataSource.ExecuteQuery("select Paraid,codetablename from BAP_QUERY_PARAMETER where templateid ='" + (tempid ?? "").Replace("'", "''") + "'");
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows) { 
                    string replaceparamDesc = request.QueryString[dr[0].ToString().Replace("-","_") + "_value"] ?? "";
                    string replaceparam = "";
                    if (replaceparamDesc == "")
                    {
                        replaceparam = (request.QueryString[dr[0].ToString().Replace("-","_")] ?? "").Replace("'", "''");
                    }
                    else {
                        if (dr[1] + "" != string.Empty)
                        {
                            replaceparamDesc = QueryCommon.GetValue_Dmcod(replaceparamDesc, dr[1] + "");
                        }
                        else
                        {
                            replaceparamDesc = replaceparamDesc.Replace("'", "''");
                        }
                        replaceparam = replaceparamDesc;
                    }
                    if (replaceparam != "")
                    {
                      
                        where = where.Replace(@"${" + dr[0].ToString() + "}", replaceparam);
                    }
                }
               
            }
            return where;
        }
        /// <summary>
        /// Accepts an optional "order by" followed by a comma list of names made of word
        /// characters, dots and brackets, each optionally followed by asc or desc, ignoring case.
        /// Example: "order by a.name desc, id" matches, while "name;x" does not.
        /// </summary>
        private static bool IsSafeOrderColumns(string orderColumns)
        {
            return Regex.IsMatch(orderColumns, @"^\s*(order\s+by\s+)?[\w\.\[\]]+(\s+(asc|desc))?(\s*,\s*[\w\.\[\]]+(\s+(asc|desc))?)*\s*$", RegexOptions.IgnoreCase);
        }
        /// <summary>
        /// Turns "+", "'" and "!" into percent forms and then turns lower-case "%2b" and "%2f" back
        /// into "+" and "/". "+" is handled first, so a "+" restored from "%2b" is not changed
        /// again. Example: "a+b%2bc" becomes "a%20b+c".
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
        #endregion
    }
}
