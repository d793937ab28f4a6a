/*
 * Builds the data set and style that a report is rendered from, choosing one of three sources from
 * the given parameters: a serialized XML report definition, a SQL statement, or an in-memory
 * DataTable. For SQL and DataTable sources it builds a single table with an automatic header in
 * row 0 and column definitions in row 1, styled as one sheet with auto-fit rows. When the chosen
 * template workbook does not exist, it first creates a blank one. The template location comes from
 * ExcelTemplate.Instance, whose Init must run before CreateTempTemplate reads FileFullPath. The
 * static Report is shared by all instances and is replaced under a lock by each initialization.
 */
using System;
using System.Data;
using System.IO;
using System.Collections.Generic;
using SolraDex.Report.ExcelReport.DataEngine;
using SolraDex.Report.ExcelReport.Excel;
using SolraDex.Report.ExcelReport.Style;
using SolraDex.Report.ExcelReport.Config;
using SolraDex.Framework.Util.Serialization;
using SolraDex.Framework.Logging;
using SolraDex.Framework.IO;
using SolraDex.Framework.Office.Excel;

namespace SolraDex.Report.ExcelReport.Config
{
    /// <summary>
    /// 报表配置相关类
    /// 用于执行模板的初始化及序列化操作
    /// </summary>
    public class ReportConfig
    {
        /// <summary>
        /// 报表数据集
        /// </summary>
        private ReportDataSet _reportDataSet = null;

        /// <summary>
        /// 报表样式对象
        /// </summary>
        private ReportStyle _reportStyle = null;

        /// <summary>
        /// 使用静态对象声明报表对象
        /// 这样当不同客户端反序列化同一模板时只会第一次反序列化
        /// 从而达到提高性能的目的
        /// </summary>
        static private Report _report = null;

        /// <summary>
        /// 报表对象同步锁
        /// </summary>
        static private readonly object _reportLock = new object();

        /// <summary>
        /// 带参的构造函数，实例化时直接初始化
        /// </summary>
        /// <param name="config">报表配置参数</param>
        public ReportConfig(ReportConfigParameter config)
        {
            // The branches are tested in order and the first match wins, so SQL with a path and
            // name beats the DataTable cases. A name given alone, or with SQL but no path, takes
            // the XML branch under the configured template directory. With none of TemplateName,
            // Table or Sql set, no branch runs, and ReportSet and ReportStyle stay null.
            try
            {
                string filePath;

                if (!string.IsNullOrEmpty(config.TemplatePath) && !string.IsNullOrEmpty(config.TemplateName) && !string.IsNullOrEmpty(config.Sql))
                {
                    // TrimEnd drops trailing backslashes, so directory C:\T\ and name Sales give
                    // C:\T\Sales.xml with a single separator.
                    filePath = config.TemplatePath.TrimEnd('\\') + "\\" + config.TemplateName + ".xml";
                    ExcelTemplate.Instance().Init(config.TemplatePath, config.TemplateName);
                    // Init sets the template location, and the data set and style are then built
                    // from the SQL statement rather than from an XML definition.
                    InitReportConfigBySql(config.Sql);
                }
                else if (!string.IsNullOrEmpty(config.TemplatePath) && !string.IsNullOrEmpty(config.TemplateName) && config.Table == null)
                {
                    filePath = config.TemplatePath.TrimEnd('\\') + "\\" + config.TemplateName + ".xml";
                    ExcelTemplate.Instance().Init(config.TemplatePath, config.TemplateName);
                    // The XML definition must exist; InitReportConfig throws when the file is
                    // missing or does not end in .xml.
                    InitReportConfig(filePath);
                }
                else if (!string.IsNullOrEmpty(config.TemplateName) && config.Table == null)
                {
                    // The directory comes from ApplicationConfig, which reads it from the
                    // TemplatePath app setting.
                    filePath = ApplicationConfig.Instance().TemplatePath + "\\" + config.TemplateName + ".xml";
                    ExcelTemplate.Instance().Init(ApplicationConfig.Instance().TemplatePath, config.TemplateName);
                    InitReportConfig(filePath);
                }
                else if (!string.IsNullOrEmpty(config.TemplatePath) && !string.IsNullOrEmpty(config.TemplateName) && config.Table != null)
                {
                    ExcelTemplate.Instance().Init(config.TemplatePath, config.TemplateName);
                    // This must follow Init, because FileFullPath is only resolved there, possibly
                    // to the reserve file name when the regular template file is missing.
                    CreateTempTemplate(ExcelTemplate.Instance().FileFullPath);
                    InitReportConfigByDataTable(config.Table);
                }
                else if (!string.IsNullOrEmpty(config.TemplatePath) && config.Table != null)
                {
                    // Without a template name, the name in
                    // ReportConstParams.ExcelReportEmptyTemplate is used. Every path-only
                    // DataTable report therefore shares one blank workbook in that directory,
                    // which is created once and then reused.
                    ExcelTemplate.Instance().Init(config.TemplatePath, ReportConstParams.ExcelReportEmptyTemplate);
                    CreateTempTemplate(ExcelTemplate.Instance().FileFullPath);
                    InitReportConfigByDataTable(config.Table);
                }
                else if (config.Table != null)
                {
                    // A table with a name but no path also lands here. For example, TemplateName
                    // Sales plus a table uses the empty template under the configured directory
                    // and ignores the name.
                    ExcelTemplate.Instance().Init(ApplicationConfig.Instance().TemplatePath, ReportConstParams.ExcelReportEmptyTemplate);
                    CreateTempTemplate(ExcelTemplate.Instance().FileFullPath);
                    InitReportConfigByDataTable(config.Table);
                }
                else if (!string.IsNullOrEmpty(config.TemplatePath) && !string.IsNullOrEmpty(config.Sql))
                {
                    ExcelTemplate.Instance().Init(config.TemplatePath, ReportConstParams.ExcelReportEmptyTemplate);
                    CreateTempTemplate(ExcelTemplate.Instance().FileFullPath);
                    InitReportConfigBySql(config.Sql);
                }
                else if (!string.IsNullOrEmpty(config.Sql))
                {
                    ExcelTemplate.Instance().Init(ApplicationConfig.Instance().TemplatePath, ReportConstParams.ExcelReportEmptyTemplate);
                    CreateTempTemplate(ExcelTemplate.Instance().FileFullPath);
                    InitReportConfigBySql(config.Sql);
                }
            }
            catch (Exception ex)
            {
                // Errors already logged inside InitReportConfig are logged a second time here
                // before the rethrow.
                Logger.Instance().Error("初始化配置信息过程中发生错误！错误信息：" + System.Environment.NewLine + ex.ToString());
                throw ex;
            }
        }

        /// <summary>
        /// Sets only TemplateName, so it takes the XML branch under the configured template
        /// directory.
        /// </summary>
        public ReportConfig(string reportName)
            : this(new ReportConfigParameter() { TemplateName = reportName })
        {
        }

        /// <summary>
        /// Takes the XML branch with an explicit template directory.
        /// </summary>
        public ReportConfig(string templatePath, string reportName)
            : this(new ReportConfigParameter() { TemplatePath = templatePath, TemplateName = reportName })
        {
        }

        /// <summary>
        /// With all three values set, the SQL branch wins; an empty sql makes the call fall through
        /// to the XML branch.
        /// </summary>
        public ReportConfig(string templatePath, string reportName, string sql)
            : this(new ReportConfigParameter() { TemplatePath = templatePath, TemplateName = reportName, Sql = sql })
        {
        }

        private void InitReportConfigBySql(string sql)
        {
            // The shared Report is reset to an empty object; the generated table and style are
            // kept only in this instance's fields.
            lock (_reportLock)
            {
                _report = new Report();
            }
            ReportDataTable reportDataTable = null;

            reportDataTable = new ReportDataTable();
            // Row 0 receives the generated header, and row 1 receives the column-definition
            // markers that ColumnDefine writes as &=Name.Field.
            reportDataTable.HeaderRowIndex = 0;
            reportDataTable.AutoHeader = true;
            reportDataTable.ColumnDefineRowIndex = 1;
            reportDataTable.AutoColumnDefine = true;
            reportDataTable.Sql = sql;
            // Called last, after Sql and the row settings are in place.
            reportDataTable.GenerateDataTable();

            List<ReportDataTable> reportDataTableList = new List<ReportDataTable>() { reportDataTable };
            _reportDataSet = new ReportDataSet();
            _reportDataSet.ReportTables = reportDataTableList;

            // The style is a single sheet entry with auto-fit rows, matching the single data
            // table.
            RowsStyle rowsStyle = new RowsStyle();
            rowsStyle.AutoFit = true;

            SheetStyle sheet1Style = new SheetStyle() { RowsStyle = rowsStyle };

            SheetsStyle sheetStyle = new SheetsStyle();
            sheetStyle.SheetStyles.Add(sheet1Style);

            _reportStyle = new ReportStyle();
            _reportStyle.ReportSheetsStyle = sheetStyle;
        }

        private void InitReportConfigByDataTable(DataTable table)
        {
            lock (_reportLock)
            {
                _report = new Report();
            }
            ReportDataTable reportDataTable = null;

            reportDataTable = new ReportDataTable();
            reportDataTable.HeaderRowIndex = 0;
            reportDataTable.AutoHeader = true;
            reportDataTable.ColumnDefineRowIndex = 1;
            reportDataTable.AutoColumnDefine = true;
            reportDataTable.Table = table;
            // The name is taken from table.TableName and ends up in the column markers. A
            // DataTable with an empty TableName therefore yields markers such as &=.Field.
            reportDataTable.Name = table.TableName;

            List<ReportDataTable> reportDataTableList = new List<ReportDataTable>() { reportDataTable };
            _reportDataSet = new ReportDataSet();
            _reportDataSet.ReportTables = reportDataTableList;

            RowsStyle rowsStyle = new RowsStyle();
            rowsStyle.AutoFit = true;

            SheetStyle sheet1Style = new SheetStyle() { RowsStyle = rowsStyle };

            SheetsStyle sheetStyle = new SheetsStyle();
            sheetStyle.SheetStyles.Add(sheet1Style);

            _reportStyle = new ReportStyle();
            _reportStyle.ReportSheetsStyle = sheetStyle;
        }

        /// <summary>
        /// 初始化配置信息
        /// </summary>
        public void InitReportConfig(string filePath)
        {
            string strEx;

            // These checks run before the lock is taken; each failure is logged and thrown with
            // the path in its message.
            if (!File.Exists(filePath))
            {
                strEx = "序列化配置信息过程中发生错误！错误信息：对应的配置文件\"" + filePath + "\"不存在，请检查配置文件和模板名称对应关系！";
                Logger.Instance().Error(strEx);
                throw new Exception(strEx);
            }

            // The extension is compared in lower case, so Sales.XML passes.
            if (FileBase.GetFileExtension(filePath).ToLower() != ".xml")
            {
                strEx = "序列化配置信息过程中发生错误！错误信息：文件\"" + filePath + "\"不是有效的Xml配置文件，请检查配置文件和模板名称对应关系！";
                Logger.Instance().Error(strEx);
                throw new Exception(strEx);
            }

            // The lock spans deserialization and InitDataTables, which walks _report, so another
            // thread cannot replace the shared Report midway. Every call deserializes the file
            // again.
            lock (_reportLock)
            {
                try
                {
                    _report = XmlSerializer.Deserialize<Report>(filePath);
                    InitDataTables();

                    // The instance fields take what the deserialized Report returns for DataSet
                    // and Style.
                    _reportDataSet = _report.DataSet;
                    _reportStyle = _report.Style;
                }
                catch (Exception ex)
                {
                    Logger.Instance().Error("序列化配置信息过程中发生错误！错误信息：" + System.Environment.NewLine + ex.ToString());
                    throw ex;
                }
            }
        }

        #region Propery
        /// <summary>
        /// 读取或设置 ReportDataSet
        /// </summary>
        public ReportDataSet ReportSet
        {
            get { return _reportDataSet; }
            set { _reportDataSet = value; }
        }

        /// <summary>
        /// 读取或设置 ReportStyle
        /// </summary>
        public ReportStyle ReportStyle
        {
            get { return _reportStyle; }
            set { _reportStyle = value; }
        }

        /// <summary>
        /// 获取 Report
        /// </summary>
        public static Report Report
        {
            // Reads without the lock and returns the Report stored by the latest initialization on
            // any instance, or null before the first one.
            get { return _report; }
        }
        #endregion

        private void CreateTempTemplate(string fullPath)
        {
            //判断是否已经存在模板，如果已经存在，则不必重新创建临时模板
            if (!FileBase.FileBeing(fullPath))
            {
                // The blank workbook is saved at the same path, so the next Init finds it and
                // later calls skip this step.
                AsposeCells template = new AsposeCells();
                template.Create(fullPath);
                template.Save(fullPath);
            }
        }

        /// <summary>
        /// 初始化数据表信息
        /// </summary>
        private void InitDataTables()
        {
            //把数据表结构缓存起来，方便读取报表数据时使用
            foreach (ReportDataTable reportTable in _report.DataSet.ReportTables)
            {
                // Runs for each table in the deserialized definition before ReportSet is exposed;
                // an empty ReportTables list does nothing.
                reportTable.GenerateDataTable();
            }
        }
    }
}
