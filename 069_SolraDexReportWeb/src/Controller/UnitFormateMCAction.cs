/*
 * Builds a roster workbook for the selected units. It resolves the unit codes to person ids in A01
 * and adds them as a WHERE filter to the SQL returned by MingCeData.CreateSQL for the chosen
 * template. Execute then imports the result into a new sheet of a GUID-named copy of the template.
 * MingCeStyle.formate is applied, the template's first sheet is dropped, and the result is saved
 * as a second GUID file while the first copy is deleted. The success view receives the file's
 * GUID, its path and the person id list.
 */
using System;
using SolraDex.ezWeb.Action;
using System.Data;
using Aspose.Cells;
using System.IO;
using SolraDex.Report.Data;

namespace SolraDex.Report.Web.Controller
{
    internal class UnitFormateMCAction : SolraDex.ezWeb.Controller.Action
    {
        public override SolraDex.ezWeb.Action.ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            #region 获取部门条件，并计算得到人员条件
            string units = request["Units"];
            // Units is a comma list of unit codes turned into a quoted SQL list, with embedded
            // quotes doubled, e.g. "a,b" becomes "('a','b')".
            string[] ss = units.Split(',');
            units = "(";
            for (int i = 0; i < ss.GetLength(0); i++)
            {
                if (i == 0) units = units + "'" + ss[i].Replace("'", "''") + "'";
                else units = units + ",'" + ss[i].Replace("'", "''") + "'";
            }
            units = units + ")";

            // Selects the A00 id of every A01 row whose BJXA0116 code matches one of the units
            // through ZB02.
            string sql = "select A01.A00 from A01 LEFT OUTER JOIN  ZB02  on A01.BJXA0116=ZB02.Dmcod   WHERE ZB02.DmCod in " + units;
            DataTable ds = SolraDex.Report.Data.DataSource.ExecuteQuery(sql);
            string tmpString = "";
            for (int i = 0; i < ds.Rows.Count; i++)
            {
                if (i == 0) tmpString = tmpString + ds.Rows[i][0];
                else tmpString = tmpString + "," + ds.Rows[i][0];
            }

            // Ids are joined and quoted, e.g. ids 1 and 2 give "1,2", then "1','2", then
            // "('1','2') ".
            tmpString = tmpString.Replace(",", "','");
            tmpString = "('" + tmpString + "') ";
            // With no rows the list is left as "('') "; the doubled-quote collapse runs only when
            // ids were found.
            if (ds.Rows.Count > 0) tmpString = tmpString.Replace("''", "'");
            #endregion

            #region 生成文件
            //生成新的文件
            string tempDocType = request["template"].ToString();
            // Template names containing ".." are rejected before they are joined into a file path.
            if (tempDocType.Contains("..")) throw new Exception("模板名称无效" + tempDocType);

            string filename = Guid.NewGuid() + "";
            string oldfile = SolraDex.ezWeb.Constant.AppPath + ReportConstant.TEMP_FILE_PATH + filename + ".xls";
            string newfile = SolraDex.ezWeb.Constant.AppPath + ReportConstant.TEMPLATE_MC_Path + tempDocType + ".xls";

            // The template is looked up under TEMPLATE_MC_Path first and then under
            // modules\report; if both are missing, the error names the first path.
            if (!File.Exists(newfile))
            {
                newfile = SolraDex.ezWeb.Constant.AppPath + "modules\\report\\" + tempDocType + ".xls";
            }
            if (!File.Exists(newfile))
            {
                newfile = SolraDex.ezWeb.Constant.AppPath + ReportConstant.TEMPLATE_MC_Path + tempDocType + ".xls";
                throw new Exception("找不到模板文件" + newfile);
            }
            // The template is copied so the original file is never opened or changed.
            File.Copy(newfile, oldfile);
            #endregion

            string sqlTemp = "";
            string sqlString = "";
            string BBM = tempDocType;

            #region 生成Sql
            out_SQLInfo info = MingCeData.CreateSQL(BBM);
            sqlTemp = info.strSQL;
            int k = info.OutputColumns;
            // The search is case-sensitive, so only "Order By" written exactly like this is split.
            // For "select … from A01 Order By X", the WHERE clause is inserted before "Order By
            // X". Otherwise it is appended at the end.
            int Indexstart = sqlTemp.IndexOf("Order By");
            if (Indexstart > 0)
            {
                string strSql1 = sqlTemp.Substring(0, Indexstart);  //查询语句
                sqlString = strSql1 + " where A01.A00 in " + tmpString;
                string strSql2 = sqlTemp.Substring(Indexstart);  // 后面的排序语句
                sqlString += strSql2;
            }
            else
            {
                sqlString = sqlTemp + " where A01.A00 in " + tmpString;
            }
            #endregion

            DataTable Dataset = SolraDex.Report.Data.DataSource.ExecuteQuery(sqlString);

            //Excel License从SolraDex.ezWeb.Constant.AppPath 文件夹获得
            Aspose.Cells.License License = new Aspose.Cells.License();
            if (File.Exists(SolraDex.ezWeb.Constant.AppPath + "\\bin\\cellLic.lic"))
                License.SetLicense(SolraDex.ezWeb.Constant.AppPath + "\\bin\\cellLic.lic");
            else if (File.Exists(SolraDex.ezWeb.Constant.AppPath + "\\modules\\report\\bin\\cellLic.lic"))
                License.SetLicense(SolraDex.ezWeb.Constant.AppPath + "\\modules\\report\\" + "\\bin\\cellLic.lic");


            Aspose.Cells.Workbook tempWorkbook = new Aspose.Cells.Workbook();
            tempWorkbook.Open(oldfile);

            // The data goes into a new second sheet, index 1, while sheet 0 is the copied
            // template.
            tempWorkbook.Worksheets.Add();

            Aspose.Cells.Worksheet sheet2 = tempWorkbook.Worksheets[1];
            Aspose.Cells.Cells cells = sheet2.Cells;
            // The first k columns (OutputColumns) stay visible and every column after them is
            // hidden.
            sheet2.Cells.ImportDataTable(Dataset, true, "A1");
            for (int i = k; i <= int.Parse(cells.MaxColumn.ToString()); i++)
            {
                cells.HideColumn(byte.Parse(i.ToString()));
            }
            // Drops the header row that ImportDataTable wrote, so the data starts at row 0.
            cells.DeleteRows(0, 1);
            for (int i = 0; i < cells.MaxDataRow; i++)
            {
                cells.Rows[i].Style.IsTextWrapped = true;
            }

            MingCeStyle.formate(cells.MaxDataRow, k, tempWorkbook);

            // After the template sheet is removed, the data sheet becomes the first and only sheet
            // of its own.
            tempWorkbook.Worksheets.RemoveAt(0);

            string oldfile1 = oldfile;



            filename = Guid.NewGuid() + "";
            oldfile = SolraDex.ezWeb.Constant.AppPath + ReportConstant.TEMP_FILE_PATH + filename + ".xls";
            // The styled result is saved under a second GUID so the first temp copy can be
            // removed.
            tempWorkbook.Save(oldfile);
            if (File.Exists(oldfile1))
            {
                FileInfo fi = new FileInfo(oldfile1);
                // The read-only flag is cleared first, because File.Delete throws on a read-only
                // file.
                if (fi.Attributes.ToString().IndexOf("ReadOnly") != -1)
                    fi.Attributes = FileAttributes.Normal;
                File.Delete(oldfile1);
            }

            // guid and file point to the saved workbook, and PersonList carries the quoted id list
            // used in the query.
            form.Ctx.Put("guid", filename);
            form.Ctx.Put("file", oldfile);
            form.Ctx.Put("PersonList", tmpString);
            return mapping.FindForward("success");
        }
    }
}
