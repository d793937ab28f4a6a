/*
 * Fills a single-sheet Excel report from a query stored in the session. The template's first sheet
 * supplies the title, the header and a marker row. The title and header rows are copied onto the
 * second sheet, the data is imported below them, and the first sheet is removed before saving.
 */
using System;
using Aspose.Cells;
using System.Data;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.IO;
using System.Web;
using SolraDex.Report.ExcelReport;
using SolraDex.ezWeb.Template;
using NVelocity.Context;
using SolraDex.ezWeb.Util;
using SolraDex.Report.Data;


namespace SolraDex.Report.Web
{
    class SQLtoMCAction : Action
    {

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string templateName = request["template"];
            string year = request["year"];
            string halfyear = request["halfyear"];
            // Half-year codes 1 and 2 become their labels, which are later prefixed to the title;
            // any other value is used as given.
            if ("" + halfyear == "1") halfyear = "上半年";
            if ("" + halfyear == "2") halfyear = "下半年";

            // The SQL is looked up in the session under SQL_ plus the sqlid parameter, and a
            // missing entry becomes an empty string.
            String SQL = Convert.ToString(HttpContext.Current.Session["SQL_" + request["sqlid"]]);
            DataTable dt = DataSource.ExecuteQuery(SQL);

            Aspose.Cells.License cellLic = new Aspose.Cells.License();
            if (File.Exists(Constant.AppPath + "\\bin\\cellLic.lic")) cellLic.SetLicense(Constant.AppPath + "\\bin\\cellLic.lic");
            else if (File.Exists(Constant.AppPath + "\\modules\\report\\bin\\cellLic.lic")) cellLic.SetLicense(Constant.AppPath + "\\modules\\report\\\\bin\\cellLic.lic");
  
            Workbook swb = new Workbook();
            string outputGuid = Guid.NewGuid().ToString();
            string outFile = Constant.AppPath + ReportConstant.TEMP_FILE_PATH + outputGuid + ".xls";
            // Path.GetFileName keeps only the last part of the template name, so the file is
            // always taken from the OutputTemplate folder.
            string templateFile = Constant.AppPath + "modules\\report\\doc\\OutputTemplate\\" + Path.GetFileName(templateName) + ".xls";
            swb.Open(templateFile);

            // Sheet 1 receives the output, while sheet 0 is the pattern and is deleted before
            // saving.
            Aspose.Cells.Worksheet worksheet = swb.Worksheets[1];
            Aspose.Cells.Worksheet tempsheet = swb.Worksheets[0];
            Aspose.Cells.Cells mcells = worksheet.Cells;
            Aspose.Cells.Cells tempcells = tempsheet.Cells;

            // Copies template row 1, the title row, onto the output sheet.
            Aspose.Cells.Range mrange = mcells.CreateRange(1, 1, false);
            Aspose.Cells.Range temprange = tempcells.CreateRange(1, 1, false);
            mrange.Copy(temprange);
            string Cellstr = "" + mcells[1, 0].Value;
            // The half-year label goes in first and the year is put in front of it, so title T
            // becomes year, 年, the half-year label, then T.
            if (halfyear != "")
                mcells[1, 0].PutValue(halfyear + Cellstr);
            Cellstr = "" + mcells[1, 0].Value;
            if (year != "")
                mcells[1, 0].PutValue(year + "年" + Cellstr);

            Aspose.Cells.Range mrange1 = mcells.CreateRange(3, 1, false);
            Aspose.Cells.Range temprange1 = tempcells.CreateRange(3, 1, false);
            mrange1.Copy(temprange1);

            int colcount = 0;
            // The header width is the count of filled cells in template row 3, from column 0 up to
            // the first empty one.
            while (tempcells[3, colcount].Value != null)
            {
                colcount++;
            }
            for (int i = 0; i < colcount; i++)
            {
                mcells[3, i].Style.IsTextWrapped = false;
                worksheet.AutoFitRow(3);
                worksheet.Cells.SetColumnWidth(i, tempsheet.Cells.GetColumnWidth(i));
            }

            for (int i = 0; i <= colcount; i++)
            {

                int colorder = -1;
                if (tempcells[4, i].Value != null)
                {
                    // Template row 4 holds markers: $order numbers the data rows 1, 2, 3 from row
                    // 4 (j - 3), and an integer names the result column to import starting at row
                    // 4.
                    if (("" + tempcells[4, i].Value) == "$order")
                    {
                        colorder = -1;
                        for (int j = 4; j < dt.Rows.Count + 4; j++)
                        {
                            mcells[j, i].PutValue(j - 3);
                        }
                    }
                    else
                    {
                        int.TryParse("" + tempcells[4, i].Value, out colorder);
                    }
                }
                if (colorder >= 0)
                {
                    worksheet.Cells.ImportDataColumn(dt, false, 4, i, colorder, false);
                }
                for (int k = 4; k < dt.Rows.Count + 4; k++)
                {
                    mcells[k, i].Style.IsTextWrapped = true;
                    mcells[k, i].Style.VerticalAlignment = TextAlignmentType.Center;
                }

            }

            // Rows are fitted after wrapping is set, so long values increase the row height.
            for (int k = 4; k < dt.Rows.Count + 4; k++)
            {
                worksheet.AutoFitRow(k);
            }
            // Removing sheet 0 makes the filled sheet the first sheet of the saved file.
            swb.Worksheets.RemoveAt(0);
            swb.Save(outFile);

            form.Ctx.Put("guid", outputGuid);
            form.Ctx.Put("file", outFile);
            return mapping.FindForward("success");
        }
    }
}
