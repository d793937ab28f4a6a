using System;
using System.Collections.Generic;
using SolraDex.Report;
using SolraDex.Report.ExcelReport;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Common.Component;
using SolraDex.ezWeb.ORM.ORMapping;
using SolraDex.ezWeb.DB;
using SolraDex.ezWeb.Cmd;
using SolraDex.ezWeb.Utils;
using System.Web;
using System.Web.SessionState;
using SolraDex.ezWeb.Action;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using NVelocity;
using NVelocity.Context;
using NVelocity.App;
using SolraDex.ezWeb.DB.Aspect;
using SolraDex.ezWeb.Common;
using SolraDex.ezWeb.DB.DataBaseType;
using SolraDex.Framework.IO;
using Newtonsoft.Json;
namespace SolraDex.Report.Web.Controller.ExcelReport
{
    class ExcelReportAction:ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string template = request["template"] == null ? "" : request["template"] + "";
            bool download = bool.Parse(((request["download"] ?? "") == "" ? "false" : request["download"]) + "");
            string guid = Guid.NewGuid() + "";
            string file = ezWeb.Constant.AppPath + ReportConstant.TEMP_FILE_PATH + guid + ".xls";
            string template_path = ReportConstant.EXCELREPORT_TEMPLATE_PATH;

            Dictionary<string, object> dict = new Dictionary<string, object>();
            foreach (string key in request.QueryString)
            {
                if (key != "template")
                    dict.Add(key, request[key]);
            }
            foreach (string key in request.Form)
            {
                if (key != "template")
                    dict.Add(key, request[key]);
            }
            dict.Add("session", HttpContext.Current.Session);
            dict.Add("request", HttpContext.Current.Request);


            SolraDex.Report.ExcelReport.Report report = new SolraDex.Report.ExcelReport.Report(template_path,template,dict);

            report.Save(file);

            if (download)
            {
                FileDownload.DownLoadByResponseWriteFile(HttpContext.Current.Response, file);
                return mapping.FindForward("download");
            }
            form.Ctx.Put("guid", guid);
            form.Ctx.Put("file", file);
            return mapping.FindForward("success");
        }
    }
}
