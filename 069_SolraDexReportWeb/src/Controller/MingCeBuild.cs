/*
 * Turns an Excel template into a filled roster workbook: the action finds the template file and
 * hands it, with a WHERE fragment from the form context, to BuildMcFile. That method looks up SQL
 * and a visible column count from MingCeData by the template's code, imports the query result into
 * a sheet, hides extra columns, applies MingCeStyle, and saves a copy under a new GUID, which goes
 * into the context as "guid".
 */
using System;
using System.IO;
using System.Web;
using System.Data;
using Aspose.Cells;
using SolraDex.Report.Data;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using NVelocity.Context;
using SolraDex.ezWeb;

namespace SolraDex.Report.Web.Controller
{
    class MingCeBuild
    {

        /// <summary>
        /// Returns only the GUID of the saved workbook, not a path; the file itself lives at
        /// AppPath + TEMP_FILE_PATH + guid + ".xls".
        /// </summary>
        public string BuildMcFile(string WhereCondition, string TemplateFile)
        {

            string newFile = Guid.NewGuid() + "";
            string tempName = SolraDex.ezWeb.Constant.AppPath + ReportConstant.TEMP_FILE_PATH + newFile + ".xls";
            File.Copy(TemplateFile, tempName);

            //取得模板编号
            string templateName = TemplateFile.Substring(TemplateFile.LastIndexOf(@"\") + 1);
            // The template code is the text between the last backslash and the first dot, so
            // A01.xls gives A01; a name without a dot makes IndexOf return -1 and Substring throw.
            string mbmc = templateName.Substring(0, templateName.IndexOf("."));

            //取得名册单的生成信息
            string SqlWhere = "";
            string StrSql = "";
            int OutputColumns;

            SolraDex.Report.Data.out_SQLInfo infOut = SolraDex.Report.Web.Controller.MingCeData.CreateSQL(mbmc);
            SqlWhere = infOut.strSQL;
            OutputColumns = infOut.OutputColumns;
            //将SQL语句分割为有ORDER条件的和无ORDER条件两部分（主要是为了 SELECT INTO 功能）
            int Wherestart = SqlWhere.IndexOf("Order By");
            // WhereCondition is inserted before the first exact-case "Order By" so the sort clause
            // stays last; a match at index 0, or no match, appends the condition at the end.
            if (Wherestart > 0)
            {
                string SqlOrder = SqlWhere.Substring(0, Wherestart);
                StrSql = SqlOrder + "  " + WhereCondition;
                string SqlInto = SqlWhere.Substring(Wherestart);
                StrSql = StrSql + SqlInto;
            }
            else
            {
                StrSql = SqlWhere + "  " + WhereCondition;
            }

            DataTable dt_Hz = SolraDex.Report.Data.DataSource.ExecuteQuery(StrSql);

            Aspose.Cells.License xllicense = new Aspose.Cells.License();
            // The license is looked for in bin first, then in modules\report\bin; if neither file
            // exists, no license is set.
            if (File.Exists(SolraDex.ezWeb.Constant.AppPath + @"\bin\cellLic.lic"))
                xllicense.SetLicense(SolraDex.ezWeb.Constant.AppPath + @"\bin\cellLic.lic");
            else if (File.Exists(SolraDex.ezWeb.Constant.AppPath + @"\modules\report\bin\cellLic.lic"))
                xllicense.SetLicense(SolraDex.ezWeb.Constant.AppPath + @"\modules\report\\bin\cellLic.lic");


            Workbook wk = new Workbook();
            wk.Open(tempName);

            wk.Worksheets.Add();
            // Data goes to the sheet at index 1, which is the sheet just added when the template
            // has one sheet; sheet 0 is removed further down.
            Worksheet wkst1 = wk.Worksheets[1];
            Cells gcells = wkst1.Cells;

            //数据源导入和样式 start
            wkst1.Cells.ImportDataTable(dt_Hz, true, "A1");
            // Columns from OutputColumns up to the last used column are hidden; byte.Parse limits
            // the column indexes to 0–255.
            for (int k = OutputColumns; k <= int.Parse(gcells.MaxColumn.ToString()); k++)
            {
                gcells.HideColumn(byte.Parse(k.ToString()));
            }
            // ImportDataTable wrote the column names into row 0, so deleting that row leaves the
            // data starting at row 0.
            gcells.DeleteRows(0, 1);
            for (int k = 0; k < gcells.MaxDataRow; k++)
            {
                gcells.Rows[k].Style.IsTextWrapped = true;
            }
            //数据源导入和样式 end

            MingCeStyle.formate(gcells.MaxDataRow, OutputColumns, wk);



            wk.Worksheets.RemoveAt(0);


            //Data excel information
            string str1 = tempName;
            newFile = Guid.NewGuid() + "";
            tempName = SolraDex.ezWeb.Constant.AppPath + ReportConstant.TEMP_FILE_PATH + newFile + ".xls";
            wk.Save(tempName);

            if (File.Exists(str1))
            {
                FileInfo tempInfo = new FileInfo(str1);

                // File.Delete refuses read-only files, so the ReadOnly attribute is cleared first.
                if (!(tempInfo.Attributes.ToString().IndexOf("ReadOnly") == -1))
                    tempInfo.Attributes = FileAttributes.Normal;

                File.Delete(str1);
            }

          

            return newFile;


        }
    }


    class MingCeFormateAction : SolraDex.ezWeb.Controller.Action
    {
        public override SolraDex.ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            string template = "";
            string gbjb03 = "";
            string fileName = "";


            if (request["template"] != null)
            {
                template = request["template"].ToString();
            }

            if (form.Ctx.Get("Where") != null)
            {
                gbjb03 = form.Ctx.Get("Where").ToString();
            }


            // TEMPLATE_MC_Path is tried first, then modules\report\doc; if neither exists, the
            // path is reset to the first location only for the exception message.
            fileName = SolraDex.ezWeb.Constant.AppPath + ReportConstant.TEMPLATE_MC_Path + template + ".xls";
            if (!File.Exists(fileName))
            {
                fileName = SolraDex.ezWeb.Constant.AppPath + @"modules\report\doc\" +
                template + ".xls";
            }
            if (!File.Exists(fileName))
            {
                fileName = SolraDex.ezWeb.Constant.AppPath + ReportConstant.TEMPLATE_MC_Path + template + ".xls";
                throw new System.Exception("找不到模板文件" + fileName);
            }

            MingCeBuild mcBuild = new MingCeBuild();

            string xlsPath = mcBuild.BuildMcFile(gbjb03, fileName);
            form.Ctx.Put("guid", xlsPath);
            return mapping.FindForward("success");
        }
    }
}
