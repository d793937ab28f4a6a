/*
 * Builds a query SQL statement, runs it, pages the rows and fills the form context for the result
 * view, then picks the forward. Execute gathers request, context and session values and chooses a
 * display template. It loads the display-template dropdown, then builds the SQL in one of several
 * ways: wrapping an A00orB00Sql subquery, joining a session tempsql, reusing the session's
 * original SQL, or generating it through QueryResultAction. A second query merges SQL parts parsed
 * from an earlier resultxml with a new filter. SetParamValue fills ${...} placeholders from a
 * '^'-separated para string, getPhotoSQL rewrites the select for non-list styles, and GetPageCount
 * and GetCurPageTable slice rows in memory.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Data;
using System.Web;
using System.Web.SessionState;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Query.Web;
using SolraDex.Query.Data;
using SolraDex.GBXXGL.Web.Controller;
using SolraDex.GBXXGL.Web;

namespace SolraDex.Query.Web.Controller
{
    /// <summary>
    /// The class has no fields, so each request's state lives in locals, the HTTP session and
    /// form.Ctx.
    /// </summary>
    public class TestGetSqlstrAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Returns mapping.FindForward(forward), or "success" early when the non-list query throws;
        /// everything the view needs is put into the context on the way.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // context is form.Ctx; every Put below is what the forwarded view reads.
            var context = form.Ctx;
            //参数
            string displayTeplatedId = QueryWebCommon.GetContextValue_GUID(form, request, "displaytempid");//用于结果显示的模板ID
            string templateId = QueryWebCommon.GetContextValue_GUID(form, request, "tempid");//SQ模板Id
            string paraStr = QueryWebCommon.GetContextValue(form, request, "para");//参数数据
            string bDecode = QueryWebCommon.GetContextValue(form, request, "decode");//是否需要解密
            // The session key is "SQL_" plus the sqlid parameter; concatenating with "" turns a
            // missing session entry into an empty string.
            string oriSqlString = HttpContext.Current.Session["SQL_" + QueryWebCommon.GetContextValue(form, request, "sqlid")] + "";//原始的查询Sql语句（没有格式化），服务器存在Session里
            // Same session key with the suffix "_tempsql"; later joins match its column col1
            // against the A00/B00-style key column, so its first column must be named col1.
            string tempsql = HttpContext.Current.Session["SQL_" + QueryWebCommon.GetContextValue(form, request, "sqlid") + "_tempsql"] + "";//传递 查询条件 为 程序查询时使用，服务器存在Session里
            string sqlType = QueryWebCommon.GetContextValue(form, request, "sqlType");//查询模板的后台类型

            string resultXml = QueryWebCommon.GetContextValue(form, request, "resultxml");//资料查看
            string secondQuery = QueryWebCommon.GetContextValue(form, request, "secondQuery");

            string pagesize = QueryWebCommon.GetContextValue(form, request, "pagesize");
            string curPage = QueryWebCommon.GetContextValue(form, request, "curpage");
            string bShowall = QueryWebCommon.GetContextValue(form, request, "isshowall");

            string dataListStyle = QueryWebCommon.GetContextValue(form, request, "dataliststyle");//数据显示的样式
            string codeValue = QueryWebCommon.GetContextValue(form, request, "codevalue");//代码项参数
            //查询条件  typemsg  ChaXunShiTu_RenYuan 
            string typeDis = QueryWebCommon.GetContextValue(form, request, "typeDis");
            // gbxxgl_changyongchaxun  、 dysuccess

            string forward = QueryWebCommon.GetContextValue(form, request, "forward") ?? "";
            // Defaults to "N" below; "N" together with an unregistered display template narrows
            // the dropdown to the current template only.
            string tempType = QueryWebCommon.GetContextValue(form, request, "tempType");

            string pagecount = QueryWebCommon.GetContextValue(form, request, "pagecount");

            //是否对结果排序 2006-6-27
            string orderDwid = QueryWebCommon.GetContextValue(form, request, "orderDwid");

            //工具条 标志
            string toolBarStyle = QueryWebCommon.GetContextValue(form, request, "toolBarStyle");//工具条 标志
            //是否弹出窗口 加载单位或者人员信息 standBaseInfo
            string isWinOpen = QueryWebCommon.GetContextValue(form, request, "isWinOpen");//是否弹出窗口 加载单位或者人员信息
            string sysName = QueryWebCommon.GetContextValue(form, request, "sysName");//系统名称

            string showclass = QueryWebCommon.GetContextValue(form, request, "showclass");//显示分类

            // Read straight from form.Ctx rather than through GetContextValue; when non-empty,
            // this subquery takes priority over every other SQL-building path.
            string A00orB00Sql = form.Ctx.Get("A00orB00Sql") + "";//基础查询 参数 子sql语句

            // "Y" skips the template-linked dropdown lookup for userrights "2000" and skips both
            // the tempsql and the session-SQL paths.
            string flagS = QueryWebCommon.GetContextValue(form, request, "flagS");//最近使用的基础查询sql刷新标识  Y 用子sql刷新

            string zg_name = QueryWebCommon.GetContextValue(form, request, "zg_name");//人员姓名

            string judge = QueryWebCommon.GetContextValue(form, request, "judge");//判断

            string displayRe = QueryWebCommon.GetContextValue(form, request, "displayRe");//判断
            // Normalised so that a null value behaves like an empty one; any non-empty value
            // blocks reuse of oriSqlString below.
            displayRe = displayRe == null ? "" : displayRe;
            string userrights = HttpContext.Current.Session["System_ID"] + "";//用户权限
            // Used to fill ${nodeid} placeholders in the SQL, tempsql and result XML, and as the
            // root of the node-tree filter.
            string nodeid = UserRight.GetNodeId();//权限的单位ID

            string prepage = "";
            string nextpage = "";
            string pageChangeUrl = "/Commons/query/GetSqlstrForFY.do";
            int startpage = 0;
            // dt receives every row of the query; sqdt receives only the rows of the current page.
            System.Data.DataTable sqdt = new System.Data.DataTable();
            DataTable dt = new DataTable();
            string tab = "";
            string zdStr = "";
            // Only an exactly empty value gets a default; curPage "1" and dataListStyle "list"
            // drive the paging and the list/photo branch later.
            if (tempType == "") tempType = "N";
            if (isWinOpen == "") isWinOpen = "0";
            if (bShowall == "") bShowall = "0";
            if (curPage == "") curPage = "1";
            if (dataListStyle == "") dataListStyle = "list";
            if (sqlType == "") sqlType = "A";

            // An absent or empty decode flag means para, A00orB00Sql and resultxml arrive
            // URL-encoded; any non-empty decode value leaves them untouched.
            if ((bDecode ?? "") == "")
            {
                paraStr = HttpUtility.UrlDecode(paraStr);
                A00orB00Sql = HttpUtility.UrlDecode(A00orB00Sql);
                resultXml = HttpUtility.UrlDecode(resultXml);
            }

            // The session SQL is URL-decoded only when judge is empty.
            if (judge == "") oriSqlString = HttpUtility.UrlDecode(oriSqlString);

            //查询模板对试图的加载 展示试图选择
            BAP_QUERY_DISPLAY_TEMPLATEDAO displayTempDao = new BAP_QUERY_DISPLAY_TEMPLATEDAO();
            BAP_QUERY_DISPLAY_TEMPLATE displayTempEntity = new BAP_QUERY_DISPLAY_TEMPLATE();
            // This query template always uses a fixed display template, overriding any
            // displaytempid passed in.
            if (templateId == "52e71074-b14e-434a-bfcb-0ab22aced914")
            {
                displayTeplatedId = "{4dc11224-5e4a-49ce-98be-f6a3d6638958}";
            }
            // With no display template, sqlType picks the key column (zdStr), base table (tab) and
            // a default template. Type "D" sets no template id, so the lookup below runs with an
            // empty id.
            if (displayTeplatedId == "")
            {
                //默认试图 
                if (sqlType == "B")
                {
                    tab = "B01";
                    zdStr = "b00";
                    displayTeplatedId = "{37E87531-0519-45CE-ACC7-6E55AC6F54FD}";
                }
                else if (sqlType == "D")
                {
                    tab = "D01";
                    zdStr = "D00";
                }
                else
                {
                    zdStr = "a00";
                    tab = "a01";
                    displayTeplatedId = "64880636-8C5D-4AD1-9E32-BE670BB20AAD";
                }
                //根据模板对象ID 取得sql语句
                displayTempEntity = displayTempDao.GetBAP_QUERY_DISPLAY_TEMPLATE(displayTeplatedId);

            }
            else
            {
                //根据模板对象ID 取得sql语句
                displayTempEntity = displayTempDao.GetBAP_QUERY_DISPLAY_TEMPLATE(displayTeplatedId);
                // With an explicit template, the first character of its GroupId overrides sqlType.
                // Example: a GroupId beginning with "B" gives zdStr "B00" and tab "B01". GroupId
                // must be non-null and non-empty here.
                sqlType = displayTempEntity.GroupId.Substring(0, 1);
                zdStr = sqlType + "00";
                tab = sqlType + "01";//人员为a01 单位为b01 岗位为d01
            }
            // Checks whether the display template is registered as a resource under a fixed scheme
            // point. The scalar plus "" yields "" when no row matches, and that drives the toolbar
            // default and the dropdown narrowing.
            string strWhere = "SELECT s.id FROM S_SCHEME_POINT_RESOURCE_R pr INNER JOIN S_SCHEME_RESOURCE s ON pr.RESOURCEID = s.ID WHERE (pr.POINTID = '{45B1F50A-3C21-438E-9B18-730FBF72DA5D}')  and s.value1='" + displayTeplatedId + "'";
            string displayids = DataSource.ExecuteScalar(strWhere) + "";
            if (displayids == "")
            {
                // Unregistered templates get the "nofztj" toolbar unless the caller supplied one.
                toolBarStyle = toolBarStyle == "" ? "nofztj" : toolBarStyle;
            }
            //展示试图Table
            DataTable displayTempTable = null;
            // Builds the dropdown table in one of two ways. Userrights "2000" uses template links
            // and code-value grouping; any other value filters through
            // UserRight.GetDisplayTemplateRight.
            if (userrights == "2000")
            {
                // For a known query template, its name goes into the context and its linked
                // display templates become the dropdown, default first and then by pindex. An
                // empty result is reset to null so the fallback below still runs.
                if (templateId != "" && flagS != "Y")
                {
                    //判断该各试图有没有归属SQ模板
                    //有：1、先从模板分类中得到sql模板名 显示出来
                    //     2、得到模板中有该试图的试图表
                    string queryNameStr = "select templatename from bap_query_template where templateid='" + templateId + "'";
                    string queryName = DataSource.ExecuteScalar(queryNameStr) + "";
                    context.Put("templatename", queryName);

                    string templateStr = "select bd.* from bap_query_display_template as bd inner join BAP_QUERY_TEMPLATE_RELATION "
                        + " rt on rt.DisplayTemplateID = bd.DisplayTemplateID where rt.templateid='" + templateId + "' order by rt.isdefault desc,rt.pindex";
                    displayTempTable = DataSource.ExecuteQuery(templateStr);
                    if (displayTempTable.Rows.Count == 0)
                        displayTempTable = null;
                }
                //否则：1、根据 typeDis 过滤 无归属模板的试图信息

                if (displayTempTable == null)
                {

                    //假如来源于字典直接查询 根据字典查询试图代码
                    string codeid = "";
                    // With a code value, the dropdown is the union of templates grouped under the
                    // code's codeid and templates assigned to the current user under group typeDis
                    // with systemid '2000'.
                    if (codeValue != "")
                    {
                        TemplateTypeListAction templateListAction = new TemplateTypeListAction();
                        codeid = templateListAction.GetCodeIDByCodeValue(codeValue);
                        // Relies on displayTempEntity loaded above, so sqlType and zdStr follow
                        // the selected display template even when it was a default.
                        sqlType = displayTempEntity.GroupId.Substring(0, 1);
                        zdStr = sqlType + "00";
                        string strCodeQuery = " select distinct  bd.displaytemplateid,bd.DisplayTemplateName ,bd.displaytemplatedesc from bap_query_display_template as bd  " +
                              " inner join BAP_Query_Display_template_group_r as gr on  " +
                              "  gr.DisplayTemplateID =bd.DisplayTemplateID " +
                              " inner join BAP_CT_QUERY_TEMPLATE_TYPE as ttype on ttype.codeid=gr.groupid  " +
                              " inner join BAP_QUERY_TEMPLATE_RELATION as br " +
                              "  on br.DisplayTemplateID=gr.DisplayTemplateID " +
                              " where codeid='" + codeid + "'  union " +
                              " select  distinct bd.displaytemplateid,bd.DisplayTemplateName,bd.displaytemplatedesc from bap_query_display_template as bd ,bap_user_grp_displaytemplate_r as br " +
                              " where bd.displayTemplateid=br.displayTemplateid and  br.grpcod='" + (typeDis ?? "").Replace("'", "''") + "' " +
                              " and  br.userid='" + UserRight.GetUserId() + "' " +
                              " and systemid='2000'";
                        displayTempTable = DataSource.ExecuteQuery(strCodeQuery);
                    }
                    else
                    {

                        // Without a code value, the templates linked to templateId are listed
                        // together with their isdefault flag.
                        string displayTempStr = " select bd.* ,br.isdefault from bap_query_display_template as bd   " +
                      " inner join BAP_QUERY_TEMPLATE_RELATION  br   " +
                      " on br.DisplayTemplateID=bd.DisplayTemplateID   " +
                      " and br.templateid='" + templateId + "'  ";
                        displayTempTable = DataSource.ExecuteQuery(displayTempStr);
                    }
                }
            }
            else
            {
                //获取用户可以查看试图权限
                string displayTempRight = UserRight.GetDisplayTemplateRight();
                // Same template-linked lookup as in the "2000" branch, but flagS does not suppress
                // it here.
                if (templateId != "")
                {
                    //判断该各试图有没有归属SQ模板
                    //有：1、先从模板分类中得到sql模板名 显示出来
                    //     2、得到模板中有该试图的试图表
                    string queryNameStr = "select templatename from bap_query_template where templateid='" + templateId + "'";
                    string queryName = DataSource.ExecuteScalar(queryNameStr) + "";
                    context.Put("templatename", queryName);

                    string templateStr = "select bd.* from bap_query_display_template as bd inner join BAP_QUERY_TEMPLATE_RELATION "
                        + " rt on rt.DisplayTemplateID = bd.DisplayTemplateID where rt.templateid='" + templateId + "' order by rt.isdefault desc,rt.pindex";
                    displayTempTable = DataSource.ExecuteQuery(templateStr);
                    if (displayTempTable.Rows.Count == 0)
                        displayTempTable = null;
                }
                //否则：1、根据 typeDis 过滤 无归属模板的试图信息

                if (displayTempTable == null)
                {
                    //人员展示试图 , bap_query_display_template as disr  权限分表关联过滤
                    string displayTempStr = "select bd.* from bap_query_display_template as bd " +
                    " inner join (" + displayTempRight + ") as disr on disr.DisplayTemplateID=bd.DisplayTemplateID" +
                    " inner join (select displaytemplateid as displayid from BAP_Query_Display_Template_Group_R grt inner join BAP_CT_QUERY_TEMPLATE_TYPE typet on typet.codeid=grt.groupid where " +
                    "     codevalue='ChaXunShiTu_RenYuan'  ) as tg on tg.displayid=bd.displaytemplateid ";


                    // When tempType is "N" and the template is not registered (displayids empty),
                    // the dropdown shrinks to the single current template.
                    if (tempType == "N" && displayids == "")
                    {
                        displayTempStr = "select * from bap_query_display_template where displaytemplateid='" + displayTeplatedId + "'";
                    }
                    displayTempTable = DataSource.ExecuteQuery(displayTempStr);
                }

            }
            context.Put("Objectdisplayid", displayTempTable);//展示试图的下拉框

            //页面跳转
            if (forward == "")
            {
                // With no forward given, users with "2000" go to dyxxgl_changyongchaxun and all
                // others go to gbxxgl_changyongchaxun.
                if (userrights == "2000")
                {
                    forward = "dyxxgl_changyongchaxun";
                }
                else
                {
                    forward = "gbxxgl_changyongchaxun";
                }
            }
            // Compared case-insensitively; "2000" users are redirected from the gbxxgl page and
            // from "success" to their own equivalents.
            if (forward.ToLower() == "gbxxgl_changyongchaxun")
            {
                if (userrights == "2000")
                {
                    forward = "dyxxgl_changyongchaxun";
                }

            }
            if (forward.ToLower() == "success")
            {
                if (userrights == "2000")
                {
                    forward = "dysuccess";
                }
            }
            // The default page size is 23 for "2000" and "7000" and 20 otherwise; list style later
            // raises the first case to at least 20.
            if (pagesize == "")
            {
                if (userrights == "2000" || userrights == "7000")
                {
                    pagesize = "23";
                }
                else
                {
                    pagesize = "20";
                }
            }
            string resultSql = "";
            // Wraps the subquery as r1 and joins it on the key. Example: sqlType "A" with zdStr
            // "a00" yields "... inner join (sub) r1 on r1.a00=A01.a00".
            if (A00orB00Sql != "")
            {
                string sqlstr = displayTempEntity.SqlSelect + " " + displayTempEntity.SqlJoin + " inner join (" + A00orB00Sql + ") r1 on r1." + zdStr + "=" + sqlType + "01." + zdStr + "";
                if (displayTempEntity.SqlWhere != "")
                {
                    // " where " is always prepended here, so the template's SqlWhere is used as a
                    // bare condition.
                    sqlstr += " where " + displayTempEntity.SqlWhere;
                }
                resultSql = sqlstr;
            }
            else
            {
                // The tempsql path needs a display template and a session tempsql, and flagS must
                // not be "Y".
                if (displayTeplatedId != null
                    && displayTeplatedId != ""
                    && tempsql != null
                    && tempsql != ""
                    && flagS != "Y"
                    )
                {
                    // Supplies the select, join, where and order parts of the display template;
                    // the string pieces are copied to locals so the right join and where prefix
                    // can be added.
                    DisplayTemplateSQLClause disclause = new DisplayTemplateSQLClause(displayTeplatedId.ToString());
                    string selectClause = disclause.SelectClause;
                    string joinClause = disclause.JoinClause;
                    string orderClause = disclause.OrderClause;
                    string whereClause = disclause.WhereClause;
                    string righttable = "";

                    string hasright = QueryWebCommon.GetContextValue(form, request, "hasright");
                    // hasright defaults to "1", which adds the unit or person right subquery as an
                    // extra join.
                    hasright = hasright == "" ? "1" : hasright;
                    string queryTable = "";
                    string queryKey = "";

                    // For users other than "2000"/"7000", hasright "1" joins the right subquery as
                    // roletable on B01.B00 for type "B", else A01.A00. Otherwise the join key
                    // comes from sqlType; for example, "D" gives D01.D00.
                    if (userrights != "2000" && userrights != "7000")
                    {
                        if (hasright == "1")
                        {
                            if (sqlType == "B")
                            {
                                righttable = UserRight.GetUnitRight();
                                queryTable = "B01";
                                queryKey = "B00";
                            }
                            else
                            {
                                righttable = UserRight.GetPersonRight();
                                queryTable = "A01";
                                queryKey = "A00";
                            }
                            joinClause = joinClause + " inner join (" + righttable + ") as roletable on "
                                        + queryTable + "." + queryKey + "=roletable." + queryKey + " ";
                        }
                        else
                        {
                            queryTable = sqlType + "01";
                            queryKey = sqlType + "00";
                        }
                        // hasright goes into the context only for these users.
                        context.Put("hasright", hasright);
                    }

                    // A prefix is added only when the clause has non-space text and contains no
                    // "where" in any case; a clause already starting with where is used as is.
                    if (whereClause.Replace(" ", "") != ""
                        && whereClause.ToLower().IndexOf("where") < 0)
                    {
                        whereClause = " where " + whereClause + " ";
                    }

                    if (userrights != "2000" && userrights != "7000")
                    {
                        // The temptable join uses queryTable.queryKey set just above, so this form
                        // is only used when that block ran.
                        resultSql = selectClause + " " + joinClause + "  inner join (" + tempsql + ") as temptable on " + queryTable + "." + queryKey + "=temptable.col1 " + whereClause + orderClause + "";
                    }
                    else
                    {
                        // "2000" and "7000" users get no roletable; rows are instead limited
                        // through the node relation table named from the GroupId letter, e.g.
                        // A01_Node_R joined on A01.A00.
                        resultSql = selectClause + " " + joinClause + " ";
                        QueryResultAction qra = new QueryResultAction();
                        // checkTopNode runs first because the next line reads
                        // Session["isTopNode"]; a missing entry would make ToString throw.
                        qra.checkTopNode();
                        // Below the top node, rows are kept when their NodeID is nodeid itself or
                        // any node for which dbo.IsParentChildNode(nodeid, node) returns 1. At the
                        // top node, the join is kept without a filter.
                        if (HttpContext.Current.Session["isTopNode"].ToString() != "1")
                        {
                            resultSql += "  inner join " + disclause.GroupId.Substring(0, 1) + "01_Node_R  as Node_R on   "
                                        + disclause.GroupId.Substring(0, 1) + "01." + disclause.GroupId.Substring(0, 1)
                                        + "00=Node_R." + disclause.GroupId.Substring(0, 1) + "00 and (Node_R.NodeID " +
                                        " in  (  select distinct nodeid from Z_NodeTree" +
                                       "   where dbo.IsParentChildNode('" + nodeid + "' , Z_NodeTree.nodeid)=1) or Node_R.NodeID='" + nodeid + "') ";
                        }
                        else
                            resultSql += "  inner join " + disclause.GroupId.Substring(0, 1) + "01_Node_R as Node_R on   "
                            + disclause.GroupId.Substring(0, 1) + "01." + disclause.GroupId.Substring(0, 1) + "00=Node_R." + disclause.GroupId.Substring(0, 1) + "00 ";

                        // Here the temptable join uses sqlType and zdStr from the display
                        // template, e.g. A01.A00=temptable.col1.
                        resultSql += " inner join (" + tempsql + ") as temptable on " + sqlType + "01." + zdStr + "=temptable.col1 " + whereClause + orderClause + "";
                    }

                }
                else if (oriSqlString != "" && displayRe == "" && flagS != "Y")
                {
                    //原始的查询语句  有二次查询时 用来保存 二次查询时上一次的查询语句
                    resultSql = oriSqlString;
                    // Line breaks become spaces, so the stored statement is a single line.
                    resultSql = resultSql.Replace("\r\n", " ");
                }
                else if (secondQuery == "")
                {
                    // Runs only when no second query is requested; with no display template, the
                    // query template's own display template id is looked up first.
                    if (displayTeplatedId.Equals(string.Empty))
                    {
                        BAP_QUERY_TEMPLATEDAO templateDao = new BAP_QUERY_TEMPLATEDAO();
                        displayTeplatedId = templateDao.GetBAP_QUERY_DISPLAY_TEMPLATEID(templateId);
                    }
                    //单击查询且是存在的查询模板时才进行查询语句的生成
                    resultSql = string.Empty;
                    // Cleared so a resultxml from the request is never reused here; it is rebuilt
                    // only when templateId is non-empty.
                    resultXml = string.Empty;
                    QueryResultAction displayTempAction = new QueryResultAction();
                    QueryDataListAction dataListAction = new QueryDataListAction();

                    //得到查询的语句
                    if ((templateId ?? "") != string.Empty)
                    {
                        string rightstr = "";
                        // "2000" and "7000" users get an empty right string. Otherwise type "B"
                        // uses unit rights, and one archive template uses GetPersonRight_All
                        // instead of GetPersonRight.
                        if (userrights != "2000" && userrights != "7000")
                        {
                            if (sqlType == "B")
                            {
                                rightstr = UserRight.GetUnitRight();
                            }
                            else
                            {
                                if (templateId == "C7F0880F-611F-442E-82A6-A6BE9B1FEE4E")//档案库
                                    rightstr = UserRight.GetPersonRight_All();
                                else
                                    rightstr = UserRight.GetPersonRight();
                            }
                        }

                        // SQL and XML are built from the same template, display template and right
                        // string, so they describe the same query.
                        resultSql = displayTempAction.GetSqlString(request, form, templateId, displayTeplatedId, rightstr);
                        resultXml = displayTempAction.GetSqlXML(request, form, templateId, displayTeplatedId, rightstr);

                        #region   如果是档案检查  进行赋值  否则 档案检查工具条上面的  都会显示为空

                        // The fixed flag placeholder gets the person name. Single quotes are
                        // doubled only in the SQL; without a name, the placeholder is removed from
                        // both.
                        if (zg_name != "" && zg_name != null)
                        {
                            //档案检查 渲染表格赋值
                            resultXml = resultXml.Replace("${flog_4086613B-7D0F-47B2-B243-4711EE67541B}", zg_name);
                            resultSql = resultSql.Replace("${flog_4086613B-7D0F-47B2-B243-4711EE67541B}", zg_name.Replace("'", "''"));

                        }
                        else
                        {
                            //添数据黑名单
                            resultXml = resultXml.Replace("${flog_4086613B-7D0F-47B2-B243-4711EE67541B}", "");
                            resultSql = resultSql.Replace("${flog_4086613B-7D0F-47B2-B243-4711EE67541B}", "");
                        }
                        #endregion
                        // The XML gets the same parameter substitution as the SQL below.
                        resultXml = SetParamValue(resultXml, paraStr);
                    }
                    resultSql = resultSql.Replace("\r\n", " ");
                    if (resultSql.ToUpper().IndexOf(" distinct ") > 0 && resultSql.ToUpper().IndexOf(" order ") > 0)
                    {
                        resultSql = resultSql.Replace(" distinct ", " ");
                    }
                    resultSql = SetParamValue(resultSql, paraStr);
                }
            }
            // List style runs the SQL as is; any other style goes through getPhotoSQL.
            if (dataListStyle == "list")
            {
                if (userrights == "2000" || userrights == "7000")
                {
                    pagesize = int.Parse(pagesize) < 20 ? "20" : pagesize;
                }
                else
                {
                    pagesize = int.Parse(pagesize) > 20 ? pagesize : pagesize;
                }
                // A second query needs a query template and a display template; it combines the
                // previous query's SQL parts with a new filter.
                if (secondQuery != ""
                && templateId != ""
                && displayTeplatedId != ""
                )
                {
                    context.Put("secondQuery", secondQuery);
                    // ttt is the resultxml from form.Ctx as received, not the decoded or cleared
                    // local resultXml.
                    string ttt = form.Ctx.Get("resultxml") + "";
                    string oldresultdisid = "";
                    string oldresultselect = "";
                    string oldresultwhere = "";
                    string oldresultjoin = "";
                    string oldresultorder = "";
                    string nowresultdisid = "";
                    string nowresultselect = "";
                    string nowresultwhere = "";
                    string nowresultjoin = "";
                    string nowresultorder = "";
                    // Fills the five ref strings from the XML; they come back upper-cased because
                    // that method upper-cases the whole document.
                    GetSqlFromResultXml(ttt, ref oldresultdisid, ref oldresultselect, ref oldresultwhere, ref oldresultjoin, ref oldresultorder);
                    QueryResultAction displayTempAction = new QueryResultAction();
                    //得到二次 查询时 过滤条件
                    string temp = displayTempAction.GetSql_subString(request, form, templateId, displayTeplatedId);
                    temp = SetParamValue(temp, paraStr);

                    string finalresultSql = "";
                    // The old query is rebuilt as select + join + new filter + where. A where
                    // longer than five characters gets a " where " prefix unless its first five
                    // characters, after dropping line breaks and leading spaces, read "where".
                    // Example: "a01.a0101='x'" becomes " where a01.a0101='x'".
                    if (oldresultselect != "")
                    {
                        finalresultSql = oldresultselect + " " + oldresultjoin + " " + temp;
                        if (oldresultwhere.Length > 5)
                        {
                            string ss = oldresultwhere.Replace("\r", "").Replace("\n", "").TrimStart(' ').ToLower().PadRight(5).Substring(0, 5);
                            if (ss != "where")
                            {
                                oldresultwhere = " where " + oldresultwhere;
                            }
                        }
                        finalresultSql += oldresultwhere;
                    }
                    string resultSql1 = "";

                    // Compared case-insensitively because disid was upper-cased. For the same
                    // template, the old order is kept and the new filter joins the saved join
                    // text.
                    if (oldresultdisid.ToLower() == displayTeplatedId.ToLower())
                    {
                        resultSql1 = finalresultSql + " " + oldresultorder;

                        nowresultselect = oldresultselect;
                        nowresultwhere = oldresultwhere;
                        nowresultjoin = oldresultjoin + " " + temp;
                        nowresultorder = oldresultorder;
                    }
                    else
                    {
                        //判断过滤语句中字段是否含有 当前试图字段的  假如没有 说明是不同试图的调用 则需要 等自己的过滤
                        //先判断两个试图的表是否不同   假如是相同的表 直接做连接  假如是不同 则进行中间过滤 暂时不处理
                        string str = sqlType + "01";
                        string str1 = sqlType + "00";
                        // For a different template, the previous query is wrapped as derived table
                        // sencondT on the key. Example: for sqlType "A", "inner join ( ... ) as
                        // sencondT on sencondT.A00=A01.A00".
                        if (finalresultSql.TrimStart(' ') != "")
                            finalresultSql = " inner join ( " + finalresultSql + " ) as sencondT on sencondT." + str1 + "=" + str + "." + str1;
                        string select = displayTempEntity.SqlSelect;
                        string where = displayTempEntity.SqlWhere;
                        string order = displayTempEntity.SqlOrderBy;
                        string join = displayTempEntity.SqlJoin;
                        //select select distinct a01.* from a01 inner join (select a01.a00 from a01 where a01.a0101='张三') as sencondT on sencondT.a00=a01.a00
                        if (select.ToLower().IndexOf("distinct") < 0)
                        {
                            // Substring(7) drops a leading "select " before inserting "distinct";
                            // SqlSelect must be at least seven characters long.
                            select = "select  distinct " + select.Substring(7);
                        }
                        if (where.TrimStart(' ') != "" && where.ToLower().IndexOf("where") < 0)
                        {
                            where = " where " + where;
                        }
                        // With an empty template select, resultSql1 stays empty.
                        if (select.TrimStart(' ') != "")
                            resultSql1 = select + " " + join + finalresultSql + " " + where + " " + order;

                        nowresultselect = select;
                        nowresultwhere = where;
                        nowresultjoin = join + finalresultSql;
                        nowresultorder = order;


                    }
                    resultXml = ttt;
                    SQueryTemplateBusinessAction biz = new SQueryTemplateBusinessAction();
                    // The new parts are stored as SQResultXml for the next round, while resultxml
                    // keeps the earlier XML text from ttt.
                    string outxml = biz.GetResultXml(displayTeplatedId.ToString(), nowresultselect, nowresultjoin, nowresultwhere, nowresultorder);
                    context.Put("SQResultXml", outxml);
                    resultSql = resultSql1;
                }
                // Substitution runs again because a second query replaced resultSql with text
                // built from the raw XML parts.
                resultSql = SetParamValue(resultSql, paraStr);
                resultSql = resultSql.Replace("${nodeid}", nodeid);
                // dt holds the full result; paging happens in memory below.
                dt = DataSource.ExecuteQuery(resultSql, 1000);
            }
            else
            {
                try
                {
                    // getPhotoSQL replaces the select list with the photo columns, keeping the
                    // from, join and order parts; the query runs under READ_UNCOMMITTED.
                    string xzsql = getPhotoSQL(resultSql, " a01.a00 ,A01.A0101 ,A01.BJXa0106,a01_function.GetPersonBaseInf as PersonBaseInf ");
                    dt = DataSource.ExecuteQuery_ISOLATIONLEVEL(xzsql, DataSource.e_TRANSACTION_ISOLATION_LEVEL.READ_UNCOMMITTED);
                    // Only templates with an A00 display column get the name-link settings and the
                    // photo path; their lookup errors are swallowed.
                    string a00DisID = (DataSource.ExecuteScalar("select top 1 columnname from BAP_QUERY_DISPLAY_COLUMNS where displaytemplateid ='" + displayTeplatedId + "' and fldcod='A00' order by pindex")) + "";
                    if ("" != a00DisID)
                    {
                        try
                        {
                            //查询 "姓名" 列对应的列名
                            if (dataListStyle == "photo" || dataListStyle == "report")
                            {
                                // Photo and report styles show ten rows per page.
                                pagesize = "10";
                                string linkInfSQL = "select link_url,link_style,link_event from BAP_QUERY_DISPLAY_COLUMNS where displaytemplateid='" +
                                    displayTeplatedId + "' and " +
                                    "(columnsource= 'A01.A0101' or columnsource='a01_Function.a01_a0101' or columnsource='dbo.a01_a0101(a01.a00)') and (link_url<>'' or link_style<>'' or link_event <>'' ) ";
                                DataTable dtLinkInf = DataSource.ExecuteQuery(linkInfSQL);
                                // Only the first matching name column's link url, style and event
                                // are used.
                                if (dtLinkInf.Rows.Count > 0)
                                {
                                    context.Put("link_url", dtLinkInf.Rows[0][0] + "");
                                    context.Put("link_style", dtLinkInf.Rows[0][1] + "");
                                    context.Put("link_event", dtLinkInf.Rows[0][2] + "");
                                }
                            }
                            string zhaopianpath = System.Configuration.ConfigurationSettings.AppSettings["ZHAOPIAN_PATH"] ?? "";
                            context.Put("zhaopianpath", zhaopianpath);

                        }
                        catch (Exception)
                        { }


                    }
                }
                catch (Exception err)
                {
                    // Any failure building or running the query stops processing: the message goes
                    // into the context and "success" is returned, skipping paging and every later
                    // Put.
                    context.Put("DataListErrInfo", "sql语法错误，不能正确查询数据库。\t" + err.Message);

                    return mapping.FindForward("success");
                }
            }



            // When the page size exceeds the row count, or show-all is set, one page holds
            // everything. Example: 15 rows with size 20 give pagesize "15" and pagecount "1"; zero
            // rows give "0" and "0".
            if (int.Parse(pagesize) > dt.Rows.Count || bShowall == "1")
            {
                pagesize = dt.Rows.Count.ToString();
                curPage = "1";
                pagecount = dt.Rows.Count != 0 ? "1" : "0";
                sqdt = dt;
            }
            else
            {
                // Otherwise the current page is sliced, and the page count is the rounded-up
                // quotient.
                sqdt = GetCurPageTable(dt, pagesize, curPage);
                pagecount = GetPageCount(pagesize, dt.Rows.Count) + "";
            }
            // For users other than "2000" and type "A" results, except one template, the first
            // column of each page row is taken as an A00 id. These ids build a quoted list such as
            // 'x','y' to look up names into Session["personSelect"].
            if (userrights != "2000")
            {
                if (displayTeplatedId.ToLower() != "5714f261-3e13-4be8-b77e-b8813be6c4a0") //试题表格 不用右侧显示 综合查询按照分页大小查询
                {
                    if (sqlType == "A")
                    {
                        DataTable perID;
                        HttpSessionState Session = HttpContext.Current.Session;
                        StringBuilder idsb = new StringBuilder();
                        foreach (DataRow row in sqdt.Rows)
                        {
                            idsb.Append("'" + row[0] + "',");
                        }
                        string ids = idsb.ToString();
                        ids = ids.TrimEnd(',');
                        // The lookup runs only for a non-empty page, so the IN list is never
                        // empty; otherwise the session entry keeps its earlier value.
                        if (sqdt.Rows.Count > 0)
                        {
                            string perSql = "select distinct a01.a00,a01.a0101  ";
                            // The ordering follows whichever order function the result SQL
                            // mentions; a02 ordering also needs orderDwid, whose quotes are
                            // doubled.
                            if (resultSql.ToLower().IndexOf("a01_order") != -1)
                                perSql = perSql + ",a01_function.a01_order from a01 inner join A01_function on A01_function.A00=a01.a00 where a01.a00 in ( " + ids + " ) order by a01_function.a01_order";
                            else if (resultSql.ToLower().IndexOf("a02_order") != -1 && (orderDwid ?? "") != "")
                                perSql = perSql + ",a02_function.a02_order from a01 inner join A02_function on A02_function.A00=a01.A00 where a01.a00 in ( " + ids + " ) and A02_function.a0201b='" + orderDwid.Replace("'", "''") + "'order by a02_function.a02_order";
                            else
                                perSql = perSql + "from a01 where a01.a00 in ( " + ids + " ) ";
                            perID = DataSource.ExecuteQuery_ISOLATIONLEVEL(perSql, DataSource.e_TRANSACTION_ISOLATION_LEVEL.READ_UNCOMMITTED);
                            Session["personSelect"] = perID;
                        }
                    }
                }
            }

            // tempsql and resultXml are stored with ${nodeid} filled, so later requests that read
            // them back get the concrete node.
            tempsql = tempsql.Replace("${nodeid}", nodeid);
            resultXml = resultXml.Replace("${nodeid}", nodeid);
            context.Put("tempType", tempType);//是不是显示 展示试图的下拉框标志
            context.Put("tempsql", tempsql);//传递 查询条件 为 程序查询时使用
            context.Put("pageChangeUrl", pageChangeUrl);
            context.Put("data", sqdt);//数据表
            context.Put("strsql", resultSql);//查询sql
            context.Put("pagesize", pagesize);//分页大小
            context.Put("curpage", curPage);//当前页
            context.Put("rowcount", dt.Rows.Count.ToString());//查询结果总行数
            context.Put("AllCount", dt.Rows.Count.ToString());//查询结果总行数
            context.Put("pagecount", pagecount);//总页数
            context.Put("forward", forward);//页面跳转标识

            //前一页
            if (int.Parse(curPage) - 1 > 0)
            {
                prepage = "yes";
            }
            //后一页
            if (!(int.Parse(curPage) + 1 > int.Parse(pagecount)))
            {
                nextpage = "yes";
            }
            //表格导出
            if ((resultXml ?? "") != "")
                resultXml = resultXml.ToLower().Replace("cdata", "CDATA");
            context.Put("prepage", prepage);//前一页
            context.Put("para", paraStr);//参数值

            context.Put("nextpage", nextpage);//后一页
            context.Put("pagesize", pagesize);//分页大小
            context.Put("dataliststyle", dataListStyle);
            context.Put("isshowall", bShowall);//是否显示所有数据
            // Zero-based index of the page's first row. Example: pagesize 20 on page 3 gives 40.
            startpage = int.Parse(pagesize) * (int.Parse(curPage) - 1);
            context.Put("index", startpage);//每页的何时开始显示
            context.Put("resultxml", resultXml);//查询导航图（Sql Clause语句）

            BAP_QUERY_DISPLAY_COLUMNSDAO displayColumnsDao = new BAP_QUERY_DISPLAY_COLUMNSDAO();
            // The columns table is put only when the template has columns.
            System.Data.DataTable displayColumnsTable = displayColumnsDao.GetBAP_QUERY_DISPLAY_COLUMNSTable_by_DisplayTemplateId(displayTeplatedId);

            if (displayColumnsTable.Rows.Count > 0)
            {
                context.Put("dtColumns", displayColumnsTable);//在返回值中加入试图结果显示中对应的查询列组织的Table 排序显示时在客户端保存其值
            }
            if (displayTempEntity.KeyCount + "" != "")
            {
                context.Put("keycount", displayTempEntity.KeyCount.ToString());//主键的总列数
            }
            string strsqlfrom = QueryWebCommon.GetContextValue(form, request, "csqlfrom");
            context.Put("strsqlfrom", strsqlfrom);//用自己的sql语句

            string multiselect = QueryWebCommon.GetContextValue(form, request, "multiselect");
            // Defaults to "1" (multi-select).
            multiselect = multiselect == "" ? "1" : multiselect;
            context.Put("multiselect", multiselect);//1多选 0单选

            context.Put("displaytempid", displayTeplatedId);//模板类型
            context.Put("tempid", templateId);//查询试图ID
            context.Put("sqlType", sqlType);//区分郑干部、单位干部、岗位

            context.Put("sysName", sysName);//系统名称
            context.Put("showclass", showclass);
            context.Put("toolBarStyle", toolBarStyle);//工具条 标志
            context.Put("isWinOpen", isWinOpen);
            return mapping.FindForward(forward);
        }
        /// <summary>
        /// 用于分页确定总页数
        /// </summary>
        /// <param name="_pagesize"></param>
        /// <param name="rowcount"></param>
        /// <returns></returns>
        public int GetPageCount(string _pagesize, int rowcount)
        {
            // Rounded-up division. Example: 45 rows at 20 per page give 2 remainder 5, so 3 pages;
            // 40 rows give exactly 2. Zero rows give 0, and a page size of 0 with rows present
            // throws DivideByZeroException.
            int pagesize = int.Parse(_pagesize);
            int pagecount;
            if (rowcount > 0)
            {
                pagecount = rowcount / pagesize;
                int Restpage = rowcount % pagesize;
                if (Restpage > 0)
                {
                    pagecount++;
                }
                else if (Restpage == 0)
                {
                    pagecount = pagecount;
                }
                else
                {
                    pagecount--;
                }
            }
            else
                pagecount = 0;
            return pagecount;
        }
        /// <summary>
        /// Returns a new table with the same schema holding rows (pageNo-1)*pagesize up to, but not
        /// including, min(pageNo*pagesize, row count). Example: 45 rows, size 20, page 3 give rows
        /// 40 to 44.
        /// </summary>
        public DataTable GetCurPageTable(DataTable _dt, string _pagesize, string _pageNo)
        {
            int pagesize = int.Parse(_pagesize);
            int pageNo = int.Parse(_pageNo);
            int rightedge;
            DataTable newtable = new DataTable();
            // Clone copies the columns only, so ImportRow below has a matching schema to copy
            // into.
            newtable = _dt.Clone();
            // A page past the end gives a left edge beyond the right edge, so the loop adds
            // nothing and an empty table comes back.
            if (_dt.Rows.Count - pagesize * pageNo < 0)
            {
                rightedge = _dt.Rows.Count;
            }
            else
            {
                rightedge = pagesize * pageNo;
            }
            int leftedge = pagesize * (pageNo - 1);
            for (int i = leftedge; i < rightedge; i++)
            {
                DataRow dr = _dt.Rows[i];
                newtable.ImportRow(dr);
            }
            return newtable;
        }
        /// <summary>
        /// 给 查询语句 赋值 并返回
        /// </summary>
        /// <param name="resultstring">查询语句</param>
        /// <param name="paramstr">语句参数</param>
        /// <returns></returns>
        public string SetParamValue(string resultstring, string paramstr)
        {
            //首先处理鉴别表中数据
            resultstring = resultstring.Replace("${nodeid}", UserRight.GetNodeId());
            // para has the form "id=value^id=value". Ids lose their spaces and turn underscores
            // into hyphens; the value is everything after the first '='. A non-empty pair without
            // '=' makes Substring throw.
            if (paramstr != "")
            {
                string[] tmpstr1 = paramstr.Split('^');
                // The first three pairs, by position, also fill the placeholder named by the same
                // position in this array.
                string[] junbian = new string[] { "", "57718cd4-b45b-42e5-b4b6-e38e32bc7b4d", "3aeaca99-19b9-49c6-a180-37f267adbfa6" };//12013 回避排序
                for (int i = 0; i < tmpstr1.Length; i++)
                {
                    if (tmpstr1[i] != "")
                    {
                        string[] tmpstr2 = new string[2] { "", "" };
                        tmpstr2[0] = tmpstr1[i].Substring(0, tmpstr1[i].IndexOf('='));
                        tmpstr2[1] = tmpstr1[i].Substring(tmpstr1[i].IndexOf('=') + 1);
                        tmpstr2[0] = tmpstr2[0].Replace(" ", "");
                        tmpstr2[0] = tmpstr2[0].Replace("_", "-");
                        // Substitution happens only when the id occurs after position 0 of the
                        // lower-cased statement; an id at index 0 is treated as absent.
                        int leijishu = resultstring.ToLower().IndexOf(tmpstr2[0].ToLower());

                        if (leijishu > 0)
                        {
                            // Parameters bound to a code table have their value mapped through
                            // QueryCommon.GetValue_Dmcod with '|' as separator; otherwise the raw
                            // value is used.
                            string Dmlbmc = GetCodeTableName(tmpstr2[0]);
                            string aa = tmpstr2[1];
                            if (Dmlbmc != "")
                            {
                                aa = QueryCommon.GetValue_Dmcod(tmpstr2[1], Dmlbmc, '|');
                            }
                            else
                            {

                            }
                            // For this parameter, a list separated by commas or semicolons turns
                            // its name LIKE patterns into IN lists. Example: "a,b" gives
                            // "a01.a0101 in ('a','b') ". Each Replace also lower-cases the whole
                            // statement.
                            if (tmpstr2[0] == "6e253f71-33dc-4319-84e7-f7cad17eb85a" && (tmpstr2[1].IndexOf(',') >= 0 || tmpstr2[1].IndexOf(';') >= 0))
                            {

                                resultstring = resultstring.ToLower().Replace("a01.a0101 like '%${" + tmpstr2[0].ToLower() + "}%'", "a01.a0101 in ('" + tmpstr2[1].Replace("'", "''").Replace(",", "','").Replace(";", "','") + "') ");

                                resultstring = resultstring.ToLower().Replace("a01.a0102 like '%${" + tmpstr2[0].ToLower() + "}%'", "a01.a0102 in ('" + tmpstr2[1].Replace("'", "''").Replace(",", "','").Replace(";", "','") + "') ");
                                resultstring = resultstring.ToLower().Replace("replace(a01.a0101,' ','') like '%${" + tmpstr2[0].ToLower() + "}%'", "replace(a01.a0101,' ','') in ('" + tmpstr2[1].Replace("'", "''").Replace(",", "','").Replace(";", "','") + "') ");

                                resultstring = resultstring.ToLower().Replace("${" + tmpstr2[0].ToLower() + "}", aa);
                                // With two or more names, a CASE expression ranking them in the
                                // given order is inserted before the first " from". Ordering by
                                // [排序] is switched to [人员排序]; for example, "a;b" gives when 'a'
                                // then 1 when 'b' then 2.
                                String[] idArray = tmpstr2[1].Replace(";", ",").Split(',');
                                if (idArray.Length > 1)
                                {
                                    //按姓名增加排序
                                    String orderStr = ", [人员排序] = case  replace(a01.a0101,' ','')  ";
                                    for (int inIndex = 0; inIndex < idArray.Length; inIndex++)
                                    {
                                        orderStr += " when '" + idArray[inIndex].Replace("'", "''") + "' then " + (inIndex + 1);
                                    }
                                    orderStr += " end ";
                                    resultstring = resultstring.Insert(resultstring.IndexOf(" from"), orderStr);
                                    resultstring = resultstring.Replace("order by [排序]", "order by [人员排序]");
                                }
                            }
                            else
                            {

                                // Every substitution lower-cases the whole statement, including
                                // values filled in earlier.
                                resultstring = resultstring.ToLower().Replace("${" + tmpstr2[0].ToLower() + "}", aa);

                            }
                            if (i < 3)
                            {
                                resultstring = resultstring.ToLower().Replace("${" + junbian[i] + "}", aa);
                            }
                        }
                    }

                }
            }

            // Placeholders left unresolved are neutralised: each |...| segment containing '$'
            // becomes 1=1, and then every '|' is removed. Example: "where |x='${p}'| and y"
            // becomes "where 1=1 and y". The loop ends when '$' is gone, sits at index 0, or no
            // segment matches.
            while (resultstring.IndexOf('$') > 0)
            {
                Regex regex1 = new Regex(@"\|[^|]*\$+[^|]*\|");
                Match m1 = regex1.Match(resultstring);
                if (m1.Success)
                {
                    string aa = m1.Value;
                    resultstring = resultstring.Replace(aa, "1=1");
                }
                else
                    break;
            }
            resultstring = resultstring.Replace("|", "");

            return resultstring;
        }

        //查询语句中可能含有排序语句 要替换成照片查询语句
        private string getPhotoSQL(string SQLStr, string PhotoStr)
        {
            // Rebuilds the query to select PhotoStr, a position column and sort columns over the
            // original from clause. isCheck records the case: 0 when a01 ordering is found, 1 for
            // a02 ordering, 2 otherwise.
            string resultstring = "";
            //在作为 标题头显示的属性 前增加 A00
            int isCheck = 0;
            string orderColStr = "";
            string allOrderColStr = "";

            allOrderColStr = PhotoStr;

            if (SQLStr.ToLower().IndexOf("a01_function.a01_order") > 0)
                PhotoStr += ",A01_Function.A02_A0215_All as zwmc,a01_function.a01_order as [排序]";
            else if (SQLStr.ToLower().IndexOf("a02_function.a02_order") > 0)
            {
                // a02 ordering uses the a02 position and order; allOrderColStr keeps a second
                // column list for the part after a union.
                PhotoStr += ",A02_Function.A02_A0215_BJXA0202 as zwmc,a02_function.a02_order as [排序]";
                allOrderColStr += " ,A02_Function.A02_A0215_BJXA0202 as zwmc,dbo.getpersonorder_bjja0118(a01.a00) as [排序]";
                isCheck = 1;
            }
            else
            {
                // General case: everything from the first "order by" is taken; a statement without
                // it makes Substring(-1) throw, which Execute reports as an SQL error.
                int orderindex = SQLStr.ToLower().IndexOf("order by");
                string orderstr = SQLStr.Substring(orderindex);
                orderColStr = orderstr.Replace("order by", "").ToLower();
                string[] morecolumns = orderColStr.Split(',');
                string userType = HttpContext.Current.Session["System_ID"] + "";
                // Session System_ID "1041" gets the full position column; any other value selects
                // an empty zwmc.
                if ("1041" == userType)
                {
                    PhotoStr += ",A01_Function.A02_A0215_All as zwmc ";
                }
                else
                {
                    PhotoStr += ",'' as zwmc ";
                }
                // Each order column, with a trailing asc or desc stripped, is appended to the
                // select list unless already present, so ORDER BY under DISTINCT refers to
                // selected columns.
                for (int i = 0; i < morecolumns.Length; i++)
                {
                    string col = Regex.Replace(morecolumns[i], @"\s+(asc|desc)\s*$", "", RegexOptions.IgnoreCase);
                    if (col.Trim() != "" && PhotoStr.ToLower().IndexOf(col) < 0)
                    {
                        PhotoStr = PhotoStr + "," + col;
                    }
                }
                isCheck = 2;

            }
            // Rewriting happens only when " from " and " a01 " occur after index 0; otherwise an
            // empty string is returned.
            if ((SQLStr.ToLower().IndexOf(" from ") > 0) && (SQLStr.ToLower().IndexOf(" a01 ") > 0))
            {
                if (SQLStr.ToLower().IndexOf(" order ") > 0)
                    if (isCheck == 1)
                    {
                        // With that order function present, the part before the last " union "
                        // selects PhotoStr. The part from that union up to the first " order "
                        // selects allOrderColStr, and both are ordered by [排序].
                        if (SQLStr.ToLower().IndexOf("dbo.getpersonorder_bjja0118") > 0)
                        {
                            string str1 = SQLStr.Substring(0, SQLStr.ToLower().LastIndexOf(" union "));
                            str1 = "select distinct " + PhotoStr + " " + str1.Substring(str1.ToLower().IndexOf(" from "));
                            string str2 = SQLStr.Substring(SQLStr.ToLower().LastIndexOf(" union "),
                                             SQLStr.ToLower().IndexOf(" order ") - SQLStr.ToLower().LastIndexOf(" union "));
                            str2 = "select distinct " + allOrderColStr + " " + str2.Substring(str2.ToLower().IndexOf(" from "));
                            resultstring = str1 + " union " + str2 + " order by   [排序] ";
                        }
                        else
                        {
                            // Without a union, the columns are swapped and the text from " from "
                            // up to " order " is kept, then ordered by [排序].
                            resultstring = "select distinct " + PhotoStr +
                                           " " + SQLStr.Substring(SQLStr.ToLower().IndexOf(" from "), SQLStr.ToLower().IndexOf(" order ") - SQLStr.ToLower().IndexOf(" from "))
                                           + " order by  [排序] ";
                        }
                    }
                    else if (isCheck == 0)
                        resultstring = "select distinct " + PhotoStr + " " + SQLStr.Substring(SQLStr.ToLower().IndexOf(" from "), SQLStr.ToLower().IndexOf(" order ") - SQLStr.ToLower().IndexOf(" from ")) + " order by a01_function.A01_Order ";
                    else
                        resultstring = "select distinct " + PhotoStr + " " + SQLStr.Substring(SQLStr.ToLower().IndexOf(" from "), SQLStr.ToLower().IndexOf(" order ") - SQLStr.ToLower().IndexOf(" from ")) + " order by " + orderColStr;
                else
                    resultstring = "select distinct " + PhotoStr + " " + SQLStr.Substring(SQLStr.ToLower().IndexOf(" from "));
            }

            return resultstring;
        }

        /// <summary>
        /// 对查询中的结果按照原顺序进行排序
        /// </summary>
        /// <param name="srcdt">待排序的表</param>
        /// <param name="A00ColumnName">A00列名</param>
        /// <param name="mixRec">limit中的参数之一</param>
        /// <param name="maxRec">limit中的参数之一</param>
        /// <returns>排序后的表</returns>
        private DataTable sortA00(DataTable srcdt, string A00ColumnName, int mixRec, int maxRec)
        {
            // Collects distinct values of A00ColumnName in first-seen order and keeps the
            // mixRec-th to maxRec-th (counting from 1). For each kept id it queries the person's
            // row, e.g. mixRec 11 and maxRec 20 give the 11th to 20th ids.
            DataTable newdt = new DataTable();
            DataColumn dc = new DataColumn("A00");
            newdt.Columns.Add(dc);
            dc = new DataColumn("A0101");
            newdt.Columns.Add(dc);
            dc = new DataColumn("BJXa0106");
            newdt.Columns.Add(dc);
            dc = new DataColumn("PersonBaseInf");
            newdt.Columns.Add(dc);
            string ALLID = "";
            int count = 0;
            foreach (DataRow dr in srcdt.Rows)
            {
                string tmpStr = dr[A00ColumnName].ToString();
                // Seen ids are tracked as "|id|" text in ALLID; an id found anywhere in that text
                // is skipped.
                if (ALLID.IndexOf(tmpStr) < 0)
                {
                    ALLID = ALLID + "|" + tmpStr + "|";
                    count++;
                    if (count >= mixRec && count <= maxRec)
                    {
                        DataTable pr = DataSource.ExecuteQuery("select  a01.a00 ,A01.A0101 ,A01.BJXa0106,dbo.GetPersonBaseInf(A01.A00) as PersonBaseInf from A01 where A01.A00='" + tmpStr + "'");
                        if (pr.Rows.Count > 0)
                        {
                            // An id with no A01 row adds nothing but still counts toward the
                            // range.
                            newdt.Rows.Add(pr.Rows[0]["A00"] + "", pr.Rows[0]["A0101"] + "", pr.Rows[0]["BJXa0106"] + "", pr.Rows[0]["PersonBaseInf"] + "");
                        }

                    }
                    else if (count > maxRec)
                    {
                        // The scan stops at the first new id beyond maxRec.
                        break;
                    }
                }
            }
            return newdt;
        }
        private DataTable sortA00(DataTable srcdt, DataTable dscdt, string A00ColumnName)
        {
            // Keeps srcdt's order, takes each id's first matching row from dscdt and skips ids
            // already added or absent from dscdt.
            DataTable newdt = new DataTable();
            DataColumn dc = new DataColumn("A00");
            newdt.Columns.Add(dc);
            dc = new DataColumn("A0101");
            newdt.Columns.Add(dc);
            dc = new DataColumn("BJXa0106");
            newdt.Columns.Add(dc);
            dc = new DataColumn("PersonBaseInf");
            newdt.Columns.Add(dc);
            foreach (DataRow dr in srcdt.Rows)
            {
                string A00id = dr[A00ColumnName].ToString();
                DataRow[] drsA00 = dscdt.Select("A00='" + A00id + "'");
                if (drsA00.Length != 0)
                {
                    DataRow[] drsA00notrpt = newdt.Select("A00='" + A00id + "'");
                    if (drsA00notrpt.Length == 0)
                    {
                        DataRow[] drsDsc = dscdt.Select("A00='" + A00id + "'");
                        if (drsDsc.Length != 0)
                        {
                            DataRow drDsc = drsDsc[0];
                            DataRow drNew = newdt.NewRow();
                            drNew.ItemArray = new object[] { drDsc["A00"] + "", drDsc["A0101"] + "", drDsc["BJXa0106"] + "", drDsc["PersonBaseInf"] + "" };
                            newdt.Rows.Add(drNew);
                        }
                    }
                }
            }
            return newdt;
        }

        //得到参数
        public string GetCodeTableName(string paraid)
        {
            // Returns the parameter's code table name, or "" when there is none; quotes in the id
            // are doubled.
            string strsql = "Select CodeTableName from BAP_QUERY_PARAMETER where paraID='" + (paraid ?? "").Replace("'", "''") + "'";
            string codetable = (DataSource.ExecuteScalar(strsql)) + "";
            return codetable;
        }
        /// <summary>
        /// 从XML中 得到SQL 语句的组成的 4部分
        /// </summary>
        /// <param name="resultxml"></param>
        /// <param name="disid"></param>
        /// <param name="sqlselect"></param>
        /// <param name="sqlwhere"></param>
        /// <param name="sqljoin"></param>
        /// <param name="sqlorder"></param>
        public void GetSqlFromResultXml(string resultxml,
            ref string disid,   //模板
            ref string sqlselect,    //selct
            ref string sqlwhere,     //where
            ref string sqljoin,      //join
            ref string sqlorder)     //order
        {
            // The XML is upper-cased first, so element names match in upper case and every
            // returned part, including disid, is upper case; callers compare disid
            // case-insensitively.
            resultxml = resultxml.ToUpper();
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            // With no resolver, loading fetches no external DTDs or entities.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(resultxml);

            // The first SQL element is used. Each of DISPLAYTEMPID, SELECT, WHERE, ORDER and JOIN
            // must exist, and the four SQL parts must start with a CDATA section, or the lookup or
            // cast throws.
            System.Xml.XmlElement rootEle = (System.Xml.XmlElement)xmlDoc.GetElementsByTagName("SQL")[0];
            disid = rootEle.SelectSingleNode("DISPLAYTEMPID").InnerText;
            System.Xml.XmlNode selectNode = rootEle.SelectSingleNode("SELECT");
            System.Xml.XmlCDataSection selectCData = (System.Xml.XmlCDataSection)selectNode.ChildNodes[0];
            sqlselect = selectCData.Data;

            System.Xml.XmlNode whereNode = rootEle.SelectSingleNode("WHERE");
            System.Xml.XmlCDataSection whereCData = (System.Xml.XmlCDataSection)whereNode.ChildNodes[0];
            sqlwhere = whereCData.Data;

            System.Xml.XmlNode orderNode = rootEle.SelectSingleNode("ORDER");
            System.Xml.XmlCDataSection orderCData = (System.Xml.XmlCDataSection)orderNode.ChildNodes[0];
            sqlorder = orderCData.Data;

            System.Xml.XmlNode joinNode = rootEle.SelectSingleNode("JOIN");
            System.Xml.XmlCDataSection joinCData = (System.Xml.XmlCDataSection)joinNode.ChildNodes[0];
            sqljoin = joinCData.Data;
        }
    }
}
