/*
 * Handles a paged query-result request and fills a Velocity context for the result templates. It
 * reads the session's system and node ids to decide whether the caller counts as a high org,
 * copies `fd_` field parameters into the context, and picks the base SQL. That SQL is reused from
 * the session by `sqlid`, taken from a context `rsql`, or built by the shared `GetSqlObject`. The
 * base SQL is then wrapped in paging SQL in the chosen direction, executed, and the rows, a
 * version of the SQL with its `top` clauses stripped, pager data and template paths go into the
 * context before forwarding to `success`.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity;
using SolraDex.DQuery.Util;
using SolraDex.BAP.Util;
using SolraDex.ezWeb.Util;

namespace SolraDex.DQuery
{
    public class ShowQueryResultAction:SolraDex.ezWeb.Controller.Action 
    {
        /// <summary>
        /// Static, so one SQL provider instance is shared by every request that this action
        /// handles.
        /// </summary>
        public static GetSqlAction GetSqlObject = new GetSqlFromDQueryDirAction();
        
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Prefixing with an empty string turns a missing session value into "", which then
            // matches none of the ids below.
            String systemID = "" + System.Web.HttpContext.Current.Session["SYSTEM_ID"];
            form.Ctx.Put("reflector", new ReflectionUtil());

            bool isHightOrg = false;
            bool isRenShiSys = false;

            if (systemID == "2015" || systemID == "5010" || systemID == "3001"
                || systemID == "3002" || systemID == "3003" || systemID == "3000")
            {
                isHightOrg = true;
            }

            if (systemID == "2000")
            {
                isRenShiSys = true;
            }
            int pagesize = PageHelper.GetPageSize(request, form);
            int pageno = 0;
            // The page number starts at 0 when absent; a value that is not numeric makes
            // `Int32.Parse` throw.
            if (request["pageno"] != null) pageno = Int32.Parse(request["pageno"] ?? "");
            int total = 0;

            String qid = QUtil.GetWebPara(request, form, "qid");
            form.Ctx.Put("qid", qid);


            String sqlFile = QUtil.GetWebPara(request, form, "sqlFile");
            form.Ctx.Put("sqlFile", sqlFile);

            // Only callers not matched by system id get `IsHightOrg` from the node tree; the
            // parameter value read first is always overwritten.
            if (!isHightOrg)
            {
                String isHightOrgPara = QUtil.GetWebPara(request, form, "IsHightOrg");
                String nodeSql = "select ParentID from z_nodeTree where nodeid='" + ("" + System.Web.HttpContext.Current.Session["NODE_ID"]).Replace("'", "''") + "'";
                String parentID = "" + DataSource.ExecuteScalar(nodeSql);
                // The node is marked high org when its parent is the sentinel value or the node's
                // own id, so a node that is its own parent counts as a top node.
                if (parentID == "00000000-0000-0000-0000-000000000000" || parentID == System.Web.HttpContext.Current.Session["NODE_ID"].ToString())
                {
                    isHightOrgPara = "true";
                    form.Ctx.Put("IsHightOrg", isHightOrgPara);
                }
                else
                {
                    isHightOrgPara = "false";
                    form.Ctx.Put("IsHightOrg", isHightOrgPara);
                }
            }

            PutFieldData2Ctx(request, form.Ctx);//保存字段条件

            String with_check = QUtil.GetWebPara(request, form, "with_check");
            form.Ctx.Put("with_check", with_check);

            if (((request.Params["selectedid"] ?? "") != ""))
            {
                // This runs after `PutFieldData2Ctx`, so the `fd_A01_A00` predicate built there
                // uses whatever `p_id` the session held before this assignment.
                System.Web.HttpContext.Current.Session["p_id"] = request.Params["selectedid"] ?? "";
                form.Ctx.Put("selectedid", System.Web.HttpContext.Current.Session["p_id"].ToString());
            }

            String sql = "";

            string fd_selectAndJoin = string.Empty;
            string cursql = request["sqlid"] ?? "";
            if (cursql != "")//点击的排序沿用上一次SQL
            {
                // A session entry that is missing yields an empty SQL string.
                sql = System.Web.HttpContext.Current.Session["SQL_" + cursql]+"";
            }
            else if (form.Ctx.Get("rsql")+"" != "") //有自定义SQL,并且是第一次
            {
                sql = "";                

                if ((sql ?? "") == "")
                {
                    sql = form.Ctx.Get("rsql") + "";
                }
                Guid sqlid = Guid.NewGuid();
                // The custom SQL is stored under a fresh GUID so later sort or page requests can
                // send that id back and reuse it.
                System.Web.HttpContext.Current.Session["SQL_" + sqlid] = sql;
                form.Ctx.Put("sqlid", sqlid);
            }
            else
            {   //获取SQL，第一次SQL
                sql = GetSqlObject.GetSql(request, form);
            }

            form.Ctx.Put("sqlid", request["sqlid"]);//存储当前SQLID
            String order = request["order"] ?? "";
            if (order == "")//刷新列表时没有排序字段
            {
                order = form.Ctx.Get("order") + "";
            }

            if (!isHightOrg)
            {  
                fd_selectAndJoin = request["fd_selectAndJoin"] ?? "";
                if (fd_selectAndJoin == "")//刷新列表时没有此字段
                {
                    fd_selectAndJoin = form.Ctx.Get("fd_selectAndJoin") + "";
                }
                // A non-empty join value is turned into a key count for the templates; when it is
                // empty, the literal "none" is stored instead.
                if (fd_selectAndJoin != "")
                    form.Ctx.Put("KeyCount", GetSqlFromDB.getKeyCount(fd_selectAndJoin));
                else
                    form.Ctx.Put("fd_selectAndJoin", "none");
            }

            // Ascending is used when either the request or the context says `asc`; any other
            // value, including none, sorts descending.
            if (((request["orderDirect"] == "asc" || form.Ctx.Get("orderDirect")+"" == "asc")))
            {
                if (isHightOrg)
                {
                    // High-org callers use the `_Stat` paging variant, and the other branch calls
                    // the plain one; both report the full row count through `total`.
                    sql = SqlUtil.GetPageSql_Stat(pagesize, pageno, sql, order, true, out total, QUtil.GetWebPara(request, form, "keyField"));
                }
                else 
                {
                    sql = SqlUtil.GetPageSql(pagesize, pageno, sql, order, true, out total, QUtil.GetWebPara(request, form, "keyField"));
                }
            }
            else
            {
                if (isHightOrg)
                {
                    sql = SqlUtil.GetPageSql_Stat(pagesize, pageno, sql, order, false, out total, QUtil.GetWebPara(request, form, "keyField"));
                }
                else
                {
                    sql = SqlUtil.GetPageSql(pagesize, pageno, sql, order, false, out total, QUtil.GetWebPara(request, form, "keyField"));
                }
                
            }

            form.Ctx.Put("data", DataSource.ExecuteQuery(sql));

            // This removes the paging `top` clauses so the stored SQL covers every row. For
            // example, with pagesize 20, pageno 2 and total 50, it strips "top 20" and then "top
            // 10", since 50 - 20*2 = 10.
            string personalsql = sql.Replace("top " + pagesize, " ");
            personalsql = personalsql.Replace("top " + (total - pagesize * pageno), "");
            form.Ctx.Put("sql", personalsql);

            PageHelper.SetPagerData(form, total, pagesize, pageno);


            // A template path already in the context wins, then the request parameter, then the
            // built-in default.
            if ((form.Ctx.Get("tpl_pager")+"") == "") form.Ctx.Put("tpl_pager", (request["tpl_pager"] ?? "") == "" ? "/modules/dquery/view/query/pager.htm" : request["tpl_pager"]);
            if ((form.Ctx.Get("tpl_datalist")+"") == "") form.Ctx.Put("tpl_datalist", (request["tpl_datalist"] ?? "") == "" ? "/modules/dquery/view/query/datalist.htm" : request["tpl_datalist"]);

            String p = request.Params["allcheck"] ?? "";
            if (p != "")
            {
                form.Ctx.Put("allcheck", p);
            }            

            return mapping.FindForward("success");
        }



        /// <summary>
        /// Copies every non-empty request parameter whose name starts with `fd_` into the context,
        /// with special handling for the `fd_A01_A00` and `fd_selectAndJoin` keys.
        /// </summary>
        private void PutFieldData2Ctx(HttpRequest request, VelocityContext ctx)
        {
            String systemID = "" + System.Web.HttpContext.Current.Session["SYSTEM_ID"];
            // Only these three system ids resolve `fd_selectAndJoin` through `getCustomShowsql`.
            int isHaveJBXX = (systemID == "2000" || systemID == "2021" || systemID == "9001") ? 1 : 0;

            foreach (String p in request.Params)
            {
                if (p != null && p.StartsWith("fd_") && request[p] != "")
                {
                    if (p == "fd_A01_A00")
                    {
                        //高级查询列表中前面有checkbox,后台为每次select单个人和整个表的信息
                        string fd_A01_A00 = "";
                        string fd_A01_A00_all="";
                        // For example, a session `p_id` of "x,y" yields " and (a01.a00='x' or
                        // a01.a00='y' )". An empty `p_id` splits into one empty id and gives
                        // "a01.a00=''".
                        string[] ids = ("" + System.Web.HttpContext.Current.Session["p_id"]).Split(',');
                        for (int i=0;i<ids.Length;i++)
                        {
                            fd_A01_A00 = fd_A01_A00 + "a01.a00='" + ids[i].Replace("'", "''") + "' or ";
                        }
                        // This drops the final "or " (three characters) and leaves a trailing
                        // space before the closing parenthesis.
                        fd_A01_A00 = fd_A01_A00.Substring(0, fd_A01_A00.Length - 3);
                        fd_A01_A00_all = " and (" + fd_A01_A00 + ")";
                        ctx.Put("fd_A01_A00", fd_A01_A00_all);
                    }
                    else if (p == "fd_selectAndJoin" && isHaveJBXX == 1)
                    {
                        // Values of 36 or more characters are converted through
                        // `getCustomShowsql`; shorter ones are stored unchanged.
                        if (request[p].ToString().Length >= 36)
                        {
                            ctx.Put(p, GetSqlFromDB.getCustomShowsql(request[p].ToString()));
                        }
                        else
                        {
                            ctx.Put(p, request[p]);
                        }
                    }
                    else
                    {
                        ctx.Put(p, request[p]);
                    }
                }
            }

            // `request.Params` already includes the query string, so this pass writes the same
            // values again. For the three system ids it skips `fd_selectAndJoin` so that the
            // converted value stored above is not replaced by the raw one.
            foreach (String p in request.QueryString)
            {
                if (p != null && p.StartsWith("fd_") && p != "fd_A01_A00" && request[p] != "")
                {
                    if (isHaveJBXX == 1)
                    {
                        if (p != "fd_selectAndJoin") ctx.Put(p, request[p]);
                    }
                    else
                    {
                        ctx.Put(p, request[p]);
                    }
                }
            }
        }
    }
}
