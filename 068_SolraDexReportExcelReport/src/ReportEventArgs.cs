using System;

namespace SolraDex.Report.ExcelReport
{
    /// <summary>
    /// 事件参数类
    /// </summary>
    public class ReportEventArgs : EventArgs
    {
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public ReportEventArgs()
        {
        }
    }
}
