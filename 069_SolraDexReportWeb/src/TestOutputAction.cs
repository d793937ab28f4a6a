/*
 * Produces the half-year income register workbook for a requested year and half-year. A fixed
 * query joins BJJA31 to A01, B01 and code tables, and its rows are laid into sheet 1 of the
 * template from the OutputTemplate folder, with sheet 0 as the pattern. Sheet 0 supplies a title
 * row with $year/$halfyear placeholders and the header row. Its row 3 maps each of the 12 output
 * columns to a source column, and its row 4 holds the summary pattern.
 */
using System;
using System.Web;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;
using SolraDex.Report.Data;
using System.Data.SqlClient;
using System.Data;
using System.Xml.XPath;
using Aspose.Cells;

namespace SolraDex.Report.Web
{
    class TestOutputAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string templateName = "半年收入申报名册表";
            string year = request["year"].ToString();
            string halfyear = request["halfyear"].ToString();
            //取得数据
            SqlConnection myConnection1 = new SqlConnection(ReportConstant.DATASOURCE_CONNECTION);

            string sql = "SELECT RecordID,A01.A00, A01_P0121_G099.dmcpt as [单位], B01_B0131_ZB04.dmcpt as [单位性质],A01.A0101 AS [姓名],dbo.A02_A0215(a01.A00,A01.p0121) as [职务],A01_A0119_ZB09.dmcpt as [职级],BJJA31.BJJA3101 as [申报年度],BJJA31_BJJA3102_BJ051.dmcpt as [申报半年度],BJJA31.BJJA3103 as [工资收入],BJJA31.BJJA3104 as [各类奖金补贴等收入],BJJA31.BJJA3105 as [劳务所得收入],BJJA31.BJJA3106 as [企事业单位人员经营所得收入],BJJA31.BJJA3107 as [半年总收入],BJJA31.BJJA3108 as [全年总收入],BJJA31.BJJA3109 as [说明],BJJA31_BJ106_State.dmcpt as [信息状态] FROM  BJJA31 LEFT OUTER JOIN A01  ON BJJA31.A00=A01.A00 LEFT OUTER JOIN B01  ON A01.P0121=B01.B00 LEFT OUTER JOIN G099 A01_P0121_G099 ON A01.P0121=A01_P0121_G099.DMCOD LEFT OUTER JOIN ZB09 A01_A0119_ZB09 ON A01.A0119=A01_A0119_ZB09.DMCOD LEFT OUTER JOIN BJ051 BJJA31_BJJA3102_BJ051 ON BJJA31.BJJA3102=BJJA31_BJJA3102_BJ051.DMCOD LEFT OUTER JOIN BJ106 BJJA31_BJ106_State ON BJJA31.State=BJJA31_BJ106_State.DMCOD LEFT OUTER JOIN ZB04 B01_B0131_ZB04 ON B01.B0131=B01_B0131_ZB04.DMCOD";
            // The half-year is compared with the code table's display text dmcpt, not its code;
            // both values are bound as parameters.
            sql = sql + " where BJJA31.BJJA3101=@year and BJJA31_BJJA3102_BJ051.dmcpt = @halfyear";

            SqlDataAdapter myCommand1 = new SqlDataAdapter(sql, myConnection1);
            myCommand1.SelectCommand.Parameters.AddWithValue("@year", year);
            myCommand1.SelectCommand.Parameters.AddWithValue("@halfyear", halfyear);
            DataSet myDataSet1 = new DataSet();

            myCommand1.Fill(myDataSet1, "Info");


            DataTable dataDT = myDataSet1.Tables["Info"];
            //设置输出文件
            Workbook workbook = new Workbook();
            String outputfileName = Constant.AppPath + "modules\\report\\doc\\" + templateName + ".xls";
            String templateFileName = Constant.AppPath + "modules\\report\\doc\\OutputTemplate\\" + templateName + ".xls";
            workbook.Open(templateFileName);
            // The template must have at least two sheets: sheet 1 receives the output and sheet 0
            // supplies the patterns.
            Aspose.Cells.Worksheet w1 = workbook.Worksheets[1];
            Aspose.Cells.Worksheet w2 = workbook.Worksheets[0];
            Cells c1 = w1.Cells;
            Cells c2 = w2.Cells;
            Aspose.Cells.Range r1 = c1.CreateRange(0, 1, false);
            Aspose.Cells.Range r2 = c2.CreateRange(0, 1, false);
            r1.Copy(r2);

            //标题的设置
            string titleContent = "";
            // Only the first 12 columns of the title row are scanned for placeholders.
            for (int i = 0; i < 12; i++)
            {

                if (c1[0,i].Value != null)
                {
                    titleContent = c1[0,i].StringValue; //取值
                    if (titleContent.IndexOf("$year") >= 0) //判断标题第i列是否有年度
                        titleContent = titleContent.Replace("$year", year);
                    if (titleContent.IndexOf("$halfyear") >= 0) //判断标题第i列是否有半年度
                        titleContent = titleContent.Replace("$halfyear", halfyear);
                    c1[0, i].PutValue(titleContent);//重新设置

                }
            }


            //设置表头
            Aspose.Cells.Range r3 = c1.CreateRange(2, 1, false);
            Aspose.Cells.Range r4 = c2.CreateRange(2, 1, false);
            r3.Copy(r4);
            //设置自动换行
            for (int i = 0; i < 12; i++)
            {
                c1[2, i].Style.IsTextWrapped = true;

            }

            //选定输出的列

            //设置为严格输出

            for (int i = 0; i < 12; i++)
            {
                // Row 3 of sheet 0 gives, for each output column, the index of the DataTable
                // column to show. For example, 4 selects [姓名]. An empty cell leaves the column
                // blank, and a non-numeric value throws.
                int orignalcolumn = -1;//列初值为-1
                if (c2[3, i].Value != null)
                    orignalcolumn = int.Parse(c2[3, i].Value.ToString()); //获得指定位置上的值，代表原有要输出的列   
                if (orignalcolumn >= 0)

                {
                    //设置为严格输出，显示所有
                    w1.Cells.ImportDataColumn(dataDT, false, 3, i, orignalcolumn, false);


                }
                //设置大小正好
                for (int j = 3; j < dataDT.Rows.Count + 3; j++)
                {
                    c1[j, i].Style.Copy(c2[3, i].Style);
                    c1[j, i].Style.IsTextWrapped = true;//自动换行
                    w1.AutoFitRow(j);
                }
            }
            //设置年度的汇总行
            Aspose.Cells.Range r5 = c1.CreateRange(dataDT.Rows.Count + 3, 1, false);
            Aspose.Cells.Range r6 = c2.CreateRange(4, 1, false);
            r5.Copy(r6);
            for (int i = 0; i < 12; i++)
            {
                if (c1[dataDT.Rows.Count + 3, i].StringValue != null)
                {
                    // Cells containing "$" become formulas: "#" is replaced by the summary row
                    // index and "$" by "=". With 10 data rows (rows 4 to 13), "$SUM(J4:J#)"
                    // becomes "=SUM(J4:J13)".
                    if (c1[dataDT.Rows.Count + 3, i].StringValue.IndexOf("$") >= 0)
                    {
                        string cellFormula = c1[dataDT.Rows.Count + 3, i].StringValue;

                        string ss = (dataDT.Rows.Count + 3).ToString();
                        cellFormula = cellFormula.Replace("#", ss);
                        cellFormula = cellFormula.Replace("$", "=");
                        c1[dataDT.Rows.Count + 3, i].Formula = cellFormula;
                    }
                }

            }
            // Formulas are calculated before saving so their results are stored in the file.
            workbook.CalculateFormula();
            workbook.Save(outputfileName);
            form.Ctx.Put("templateName", templateName);
            form.Ctx.Put("year", year);
            form.Ctx.Put("halfyear", halfyear);
            return mapping.FindForward("success");
        }
    }
}
