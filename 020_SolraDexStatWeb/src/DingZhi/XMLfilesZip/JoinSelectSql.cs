/*
 * Immutable pairing of a bracketed table name with the SELECT whose result is exported for that
 * table. ToXmlToZipAction builds a list of these and writes each one to its own XML file.
 */
namespace SolraDex.Stat.Web.DingZhi.XMLfilesZip
{
    /// <summary>
    /// 表名 和 SQL
    /// </summary>
    public class JoinSelectSql
    {
        /// <summary>
        /// Set once by the constructor and kept with its brackets, which callers strip to form the
        /// XML file name.
        /// </summary>
        private string tableName;
        private string sql;

        /// <summary>
        /// 构造 表名 和 SQL
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <param name="sql">SQL</param>
        public JoinSelectSql(string tableName, string sql)
        {
            this.tableName = tableName;
            this.sql = sql;
        }

        /// <summary>
        /// 表名
        /// </summary>
        public string TableName
        {
            get
            {
                return tableName;
            }
        }

        /// <summary>
        /// SQL
        /// </summary>
        public string Sql
        {
            get
            {
                return sql;
            }
        }
    }
}
