/*
 * Lays out a roster on sheet 1 of a workbook whose sheet 0 is the template. Visible data sits in
 * columns 0 to Columns - 1 and the grouping unit in column Columns. Template row 1 supplies the
 * column headings and their style, and template row 0 supplies the style of unit subtitles. The
 * three-argument formate picks the grouped or ungrouped layout. Both layouts walk the data rows
 * summing heights; when a page fills or the unit changes, they insert heading rows through
 * addPage_Title (and addSub_Title) plus a page break. The six-argument formate instead inserts a
 * single heading row that repeats on each printed page.
 */
using System;
using Aspose.Cells;
using System.Drawing;

namespace SolraDex.Report.Web.Controller
{
    class MingCeStyle
    {
        /// <summary>
        /// 是否有分组
        /// </summary>
        /// <param name="rows"></param>
        /// <param name="Columns"></param>
        /// <param name="workbook"></param>
        public static void formate(int rows, int Columns, Workbook workbook)
        {
            //sheet1输出，sheet2溶解后，sheet3为生成的附加说明
            Worksheet sheet = workbook.Worksheets[1];
            Worksheet sheet2 = workbook.Worksheets[0];
            Cells cells = sheet.Cells;
            Cells cells2 = sheet2.Cells;
            // An empty A1 on the template sheet selects the ungrouped layout; any text there
            // selects grouping by the unit column.
            if (cells2[0, 0].Value == null || cells2[0, 0].Value + "" == "")
                NoSubformate(rows, Columns, workbook);
            else
                Subformate(rows, Columns, workbook);
        }
        /// <summary>
        /// 规划数据有分组情况
        /// </summary>
        /// <param name="rows"></param>
        /// <param name="Columns"></param>
        /// <param name="workbook"></param>
        public static void Subformate(int rows, int Columns, Workbook workbook)
        {
            int i = 0;
            int j = 0;
            // Three rows (subtitle, heading and spacer) are inserted above the data below. Data
            // therefore starts at row 3, and rowend moves the last data row index from rows to
            // rows + 3.
            int rowend = 3;
            double totalHeight = 90;
            double totalHeight2 = 0;
            double rowHight=0;
            //sheet为输出sheet，sheet2为附属信息sheet3为输出目录
            Worksheet sheet = workbook.Worksheets[1];
            Worksheet sheet2 = workbook.Worksheets[0];         
            workbook.Worksheets.Add();
            Worksheet sheet3 = workbook.Worksheets[2];
            int Count = 3;
            int k = 1;
            int loadrows = 1;
            //附属信息
            Cells cells = sheet.Cells;
            Cells cells2 = sheet2.Cells;
            // Measures rows 0 and 1 as they are before the heading rows are inserted, and adds 10,
            // to seed the first page's running height.
            sheet.AutoFitRow(0);
            sheet.AutoFitRow(1);
            totalHeight2 += cells.GetRowHeight(0);
            totalHeight2 += cells.GetRowHeight(1);
            totalHeight2 = totalHeight2 + 10;
            string unit = "空单位";
            // An empty unit cell is filled with "空单位", so later comparisons and the ToString call
            // in the page-break branch never see null.
            if (cells[0, Columns].Value!=null && cells[0, Columns].Value+""!="") unit = cells[0, Columns].Value + "";
            else cells[0, Columns].PutValue("空单位");
            // Order matters here. addPage_Title puts the heading at row 0 and a spacer at row 1.
            // addSub_Title then pushes both down and reads the unit from row 3, which is the first
            // data row.
            addPage_Title(0, Columns, workbook);
            addSub_Title(0, Columns, workbook);
            //sheet1的打印信息
            PageSetup tempPageSetup = workbook.Worksheets[1].PageSetup;
            tempPageSetup.Orientation = PageOrientationType.Landscape;
            tempPageSetup.PaperSize = PaperSizeType.PaperA4;
            // Page-height budget that the running height totalHeight2 is compared against.
            totalHeight = 356;

            //sheet3的打印信息
            PageSetup tempPageSetup1 = workbook.Worksheets[2].PageSetup;
            tempPageSetup1.Orientation = PageOrientationType.Landscape;
            tempPageSetup1.PaperSize = PaperSizeType.PaperA4;
            ///////////////输出目录/////////////////
            Cells cell1 = sheet3.Cells;
            #region
           
          
            // Table-of-contents layout, shifted right by loadrows. The title goes in row 0. Each
            // unit gets a row with the unit in columns 1–2, a dotted leader in columns 3–9 and the
            // page number k in column 10.
            cell1.Merge(0, 4 + loadrows, 1, 2);
            cell1[0, 4 + loadrows].PutValue("目   录");
            cell1[0, 4 + loadrows].Style.HorizontalAlignment = TextAlignmentType.Center;
            cell1.Merge(2, loadrows, 1, 2);
            sheet3.Cells[2, loadrows].PutValue(unit);
            cell1.Rows[2].Style.IsTextWrapped = true;
            sheet3.AutoFitRow(2);
            cell1.Merge(2, 2 + loadrows, 1, 7);
            cell1[2, 2 + loadrows].PutValue(".............................................................");
            cell1[2, 9 + loadrows].PutValue(k);
            // Auto-fits every data row with wrapping and adds 5 to its height, before any page
            // breaking measures the heights.
            for (i = 3; i <= rows + rowend; i++)
            {
                //自动换行
                cells.Rows[i].Style.IsTextWrapped = true;
                sheet.AutoFitRow(i);
                cells.SetRowHeight(i, cells.GetRowHeight(i) + 5);
            }
            #endregion
            #region
            // rows + rowend is re-evaluated on every pass, so the loop bound grows as heading rows
            // are inserted.
            for (i = 3; i <= rows + rowend; i++)
            {
                
                string tempUnit = "空单位";
                if (cells[i, Columns].Value!=null && cells[i, Columns].Value+""!="") tempUnit = cells[i, Columns].Value + "";
                else cells[i, Columns].PutValue("空单位");

                ////自动换行//
                cells.Rows[i].Style.IsTextWrapped = true;
                rowHight = cells.GetRowHeight(i);
                totalHeight2 = totalHeight2 + cells.GetRowHeight(i);
                // A row stays on the current page only if the running height is within budget and
                // its unit matches the current unit; otherwise a new page starts.
                if (totalHeight2 <= totalHeight && tempUnit==unit)
                {
                    for (j = 0; j < Columns; j++)
                    {
                        cells[i, j].Style.HorizontalAlignment = TextAlignmentType.Left;
                        cells[i, j].Style.VerticalAlignment = TextAlignmentType.Top;
                        cells[i, j].Style.Font.Size = 10;
                    }
                }                
                else
                {                    
                    // Every new page increments k. A table-of-contents line is added only when the
                    // unit changed, not when a page of the same unit merely overflowed.
                    k=k+1;
                    if (cells[i, Columns].Value.ToString() != unit)
                    {
                        unit = cells[i, Columns].Value.ToString(); //附加目录信息//
                        cell1.Merge(Count, loadrows, 1, 2);
                        cell1[Count, loadrows].PutValue(unit);
                        cell1.Rows[Count].Style.IsTextWrapped = true;
                        sheet3.AutoFitRow(Count);
                        cell1.Merge(Count, 2 + loadrows, 1, 7);
                        cell1[Count, 2 + loadrows].PutValue(".............................................................");
                        cell1[Count, 9 + loadrows].PutValue(k);
                        Count = Count + 1;

                    }
                    #region
                    
                    
                // Inserts subtitle, heading and spacer at i, which moves the current data row to i
                // + 3. rowend grows by 3 so the loop still ends on the last data row.
                addPage_Title(i, Columns, workbook);
                addSub_Title(i, Columns, workbook);
                rowend = rowend + 3;
                sheet.AutoFitRow(i);
                sheet.AutoFitRow(i + 1);
                // The new page's running height starts with the heights of the three inserted
                // rows.
                totalHeight2 = cells.GetRowHeight(i);
                totalHeight2 += cells.GetRowHeight(i + 1);
                totalHeight2 += cells.GetRowHeight(i + 2);
                // Example: a break at i = 20 puts a page break before row 20, and the two
                // increments skip rows 21 and 22. The loop's own i++ then revisits the moved data
                // row at 23, which now fits the reset budget and gets styled.
                sheet.HPageBreaks.Add(i, 1);
                i++;
                i++;
                // &P is the page-number code; it is placed in the footer section at index 1.
                sheet.PageSetup.SetFooter(1, "— " + "&P" + " —");
                #endregion
                }
            }
            #endregion
            sheet.Name = "名册";
            sheet3.Name = "目录";
       }
        public static void NoSubformate(int rows, int Columns, Workbook workbook)
        {

            // Inserts the heading at row 0 and a spacer at row 1, so the data runs from row 2 to
            // rows + 2; hence rowend = 2.
            addPage_Title(0, Columns, workbook);
            int i = 0;
            int j = 0;
            int rowend = 2;

            double totalHeight = 80;
            double totalHeight2 = 0;
            PageSetup tempPageSetup = workbook.Worksheets[1].PageSetup;
            tempPageSetup.Orientation = PageOrientationType.Landscape;
            tempPageSetup.PaperSize = PaperSizeType.PaperA4;
            // Same page-height budget as in Subformate.
            totalHeight = 356;

            //sheet为输出sheet，sheet2为附属信息
            Worksheet sheet = workbook.Worksheets[1];
            Worksheet sheet2 = workbook.Worksheets[0];
            Cells cells = sheet.Cells;
            Cells cells2 = sheet2.Cells;
            for (i = 2; i <= rows + rowend; i++)
            {
                //自动换行
                cells.Rows[i].Style.IsTextWrapped = true;
                sheet.AutoFitRow(i);
            }
            //固定标题的高度//
            sheet.AutoFitRow(0);
            // The running height starts with the heading row plus 10 for the spacer row.
            totalHeight2 += cells.GetRowHeight(0);
            totalHeight2 += 10;
            for (i = 2; i <= rows + rowend; i++)
            {
                //自动换行
                cells.Rows[i].Style.IsTextWrapped = true;
                totalHeight2 += cells.GetRowHeight(i);
                if (totalHeight2 <= totalHeight)
                {
                    sheet.AutoFitRow(i);
                    //设置文字中文显示  左对齐  上对齐
                    for (j = 0; j < Columns; j++)
                    {
                        cells[i, j].Style.HorizontalAlignment = TextAlignmentType.Left;
                        cells[i, j].Style.VerticalAlignment = TextAlignmentType.Top;
                        cells[i, j].Style.Font.Size = 10;
                    }
                }
                else
                {
                    // Inserts heading and spacer at i. i is not advanced here, so the next passes
                    // walk the spacer at i + 1 and then the moved data row at i + 2, each adding
                    // its height to the reset total.
                    addPage_Title(i, Columns, workbook);
                    rowend = rowend + 2;
                    sheet.AutoFitRow(i);
                    totalHeight2 = cells.GetRowHeight(i);
                    totalHeight2 += cells.GetRowHeight(i + 1);
                    sheet.HPageBreaks.Add(i, 1);
                    sheet.PageSetup.SetFooter(1, "— " + "&P" + " —");
                }
            }
            sheet.Name = "名册";
        }

        /// <summary>
        /// Inserts a heading row at CurrentRow, copied from template row 1 (values, style, font
        /// size and bold, centred, with a white solid fill), plus a spacer row below it. Whatever
        /// was at CurrentRow moves down two rows.
        /// </summary>
        public static void addPage_Title(int CurrentRow, int Columns, Workbook workbook)
        {
            Worksheet sheet = workbook.Worksheets[1];
            Worksheet sheet2 = workbook.Worksheets[0];
            Cells cells = sheet.Cells;
            Cells cells2 = sheet2.Cells;
            //插入空白行//
            cells.InsertRow(CurrentRow);
            // The spacer is inserted first and sized 10. The heading is then inserted above it,
            // which pushes the spacer to CurrentRow + 1.
            cells.SetRowHeight(CurrentRow, 10);
            cells.InsertRow(CurrentRow);
            cells.SetRowHeight(CurrentRow, cells2.GetRowHeight(1));
            Range range = cells.CreateRange(CurrentRow, 1, false);
            Range range2 = cells2.CreateRange(1, 1, false);
            range.CopyStyle(range2);
            //添加字段名//
            for (int i = 0; i < Columns; i++)
            {
                cells[CurrentRow, i].PutValue(cells2[1, i].Value);
                cells[CurrentRow, i].Style.ForegroundColor = System.Drawing.Color.White;
                cells[CurrentRow, i].Style.Pattern = BackgroundType.Solid;
            }
            for (int j = 0; j < Columns; j++)
            {
                cells[CurrentRow, j].Style.HorizontalAlignment = TextAlignmentType.Center;
                cells[CurrentRow, j].Style.VerticalAlignment = TextAlignmentType.Center;
                cells[CurrentRow, j].Style.Font.Size = cells2[1, j].Style.Font.Size;
                cells[CurrentRow, j].Style.Font.IsBold = cells2[1, j].Style.Font.IsBold;
            }

        }
        /// <summary>
        /// Inserts one subtitle row at CurrentRow, styled like template row 0 and holding the unit
        /// read from column Columns three rows below. It must follow addPage_Title at the same row,
        /// so that CurrentRow + 3 is the displaced data row.
        /// </summary>
        public static void addSub_Title(int CurrentRow, int Columns, Workbook workbook)
        {
            Worksheet sheet = workbook.Worksheets[1];
            Worksheet sheet2 = workbook.Worksheets[0];
            Cells cells = sheet.Cells;
            Cells cells2 = sheet2.Cells;

            //添加小标题//
            cells.InsertRow(CurrentRow);
            Range range = cells.CreateRange(CurrentRow, 1, false);
            Range range2 = cells2.CreateRange(0, 1, false);
            range.CopyStyle(range2);
            cells[CurrentRow, 0].PutValue(cells[CurrentRow + 3, Columns].Value);
            // Wrapping is switched off so the unit text can run across the empty cells to its
            // right.
            cells[CurrentRow, 0].Style.IsTextWrapped = false;
            cells[CurrentRow, 0].Style.Font.Size = cells2[0, 0].Style.Font.Size;
            cells[CurrentRow, 0].Style.Font.IsBold = cells2[0, 0].Style.Font.IsBold;
            for (int i = 0; i < Columns; i++)
            {
                cells[CurrentRow, i].Style.ForegroundColor = System.Drawing.Color.White;
                cells[CurrentRow, i].Style.Pattern = BackgroundType.Solid;

            }
        }
       
        /// <summary>
        /// 规划数据没有分组
        /// </summary>
        /// <param name="rows"></param>
        /// <param name="Columns"></param>
        /// <param name="workbook"></param>
        /// <param name="SheetNum"></param>
        /// <param name="c_Width"></param>
        /// <param name="c_Place"></param>
        internal static void formate(int rows, int Columns, Workbook workbook, int SheetNum, string c_Width, string c_Place)
        {
            //固定两行标头，唯一一次溶解为两行；
            int i = 2;

            //sheet为输出sheet，sheet2为附属信息
            Worksheet sheet = workbook.Worksheets[SheetNum];
            // Formats sheet SheetNum using the template in sheet 0. A heading row from template
            // row 1 is inserted at row 0 and repeated on every printed page through PrintTitleRows
            // "$1:$1". The first row's unit goes into the page header. c_Width and c_Place give
            // comma-separated column widths and alignments.
            Worksheet sheet2 = workbook.Worksheets[0];
            Worksheet sheet3 = workbook.Worksheets[1];
            Cells cells = sheet.Cells;
            Cells cells2 = sheet2.Cells;
            #region
            string unit = "空单位";
            if (cells[0, Columns].Value!=null && cells[0, Columns].Value + "" != "")
                unit = cells[0, Columns].Value + "";
            else 
                cells[0, Columns].PutValue("空单位");
            // The unit was read before this insert, while row 0 still held the first data row.
            cells.InsertRow(0);
            Range range = cells.CreateRange(0, 1, false);
            Range range2 = cells2.CreateRange(1, 1, false);
            range.CopyStyle(range2);
            int m = 0;
            for (int j = 0; j < Columns; j++)
            {
                cells[m, j].PutValue(cells2[1, j].Value);
                cells[m, j].Style.ForegroundColor = System.Drawing.Color.White;
                cells[m, j].Style.Pattern = BackgroundType.Solid;
            }
            //设置标题文字居中
            for (int j = 0; j < Columns; j++)
            {
                cells[m, j].Style.HorizontalAlignment = TextAlignmentType.Center;
                cells[m, j].Style.VerticalAlignment = TextAlignmentType.Center;
                cells[m, j].Style.Font.Size = cells2[1, j].Style.Font.Size;
                cells[m, j].Style.Font.IsBold = cells2[1, j].Style.Font.IsBold;
            }
            #endregion
            //标头行号
            sheet.PageSetup.PrintTitleRows = "$1:$1";
            //表头单位
            int tempsize=cells2[0, 0].Style.Font.Size;
            // Builds the left header section from the template A1 font. For example, font "Arial",
            // bold, size 14 and unit "Sales" give &"Arial,Bold"&14Sales.
            string tempfont =cells2[0, 0].Style.Font.Name;
            bool tempisBold=cells2[0, 0].Style.Font.IsBold;
            string tempbold = "";
            if (tempisBold)
                tempbold = "&\"" + tempfont + ",Bold\"";
            else 
                tempbold = "&\"" + tempfont + "\"";
            tempbold = tempbold + "&" + tempsize + unit;
            sheet.PageSetup.SetHeader(0, tempbold);

            //打印设置
            PageSetup tempPageSetup = workbook.Worksheets[SheetNum].PageSetup;
            tempPageSetup.Orientation = PageOrientationType.Landscape;
            tempPageSetup.PaperSize = PaperSizeType.PaperA4;
            //这里设置说明//
            int RowEqual = Columns - 1;//自动调整行高的末列//
            string[] ColWidth = new string[Columns];
            string[] ColAlign = new string[Columns];
            // When given, c_Width and c_Place need at least Columns entries or the indexing below
            // throws; each width must parse as a double.
            if (c_Width != "" && c_Width != null)
            {
                ColWidth = c_Width.Split(','); ;
            }
            if (c_Place != "" && c_Place != null)
            {
                ColAlign = c_Place.Split(','); ;
            }
            for (i = 0; i <= rows + 2; i++)
            {
                //自动换行
                cells.Rows[i].Style.IsTextWrapped = true;

                // Auto-fits using only columns 0 to Columns - 1, leaving the unit column out of
                // the height calculation; byte.Parse limits this to 255 columns.
                sheet.AutoFitRow(i, 0, byte.Parse(RowEqual + ""));

                //设置文字对齐方式
                for (int j = 0; j < Columns; j++)
                {

                    if (c_Place != "" && c_Place != null && i != 0)
                    {
                        switch (ColAlign[j])
                        {
                            case "left":
                                cells[i, j].Style.HorizontalAlignment = TextAlignmentType.Left;
                                break;
                            case "center":
                                cells[i, j].Style.HorizontalAlignment = TextAlignmentType.Center;
                                break;
                            case "right":
                                cells[i, j].Style.HorizontalAlignment = TextAlignmentType.Right;
                                break;
                            default:
                                cells[i, j].Style.HorizontalAlignment = TextAlignmentType.Left;
                                break;
                        }
                    }
                    else
                    {
                        // The heading row ignores c_Place, and the second assignment leaves it as
                        // CenterAcross.
                        if (i == 0)
                        {
                            cells[i, j].Style.HorizontalAlignment = TextAlignmentType.Center;
                            cells[i, j].Style.HorizontalAlignment = TextAlignmentType.CenterAcross;
                        }
                        else
                        {
                            cells[i, j].Style.HorizontalAlignment = TextAlignmentType.Left;
                        }

                    }

                    cells[i, j].Style.VerticalAlignment = TextAlignmentType.Center;
                    cells[i, j].Style.Font.Size = 10;
                    if (c_Width != "" && c_Width != null)
                    {
                        cells.SetColumnWidth(j, double.Parse(ColWidth[j]));
                        cells.Columns[byte.Parse(j + "")].Style.IsTextWrapped = true;
                    }
                }
                //设置行高
                double th = cells.GetRowHeight(i);
                if (i == 0)
                {
                    // The heading row is made 5 taller than its fitted height.
                    cells.SetRowHeight(i, cells.GetRowHeight(i) + 5);
                }
                else
                {
                    // Data rows taller than 70 lose 30% of their height; for example, 100 becomes
                    // 70.
                    if (th > 70)
                    {
                        double thss = th * 30 / 100;//整个相应的比例尺寸
                        cells.SetRowHeight(i, cells.GetRowHeight(i) - thss);
                    }
                }
            }

            sheet.PageSetup.RightMargin = 0;
            //设置页脚
            sheet.PageSetup.SetFooter(1, "— " + "&P" + " —");
        }
       
    }
}
