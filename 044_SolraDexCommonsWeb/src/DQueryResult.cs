/*
 * Carries the outcome of one paged query: the full row count, the rows of the requested page, and
 * the SQL text behind each, so a view can show the page and a later export can find the unpaged
 * statement in session. QueryBase.QueryImp fills every member except KeyCount.
 */
using System.Data;

namespace SolraDex.Commons.Web
{
    public class DQueryResult
    {
        
        /// <summary>
        /// Count of every row the query matches, not only those in Dt; it stays zero when the count
        /// query returns null or a non-numeric value.
        /// </summary>
        private int total;

        public int Total
        {
            get { return total; }
            set { total = value; }
        }

        
        /// <summary>
        /// Holds only the rows between the page bounds, as returned by Sql4Page.
        /// </summary>
        private DataTable dt;

        public DataTable Dt
        {
            get { return dt; }
            set { dt = value; }
        }

        
        /// <summary>
        /// Holds the whole statement with its order clause but without paging.
        /// </summary>
        private string sql4Excel;

        public string Sql4Excel
        {
            get { return sql4Excel; }
            set { sql4Excel = value; }
        }

        private string sqlId;

        /// <summary>Session key under which Sql4Excel is kept for the export.</summary>
        public string SqlId
        {
            get { return sqlId; }
            set { sqlId = value; }
        }

        
        private string sql4Total;

        public string Sql4Total
        {
            get { return sql4Total; }
            set { sql4Total = value; }
        }

        
        private string sql4Page;

        public string Sql4Page
        {
            get { return sql4Page; }
            set { sql4Page = value; }
        }

        private int keyCount;

        public int KeyCount
        {
            get { return keyCount; }
            set { keyCount = value; }
        }
    }
}
