/*
 * Fills a workbook template through AsposeCells with report data in push mode. Process first
 * merges extra values into the static ReportParam.Params and pushes them to the workbook. It then
 * reshapes each table's DataTable (row numbers, picture bytes, header and column-definition cells)
 * before pushing that table. Finally it blanks any "&=" markers left on each table's sheet.
 * Because ReportParam.Params is shared static state, the keys added here and the "ReportPicture"
 * entry removed here stay changed for later readers. Any exception is logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data;

using SolraDex.Framework;
using SolraDex.Framework.Data;
using SolraDex.Framework.Logging;
using SolraDex.Framework.Office.Excel;
using SolraDex.Framework.Web.TemplateEngine;

using SolraDex.Report.ExcelReport.Formula;

namespace SolraDex.Report.ExcelReport.DataEngine
{
    /// <summary>
    /// 报表数据处理类，采用推模式生成表格结果
    /// </summary>
    internal class DataProcessor
    {
        /// <summary>
        /// The workbook wrapper and table set given to the constructor; every step reads and writes
        /// through these two.
        /// </summary>
        private AsposeCells _asposeCell = null;
        private ReportDataSet _reportDataSet = null;

        public DataProcessor(AsposeCells asposeCell, ReportDataSet reportDataSet)
        {
            _asposeCell = asposeCell;
            _reportDataSet = reportDataSet;
        }

        public void Process()
        {
            try
            {
                // Parameters go first so that a picture table added to ReportTables here is also
                // processed by the loop below, and so the row-count and "$" column keys exist
                // before any table is pushed.
                ProcessParams();

                foreach (ReportDataTable reportDataTable in _reportDataSet.ReportTables)
                {
                    // Preparation may replace reportDataTable.Table with a rebuilt DataTable, so
                    // it must finish before the table is pushed.
                    PreparingProcess(reportDataTable);

                    ProcessReportDataTable(reportDataTable);
                }

                // Runs last so only markers that no parameter or table used are cleared.
                ClearRedundanceReferences();
            }
            catch (Exception e)
            {
                Logger.Instance().Error("处理数据过程中发生错误！错误信息：" + Environment.NewLine + e.ToString());
                throw e;
            }
        }

        private void ProcessParams()
        {
            // A DataTable stored under "ReportPicture" becomes an extra report table and is then
            // removed from Params, so it is not also pushed as a plain parameter.
            if (ReportParam.Params.ContainsKey("ReportPicture"))
            {
                _reportDataSet.ReportTables.Add(new ReportDataTable(ReportParam.Params["ReportPicture"] as DataTable));
                ReportParam.Params.Remove("ReportPicture");
            }

            foreach (ReportDataTable table in _reportDataSet.ReportTables)
            {
                // Adds one "<Name>_RowCount" key per table; for example, a table named Orders with
                // 12 rows yields Orders_RowCount = 12. A key that already exists is kept as is.
                if (!ReportParam.Params.ContainsKey(table.Name + "_RowCount"))
                {
                    ReportParam.Params.Add(table.Name + "_RowCount", table.RowNum());
                }

                foreach (DataColumn column in table.Table.Columns)
                {
                    // A column whose name contains "$" becomes a parameter holding its first-row
                    // value as text. Empty tables and names already in Params are skipped.
                    if (column.ColumnName.IndexOf("$") > -1 && table.Table.Rows.Count > 0 && !ReportParam.Params.ContainsKey(column.ColumnName))
                    {
                        ReportParam.Params.Add(column.ColumnName, table.Table.Rows[0][column.ColumnName].ToString());
                    }
                }
            }

            _asposeCell.Progress(ReportParam.Params);

            // The textual "&=$" replacement pass runs only when ContainParamEnable is set.
            if (Config.ReportConfig.Report.ContainParamEnable)
            {
                ProcessReplaceParams();
            }
        }

        private void ProcessReportDataTable(ReportDataTable reportDataTable)
        {
            // Hands the prepared DataTable to the workbook wrapper, which does the actual filling.
            _asposeCell.Progress(reportDataTable.Table);
        }

        /// <summary>
        /// 对报表表格数据进行预处理
        /// </summary>
        /// <param name="reportDataTable"></param>
        private void PreparingProcess(ReportDataTable reportDataTable)
        {
            //生成自动编号列
            if (reportDataTable.AutoNumber && !reportDataTable.Table.Columns.Contains("RowNumber"))
            {
                // Clone copies only the schema, so rows are re-imported below. The added RowNumber
                // column auto-increments from 1, numbering the imported rows in order. A table
                // that already has RowNumber is left alone, so a second run adds no second column.
                DataTable newTable = reportDataTable.Table.Clone();

                DataColumn rowNumberColumn = new DataColumn("RowNumber");
                rowNumberColumn.AutoIncrement = true;
                rowNumberColumn.AutoIncrementSeed = 1;
                newTable.Columns.Add(rowNumberColumn);

                foreach (DataRow row in reportDataTable.Table.Rows)
                {
                    newTable.ImportRow(row);
                }

                // The table is replaced rather than altered in place, so code holding the old
                // DataTable does not see the new column.
                reportDataTable.Table = newTable;
            }

            //生成自动Image列
            if (reportDataTable.GetPictureColumns().Count > 0)
            {
                ProcessPictureData(reportDataTable);
            }

            //生成自动列头
            if (reportDataTable.AutoHeader)
            {
                // Writes the table's column names into its header row on the sheet.
                ReportHeader reportHeader = new ReportHeader(_asposeCell, reportDataTable);
                reportHeader.GenerateHeader();
            }

            //生成自动列定义
            if (reportDataTable.AutoColumnDefine)
            {
                ColumnDefine columnDefine = new ColumnDefine(_asposeCell, reportDataTable);
                columnDefine.GenerateColumnDefine();
            }
        }

        /// <summary>
        /// Replaces each listed picture column, which holds file paths, with an Object column of
        /// image bytes. The work is done on a copy so the path values stay readable in the original
        /// while the copy is filled. Listed names that are not columns of the table are ignored.
        /// </summary>
        private void ProcessPictureData(ReportDataTable reportDataTable)
        {
            string picturePath = "";
            DataTable copyTable = reportDataTable.Table.Copy();

            foreach (string pictureColumn in reportDataTable.GetPictureColumns())
            {
                if (reportDataTable.Table.Columns[pictureColumn] != null)
                {
                    // Removing and re-adding the column makes it Object-typed and moves it to the
                    // end of the copy, with DBNull in every row until a picture is stored.
                    copyTable.Columns.Remove(pictureColumn);

                    DataColumn newColumn = new DataColumn(pictureColumn, typeof(Object));
					copyTable.Columns.Add(newColumn);
					
                    reportDataTable.Table.Columns.Add();

                    for (int i = 0; i < reportDataTable.Table.Rows.Count; i++)
                    {
                        // Paths are resolved through PictureHelper, so a name not found as given
                        // is tried under the configured image folder. Rows whose file is missing
                        // keep DBNull.
                        picturePath = reportDataTable.Table.Rows[i][pictureColumn].ToString();
                        if (System.IO.File.Exists(PictureHelper.Instance().GetPictureFullName(picturePath)))
                        {
                            copyTable.Rows[i][pictureColumn] = PictureHelper.Instance().GetDataByPicturenFullName(PictureHelper.Instance().GetPictureFullName(picturePath));
                        }
                    }
                }
            }

            // The copy, with bytes in place of paths, becomes the table that is pushed.
            reportDataTable.Table = copyTable;
        }

        private void ProcessReplaceParams()
        {
            //处理通用参数//////////////////////////////////////////////////////////////////////////

            string replaceValue = "";

            foreach (string key in ReportParam.Params.Keys)
            {
                // Each key K is searched as the literal text "&=$K" on every sheet and replaced
                // with the value's string form. For example, with Params["Title"] = "Sales",
                // "&=$Title" becomes "Sales".
                replaceValue = "&=$" + key;

                foreach (Aspose.Cells.Worksheet sheet in _asposeCell.Worksheets)
                {
                    if (_asposeCell.FindStringContains(sheet.Index, replaceValue) != null)
                    {
                        _asposeCell.Replace(sheet.Index, "&=$" + key, ReportParam.Params[key].ToString());
                    }
                }
            }

            //处理表格单元处理///////////////////////////////////////////////////////////////////////

            foreach (ReportDataTable table in _reportDataSet.ReportTables)
            {
                // Table markers look like "&=$<table name>_...". On each sheet the first cell
                // containing one is parsed by TableFormula into a map from text to replacement,
                // and each pair is then replaced across that sheet.
                replaceValue = "&=$" + table.Name + "_";
                TableFormula formula = null;

                string originalValue = "";
                Dictionary<string, string> replaceValues = null;

                foreach (Aspose.Cells.Worksheet sheet in _asposeCell.Worksheets)
                {
                    if (_asposeCell.FindStringContains(sheet.Index, replaceValue) != null)
                    {
                        originalValue = _asposeCell.FindStringContains(sheet.Index, replaceValue).StringValue;
                        formula = new TableFormula(table);
                        replaceValues = formula.AnalysisFormula(originalValue);

                        foreach (string k in replaceValues.Keys)
                        {
                            _asposeCell.Replace(sheet.Index, k, replaceValues[k]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 清除剩余的引用
        /// </summary>
        private void ClearRedundanceReferences()
        {
            // Blanks every remaining "&=" cell on each table's sheet. Each PutValue("") removes
            // one match, and the loop stops once FindStringContains returns null.
            string replaceValue = "&=";

            foreach (ReportDataTable table in _reportDataSet.ReportTables)
            {
                while (_asposeCell.FindStringContains(table.SheetIndex, replaceValue) != null)
                {
                    _asposeCell.FindStringContains(table.SheetIndex, replaceValue).PutValue("");
                }
            }
        }
    }
}
