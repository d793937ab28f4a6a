/*
 * Fills the page context from the request and session: the JB02 rows for the session's NODE_ID as
 * GKDt, plus uid, cid and SystemId. Only when CID is given does it also load the unit's feedback
 * rows and the feedback command codes, and run the print action to supply the workbook.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using System.Data;
namespace SolraDex.Stat.Web.MeldaLin
{
    class ShowPageAction:Action
    {
        public ShowPageAction()
            : base()
        { }

        /// <summary>
        /// 界面跳转
        /// </summary>
        /// <param name="request">请求</param>
        /// <param name="response">传回浏览器的</param>
        /// <param name="form">参数</param>
        /// <param name="mapping">ActionForward集合</param>
        /// <returns>将要访问的路径，字符形式</returns>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string dwuid = request["UID"] == null ? "" : request["UID"];
            string cid = request["CID"] == null ? "" : request["CID"];  //年份
            string NODE_ID = HttpContext.Current.Session["NODE_ID"] + ""; //登录用户的机构ID
            string str_GK = "select * from JB02 where NodeId='" + NODE_ID + "'";
            DataTable dt_GK = DataSource.ExecuteQuery(str_GK);
            form.Ctx.Put("GKDt", dt_GK);


            string SystemId = HttpContext.Current.Session["SYSTEM_ID"] + "";
            form.Ctx.Put("uid", dwuid);
            form.Ctx.Put("cid", cid);
            form.Ctx.Put("SystemId", SystemId);
            // The table's feedback on the unit's cells and the confirmation codes, for the FeedSave and FeedBackConfirm forms.
            if (cid != "")
            {
                string conStr = DataSource.GetConnStr();
                // CID is placed into the bracketed table name with "]" doubled, while Uid and tid
                // are sent as parameters. A missing tid becomes an empty string.
                form.Ctx.Put("feedbacks", SolraDex.BAP.Util.SqlHelper.ExecuteDataset(conStr, CommandType.Text,
                    "select Uid, Tid, RelRid, RowId, ColId, ShenHeDesc, ShenHeDescOne, ValCmd from [Stat_RptFeedbackInfo" + cid.Replace("]", "]]") + "] where Uid=@p0 and Tid=@p1 order by RelRid, RowId, ColId",
                    new System.Data.SqlClient.SqlParameter("@p0", dwuid), new System.Data.SqlClient.SqlParameter("@p1", request["tid"] ?? "")).Tables[0]);
                // Only command codes of DmType 1 are loaded, sorted by DmCod.
                form.Ctx.Put("feedbackCmds", DataSource.ExecuteQuery("select DmCod, DmCpt from Stat_RptFeedbackCmdInfo where DmType=1 order by DmCod"));
                // The unit's stored workbook of the template (xmlDoc), as the print action's xmldata answer gives it, for the entry form.
                new Print.PrintOutNew().Execute(new HttpRequest("", request.Url.ToString(), "forward=xmldata&theKong=noKong&theCover=noCover&theZhiBiao=noZhiBiao&TidsHasZhiBiao=&theType=T&flag=0&theUid="
                    + HttpUtility.UrlEncode(dwuid) + "&theCid=" + HttpUtility.UrlEncode(cid) + "&theGid=" + HttpUtility.UrlEncode(request["gid"] ?? "") + "&theTid=" + HttpUtility.UrlEncode(request["tid"] ?? "")), response, form, mapping);
            }
            // The forward returned by the print action is ignored, so this action always ends on
            // "success".
            return mapping.FindForward("success");
        }
    }
}
