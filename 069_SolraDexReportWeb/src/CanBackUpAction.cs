/*
 * Writes "true" when Rap_DBbackup holds fewer than five rows and "false" otherwise, then ends the
 * response, limiting the number of stored backups to five.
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
   class CanBackUpAction : SolraDex.ezWeb.Controller.Action
    {
        // 动作方法
        public override ActionForward Execute(System.Web.HttpRequest request,
           System.Web.HttpResponse response, 
            ActionForm form, 
            ActionMapping mapping)
        {
            string sql = "select * from  Rap_DBbackup";
            DataTable dt = DataSource.ExecuteQuery(sql);
            string mes = "false";
            //验证备份是否超过5个，如果超过5个提示不能备份

            if (dt.Rows.Count < 5)
                mes = "true";
            else
                mes="false";
            //返回验证
            response.Write(mes);
            response.End();
            return mapping.FindForward("ok");
        }

    }
}
