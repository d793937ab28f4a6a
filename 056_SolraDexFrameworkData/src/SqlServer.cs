/*
 * Runs T-SQL against one SQL Server database through SMO, either read from a file or passed as a
 * string. The constructor stores server, database and SQL login; each execute call builds a fresh
 * connection string, wraps a new SqlConnection in an SMO ServerConnection and runs the script as a
 * non-query.
 */
using SolraDex.Framework.IO;
using Microsoft.SqlServer.Management;
using Microsoft.SqlServer.Management.Smo;
using System.Data.SqlClient;

namespace SolraDex.Framework.Data
{
    public class SqlServer
    {
        #region Property
        /// <summary>
        /// Reads the script text for ExecuteSqlFile.
        /// </summary>
        private SolraDex.Framework.IO.TXT m_txtFile = null;
        private string m_strDataSource = string.Empty;
        private string m_strDatabase = string.Empty;
        private string m_strDataUserID = string.Empty;
        private string m_strDataPassword = string.Empty;
        #endregion

        #region Construction
        public SqlServer(string p_strDataSource, string p_strDatabase, string p_stringUserID, string p_strPassword)
        {
            m_txtFile = new TXT();
            m_strDataSource = p_strDataSource;
            m_strDatabase = p_strDatabase;
            m_strDataUserID = p_stringUserID;
            m_strDataPassword = p_strPassword;
        }
        #endregion

        #region  Method
        public void ExecuteSqlFile(string p_strFullName)
        {
            // Uses SQL authentication via UID/PWD; Connect Timeout is in seconds, so 999999 is
            // about 11.6 days.
            string m_sConnectionString = string.Format("Data Source={0};Initial Catalog={1};UID={2};PWD={3};Connect Timeout=999999", m_strDataSource, m_strDatabase, m_strDataUserID, m_strDataPassword);
            SqlConnection sqlConnecction = new SqlConnection(m_sConnectionString);
            Server server = new Server(new Microsoft.SqlServer.Management.Common.ServerConnection(sqlConnecction));
            // The whole file goes to SMO as one script; ServerConnection.ExecuteNonQuery splits it
            // on GO batch separators, which a plain SqlCommand would reject.
            string strSql = m_txtFile.ReadFile(p_strFullName);
            server.ConnectionContext.ExecuteNonQuery(strSql);
        }

        public void ExecuteSqlString(string p_strSql)
        {
            string m_sConnectionString = string.Format("Data Source={0};Initial Catalog={1};UID={2};PWD={3};Connect Timeout=999999", m_strDataSource, m_strDatabase, m_strDataUserID, m_strDataPassword);
            SqlConnection sqlConnecction = new SqlConnection(m_sConnectionString);
            Server server = new Server(new Microsoft.SqlServer.Management.Common.ServerConnection(sqlConnecction));
            // Only this method raises the statement timeout; ExecuteSqlFile keeps the connection
            // default.
            server.ConnectionContext.StatementTimeout = 999999;
            server.ConnectionContext.ExecuteNonQuery(p_strSql);
        }
        #endregion
    }
}
