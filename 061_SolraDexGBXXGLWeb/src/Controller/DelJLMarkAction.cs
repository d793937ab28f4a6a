/*
 * Deletes one experience mark, chosen by biaoji. It first reads the mark's group name and type to
 * build a log label. It then removes the mark's group links and the mark itself in one batch,
 * writes an operation log entry and puts a JSON-like success message in the context. Rows in
 * A01_JLMark_R that link persons to the mark are not touched here; IsExistJLMarkAction reports
 * whether any exist.
 */
using System;
using System.Data;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.DBLog.Web;
using SolraDex.ezWeb.Log;
namespace SolraDex.GBXXGL.Web.Controller
{
    class DelJLMarkAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            string userID = System.Web.HttpContext.Current.Session["USER_ID"].ToString();
            string biaoji = WebCommon.GetContextValue(form, request, "biaoji");
            string personid = WebCommon.GetContextValue(form, request, "personid");
            //标记类型 1经历 2学习
            string markType = WebCommon.GetContextValue(form, request, "marktype");
            //操作日志用
            string luid = "";
            // The label must be read before the delete below, because after the delete the JLMark
            // row is gone.
            string sql1 = "select dmgrp,MarkType FROM JLMark where Dmcod = '" + JLMarkAction.SqlText(biaoji) + "'";
            DataTable dtjlmark = DataSource.ExecuteQuery(sql1);
            // Only exactly one matching row builds a label. With zero rows, luid stays empty and
            // the log entry is still written with an empty label.
            if (dtjlmark.Rows.Count == 1)
            {
                // Column 1 is MarkType: "2" gives the study label and any other value gives the
                // work label, each followed by column 0, dmgrp.
                if (dtjlmark.Rows[0][1].ToString() == "2")
                {
                    luid = "学习经历," + dtjlmark.Rows[0][0].ToString();
                }
                else
                {
                    luid = "工作经历," + dtjlmark.Rows[0][0].ToString();
                }
            }
            string success = "success";
            
            // The link rows in Bap_Group_JLMark_R are deleted first, then the JLMark row, both in
            // one command text keyed by the same escaped biaoji.
            string sql = @"DELETE  FROM dbo.Bap_Group_JLMark_R 
                        WHERE Dmcod='" + JLMarkAction.SqlText(biaoji) + @"';DELETE FROM JLMark where Dmcod = '" + JLMarkAction.SqlText(biaoji) + "'";
            DataSource.ExecuteNonQuery(sql);
            //各级计算机用户操作日志
            CommonLog commonLog = new CommonLog();
            DataEntity log = null;
            // The label goes in the second argument here, while the add log in JLMarkAction puts
            // it in the first.
            log = new DataEntity("", luid, "A01", DataOpType.Del, personid);
            log.OP_TYPE = "data";
            log.OP_CLASS = "SolraDex.GBXXGL.Web.Controller.RMBWeiHuAction";
            log.USERIP = GetIP();
            commonLog.DataModify(log);
            form.Ctx.Put("error", "{'result':'success','info':'删除成功！'}");
            return mapping.FindForward(success);
        }

        public string GetIP()
        {
            string sIPAddress = string.Empty;
            //穿越代理，如果存在这个HTTP头部，且不为空，默认取这个，这是得到本机IP的一个办法
            sIPAddress = System.Web.HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            //可能通过了多层代理，得到真正的IP
            if (sIPAddress == null || sIPAddress == string.Empty)
            {
                sIPAddress = System.Web.HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];
            }
            //没有使用代理，直接用ASP.NET 内置对象得到IP
            if (sIPAddress == null || sIPAddress == string.Empty)
            {
                sIPAddress = System.Web.HttpContext.Current.Request.UserHostAddress;
            }
            //没有IP，显示为本机IP
            if (sIPAddress == null || sIPAddress == string.Empty)
            {
                return "0.0.0.0";
            }
            return sIPAddress;
        }
    }
}
