/*
 * Handles a paged query request. It reads paging and query parameters, sets a higher-level-unit
 * flag from the session node's parent, and copies fd_ fields into the Velocity context. It takes
 * the SQL from a session entry, a context rsql value or the static GetSqlObject.
 * SqlUtil.DyGetPageSql wraps that SQL for paging and sorting, and DataSource runs it. The rows,
 * final SQL, pager data and template paths go into form.Ctx before forwarding to "success".
 * Session keys p_id and SQL_<guid> carry state between requests.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using NVelocity.App;
using NVelocity.Runtime;
using SolraDex.ezWeb.Template;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Util;
using SolraDex.DQuery.Util;
using SolraDex.ezWeb.Action;
using NVelocity;
using NVelocity.Context;
using log4net;

namespace SolraDex.DQuery
{
    public class DyQueryResultAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Static, so one instance serves every request; it supplies the SQL only when neither a
        /// sqlid nor an rsql value is present.
        /// </summary>
        public static GetSqlAction GetSqlObject = new GetSqlFromDQueryDirAction();

        public override ActionForward Execute(HttpRequest request,HttpResponse response,ActionForm form,ActionMapping mapping)
        {

            int pagesize= PageHelper.GetPageSize(request,form );
            int pagecurrent=0;
            // Pages default to 0 when pageno is absent; a non-numeric pageno makes int.Parse throw
            // FormatException.
            if (request["pageno"] != null) pagecurrent = int.Parse(request["pageno"] ?? "");
            int nowpage = 0;

            string qid = QUtil.GetWebPara(request, form, "qid");
            form.Ctx.Put("qid", qid);
            string sqlFile = QUtil.GetWebPara(request, form, "sqlFile");
            form.Ctx.Put("sqlFile", sqlFile);
            //判断是否是高层单位登陆
            string IsHightOrg = QUtil.GetWebPara(request, form, "IsHightOrg");
            string strSql = "select ParentID from z_nodeTree where nodeid='" + HttpContext.Current.Session["NODE_ID"] + "'";
            // Appending "" turns a null scalar result into an empty string, which then falls to
            // the "false" branch.
            string parentId = DataSource.ExecuteScalar(strSql) + "";
            // The flag becomes "true" when the parent equals the fixed constant or the node's own
            // id, and "false" otherwise.
            if (parentId == "00000000-0000-0000-0000-000000000000" || parentId == HttpContext.Current.Session["NODE_ID"].ToString())
            {
                IsHightOrg = "true";
                form.Ctx.Put("IsHightOrg", IsHightOrg);
            }
            else
            {
                IsHightOrg = "false";
                form.Ctx.Put("IsHightOrg", IsHightOrg);
            }

            // This runs before selectedid is stored in p_id below, so fd_A01_A00 is built from the
            // p_id left in the session earlier.
            PutFieldData2Ctx(request,form.Ctx );
            string with_check = QUtil.GetWebPara(request, form, "with_check");
            form.Ctx.Put("with_check", with_check);

            #region 是否是带了主键过来的 ?

            if ((request.Params["selectedid"] ?? "") != "")
            {	HttpContext.Current.Session["p_id"] = request.Params["selectedid"] ?? "";
                form.Ctx.Put("selectedid", HttpContext.Current.Session["p_id"].ToString());
            }
            #endregion
            #region Get Select SQL
            string strSql2 = "";
            string sqlid = request["sqlid"] ?? "";
            // A missing session entry concatenates to "", so strSql2 is then empty.
            if (sqlid != "") strSql2 = HttpContext.Current.Session["SQL_" + sqlid] + "";
            else
            {
                if ((form.Ctx.Get("rsql") + "") != "")
                {
                    strSql2 = "";
                    if ((strSql2 ?? "") == "")
                    {
                        strSql2 = form.Ctx.Get("rsql") + "";
                    }
                    Guid guid = Guid.NewGuid();
                    // Stores the SQL under a fresh session key so later requests can name it by
                    // sqlid.
                    HttpContext.Current.Session["SQL_" + guid] = strSql2;
                    form.Ctx.Put("sqlid", guid);
                }
                else strSql2 = GetSqlObject.GetSql(request, form);
            }
            form.Ctx.Put("sqlid", request["sqlid"]);
            #endregion

            #region 获取排序条件
            string orderName = request["order"] ?? "";
            if (orderName == "")
            {
                orderName = form.Ctx.Get("order") + "";
            }
            // Either source saying "asc" sorts ascending; any other value, or none, sorts
            // descending. DyGetPageSql also reports the resolved page in nowpage.
            if ((request["orderDirect"] == "asc")
                ||(form.Ctx.Get("orderDirect")+""=="asc")
                
                ) strSql2 = SqlUtil.DyGetPageSql(pagesize, pagecurrent, strSql2, orderName, true, out nowpage, QUtil.GetWebPara(request, form, "keyField"));
            else strSql2 = SqlUtil.DyGetPageSql(pagesize, pagecurrent, strSql2, orderName, false, out nowpage, QUtil.GetWebPara(request, form, "keyField"));
            #endregion

            form.Ctx.Put("data",DataSource.ExecuteQuery(strSql2));
            form.Ctx.Put("sql", strSql2);
            PageHelper.SetPagerData(form, nowpage, pagesize, pagecurrent);

            // Template paths keep any context value first, then the request value, then the
            // built-in default.
            if ((form.Ctx.Get("tpl_pager") + "") == "") form.Ctx.Put("tpl_pager",(request["tpl_pager"]??"")==""?"/modules/dquery/view/query/pager.htm":request["tpl_pager"]);
            if ((form.Ctx.Get("tpl_datalist") + "") == "") form.Ctx.Put("tpl_datalist", (request["tpl_datalist"] ?? "") == "" ? "/modules/dquery/view/query/datalist.htm" : request["tpl_datalist"]);
            string allcheck = request.Params["allcheck"] ?? "";
            if (allcheck!="")
            {
                form.Ctx.Put("allcheck",allcheck);
            }
           return mapping.FindForward("success");
        }
        /// <summary>
        /// 把js菜单或特殊来的字段数据放到表单里。
        /// </summary>
        private void PutFieldData2Ctx(HttpRequest request, VelocityContext ctx)
        {
           
            // request.Params also covers form fields, cookies and server variables, so fd_ keys
            // from any of them are copied.
            foreach (string key in request.Params)
            {
                if ((key != null) && key.StartsWith("fd_") && request[key]!="")
                { 
                    if (key=="fd_A01_A00")
                    {
                        string strname="";
                        string whereStr="";
                        string[] sArray = (HttpContext.Current.Session["p_id"] + "").Split(',');
                        for (var i = 0; i < sArray.Length; i++)
                        {
                            strname += "a01.a00='" + sArray[i].Replace("'", "''") + "' or ";

                        }
                        // Removes the final "or " and keeps the trailing space, e.g. p_id "x,y"
                        // gives " and (a01.a00='x' or a01.a00='y' )".
                        strname = strname.Substring(0, strname.Length - 3);
                        whereStr = " and (" + strname + ")";
                        ctx.Put(key,whereStr);
                    }
                    else
                    {
                        ctx.Put(key, request[key]);
                    }
                }
            }
            foreach (string key in request.QueryString)
            {
                // The indexer reads the query string first, so these values match the first loop;
                // fd_A01_A00 is skipped so the built clause is not replaced.
                if ((key != null) && key.StartsWith("fd_") && key != "fd_A01_A00" && request[key] != "") ctx.Put(key, request[key]);
            }
        }
    }
}
