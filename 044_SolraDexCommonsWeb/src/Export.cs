/*
 * Runs a query kept in session state and streams the result to the HTTP response as an Excel 2003
 * workbook. The sqlid request value picks the query. The leading key columns are dropped, and the
 * rows are re-sorted by orderField and orderDir before being written to the first worksheet. An
 * exception is written as text instead of a file, and Success is returned either way.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using NVelocity;
using SolraDex.ezWeb.Template;
using System.Data;
using Aspose.Cells;
using SolraDex.BAP.Util.DB;

namespace SolraDex.Commons.Web
{
    public class Export : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            try
            {
                // Appending an empty string turns a missing session entry into an empty string
                // rather than null.
                string sql4Excel = HttpContext.Current.Session["SQL_" + request["sqlid"]] + "";
                string keyCountStr = request["keyCount"];
                // A keyCount of 0 keeps every column; otherwise keyCount minus one leading columns
                // are skipped, so keyCount 3 starts at column 2.
                int keyCount = Convert.ToInt32(keyCountStr) == 0 ? 0 : Convert.ToInt32(keyCountStr)-1;
                string orderField = request["orderField"];
                string orderDir = request["orderDir"];


                DataTable dt = DataSource.ExecuteQuery(sql4Excel);
                DataTable dtData = new DataTable();
                for (int i = keyCount; i < dt.Columns.Count; i++)
                {
                    string columnName = dt.Columns[i].ColumnName;
                    dtData.Columns.Add(columnName);
                }

                DataView dv = dt.DefaultView;
                // Sorting the view means rows are copied in this order while dt itself stays
                // unsorted.
                dv.Sort = orderField + " " + orderDir;
                if (dv.Count > 0)
                {
                    foreach (DataRowView drv in dv)
                    {
                        DataRow dr = dtData.NewRow();
                        for (int j = 0; j < dtData.Columns.Count; j++)
                        {
                            string columnName = dtData.Columns[j].ColumnName;
                            dr[columnName] = drv[columnName];
                        }
                        dtData.Rows.Add(dr);
                    }
                }


                License lic = new Aspose.Cells.License();
                Workbook book = new Workbook();
                Worksheet sheet = book.Worksheets[0];

                // Column i lands in sheet column i-1 with its name in row 0, so dtData column 0 is
                // not written.
                for (int i = 1; i < dtData.Columns.Count; i++)
                {
                     sheet.Cells.ImportDataColumn(dtData, true, 0, i - 1, i, false);
                }

                sheet.AutoFitColumns();

                book.Save("ExportExcelFile.xls", FileFormatType.Excel2003, SaveType.OpenInExcel, response);

            }
            catch (Exception e)
            {
                response.Write(e.Message);
            }

            return mapping.Success;
        }

    }
}
