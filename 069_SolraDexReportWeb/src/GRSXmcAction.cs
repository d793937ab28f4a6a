/*
 * Builds a roster workbook from a fixed template. The query joins A54 with A01, B01 and the code
 * tables and filters by year, state, and either one guikou unit or the units mapped to a roleid.
 * The title and header rows are copied from template sheet 0 to sheet 1, and data columns are
 * imported according to the numbers in template row 4. The footer is placed below the data, the
 * template sheet is dropped, and the workbook is saved with its path, data and SQL passed to the
 * "success" forward.
 */
using System;
using System.Web;
using System.Data;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Report.Data;
using Aspose.Cells;

namespace SolraDex.Report.Web
{
    class GRSXmcAction : Action
    {

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            //表格名称
            string templateName = "市委管理党员领导干部报告个人有关事项名册表";

            //生成查询SQL语句，添加查询条件
            string SQL = "SELECT RecordID,A01.A00, A01.A0101 AS [姓名],  A01_P0121_G099.dmcpt+isnull(A01.BJJXA0101,'')  as [单位及工作部门],  dbo.A02_A0215(a01.A00,A01.p0121) as [职务],convert(nvarchar(10),A54.A5401,120) as [报告时间],  dbo.A54_A5407(RecordID) as [报告个人有关事项情况] , A54_BJ106_State.dmcpt as [信息状态],'详细信息' FROM A54    LEFT OUTER JOIN A01  ON A54.A00=A01.A00  LEFT OUTER JOIN B01  ON A01.P0121=B01.B00  LEFT OUTER JOIN G099 A01_P0121_G099 ON A01.P0121=A01_P0121_G099.DMCOD  LEFT OUTER JOIN BJ108  ON B01.BJJXB0101=BJ108.DMCOD  LEFT OUTER JOIN BJ106 A54_BJ106_State ON A54.State=A54_BJ106_State.DMCOD";
            int year;
            // A missing or non-numeric year leaves 0, so the filter becomes BJJXA5410=0.
            int.TryParse(request.QueryString["year"], out year);
            SQL = SQL + " where a54.BJJXA5410=" + year; //查询年份
            // guikou must be present in the query string. An empty value switches to the units
            // listed for roleid in Bap_Role_Data_BJ108.
            if (request.QueryString["guikou"].ToString() != "")
                SQL = SQL + " and  a54.State='" + SqlValue(request.QueryString["state"]) + "' and B01.bjjxb0101 = '" + SqlValue(request.QueryString["guikou"]) + "'";  //查询状态和归口单位
            else
                SQL = SQL + " and  a54.State='" + SqlValue(request.QueryString["state"]) + "' and B01.bjjxb0101 in (select  bj108code from Bap_Role_Data_BJ108 where roleid='" + SqlValue(request.QueryString["roleid"]) + "')";  //查询状态和归口单位
            // Rows are ordered by unit-category order, then unit order, then the person's own
            // order.
            SQL += "  order by BJ108.INPFRQ,A01_P0121_G099.INPFRQ,A01.porder";  //排序
            DataTable dt = DataSource.ExecuteQuery(SQL);
            
            //注册Excel插件
            License cellLic = new License();
            if (System.IO.File.Exists(Constant.AppPath + "\\bin\\cellLic.lic")) cellLic.SetLicense(Constant.AppPath + "\\bin\\cellLic.lic");
            else if (System.IO.File.Exists(Constant.AppPath + "\\modules\\report\\bin\\cellLic.lic")) cellLic.SetLicense(Constant.AppPath + "\\modules\\report\\\\bin\\cellLic.lic");
            Workbook swb = new Workbook();
            string outputGuid = Guid.NewGuid().ToString();//报表文件名
            string outFile = Constant.AppPath + ReportConstant.TEMP_FILE_PATH + outputGuid + ".xls";
            string templateFile = Constant.AppPath + "modules\\report\\doc\\OutputTemplate\\" + templateName + ".xls";
            //打开报表模板
            swb.Open(templateFile);
            Worksheet worksheet = swb.Worksheets[1];
            Worksheet tempsheet = swb.Worksheets[0];
            Aspose.Cells.Cells mcells = worksheet.Cells;
            Aspose.Cells.Cells tempcells = tempsheet.Cells;
            // With isVertical false the range spans whole rows, so row 1 (the title) and later row
            // 3 (the header) are copied from the template.
            Range mrange = mcells.CreateRange(1, 1, false);
            Range temprange = tempcells.CreateRange(1, 1, false);
            mrange.Copy(temprange);//绘制表标题
            Range mrange1 = mcells.CreateRange(3, 1, false);
            Range temprange1 = tempcells.CreateRange(3, 1, false);
            mrange1.Copy(temprange1);//绘制表头
            // Only the first four columns are formatted and filled, even though the query returns
            // more fields.
            for (int i = 0; i < 4; i++)
            {                
                mcells[3,i].Style.IsTextWrapped = false;
                worksheet.AutoFitRow(3);
                worksheet.Cells.SetColumnWidth(i, tempsheet.Cells.GetColumnWidth(i));
            }
            for (int i = 0; i < 4; i++)
            {
                int colorder = -1;
                if (tempcells[4, i].Value != null)
                    colorder = int.Parse(tempcells[4, i].Value.ToString());
                if (colorder >= 0)
                {
                    // Data starts at row 4, the same row that holds the markers in the template.
                    worksheet.Cells.ImportDataColumn(dt, false, 4, i, colorder, false);
                }
                for (int k = 4; k < dt.Rows.Count+4; k++)
                {
                    // Each data cell takes the template's row-4 style, then forces wrapping and
                    // vertical centering.
                    mcells[k, i].Style.Copy(tempcells[4, i].Style);
                    mcells[k, i].Style.IsTextWrapped = true;
                    mcells[k, i].Style.VerticalAlignment = TextAlignmentType.Center;
                }
            }
            for (int k = 4; k < dt.Rows.Count+4; k++)
            {
                    worksheet.AutoFitRow(k);
            }
            // The footer comes from template row 5 and lands at row Count+5, one blank row after
            // the data. For example, 10 rows fill rows 4–13 and the footer goes at row 15.
            Range mrange2 = mcells.CreateRange((dt.Rows.Count + 5), 1, false);
            Range temprange2 = tempcells.CreateRange(5, 1, false);
            mrange2.Copy(temprange2);//绘制表尾
            // The template sheet is removed only after all copies, so the output holds just the
            // filled sheet.
            swb.Worksheets.RemoveAt(0);
            swb.Save(outFile);
            form.Ctx.Put("guid", outputGuid);
            form.Ctx.Put("file", outFile);
            form.Ctx.Put("dt", dt);
            form.Ctx.Put("sql", SQL);
            return mapping.FindForward("success");
        }

        /// <summary>
        /// Turns null into "" and doubles single quotes; for example, O'Neil becomes O''Neil.
        /// </summary>
        private static string SqlValue(string value)
        {
            return ("" + value).Replace("'", "''");
        }
    }

}
