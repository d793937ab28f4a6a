/*
 * Puts DATABASE_BACKUP into form.Ctx as "dbName" so the backup page can show which database is
 * backed up, then forwards to "success".
 */
using System;
using System.Web;
using NVelocity;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using SolraDex.Report.Data;
using SolraDex.BAP.Util;


namespace SolraDex.Report.Web
{
   class GotoBackUpAction : SolraDex.ezWeb.Controller.Action
    {
       // 动作方法
        public override ActionForward Execute(System.Web.HttpRequest request,
           System.Web.HttpResponse response, 
            ActionForm form, 
            ActionMapping mapping)
        {
            //得到备份数据库名
            string dbName = ReportConstant.DATABASE_BACKUP;
            //返回页面
            form.Ctx.Put("dbName", dbName);
            return mapping.FindForward("success");
        }
    }
}
