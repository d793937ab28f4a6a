/*
 * Lists JB01 management-office records for the current node one page at a time, optionally sorted.
 * It reads page size, page number and sort text from the request. It then asks JB01DAO for either
 * the default page or a sorted page, and hands the rows, the pager data and a next-sort direction
 * to the template. The direction alternates, so choosing the same column again flips between
 * ascending and descending.
 */
using System;
using System.Collections.Generic;
using NVelocity.Context;
using SolraDex.DBLog.Web;
using SolraDex.ezWeb.Controller;
using System.Net.Mail;
using log4net;
using System.Data.SqlClient;
using System.Collections;
using System.Data;
using SolraDex.GBXXGL.Data;
using SolraDex.GBXXGL.Web.Model;
using SolraDex.ezWeb.Action;
using NVelocity.App;
using NVelocity;


namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// 方法名：ListJB01Action
    /// 作用：管理处室列表展示的Action类
    /// 
    /// </summary>
    public class ListJB01Action : ezWeb.Controller.Action
    {
        public ListJB01Action()
        {
        }
        /// <summary>
        /// 方法名：Execute
        /// 作 用：继承ezweb.controller.action.execute 执行管理处室列表展示的操作
        /// 参 数：request http请求
        ///        response http响应
        ///	       form action form 对象
        ///	       mapping action mapping映射关系
        /// 返回值：actionForward页面转向后 对象
        /// </summary>
        public override SolraDex.ezWeb.Action.ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {

            JB01DAO dao = new JB01DAO();

            // pageSize defaults to 15; a non-numeric value makes Int32.Parse throw.
            string pageSizeTemp = (request["pageSize"] == null) ? "" : request["pageSize"];
            int pageSize = 15;
            if (pageSizeTemp != "")
            {
                pageSize = Int32.Parse((request["pageSize"] == null) ? "" : request["pageSize"]);  //每页展示的记录数
            }
            // pageno starts at 0. When both pageno and pageIndex are present, pageIndex wins
            // because it is read last.
            int pageno = 0;
            if (request["pageno"] != null)
                pageno = Int32.Parse((request["pageno"] == null) ? "" : request["pageno"]);     //第几页
            if (request["pageIndex"] != null)   
                pageno = Int32.Parse((request["pageIndex"] == null) ? "" : request["pageIndex"]);     //第几页

            // temp is handed back to the template only when the request carries a non-empty value.
            String temp = (request["temp"] == null) ? "" : request["temp"];
            string sort = (request["sort"] == null) ? "" : request["sort"];
            int total = 0;
            IList objects = null;
            //NVelocity赋值
            form.Ctx.Put("cur_sort", sort);

            string nodeid = UserRight.GetNodeId();

            DataTable dt = new DataTable();
            string count = "";


            // Without a sort, the DAO's default page is used and the next sort will be descending.
            // count is the number of rows in JB01 across all nodes, because that query has no
            // nodeid filter.
            if (sort == "")
            {
                objects = dao.GetPage(pageno, pageSize, ref total,nodeid);
                dt = DataSource.ExecuteQuery("SELECT * FROM JB01");
                count = string.Concat(dt.Rows.Count);
                form.Ctx.Put("sort", "desc");
            }
            else
            {
                // The next direction is the opposite of the current one: "DmCpt asc" yields desc,
                // and anything else yields asc. count stays empty on this path.
                if (sort.EndsWith("asc")) form.Ctx.Put("sort", "desc");
                else form.Ctx.Put("sort", "asc");

                objects = dao.GetPageJB01Sort(pageno, pageSize, ref total, sort,nodeid);
            }

            // The pager values are computed from total, which the DAO fills through the ref
            // parameter.
            DataSource.SetPagerData(form, total, pageSize, pageno);
            form.Ctx.Put("objects", objects);
            form.Ctx.Put("count", count);
            form.Ctx.Put("dao", dao);
            if (temp != "") form.Ctx.Put("temp", temp);

            return mapping.FindForward("success");


        }
    }
}
