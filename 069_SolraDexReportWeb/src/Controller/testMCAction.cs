/*
 * Exports a copy of a fixed test workbook. The copy goes to a GUID-named temp file and gets a new
 * named second sheet with a page header. The first sheet gets a header and row 1 as the repeated
 * print title. The result is saved over the copy and written to the response as an Excel file.
 */
using System;
using SolraDex.ezWeb.Action;
using System.IO;
using Aspose.Cells;

namespace SolraDex.Report.Web.Controller
{
    internal class testMCAction : SolraDex.ezWeb.Controller.Action
    {
        public override SolraDex.ezWeb.Action.ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            string filename = Guid.NewGuid() + "";
            string newfile = SolraDex.ezWeb.Constant.AppPath + ReportConstant.TEMP_FILE_PATH + filename + ".xls";
            string ModelFile = SolraDex.ezWeb.Constant.AppPath + "modules\\report\\doc\\test.xls";

            // Copying first keeps the test template unchanged; the GUID name keeps each request's
            // copy separate.
            File.Copy(ModelFile, newfile);

            Aspose.Cells.License License = new Aspose.Cells.License();
            if (File.Exists(SolraDex.ezWeb.Constant.AppPath + "\\bin\\cellLic.lic"))
                License.SetLicense(SolraDex.ezWeb.Constant.AppPath + "\\bin\\cellLic.lic");
            else if (File.Exists(SolraDex.ezWeb.Constant.AppPath + "\\modules\\report\\bin\\cellLic.lic"))
                License.SetLicense(SolraDex.ezWeb.Constant.AppPath + "\\modules\\report\\" + "\\bin\\cellLic.lic");

            Workbook tempWorkbook = new Workbook();
            tempWorkbook.Open(newfile);

            int i = 0;
            // The added sheet becomes index 1, right after the template's first sheet.
            tempWorkbook.Worksheets.Add();

            Worksheet sheet2 = tempWorkbook.Worksheets[i + 1];
            sheet2.Name = "市委组织部";

            
            // Header section 0 is the left header; "&Arial,Bold&24" sets its font and a size of 24
            // before the text.
            sheet2.PageSetup.SetHeader(0, "&Arial,Bold&24市委组织部");

            Worksheet sheet1 = tempWorkbook.Worksheets[0];
            // "$1:$1" repeats the first row at the top of every printed page.
            sheet1.PageSetup.PrintTitleRows= "$1:$1";
            sheet1.PageSetup.SetHeader(0, "&\"Arial,Bold\"&24市委组织部");


            // Saves over the temp copy, which is the file streamed below.
            tempWorkbook.Save(newfile);

            response.Buffer = true;
            response.Clear();
            response.ContentType = "application/vnd.ms-excel";
            
            // No Content-Disposition is set, so the browser receives only the Excel content type
            // without a suggested file name.
            response.WriteFile(newfile);

            response.Flush();
            response.End();

            // The guid and file path are put in form.Ctx for the "success" view after the response
            // has been ended.
            form.Ctx.Put("guid", filename);
            form.Ctx.Put("file", newfile);
            return mapping.FindForward("success");
        }
    }
}
