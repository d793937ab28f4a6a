/*
 * Serves the function-log list, limited to url log rows. Execute builds a SQL condition from
 * optional request filters and reads the page size, page number and sort column. It calls
 * GetPage_Function for the default order, or GetPageBAP_OP_LOGSort when a sort is given. Rows,
 * paging figures, echoed filter values, the direction the next sort click should use and the
 * lookup lists for the filter drop-downs go into form.Ctx for the success view. SetPagerData works
 * as in the data list and uses the total that the DAO returns through its ref parameter.
 */
using SolraDex.DBLog.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;

namespace SolraDex.DBLog.Web.Controller
{
    /// <summary>
    /// 功能日志数据展示查询
    /// </summary>
    public class QueryFunListAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// 功能日志数据展示查询
        /// </summary>
        public QueryFunListAction()
        {

        }
        /// <summary>
        /// 设置分页属性
        /// </summary>
        public static void SetPagerData(ActionForm form, int total, int pagesize, int pageno)
        {
            //总页数
            int pagecount = 1;
            // Pages are rounded up: 31 rows at 15 per page give 3 pages, and a total of 15 or less
            // gives 1. pagesize must be positive once the total exceeds it.
            if (total > pagesize)
                pagecount = (total % pagesize) == 0 ? total / pagesize : total / pagesize + 1;

            // pageno counts from zero, while currentPageno is one-based for display.
            form.Ctx.Put("currentPageno", pageno + 1);
            if (pageno > 0)
                form.Ctx.Put("prePageno", pageno - 1);
            // nextPageno is set only before the last page, and prePageno only after the first.
            if (pageno < pagecount - 1)
                form.Ctx.Put("nextPageno", pageno + 1);
            form.Ctx.Put("pageCount", pagecount);
            form.Ctx.Put("pageLast", pagecount - 1);
            form.Ctx.Put("pageno", pageno);

        }

        /// <summary>
        /// 功能日志数据查询
        /// </summary>
        public override SolraDex.ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            // Every query is limited to url log rows. Because condition starts non-empty, each
            // filter below appends its clause with a leading And.
            string condition = " Log_type='url'";
            BAP_OP_LOGDAO dao = new BAP_OP_LOGDAO();
            //用户名
            string s1;
            //功能编号
            string s2;
            //操作起始时间
            string s3;
            //操作截止时间
            string s4;
            //日志类型
            string s5;
            //操作类型
            string s6;
            //操作名称
            string s7;

            if (request["input_user_name"] != null)
            {
                s1 = request["input_user_name"].ToString().Trim();
                if (s1 != "")
                {
                    // The user name is a prefix match through like with a trailing %.
                    condition += " And op_user_name like '" + s1.Replace("'", "''") + "%'";
                }
                form.Ctx.Put("username", s1);
            }

            // In this list the table-name input filters on op_old, an exact match.
            if (request["input_table_name"] != null)
            {
                s2 = request["input_table_name"].ToString();
                if (s2 != "")
                {
                    if (condition != "")
                    {
                        condition += " And  op_old = '" + s2.Replace("'", "''") + "'";
                    }
                    else
                    {
                        condition = "op_old = '" + s2.Replace("'", "''") + "'";
                    }
                }
                form.Ctx.Put("tablename", s2);
            }

            if (request["input_date_start"] != null)
            {
                s3 = request["input_date_start"].ToString().Trim();
                if (s3 != "")
                {
                    if (condition != "")
                    {
                        // A value with a space after its first character is treated as already
                        // holding a time. A bare date gets 00:00:00 as the start bound and
                        // 23:59:59 as the end bound, so the whole end day is included.
                        if (s3.IndexOf(' ') > 0)
                        {
                            condition += " And log_date >= '" + s3.Replace("'", "''") + "'";
                        }
                        else
                        {
                            condition += " And log_date >= '" + s3.Replace("'", "''") + " 00:00:00'";
                        }
                    }
                    else
                    {
                        if (s3.IndexOf(' ') > 0)
                        {
                            condition += "log_date >= '" + s3.Replace("'", "''") + "'";
                        }
                        else
                        {
                            condition += "log_date >= '" + s3.Replace("'", "''") + " 00:00:00'";
                        }
                    }
                }
                // Filter values are echoed into form.Ctx, even when empty, so the page can refill
                // its inputs.
                form.Ctx.Put("datestart", s3);

            }
            if (request["input_date_end"] != null)
            {
                s4 = request["input_date_end"].ToString().Trim();
                if (s4 != "")
                {
                    if (condition != "")
                    {
                        if (s4.IndexOf(' ') > 0)
                        {
                            condition += " And log_date <= '" + s4.Replace("'", "''") + "'";
                        }
                        else
                        {
                            condition += " And log_date <= '" + s4.Replace("'", "''") + " 23:59:59'";
                        }
                    }
                    else
                    {
                        if (s4.IndexOf(' ') > 0)
                        {
                            condition += "log_date <= '" + s4.Replace("'", "''") + "'";
                        }
                        else
                        {
                            condition += "log_date <= '" + s4.Replace("'", "''") + " 23:59:59'";
                        }
                    }

                }
                form.Ctx.Put("dateend", s4);

            }

            // An input_log_type value is added beside the fixed Log_type='url' clause, so a row
            // must match both.
            if (request["input_log_type"] != null)
            {
                s5 = request["input_log_type"].ToString();
                if (s5 != "")
                {
                    if (condition != "")
                    {
                        condition += " And Log_type = '" + s5.Replace("'", "''") + "'";
                    }
                    else
                    {
                        condition += "Log_type = '" + s5.Replace("'", "''") + "'";
                    }
                }
                form.Ctx.Put("logtype", s5);
            }

            // The operation type is an exact match, and the operation name below is a prefix
            // match.
            if (request["input_op_type"] != null)
            {
                s6 = request["input_op_type"].ToString();
                if (s6 != "")
                {
                    if (condition != "")
                    {
                        condition += " And Op_Type = '" + s6.Replace("'", "''") + "'";
                    }
                    else
                    {
                        condition += "Op_Type = '" + s6.Replace("'", "''") + "'";
                    }
                }
                form.Ctx.Put("optype", s6);
            }
            if (request["input_op_name"] != null)
            {
                s7 = request["input_op_name"].ToString();
                if (s7 != "")
                {
                    if (condition != "")
                    {
                        condition += " And op_name like '" + s7.Replace("'", "''") + "%'";
                    }
                    else
                    {
                        condition += "op_name like '" + s7.Replace("'", "''") + "%'";
                    }
                }
                form.Ctx.Put("opname", s7);

            }

            int pagesize = 15;
            //取页面上每页显示多少条记录
            if (System.Web.HttpContext.Current.Session["PageSize"] != null && System.Web.HttpContext.Current.Session["PageSize"].ToString() != "")
            {
                // A non-numeric PageSize session value makes int.Parse throw; the default is 15
                // rows.
                pagesize = int.Parse(System.Web.HttpContext.Current.Session["PageSize"] + "");
            }
            int pageno = 0;
            // A non-numeric pageno makes int.Parse throw; when none is given, the first page (0)
            // is shown.
            if (request["pageno"] != null) pageno = int.Parse(request["pageno"]);
            string sort = request["sort"] ?? "";
            int total = 0;
            IList objs = null;
            form.Ctx.Put("cur_sort", sort);
            // With no sort, the default query runs and the header link offers desc as the next
            // direction.
            if (sort == "")
            {
                objs = dao.GetPage_Function(condition, pageno, pagesize, ref total);
                form.Ctx.Put("sort", "desc");
            }
            else
            {
                // The next direction is the opposite of the current one: sort log_date asc gives
                // desc, and anything not ending in asc gives asc.
                if (sort.EndsWith("asc"))
                    form.Ctx.Put("sort", "desc");
                else
                    form.Ctx.Put("sort", "asc");
                // The sort text is passed to the DAO as it is, together with the same condition
                // and paging.
                objs = dao.GetPageBAP_OP_LOGSort(condition, pageno, pagesize, ref total, sort);
            }
            // This runs after the query because the page figures depend on the total the query
            // fills in.
            SetPagerData(form, total, pagesize, pageno);
            form.Ctx.Put("objects", objs);


            form.Ctx.Put("dao", dao);


            // The drop-down lists come from the DAO, and the op_old and type lists are filtered to
            // url logs.
            IList opnametypes = dao.Get_BAP_FUNCTION();
            form.Ctx.Put("opnametypes", opnametypes);
            IList optables = dao.Get_BAP_OP_OLD("url");
            form.Ctx.Put("optables", optables);
            IList optypes = dao.Get_BAP_OP_TYPE("url");
            form.Ctx.Put("optypes", optypes);


            return mapping.FindForward("success");

        }
    }
}
