/*
 * Writes every table of a DataSet to its own worksheet in a new Excel workbook and saves it to the
 * given path. Each sheet is named after its table and receives the table with column names in row
 * 0. Each header is then translated from a few known field names to Chinese labels, and the label
 * decides width and alignment. Header cells get bold 黑体 with a bottom border, body rows get 宋体 10
 * with wrapping, and each sheet is set to landscape.
 */
using System;
using System.Web;
using System.Data;
using System.IO;
using SolraDex.Framework;
using SolraDex.ezWeb.Controller;
using SolraDex.Report.Data;
using Aspose.Cells;
using System.Drawing;

namespace SolraDex.Report.Web.Controller
{
    class DataSetToExcel
    {

        /// <summary>
        /// Table i goes to sheet i. The new workbook's default sheet takes table 0 and one sheet is
        /// added per later table, so an empty DataSet saves a workbook with only the default sheet.
        /// </summary>
        public void ImportDataSet(DataSet ds, string strPath)
        {
            Workbook book = null;
            int SheetCount = 0;
            DataTable dt = null;
            Worksheet worksheet = null;
            int tmpRowIndex = 0;

            Aspose.Cells.License lics = new Aspose.Cells.License();
            if (File.Exists(ezWeb.Constant.AppPath + "\\bin\\cellLic.lic"))
                lics.SetLicense(ezWeb.Constant.AppPath + "\\bin\\cellLic.lic");
            else if (File.Exists(ezWeb.Constant.AppPath + "\\modules\\report\\bin\\cellLic.lic"))
                lics.SetLicense(ezWeb.Constant.AppPath + "\\modules\\report\\\\bin\\cellLic.lic");
            book = new Workbook();
            //设置工作薄的字体样式
            book.DefaultStyle.Font.Size = (10);
            book.DefaultStyle.Font.Name = ("宋体");
            //获取数据表数
            SheetCount = ds.Tables.Count;

            tmpRowIndex = 0;

            while (tmpRowIndex <= SheetCount - 1)
            {
                //如果不是第一张表则增加新的Sheet
                if (tmpRowIndex != 0)
                {
                    book.Worksheets.Add();
                }

                dt = ds.Tables[tmpRowIndex];
                worksheet = book.Worksheets[tmpRowIndex];
                worksheet.Name = (dt.TableName);
                //将表中数据转存入新的工作簿
                worksheet.Cells.ImportDataTable(dt, true, "A1");//从第一行开始导入数据
                int MaxRowIndex = 0;
                int tmpColIndex = 0;
                Cell tmpCell;
                string tmpColname;
                string tmpColcn;
                // Walks every used column; the cell in row 0 holds the column name written by
                // ImportDataTable.
                for (tmpColIndex = 0; tmpColIndex <= int.Parse(worksheet.Cells.MaxColumn.ToString()); tmpColIndex++)
                {
                    tmpCell = worksheet.Cells[0, tmpColIndex];
                    tmpColname = tmpCell.Value + "";
                    tmpColcn = "";

                    // Only these five field names are translated. Any other name, including one
                    // already in Chinese, goes unchanged into the label checks below.
                    switch (tmpColname)
                    {
                        case "name":
                            tmpColcn = ("姓名");
                            break;
                        case "dmcpt":
                            tmpColcn = ("处室");
                            break;
                        case "part":
                            tmpColcn = ("单位");
                            break;
                        case "job":
                            tmpColcn = ("职务");
                            break;
                        case "errdsc":
                            tmpColcn = ("错误描述");
                            break;
                        default:
                            tmpColcn = tmpColname;
                            break;
                    }

                    worksheet.Cells.Columns[(byte)tmpColIndex].Style.IsTextWrapped = true;
                    worksheet.Cells.Columns[(byte)tmpColIndex].Style.VerticalAlignment = TextAlignmentType.Top;
                    worksheet.Cells.Columns[(byte)tmpColIndex].Style.HorizontalAlignment = TextAlignmentType.Left;
                    //表体列宽自适应
                    if (tmpColcn == ("姓名"))
                    {
                        // Known labels get a fixed pixel width and may be rewritten with a
                        // full-width space or a line break to fit the narrow column. The checks
                        // run in order, and the first match wins.
                        tmpColcn = "姓　名";
                        worksheet.Cells.SetColumnWidthPixel(tmpColIndex, 56);
                        worksheet.Cells.Columns[(byte)tmpColIndex].Style.HorizontalAlignment = TextAlignmentType.Center;
                    }
                    else if (tmpColcn.Contains("职务") && !tmpColcn.Contains("专业技术"))
                    {
                        // 专业技术职务 contains 职务 but is excluded here, so it reaches its own branch
                        // with a 75-pixel width.
                        worksheet.Cells.SetColumnWidthPixel(tmpColIndex, 109);
                    }
                    else if (tmpColcn == ("出生年月"))
                    {
                        // 出生年月 is matched before the generic 年月 branch, so it gets a fixed width
                        // rather than an auto-fit.
                        worksheet.Cells.SetColumnWidthPixel(tmpColIndex, 64);
                        worksheet.Cells.Columns[(byte)tmpColIndex].Style.HorizontalAlignment = TextAlignmentType.Center;
                    }
                    else if (tmpColcn.Replace(" ", "") == ("籍贯"))
                    {
                        // A label that equals 籍贯 once its spaces are removed is written back in
                        // the compact form.
                        tmpColcn = "籍贯";
                        worksheet.Cells.SetColumnWidthPixel(tmpColIndex, 41);
                    }
                    else if (tmpColcn == ("文化程度"))
                    {
                        tmpColcn = "文化\r\n程度";
                        worksheet.Cells.SetColumnWidthPixel(tmpColIndex, 81);
                    }
                    else if (tmpColcn == ("毕业院校及专业"))
                    {
                        tmpColcn = "毕业院校\r\n及专业";
                        // Only this column's width is set in character units rather than pixels.
                        worksheet.Cells.SetColumnWidth(tmpColIndex, 9.5);
                        worksheet.Cells.Columns[(byte)tmpColIndex].Style.HorizontalAlignment = TextAlignmentType.Left;
                    }
                    else if (tmpColcn == ("专业技术职务"))
                    {
                        tmpColcn = "专业技术\r\n职务";
                        worksheet.Cells.SetColumnWidthPixel(tmpColIndex, 75);
                    }
                    else if (tmpColcn == ("入党时间"))
                    {
                        tmpColcn = "入党\r\n时间";
                        worksheet.Cells.SetColumnWidthPixel(tmpColIndex, 63);
                        worksheet.Cells.Columns[(byte)tmpColIndex].Style.HorizontalAlignment = TextAlignmentType.Center;
                    }
                    else if (tmpColcn == ("参加工作时间"))
                    {
                        tmpColcn = "参加工\r\n作时间";
                        worksheet.Cells.SetColumnWidthPixel(tmpColIndex, 64);
                        worksheet.Cells.Columns[(byte)tmpColIndex].Style.HorizontalAlignment = TextAlignmentType.Center;
                    }
                    else if (tmpColcn == ("任现职时间"))
                    {
                        tmpColcn = "任现职\r\n时间";
                        worksheet.Cells.SetColumnWidthPixel(tmpColIndex, 66);
                        worksheet.Cells.Columns[(byte)tmpColIndex].Style.HorizontalAlignment = TextAlignmentType.Center;
                    }
                    else if (tmpColcn == ("任现职级时间") || tmpColcn == ("任现级时间"))
                    {
                        tmpColcn = "任现职\r\n级时间";
                        worksheet.Cells.SetColumnWidthPixel(tmpColIndex, 66);
                        worksheet.Cells.Columns[(byte)tmpColIndex].Style.HorizontalAlignment = TextAlignmentType.Center;
                    }
                    else if (tmpColcn == ("备注"))
                    {
                        tmpColcn = "备　　注";
                        worksheet.Cells.SetColumnWidthPixel(tmpColIndex, 133);
                    }
                    else if (tmpColcn == "年龄" || tmpColcn == "性别" || tmpColcn == "民族" || tmpColcn.EndsWith("年月") || tmpColcn.EndsWith("时间") || tmpColcn.EndsWith("日期"))
                    {
                        // Remaining short or date-like labels are centered and auto-fitted; any
                        // other label is only auto-fitted.
                        worksheet.Cells.Columns[(byte)tmpColIndex].Style.HorizontalAlignment = TextAlignmentType.Center;
                        worksheet.AutoFitColumn(tmpColIndex);
                    }
                    else
                    {
                        worksheet.AutoFitColumn(tmpColIndex);
                    }

                    //修改表头样式
                    tmpCell.PutValue(tmpColcn);
                    // The translated label has already replaced the field name in row 0; these
                    // styles apply to that header cell only.
                    tmpCell.Style.Font.Size = (10);
                    tmpCell.Style.Font.Name = ("黑体");
                    tmpCell.Style.Font.IsBold = (true);
                    tmpCell.Style.HorizontalAlignment = TextAlignmentType.Center;
                    tmpCell.Style.VerticalAlignment = TextAlignmentType.Top;
                    tmpCell.Style.IsTextWrapped = true;
                    tmpCell.Style.Borders[BorderType.BottomBorder].LineStyle = CellBorderType.Thin;
                }

                // The header row is auto-fitted across all columns and then made 8 pixels taller.
                worksheet.AutoFitRow(0, byte.Parse("0"), byte.Parse(worksheet.Cells.Columns.Count.ToString()));
                worksheet.Cells.SetRowHeightPixel(0, worksheet.Cells.GetRowHeightPixel(0) + 8);

                //设置表内容的样式
                MaxRowIndex = dt.Rows.Count;
                // Data starts at row 1 because row 0 holds headers, so rows 1 through the table's
                // row count are styled and auto-fitted one at a time.
                for (int i = 1; i <= MaxRowIndex; i++)
                {
                    worksheet.Cells.Rows[i].Style.Font.Name = "宋体";
                    worksheet.Cells.Rows[i].Style.Font.Size = 10;
                    worksheet.Cells.Rows[i].Style.IsTextWrapped = true;
                    worksheet.AutoFitRow(i, byte.Parse("0"), byte.Parse(worksheet.Cells.Columns.Count.ToString()));
                }

                //设置页面方向
                worksheet.PageSetup.Orientation = PageOrientationType.Landscape;

                tmpRowIndex = tmpRowIndex + 1;
            }

            // The workbook is written once, after every table has been added.
            book.Save(strPath);
        }
    }
}
