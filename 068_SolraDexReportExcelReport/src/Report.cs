/*
 * Builds an Excel report from a named template by connecting a configuration, a workbook handle
 * and three processors, then running them in a fixed order. Each constructor loads a ReportConfig
 * and opens the workbook path held by the shared ExcelTemplate instance. It then gives the same
 * AsposeCells object to the template, data and style processors, so all three edit one workbook.
 * Save runs the pipeline: config hook, template stage, data stage, style stage, each followed by
 * its event, then writes the file. DataSet, Style and ContainParamEnable are marked for XML
 * serialization.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;

using SolraDex.Framework.Office.Excel;
using SolraDex.Framework.Logging;

using SolraDex.Report.ExcelReport.Config;
using SolraDex.Report.ExcelReport.Excel;
using SolraDex.Report.ExcelReport.DataEngine;
using SolraDex.Report.ExcelReport.Style;


namespace SolraDex.Report.ExcelReport
{
    /// <summary>
    /// 报表
    /// </summary>
    [XmlType]
    public class Report
    {
        /// <summary>
        /// Built or supplied in the constructor; its ReportSet and ReportStyle are copied into the
        /// fields below and given to the processors.
        /// </summary>
        private ReportConfig _reportConfig = null;
        private ReportDataSet _reportSet = null;
        /// <summary>
        /// One workbook shared by all three processors, so changes made by one stage are visible to
        /// the stages after it.
        /// </summary>
        private AsposeCells _asposeCell = null;
        private TemplateProcessor _templateProcessor = null;
        private DataProcessor _dataProcessor = null;
        private ReportStyle _reportStyle = null;
        private StyleProcessor _styleProecssor = null;
        private bool _configExist = true;
        private bool _bContainParamEnable;

        #region 构造函数

        //默认构造函数，先设置日志在哪里
        public Report()
        {
            // Only logging is configured here; every other field stays null, including the
            // processors that Save calls.
            Logger.Instance().Config(LogLevel.Info, LogAppender.FileAppender);
        }

        /// <summary>
        /// 新建报表类，指定报表模板名称，系统先在当前VSTO程序路径下查找对应的配置文件
        /// 如果未找到，再去指定的辅助虚拟目录（模板目录）下查找，
        /// 再无，则报错
        /// </summary>
        /// <param name="templateName">报表模板名称</param>
        public Report(string templateName)
        {
            Logger.Instance().Config(LogLevel.Info, LogAppender.FileAppender);
            
            // The constructors differ only in how the ReportConfig is created; the steps after it
            // are the same in every overload.
            _reportConfig = new ReportConfig(templateName);
            _reportSet = _reportConfig.ReportSet;
            _asposeCell = new AsposeCells();
            // The path comes from the ExcelTemplate singleton, not from _reportConfig, so it is
            // whatever that shared instance holds when this line runs, after ReportConfig has been
            // constructed.
            _asposeCell.Open(ExcelTemplate.Instance().FileFullPath);
            _templateProcessor = new TemplateProcessor(_asposeCell, _reportSet);
            _dataProcessor = new DataProcessor(_asposeCell, _reportSet);
            _reportStyle = _reportConfig.ReportStyle;
            _styleProecssor = new StyleProcessor(_asposeCell,_reportStyle);
        }

        /// <summary>
        /// 新建报表类，指定报表模板名称,指定自定义报表模板位置
        /// 如果xml配置文件为空，则系统自动调用查找函数进行查找
        /// </summary>
        /// <param name="templateName">报表模板名称</param>
        public Report(string templatePath, string templateName)
        {
            Logger.Instance().Config(LogLevel.Info, LogAppender.FileAppender); //设置日志类打印信息级别和输出位置

            //load配置信息
            _reportConfig = new ReportConfig(templatePath, templateName);
            _reportSet = _reportConfig.ReportSet;
            //设置模板打开文件位置
            _asposeCell = new AsposeCells();
            _asposeCell.Open(ExcelTemplate.Instance().FileFullPath);
            //设置模板处理者对象，往模板传送数据规则
            _templateProcessor = new TemplateProcessor(_asposeCell, _reportSet);
            _dataProcessor = new DataProcessor(_asposeCell, _reportSet);
            _reportStyle = _reportConfig.ReportStyle;
            _styleProecssor = new StyleProcessor(_asposeCell, _reportStyle);
        }

        /// <summary>
        /// 新建报表类，指定报表模板名称, 使用用户自定义Sql语句
        /// </summary>
        /// <param name="templateName">报表模板名称</param>
        /// <param name="sql">Sql语句</param>
        public Report(string templatePath, string templateName, string sql)
        {
            Logger.Instance().Config(LogLevel.Info, LogAppender.FileAppender);

            // The sql string goes to ReportConfig together with the path and name; this class does
            // not use it directly.
            _reportConfig = new ReportConfig(templatePath, templateName, sql);
            _reportSet = _reportConfig.ReportSet;
            _asposeCell = new AsposeCells();
            _asposeCell.Open(ExcelTemplate.Instance().FileFullPath);
            _templateProcessor = new TemplateProcessor(_asposeCell, _reportSet);
            _dataProcessor = new DataProcessor(_asposeCell, _reportSet);
            _reportStyle = _reportConfig.ReportStyle;
            _styleProecssor = new StyleProcessor(_asposeCell, _reportStyle);
        }

        /// <summary>
        /// 直接取得报表配置信息
        /// </summary>
        /// <param name="config">报表配置信息</param>
        public Report(ReportConfig config)
        {
            Logger.Instance().Config(LogLevel.Info, LogAppender.FileAppender);

            // The passed config is used as it is; its ReportSet and ReportStyle feed the
            // processors exactly as in the other constructors.
            _reportConfig = config;
            _reportSet = _reportConfig.ReportSet;
            _asposeCell = new AsposeCells();
            _asposeCell.Open(ExcelTemplate.Instance().FileFullPath);
            _templateProcessor = new TemplateProcessor(_asposeCell, _reportSet);
            _dataProcessor = new DataProcessor(_asposeCell, _reportSet);
            _reportStyle = _reportConfig.ReportStyle;
            _styleProecssor = new StyleProcessor(_asposeCell, _reportStyle);
        }

        /// <summary>
        /// 新建报表类，指定模板名称，带参数模板
        /// </summary>
        /// <param name="templateName"></param>
        /// <param name="reportParams"></param>
        public Report(string templateName , Dictionary<string, object> reportParams)
        {
            Logger.Instance().Config(LogLevel.Info, LogAppender.FileAppender);
            
            //设置报表参数
            ReportParam.InitParams(reportParams);
            // InitParams has already run, so anything ReportConfig reads from ReportParam during
            // construction sees these parameters.
            _reportConfig = new ReportConfig(templateName);
            _reportSet = _reportConfig.ReportSet;
            _asposeCell = new AsposeCells();
            _asposeCell.Open(ExcelTemplate.Instance().FileFullPath);
            _templateProcessor = new TemplateProcessor(_asposeCell, _reportSet);
            _dataProcessor = new DataProcessor(_asposeCell, _reportSet);
            _reportStyle = _reportConfig.ReportStyle;
            _styleProecssor = new StyleProcessor(_asposeCell, _reportStyle);
        }

        /// <summary>
        /// 新建报表类，指定模板名称，带参数模板
        /// </summary>
        /// <param name="templateName"></param>
        /// <param name="reportParams"></param>
        public Report(string templatePath, string templateName, Dictionary<string, object> reportParams)
        {
            Logger.Instance().Config(LogLevel.Info, LogAppender.FileAppender);

            //设置报表参数
            ReportParam.InitParams(reportParams);
            // Same order as the overload above: parameters are registered first, then the config
            // is loaded from the explicit template location.
            _reportConfig = new ReportConfig(templatePath,templateName);
            _reportSet = _reportConfig.ReportSet;
            _asposeCell = new AsposeCells();
            _asposeCell.Open(ExcelTemplate.Instance().FileFullPath);
            _templateProcessor = new TemplateProcessor(_asposeCell, _reportSet);
            _dataProcessor = new DataProcessor(_asposeCell, _reportSet);
            _reportStyle = _reportConfig.ReportStyle;
            _styleProecssor = new StyleProcessor(_asposeCell, _reportStyle);
        }
        #endregion

        #region 属性
        /// <summary>
        /// 报表数据集
        /// </summary>
        [XmlElement]
        public ReportDataSet DataSet
        {
            get { return _reportSet; }
            // Rebinds only this field; _templateProcessor and _dataProcessor keep the reference
            // they were given in the constructor, so a new value here does not reach them.
            set { _reportSet = value; }
        }

        /// <summary>
        /// 报表样式
        /// </summary>
        [XmlElement]
        public ReportStyle Style
        {
            get { return _reportStyle; }
            // In the same way, _styleProecssor keeps the style object it received at construction.
            set { _reportStyle = value; }
        }

        /// <summary>
        /// 是否包含参数开关
        /// </summary>
        [XmlAttribute]
        public bool ContainParamEnable
        {
            get { return _bContainParamEnable; }
            set { _bContainParamEnable = value; }
        }

        /// <summary>
        /// 用于测试的属性
        /// </summary>
        public AsposeCells AsposeCells
        {
            // Exposes the shared workbook, so event handlers or tests can inspect or change it
            // between pipeline stages.
            get
            {
                return _asposeCell;
            }
        }

        #endregion

        #region 事件委托设置

        public delegate void InitConfigHandler(object sender, ReportEventArgs e);

        /// <summary>
        /// Raised by Save before template processing, once per call; Save passes a newly
        /// constructed ReportEventArgs each time.
        /// </summary>
        public event InitConfigHandler InitConfig;

        /// <summary>
        /// Each On method checks for subscribers first, because invoking an event that has no
        /// handlers attached would throw a NullReferenceException.
        /// </summary>
        public void OnInitConfig(object sender, ReportEventArgs e)
        {
            if (InitConfig != null)
            {
                InitConfig(sender, e);
            }
        }

        public delegate void TemplateProcessHandler(object sender, ReportEventArgs e);

        /// <summary>
        /// Raised after _templateProcessor.Process returns and before data processing starts.
        /// </summary>
        public event TemplateProcessHandler TemplateProcess;

        public void OnTemplateProcess(object sender, ReportEventArgs e)
        {
            if (TemplateProcess != null)
            {
                TemplateProcess(sender, e);
            }
        }

        public delegate void DataProcessHandler(object sender, ReportEventArgs e);

        /// <summary>
        /// Raised after _dataProcessor.Process returns and before styling starts.
        /// </summary>
        public event DataProcessHandler DataProcess;

        public void OnDataProcess(object sender, ReportEventArgs e)
        {
            if (DataProcess != null)
            {
                DataProcess(sender, e);
            }
        }

        public delegate void StyleProcessHandler(object sender, ReportEventArgs e);

        /// <summary>
        /// Raised after styling, the last point at which a handler can change the workbook before
        /// it is written.
        /// </summary>
        public event StyleProcessHandler StyleProcess;

        public void OnStyleProcess(object sender, ReportEventArgs e)
        {
            if (StyleProcess!=null)
            {
                StyleProcess(sender, e);
            }
        }

        #endregion 

        #region Save保存接口
        /// <summary>
        /// 保存报表，保存类型支持所有Excel类型和Html和PDF格式
        /// </summary>
        /// <param name="saveFullPath">文件保存路径</param>
        public void Save(string saveFullPath)
        {
            // Each event fires right after its stage finishes and before the next one begins, so a
            // handler sees the workbook with all earlier stages applied. If any stage or handler
            // throws, the later stages and the save are skipped.
            try
            {
                //--------------配置初始化事件钩子------------------
                OnInitConfig(this, new ReportEventArgs());

                //--------------------模板处理------------------------
                _templateProcessor.Process();
                //------------------------模板处理事件钩子--------------
                OnTemplateProcess(this, new ReportEventArgs());

                //--------------------数据处理------------------------
                _dataProcessor.Process();
                //------------------------数据处理事件钩子--------------
                OnDataProcess(this, new ReportEventArgs());

                //--------------------样式处理------------------------
                _styleProecssor.Process();
                //--------------------样式处理事件钩子------------------
                OnStyleProcess(this, new ReportEventArgs());

                //--------------------保存文档-------------------------
                _asposeCell.SaveByTemplate(saveFullPath);
            }
            catch (Exception ex)
            {
                // The full exception text, including its stack trace, is written to the log before
                // the exception goes back to the caller, so a failure is both recorded and still
                // reported.
                Logger.Instance().Error("报表保存过程中发生错误！错误信息：" + Environment.NewLine + ex.ToString());
                throw ex;
            }
        }

        #endregion
    }
}
