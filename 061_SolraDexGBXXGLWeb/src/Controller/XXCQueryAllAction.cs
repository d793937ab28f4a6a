/*
 * Lists the team organization's transfer records within the user's JB01 edit rights. Filters are
 * belong, approval type and a start/end range, and the generated SQL comes back by ref as reSql. A
 * type of "Query" uses the Querysuccess forward. Any other type uses success.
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
    /// 查询团组织所管干部
    /// PostParams:belong--归属月份
    ///            approvetype--审批状态（结果）：未审批，同意，不同意
    ///            type--区分类型：点击菜单查全部，还是查询
    ///            starttime--开始月份
    ///            endtime--结束月份
    /// </summary>
    internal class XXCQueryAllAction : ezWeb.Controller.Action
    {
        public XXCQueryAllAction() { }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string q_belong = request["belong"] ?? "";
            string q_approvetype = request["approvetype"] ?? "";
            string q_type = request["type"] ?? "";
            string forward = "";
            string q_starttime = request["starttime"] ?? "";
            string q_endtime = request["endtime"] ?? "";
            string resultSql = "";

	        string userJB01EditRight = UserRight.GetJB01EditRight();

            // Only the exact value "Query" selects Querysuccess. Empty or other values fall back
            // to success.
            if (q_type == "Query")
            {
                forward = "Querysuccess";
            }
            else
            {
                forward = "success";
            }

            TransferDataDAO dao = new TransferDataDAO();
            // Empty filters are passed through as empty strings.
            DataTable XXCQuerydt = dao.Get_XXCQueryAll(userJB01EditRight, q_belong, q_approvetype, q_starttime, q_endtime, ref resultSql);
            form.Ctx.Put("XXCQuerydt", XXCQuerydt);
            // The posted range is echoed back unchanged so the form keeps what was entered.
            form.Ctx.Put("starttime", q_starttime);
            form.Ctx.Put("endtime", q_endtime);
            form.Ctx.Put("reSql", resultSql);
            form.Ctx.Put("dataSource", new DataSource());

            return mapping.FindForward(forward);
        }
    }
}
