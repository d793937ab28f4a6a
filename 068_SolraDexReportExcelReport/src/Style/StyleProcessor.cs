/*
 * Applies an XML-loaded ReportStyle to the workbook through AsposeCells. For each SheetStyle it
 * renames the sheet, then applies column settings, then row settings. Column settings run in a
 * fixed order: the list-based auto-fit, hidden, width and wrap settings first, then each Column
 * entry, so a per-column Width is set after any width from the list. A missing Style, Sheets,
 * Columns or Rows part is skipped without error, while any exception is logged and rethrown.
 */
using System;
using System.Collections.Generic;

using SolraDex.Framework.Office.Excel;
using SolraDex.Framework.Logging;

using AC = Aspose.Cells;

namespace SolraDex.Report.ExcelReport.Style
{
    /// <summary>
    /// 样式处理器类
    /// </summary>
    internal class StyleProcessor
    {
        private AsposeCells _asposeCell = null;
        private ReportStyle _reportStyle = null;

        public StyleProcessor(AsposeCells asposeCell, ReportStyle reportStyle)
        {
            this._asposeCell = asposeCell;
            this._reportStyle = reportStyle;
        }

        /// <summary>
        /// 处理样式信息
        /// </summary>
        public void Process()
        {
            try
            {
                // A null style or a missing Sheets element makes Process do nothing.
                if (_reportStyle != null && _reportStyle.ReportSheetsStyle != null)
                {
                    ProcessSheetsStyle(_reportStyle.ReportSheetsStyle);
                }
            }
            catch (Exception e)
            {
                Logger.Instance().Error("处理样式过程中发生错误！错误信息：" + Environment.NewLine + e.ToString());
                throw e;
            }
        }

        private void ProcessSheetsStyle(SheetsStyle sheetsStyle)
        {
            if (sheetsStyle.SheetStyles != null)
            {
                // Sheets are handled in the order of their Sheet elements.
                foreach (SheetStyle sheetStyle in sheetsStyle.SheetStyles)
                {
                    ProcessSheetStyle(sheetStyle);
                    ProcessColumnsStyle(sheetStyle.ColumnsStyle);
                    ProcessRowsStyle(sheetStyle.RowsStyle);
                }
            }
        }

        private void ProcessSheetStyle(SheetStyle sheetStyle)
        {
            if (sheetStyle.Title != string.Empty)
            {
                _asposeCell.SetSheetName(sheetStyle.SheetIndex, sheetStyle.Title);
            }
        }

        private void ProcessColumnsStyle(ColumnsStyle columnsStyle)
        {
            try
            {
                if (columnsStyle == null)
                {
                    return;
                }

                int columnIndex;

                // Each group runs only when its attribute lists at least one column; for example,
                // AutoFitColumns "1,4" auto-fits columns 1 and 4.
                if (columnsStyle.GetAutoFitColumns().Count > 0)
                {
                    List<int> autoFitColumns = columnsStyle.GetAutoFitColumns();
                    foreach (int autoFitColumn in autoFitColumns)
                    {
                        columnIndex = autoFitColumn;
                        _asposeCell.SetColumnAutoFit(columnIndex);
                    }
                }
                if (columnsStyle.GetHiddenColumns().Count > 0)
                {
                    List<int> hiddenColumns = columnsStyle.GetHiddenColumns();
                    foreach (int hiddenColumn in hiddenColumns)
                    {
                        columnIndex = hiddenColumn;
                        _asposeCell.HideColumn(columnIndex);
                    }
                }
                // Keys are list positions, so "15,30" sets column 0 to 15 and column 1 to 30.
                if (columnsStyle.GetColulmnsWidth().Count > 0)
                {
                    Dictionary<int, double> columnsWidth = columnsStyle.GetColulmnsWidth();

                    foreach (KeyValuePair<int, double> item in columnsWidth)
                    {
                        _asposeCell.SetColumnWidth(item.Key, item.Value);
                    }
                }
                if (columnsStyle.GetWrapTextColulmns().Count > 0)
                {
                    List<int> wrapTextColumns = columnsStyle.GetWrapTextColulmns();

                    foreach (int wrapTextColumn in wrapTextColumns)
                    {
                        _asposeCell.WrapText(wrapTextColumn);
                    }
                }

                // Per-column entries run last, so their settings come after the list-based ones
                // for the same column.
                foreach (ColumnStyle columnStyle in columnsStyle.ColumnStyles)
                {
                    ProcessColumnStyle(columnStyle);
                }
            }
            catch (Exception e)
            {
                Logger.Instance().Error("处理报表列样式过程中发生错误！错误信息：" + Environment.NewLine + e.ToString());
                throw e;
            }
        }

        private void ProcessColumnStyle(ColumnStyle columnStyle)
        {
            if (columnStyle.Merge)
            {
                // The merge ends at the row from GetRowEndCount, which is the workbook's
                // GetLastRowIndex.
                _asposeCell.MergeSameDataInSameColumnWithEndRow(
                    columnStyle.MergeStartRow,
                    columnStyle.ColumnIndex,
                    GetRowEndCount(columnStyle.ColumnIndex, columnStyle.MergeStartRow));
            }
            if (columnStyle.AutoFit)
            {
                _asposeCell.SetColumnAutoFit(columnStyle.ColumnIndex);
            }
            if (columnStyle.Hidden)
            {
                _asposeCell.HideColumn(columnStyle.ColumnIndex);
            }
            // A width of zero (the default) or below leaves the column width untouched.
            if (columnStyle.Width > 0.0)
            {
                _asposeCell.SetColumnWidth(columnStyle.ColumnIndex, columnStyle.Width);
            }
            if (columnStyle.WrapText)
            {
                _asposeCell.WrapText(columnStyle.ColumnIndex);
            }
        }

        private void ProcessRowsStyle(RowsStyle rowsStyle)
        {
            try
            {
                if (rowsStyle == null)
                {
                    return;
                }
                if (rowsStyle.AutoFit)
                {
                    // Row auto-fit covers AutoFitStartRow through the workbook's last row index.
                    _asposeCell.SetRowsAutoFit(rowsStyle.AutoFitStartRow, GetRowEndCount(0, rowsStyle.AutoFitStartRow));
                }

                foreach (RowStyle rowStyle in rowsStyle.RowStyles)
                {
                    ProcessRowStyle(rowStyle);
                }
            }
            catch (Exception e)
            {
                Logger.Instance().Error("处理报表行样式过程中发生错误！错误信息：" + Environment.NewLine + e.ToString());
                throw e;
            }
        }

        private void ProcessRowStyle(RowStyle rowStyle)
        {
        }

        private int GetRowEndCount(int columnIndex, int startRowIndex)
        {
            return _asposeCell.GetLastRowIndex();
        }
    }
}
