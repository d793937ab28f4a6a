/*
 * Merges a sub-report cell set into a host cell set at the position of one anchor cell. The
 * constructor first prunes the sub-report: rows and columns that are hidden, and rows printed as
 * page header or footer, are removed, while index 0 is kept because it holds the row and column
 * property cells. extendSubRpt then measures how many blank rows below and blank columns right of
 * the anchor can take the sub-report, and inserts only the shortfall. It then places every
 * sub-report cell in the host and copies right and bottom borders onto the neighbouring host
 * cells. Pruning must run before extendSubRpt reads RowSize and ColSize.
 */
using System;
using com.fenterel.bases.util;
using com.fenterel.report.cellset;

namespace com.fenterel.report.engine
{
    /// <summary>
    ///     子报表处理程序
    /// </summary>
    internal class SubRpt
    {
        /// <summary>
        /// Property ids passed to getPropValue and setPropValue; each LEFT/RIGHT and TOP/BOTTOM
        /// group is paired so one cell's right or bottom border can be copied onto a neighbour's
        /// left or top border.
        /// </summary>
        private const int CALCREPRINT_TYPE = 3103;
        private const int CDT = 4101;
        private const int PROPERTY_VISIBLE = 4106;
        private const int LEFT_BORDER_STYLE = 4401;
        private const int LEFT_BORDER_WIDTH = 4402;
        private const int LEFT_BORDER_COLOR = 4403;
        private const int RIGHT_BORDER_STYLE = 4404;
        private const int RIGHT_BORDER_WIDTH = 4405;
        private const int RIGHT_BORDER_COLOR = 4406;
        private const int TOP_BORDER_STYLE = 4407;
        private const int TOP_BORDER_WIDTH = 4408;
        private const int TOP_BORDER_COLOR = 4409;
        private const int BOTTOM_BORDER_STYLE = 4410;
        private const int BOTTOM_BORDER_WIDTH = 4411;
        private const int BOTTOM_BORDER_COLOR = 4412;

        private int BlankRowNum
        {
            get
            {
                // Starts at RowMerge - 1 because the anchor's own merged rows already give room.
                // It scans the rows below the merge across the columns from cell.Col to cell.Col +
                // subRpt.ColSize, clipped to cs.ColSize, and stops at the first row holding a cell
                // whose CDT is not blank; null cells count as blank. Example: anchor at row 5 with
                // RowMerge 2 gives 1; row 7 is blank, giving 2; row 8 has content, so the result
                // is 2.
                int blankRows = cell.RowMerge - 1;
                int startRow = cell.Row + cell.RowMerge;
                int endCol = System.Math.Min (cs.ColSize, cell.Col + subRpt.ColSize);
                for (int row = startRow, rowSize = cs.RowSize; row < rowSize; row++)
                {
                    for (int col = cell.Col; col < endCol; col++) {
                        ExtCell extCell = cs.getCell (row, col);
                        if (extCell != null && !CellPropertyDefine.CDT_BLANK.Equals (extCell.getPropValue (CDT))) {
                            return blankRows;
                        }
                    }
                    blankRows++;
                }
                return blankRows;
            }
        }

        private int BlankColNum
        { 
            get
            {
                // Same scan for columns to the right of the merge, with rows clipped to the host's
                // DataBegin..DataEnd range.
                int blankCols = cell.ColMerge - 1; int startCol = cell.Col + cell.ColMerge; int startRow = System.Math.Max (cs.DataBegin, cell.Row);
                int endRow = System.Math.Min (cs.DataEnd, cell.Row + subRpt.RowSize);
                for (int col = startCol, colSize = cs.ColSize; col < colSize; col++) {
                    for (int row = startRow; row < endRow; row++) {
                        ExtCell extCell = cs.getCell (row, col);
                        if (extCell != null && !CellPropertyDefine.CDT_BLANK.Equals (extCell.getPropValue (CDT)))
                            return blankCols;
                    }
                    blankCols++;
                }
                return blankCols;
            }
        }
        private ExtCellSet cs;
        private ExtCellSet subRpt;
        private ExtCell cell;
        internal SubRpt(ExtCellSet cs, ExtCell cell, ExtCellSet subRpt) {
            this.cs = cs;
            this.cell = cell;
            this.subRpt = subRpt;
            clean ();
        }

        private bool canExportRow( int row )
        {
            // Row properties sit in column 0; a missing property cell means the row is exported.
            // Visible == false, or a print type of page header or page footer, excludes the row.
            ExtCell cell = subRpt.getCell (row, 0) ;
            if (cell == null)
                return true;
            object propValue = cell.getPropValue (PROPERTY_VISIBLE);
            if (propValue != null && propValue.Equals(false))
                return false;
            object propValue2 = cell.getPropValue (CALCREPRINT_TYPE);
            return propValue2 == null || (
                                                   !propValue2.Equals (CellPropertyDefine.CRT_PAGE_HEADER) && !propValue2.Equals (CellPropertyDefine.CRT_PAGE_FOOTER));
        }

        private bool canExportCol( int col )
        {
            // Columns are checked only for visibility, read from the property cell in row 0.
            ExtCell cell = subRpt.getCell(0, col) ;
            if (cell == null)
                return true;
            object propValue = cell.getPropValue (PROPERTY_VISIBLE);
            return propValue == null || propValue.Equals(true);
        }

        private void clean()
        {
            // Both loops run from the end down to index 1, so a removal never shifts an index that
            // is still to be visited, and the row-0/column-0 property lines are never removed.
            for (int i = subRpt.RowSize - 1; i > 0; i--)
            {
                if (!canExportRow (i))
                    subRpt.removeRow (i);
            }
            for (int j = subRpt.ColSize - 1; j > 0; j--)
            {
                if (!canExportCol (j))
                    subRpt.removeCol (j);
            }
        }

        private bool isCsRowVisible(int row)
        {
            // Host-side visibility test: a row with no property cell, or no Visible value, counts
            // as visible.
            ExtCell cell = cs.getCell (row, 0) ;
            if (cell == null)
                return true;
            object propValue = cell.getPropValue (PROPERTY_VISIBLE);
            return propValue == null || propValue.Equals(true);
        }

        private bool isCsColVisible( int col )
        {
            ExtCell cell = cs.getCell(0, col) ;
            if (cell == null)
                return true;
            object propValue = cell.getPropValue (PROPERTY_VISIBLE);
            return propValue == null || propValue.Equals(true);
        }

        /**  
         * 将子报表简单展开到主报表上 ,将子报表的格式和主报表合并起来
         */
        internal virtual void extendSubRpt()
        {
            int row = cell.Row;
            // Number of sub-report data rows, excluding property row 0. The anchor row plus
            // blankRowNum rows already give blankRowNum + 1 rows of room, so only the rest is
            // inserted. Example: 6 sub-report rows give rowSize 5; with row 10 and blankRowNum 2,
            // two rows are inserted at 13.
            int rowSize = subRpt.RowSize - 1;
            int blankRowNum = BlankRowNum;
            int rowToInsert = row + blankRowNum + 1;
            int rowsToInsert = rowSize - blankRowNum - 1;
            if (rowsToInsert < 0) {
                rowsToInsert = 0;
            }
            cs.insertRow (rowToInsert, rowsToInsert);
            for (int i = rowToInsert; i < rowToInsert + rowsToInsert; i++) {
                if (cs.getCell (i, 0) == null)
                {
                    // Fills a missing property cell on each newly inserted host row from the
                    // matching sub-report row. Traced with the numbers above: host row 13 takes
                    // sub row 5 - 13 - 2 + 13 + 1 = 4, and host row 14 takes sub row 5. This
                    // agrees with the row + j - 1 placement used below.
                    cs.setCell (i, 0, subRpt.getCell (rowSize - rowToInsert - rowsToInsert + i + 1, 0));
                }
            }
            int col = cell.Col;
            int subColCount = subRpt.ColSize - 1;
            int blankColNum = BlankColNum;
            int colToInsert = col + blankColNum + 1;
            // Column counterpart of the row arithmetic: the room is blankColNum + 1 columns, and
            // colsToInsert is clamped at 0 when the blank space already suffices.
            int colsToInsert = subColCount - blankColNum - 1;
            if (colsToInsert < 0) {
                colsToInsert = 0;
            }
            int colSize = cs.ColSize;
            //个格子被纵向扩展（使行数等于子报表的行数），但不包括子报表存在子报表的情况
            //在纵向扩展后，横向扩展，个格子横向数目至少应与子报表相同（包括子报表存在子报表的情况），否则出错。
            cs.insertCol( colToInsert, colsToInsert, row, row + rowSize - 1, false );
            // Host columns at or beyond the old ColSize take any missing column property cell from
            // sub-report column i - col + 1, matching the col + k - 1 placement.
            for( int i = colSize; i < colToInsert + colsToInsert; i++ )
                if( cs.getCell( 0, i ) == null )
                    cs.setCell( 0, i, subRpt.getCell( 0, i - col + 1 ) );
            //!! 包括数据行上下的表头。不管表头是否可见，都必须显示。
            for (int j = 1; j <= rowSize; j++)
            {
                for (int k = 1; k <= subColCount; k++)
                {
                    ExtCell subCell = subRpt.getCell (j, k);
                    // Null cells and covered cells inside a merge are skipped; only the origin
                    // cell of a merge is placed. The placed cell's engine.propEngMap is reset to
                    // null before it moves into the host.
                    if (subCell == null || subRpt.isMerged (j, k))
                        continue;
                    subCell.engine.propEngMap = null;
                    cs.setCell (row + j - 1, col + k - 1, subCell);
                    // When the cell ends on the last sub-report column, each host cell just to its
                    // right, in rows up to min(EndRow, rowToInsert - 1), takes the cell's right
                    // border as its left border, so the shared edge draws the same.
                    if (subCell.EndCol == col + subColCount - 1)
                    {
                        for (int l = subCell.Row; l <= Math.Min (subCell.EndRow, rowToInsert - 1); l++)
                        {
                            ExtCell neighbor = cs.getCell (l, subCell.EndCol + 1);
                            if (neighbor != null)
                            {
                                neighbor.setPropValue (LEFT_BORDER_STYLE, subCell.getPropValue (RIGHT_BORDER_STYLE));
                                neighbor.setPropValue (LEFT_BORDER_WIDTH, subCell.getPropValue (RIGHT_BORDER_WIDTH));
                                neighbor.setPropValue (LEFT_BORDER_COLOR, subCell.getPropValue (RIGHT_BORDER_COLOR));
                            }
                        }
                    }
                    // When the cell ends on the last sub-report row, each host cell directly below
                    // it takes the cell's bottom border as its top border.
                    if (subCell.EndRow == row + rowSize - 1)
                    {
                        for (int l = subCell.Col; l <= subCell.EndCol; l++)
                        {
                            ExtCell neighbor = cs.getCell (subCell.EndRow + 1, l);
                            if (neighbor != null)
                            {
                                neighbor.setPropValue (TOP_BORDER_STYLE, subCell.getPropValue (BOTTOM_BORDER_STYLE));
                                neighbor.setPropValue (TOP_BORDER_WIDTH, subCell.getPropValue (BOTTOM_BORDER_WIDTH));
                                neighbor.setPropValue (TOP_BORDER_COLOR, subCell.getPropValue (BOTTOM_BORDER_COLOR));
                            }
                        }
                    }
                }
            }
        }
    }
}
