/*
 * Serves the team organization's transfer approval page. When rid is present, the request comes
 * from approval: a real rid is approved or rejected with the posted option, and the Approve
 * forward is used. The XXCType parameter then decides what is shown. A non-empty value loads the
 * menu defaults, which are a one-month date range and the belong options. An empty value runs the
 * query with status "0" and the posted filters.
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
    /// PostParams:option--同意还是不同意
    ///            XXCType--点界面加载方法还是查询方法
    ///            rid--传来的rid
    ///            party--党组织ID
    ///            belong--归属，选择的月份，比如2011-11
    ///            starttime--开始月份
    ///            endtime--结束月份
    /// </summary>
    internal class XXCQueryAction : ezWeb.Controller.Action
    {
        public XXCQueryAction() { }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string q_XXCType = request["XXCType"] ?? "";
            string q_rid = request["rid"] ?? "";
            string q_option = request["option"] ?? "";
            string q_party = request["party"] ?? "";
            string q_belong = request["belong"] ?? "";
            string q_starttime = request["starttime"] ?? "";
            string q_endtime = request["endtime"] ?? "";
            string resultSql = "";//生成Excel
            string userID = UserRight.GetUserId();
            string userJB01EditRight = UserRight.GetJB01EditRight();
            string forward = "";


            TransferDataDAO dao = new TransferDataDAO();
            // Any non-empty rid, including "NoId", selects the Approve forward. Only a real rid
            // calls ApproveTransfer.
            if (q_rid != "")//审批过来，默认先查询（Default）
            {
                //是rid进来的继续查询
                if (q_rid != "NoId")
                {
                    // The approval runs before any query below, so the list that follows already
                    // shows the new status.
                    dao.ApproveTransfer(q_rid, q_option, userID);
                }
                forward = "Approve";
            }
            else
            {
                //不是rid进来的
                forward = "success";
            }
            if (q_XXCType != "")//XXCType参数用来判断是否点了菜单中全部或查询
            {
                //点了菜单就显示这两个条件
                DateTime dtNow = DateTime.Today;
                // The default range runs from one month before today up to today. For example, a
                // day of the 31st in a month followed by a shorter month is clamped by AddMonths
                // to that shorter month's last day.
                DateTime dtEnd = dtNow.AddMonths(-1);
                DataTable q_blDt = dao.Get_BelongOption();
                form.Ctx.Put("starttime", dtEnd.ToString("yyyy-MM-dd"));
                form.Ctx.Put("endtime", dtNow.ToString("yyyy-MM-dd"));
                form.Ctx.Put("belongdt", q_blDt);
            }
            else
            {
                //直接进来查询的条件
                DataTable q_dt = new DataTable();
                // The DAO fills resultSql by ref. The view gets it as reSql for the Excel export.
                q_dt = dao.Get_PartQueryResult(userJB01EditRight, "0", q_party, q_starttime, q_endtime, "", q_belong, ref resultSql);//默认加载查询  如果有查询条件就加载条件模糊查询
                form.Ctx.Put("XXCdt", q_dt);
                form.Ctx.Put("reSql", resultSql);
            }
            form.Ctx.Put("dataSource", new DataSource());
            form.Ctx.Put("xxctype", q_XXCType);
            return mapping.FindForward(forward);
        }
    }
}
