/*
 * Shows a person's report for a batch, either as a Word document or as a data checking page. Every
 * request parameter is copied into a Velocity context, which GetDataSource uses to render the
 * gz_template data file. The rendered text then drives document generation through
 * WordReportGenerator, or per-key queries in GetPersonInfo. The template name comes from jb020 by
 * promType. The forward is "success" for Word, "checkpage" for Data, or "errPage" on any
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using NVelocity;
using SolraDex.Report.Data;
using System.Web;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Template;
using SolraDex.Report.Web.Controller.WordReport;

namespace SolraDex.Report.Web.GBGZ
{
    class showGBGZReportAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {


            string A00 = request["id"] ?? "";
            string batchID = request["batchID"] ?? "";
            string wordWidth = request["wordWidth"] ?? "";
            string promType = request["promType"] ?? "";
            string handlerType = request["handlerType"] ?? "";
            string parttype = request["parttype"] ?? "";
            // string.Concat turns a null scalar into an empty string, so an unknown promType gives
            // an empty template name rather than an exception.
            string templateName = string.Concat(DataSource.ExecuteScalar("select reportName from jb020 where dmcod='" + promType.Replace("'", "''") + "'"));
            // Takes the first character of promType. An empty promType throws here, before the try
            // block, so it does not reach errPage.
            string personType = promType.Substring(0, 1);

            string guid = "";
            string rturl = "";
            VelocityContext vt = new VelocityContext();
            // Copying all parameters lets the data file reference any request value by its name.
            foreach (string key in request.Params)
            {
                vt.Put(key, request.Params[key]);
            }
            vt.Put("template", templateName);
            vt.Put("personType", personType);
            WriteWordToDB objw2d = new WriteWordToDB();
            string dataSource = "";
            try
            {
                if (handlerType == "Word")
                {
                    dataSource = GetDataSource(vt, "gz_template");
                    rturl = "success";
                    string selectsql = "select PersonFile from BJGZ02 where A00='" + A00.Replace("'", "''") + "' and BatchID='" + batchID.Replace("'", "''") + "'";
                    string columnName = string.Concat(ProjectDataSource.ExecuteScalar(selectsql));
                    // A stored PersonFile means a saved document exists, and DB2Word recreates it;
                    // its name without ".doc" becomes the guid. Otherwise a new document is
                    // generated from the template.
                    if (columnName != "")
                    {
                        guid = objw2d.DB2Word(A00, batchID);
                        guid = guid.Replace(".doc", "");
                    }
                    else
                    {
                        guid = GetNotExistWordReport(dataSource, A00, templateName);
                    }

                }
                else if (handlerType == "Data")
                {
                    rturl = "checkpage";
                    string sql = "select dbo.DateFmt3(zhixingtime) as zxtime from bjgz02 where a00 = '" + A00.Replace("'", "''") + "' and batchid = '" + batchID.Replace("'", "''") + "'";
                    string zxtime;
                    zxtime = zxtime = string.Concat(ProjectDataSource.ExecuteScalar(sql));
                    form.Ctx.Put("zxtime", zxtime);
                    string theday = System.DateTime.Today.ToString();
                    // Today with the midnight text "0:00:00" removed, leaving the date in the
                    // server's default format.
                    form.Ctx.Put("pztime", theday.Replace("0:00:00", ""));
                    if (parttype == "SW")
                    {
                        // For SW the ID is mapped by synA00 and replaces "id" in the context
                        // before rendering, so the data file's queries see the mapped ID.
                        A00 = ProjectDataSource.synA00(A00);
                        vt.Remove("id");
                        vt.Put("id", A00);
                        dataSource = GetDataSource(vt, "gz_template");
                        IList clt = objw2d.GetCheckCondition(templateName);
                        Hashtable personinfohs = GetPersonInfo(dataSource);
                        form.Ctx.Put("clt", clt);
                        form.Ctx.Put("personinfohs", personinfohs);

                    }
                }
            }
            catch (Exception ex)
            {
                form.Ctx.Put("result", ex.Message);
                // An error only changes the forward; the context values below are still set.
                rturl = "errPage";
            }
            form.Ctx.Put("parttype", parttype);
            form.Ctx.Put("wordWidth", wordWidth);
            form.Ctx.Put("templateName", templateName);
            form.Ctx.Put("promType", promType);
            form.Ctx.Put("guid", guid);
            form.Ctx.Put("request", request);
            form.Ctx.Put("fileName", guid);
            form.Ctx.Put("personType", personType);
            form.Ctx.Put("handlerType", handlerType);
            // With a handlerType other than Word or Data, rturl stays empty and that empty name is
            // looked up.
            return mapping.FindForward(rturl);
        }

        /// <summary>
        /// Delegates to GetOutFile and returns the generated name, without extension.
        /// </summary>
        public string GetNotExistWordReport(string dataSource, string strA00, string template)
        {
            string fileName = GetOutFile(dataSource, strA00, template);
            return fileName;
        }

        /// <summary>
        /// Names the output "GBGZ" plus a new GUID. It fills TEMPLATE_PATH/&lt;template&gt;.doc
        /// with the data text and person ID and writes the result to
        /// TEMP_FILE_PATH/&lt;name&gt;.doc. Only the name is returned; callers put it into the
        /// context as guid and fileName.
        /// </summary>
        public string GetOutFile(string dataSource, string strA00, string template)
        {
            string fileName = "GBGZ" + Guid.NewGuid()+"";
            string htmlFile = Constant.AppPath +ReportConstant.TEMP_FILE_PATH + fileName + ".doc";
            string filePath = Constant.AppPath + ReportConstant.TEMPLATE_PATH + template + ".doc";
            WordReportGenerator.GenerateDoc(filePath, htmlFile, dataSource, strA00);
            return fileName;
        }

        /// <summary>
        /// Loads the rendered data text into a BindData and runs each of its DataSource values as a
        /// query against DataSource, keeping each resulting table under the same key.
        /// </summary>
        public Hashtable GetPersonInfo(string dataSource)
        {
            BindData dd = new BindData();
            dd.LoadFromString(dataSource);
            Hashtable ht = new Hashtable();
            foreach (string key in dd.DataSource.Keys)
            {
                ht[key] = DataSource.ExecuteQuery(dd.DataSource[key] + "");
            }
            return ht;

        }
        /// <summary>
        /// Reads &lt;dataPage&gt;.data.xml from TEMPLATE_PATH and renders it with NVelocity against
        /// vctx, so the returned text depends on the values put into the context beforehand.
        /// </summary>
        public string GetDataSource(VelocityContext vctx, string dataPage)
        {

            string tmplateData = Constant.AppPath + ReportConstant.TEMPLATE_PATH + dataPage + ".data.xml";
            String dataSource = BAP.Util.FileUtil.GetFile(tmplateData);
            dataSource = VelocityHelper.EvaluateString(vctx, dataSource);
            return dataSource;
        }
    }

  

   
}
