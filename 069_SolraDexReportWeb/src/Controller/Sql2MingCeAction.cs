/*
 * Builds an Excel income report from a SQL query and an .xls template, then saves it under a new
 * GUID name in the temp folder. Execute runs the query, fills sheet 1 of the template using the
 * markers on sheet 0, and sets up a totals row with formulas. It then recalculates the workbook,
 * removes the marker sheet and hands the guid, file path, DataTable and SQL to the view context.
 */
using System;
using System.Linq;
using System.Data;


using Aspose.Cells;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;



using SolraDex.Report.Data;
using NVelocity.Context;

using System.Web;


namespace SolraDex.Report.Web.Controller
{
    internal class Sql2MingCeAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Reads year, halfyear and all query-string keys from the request, and an optional SQL
        /// override from form.Ctx; always returns the "success" forward.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string templatePath = "sr";
            string year = request["year"];
            string halfyear = request["halfyear"];
            // The codes 1 and 2 become the half-year words that are later put in front of the
            // title; any other value stays as it is.
            if (halfyear == "1") halfyear = "上半年";
            if (halfyear == "2") halfyear = "下半年";

            string sql = "select bjja31.recordid as [RecordID],bjja31.a00 as [A00],jb001.dmcpt as [信息状态],a01.a0101 as [姓名],zb02.dmcpt as [单位],zb04.dmcpt as [单位性质],dbo.A02_A0215(a01.a00,a01.bjxa0116)as [职务],zb09.dmcpt as [职级],bjja31.bjja3103 as [工资],bjja31.bjja3104 as [各类奖金补贴],bjja31.bjja3105 as [劳务所得],bjja31.bjja3106 as [经营所得],bjja31.bjja3107 as [半年收入],bjja31.bjja3108 as [全年总收入],bjja31.bjja3101 as [申报年度],bj526.dmcpt as [申报半年度],BJJA31.BJJA3109 as [说明],a01.bjxa0115 from bjja31 left outer join a01 on bjja31.a00=a01.a00 inner join (select A00 from a01   inner join( select e.b00,a.bjxb0101 from b01 a    inner join  s_systemid_B01_r as e on E.B00 = a.B00 and e.systemid='1013' and e.Nodeid='5d877897-fd3e-44ac-9096-d3fa9a948ca7'  left join (   select b00,RightValue from bap_role_b01_r      where RoleID in (select Role_ID from Bap_User_Role      where user_id ='cd6f5072-fcab-4210-a80a-d2efd03215a7')    and b00 not in (select b00 from Bap_User_B01_R      where UserID = 'cd6f5072-fcab-4210-a80a-d2efd03215a7')    union     select b00,RightValue from Bap_User_B01_R      where UserID = 'cd6f5072-fcab-4210-a80a-d2efd03215a7' and rightvalue > 0    ) as m on a.b00 = m.b00    where e.systemid='1013' and e.Nodeid='5d877897-fd3e-44ac-9096-d3fa9a948ca7'  and m.RightValue > 0) M on a01.bjxa0116=M.B00) as p on p.a00=a01.a00 left outer join b01 on a01.bjxa0116=b01.b00 left outer join zb02 on a01.bjxa0116=zb02.dmcod left outer join bj108 on bj108.dmcod=b01.bjxb0101 and bj108.nodeid='5d877897-fd3e-44ac-9096-d3fa9a948ca7' left outer join a05 on a01.a00= a05.a00  and   a05.bjxa0501 = '1'  and  a05.a0599=1 left outer join zb09 on a05.A0501B=zb09.dmcod left outer join bj526 on bjja31.bjja3102= bj526.dmcod left outer join jb001 on bjja31.State=jb001.dmcod left outer join zb04 on b01.b0131=zb04.dmcod  where isnull(bjja31.bjja3101,'') like '%2007%' and isnull(bj526.dmcpt,'') like '%上半年%' and bjja31.state like '%2%' and isnull(bj108.dmcpt,'') like '%%' and zb02.dmcpt like '%%' and (a01.a0101 like '%%' or a01.a0102 like '%%' ) order by state,bj108.inpfrq,zb02.inpfrq,a01.bjxa0115";

            // A "SQL" entry in the form context replaces the built-in query completely.
            if (form.Ctx.Get("SQL") != null)
                sql = form.Ctx.Get("SQL").ToString();

            System.Data.DataTable dt = SolraDex.Report.Data.DataSource.ExecuteQuery(sql);

            License xlsLicense = new License();

            // The license file is looked for in two places in turn; if neither exists, no license
            // is set.
            if (System.IO.File.Exists(SolraDex.ezWeb.Constant.AppPath + "\\bin\\cellLic.lic"))
                xlsLicense.SetLicense(SolraDex.ezWeb.Constant.AppPath + "\\bin\\cellLic.lic");
            else if (System.IO.File.Exists(SolraDex.ezWeb.Constant.AppPath + "\\modules\\report\\bin\\cellLic.lic"))
                xlsLicense.SetLicense(SolraDex.ezWeb.Constant.AppPath + "\\modules\\report\\\\bin\\cellLic.lic");

            // The guid names the output file and is also returned to the caller, so they can find
            // the file again.
            string guid = System.Guid.NewGuid().ToString();

            string file = SolraDex.ezWeb.Constant.AppPath + ReportConstant.TEMP_FILE_PATH + guid + ".xls";
            string templateRealPath = SolraDex.ezWeb.Constant.AppPath + "modules\\report\\doc\\OutputTemplate\\" + templatePath + ".xls";

            Workbook workbook = new Workbook();
            workbook.Open(templateRealPath);

            // Sheet 0 holds the header, the column markers and the totals template, and sheet 1 is
            // filled and kept; sheet 0 is removed before saving.
            Worksheet WorksheetModel = workbook.Worksheets[1];
            Worksheet WorksheetCopy = workbook.Worksheets[0];
            Cells CellsModel = WorksheetModel.Cells;
            Cells CellsCopy = WorksheetCopy.Cells;

            //数据表标题
            string captainString = CellsCopy[0, 3].Value.ToString();
            // The half-year goes in front of the title first, then the year in front of that, so
            // year 2007 and halfyear 1 give "2007年上半年" followed by the original title.
            if (halfyear != "")
                CellsCopy[0, 3].PutValue(halfyear + captainString);
            //数据表标题

            //复制表头
            captainString = CellsCopy[0, 3].Value.ToString();
            if (year != "")
                CellsCopy[0, 3].PutValue(year + "年" + captainString);

            // Range.Copy copies from the argument into the calling range, so row 0 of sheet 0 is
            // written over row 0 of sheet 1.
            Aspose.Cells.Range rangeOfModelHeader = CellsModel.CreateRange(0, 1, false);
            Aspose.Cells.Range rangeOfCopyHeader = CellsCopy.CreateRange(0, 1, false);
            rangeOfModelHeader.Copy(rangeOfCopyHeader);
            //复制表头

            //赋表头值
            foreach (string key in request.QueryString)
            {
                // Each query-string key k replaces the text "$k" on the output sheet, so header
                // cells can show request values.
                WorksheetModel.Replace("$" + key, request.QueryString[key]);
            }
            //赋表头值

            //复制表样表头
            Aspose.Cells.Range rangeOfModeTableHeader = CellsModel.CreateRange(2, 1, false);
            Aspose.Cells.Range rangeOfCopyTableHeader = CellsCopy.CreateRange(2, 1, false);
            rangeOfModeTableHeader.Copy(rangeOfCopyTableHeader);
            //复制表样表头
            for (int i = 0; i < 12; i++)
            {
                CellsModel[2, i].Style.IsTextWrapped = true;//单元格内容自动换行
            }

            for (int i = 0; i < 12; i++)
            {
                // Row 3 of sheet 0 gives one marker for each of columns 0 to 11: "$order" for
                // running numbers, or a number that picks a DataTable column; an empty cell
                // imports nothing, but the cells are still styled.
                int columnIndex = -1;
                if (CellsCopy[3, i].Value != null)
                {
                    if (CellsCopy[3, i].Value.ToString() == "$order")
                    {
                        columnIndex = -1;
                        for (int j = 3; j < dt.Rows.Count + 3; j++)
                        {
                            // Rows 3 onward get 1, 2, 3 and so on, one per data row.
                            CellsModel[j, i].PutValue(j - 2);
                        }
                    }
                    else
                        int.TryParse(CellsCopy[3, i].Value.ToString(), out columnIndex);
                }
                if (columnIndex >= 0)
                {
                    // Writes DataTable column columnIndex down output column i, starting at row 3.
                    WorksheetModel.Cells.ImportDataColumn(dt, false, 3, i, columnIndex, false);
                }
                // Each data cell takes the style of its marker cell, and then each row's height is
                // fitted to the wrapped text.
                for (int j = 3; j < dt.Rows.Count + 3; j++)
                {
                    CellsModel[j, i].Style.Copy(CellsCopy[3, i].Style);
                    CellsModel[j, i].Style.IsTextWrapped = true;//单元格内容自动换行
                    WorksheetModel.AutoFitRow(j);
                }

            }

            //处理合计行
            Aspose.Cells.Range rangeOfModelCountRow = CellsModel.CreateRange(dt.Rows.Count + 3, 12, false);
            // Row 4 of sheet 0 is the totals template, placed just below the last data row at row
            // Count+3.
            Aspose.Cells.Range rangeOfCopyCountRow = CellsCopy.CreateRange(4, 12, false);
            rangeOfModelCountRow.Copy(rangeOfCopyCountRow);

            for (int i = 0; i < 12; i++)
            {
                if (CellsModel[dt.Rows.Count + 3, i].StringValue != null)
                {
                    if (CellsModel[dt.Rows.Count + 3, i].StringValue.IndexOf("$") >= 0)
                    {
                        // With no data rows there is nothing to add up, so each formula cell just
                        // shows "0".
                        if (dt.Rows.Count == 0)
                        {
                            CellsModel[dt.Rows.Count + 3, i].PutValue("0");
                        }
                        else
                        {
                            string value_Formula = CellsModel[dt.Rows.Count + 3, i].StringValue;
                            string rowindex = dt.Rows.Count + 3 + "";
                            // "#" becomes the 1-based row number of the last data row, and "$"
                            // becomes "=". With 5 rows, "$SUM(G4:G#)" turns into "=SUM(G4:G8)",
                            // because 0-based rows 3 to 7 are Excel rows 4 to 8.
                            value_Formula = value_Formula.Replace("#", rowindex);
                            value_Formula = value_Formula.Replace("$", "=");

                            CellsModel[dt.Rows.Count + 3, i].Formula = value_Formula;

                            for (int j = 0; j < dt.Rows.Count + 1; j++)
                            {
                                // Sets the two-decimal format on this column and on columns 6 to
                                // 9, for every data row and the totals row.
                                CellsModel[j + 3, i].Style.Custom = "0.00";
                                CellsModel[j + 3, 6].Style.Custom = "0.00";
                                CellsModel[j + 3, 7].Style.Custom = "0.00";
                                CellsModel[j + 3, 8].Style.Custom = "0.00";
                                CellsModel[j + 3, 9].Style.Custom = "0.00";
                            }
                        }
                    }
                }
            }

            //处理合计行
            workbook.CalculateFormula();
            // The formulas are worked out before the marker sheet is removed, and then the
            // workbook is saved to the temp path.
            workbook.Worksheets.RemoveAt(0);
            workbook.Save(file);

            // These context entries are how the next step gets the generated file and the data
            // behind it.
            form.Ctx.Put("guid", guid);//返回一个guid
            form.Ctx.Put("file", file); // 返回一个文件
            form.Ctx.Put("dt", dt);  //返回一个数据
            form.Ctx.Put("sql", sql); //返回一个SQL语句
            return mapping.FindForward("success");
        }
    }
}
