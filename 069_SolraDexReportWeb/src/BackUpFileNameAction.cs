/*
 * Writes "true" to the response when Rap_DBbackup already holds a backup with the requested file
 * name for DATABASE_BACKUP, otherwise "false", and then ends the response.
 */
using System;
using System.Web;
using System.Data;
using NVelocity;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using SolraDex.Report.Data;
using SolraDex.BAP.Util;


namespace SolraDex.Report.Web
{
  class BackUpFileNameAction : SolraDex.ezWeb.Controller.Action
    {
         // 动作方法
        public override ActionForward Execute(System.Web.HttpRequest request,
           System.Web.HttpResponse response, 
            ActionForm form, 
            ActionMapping mapping)
        {
          //得到文件名
            string fileName = request["fileName"].ToString();
            //验证文件名是否输入重复
            string sql = "select fileName,dbName from Rap_DBbackup";
            DataTable dt = DataSource.ExecuteQuery(sql);
            string mes = "false";
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // A match needs both the file name and the dbName to equal exactly
                // (case-sensitive). The same file name under another database does not count.
                if (dt.Rows[i][0] != null && dt.Rows[i][0].ToString() == fileName)
                {
                    if (dt.Rows[i][1]!=null&&dt.Rows[i][1].ToString() == ReportConstant.DATABASE_BACKUP)
                    {
                        mes = "true";
                        break;
                    }
                }
            }
            //返回验证信息
            response.Write(mes);
            // HttpResponse.End aborts the request, so in normal ASP.NET processing the forward
            // below is not reached.
            response.End();
            return mapping.FindForward("ok");
        }

    }
}
