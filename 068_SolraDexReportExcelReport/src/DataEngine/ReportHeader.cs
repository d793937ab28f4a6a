/*
 * Writes a table's column names into one row of its sheet, one name per cell, starting at
 * HeaderStartColumn. The end column defaults to the position of the last name; a non-zero
 * HeaderEndColumn replaces it. For example, start 2 with 4 columns writes cells 2 to 5. Errors are
 * logged and rethrown.
 */
using System;
using System.Collections.Generic;

using SolraDex.Framework.Office.Excel;
using SolraDex.Framework.Data;
using SolraDex.Framework.Logging;

namespace SolraDex.Report.ExcelReport.DataEngine
{
    /// <summary>
    /// 报表的列头生成器
    /// </summary>
    internal class ReportHeader
    {
        private AsposeCells _asposeCells = null;
        private ReportDataTable _reportDataTable = null;

        public ReportHeader(AsposeCells asposeCells, ReportDataTable reportDataTable)
        {
            _asposeCells = asposeCells;
            _reportDataTable = reportDataTable;
        }

        public void GenerateHeader()
        {
            try
            {
                List<string> columnNames = _reportDataTable.Fields();
                int startRowIndex = _reportDataTable.HeaderStartColumn;
                // With HeaderEndColumn set, an end past start + count - 1 makes the columnNames
                // index go out of range, and that exception is logged and rethrown.
                int endRowIndex = columnNames.Count + startRowIndex - 1;

                if (_reportDataTable.HeaderEndColumn != 0)
                {
                    endRowIndex = _reportDataTable.HeaderEndColumn;
                }

                for (int i = startRowIndex; i <= endRowIndex; i++)
                {
                    _asposeCells.SetCellValue(_reportDataTable.SheetIndex, _reportDataTable.HeaderRowIndex, i, columnNames[i - startRowIndex]);
                }
            }
            catch (Exception e)
            {
                Logger.Instance().Error("生成列头过程中发生错误！错误信息：" + Environment.NewLine + e.ToString());
                throw e;
            }
        }
    }
}
