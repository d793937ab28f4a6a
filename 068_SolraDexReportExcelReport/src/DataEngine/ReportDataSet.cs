/*
 * Holds the list of report tables that XML serialization writes as repeated DataTable elements
 * under a DataSet element, and looks a table up by name.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SolraDex.Report.ExcelReport.DataEngine
{
    [XmlType("DataSet")]
    public class ReportDataSet
    {
        /// <summary>
        /// 报表的数据表列表
        /// </summary>
        private List<ReportDataTable> reportDataTables = null;

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public ReportDataSet()
        {
            reportDataTables = new List<ReportDataTable>();
        }

        /// <summary>
        /// 读取或设置报表的数据表列表
        /// </summary>
        [XmlElement("DataTable")]
        public List<ReportDataTable> ReportTables
        {
            get { return reportDataTables; }
            set { reportDataTables = value; }
        }

        /// <summary>
        /// 根据数据表名称获取报表数据表
        /// </summary>
        /// <param name="dataTableName">数据表名称</param>
        /// <returns>返回ReportDataTable</returns>
        public ReportDataTable GetReportDataTableByName(string dataTableName)
        {
            // List.Find returns the first table whose Name matches exactly, or null when none
            // matches.
            return reportDataTables.Find(dt => dt.Name == dataTableName);
        }
    }
}
