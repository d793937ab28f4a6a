/*
 * Builds an Excel report from a named template and the request's parameters. The report is saved
 * under a new GUID file name in the temp folder. It is then either streamed back to the client or
 * its GUID and path are handed to the "success" view. Every query-string and form value, plus the
 * current session and request objects, reaches the report in a single dictionary.
 */
using System;
using System.Collections.Generic;
using SolraDex.Report;
using SolraDex.Report.ExcelReport;
using SolraDex.ezWeb.Controller;
using System.Web;
using System.Web.SessionState;
using SolraDex.ezWeb.Action;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using NVelocity;
using NVelocity.Context;
using NVelocity.App;
using SolraDex.Framework.IO;
using Newtonsoft.Json;
namespace SolraDex.Report.Web.Controller.ExcelReport
{
    class ExcelReportAction:ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string template = request["template"] == null ? "" : request["template"] + "";
            // A missing or empty "download" parameter means false; any other text that is not a
            // boolean makes bool.Parse throw.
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
                // The HttpRequest indexer searches the query string before the form, so a key sent
                // in both places keeps its query-string value.
                if (key != "template")
                    dict[key] = request[key];
            }
            // Add throws if a submitted parameter is already named "session" or "request".
            dict.Add("session", HttpContext.Current.Session);
            dict.Add("request", HttpContext.Current.Request);


            SolraDex.Report.ExcelReport.Report report = new SolraDex.Report.ExcelReport.Report(template_path,template,dict);

            report.Save(file);

            if (download)
            {
                SolraDex.ezWeb.Extentions.HttpResponseExtentions.WriteFile(HttpContext.Current.Response, new System.IO.FileInfo(file), null);
                return mapping.FindForward("download");
            }
            form.Ctx.Put("guid", guid);
            form.Ctx.Put("file", file);
            return mapping.FindForward("success");
        }
    }
}
