using System.Data;

namespace SolraDex.Report.ExcelReport.Config
{
    /// <summary>
    /// Holds the inputs ReportConfig chooses from: a template path and name, an SQL statement, or a
    /// ready DataTable. Any of them may be null; ReportConfig picks a branch by which ones are set.
    /// </summary>
    public class ReportConfigParameter
    {
        /// <summary>
        /// 模板路径
        /// </summary>
        private string templatePath;

        /// <summary>
        /// 模板名称
        /// </summary>
        private string templateName;

        /// <summary>
        /// SQL 语句
        /// </summary>
        private string sql;

        /// <summary>
        /// 数据表
        /// </summary>
        private DataTable table;

        /// <summary>
        /// 模板路径
        /// </summary>
        public string TemplatePath
        {
            get { return templatePath; }
            set { templatePath = value; }
        }

        /// <summary>
        /// 模板名称
        /// </summary>
        public string TemplateName
        {
            get { return templateName; }
            set { templateName = value; }
        }

        /// <summary>
        /// SQL 语句
        /// </summary>
        public string Sql
        {
            get { return sql; }
            set { sql = value; }
        }

        /// <summary>
        /// 数据表
        /// </summary>
        public DataTable Table
        {
            get { return table; }
            set { table = value; }
        }
    }
}
