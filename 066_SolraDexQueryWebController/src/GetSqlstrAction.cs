/*
 * Handles a query-list request. It gathers paging, template and filter settings from the form and
 * request, chooses or rebuilds the SQL for the result list, runs it, optionally filters and pages
 * the rows, and puts everything the view needs into form.Ctx before returning a named forward. The
 * SQL comes from one of several sources, tried in priority order: a key subquery in form.Ctx, a
 * display template joined to a temporary key query, SQL saved in session under a SQL_ key, or a
 * freshly generated template query; a secondary query may then be layered over an earlier result.
 * SetParamValue fills ${...} placeholders in both SQL and result XML, GetCurPageTable and
 * GetPageCount slice the rows, and getPhotoSQL rewrites the select list for non-list layouts.
 * Session state links requests: the final SQL is stored under a new SQL_ key each time, the
 * unfiltered result is cached as filterColDt, and the listed people go into personSelect.
 */
using NVelocity;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using System;
using System.Web;
using System.Xml;
using SolraDex.BAP.Util;
using System.Data;
using System.Timers;
using System.Collections;
using System.Text;
using System.Security.Principal;
using System.Web.SessionState;
using System.Text.RegularExpressions;
using SolraDex.Query.Data;
using SolraDex.GBXXGL.Web;

namespace SolraDex.Query.Web.Controller
{
    /// <summary>
    /// Controller action whose Execute does the whole request; most other members are helpers
    /// Execute calls for paging, placeholder substitution, SQL rewriting and reading clauses back
    /// out of result XML.
    /// </summary>
    public class GetSqlstrAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Works in fixed stages: read inputs, resolve the display template, list selectable
        /// templates, build sqlstr, run it, filter and page, then publish to form.Ctx. Later stages
        /// depend on values fixed earlier; for example, the sqlType taken from the template decides
        /// the join tables and key columns. Returns mapping.FindForward(forward), or the "success"
        /// forward early when the non-list query throws.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string displaytempid = QueryWebCommon.GetContextValue_GUID(form, request, "displaytempid");

            string tempid = QueryWebCommon.GetContextValue_GUID(form, request, "tempid");
            string parastr = QueryWebCommon.GetContextValue(form, request, "para");
            string decode = QueryWebCommon.GetContextValue(form, request, "decode");
            // Session keys SQL_{sqlid} and SQL_{sqlid}_tempsql hold text saved by an earlier
            // request; the first key is written near the end of this method under a fresh sqlid.
            // Appending "" turns a missing session entry into an empty string instead of null, so
            // the later comparisons with "" work.
            string reSQL = HttpContext.Current.Session["SQL_" + QueryWebCommon.GetContextValue(form, request, "sqlid")] + "";
            string tempsql = HttpContext.Current.Session["SQL_" + QueryWebCommon.GetContextValue(form, request, "sqlid") + "_tempsql"] + "";
            string sqlType = QueryWebCommon.GetContextValue(form, request, "sqlType");
            string resultxml = QueryWebCommon.GetContextValue(form, request, "resultxml");            
            string sqlConditionZhongWen = HttpUtility.UrlDecode(QueryWebCommon.GetContextValue(request, form, "sqlConditionZhongWen"));
            string sqlRenYuanChaXun = QueryWebCommon.GetContextValue(request, form, "sqlRenYuanChaXun");
            // The null check turns a missing issplit into an empty string; forward, optype and
            // searchInfo below use the same pattern.
            string issplit = QueryWebCommon.GetContextValue(form, request, "issplit")==null?"":QueryWebCommon.GetContextValue(form, request, "issplit");
            string kwlableid = QueryWebCommon.GetContextValue(request, form, "kwlableid");
            string subwhere = QueryWebCommon.GetContextValue(request, form, "subwhere");

            #region
            // Pairwise table: strReplaceDes[i] is turned back into strReplaceOrg[i], so both
            // arrays must keep the same length and matching order. The request carries resultxml
            // with square brackets in place of its angle-bracket tags and CDATA markers; for
            // example, "[where]" becomes "<where>" and "]]]" becomes "]]>". The last pair maps
            // "<tempid />" to itself.
            string[] strReplaceOrg = new string[] { "<sql>", "</sql>" ,
                                               "<displaytempid>","</displaytempid>",
                                               "<tempid>","</tempid>",
                                               "<select>","</select>","<join>","</join>",
                                               "<where>","</where>","<order>","</order>",
                                               "<!","]]>","<tempid />"};
            string[] strReplaceDes = new string[] { "[sql]", "[/sql]"
                                              ,"[displaytempid]","[/displaytempid]"
                                              ,"[tempid]","[/tempid]"
                                              ,"[select]","[/select]","[join]","[/join]"
                                              ,"[where]","[/where]","[order]","[/order]","[!","]]]","<tempid />"};

            // Restoration runs on resultxml as received, before the optional URL decoding further
            // down.
            for (int i = 0; i < strReplaceDes.Length; i++)
            {
                resultxml = resultxml.Replace(strReplaceDes[i], strReplaceOrg[i]);
            }
            #endregion

            string secondQuery = QueryWebCommon.GetContextValue(form, request, "secondQuery");
            string pagesize = QueryWebCommon.GetContextValue(form, request, "pagesize");
            string curpage = QueryWebCommon.GetContextValue(form, request, "curpage");
            string isshowall = QueryWebCommon.GetContextValue(form, request, "isshowall");
            string dataliststyle = QueryWebCommon.GetContextValue(form, request, "dataliststyle");
            string codevalue = QueryWebCommon.GetContextValue(form, request, "codevalue");
            string typeDis = QueryWebCommon.GetContextValue(form, request, "typeDis");
            string forward = QueryWebCommon.GetContextValue(form, request, "forward") == null ? "" : QueryWebCommon.GetContextValue(form, request, "forward");
            string tempType = QueryWebCommon.GetContextValue(form, request, "tempType");
            string pagecount = QueryWebCommon.GetContextValue(form, request, "pagecount");
            string orderDwid = QueryWebCommon.GetContextValue(form, request, "orderDwid");
            string toolBarStyle = QueryWebCommon.GetContextValue(form, request, "toolBarStyle");
            string isWinOpen = QueryWebCommon.GetContextValue(form, request, "isWinOpen");
            string sysName = QueryWebCommon.GetContextValue(form, request, "sysName");
            string showclass = QueryWebCommon.GetContextValue(form, request, "showclass");
            // A00orB00Sql is read only from form.Ctx, not from the request; when it is non-empty
            // it takes priority over every other way of building sqlstr.
            string A00orB00Sql = form.Ctx.Get("A00orB00Sql") + "";
            string flagS = QueryWebCommon.GetContextValue(form, request, "flagS");

            string zg_name = QueryWebCommon.GetContextValue(form, request, "zg_name");
            string judge = QueryWebCommon.GetContextValue(form, request, "judge");

            string displayRe = QueryWebCommon.GetContextValue(form, request, "displayRe");
            displayRe = displayRe == null ? "" : displayRe;
            string optype = QueryWebCommon.GetContextValue(form, request, "optype") == null ? "" : QueryWebCommon.GetContextValue(form, request, "optype");
            string searchInfo = QueryWebCommon.GetContextValue(form, request, "searchInfo") == null ? "" : QueryWebCommon.GetContextValue(form, request, "searchInfo");

            string filterColName =  QueryWebCommon.GetContextValue(form, request, "filterColName");
            string filterCondition = QueryWebCommon.GetContextValue(form, request, "filterCondition");

            string isEditRight = QueryWebCommon.GetContextValue(form, request, "isEditRight");

            string sessionShowAll = QueryWebCommon.GetContextValue(form, request, "sessionShowAll");
            // System_ID from session steers much of the method: "2000" and "7000" get different
            // page sizes, template lists, joins and rights handling from other systems.
            string userSystemID = System.Web.HttpContext.Current.Session["System_ID"] + "";
            string nodeid = SolraDex.GBXXGL.Web.UserRight.GetNodeId();
            // A null or empty decode means these three values still arrive URL-encoded and are
            // decoded here; any other decode value leaves them untouched.
            if ((decode ?? "") == "")
            {
                parastr = HttpUtility.UrlDecode(parastr);
                A00orB00Sql = HttpUtility.UrlDecode(A00orB00Sql);
                resultxml = HttpUtility.UrlDecode(resultxml);
            }
            // reSQL is decoded separately, only when judge is exactly empty; a null judge leaves
            // it undecoded.
            if (judge == "") reSQL = HttpUtility.UrlDecode(reSQL);
            string sqlstr = "";

            string prepage = "";
            string nextpage = "";
            // forwardName is only published, as pageChangeUrl.
            string forwardName = "/Commons/query/GetSqlstrForFY.do";

            int index = 0;

            DataTable _DTResult = new DataTable();
            DataTable dtNow = new DataTable();
            string A00A01ColName = "";
            string B00B01ColName = "";

            // Defaults for missing inputs: tempType N, window flag 0, show-all off, page 1, list
            // layout and query type A. A pagesize of "all" becomes 100000 so the later Int32.Parse
            // calls and page arithmetic still work; it is turned back into "all" before being
            // published.
            tempType = tempType == "" ? "N" : tempType;
            isWinOpen = isWinOpen == "" ? "0" : isWinOpen;
            isshowall = isshowall == "" ? "0" : isshowall;
            curpage = curpage == "" ? "1" : curpage;
            dataliststyle = dataliststyle == "" ? "list" : dataliststyle;
            sqlType = sqlType == "" ? "A" : sqlType;
            pagesize = pagesize == "all" ? "100000" : pagesize;

            #region
            BAP_QUERY_DISPLAY_TEMPLATEDAO displayTemplateDAO = new BAP_QUERY_DISPLAY_TEMPLATEDAO();
            BAP_QUERY_DISPLAY_TEMPLATE displayTemplate = new BAP_QUERY_DISPLAY_TEMPLATE();
            // One specific template id is forced onto a fixed display template, overriding any
            // displaytempid the request gave.
            if (tempid == "52e71074-b14e-434a-bfcb-0ab22aced914")
            {
                displaytempid = "{4dc11224-5e4a-49ce-98be-f6a3d6638958}";
            }
            // Without a display template id, sqlType picks the key column (xx00) and main table
            // (xx01) names. For B and the default A case it also picks a fixed display template;
            // for D, displaytempid stays empty and the DAO is called with it as is.
            if (displaytempid == "")
            {

                if (sqlType == "B")
                {
                    B00B01ColName = "B01";
                    A00A01ColName = "b00";
                    displaytempid = "{37E87531-0519-45CE-ACC7-6E55AC6F54FD}";
                }
                else if (sqlType == "D")
                {
                    B00B01ColName = "D01";
                    A00A01ColName = "D00";
                }
                else
                {
                    A00A01ColName = "a00";
                    B00B01ColName = "a01";
                    displaytempid = "64880636-8C5D-4AD1-9E32-BE670BB20AAD";
                }
                displayTemplate = displayTemplateDAO.GetBAP_QUERY_DISPLAY_TEMPLATE(displaytempid);
            }
            else
            {
                // With a display template id, the loaded template's GroupId overrides sqlType:
                // GroupId starting with B gives sqlType B, key column B00 and table B01. GroupId
                // must be non-empty, or Substring throws.
                displayTemplate = displayTemplateDAO.GetBAP_QUERY_DISPLAY_TEMPLATE(displaytempid);
                sqlType = displayTemplate.GroupId.Substring(0, 1);
                A00A01ColName = sqlType + "00";
                B00B01ColName = sqlType + "01";
            }
            #endregion
            #region
            // Checks whether displaytempid is registered as a resource under a fixed scheme point.
            // No row gives dtszname "". That switches the toolbar default to nofztj and, for
            // systems other than 2000 with tempType N, limits the template list to the current
            // template.
            string strSql = "SELECT s.id FROM S_SCHEME_POINT_RESOURCE_R pr INNER JOIN S_SCHEME_RESOURCE s ON pr.RESOURCEID = s.ID "
                      + "WHERE (pr.POINTID = '{45B1F50A-3C21-438E-9B18-730FBF72DA5D}')  and s.value1='" + displaytempid + "'";
            string dtszname = DataSource.ExecuteScalar(strSql) + "";
            if (dtszname == "")
            {
                toolBarStyle = toolBarStyle == "" ? "nofztj" : toolBarStyle;
            }
            #endregion

            // dt receives the display templates the view offers for switching and is published as
            // Objectdisplayid. The templates linked to tempid come first, ordered by default flag
            // and then pindex; a fallback query runs when none are found.
            DataTable dt = null;
            #region
            // System 2000: the templates linked to tempid are used unless flagS is Y, and an empty
            // result sets dt back to null so the fallback runs. The fallback either unions the
            // templates of the type code found for codevalue with the user's group templates for
            // typeDis, or lists all templates linked to tempid together with their default flag.
            if (userSystemID == "2000")
            {
                if (tempid != "" && flagS != "Y")
                {
                    string sqlstr1 = "select templatename from bap_query_template where templateid='" + tempid + "'";
                    string templatename = DataSource.ExecuteScalar(sqlstr1) + "";

                    form.Ctx.Put("templatename", templatename);
                    string sqlstr2 = "select bd.* from bap_query_display_template as bd inner join BAP_QUERY_TEMPLATE_RELATION  rt on rt.DisplayTemplateID = bd.DisplayTemplateID where rt.templateid='" + tempid + "' order by rt.isdefault desc,rt.pindex";
                    dt = DataSource.ExecuteQuery(sqlstr2);
                    if (dt.Rows.Count == 0) dt = null;
                }

                if (dt == null)
                {
                    string templateTypeCodeId = "";
                    if (codevalue != "")
                    {

                        TemplateTypeListAction templatetype = new TemplateTypeListAction();
                        templateTypeCodeId = templatetype.GetCodeIDByCodeValue(codevalue);
                        // Resets sqlType and the key column from the display template loaded
                        // earlier, which requires its GroupId to be set.
                        sqlType = displayTemplate.GroupId.Substring(0, 1);
                        A00A01ColName = sqlType + "00";

                        string sqlstr3 = " select distinct " +
                                         "  bd.displaytemplateid,bd.DisplayTemplateName ,bd.displaytemplatedesc from bap_query_display_template as bd " +
                                         "  inner join BAP_Query_Display_template_group_r as gr on " +
                                         "  gr.DisplayTemplateID =bd.DisplayTemplateID " +
                                         "  inner join BAP_CT_QUERY_TEMPLATE_TYPE as ttype on ttype.codeid=gr.groupid " +
                                         "  inner join BAP_QUERY_TEMPLATE_RELATION as br  " +
                                         "  on br.DisplayTemplateID=gr.DisplayTemplateID " +
                                         " where codeid='" + (templateTypeCodeId ?? "").Replace("'", "''") + "' " +
                                         " union " +
                                         " select  distinct bd.displaytemplateid,bd.DisplayTemplateName,bd.displaytemplatedesc from " +
                                         " bap_query_display_template as bd ,bap_user_grp_displaytemplate_r as br where " +
                                         " bd.displayTemplateid=br.displayTemplateid and  br.grpcod='" + (typeDis ?? "").Replace("'", "''") + "' and " +
                                         " br.userid='" + UserRight.GetUserId() + "' and systemid='" + userSystemID + "'";
                        dt = DataSource.ExecuteQuery(sqlstr3);
                    }
                    else
                    {
                        string sqlstr4 = " select bd.* ,br.isdefault from bap_query_display_template as bd " +
                                         "  inner join BAP_QUERY_TEMPLATE_RELATION  br   " +
                                         " on br.DisplayTemplateID=bd.DisplayTemplateID " +
                                         "  and br.templateid='" + tempid + "'  ";

                        dt = DataSource.ExecuteQuery(sqlstr4);
                    }
                }
            }
            else
            {
                // Other systems: Dptemrt is a SQL fragment listing the display templates the user
                // may see. It is spliced in as a derived table, and the fallback list keeps only
                // those templates in the ChaXunShiTu_RenYuan group. For tempType N without a
                // registered resource (dtszname empty), the list shrinks to the current template
                // only.
                string Dptemrt = UserRight.GetDisplayTemplateRight();
                if (tempid != "")
                {
                    string sqlstr1 = "select templatename from bap_query_template where templateid='" + tempid + "'";
                    string templatename = DataSource.ExecuteScalar(sqlstr1) + "";

                    form.Ctx.Put("templatename", templatename);
                    string sqlstr2 = "select bd.* from bap_query_display_template as bd inner join BAP_QUERY_TEMPLATE_RELATION  rt on rt.DisplayTemplateID = bd.DisplayTemplateID where rt.templateid='" + tempid + "' order by rt.isdefault desc,rt.pindex";
                    dt = DataSource.ExecuteQuery(sqlstr2);
                    if (dt.Rows.Count == 0) dt = null;
                }
                if (dt == null)
                {
                    string sqlstr4 = "select bd.* from bap_query_display_template as bd " +
                                      "inner join (" + Dptemrt + ") as disr on disr.DisplayTemplateID=bd.DisplayTemplateID " +
                                      "inner join (select displaytemplateid as displayid from BAP_Query_Display_Template_Group_R grt inner join BAP_CT_QUERY_TEMPLATE_TYPE typet on typet.codeid=grt.groupid where     codevalue='ChaXunShiTu_RenYuan'  ) as tg on tg.displayid=bd.displaytemplateid ";
                    if (tempType == "N")
                    {
                        if (dtszname == "")
                            sqlstr4 = "select * from bap_query_display_template where displaytemplateid='" + displaytempid + "'";
                    }
                    dt = DataSource.ExecuteQuery(sqlstr4);
                }
            }
            #endregion

            form.Ctx.Put("Objectdisplayid", dt);

            // forward defaults by system. A request for gbxxgl_changyongchaxun or success from
            // system 2000 is redirected to its dy counterpart; these comparisons use ToLower, so
            // mixed-case names also match.
            if (forward == "")
            {

                if (userSystemID == "2000") forward = "dyxxgl_changyongchaxun";
                else forward = "gbxxgl_changyongchaxun";
            }

            if (forward.ToLower() == "gbxxgl_changyongchaxun")
            {
                if (userSystemID == "2000") forward = "dyxxgl_changyongchaxun";
            }

            if (forward.ToLower() == "success")
            {
                if (userSystemID == "2000") forward = "dysuccess";
            }

            // Without a page size, systems 2000 and 7000 show 23 rows per page and the others 15.
            if (pagesize == "")
            {
                if (userSystemID == "2000" || userSystemID == "7000") pagesize = "23";
                else pagesize = "15";
            }


            #region   

            // Highest-priority source: the display template's select and join wrapped around the
            // supplied key subquery r1. With sqlType A and key a00 this gives "<select> inner join
            // (<subquery>) r1 on r1.a00=A01.a00 <join> where <where>". The template's order clause
            // is not added on this path.
            if (A00orB00Sql != "")
            {
                string sqlstrother = displayTemplate.SqlSelect +
                             " inner join (" + A00orB00Sql + ") r1 on r1." + A00A01ColName + "=" + sqlType + "01." + A00A01ColName + " " + displayTemplate.SqlJoin;
                if (displayTemplate.SqlWhere != "")
                {
                    sqlstrother = sqlstrother + " where " + displayTemplate.SqlWhere;
                }
                sqlstr = sqlstrother;
            }
            else if ((displaytempid ?? "") != "" && (tempsql ?? "") != "" && flagS != "Y")
            {
                var tempsqlClause = new DisplayTemplateSQLClause(displaytempid);
                var selectclause = tempsqlClause.SelectClause;
                var joinclause = tempsqlClause.JoinClause;
                var orderclause = tempsqlClause.OrderClause;
                var whereclause = tempsqlClause.WhereClause;
                var authoritystr = "";

                // hasright defaults to 1 and is read only for systems other than 2000 and 7000.
                // With 1, the join is fixed to B01/B00 for units and A01/A00 otherwise; with any
                // other value the table and key names follow sqlType.
                string hasright = QueryWebCommon.GetContextValue(form, request, "hasright");
                hasright = hasright == "" ? "1" : hasright;
                string innerjointableName = "";
                string innerjoinidName = "";
                string innerjointableName_newColname = "";

                if (userSystemID != "2000" && userSystemID != "7000")
                {
                    if (hasright == "1")
                    {
                        if (sqlType == "B")
                        {
                            authoritystr = UserRight.GetUnitRight();
                            innerjointableName = "B01";
                            innerjoinidName = "B00";
                        }
                        else
                        {
                            authoritystr = (isEditRight == "1" ? UserRight.GetPersonEditRight() : UserRight.GetPersonRight());
                            innerjointableName = "A01";
                            innerjoinidName = "A00";
                        }
                    }
                    else
                    {
                        innerjointableName = sqlType + "01";
                        innerjoinidName = sqlType + "00";
                    }
                    form.Ctx.Put("hasright", hasright);
                }

                // A whitespace-only where clause is left as it is. A clause containing no "where"
                // anywhere, ignoring case, gets the keyword, so "a01.a0107='1'" becomes " where
                // a01.a0107='1' ".
                if (whereclause.Replace(" ", "") != ""
                    && whereclause.ToLower().IndexOf("where") < 0)
                {
                    whereclause = " where " + whereclause + " ";
                }

                if (userSystemID != "2000" && userSystemID != "7000")
                {
                    // Joins tempsql as temptable on the main table's key equal to temptable.col1,
                    // then appends the template's own joins.
                    innerjointableName_newColname = " inner join (" + tempsql
                                 + ") as temptable on " + innerjointableName + "." + innerjoinidName + "=temptable.col1 " + joinclause + " ";


                    // For a combined search whose searchInfo contains an ASCII or full-width
                    // comma, the select clause is lower-cased and ",temptable.pIndex" is placed in
                    // front of every "from" in it. The rows are then ordered by pIndex instead of
                    // the template's order clause.
                    if ((optype == "combinedquery") && (searchInfo.IndexOf(",") > -1 || searchInfo.IndexOf("，") > -1))
                    { sqlstr = selectclause.ToLower().Replace("from", ",temptable.pIndex from") + " " + innerjointableName_newColname + " " + whereclause + " order by temptable.pIndex"; }
                    else
                    {
                        sqlstr = selectclause + " " + innerjointableName_newColname + " " + whereclause + orderclause;
                    }
                }
                else
                {
                    // Systems 2000 and 7000 join the group's xx01_Node_R link table instead of
                    // applying rights strings. checkTopNode runs just before the session isTopNode
                    // value is read, and ToString on that value needs it to be present.
                    innerjointableName_newColname = " ";
                    var _SQuery_UserSysPeoper = new QueryResultAction();
                    _SQuery_UserSysPeoper.checkTopNode();
                    if (System.Web.HttpContext.Current.Session["isTopNode"].ToString() != "1")
                    {
                        // Outside the top node, rows are limited to the current nodeid and to the
                        // nodes for which dbo.IsParentChildNode(nodeid, node) returns 1. The table
                        // letter comes from the first character of tempsqlClause.GroupId.
                        innerjointableName_newColname = "  inner join " + tempsqlClause.GroupId.Substring(0, 1) + "01_Node_R  as Node_R on   "
                                             + tempsqlClause.GroupId.Substring(0, 1) + "01." + tempsqlClause.GroupId.Substring(0, 1) + "00=Node_R." + tempsqlClause.GroupId.Substring(0, 1) + "00 and "
                                             + "(Node_R.NodeID  in  (  select distinct nodeid from Z_NodeTree   where dbo.IsParentChildNode('" + nodeid + "' , Z_NodeTree.nodeid)=1) "
                                             + "or Node_R.NodeID='" + nodeid + "') " + joinclause + " ";
                    }
                    else
                    {
                        innerjointableName_newColname = "  inner join " + tempsqlClause.GroupId.Substring(0, 1) + "01_Node_R as Node_R on   "
                                       + tempsqlClause.GroupId.Substring(0, 1) + "01." + tempsqlClause.GroupId.Substring(0, 1) + "00=Node_R." + tempsqlClause.GroupId.Substring(0, 1) + "00 " + joinclause + " ";
                    }
                    // The temporary key join is added after the node join and uses sqlType with
                    // A00A01ColName, matching temptable.col1 to the main table's key.
                    innerjointableName_newColname = innerjointableName_newColname
                                  + " inner join (" + tempsql + ") as temptable on " + sqlType + "01." + A00A01ColName + "=temptable.col1 ";
                    sqlstr = selectclause + " " + innerjointableName_newColname + " " + whereclause + orderclause;
                }
                // Builds a key-only select of the form " select distinct T.K from T" from the join
                // names chosen above, and has GetSqlXML produce the matching result XML with the
                // same joins, where and order clauses.
                var sqlxmlstr = " select distinct {0}.{1} from {0}";
                sqlxmlstr = string.Format(sqlxmlstr, innerjointableName, innerjoinidName);
                var _SQuery_SQL = new QueryResultAction();
                resultxml = _SQuery_SQL.GetSqlXML("", displaytempid, sqlxmlstr, innerjointableName_newColname, whereclause, orderclause);
            }
            else if (reSQL != "" && displayRe == "" && flagS != "Y")
            {
                sqlstr = reSQL;
                sqlstr = sqlstr.Replace("\r\n", " ");

            }
            else if (secondQuery == "")
            {

                // An empty display template id is taken from the query template.
                if (displaytempid.Equals(string.Empty))
                {
                    BAP_QUERY_TEMPLATEDAO templateDAO = new BAP_QUERY_TEMPLATEDAO();
                    displaytempid = templateDAO.GetBAP_QUERY_DISPLAY_TEMPLATEID(tempid);
                }

                string querySql = string.Empty;
                // The resultxml from the request is discarded on this path and replaced by the
                // generated one, or left empty when tempid is empty.
                resultxml = string.Empty;
                QueryResultAction sqlHelper = new QueryResultAction();
                QueryDataListAction listHelper = new QueryDataListAction();

                if ((tempid ?? "") != string.Empty)
                {
                    string authoritystr = "";
                    // Rights filters are fetched only for systems other than 2000 and 7000.
                    // Sqltype B gets unit rights; other types get person rights, edit rights when
                    // isEditRight is 1, or the full variant for one specific template. Systems
                    // 2000 and 7000 pass an empty string.
                    if (userSystemID != "2000" && userSystemID != "7000")
                    {
                        if (sqlType == "B")
                        {
                            authoritystr = UserRight.GetUnitRight();
                        }
                        else
                        {
                            if (tempid == "C7F0880F-611F-442E-82A6-A6BE9B1FEE4E")
                                authoritystr = UserRight.GetPersonRight_All();
                            else
                                authoritystr = (isEditRight == "1" ? UserRight.GetPersonEditRight() : UserRight.GetPersonRight());
                        }
                    }
                    // GetSqlString and GetSqlXML receive the same template ids and rights string,
                    // so the SQL and its result XML describe the same query.
                    querySql = sqlHelper.GetSqlString(request, form, tempid, displaytempid, authoritystr);
                    resultxml = sqlHelper.GetSqlXML(request, form, tempid, displaytempid, authoritystr);
                    // The zg_name placeholder is filled with the given name, quote-doubled only in
                    // the SQL, or removed when no name is given, so the raw token never reaches
                    // the database.
                    if (zg_name != "" && zg_name != null)
                    {
                        resultxml = resultxml.Replace("${flog_4086613B-7D0F-47B2-B243-4711EE67541B}", zg_name);
                        querySql = querySql.Replace("${flog_4086613B-7D0F-47B2-B243-4711EE67541B}", zg_name.Replace("'", "''"));
                    }
                    else
                    {
                        resultxml = resultxml.Replace("${flog_4086613B-7D0F-47B2-B243-4711EE67541B}", "");
                        querySql = querySql.Replace("${flog_4086613B-7D0F-47B2-B243-4711EE67541B}", "");
                    }
                    // resultxml has its parameters filled here; querySql gets the same treatment
                    // after its line breaks are replaced.
                    resultxml = SetParamValue(resultxml, parastr);
                }
                querySql = querySql.Replace("\r\n", " ");
                if (querySql.ToUpper().IndexOf(" distinct ") > 0 && querySql.ToUpper().IndexOf(" order ") > 0)
                {
                    querySql = querySql.Replace(" distinct ", " ");
                }
                querySql = SetParamValue(querySql, parastr);

                sqlstr = querySql;
            }
            #endregion

            // In list layout the whole result is loaded with DataSource.ExecuteQuery and paged in
            // memory later. Systems 2000 and 7000 raise any page size below 20 to 20.
            if (dataliststyle == "list")
            {
                if (userSystemID == "2000" || userSystemID == "7000")
                {
                    pagesize = Int32.Parse(pagesize) < 20 ? "20" : pagesize;
                }
                else
                {
                    pagesize = Int32.Parse(pagesize) > 20 ? pagesize : pagesize;
                }

                // Secondary query, which narrows an earlier result. The earlier result XML is
                // taken from form.Ctx, not from the request, and GetSqlFromResultXml splits it
                // into its template id and its select, where, join and order parts.
                // GetSql_subString supplies the new condition, which is placed after the earlier
                // joins and before the earlier where clause.
                if (secondQuery != "" && tempid != "" && displaytempid != "")
                {
                    form.Ctx.Put("secondQuery", secondQuery);

                    string A_RESULTXML = form.Ctx.Get("resultxml") + "";
                    string A_QUERYSQLSTR = "",
                           A_WHERECLAUSE = "",
                           A_JOINCLAUSE = "",
                           A_ORDERBYCLAUSE = "",
                           A_DISPLAYTEMPID = "",
                           B_SQLSELECTCLAUSE = "",
                           B_WHERECLAUSE = "",
                           B_JOINCLUASE = "",
                           B_ORDERBYCLAUSE = "";

                    GetSqlFromResultXml(A_RESULTXML,
                         ref A_DISPLAYTEMPID,
                         ref A_QUERYSQLSTR,
                         ref A_WHERECLAUSE,
                         ref A_JOINCLAUSE,
                         ref A_ORDERBYCLAUSE);
                    QueryResultAction _QueryResultAction = new QueryResultAction();
                    string _SubSqlClause = _QueryResultAction.GetSql_subString(request, form, tempid, displaytempid);
                    _SubSqlClause = SetParamValue(_SubSqlClause, parastr);
                    string _TempSqlClause = string.Empty;

                    if (A_QUERYSQLSTR != "")
                    {
                        _TempSqlClause = A_QUERYSQLSTR + " " + A_JOINCLAUSE + " " + _SubSqlClause;

                        // A where clause longer than five characters gets the keyword unless its
                        // first five characters, after dropping line breaks and leading spaces,
                        // already read "where". Shorter clauses are appended unchanged.
                        if (A_WHERECLAUSE.Length > 5)
                        {
                            string clauseStart = A_WHERECLAUSE.Replace("\r", "").Replace("\n", "").TrimStart(new char[] { ' ' }).ToLower().Substring(0, 5);
                            if (clauseStart != "where")
                            {
                                A_WHERECLAUSE = " where " + A_WHERECLAUSE;
                            }
                        }
                        _TempSqlClause += A_WHERECLAUSE;

                    }
                    string rstr = "";
                    // When the display template is the same as before (compared ignoring case),
                    // the combined SQL is used directly with the earlier order clause. Otherwise
                    // the combined SQL becomes a derived table sencondT joined on the key column
                    // to the current template's main table; for sqlType A that is " inner join (
                    // ... ) as sencondT on sencondT.A00=A01.A00".
                    if (A_DISPLAYTEMPID.ToLower() == displaytempid.ToLower())
                    {
                        rstr = _TempSqlClause + " " + A_ORDERBYCLAUSE;

                        B_SQLSELECTCLAUSE = A_QUERYSQLSTR;
                        B_WHERECLAUSE = A_WHERECLAUSE;
                        B_JOINCLUASE = A_JOINCLAUSE + " " + _SubSqlClause;
                        B_ORDERBYCLAUSE = A_ORDERBYCLAUSE;


                    }
                    else
                    {
                        string innerjointableName = sqlType + "01";
                        string innerjoinidName = sqlType + "00";
                        if (_TempSqlClause.TrimStart(new char[] { ' ' }) != "")
                        {
                            _TempSqlClause = " inner join ( " + _TempSqlClause + " ) as sencondT on sencondT." + innerjoinidName + "=" + innerjointableName + "." + innerjoinidName;
                        }
                        string RSQLSELECT = displayTemplate.SqlSelect;
                        string RSQLWHERE = displayTemplate.SqlWhere;
                        string RSQLORDERBY = displayTemplate.SqlOrderBy;
                        string RSQLJOIN = displayTemplate.SqlJoin;
                        // A select without "distinct" is rewritten by dropping its first seven
                        // characters, which assumes it starts with "select " followed by the
                        // column list.
                        if (RSQLSELECT.ToLower().IndexOf("distinct") < 0)
                        {
                            RSQLSELECT = "select  distinct " + RSQLSELECT.Substring(7);
                        }
                        if (RSQLWHERE.TrimStart(new char[] { ' ' }) != ""
                    && RSQLWHERE.ToLower().IndexOf("where") < 0)
                        {
                            // As in the second source above, the keyword is added only when
                            // "where" appears nowhere in the clause.
                            RSQLWHERE = " where " + RSQLWHERE;
                        }
                        // rstr is built only when the template has a select clause; otherwise
                        // sqlstr ends up empty.
                        if (RSQLSELECT.TrimStart(new char[] { ' ' }) != "")
                        {
                            rstr = RSQLSELECT + " " + RSQLJOIN + _TempSqlClause + " " + RSQLWHERE + " " + RSQLORDERBY;
                        }
                        B_SQLSELECTCLAUSE = RSQLSELECT;
                        B_WHERECLAUSE = RSQLWHERE;
                        B_JOINCLUASE = _TempSqlClause + RSQLJOIN;
                        B_ORDERBYCLAUSE = RSQLORDERBY;

                    }

                    // The published result XML stays the earlier one. The XML for the narrowed
                    // query is built from the B_ parts and published separately as SQResultXml.
                    resultxml = A_RESULTXML;
                    SQueryTemplateBusinessAction _SQueryTemplateBusinessAction = new SQueryTemplateBusinessAction();

                    string SecondRssultxml =
                        _SQueryTemplateBusinessAction.GetResultXml(displaytempid, B_SQLSELECTCLAUSE, B_JOINCLUASE, B_WHERECLAUSE, B_ORDERBYCLAUSE);
                    form.Ctx.Put("SQResultXml", SecondRssultxml);
                    sqlstr = rstr;
                }
                // Parameters and ${nodeid} are filled once more on the final text, since session
                // SQL and the secondary query may still contain placeholders.
                sqlstr = SetParamValue(sqlstr, parastr);

                sqlstr = sqlstr.Replace("${nodeid}", nodeid);
                _DTResult = DataSource.ExecuteQuery(sqlstr, 1000);
            }
            else
            {
                // Non-list layouts (photo, report and any other) run a rewritten query from
                // getPhotoSQL that selects a fixed set of A01 columns plus PersonBaseInf, under
                // READ_UNCOMMITTED isolation. Any exception while building or running it ends the
                // request early: the message goes into DataListErrInfo and the success forward is
                // returned, skipping paging and the remaining context values.
                try
                {
                    string strPhot = getPhotoSQL(sqlstr, " a01.a00 ,A01.A0101 ,A01.BJXa0106,a01_function.GetPersonBaseInf as PersonBaseInf ");


                    _DTResult = DataSource.ExecuteQuery_ISOLATIONLEVEL(strPhot, DataSource.e_TRANSACTION_ISOLATION_LEVEL.READ_UNCOMMITTED);
                    // The template's first A00 column, by pindex, decides whether link and photo
                    // settings are published at all.
                    string tempa00colname = Convert.ToString(DataSource.ExecuteScalar("select top 1 columnname from BAP_QUERY_DISPLAY_COLUMNS where displaytemplateid ='" + displaytempid + "' and fldcod='A00' order by pindex"));
                    if (tempa00colname != string.Empty)
                    {
                        try
                        {
                            if (dataliststyle == "photo" || dataliststyle == "report")
                            {
                                // Link settings come from display columns whose source is one of
                                // the three name expressions and which have a URL, style or event;
                                // only the first such row is published.
                                string sqlstr_link = "select link_url,link_style,link_event from BAP_QUERY_DISPLAY_COLUMNS where displaytemplateid='"
                                                                 + displaytempid
                                                                 + "' and (columnsource= 'A01.A0101' or columnsource='a01_Function.a01_a0101' or columnsource='dbo.a01_a0101(a01.a00)') and (link_url<>'' or link_style<>'' or link_event <>'' ) ";
                                DataTable dt_link = DataSource.ExecuteQuery(sqlstr_link);
                                if (dt_link.Rows.Count > 0)
                                {
                                    form.Ctx.Put("link_url", dt_link.Rows[0][0] + "");
                                    form.Ctx.Put("link_style", dt_link.Rows[0][1] + "");
                                    form.Ctx.Put("link_event", dt_link.Rows[0][2] + "");
                                }
                            }

                            // Failures while reading the link settings or the ZHAOPIAN_PATH
                            // constant are ignored, so the loaded rows are still shown without
                            // them.
                            string zhaopianpath = SolraDex.ezWeb.Constant.s_ConstantHashtable["ZHAOPIAN_PATH"].ToString();
                            form.Ctx.Put("zhaopianpath", zhaopianpath);
                        }
                        catch (Exception) { }
                    }
                }
                catch (Exception e)
                {
                    form.Ctx.Put("DataListErrInfo", "sql语法错误，不能正确查询数据库。\t" + e.Message);
                    return mapping.FindForward("success");
                }
            }

            // Filtering works against the session copy filterColDt. That copy is refreshed only
            // when neither filterColName nor filterCondition is sent, so a filter always applies
            // to the last unfiltered result.
            HttpSessionState session = HttpContext.Current.Session;
            string filterArrList = "";
            // With filterColName, the cached rows matching filterCondition supply the distinct
            // values of that column, sorted and joined by commas; values B, A, B give "A,B".
            // _DTResult itself is not narrowed here. Copying cached rows into a clone of _DTResult
            // requires both tables to have compatible columns.
            if (filterColName != "")
            {
                System.Data.DataTable filterColDt = (System.Data.DataTable)session["filterColDt"];
                System.Data.DataRow[] dr = filterColDt.Select(filterCondition);
                if (dr.Length != 0)
                {
                    System.Data.DataTable filterColtable = new System.Data.DataTable();
                    filterColtable = _DTResult.Clone();
                    System.Collections.Generic.List<string> filterColArr = new System.Collections.Generic.List<string>();
                    foreach (System.Data.DataRow row in dr)
                    {
                        filterColtable.Rows.Add(row.ItemArray);
                    }
                    for (int i = 0; i < filterColtable.Rows.Count; i++)
                    {
                        string filterColValue = filterColtable.Rows[i][filterColName].ToString();
                        if (!filterColArr.Contains(filterColValue))
                        {
                            filterColArr.Add(filterColValue);
                        }
                    }
                    filterColArr.Sort();
                    for (int j = 0; j < filterColArr.Count; j++)
                    {
                        filterArrList += filterColArr[j] + ",";
                    }
                    // Trims the trailing comma. This runs only when at least one row matched, so
                    // the list holds at least one value.
                    filterArrList = filterArrList.Substring(0, filterArrList.Length - 1);
                }

            }
            else
            {
                // With only filterCondition, the current result is replaced by its matching rows,
                // copied into a table with the same columns.
                if (filterCondition != "")
                {
                    System.Data.DataTable filterColtable = new System.Data.DataTable();
                    filterColtable = _DTResult.Clone();

                    System.Data.DataRow[] dr = _DTResult.Select(filterCondition);
                    foreach (System.Data.DataRow row in dr)
                    {
                        filterColtable.Rows.Add(row.ItemArray);
                    }
                    _DTResult = filterColtable;
                }
                else
                {
                    // With no filter inputs, this unfiltered result becomes the base for later
                    // filter requests.
                    session["filterColDt"] = _DTResult;
                }
            }
            // A page size above the row count, or show-all, gives one page holding every row;
            // pagecount is "0" for an empty result, so the next-page test below fails. Otherwise
            // one page is cut out: 47 rows at 15 per page give pagecount 4, and page 4 holds rows
            // 45 and 46.
            if (Int32.Parse(pagesize) > _DTResult.Rows.Count || isshowall == "1")
            {
                curpage = "1";
                pagecount = _DTResult.Rows.Count == 0 ? "0" : "1";
                dtNow = _DTResult;
            }
            else
            {
                dtNow = GetCurPageTable(_DTResult, pagesize, curpage);
                pagecount = GetPageCount(pagesize, _DTResult.Rows.Count).ToString();
            }

            // For systems other than 2000 with sqlType A, the people behind the rows (the first
            // column of each row) are stored as session personSelect. The source is the whole
            // result when sessionShowAll is 1, otherwise the current page. An empty source returns
            // null and leaves any earlier personSelect in place.
            if (userSystemID != "2000")
            {
                DataTable dtPersonSelect = new DataTable();
                if (sqlType == "A")
                {
                    if (sessionShowAll == "1")
                    {
                        dtPersonSelect = SetSessionDt(_DTResult, sqlstr, orderDwid, displaytempid);

                    }
                    else
                    {

                        dtPersonSelect = SetSessionDt(dtNow, sqlstr, orderDwid, displaytempid);
                    }


                    if (dtPersonSelect != null)
                        session["personSelect"] = dtPersonSelect;
                }
            }

            // ${nodeid} is filled in tempsql and resultxml just before they are published.
            tempsql = tempsql.Replace("${nodeid}", nodeid);
            resultxml = resultxml.Replace("${nodeid}", nodeid);
            form.Ctx.Put("tempType", tempType);
            form.Ctx.Put("tempsql", tempsql);
            form.Ctx.Put("pageChangeUrl", forwardName);
            form.Ctx.Put("data", dtNow);
            form.Ctx.Put("strsql", sqlstr);
            // Each request stores its final SQL under a new SQL_ key and publishes that key. A
            // later request that sends it back as sqlid reads the SQL again at the top of this
            // method.
            string sqlid = Guid.NewGuid().ToString();
            HttpContext.Current.Session["SQL_" + sqlid] = sqlstr;
            form.Ctx.Put("sqlid", sqlid);
            form.Ctx.Put("curpage", curpage);
            // rowcount and AllCount both hold the total row count after filtering, not the size of
            // the current page.
            form.Ctx.Put("rowcount", _DTResult.Rows.Count.ToString());
            form.Ctx.Put("AllCount", _DTResult.Rows.Count.ToString());
            form.Ctx.Put("pagecount", pagecount);

            form.Ctx.Put("forward", forward);
            // prepage is set when curpage is above 1, and nextpage when curpage + 1 does not
            // exceed pagecount; page 2 of 4 gets both, page 4 of 4 only prepage.
            if (Int32.Parse(curpage) - 1 > 0)
            {
                prepage = "yes";

            }

            if (Int32.Parse(curpage) + 1 > Int32.Parse(pagecount))
            {

            }
            else
            {
                nextpage = "yes";
            }

            // The whole XML is lower-cased and then "cdata" is restored to upper case, because XML
            // recognises the CDATA section marker only in upper case.
            if (resultxml != null && resultxml != "")
                resultxml = resultxml.ToLower().Replace("cdata", "CDATA");

            form.Ctx.Put("prepage", prepage);
            form.Ctx.Put("para", parastr);
            form.Ctx.Put("nextpage", nextpage);
            form.Ctx.Put("dataliststyle", dataliststyle);
            form.Ctx.Put("isshowall", isshowall);

            // index is the zero-based offset of the page's first row; 15 rows per page on page 3
            // gives 30. With show-all, curpage is 1, so index is 0.
            index = Int32.Parse(pagesize) * (Int32.Parse(curpage) - 1);
            form.Ctx.Put("index", index);
            form.Ctx.Put("resultxml", resultxml);

            #region
            // colHt maps each result column name, upper-cased, to the position of the
            // display-column row with the same ColumnName ignoring case. Hashtable.Add throws on a
            // repeated key, so ColumnName values must be unique ignoring case.
            BAP_QUERY_DISPLAY_COLUMNSDAO bQdcDAO = new BAP_QUERY_DISPLAY_COLUMNSDAO();
            DataTable dtColumn = bQdcDAO.GetBAP_QUERY_DISPLAY_COLUMNSTable_by_DisplayTemplateId(displaytempid);
            if (dtColumn.Rows.Count > 0)
            {
                Hashtable ht = new Hashtable();
                for (int i = 0; i < dtNow.Columns.Count; i++)
                {
                    for (int j = 0; j < dtColumn.Rows.Count; j++)
                    {
                        if (dtNow.Columns[i].ToString().ToUpper() == dtColumn.Rows[j]["ColumnName"].ToString().ToUpper())
                        {
                            ht.Add(dtNow.Columns[i].ToString().ToUpper(), j);
                        }
                    }
                }
                form.Ctx.Put("colHt", ht);
                form.Ctx.Put("dtColumns", dtColumn);
            }
            #endregion
            // keycount is published only when the template's KeyCount has a non-empty string form.
            if (displayTemplate.KeyCount + "" != "")
            {

                form.Ctx.Put("keycount", displayTemplate.KeyCount.ToString());
            }


            string sqlfrom = QueryWebCommon.GetContextValue(form, request, "csqlfrom");
            form.Ctx.Put("strsqlfrom", sqlfrom);
            string multiselect = QueryWebCommon.GetContextValue(form, request, "multiselect");
            // multiselect defaults to 1.
            multiselect = multiselect == "" ? "1" : multiselect;
            form.Ctx.Put("multiselect", multiselect);
            form.Ctx.Put("displaytempid", displaytempid);
            form.Ctx.Put("tempid", tempid);
            form.Ctx.Put("sqlType", sqlType);
            form.Ctx.Put("sysName", sysName);
            form.Ctx.Put("showclass", showclass);
            form.Ctx.Put("toolBarStyle", toolBarStyle);
            form.Ctx.Put("isWinOpen", isWinOpen);
            // The page size is published as "all" again when show-all is on.
            if (isshowall == "1")
            {
                pagesize = "all";
            }
            form.Ctx.Put("pagesize", pagesize);
            form.Ctx.Put("optype", optype);
            form.Ctx.Put("filterArrList", filterArrList);




            #region
            // For condition, combined and template queries, the user id, name, client address,
            // query type, condition text and a readable title are gathered.
            string queryType = QueryWebCommon.GetContextValue(request, form, "queryType");
            if (queryType == "conditionQuery" || optype == "combinedquery" || queryType == "mobanQuery")
            {
                string usr_id = UserRight.GetUserId();
                string usr_name = System.Web.HttpContext.Current.Session["USER_NAME"] + "";
                string ip = System.Web.HttpContext.Current.Request.UserHostAddress;
                string querytype = "";
                string quecondition = "";
                string querytitle = "";
                if (queryType == "conditionQuery")
                {
                    querytype = queryType;
                    quecondition = tempsql;
                    querytitle = sqlRenYuanChaXun + sqlConditionZhongWen;
                }
                else if (optype == "combinedquery")
                {
                    querytype = optype;
                    // A combined search without subwhere defaults to the filter a01.BJXA0109='1'.
                    // The condition text is the exec call of proc_combinedsearch, with the rights
                    // string and subwhere quote-doubled.
                    if (subwhere == "") subwhere = " and a01.BJXA0109='1'";
                    quecondition = string.Format("exec proc_combinedsearch '{0}','{1}','{2}','{3}','{4}'", UserRight.GetPersonRight().Replace("'", "''"), searchInfo, issplit, kwlableid, subwhere.Replace("'", "''"));
                    querytitle = string.Format("综合搜索框输入的内容是：{0}", searchInfo);
                }
                else
                {
                    querytype = queryType;
                    QueryResultAction _QueryResultAction = new QueryResultAction();
                    // For template queries, the condition text is the template's query SQL with
                    // the request parameters filled by SetParamValue.
                    quecondition = _QueryResultAction.GetQuerySqlString(tempid);
                    quecondition = SetParamValue(quecondition, parastr);
                    if (tempid != "")
                    {
                        string sqlstr1 = "select templatename from bap_query_template where templateid='" + tempid + "'";
                        string templatename = DataSource.ExecuteScalar(sqlstr1) + "";
                        string strparameter = "";
                        // parastr is either one id=value pair or several pairs joined with ^;
                        // pieces without "=" are skipped. For each pair, the caption is read from
                        // BAP_QUERY_PARAMETER using the id with underscores turned into hyphens. A
                        // value with a code table is shown as that table's DmCpt for the given
                        // Dmcod; otherwise the raw value is shown.
                        if (parastr != "")
                        {
                            if (parastr.Contains("^"))
                            {
                                string[] arrayParam = parastr.Split(new char[] { '^' });
                                for (int i = 0; i < arrayParam.Length; i++)
                                {
                                    if (arrayParam[i].Contains("="))
                                    {
                                        string[] paramPair = arrayParam[i].Trim().Split(new char[] { '=' });
                                        string paraid = paramPair[0].Trim();
                                        string strsql1 = string.Format("select CName,CodeTableName from BAP_QUERY_PARAMETER where ParaID='{0}'", paraid.Replace('_', '-').Replace("'", "''"));
                                        DataTable paraInfo = DataSource.ExecuteQuery(strsql1);
                                        // Rows[0] requires a BAP_QUERY_PARAMETER row for every id
                                        // in parastr.
                                        string paraname = paraInfo.Rows[0]["CName"].ToString();
                                        string paravalue = "";

                                        if (paraInfo.Rows[0]["CodeTableName"].ToString() == "")
                                        {
                                            paravalue = paramPair[1].Trim();
                                        }
                                        else
                                        {
                                            string strsql2 = string.Format("select DmCpt from {0} where Dmcod = '{1}'", paraInfo.Rows[0]["CodeTableName"].ToString(), paramPair[1].Trim().Replace("'", "''"));
                                            paravalue = DataSource.ExecuteScalar(strsql2) + "";
                                        }
                                        strparameter += paraname + ":" + paravalue + "</br>";
                                    }
                                }
                            }
                            else
                            {
                                if (parastr.Contains("="))
                                {
                                    string[] paramPair = parastr.Trim().Split(new char[] { '=' });
                                    string paraid = paramPair[0].Trim();
                                    string strsql1 = string.Format("select CName,CodeTableName from BAP_QUERY_PARAMETER where ParaID='{0}'", paraid.Replace('_', '-').Replace("'", "''"));
                                    DataTable paraInfo = DataSource.ExecuteQuery(strsql1);
                                    string paraname = paraInfo.Rows[0]["CName"].ToString();
                                    string paravalue = "";

                                    if (paraInfo.Rows[0]["CodeTableName"].ToString() == "")
                                    {
                                        paravalue = paramPair[1].Trim();
                                    }
                                    else
                                    {
                                        string strsql2 = string.Format("select DmCpt from {0} where Dmcod = '{1}'", paraInfo.Rows[0]["CodeTableName"].ToString(), paramPair[1].Trim().Replace("'", "''"));
                                        paravalue = DataSource.ExecuteScalar(strsql2) + "";
                                    }
                                    strparameter += paraname + ":" + paravalue;

                                }
                            }
                            // Captions and values become "caption:value"; each pair from a ^ list
                            // ends with </br>, and a single pair has no separator.
                            querytitle = string.Format("查询的模板是：{0}</br> 输入的参数是 {1}", templatename, strparameter);
                        }
                        else
                        {
                            querytitle = string.Format("查询的模板是：{0}", templatename);
                        }
                    }
                }
            }
            #endregion
            // Every path except the early error return ends here, with the forward resolved
            // earlier.
            return mapping.FindForward(forward);
        }


        public int GetPageCount(string _pagesize, int rowcount)
        {
            // Rounds rowcount / pagesize up: 47 rows at 15 give 3 full pages plus a remainder of
            // 2, so 4; 45 rows give exactly 3; zero or negative rowcount gives 0. The page size
            // must parse as a non-zero integer whenever rowcount is positive.
            int _pageCount = Int32.Parse(_pagesize);

            int _returnPages = 0;
            if (rowcount > 0)
            {
                _returnPages = rowcount / _pageCount;
                int leavePages = rowcount % _pageCount;
                if (leavePages > 0)
                {
                    _returnPages += 1;
                }
                else if (leavePages == 0)
                {
                    _returnPages = _returnPages;
                }
                else
                {
                    _returnPages -= 1;
                }
            }
            else
            {
                _returnPages = 0;
            }
            return _returnPages;

        }

        public DataTable GetCurPageTable(DataTable _dt, string _pagesize, string _pageNo)
        {
            // Copies rows from index pagesize*(page-1) up to, but not including,
            // min(pagesize*page, row count) into an empty table with the same columns. With 47
            // rows, pagesize 15 and page 4, rows 45 and 46 are copied; a page past the end copies
            // nothing and returns an empty table.
            int _pageCount = Int32.Parse(_pagesize);
            int _curPageNo = Int32.Parse(_pageNo);

            int _maxRowCount;

            DataTable _dtRetutn = new DataTable();
            _dtRetutn = _dt.Clone();


            if (_dt.Rows.Count - _pageCount * _curPageNo < 0)
            {
                _maxRowCount = _dt.Rows.Count;
            }
            else
            {
                _maxRowCount = _pageCount * _curPageNo;
            }

            int _startIndex = _pageCount * (_curPageNo - 1);
            for (int i = _startIndex; i < _maxRowCount; i++)
            {
                // ImportRow copies each row's values and state into the clone, leaving _dt
                // unchanged.
                _dtRetutn.ImportRow(_dt.Rows[i]);

            }

            return _dtRetutn;


        }

        //判断还是否有参数
        public string SetParamValue(string resultstring, string paramstr)
        {
            // Fills ${id} placeholders in SQL or result XML from paramstr, a ^-separated list of
            // id=value pairs; ${nodeid} is filled first from the current user's node. Each id
            // loses its spaces and has underscores turned into hyphens to match the placeholder
            // text. Placeholders still unfilled afterwards inside |...| segments become 1=1, and
            // all pipe characters are then removed.
            resultstring = resultstring.Replace("${nodeid}", UserRight.GetNodeId());
            if (paramstr != "")
            {
                string[] paramarray = paramstr.Split(new char[] { '^' });

                string[] dfvalues = new string[3] { "", "57718cd4-b45b-42e5-b4b6-e38e32bc7b4d", "3aeaca99-19b9-49c6-a180-37f267adbfa6" };
                for (int i = 0; i < paramarray.Length; i++)
                {
                    if (paramarray[i] != "")
                    {
                        string[] paramPair = new string[2] { "", "" };
                        // Every non-empty piece must contain "=", otherwise IndexOf returns -1 and
                        // Substring throws. The value keeps everything after the first "=", so
                        // "k=a=b" gives the value "a=b".
                        paramPair[0] = paramarray[i].Substring(0, paramarray[i].IndexOf('='));
                        paramPair[1] = paramarray[i].Substring(paramarray[i].IndexOf('=') + 1);
                        paramPair[0] = paramPair[0].Replace(" ", "");
                        paramPair[0] = paramPair[0].Replace("_", "-");
                        // A parameter is processed only when its id occurs in the text after the
                        // first character; the search ignores case.
                        int startindex = resultstring.ToLower().IndexOf(paramPair[0].ToLower());
                        if (startindex > 0)
                        {
                            DataTable dt = GetCodeTableInfo(paramPair[0]);
                            string cbdmtableName = "";
                            string codetableDealType = "";

                            if (dt.Rows.Count > 0)
                            {
                                cbdmtableName = dt.Rows[0]["CodeTableName"] + "";
                                if (dt.Rows[0]["CodeTableDealType"] != null)
                                    codetableDealType = dt.Rows[0]["CodeTableDealType"] + "";
                            }
                            string tmpvalue = paramPair[1];
                            // Values of code-table parameters are converted through
                            // QueryCommon.GetValue_Dmcod with '|' as separator, except when
                            // CodeTableDealType is 1, which keeps the raw value.
                            if (cbdmtableName != "")
                            {
                                if (codetableDealType == "1")
                                {
                                    tmpvalue = paramPair[1];

                                }
                                else
                                {
                                    tmpvalue = QueryCommon.GetValue_Dmcod(paramPair[1], cbdmtableName, '|');
                                }
                            }
                            else
                            {

                            }
                            // One specific parameter holding a comma- or semicolon-separated name
                            // list turns the LIKE tests on a0101, a0102 or space-stripped a0101
                            // into IN lists; "x;y" gives "a01.a0101 in ('x','y') ". Every Replace
                            // here first lower-cases the whole text, so the result is lower case
                            // from this point on.
                            if (paramPair[0] == "6e253f71-33dc-4319-84e7-f7cad17eb85a" && (paramPair[1].IndexOf(",") >= 0 || paramPair[1].IndexOf(";") >= 0))
                            {
                                resultstring = resultstring.ToLower().Replace("a01.a0101 like '%${" + paramPair[0].ToLower() + "}%'", "a01.a0101 in ('" + paramPair[1].Replace("'", "''").Replace(",", "','").Replace(";", "','") + "') ");
                                resultstring = resultstring.ToLower().Replace("a01.a0102 like '%${" + paramPair[0].ToLower() + "}%'", "a01.a0102 in ('" + paramPair[1].Replace("'", "''").Replace(",", "','").Replace(";", "','") + "') ");
                                resultstring = resultstring.ToLower().Replace("replace(a01.a0101,' ','') like '%${" + paramPair[0].ToLower() + "}%'", "replace(a01.a0101,' ','') in ('" + paramPair[1].Replace("'", "''").Replace(",", "','").Replace(";", "','") + "') ");
                                resultstring = resultstring.ToLower().Replace("${" + paramPair[0].ToLower() + "}", tmpvalue.Replace("'", "''"));
                                // With more than one name, a [人员排序] CASE column that numbers the
                                // names in input order is inserted before the first " from"; "x,y"
                                // gives "when 'x' then 1 when 'y' then 2". Ordering by [排序] is
                                // then switched to this column.
                                string[] XM = paramPair[1].Replace(";", ",").Split(',');
                                if (XM.Length > 1)
                                {
                                    string XM_Order = ", [人员排序] = case  replace(a01.a0101,' ','')  ";
                                    for (int j = 0; j < XM.Length; j++)
                                    {
                                        XM_Order = XM_Order + " when '" + XM[j].Replace("'", "''") + "' then " + (j + 1);
                                    }
                                    XM_Order = XM_Order + " end ";
                                    resultstring = resultstring.Insert(resultstring.IndexOf(" from"), XM_Order);
                                    resultstring = resultstring.Replace("order by [排序]", "order by [人员排序]");
                                }

                            }
                            else
                            {
                                // Other parameters replace ${id} with the value unchanged; only
                                // the special parameter above doubles its quotes.
                                resultstring = resultstring.ToLower().Replace("${" + paramPair[0].ToLower() + "}", tmpvalue);
                            }
                            // The first three parameters also fill, by position, the placeholder
                            // named by the matching dfvalues entry, whatever id they were sent
                            // under.
                            if (i < 3)
                            {
                                resultstring = resultstring.ToLower().Replace("${" + dfvalues[i] + "}", tmpvalue);
                            }
                        }

                    }
                }
            }

            // Any ${...} left at this point sits inside a |...| segment whose parameter was not
            // supplied. The regex takes the first pipe-delimited segment containing "$", and every
            // identical copy becomes 1=1, which keeps the surrounding condition valid; "where a=1
            // and |b='${x}'|" becomes "where a=1 and 1=1". The loop stops once no "$" remains
            // after the first character or no segment matches.
            while (resultstring.IndexOf('$') > 0)
            {
                Regex unresolvedConditionRegex = new Regex(@"\|[^|]*\$+[^|]*\|");
                Match match = unresolvedConditionRegex.Match(resultstring);
                if (match.Success)
                {
                    resultstring = resultstring.Replace(match.Value, "1=1");
                }
                else
                {
                    break;
                }
            }

            // Pipes around conditions whose parameter was filled are removed, leaving the
            // condition itself.
            resultstring = resultstring.Replace("|", "");

            return resultstring;


        }

        /// <summary>
        ///为SQL增加照片字段
        /// </summary>
        /// <param name="SQLStr"></param>
        /// <param name="PhotoStr"></param>
        /// <returns></returns>
        private string getPhotoSQL(string SQLStr, string PhotoStr)
        {
            // Rewrites SQLStr to select DISTINCT over PhotoStr plus a title column zwmc and an
            // order column, keeping SQLStr's text from the first " from " on. orgTemp records
            // which order source was found: 0 for a01_function.a01_order, 1 for
            // a02_function.a02_order, 2 for neither. SQL Server requires ORDER BY items to appear
            // in a SELECT DISTINCT list, so in case 2 the original order-by columns are appended
            // to the select list.
            string retstr = "";
            int orgTemp = 0;

            string OrderBy = "";
            string OrderBy_old = "";
            OrderBy_old = PhotoStr;

            if (SQLStr.ToLower().IndexOf("a01_function.a01_order") > 0)
                PhotoStr += ",A01_Function.A02_A0215_All as zwmc,a01_function.a01_order as [排序]";
            else if (SQLStr.ToLower().IndexOf("a02_function.a02_order") > 0)
            {
                PhotoStr += ",A02_Function.A02_A0215_BJXA0202 as zwmc,a02_function.a02_order as [排序]";
                // OrderBy_old becomes the select list for the second half of a union: the base
                // columns, the same title column, and a function-based order value named [排序].
                OrderBy_old += " ,A02_Function.A02_A0215_BJXA0202 as zwmc,dbo.getpersonorder_bjja0118(a01.a00) as [排序]";
                orgTemp = 1;
            }
            else
            {
                string userSystemID = System.Web.HttpContext.Current.Session["System_ID"] + "";
                // The order-by text is taken in lower case without the keyword; "order by
                // a01.a0107, a01.a00" gives " a01.a0107, a01.a00". Each comma-separated part not
                // already in the select list is appended to it.
                int orderByIndex = SQLStr.ToLower().IndexOf("order by");
                string orderByClause = orderByIndex < 0 ? "" : SQLStr.Substring(orderByIndex).ToLower();
                OrderBy = orderByClause.Replace("order by", "");
                string[] orderByColumns = OrderBy.Split(',');
                // Only system 1041 gets a title from A02_A0215_All; every other system gets an
                // empty zwmc.
                if ("1041" == userSystemID)
                {
                    PhotoStr += ",A01_Function.A02_A0215_All as zwmc ";
                }
                else
                {
                    PhotoStr += ",'' as zwmc ";
                }
                for (int i = 0; i < orderByColumns.Length; i++)
                {
                    if (orderByColumns[i] != "" && PhotoStr.ToLower().IndexOf(orderByColumns[i]) < 0)
                    {
                        PhotoStr = PhotoStr + "," + orderByColumns[i];
                    }
                }
                orgTemp = 2;
            }


            // The rewrite happens only when the lower-cased SQL contains both " from " and " a01
            // "; otherwise an empty string is returned.
            if (SQLStr.ToLower().IndexOf(" from ") > 0 && SQLStr.ToLower().IndexOf(" a01 ") > 0)
            {

                // Everything before the first " from " is replaced, and the order clause is
                // rebuilt according to orgTemp: [排序] for 1, a01_function.A01_Order for 0, and the
                // original columns for 2. Without " order ", the from-part is kept whole and no
                // ordering is added.
                if (SQLStr.ToLower().IndexOf(" order ") > 0)
                {
                    if (orgTemp == 1)
                    {
                        if (SQLStr.ToLower().IndexOf("dbo.getpersonorder_bjja0118") > 0)
                        {
                            // A union whose SQL uses dbo.getpersonorder_bjja0118 is split at its
                            // last " union ". The first half gets PhotoStr and the second gets
                            // OrderBy_old, each keeping its own from-part, and the second half
                            // ends just before the first " order ".
                            string sql1 = SQLStr.Substring(0, SQLStr.ToLower().LastIndexOf(" union "));
                            sql1 = "select distinct " + PhotoStr + " " + sql1.Substring(sql1.ToLower().IndexOf(" from "));

                            string sql2 = SQLStr.Substring(SQLStr.ToLower().LastIndexOf(" union "),
                                                           SQLStr.ToLower().IndexOf(" order ") - SQLStr.ToLower().LastIndexOf(" union "));
                            sql2 = "select distinct " + OrderBy_old + " " + sql2.Substring(sql2.ToLower().IndexOf(" from "));
                            retstr = sql1 + " union " + sql2 + " order by   [排序] ";
                        }
                        else
                        {
                            retstr = "select distinct " + PhotoStr + " "
                                + SQLStr.Substring(SQLStr.ToLower().IndexOf(" from "), SQLStr.ToLower().IndexOf(" order ") - SQLStr.ToLower().IndexOf(" from "))
                                + " order by  [排序] ";
                        }
                    }
                    else if (orgTemp == 0)
                        retstr = "select distinct " + PhotoStr + " "
                               + SQLStr.Substring(SQLStr.ToLower().IndexOf(" from "), SQLStr.ToLower().IndexOf(" order ") - SQLStr.ToLower().IndexOf(" from "))
                               + " order by a01_function.A01_Order ";
                    else
                        retstr = "select distinct " + PhotoStr + " "
                                + SQLStr.Substring(SQLStr.ToLower().IndexOf(" from "), SQLStr.ToLower().IndexOf(" order ") - SQLStr.ToLower().IndexOf(" from "))
                                + " order by " + OrderBy;

                }
                else
                    retstr = "select distinct " + PhotoStr + " "
                        + SQLStr.Substring(SQLStr.ToLower().IndexOf(" from "));
            }
            return retstr;
        }
        private DataTable sortA00(DataTable srcdt, string A00ColumnName, int mixRec, int maxRec)
        {
            // Collects the distinct values of A00ColumnName from srcdt in first-seen order. For
            // the values numbered mixRec to maxRec (1-based, inclusive), it loads a00, A0101,
            // BJXa0106 and PersonBaseInf from A01 with one query per value; mixRec 16 and maxRec
            // 30 return the second block of 15 distinct people. The scan stops at the first new
            // value past maxRec, and a value with no A01 row is skipped but still counted.
            DataTable dt = new DataTable();
            DataColumn dc = new DataColumn("A00");
            dt.Columns.Add(dc);

            dc = new DataColumn("A0101");
            dt.Columns.Add(dc);

            dc = new DataColumn("BJXa0106");
            dt.Columns.Add(dc);

            dc = new DataColumn("PersonBaseInf");
            dt.Columns.Add(dc);

            string hasA00 = "";
            int rec = 0;
            foreach (DataRow dr in srcdt.Rows)
            {
                string curA00 = dr[A00ColumnName].ToString();
                if (hasA00.IndexOf(curA00) < 0)
                {
                    hasA00 += "|" + curA00 + "|";

                    rec++;
                    if (rec >= mixRec && rec <= maxRec)
                    {
                        DataTable tempdt = DataSource.ExecuteQuery("select  a01.a00 ,A01.A0101 ,A01.BJXa0106,dbo.GetPersonBaseInf(A01.A00) as PersonBaseInf from A01 where A01.A00='"
                            + curA00 + "'");
                        if (tempdt.Rows.Count > 0)
                        {
                            dt.Rows.Add(new object[] { tempdt.Rows[0]["A00"] + "", tempdt.Rows[0]["A0101"] + "", tempdt.Rows[0]["BJXa0106"] + "", tempdt.Rows[0]["PersonBaseInf"] + "" });
                        }
                    }
                    else if (rec > maxRec)
                    {
                        break;
                    }
                }
            }
            return dt;
        }

        private DataTable sortA00(DataTable srcdt, DataTable dscdt, string A00ColumnName)
        {
            // Builds the same four-column table from dscdt, ordered as the keys first appear in
            // srcdt. Each key found in dscdt is added once, and keys absent from dscdt are
            // skipped.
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
                string curA00 = dr[A00ColumnName].ToString();

                DataRow[] lookupMatches = dscdt.Select("A00='" + curA00 + "'");
                if (lookupMatches.Length == 0) continue;

                // Checking the output table keeps a key that repeats in srcdt from being added
                // twice.
                DataRow[] browForOut = dt.Select("A00='" + curA00 + "'");
                if (browForOut.Length == 0)
                {
                    DataRow[] datarows = dscdt.Select("A00='" + curA00 + "'");
                    if (datarows.Length > 0)
                    {
                        DataRow lookupRow = datarows[0];
                        DataRow newRow = dt.NewRow();
                        newRow.ItemArray = new object[] { lookupRow["A00"] + "", lookupRow["A0101"] + "", lookupRow["BJXa0106"] + "", lookupRow["PersonBaseInf"] + "" };
                        dt.Rows.Add(newRow);
                    }

                }
            }

            return dt;
        }

        private DataTable SetSessionDt(DataTable tempdt, string reSQL, string orderDwid, string displaytempid)
        {
            // Turns the first column of each row into a quoted IN list (rows a and b give
            // "'a','b'") and loads the distinct a00 and a0101 of those people from a01. An empty
            // table returns null without querying, and Execute then leaves the session value
            // alone.
            DataTable _dtPersonSelect = null;
            StringBuilder builder = new StringBuilder();
            foreach (DataRow dr in tempdt.Rows)
            {
                builder.Append("'" + dr[0] + "',");
            }
            string substr = builder.ToString();
            // Drops the trailing comma left by the loop.
            substr = substr.TrimEnd(new char[] { ',' });
            if (tempdt.Rows.Count > 0)
            {
                _dtPersonSelect = DataSource.ExecuteQuery("select distinct a01.a00,a01.a0101 from a01 where a01.a00 in ( " + substr + " ) ");
            }
            return _dtPersonSelect;
        }

        /// <summary>
        /// 根据参数获取数据库中_CODETABLE名称
        /// </summary>
        /// <param name="paraid">参数ID</param>
        /// <returns></returns>
        public string GetCodeTableName(string paraid)
        {
            // Returns the parameter's CodeTableName; a missing row or a database null becomes an
            // empty string through the concatenation with "".
            string sql = "Select CodeTableName from BAP_QUERY_PARAMETER where paraID='" + (paraid ?? "").Replace("'", "''") + "'";
            return DataSource.ExecuteScalar(sql) + "";
        }

        public System.Data.DataTable GetCodeTableInfo(string paraid)
        {
            // Returns CodeTableName, CodeType and CodeTableDealType for the parameter.
            // SetParamValue reads only the first row and treats an empty table as having no code
            // table.
            string sql = "Select CodeTableName,CodeType,CodeTableDealType from BAP_QUERY_PARAMETER where paraID='" + (paraid ?? "").Replace("'", "''") + "'";
            return DataSource.ExecuteQuery(sql);
        }

        public void GetSqlFromResultXml(string resultxml, ref string disid, ref string sqlselect, ref string sqlwhere, ref string sqljoin, ref string sqlorder)
        {
            // Upper-cases the whole XML first, so the lookups use SQL, DISPLAYTEMPID, SELECT and
            // so on, and the returned clause texts are upper case too. The first SQL element must
            // contain a DISPLAYTEMPID element plus SELECT, WHERE, ORDER and JOIN elements whose
            // first child is a CDATA section; a missing element or any other first child makes the
            // call throw.
            resultxml = resultxml.ToUpper();
            XmlDocument xmldoc = new XmlDocument();
            // With XmlResolver set to null, LoadXml does not fetch external entities or DTDs.
            xmldoc.XmlResolver = null;
            xmldoc.LoadXml(resultxml);
            XmlElement sqlele = (XmlElement)xmldoc.GetElementsByTagName("SQL")[0];

            disid = sqlele.SelectSingleNode("DISPLAYTEMPID").InnerText;

            XmlNode xmln_select = sqlele.SelectSingleNode("SELECT");
            XmlCDataSection _select = (XmlCDataSection)xmln_select.ChildNodes[0];
            sqlselect = _select.Data;

            XmlNode xmln_where = sqlele.SelectSingleNode("WHERE");
            XmlCDataSection _where = (XmlCDataSection)xmln_where.ChildNodes[0];
            sqlwhere = _where.Data;

            XmlNode xmln_order = sqlele.SelectSingleNode("ORDER");
            XmlCDataSection _order = (XmlCDataSection)xmln_order.ChildNodes[0];
            sqlorder = _order.Data;

            XmlNode xmln_join = sqlele.SelectSingleNode("JOIN");
            XmlCDataSection _join = (XmlCDataSection)xmln_join.ChildNodes[0];
            sqljoin = _join.Data;

        }


    }
}
