/*
 * Sets the remark (beizhu) on one A01_JLMark_R row, chosen by rid, and logs the change with both
 * the new and the old text.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.DBLog.Web;
using SolraDex.ezWeb.Log;
namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// 修改人员经历标记的备注
    /// </summary>
    class UpdateMiShuBeiZhuAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            string userID = System.Web.HttpContext.Current.Session["USER_ID"].ToString();
            string oldbeizhu = WebCommon.GetContextValue(form, request, "oldbeizhu");
            string newbeizhu = WebCommon.GetContextValue(form, request, "newbeizhu");
            string rid = WebCommon.GetContextValue(form, request, "rid");

            string check = @"UPDATE A01_JLMark_R SET beizhu ='{0}' where rid = '{1}'";
            check = string.Format(check, JLMarkAction.SqlText(newbeizhu), JLMarkAction.SqlText(rid));
            // oldbeizhu comes from the request rather than from the table, and it is used only in
            // the log entry below. An unmatched rid updates no row, and the log entry is still
            // written.
            DataSource.ExecuteNonQuery(check);

            //各级计算机用户操作日志
            CommonLog commonLog = new CommonLog();
            // Unlike the other mark actions, the last argument here is the session user rather
            // than a person id, and no USERIP is set.
            DataEntity dataLog = new DataEntity(newbeizhu, oldbeizhu, "A01_JLMARK_R", DataOpType.Update, userID);
            dataLog.OP_TYPE = "data";
            dataLog.OP_CLASS = "SolraDex.GBXXGL.Web.Controller.UpdateMiShuBeiZhuAction";
            commonLog.DataModify(dataLog);
            return mapping.FindForward("success");
        }
    }
}
