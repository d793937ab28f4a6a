/*
 * Serves the data-change log list. Execute turns optional request filters into a SQL condition
 * fragment, reads the page size and page number, and asks BAP_OP_LOGDAO for one page of rows plus
 * the total count. It puts the rows, paging figures, echoed filter values and the lookup lists for
 * the filter drop-downs into form.Ctx for the success view. SetPagerData derives the page links
 * from the total that GetPage_Data returns through its ref parameter, so it must run after the
 * query.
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
    /// 操作日志数据展示查询
    /// </summary>
    public class QueryDataListAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// 操作日志数据展示查询
        /// </summary>
        public QueryDataListAction()
        {

        }
        /// <summary>
        /// 分页参数,设置表单中相关参数,以便页面取值使用
        /// </summary>
        public static void SetPagerData(ActionForm form, int total, int pagesize, int pageno)
        {
            //总页数
            int pagecount = 1;
            // Pages are rounded up: a total of 31 with 15 per page gives 3 pages. A total of 0 or
            // one within a single page gives 1. pagesize must be positive once the total exceeds
            // it, or the modulo throws.
            if (total > pagesize)
                pagecount = (total % pagesize) == 0 ? total / pagesize : total / pagesize + 1;

            // pageno counts from zero, while currentPageno is the one-based number shown to the
            // user.
            form.Ctx.Put("currentPageno", pageno + 1);
            if (pageno > 0)
                form.Ctx.Put("prePageno", pageno - 1);
            // prePageno and nextPageno are set only when such a page exists, so the view can hide
            // the missing link. On the last page, pageno equals pageLast.
            if (pageno < pagecount - 1)
                form.Ctx.Put("nextPageno", pageno + 1);
            form.Ctx.Put("pageCount", pagecount);
            form.Ctx.Put("pageLast", pagecount - 1);
            form.Ctx.Put("pageno", pageno);

        }

        /// <summary>
        /// 操作日志数据查询
        /// </summary>
        public override SolraDex.ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            // condition starts empty, and every filter appends a clause that begins with And. The
            // whole string is handed to GetPage_Data as it is.
            string condition = "";
            BAP_OP_LOGDAO dao = new BAP_OP_LOGDAO();
            

            string s1;
            string s2;
            string s3;
            string s4;
            string s5;
            string s6;


            // Each filter value is put back into form.Ctx, even when empty, so the page can refill
            // its inputs.
            if (request["input_user_name"] != null)
            {
                s1 = request["input_user_name"].ToString().Trim();
                if (s1 != "")
                {
                    // The user name is a prefix match: input ab matches any op_user_name starting
                    // with ab.
                    condition += " And op_user_name like '" + s1.Replace("'", "''") + "%'";
                }
                form.Ctx.Put("username", s1);
            }

            if (request["input_table_name"] != null)
            {
                s2 = request["input_table_name"].ToString();
                if (s2 != "")
                {
                    condition += " And  op_table = '" + s2.Replace("'", "''") + "'";
                }
                form.Ctx.Put("tablename", s2);
            }

            if (request["input_date_start"] != null)
            {
                s3 = request["input_date_start"].ToString().Trim();
                if (s3 != "")
                {
                    // A value with a space after its first character is treated as already holding
                    // a time and used as it is. A bare date gets 00:00:00 here and 23:59:59 on the
                    // end bound, so the whole end day is included.
                    if (s3.IndexOf(' ') > 0)
                    {
                        condition += " And log_date >= '" + s3.Replace("'", "''") + "'";
                    }
                    else
                    {
                        condition += " And log_date >= '" + s3.Replace("'", "''") + " 00:00:00'";
                    }
                }
                form.Ctx.Put("datestart", s3);

            }
            if (request["input_date_end"] != null)
            {
                s4 = request["input_date_end"].ToString().Trim();
                if (s4 != "")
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
                form.Ctx.Put("dateend", s4);

            }

            if (request["input_op_type"] != null)
            {
                s5 = request["input_op_type"].ToString();
                if (s5 != "")
                {
                    condition += " And Op_Type = '" + s5.Replace("'", "''") + "'";
                }
                form.Ctx.Put("optype", s5);
            }
            if (request["input_op_name"] != null)
            {
                s6 = request["input_op_name"].ToString();
                if (s6 != "")
                {
                    // The operation name is also matched as a prefix through like with a trailing
                    // %.
                    condition += " And op_name like '" + s6.Replace("'", "''") + "%'";
                }
                form.Ctx.Put("opname", s6);

            }

            int pagesize = 15;
            //取页面上每页显示多少条记录
            if (System.Web.HttpContext.Current.Session["PageSize"] != null && System.Web.HttpContext.Current.Session["PageSize"].ToString() != "")
            {
                // A non-numeric PageSize in the session makes int.Parse throw; otherwise 15 rows
                // per page are used.
                pagesize = int.Parse(System.Web.HttpContext.Current.Session["PageSize"] + "");
            }
            int pageno = 0;
            // pageno must be a whole number when present, or int.Parse throws.
            if (request["pageno"] != null) pageno = int.Parse(request["pageno"]);
            string sort = request["sort"] ?? "";

            int total = 0;
            IList objs = null;
            form.Ctx.Put("cur_sort", sort);
            // total is filled through the ref parameter and feeds the paging figures below.
            objs = dao.GetPage_Data(condition, pageno, pagesize, ref total);
            // The sort link always offers desc in this list; the request's sort value is only
            // echoed back as cur_sort.
            form.Ctx.Put("sort", "desc");
            SetPagerData(form, total, pagesize, pageno);
            form.Ctx.Put("objects", objs);


            form.Ctx.Put("dao", dao);

            // The drop-down lists come from the DAO; the table and type lists are filtered to
            // database logs.
            IList opnametypes = dao.Get_BAP_OP_NAME();
            form.Ctx.Put("opnametypes", opnametypes);
            IList optables = dao.Get_BAP_OP_TABLE("database");
            form.Ctx.Put("optables", optables);
            IList optypes = dao.Get_BAP_OP_TYPE("database");
            form.Ctx.Put("optypes", optypes);


            return mapping.FindForward("success");

        }
    }
}
