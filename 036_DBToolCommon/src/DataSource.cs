/*
 * Runs SQL text against the database named by the DBConStr app setting and returns the resulting
 * rows as a DataTable.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;

namespace DBTool.Common
{
    public static class DataSource
    {
        /// <summary>
        /// Read once, when the class is first used. Later changes to the configuration are not
        /// picked up while the process runs.
        /// </summary>
        private static string connectionStr = ConfigurationManager.AppSettings["DBConStr"];

        /// <summary>
        /// 执行SQL语句查询数据
        /// </summary>
        /// <param name="sqlStr"></param>
        /// <returns>返回数据表集合</returns>
        public static DataTable ExecuteQuery(string sqlStr)
        {
            DataTable dtTable = new DataTable();
            try
            {
                using (SqlConnection conn = new SqlConnection(connectionStr))
                {
                    conn.Open();
                    SqlCommand cmd = new SqlCommand(sqlStr, conn);
                    // The value is in seconds, so a query may run up to 7.5 minutes before it
                    // times out.
                    cmd.CommandTimeout = 450;
                    SqlDataAdapter oda = new SqlDataAdapter(cmd);
                    oda.Fill(dtTable);
                    conn.Close();
                }
                return dtTable;
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                // Rethrows the same exception with its original stack, so callers see the database
                // error itself.
                throw;
            }

        }
    }
}
