/*
 * Writes data-binding markers of the form &=TableName.Field into one row of a worksheet, one
 * marker per field of a ReportDataTable. The sheet, the row and the starting column all come from
 * that ReportDataTable. Failures are logged and rethrown.
 */
using System;
using System.Collections.Generic;
using SolraDex.Framework.Office.Excel;

namespace SolraDex.Report.ExcelReport.DataEngine
{
    class ColumnDefine
    {
        /// <summary>
        /// AsposeCells 对象
        /// </summary>
        private AsposeCells _asposeCells = null;

        /// <summary>
        /// ReportDataTable 对象
        /// </summary>
        private ReportDataTable _reportDataTable = null;

        /// <summary>
        /// 带参构造函数
        /// </summary>
        /// <param name="asposeCells">AsposeCells 对象</param>
        /// <param name="reportDataTable">ReportDataTable 对象</param>
        public ColumnDefine(AsposeCells asposeCells, ReportDataTable reportDataTable)
        {
            _asposeCells = asposeCells;
            _reportDataTable = reportDataTable;
        }

        /// <summary>
        /// 生成列定义
        /// </summary>
        public void GenerateColumnDefine()
        {
            try
            {
                List<string> fieldList = _reportDataTable.Fields();
                // 列定义起始列
                int firstColumn = _reportDataTable.ColumnDefineStartColumn;
                // 列定义结束列
                int lastColumn = fieldList.Count + firstColumn - 1;
                // 如果列定义结束列被用户定义
                // 则使用用户定义的结束列
                if (_reportDataTable.ColumnDefineEndColumn != 0)
                {
                    // A nonzero ColumnDefineEndColumn overrides the computed end. A smaller value
                    // writes only the leading fields. A value past the last field makes
                    // fieldList[colIndex - firstColumn] throw, and that exception is logged and
                    // rethrown.
                    lastColumn = _reportDataTable.ColumnDefineEndColumn;
                }
                // 按照列名写入列定义
                for (int colIndex = firstColumn; colIndex <= lastColumn; colIndex++)
                {
                    // Example: start column 2, table Orders and fields Id and Total give
                    // &=Orders.Id in column 2 and &=Orders.Total in column 3.
                    _asposeCells.SetCellValue(_reportDataTable.SheetIndex, _reportDataTable.ColumnDefineRowIndex, colIndex, "&=" + _reportDataTable.Name + "." + fieldList[colIndex - firstColumn]);
                }
            }
            catch (Exception ex)
            {
                Framework.Logging.Logger.Instance().Error("生成列定义过程中发生错误！错误信息：" + System.Environment.NewLine + ex.ToString());
                throw ex;
            }
        }
    }
}
