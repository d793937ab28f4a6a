/*
 * Splits each report table that has a GroupID into one table per distinct group value, then gives
 * each new table its own worksheet copied from the first sheet. Process builds the split tables,
 * swaps them into the ReportDataSet in place of the source table, and then calls GenerateSheets.
 * GenerateSheets reads the lists and the group table that Process leaves in fields. Tables and
 * sheets are named after the group name when GroupName is set, otherwise after the group ID value.
 * Markers that name the source table are rewritten to the new name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SolraDex.Framework.Office.Excel;
using SolraDex.Report.ExcelReport.DataEngine;

namespace SolraDex.Report.ExcelReport.Excel
{
    /// <summary>
    /// 模板处理类，用于处理模板指令
    /// </summary>
    public class TemplateProcessor 
    {
        /// <summary>
        /// 声明AsposeCells对象
        /// </summary>
        private AsposeCells _asposeCells = null;

        /// <summary>
        /// 声明ReportDataSet对象
        /// </summary>
        private ReportDataSet _reportDataSet = null;

        /// <summary>
        /// 声明分组表
        /// </summary>
        private ReportDataTable _groupDataTable = null;

        /// <summary>
        /// 新生成的DataTable结果集
        /// </summary>
        private List<ReportDataTable> _toAddDataTable = null;

        /// <summary>
        /// 准备删除的DataTable结果集
        /// </summary>
        private List<ReportDataTable> _toRemoveDataTable = null;

        /// <summary>
        /// 带参数的构造函数
        /// </summary>
        /// <param name="asposeCells">AsposeCells对象</param>
        /// <param name="reportDataSet">ReportDataSet对象</param>
        public TemplateProcessor(AsposeCells asposeCells, ReportDataSet reportDataSet) 
        {
            _asposeCells = asposeCells;
            _reportDataSet = reportDataSet;
        }

        /// <summary>
        /// 处理分组数据
        /// </summary>
        public void Process()
        {
            try
            {
                // 判断是否需要分组
                bool needGroup = false;
                // Set for each grouped table from its own GroupName.
                bool needGroupName = false;

                foreach (ReportDataTable itemTable in _reportDataSet.ReportTables)
                {
                    // 如果数据表的分组字段不为空
                    if (!string.IsNullOrEmpty(itemTable.GroupID))
                    {
                        needGroup = true;

                        _toAddDataTable = new List<ReportDataTable>();
                        _toRemoveDataTable = new List<ReportDataTable>();

                        _groupDataTable = itemTable;

                        DataView dataView = itemTable.Table.DefaultView;

                        DataTable distinctGroup;
                        needGroupName = !string.IsNullOrEmpty(itemTable.GroupName);

                        if (needGroupName)
                        {
                            // ToTable(true, ...) keeps only distinct value combinations. Example:
                            // rows (1,A), (1,A) and (2,B) give two groups: A with two rows and B
                            // with one.
                            distinctGroup = dataView.ToTable(true, new string[] { itemTable.GroupID, itemTable.GroupName });
                        }
                        else
                        {
                            distinctGroup = dataView.ToTable(true, new string[] { itemTable.GroupID });
                        }

                        foreach (DataRow rowItem in distinctGroup.Rows)
                        {
                            object groupValue = rowItem[itemTable.GroupID];
                            // Select() returns every row, and the static Equals compares the boxed
                            // values, so an int 1 matches another int 1 without building a filter
                            // expression string.
                            DataRow[] rows = itemTable.Table.Select().Where(row => Equals(row[itemTable.GroupID], groupValue)).ToArray();
                            // 克隆DataTable的结构
                            DataTable newDataTable = itemTable.Table.Clone();
                            // 把分组名称作为DataTable的名称
                            newDataTable.TableName = (needGroupName ? rowItem[itemTable.GroupName] : rowItem[itemTable.GroupID]).ToString();
                            // 将具有相同GroupID的所有行复制到新构造的DataTable中
                            foreach (DataRow newDataRow in rows)
                            {
                                // ImportRow copies the row's values into the clone, which keeps
                                // the source column schema and leaves the source table unchanged.
                                newDataTable.ImportRow(newDataRow);
                            }

                            _toAddDataTable.Add(new ReportDataTable(newDataTable));
                        }
                        // The source table is only queued here, because removing it from
                        // ReportTables inside the foreach over that list would throw.
                        _toRemoveDataTable.Add(itemTable);
                    }
                }

                // 如果需要分组，则从ReportDataSet移除之前的DataTable
                // 并添加新生成的DataTable
                if (needGroup)
                {
                    // Source tables are removed before the split tables are appended, so the new
                    // tables sit at the end of ReportTables.
                    foreach (ReportDataTable reportDataTable in _toRemoveDataTable)
                    {
                        _reportDataSet.ReportTables.Remove(reportDataTable);
                    }
                    foreach (ReportDataTable reportDataTable in _toAddDataTable)
                    {
                        _reportDataSet.ReportTables.Add(reportDataTable);
                    }
                }
            }
            catch (Exception ex)
            {
                Framework.Logging.Logger.Instance().Error("处理分组数据过程中发生错误！错误信息：" + ex.ToString());
                throw ex;
            }

            // 生成Sheet页
            GenerateSheets();
        }

        /// <summary>
        /// 生成Sheet页
        /// </summary>
        private void GenerateSheets()
        {
            try
            {
                // When no table was grouped, nothing happens and the workbook stays as the
                // template made it.
                if (_toAddDataTable != null && _toAddDataTable.Count > 0)
                {
                    foreach (ReportDataTable reportDataTable in _toAddDataTable)
                    {
                        // For each group, sheet 0 is copied and the copy is made active before it
                        // is renamed and its markers are rewritten.
                        _asposeCells.AddCopyAndActiveSheet(0);
                        _asposeCells.SetSheetName(reportDataTable.Table.TableName);
                        // Both the bracketed [Name]. form and the plain Name. form are rewritten;
                        // for example, Orders.Total becomes A.Total for group A.
                        _asposeCells.Replace("[" + _groupDataTable.Name + "].", "[" + reportDataTable.Table.TableName + "].");
                        _asposeCells.Replace(_groupDataTable.Name + ".", reportDataTable.Table.TableName + ".");
                    }
                    // Deleting sheet 0 after all the copies removes the template sheet, leaving
                    // one sheet per group. SetActiveSheet(0) then selects the first of those
                    // sheets.
                    _asposeCells.DeleteSheet(0);
                    _asposeCells.SetActiveSheet(0);
                }
            }
            catch (Exception ex)
            {
                Framework.Logging.Logger.Instance().Error("生成多Sheet模板过程中发生错误！错误信息：" + ex.ToString());
                throw ex;
            }
        }
    }
}
