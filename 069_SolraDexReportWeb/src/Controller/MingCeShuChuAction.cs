/*
 * Produces a roster workbook for the selected people. It picks an .xls template and copies it to a
 * temp file, then runs the template's query restricted to the chosen IDs. The rows are imported
 * into a new sheet, and MingCeStyle paginates and formats them. The finished file is saved under a
 * second GUID with a "名册" prefix, and the intermediate copy is deleted. The file name, path and ID
 * list go to the view.
 */
using System;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.IO;
using NVelocity;
using NVelocity.Context;
using System.Data;
using Aspose.Cells;
using SolraDex.Report.Data;
using SolraDex.Framework.IO;
using Path = System.IO.Path;
using Newtonsoft.Json;
namespace SolraDex.Report.Web.Controller
{
    class MingCeShuChuAction : ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {

           
            if (request["persons"] == null)
            {
                throw new System.ApplicationException("请选择人员");
            }
            string Persons = request["persons"].ToString();
            // Turns the comma-separated IDs into an IN list: for example "a,b" becomes "('a','b')
            // ".
            Persons = Persons.Replace("'", "").Replace("\\", "");
            Persons = Persons.Replace(",", "','");
            Persons = "('" + Persons + "') ";
            Persons = Persons.Replace("''", "'");
            string template = request["template"].ToString();
         
            string guid = Guid.NewGuid() + "";
            string file = ezWeb.Constant.AppPath + ReportConstant.TEMP_FILE_PATH + guid + ".xls";
            string templateFile = ezWeb.Constant.AppPath + ReportConstant.TEMPLATE_MC_Path + template + ".xls";
            // Looks first under TEMPLATE_MC_Path and then under modules\report. When both fail,
            // the first path is rebuilt only so it can appear in the error message.
            if (!IsInFolder(ezWeb.Constant.AppPath + ReportConstant.TEMPLATE_MC_Path, templateFile) || !File.Exists(templateFile))
            {
                templateFile = ezWeb.Constant.AppPath + "modules\\report\\" + template + ".xls";
            }
            if (!IsInFolder(ezWeb.Constant.AppPath + "modules\\report\\", templateFile) || !File.Exists(templateFile))
            {
                templateFile = ezWeb.Constant.AppPath + ReportConstant.TEMPLATE_MC_Path + template + ".xls";
                throw new System.Exception("找不到模板文件" + templateFile);
            }
            System.IO.File.Copy(templateFile, file);
            
            string strValSQL = "";
            string strValSQL2 = "";
            string templatename = template;
            out_SQLInfo tempInfo=MingCeData.CreateSQL(templatename);
            strValSQL=tempInfo.strSQL;
            int TempColumns = tempInfo.OutputColumns;
            // The filter is spliced in before the first case-sensitive "Order By". k must be above
            // 0, so a query without that text, or one starting with it, gets the clause appended
            // at the end instead. Example: "select … from A01 Order By X" becomes "select … from
            // A01 where A01.A00 in ('a','b') Order By X".
            int k = strValSQL.IndexOf("Order By");
            if (k > 0)
            {
                string Left = strValSQL.Substring(0, k);
                strValSQL2 = Left + " where A01.A00 in " + Persons;
                string Right=strValSQL.Substring(k);
                strValSQL2 += Right;

            }
            else
            {
                strValSQL2 = strValSQL + " where A01.A00 in " + Persons;
            }
            DataTable dt = DataSource.ExecuteQuery(strValSQL2);
          
            // If neither license file exists, SetLicense is never called and the workbook is still
            // built.
            License lic = new License();
            if (System.IO.File.Exists(ezWeb.Constant.AppPath + "\\bin\\cellLic.lic"))
                lic.SetLicense (ezWeb.Constant.AppPath + "\\bin\\cellLic.lic");
            else if (System.IO.File.Exists(ezWeb.Constant.AppPath + "\\modules\\report\\bin\\cellLic.lic"))
                lic.SetLicense(ezWeb.Constant.AppPath + "\\modules\\report\\\\bin\\cellLic.lic");
           
            Workbook workbook1 = new Workbook();
            workbook1.Open(file);
            workbook1.Worksheets.Add();
            Worksheet sheettemp = workbook1.Worksheets[1];//输出sheet
            Cells Cellstemp = sheettemp.Cells;
            // ImportDataTable writes the column names into row 0 and the data below it. That name
            // row is deleted further down, so row 0 becomes the first data row and MaxDataRow
            // becomes the last data row's index, as MingCeStyle expects.
            sheettemp.Cells.ImportDataTable(dt, true, "A1");
            ///隐藏标识列//
            for (int i = TempColumns; i <= int.Parse(Cellstemp.MaxColumn.ToString()); i++)
            {
                // Every column from OutputColumns onward is hidden; byte.Parse throws for a column
                // index above 255.
                Cellstemp.HideColumn(byte.Parse(i + ""));
            }
            //隐藏标识列//
            Cellstemp.DeleteRows(0, 1);//删除第一行

           
            for (int i = 0; i < Cellstemp.MaxDataRow; i++)
            {
                Cellstemp.Rows[i].Style.IsTextWrapped = true;
            }
           
            // Must run before the template sheet is removed below, because formate reads A1 and
            // the heading rows from sheet 0. After the removal, the output sheet becomes index 0.
            MingCeStyle.formate(Cellstemp.MaxDataRow, TempColumns, workbook1);
            //删除空文件//
            workbook1.Worksheets.RemoveAt(0);

            string ymfile = file;
            //改变文件名称//
            guid = Guid.NewGuid() + "";
            file = ezWeb.Constant.AppPath + ReportConstant.TEMP_FILE_PATH + "名册" + guid + ".xls";
            workbook1.Save(file);
            //删除模板//
            if (File.Exists(ymfile))
            {
                // The first copy is no longer needed. Its read-only flag is cleared first because
                // File.Delete refuses read-only files.
                System.IO.FileInfo file_temp = new System.IO.FileInfo(ymfile);
                //去除文件的只读属性
                if (file_temp.Attributes.ToString().IndexOf("ReadOnly") != -1)
                    file_temp.Attributes = FileAttributes.Normal;
                File.Delete(ymfile);

            }
            // The view receives the same prefixed name that was used for the saved file.
            form.Ctx.Put("guid", "名册" + guid);
            form.Ctx.Put("file", file);
            form.Ctx.Put("PersonList", Persons);
            return mapping.FindForward("success");
        }

        /// <summary>
        /// Both paths are resolved with GetFullPath and compared case-insensitively. The separator
        /// appended to the root keeps a sibling such as C:\a\bc from counting as inside C:\a\b.
        /// </summary>
        private static bool IsInFolder(string folder, string path)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}
