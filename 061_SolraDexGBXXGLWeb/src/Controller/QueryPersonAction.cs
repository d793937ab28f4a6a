/*
 * Searches cadres that can be picked for transfer and pages them in memory. It loads the JB01
 * entries the user may edit and turns their codes into a quoted list. TransferDataDAO then runs
 * the person search with the person edit right and that list, and returns the SQL it used by ref.
 * PageCtrl computes the page count, the visible slice and the previous/next flags. The forward can
 * be set by the caller.
 */
using System;
using System.Data;
using System.Web;
using SolraDex.GBXXGL.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// 选择查询干部
    /// PostParams :person
    ///            :pagesize
    ///            :curpage
    ///            :pagecount
    ///            :isshowall
    ///            :sqlstring
    ///            :Forward
    /// </summary>
    internal class QueryPersonAction : ezWeb.Controller.Action
    {
        public QueryPersonAction() { }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string person = request["person"];
            string nodeID = UserRight.GetNodeId();
            string pagesize = request["pagesize"] ?? "";
            string curpage = request["curpage"] ?? "";
            string pagecount = request["pagecount"] ?? "";
            string isshowall = request["isshowall"] ?? "";
            string sqlstring = request["sqlstring"] ?? "";
            string forward = "";
            // The Forward parameter lets a page choose the mapping to return to. Without it, the
            // forward is "success".
            if (null != request["Forward"])
            {
                forward = request["Forward"].ToString();
            }
            // Paging starts at page "1" when none is posted.
            if (curpage == "")
            {
                curpage = "1";
            }

            //共用分页代码
            PageCtrl page = new PageCtrl();

            TransferDataDAO dao = new TransferDataDAO();
            string strPersonRight = UserRight.GetPersonEditRight();
            string strJB01EditRight = UserRight.GetJB01EditRight();
            string strSql = "select JB01.Dmcod,JB01.Dmcpt from JB01 inner join (" + strJB01EditRight + ") ur on ur.Dmcod = JB01.Dmcod";
            DataTable edittable = DataSource.ExecuteQuery(strSql);
            form.Ctx.Put("rightdt", edittable);

            string userjb01editright = "";
            // Builds a comma list with no trailing comma. Rows A and B give "'A','B'". With no
            // rows the string stays empty, not "''".
            for (int i = 0; i < edittable.Rows.Count; i++)
            {
                if (i == edittable.Rows.Count - 1)
                {
                    userjb01editright += "'" + edittable.Rows[i]["Dmcod"] + "'";
                }
                else
                {
                    userjb01editright += "'" + edittable.Rows[i]["Dmcod"] + "',";
                }
            }

            //1、根据条件查询结果
            DataTable AllPersonResult = dao.Get_TFQueryResult(person, strPersonRight, nodeID, ref sqlstring, userjb01editright);
            //2、求页数
            pagecount = page.GetPageCount(pagesize, AllPersonResult.Rows.Count, isshowall).ToString();
            //3、显示列表页面
            DataTable personTable = page.Get_ShowTable(AllPersonResult,pagesize,curpage,isshowall);
            //4、获取显示列表信息
            string prepage = page.IsHavePrePage(curpage);
            // Needs the page count computed above, so these steps must stay in this order.
            string nextpage = page.IsHaveNextPage(curpage, pagecount);

            //传参页面所需内容
            form.Ctx.Put("Dt_All", AllPersonResult);
            form.Ctx.Put("AllCount", AllPersonResult.Rows.Count);
            form.Ctx.Put("strsql", sqlstring);
            // The raw posted page size is passed back, which may be empty.
            form.Ctx.Put("pagesize", pagesize);
            form.Ctx.Put("curpage", curpage);
            form.Ctx.Put("pagecount", pagecount);
            form.Ctx.Put("prepage", prepage);//true-显示前一页；false-不显示
            form.Ctx.Put("nextpage", nextpage);
            form.Ctx.Put("persondt", personTable);
            form.Ctx.Put("isshowall", isshowall);
            form.Ctx.Put("pageChangeUrl", "/gbxxgl/chushihuazhuan/QueryPersonFY.do");

            if ("" == forward)
            {
                forward = "success";
            }

            return mapping.FindForward(forward);
        }
    }
}
