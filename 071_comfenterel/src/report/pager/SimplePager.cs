/*
 * Splits a report cell set into page-sized cell sets, first by rows against the page height and
 * then, where the report is too wide, by columns. Each finished page is added to pages, or to
 * cachedPages through CachedReportPool when needCache is set. createPages picks the path from
 * pageWidth, pageHeight and columns. splitPageRows builds each row page from the page header,
 * title, top header, data rows, footer and page footer, and passes it to splitPageCols. Progress
 * is kept in instance fields such as displayedRow, displayedCol, currPageRowNo and currPageHeight,
 * so the helpers depend on being called in that order on one instance.
 */
using System;
using System.Drawing;
using System.Linq;

namespace com.fenterel.report.pager
{
    /// <summary>
    /// Pager subclass that lays out pages. Merged cells cut at a page edge are rewritten, and the
    /// rewrites are recorded in splitedMergeCells so they can be undone once paging ends or fails.
    /// </summary>
    class SimplePager : Pager
    {
        /// <summary>
        /// Highest source row already placed on a page. splitPageRows repeats until this reaches
        /// tableEndRow, so every path that copies data rows has to raise it.
        /// </summary>
        private int displayedRow = 0;
        /// <summary>
        /// Highest column of the cell set being split by columns that has been placed. It is reset
        /// to 0 before each splitPageCols call, and that method loops until it reaches Column - 1.
        /// </summary>
        private int displayedCol = 0;
        /// <summary>
        /// Next free row index in the page being built. It starts at 1 because row 0 of each page
        /// holds the copied row-0 properties.
        /// </summary>
        private int currPageRowNo;
        private int currPageColNo;
        /// <summary>
        /// Sum of the heights of visible rows placed on the current page. canDisplayRow compares it
        /// against pageHeight.
        /// </summary>
        private int currPageHeight;
        /// <summary>
        /// Sum of the widths of visible columns placed on the current column page. canDisplayCol
        /// compares it against pageWidth.
        /// </summary>
        private int currPageWidth;
        /// <summary>
        /// Area fields taken from parser at the start of createPages. Each is null when the report
        /// has no such area, and every copy helper checks for that.
        /// </summary>
        private com.fenterel.report.cellset.Field titleField;
        private com.fenterel.report.cellset.Field topHeader;
        private com.fenterel.report.cellset.Field footerField;
        private com.fenterel.report.cellset.Field dataField;
        private com.fenterel.report.cellset.Field pageHeader;
        private com.fenterel.report.cellset.Field pageFooter;
        /// <summary>
        /// Wrap whichever cell set is being split by columns: inCellSet on the column-only path, or
        /// the current row page otherwise. They are reassigned before each splitPageCols call.
        /// </summary>
        private com.fenterel.report.cellset.CellSetOperator rowsOperator;
        private com.fenterel.report.cellset.CellSetParser rowsParser;
        /// <summary>
        /// Last row of the data field. splitPageRows stops when displayedRow equals it.
        /// </summary>
        private int tableEndRow;
        /// <summary>
        /// Stays true until a data column has been placed on the current column page. While it is
        /// true, a column too wide for the page raises an exception instead of ending the page.
        /// </summary>
        private bool isFirstCol = true;
        /// <summary>
        /// When true, caching is off whatever property 1218 says.
        /// </summary>
        internal bool inApplet = false;
        /// <summary>
        /// SplitedMergeCell records in the order they were made. restoreSplitedMergeCells walks
        /// them newest first.
        /// </summary>
        private System.Collections.ArrayList splitedMergeCells = new System.Collections.ArrayList();

        /// <summary>
        /// All arguments go to Pager. This class adds only its field initializers.
        /// </summary>
        public SimplePager(com.fenterel.report.cellset.CellSet cellset, int pageWidth, int pageHeight, bool processLeanLine)
            : base(cellset, pageWidth, pageHeight, processLeanLine)
        {
        }

        /// <summary>
        /// Entry point. It sets needCache, caches the area fields, and then takes one of three
        /// paths: one whole page, column splitting only, or row splitting (which calls column
        /// splitting for each page).
        /// </summary>
        internal override void createPages()
        {
            // Property 1218 of cell (0,0) is cast to Boolean. A null value means no caching.
            object cv = inCellSet.getPropertyValue(0, 0, (short)1218);
            needCache = !inApplet && (cv != null && (Boolean)cv);

            // These are read first because every later helper uses the cached fields.
            titleField = parser.TitleField;
            topHeader = parser.TopHeader;
            footerField = parser.FooterField;
            dataField = parser.DataField;
            pageHeader = parser.PageHeader;
            pageFooter = parser.PageFooter;

            // With both dimensions at 999999999 and a single column, no splitting takes place. The
            // whole cell set, after merge fix-ups, becomes the only page.
            if (pageWidth == 999999999 && pageHeight == 999999999 && columns == 1)
            {
                adjustTitleAndFooter(inCellSet);
                modifyMergedExp(inCellSet);
                if (needCache)
                    cachedPages.Add(com.fenterel.report.view.CachedReportPool.put(inCellSet));
                else
                    pages.Add(inCellSet);
                return;
            }
            //处理拉长报表
            if (pageHeight == 999999999 && columns == 1)
            {
                // Height at 999999999 with one column means only columns are split. The column
                // helpers wrap inCellSet directly.
                rowsParser = new com.fenterel.report.cellset.CellSetParser(inCellSet);
                rowsOperator = new com.fenterel.report.cellset.CellSetOperator(inCellSet);

                displayedCol = 0;
                splitPageCols(inCellSet);
                return;
            }

            // Used as the stop row of the splitPageRows loop.
            tableEndRow = dataField.EndRow;

            //在计算列高的时候必须要考虑footer的高度
            int footerHeight = 0;
            if (footerField != null)
            {
                // The footer is appended to every page, so its height is subtracted from
                // pageHeight in place. For example, 1000 with an 80-high footer leaves 920 for the
                // other rows.
                footerHeight = parser.getFieldScanHeight(footerField);
                pageHeight -= footerHeight;
            }

            // Decides whether the page header and footer heights are reserved. With CPS_PAPER both
            // are reserved. With CPS_ROWS, show mode 1215 decides: CHS_ONE reserves them and
            // CHS_ALL does not. Any other value leaves them unreserved.
            bool isHeaderWholePape = false, isFooterWholePape = false;
            int pageHFType = (int)parser.getPropertyValue(0, 0, 1210);
            if (pageHeader != null)
            {
                if (pageHFType == com.fenterel.report.cellset.CellPropertyDefine.CPS_PAPER) isHeaderWholePape = true;
                if (pageHFType == com.fenterel.report.cellset.CellPropertyDefine.CPS_ROWS)
                {
                    int pageHFShow = (int)parser.getPropertyValue(0, 0, 1215);
                    if (pageHFShow == com.fenterel.report.cellset.CellPropertyDefine.CHS_ALL) isHeaderWholePape = false;
                    if (pageHFShow == com.fenterel.report.cellset.CellPropertyDefine.CHS_ONE) isHeaderWholePape = true;
                }
            }
            if (pageFooter != null)
            {
                if (pageHFType == com.fenterel.report.cellset.CellPropertyDefine.CPS_PAPER) isFooterWholePape = true;
                if (pageHFType == com.fenterel.report.cellset.CellPropertyDefine.CPS_ROWS)
                {
                    int pageHFShow = (int)parser.getPropertyValue(0, 0, 1215);
                    if (pageHFShow == com.fenterel.report.cellset.CellPropertyDefine.CHS_ALL) isFooterWholePape = false;
                    if (pageHFShow == com.fenterel.report.cellset.CellPropertyDefine.CHS_ONE) isFooterWholePape = true;
                }
            }

            // Reserved heights come off pageHeight in the same way as the footer.
            // copyPageHeaderField and copyPageFooterField do not add these rows to currPageHeight.
            if (isHeaderWholePape)
            {
                pageHeight -= parser.getFieldScanHeight(pageHeader);
            }
            if (isFooterWholePape)
            {
                pageHeight -= parser.getFieldScanHeight(pageFooter);
            }

            // Builds every page. It relies on pageHeight already being reduced.
            splitPageRows();
        }

        /// <summary>
        /// Each pass builds one page in a new one-row cell set. Page header, title and top header
        /// go first, then data rows chosen by paper height or by row count, then the footer and
        /// page footer. The page is then stored or passed to column splitting. The loop ends only
        /// when displayedRow equals tableEndRow, so each pass must advance it or throw.
        /// </summary>
        private void splitPageRows()
        {
            while (displayedRow != tableEndRow)
            {
                //创建一个只有一行的CellSet，并将数据区的第一行的属性进行拷贝，最后一个参数表示小计都拷贝
                com.fenterel.report.cellset.CellSet currPageRows = new com.fenterel.report.cellset.CellSet(1, this.inCellSet.Column);
                // Row 0 of the source is copied into row 0 of the new page before any content
                // rows.
                currPageRows.NeedAdjust = false;
                operator_Renamed.copyRowTo(0, currPageRows, 0, true);

                // Content starts below the copied row 0, and the height count starts fresh for
                // each page.
                currPageRowNo = 1;
                currPageHeight = 0;

                // The page header comes before the title. firstDataRow marks where the top header
                // begins, and later column groups copy their top header beside it.
                copyPageHeaderField(currPageRows);
                copyTitleField(currPageRows);
                int firstDataRow = currPageRowNo;
                copyTopHeader(currPageRows);

                // The property is unboxed with an int cast in both branches that follow.
                object pagingType = parser.getPropertyValue(0, 0, 1210);
                //---按纸张份数------------------------------------------
                if ((int)pagingType == com.fenterel.report.cellset.CellPropertyDefine.CPS_PAPER)
                {
                    // Row where data starts on this page. Column groups 2 and up are aligned to
                    // it.
                    int firstRow = currPageRowNo;
                    //单列
                    if (columns == 1)
                    {
                        // First source row not yet on any page.
                        int xh = displayedRow + 1;
                        for (int i = xh; i <= tableEndRow; i++)
                        {
                            string ret = canDisplayRow(i);
                            // A row whose previous row carries the break mark is taken only when
                            // it is the first candidate. Later on the page it ends the page, just
                            // like a row that is too tall.
                            if (ret.Equals("yes") || (ret.Equals("pageBreak") && i == xh))
                            {
                                operator_Renamed.copyRowTo(i, currPageRows, currPageRowNo, false);
                                rowDisplayed(i);
                            }
                            else if (ret.Equals("invisible"))
                            {
                                // Hidden rows are copied without adding to currPageHeight, so they
                                // never end a page once they pass the height check.
                                operator_Renamed.copyRowTo(i, currPageRows, currPageRowNo, false);
                                currPageRowNo++;
                                if (displayedRow < i)
                                {
                                    displayedRow = i;
                                }
                            }
                            else
                            {
                                // The first candidate row did not fit even on an otherwise empty
                                // data area, so no page could hold it. Merge edits are undone
                                // before throwing. For example, remaining height 380 with a
                                // 400-high row gives "no" at xh.
                                if (i == xh)
                                {
                                    restoreSplitedMergeCells();
                                    throw new Exception("报表中第" + i + "行的高度比给定纸张高，无法分页!");
                                }
                                // Row i is the first row left off this page. Merges that straddle
                                // i-1 and i are split, using column group 1.
                                processMergedCellRowCut(i, currPageRows, 1, xh);
                                break;
                            }
                        }
                    }
                    // Multi-column layout: data rows are dealt into `columns` side-by-side groups.
                    // Each group is the data area's columns repeated further to the right.
                    if (columns > 1)
                    {
                        // dataRowEnd grows while rows fit under the height of a single column. The
                        // later groups then fill as many rows again.
                        int dataRowStart = displayedRow + 1;
                        int dataRowEnd = dataRowStart;
                        int currColumnHeight = 0;  //当前一列数据的行高，及dataRowEnd大于等于dataRowStart的行行高总和
                        for (int i = displayedRow + 1; i <= tableEndRow; i++)
                        {
                            // The height test subtracts both the rows already on the page and the
                            // rows gathered so far for group 1.
                            string ret = canDisplayRowForColumn(i, currColumnHeight);

                            if (ret.Equals("yes"))
                            {
                                dataRowEnd = i;
                                currColumnHeight += parser.getRowHeight(i);
                                continue;
                            }
                            if (ret.Equals("no"))
                            {
                                // If i - dataRowStart rows fill one column, the page can take
                                // columns times that many. For example, with start 10, i 14 and 3
                                // columns, lastRow is 10 + 3×4 - 1 = 21, clamped to the data end.
                                // The scan stops early, including the row, at the first row whose
                                // property 3102 is true.
                                int lastRow = dataRowStart + columns * (i - dataRowStart) - 1;
                                lastRow = (lastRow < this.dataField.EndRow ? lastRow : this.dataField.EndRow);
                                for (int j = i; j <= lastRow; j++)
                                {
                                    bool alwayPrintAsFirstRow = (bool)inCellSet.getPropertyValue(j, 0, (short)3102);
                                    if (alwayPrintAsFirstRow)
                                    {
                                        dataRowEnd = j;
                                        break;
                                    }
                                    dataRowEnd = j;
                                }
                                break;
                            }
                            // A break mark ends gathering just before row i. On the first row it
                            // is ignored, so every page takes at least one row and the loop keeps
                            // moving.
                            if (ret.Equals("pageBreak") && i != displayedRow + 1)
                            {
                                //保证不会成死循环
                                dataRowEnd = i - 1;
                                break;
                            }
                        }
                        //计算出共有多少行数据
                        int xCount = dataRowEnd - dataRowStart + 1;
                        //计算出每一列显示的行数
                        int eachColShow = (xCount % columns == 0) ? xCount / columns : xCount / columns + 1;
                        //所有的列加起来构成了要显示的数据
                        for (int j = 1; j <= columns; j++)
                        {
                            // Rows per group is xCount divided by columns, rounded up. For
                            // example, 10 rows in 3 columns gives 4, 4 and 2. Group 1 keeps the
                            // whole-row copies in place; groups 2 and up are copied cell by cell
                            // into shifted columns.
                            if (j == 1)
                            {
                                for (int i = dataRowStart; i < (dataRowStart + eachColShow); i++)
                                {
                                    operator_Renamed.copyRowTo(i, currPageRows, currPageRowNo, true);
                                    // Only group 1 goes through rowDisplayed, so currPageRowNo and
                                    // currPageHeight reflect group 1 alone.
                                    rowDisplayed(i);
                                }
                            }
                            else
                            {
                                // Row-0 cell properties are repeated for each extra group at an
                                // offset of (j-1)×(ColCount-1). For example, with ColCount 5,
                                // column 2 of group 3 lands in column 10.
                                for (int k = 1; k < parser.ColCount; k++)
                                {
                                    int toCol = k + (j - 1) * (parser.ColCount - 1);
                                    operator_Renamed.copyCellTo(0, k, currPageRows, 0, toCol, true);
                                }
                                int rowIndex = 0;
                                // Top-header rows are copied beside the first group's header,
                                // starting at firstDataRow and shifted by the header width times
                                // (j-1).
                                if (topHeader != null)
                                {
                                    for (int i = topHeader.StartRow; i <= topHeader.EndRow; i++)
                                    {
                                        int toRow = firstDataRow + rowIndex;
                                        for (int k = topHeader.StartColumn; k <= topHeader.EndColumn; k++)
                                        {

                                            int toCol = k + (j - 1) * (topHeader.EndColumn - topHeader.StartColumn + 1);

                                            operator_Renamed.copyCellTo(i, k, currPageRows, toRow, toCol, true);
                                        }
                                        rowIndex++;
                                    }
                                }
                                // Group j covers the next eachColShow rows, and the last group is
                                // clamped to dataRowEnd. In the example above, group 3 starts at
                                // 18 and may end at 19.
                                int start = dataRowStart + (j - 1) * eachColShow;
                                int end = start + eachColShow - 1;
                                end = (end < dataRowEnd ? end : dataRowEnd);
                                rowIndex = 0;
                                for (int i = start; i <= end; i++)
                                {
                                    // Rows line up with group 1 from firstRow onward. displayedRow
                                    // is raised directly here because these copies skip
                                    // rowDisplayed.
                                    int toRow = firstRow + rowIndex;
                                    for (int k = dataField.StartColumn; k <= dataField.EndColumn; k++)
                                    {

                                        int toCol = k + (j - 1) * (dataField.EndColumn - dataField.StartColumn + 1);
                                        operator_Renamed.copyCellTo(i, k, currPageRows, toRow, toCol, true);
                                    }
                                    displayedRow = i;
                                    rowIndex++;
                                }
                            }
                            // After each group, if source rows remain, merges crossing the next
                            // row are cut. j selects the column offset on the page.
                            if (displayedRow < parser.RowCount - 1)
                            {
                                processMergedCellRowCut(displayedRow + 1, currPageRows, j, dataRowStart);
                            }
                        }
                    }
                }
                else if ((int)pagingType == com.fenterel.report.cellset.CellPropertyDefine.CPS_ROWS)
                {
                    // Property 1211 is parsed as the number of data rows per page. A missing or
                    // unparsable value, or one below 1, gives 10.
                    object dataRows = parser.getPropertyValue(0, 0, 1211);
                    int perPageRows = 10;
                    if (dataRows != null)
                    {
                        try
                        {
                            perPageRows = int.Parse(dataRows.ToString());
                            if (perPageRows < 1) perPageRows = 10;
                        }
                        catch (Exception)
                        {
                        }
                    }
                    // Row-count paging never checks heights. Every row is copied, but only visible
                    // rows count toward perPageRows, so hidden rows ride along.
                    int visibleDataRows = 0;
                    int xh = displayedRow + 1;
                    for (int i = xh; i <= tableEndRow; i++)
                    {
                        operator_Renamed.copyRowTo(i, currPageRows, currPageRowNo, false);
                        currPageRowNo++;
                        if (displayedRow < i)
                        {
                            displayedRow = i;
                        }
                        if (parser.isRowVisible(i))
                            visibleDataRows++;
                        // The page closes after perPageRows visible rows unless row i is the last
                        // data row. Merges crossing into row i+1 are then split.
                        if (visibleDataRows == perPageRows && i < tableEndRow /*no more record*/)
                        {
                            processMergedCellRowCut(i + 1, currPageRows, 1, xh);
                            break;
                        }
                    }
                }

                // Footer rows are added to every page. Their height was taken off pageHeight in
                // createPages.
                if (footerField != null)
                {
                    for (int i = footerField.StartRow; i <= footerField.EndRow; i++)
                    {
                        operator_Renamed.copyRowTo(i, currPageRows, currPageRowNo, true);
                        currPageRowNo++;
                    }
                }
                copyPageFooterField(currPageRows);

                // Width at 999999999 means no column split. The page is kept only if some row from
                // 1 onward is visible; otherwise it is dropped, though its rows still count as
                // displayed.
                if (pageWidth == 999999999)
                {
                    com.fenterel.report.cellset.CellSetParser rowParser = new com.fenterel.report.cellset.CellSetParser(currPageRows);
                    for (int l = 1; l < rowParser.RowCount; l++)
                    {
                        if (rowParser.isRowVisible(l))
                        {
                            adjustTitleAndFooter(currPageRows);
                            modifyMergedExp(currPageRows);
                            if (needCache)
                                cachedPages.Add(com.fenterel.report.view.CachedReportPool.put(currPageRows));
                            else
                                pages.Add(currPageRows);
                            break;
                        }
                    }
                }
                else
                {
                    // The finished row page becomes the source for column splitting. The parser
                    // and operator are rebound and displayedCol is reset so splitting starts at
                    // its column 1.
                    rowsParser = new com.fenterel.report.cellset.CellSetParser(currPageRows);
                    rowsOperator = new com.fenterel.report.cellset.CellSetOperator(currPageRows);

                    displayedCol = 0;

                    com.fenterel.report.cellset.CellSetParser rowParser = new com.fenterel.report.cellset.CellSetParser(currPageRows);
                    for (int i = 1; i < rowParser.RowCount; i++)
                    {
                        if (rowParser.isRowVisible(i))
                        {
                            adjustTitleAndFooter(currPageRows);
                            modifyMergedExp(currPageRows);
                            splitPageCols(currPageRows);
                            break;
                        }
                    }
                }
            }
            // Once every page exists, all merge edits made in the source are undone.
            restoreSplitedMergeCells();
        }

        /// <summary>
        /// Undoes processMergedCellRowCut edits, newest record first. For each row of a record, it
        /// restores the saved merge expression on that column, writes property 4102 when a value
        /// was saved, and sets row property 3101 from rowH at offset row - startRow.
        /// </summary>
        private void restoreSplitedMergeCells()
        {
            for (int i = splitedMergeCells.Count - 1; i >= 0; i--)
            {
                SplitedMergeCell sMC = (SplitedMergeCell)splitedMergeCells[i];
                for (int j = sMC.startRow; j <= sMC.endRow; j++)
                {
                    operator_Renamed.setMergedExp(j, sMC.col, sMC.mergeExp);
                    if (sMC.value_Renamed != null)
                        operator_Renamed.setPropertyValue(j, sMC.col, 4102, sMC.value_Renamed);
                    if (sMC.rowH != null)
                        operator_Renamed.setPropertyValue(j, 0, 3101, (object)sMC.rowH[j - sMC.startRow]);
                }
            }
        }

        /// <summary>
        /// Page header rows are copied without rowDisplayed, so their height is not counted in
        /// currPageHeight. displayedRow is still raised past them.
        /// </summary>
        private void copyPageHeaderField(com.fenterel.report.cellset.CellSet cs)
        {
            if (pageHeader == null) return;

            int startRow = pageHeader.StartRow;
            int endRow = pageHeader.EndRow;

            for (int i = startRow; i <= endRow; i++)
            {
                operator_Renamed.copyRowTo(i, cs, currPageRowNo++, true);
                if (displayedRow < i)
                {
                    displayedRow = i;
                }
            }

            // An extra row is inserted after the header. It gets property 4106 set to false and
            // type CRT_PAGE_HEADER, and currPageRowNo moves past it.
            cs.insertRow(currPageRowNo);
            cs.setPropertyValue(currPageRowNo, 0, (short)4106, (object)false);
            cs.setPropertyValue(currPageRowNo++, 0, (short)3103, (object)com.fenterel.report.cellset.CellPropertyDefine.CRT_PAGE_HEADER);
        }

        /// <summary>
        /// The row at the current position receives the 4106/CRT_PAGE_FOOTER marker. The footer
        /// rows go below it because the counter is increased before each copy.
        /// </summary>
        private void copyPageFooterField(com.fenterel.report.cellset.CellSet cs)
        {
            if (pageFooter == null) return;

            int startRow = pageFooter.StartRow;
            int endRow = pageFooter.EndRow;
            // xh keeps the marker row, since currPageRowNo moves during the loop.
            int xh = currPageRowNo;

            for (int i = startRow; i <= endRow; i++)
            {
                currPageRowNo++;
                operator_Renamed.copyRowTo(i, cs, currPageRowNo, true);
            }

            cs.setPropertyValue(xh, 0, (short)4106, (object)false);
            cs.setPropertyValue(xh, 0, (short)3103, (object)com.fenterel.report.cellset.CellPropertyDefine.CRT_PAGE_FOOTER);
        }

        /// <summary>
        /// Title rows repeat on every page. rowDisplayed counts their height and advances the row
        /// counter.
        /// </summary>
        private void copyTitleField(com.fenterel.report.cellset.CellSet cs)
        {
            if (titleField == null) return;

            int startRow = titleField.StartRow;
            int endRow = titleField.EndRow;

            for (int i = startRow; i <= endRow; i++)
            {
                operator_Renamed.copyRowTo(i, cs, currPageRowNo, true);
                rowDisplayed(i);
            }
        }

        /// <summary>
        /// Same as the title: top-header rows repeat on every page and count toward its height.
        /// </summary>
        private void copyTopHeader(com.fenterel.report.cellset.CellSet cs)
        {
            if (topHeader == null) return;

            int startRow = topHeader.StartRow;
            int endRow = topHeader.EndRow;

            for (int i = startRow; i <= endRow; i++)
            {
                operator_Renamed.copyRowTo(i, cs, currPageRowNo, true);
                rowDisplayed(i);
            }
        }

        //拉长报表的方法
        private void copyLeftHeaderField(com.fenterel.report.cellset.CellSet srcCs, com.fenterel.report.cellset.CellSet cs)
        {
            // Left-header columns of the page being split are repeated at the start of every
            // column page. Their widths count through colDisplayed, which measures with
            // rowsParser.
            com.fenterel.report.cellset.CellSetParser srcParser = new com.fenterel.report.cellset.CellSetParser(srcCs);
            com.fenterel.report.cellset.Field leftHeader = srcParser.LeftHeader;
            if (leftHeader == null) return;

            int startCol = leftHeader.StartColumn;
            int endCol = leftHeader.EndColumn;
            com.fenterel.report.cellset.CellSetOperator leftHeaderOperator = new com.fenterel.report.cellset.CellSetOperator(srcCs);

            for (int i = startCol; i <= endCol; i++)
            {
                leftHeaderOperator.copyColumnTo(i, cs, currPageColNo, true);
                colDisplayed(i);
            }
        }

        /// <summary>
        /// Height grows only for visible rows. The row counter always advances, and displayedRow
        /// only ever rises.
        /// </summary>
        private void rowDisplayed(int row)
        {
            if (parser.isRowVisible(row))
                currPageHeight += parser.getRowHeight(row);
            currPageRowNo++;
            if (displayedRow < row)
            {
                displayedRow = row;
            }
        }

        /// <summary>
        /// Checks run in a fixed order: first height against the room left, then the break mark on
        /// the previous row, then visibility. So a too-tall row reports "no" even when hidden or
        /// after a mark. For example, with pageHeight 600 and 550 used, a 60-high row gives "no".
        /// </summary>
        private string canDisplayRow(int row)
        {
            if (parser.getRowHeight(row) > (pageHeight - currPageHeight))
            {
                return ("no");
            }
            // The mark is read from row - 1, so a marked row closes its page after itself.
            bool lastLineMark = (Boolean)this.inCellSet.getPropertyValue(row - 1, 0, (short)3102);
            if (lastLineMark)
            {
                return ("pageBreak");
            }
            if (!parser.isRowVisible(row))
            {
                return ("invisible");
            }
            return ("yes");
        }

        /// <summary>
        /// Same test as canDisplayRow, except that the room also excludes currColumnHeight and
        /// there is no "invisible" result.
        /// </summary>
        private string canDisplayRowForColumn(int row, int currColumnHeight)
        {
            if (parser.getRowHeight(row) > (pageHeight - currPageHeight - currColumnHeight))
            {
                return ("no");
            }
            bool lastLineMark = (Boolean)this.inCellSet.getPropertyValue(row - 1, 0, (short)3102);
            if (lastLineMark)
            {
                return ("pageBreak");
            }
            return ("yes");
        }

        /// <summary>
        /// row is the first source row left off the page, currColumn is the group number, and
        /// firstDataRow is the first data row of the page. A column counts as cut when row and row
        /// - 1 share the same non-empty merge expression, compared without case.
        /// </summary>
        private void processMergedCellRowCut(int row, com.fenterel.report.cellset.CellSet currPageRows, int currColumn, int firstDataRow)
        {
            com.fenterel.report.cellset.CellSetOperator currOperator = new com.fenterel.report.cellset.CellSetOperator(currPageRows);

            // Column 0 is skipped. Each of columns 1 to ColCount-1 is checked.
            for (int i = 1; i < parser.ColCount; i++)
            {
                string mergedExp = parser.getMergedExp(row, i);
                string lastmergedExp = parser.getMergedExp(row - 1, i);

                //如果本列当前行被合并了，则需要处理
                if (mergedExp.Length > 0 && mergedExp.ToUpper().Equals(lastmergedExp.ToUpper()))
                {
                    int startRow = parser.getMergedStartRow(row, i);
                    int cellType = (int)parser.getPropertyValue(row, i, 4101);
                    // Subreport merges are not split. Their rows already on the page are removed,
                    // so the whole merge moves to the next page. If the merge began at the page's
                    // first data row, it cannot fit anywhere, so the method throws.
                    if (cellType == com.fenterel.report.cellset.CellPropertyDefine.CDT_SUBREPORT)
                    {
                        if (startRow == firstDataRow)
                        {
                            restoreSplitedMergeCells();
                            throw new System.SystemException("请加大纸张高度，以使子报表能显示在一页中！");
                        }
                        // Removes row - startRow page rows and winds displayedRow back by the same
                        // amount. For example, startRow 20 and row 23 remove three rows, leaving
                        // displayedRow at 19, so the next page starts at row 20.
                        for (int k = row; k > startRow; k--)
                        {
                            currPageRowNo--;
                            currPageRows.removeRow(currPageRowNo);
                            displayedRow--;
                        }
                        break;
                    }
                    int endRow = parser.getMergedEndRow(row, i);
                    int startCol = parser.getMergedStartCol(row, i);
                    int endCol = parser.getMergedEndCol(row, i);

                    string currCs_oldMergeExp = parser.getMergedExp(row, i);

                    //开始修改pagedCs
                    //把本列不再显示的单元格直接设置为startRow行对应的（以免显示的时候一直波及下面的单元格）
                    //修改当前行的显示单元格的占行。
                    mergedExp = row + mergedExp.Substring(mergedExp.IndexOf(","));

                    // The lower part is restarted at row. "20,3-25,4" becomes "23,3-25,4". At the
                    // merge's first column, the content of its original first cell is copied into
                    // inCellSet at row, so the next page shows it.
                    for (int k = row; k <= endRow; k++)
                    {
                        if (k == row && i == startCol)
                        { //把本列复制到结果单元格
                            operator_Renamed.copyCellTo(startRow, startCol, inCellSet, k, i, true);
                        }
                        operator_Renamed.setMergedExp(k, i, mergedExp);
                    }

                    // Saves the old expression, the value of the first cell and the heights of
                    // rows row to endRow, so restoreSplitedMergeCells can undo these changes.
                    SplitedMergeCell temp = new SplitedMergeCell(this);
                    temp.startRow = row;
                    temp.endRow = endRow;
                    temp.col = i;
                    temp.mergeExp = currCs_oldMergeExp;
                    temp.value_Renamed = parser.getPropertyValue(startRow, startCol, 4102);
                    temp.rowH = new int[endRow - row + 1];
                    for (int k = row; k <= endRow; k++)
                    {
                        temp.rowH[k - row] = parser.getRowHeight(k);
                    }
                    splitedMergeCells.Add(temp);

                    //修改newCs
                    mergedExp = lastmergedExp.Substring(0, lastmergedExp.IndexOf("-") + 1)
                        + (row - 1) + lastmergedExp.Substring(lastmergedExp.LastIndexOf(","));

                    // The upper part ends at row - 1: "20,3-25,4" becomes "20,3-22,4". It is
                    // written to the last row - startRow page rows, in the column shifted for the
                    // group. modifyMergedExp later rebuilds it in page coordinates.
                    int col = (currColumn - 1) * (parser.ColCount - 1) + i;
                    //把PagedCs中对应的上一行的合并信息修改（因为分页之后，原来的行是第一行）
                    for (int k = currPageRowNo - (row - startRow); k < currPageRowNo; k++)
                    {
                        currOperator.setMergedExp(k, col, mergedExp);
                    }

                    // Once the merge's last column has been handled, text that no longer fits in
                    // the shortened upper part is moved down.
                    if (i == endCol)
                    {
                        col = (currColumn - 1) * (parser.ColCount - 1) + startCol;
                        processTextCut(currPageRows, currPageRowNo - (row - startRow), col, inCellSet, row, startCol);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds every merge in cs in its own coordinates from each first cell's spans. Copied
        /// rows and columns still carry source positions.
        /// </summary>
        private void modifyMergedExp(com.fenterel.report.cellset.CellSet cs)
        {
            com.fenterel.report.cellset.CellSetParser newParser = new com.fenterel.report.cellset.CellSetParser(cs);
            com.fenterel.report.cellset.CellSetOperator testOperator = new com.fenterel.report.cellset.CellSetOperator(cs);

            for (int i = 1; i < newParser.RowCount; i++)
            {
                for (int j = 1; j < newParser.ColCount; j++)
                {
                    if (newParser.isMergedFirstCell(i, j))
                    {
                        // The column span is clamped to the columns left. For example, at column 6
                        // with ColCount 9 and span 5, tem is 3, giving "4,6-5,8" for a two-row
                        // span at row 4.
                        int colSpan = newParser.getColSpan(i, j, true);
                        int tem = newParser.ColCount - j;
                        colSpan = colSpan > tem ? tem : colSpan;

                        //得到新的mergeExp
                        int rowSpan = newParser.getRowSpan(i, j, true);
                        string newMergeExp = i + "," + j + "-" + (i + rowSpan - 1) + "," + (j + colSpan - 1);
                        //设置
                        for (int k = i; k < i + rowSpan; k++)
                        {
                            for (int l = j; l < j + colSpan; l++)
                            {
                                testOperator.setMergedExp(k, l, newMergeExp);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// If the cell set fits the width and no column has break property 2103 in row 0, it
        /// becomes one page. Otherwise column pages are built, each holding column 0, the left
        /// header and then columns from displayedCol+1 while they fit.
        /// </summary>
        private void splitPageCols(com.fenterel.report.cellset.CellSet currPageRows)
        {
            //报表宽度没有超出纸张，不用分页
            if (rowsParser.CellSetWidth <= pageWidth)
            {
                // A break mark forces column splitting even when the width fits.
                bool colSplited = false;
                for (int i = 1; i < currPageRows.Column; i++)
                {
                    bool colBreak = (Boolean)currPageRows.getPropertyValue(0, i, (short)2103);
                    if (colBreak)
                    {
                        colSplited = true;
                        break;
                    }
                }
                if (!colSplited)
                {
                    if (needCache)
                        cachedPages.Add(com.fenterel.report.view.CachedReportPool.put(currPageRows));
                    else
                        pages.Add(currPageRows);
                    return;
                }
            }
            // Ends when the last column has been placed.
            while (displayedCol != (currPageRows.Column - 1))
            {
                //创建一个只有一列的CellSet，并将第一列的属性进行拷贝，最后一个参数表示小计都拷贝
                com.fenterel.report.cellset.CellSet cpcs = new com.fenterel.report.cellset.CellSet(currPageRows.Row, 1);
                cpcs.NeedAdjust = false;
                rowsOperator.copyColumnTo(0, cpcs, 0, true);

                // Content columns start at 1 because column 0 holds the copied properties.
                currPageColNo = 1;
                currPageWidth = 0;

                copyLeftHeaderField(currPageRows, cpcs);
                // Reset after the left header, so the "too wide" exception applies only to the
                // first data column.
                isFirstCol = true;
                int xh = displayedCol + 1;

                String ret;
                for (int i = xh; i < rowsParser.ColCount; i++)
                {
                    ret = canDisplayCol(i);
                    // A column after a break mark is taken only as the first candidate. Later it
                    // ends the page.
                    if (ret.Equals("yes") || (ret.Equals("pageBreak") && i == xh))
                    {
                        rowsOperator.copyColumnTo(i, cpcs, currPageColNo, false);
                        colDisplayed(i);
                        isFirstCol = false;
                        continue;
                    }
                    // Hidden columns are copied without adding width.
                    if (ret.Equals("invisible"))
                    {
                        rowsOperator.copyColumnTo(i, cpcs, currPageColNo, false);
                        currPageColNo++;
                        if (displayedCol < i)
                        {
                            displayedCol = i;
                        }
                        continue;
                    }
                    // Column i is the first left off this page. Merges crossing into it are cut
                    // before the page closes.
                    processMergedCellColCut(i, cpcs);
                    break;
                }

                // The page is stored only if at least one column from 1 onward is visible.
                modifyMergedExp(cpcs);
                com.fenterel.report.cellset.CellSetParser rowPart = new com.fenterel.report.cellset.CellSetParser(cpcs);
                for (int l = 1; l < rowPart.ColCount; l++)
                {
                    if (rowPart.isColVisible(l))
                    {
                        if (needCache)
                            cachedPages.Add(com.fenterel.report.view.CachedReportPool.put(cpcs));
                        else
                            pages.Add(cpcs);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Checks width first, throwing if even the first column of the page does not fit. Then it
        /// checks the previous column's break mark in row 0, then visibility.
        /// </summary>
        private string canDisplayCol(int col)
        {
            if (rowsParser.getColWidth(col) > (pageWidth - currPageWidth))
            {
                if (isFirstCol)
                {
                    restoreSplitedMergeCells();
                    throw new System.Exception("报表中第" + col + "列的宽度比给定纸张宽，无法分页!");
                }
                return ("no");
            }
            // The mark comes from col - 1, so a marked column closes its page after itself.
            bool lastLineMark = (Boolean)rowsParser.getPropertyValue(0, col - 1, 2103);
            if (lastLineMark)
            {
                return ("pageBreak");
            }
            if (!rowsParser.isColVisible(col))
            {
                return ("invisible");
            }
            return ("yes");
        }

        /// <summary>
        /// Width grows only for visible columns. The column counter always advances, and
        /// displayedCol only rises.
        /// </summary>
        private void colDisplayed(int col)
        {
            if (rowsParser.isColVisible(col))
                currPageWidth += rowsParser.getColWidth(col);
            currPageColNo++;
            if (displayedCol < col)
            {
                displayedCol = col;
            }
        }

        /// <summary>
        /// col is the first column left off the page. A row counts as cut when col and col - 1
        /// share a non-empty merge expression.
        /// </summary>
        private void processMergedCellColCut(int col, com.fenterel.report.cellset.CellSet currPageCellSet)
        {
            for (int i = 1; i < rowsParser.RowCount; i++)
            {
                string mergedExp = rowsParser.getMergedExp(i, col);
                string lastmergedExp = rowsParser.getMergedExp(i, col - 1);

                //如果本行当前列被合并了，则需要处理
                if (mergedExp.Length > 0 && mergedExp.ToUpper().Equals(lastmergedExp.ToUpper()))
                {
                    int startRow = rowsParser.getMergedStartRow(i, col);
                    int endCol = rowsParser.getMergedEndCol(i, col);
                    int startCol = rowsParser.getMergedStartCol(i, col);
                    int cellType = (int)this.rowsParser.getPropertyValue(i, col, 4101);
                    // Subreports cannot be split by width, so any cut through one undoes the saved
                    // edits and throws.
                    if (cellType == com.fenterel.report.cellset.CellPropertyDefine.CDT_SUBREPORT)
                    {
                        restoreSplitedMergeCells();
                        throw new System.SystemException("请加大纸张宽度，以使子报表能显示在一页中！");
                    }

                    //开始修改pagedCs
                    //把本行不再显示的单元格直接设置为startCol列对应的（以免显示的时候一直波及右面的单元格）
                    //修改当前列的显示单元格的占行。
                    mergedExp = mergedExp.Substring(0, mergedExp.IndexOf(",") + 1) + col + mergedExp.Substring(mergedExp.IndexOf("-"));

                    // The right part is restarted at col: "5,3-6,8" with col 6 becomes "5,6-6,8".
                    // In the merge's start row, the start cell's content is copied into column
                    // col.
                    for (int k = col; k <= endCol; k++)
                    {
                        if (k == col && i == startRow)
                        { //把本行复制到结果单元格
                            rowsOperator.copyCellTo(startRow, startCol, rowsParser.CellSet, i, k, true);
                        }
                        rowsOperator.setMergedExp(i, k, mergedExp);
                    }

                    //修改pagedCs
                    mergedExp = lastmergedExp.Substring(0, lastmergedExp.LastIndexOf(",") + 1) + (col - 1);

                    // The left part ends at col - 1: "5,3-6,8" becomes "5,3-6,5". It is set on the
                    // last col - startCol columns of the page in row i.
                    for (int k = currPageColNo - (col - startCol); k < currPageColNo; k++)
                    {
                        new com.fenterel.report.cellset.CellSetOperator(currPageCellSet).setMergedExp(i, k, mergedExp);
                    }
                }
            }
        }

        //当纸张分页方式选择none时，数据行的上方有纵向扩展字段或横向扩展表头时，数据行如果过宽，不能分页，但第一行上
        //方的纵向扩展字段和横向扩展表头需要拉伸。
        private void adjustTitleAndFooter(com.fenterel.report.cellset.CellSet cs)
        {
            // Runs only with two or more columns. Rows outside the band from the top header (or
            // the data start when there is none) to the data end are stretched across the extra
            // columns.
            com.fenterel.report.cellset.CellSetParser newParser = new com.fenterel.report.cellset.CellSetParser(cs);

            if (columns < 2) return;

            int topHeaderBegin = -1;
            int dataFieldEnd = -1;

            com.fenterel.report.cellset.Field topHeader = newParser.TopHeader;
            if (topHeader != null)
            {
                topHeaderBegin = topHeader.StartRow;
            }

            com.fenterel.report.cellset.Field dataField = newParser.DataField;

            if (topHeaderBegin == -1)
            {
                topHeaderBegin = dataField.StartRow;
            }

            dataFieldEnd = dataField.EndRow;

            // Row 0 is skipped.
            for (int i = 1; i < cs.Row; i++)
            {
                if (i >= topHeaderBegin && i <= dataFieldEnd)
                {
                    continue;
                }
                adjustRow(cs, i);
            }
        }

        /// <summary>
        /// colDelta is how many more columns cs has than the source. For example, 13 against 5
        /// gives 8.
        /// </summary>
        private void adjustRow(com.fenterel.report.cellset.CellSet cs, int row)
        {
            com.fenterel.report.cellset.CellSetParser sourceParser = new com.fenterel.report.cellset.CellSetParser(cs);
            com.fenterel.report.cellset.CellSetOperator sourceOperator = new com.fenterel.report.cellset.CellSetOperator(cs);

            int colDelta = sourceParser.ColCount - parser.ColCount;
            bool isContainLeanLine = false;

            for (int j = 1; j < parser.ColCount; j++)
            {
                // The first column with property 4108 set splits the row. Cells from there on move
                // right by colDelta, and the column before it is widened to fill the gap.
                Boolean pageBreak = (Boolean)sourceParser.getPropertyValue(row, j, 4108);
                if (pageBreak)
                {
                    isContainLeanLine = true;
                    for (int k = j; k < parser.ColCount; k++)
                    {
                        sourceOperator.copyCellTo(row, k, cs, row, k + colDelta, true);
                    }
                    strechCol(cs, row, j - 1, colDelta);
                    break;
                }
            }
            // With no such column, the last source column is widened. With colDelta 8 and ColCount
            // 5, column 4 then spans columns 4 to 12.
            if (!isContainLeanLine)
            {
                strechCol(cs, row, parser.ColCount - 1, colDelta);
            }
        }

        /// <summary>
        /// Widens the cell at col by colDelta columns. The cells to its right receive getCell(row,
        /// col) through setCell and share one merge expression.
        /// </summary>
        private void strechCol(com.fenterel.report.cellset.CellSet cs, int row, int col, int colDelta)
        {
            com.fenterel.report.cellset.CellSetParser sourceParser = new com.fenterel.report.cellset.CellSetParser(cs);
            com.fenterel.report.cellset.CellSetOperator sourceOperator = new com.fenterel.report.cellset.CellSetOperator(cs);

            // For an existing merge, its start column is taken as col - colSpan + 1 and its row
            // part is kept. "7,2-7,4" with col 4, span 3 and delta 8 becomes "7,2-7,12".
            if (sourceParser.isMerged(row, col))
            {
                int colSpan = sourceParser.getColSpan(row, col, true);
                string oldMergeExp = sourceParser.getMergedExp(row, col);
                string mergeExp = oldMergeExp.Substring(0, oldMergeExp.IndexOf(",") + 1)
                    + (col - colSpan + 1) + oldMergeExp.Substring(oldMergeExp.IndexOf("-"), oldMergeExp.LastIndexOf(",") + 1 - oldMergeExp.IndexOf("-"))
                    + (col + colDelta);
                for (int i = col - colSpan + 1; i <= col + colDelta; i++)
                {
                    if (i > col)
                    {
                        cs.setCell(row, i, cs.getCell(row, col));
                    }
                    sourceOperator.setMergedExp(row, i, mergeExp);
                }
            }
            else
            {
                // An unmerged cell gets a one-row merge, for example "7,4-7,12".
                string mergeExp = row + "," + col + "-" + row + "," + (col + colDelta);
                for (int i = col; i <= col + colDelta; i++)
                {
                    if (i > col)
                    {
                        cs.setCell(row, i, cs.getCell(row, col));
                    }
                    sourceOperator.setMergedExp(row, i, mergeExp);
                }
            }

        }

        //文字被截断，在截断后调整截断出现的cell及上一行的单元格值、行高，以除去多余的空白
        internal virtual void processTextCut(com.fenterel.report.cellset.CellSet pagedCs, int pagedRow, int pagedCol,
            com.fenterel.report.cellset.CellSet oldCs, int oldRow, int oldCol)
        {
            // Applies only when property 4601 of the page cell is true and the cell type is
            // CDT_TEXT. The text is wrapped to the merged width, less the indent, which counts
            // twice when centered.
            bool allowExpand = (Boolean)pagedCs.getPropertyValue(pagedRow, pagedCol, (short)4601);
            if (allowExpand)
            {
                int cellType = (int)pagedCs.getPropertyValue(pagedRow, pagedCol, (short)4101);
                if (cellType != com.fenterel.report.cellset.CellPropertyDefine.CDT_TEXT) return;
                // Property 4105 is used, falling back to 4102 when blank. A null in both gives an
                // empty string.
                object sourceO = pagedCs.getPropertyValue(pagedRow, pagedCol, (short)4105);
                if (sourceO == null || sourceO.ToString().Trim().Length == 0)
                    sourceO = pagedCs.getPropertyValue(pagedRow, pagedCol, (short)4102);
                string source = "";
                if (sourceO != null)
                    source = sourceO.ToString();

                com.fenterel.report.cellset.CellSetParser pagedParser = new com.fenterel.report.cellset.CellSetParser(pagedCs);
                Font font = Pager.getFont(pagedParser, pagedRow, pagedCol);
                int width = pagedParser.getMergedWidth(pagedRow, pagedCol, false);
                int leftIndent = (int)pagedParser.getPropertyValue(pagedRow, pagedCol, 4203);
                if ((int)pagedParser.getPropertyValue(pagedRow, pagedCol, 4201) == com.fenterel.report.cellset.CellPropertyDefine.CA_CENTER)
                    leftIndent *= 2;
                width -= leftIndent;
                System.Collections.ArrayList list = com.fenterel.bases.util.PagerUtils.wrapString(source, font, width);
                // Line height is the truncated font size times 1.28, rounded up. For size 10 that
                // is 13, so a 60-high cell holds (60 - 8) / 13 = 4 lines.
                int lineH = (int)Math.Ceiling((int)font.Size * 1.28);
                int cellHeight = pagedParser.getMergedHeight(pagedRow, pagedCol, false);
                int bottomSpace = 8;
                int rowNum = (cellHeight - bottomSpace) / lineH;
                //取到的当前纸张下整个单元格能显示的最大行数。如果原纸张所有的行数没有超过此行数，则原纸张列高够用
                if (list.Count <= rowNum)
                {
                    // All the text fits on the page, so the continuing source cell is cleared to
                    // keep it from repeating.
                    oldCs.setPropertyValue(oldRow, oldCol, (short)4102, (object)null);
                    oldCs.setPropertyValue(oldRow, oldCol, (short)4105, (object)null);
                    return;
                }
                // The first rowNum wrapped lines stay on the page. The rest are joined and move to
                // the source cell, with 13 added to currTextH for each moved line.
                string pagedText = "";
                string currText = "";
                int currTextH = 0;
                for (int j = 0; j < list.Count; j++)
                {
                    if (j < rowNum)
                    {
                        pagedText += (string)list[j];
                    }
                    else
                    {
                        currText += (string)list[j];
                        currTextH += lineH;
                    }
                }

                oldCs.setPropertyValue(oldRow, oldCol, (short)4102, (object)currText);
                oldCs.setPropertyValue(oldRow, oldCol, (short)4105, (object)currText);

                pagedCs.setPropertyValue(pagedRow, pagedCol, (short)4102, (object)pagedText);
                pagedCs.setPropertyValue(pagedRow, pagedCol, (short)4105, (object)pagedText);

                // If the moved text is taller than the source merge, each visible row of it grows
                // by ceil(difference / rowSpan). For example, 39 against 20 over 2 rows adds 10 to
                // each.
                com.fenterel.report.cellset.CellSetParser currParser = new com.fenterel.report.cellset.CellSetParser(oldCs);
                int oldCurrTextH = currParser.getMergedHeight(oldRow, oldCol, false);
                if (oldCurrTextH < currTextH)
                {
                    int rowSpan = currParser.getRowSpan(oldRow, oldCol, false);
                    int delta = (int)Math.Ceiling((currTextH - oldCurrTextH) * 1.0 / rowSpan);

                    int startRow = currParser.getMergedStartRow(oldRow, oldCol);
                    int endRow = currParser.getMergedEndRow(oldRow, oldCol);
                    for (int j = startRow; j <= endRow; j++)
                    {
                        if (!currParser.isRowVisible(j)) continue;
                        int rowHeight = currParser.getRowHeight(j);
                        oldCs.setPropertyValue(j, 0, (short)3101, (object)(rowHeight + delta));
                    }
                }
            }
        }

        /// <summary>
        /// Record of one merge cut by processMergedCellRowCut. It holds the rows and column it
        /// covered, the prior expression, the first cell's value, and row heights indexed by row -
        /// startRow.
        /// </summary>
        internal class SplitedMergeCell
        {
            private void InitBlock(SimplePager enclosingInstance)
            {
                this.enclosingInstance = enclosingInstance;
            }
            public SimplePager Enclosing_Instance
            {
                get
                {
                    return enclosingInstance;
                }

            }
            private SimplePager enclosingInstance;

            /// <summary>
            /// Stores the owning pager through InitBlock.
            /// </summary>
            public SplitedMergeCell(SimplePager enclosingInstance)
            {
                InitBlock(enclosingInstance);
            }
            /// <summary>
            /// The range from startRow to endRow is inclusive, and col is the column index in the
            /// source.
            /// </summary>
            public int startRow, endRow, col;
            public string mergeExp;
            public object value_Renamed;
            /// <summary>
            /// Has one entry per row from startRow to endRow, read back into property 3101.
            /// </summary>
            public int[] rowH;
        }
    }
}
