/*
 * Joins two fixed Word files from the temporary folder into one: the first section of one file is
 * cloned and appended to the first section of the other. The result is saved as ddd.doc, and the
 * bare name is handed to the view before forwarding to success.
 */
using System;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Report.Data;
using SolraDex.ezWeb.Template;
using Aspose.Word;
using System.IO;
using NVelocity;
using System.Web;

namespace SolraDex.Report.Web.Controller.WordReport
{
    class ViewMultWordReportAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string file1 = Constant.AppPath + ReportConstant.TEMP_FILE_PATH + "4a269fbb-82a6-4557-b060-c7980a19abac.doc";
            string file2 = Constant.AppPath + ReportConstant.TEMP_FILE_PATH + "544b7c6c-a0a5-4a24-bb85-19de075727f4.doc";
            string FilePath = Constant.AppPath + ReportConstant.TEMP_FILE_PATH;
            string fName = FilePath + "ddd.doc";
            FileStream fs = new FileStream(file1, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            Document doc = new Document(fs);
            // Only the first section of each file is used, so any later sections of either file
            // are dropped from the output.
            Aspose.Word.Section sectionAfter = doc.Sections[0].Clone();//填充数据
            FileStream fsFrist = new FileStream(file2, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            Document docFrist = new Document(fsFrist);
            Aspose.Word.Section sectionFrist = docFrist.Sections[0];
            sectionFrist.AppendContent(sectionAfter);
           
            // The output is saved before either stream is closed. The saved file is a new name
            // beside the two inputs.
            docFrist.Save(fName);
            fs.Close();
            fsFrist.Close();

            // The view gets the name without folder or extension, which matches the ddd.doc file
            // saved above.
            form.Ctx.Put("guid", "ddd");

            return mapping.FindForward("success");


        }
    }
}
