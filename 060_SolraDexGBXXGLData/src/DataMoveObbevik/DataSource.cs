/*
 * Runs SQL text against the database named by the DBConStr app setting. Some overloads open and
 * close their own connection for each call. Others run on a connection, command or transaction
 * that the caller passes in, so several statements can share one transaction. Query methods return
 * the first table of the result. Most of them wrap a failure in an ApplicationException whose
 * message begins with the SQL text.
 */
using System;
using System.Data.SqlClient;
using System.Configuration;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using SolraDex.BAP.Util;
namespace SolraDex.GBXXGL.Data.DataMoveObbevik
{
    public class DataSource
    {
        /// <summary>
        /// Returns a connection that is already open. The caller owns it and must close it, as the
        /// node-update branches of ReceiveMessage do.
        /// </summary>
        public static SqlConnection Connection()
        {
            SqlConnection SqlConn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
            SqlConn.Open();
            return SqlConn;
        }
        /// <summary>
        /// Each call opens a fresh connection, so the statement commits on its own. The finally
        /// block closes the connection even when the command throws, and the exception reaches the
        /// caller unchanged.
        /// </summary>
        public static void ExecuteNonQuery(string sql)
        {
            SqlConnection SqlConn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
            try
            {
                SqlConn.Open();
                SqlCommand cmd = SqlConn.CreateCommand();
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
            finally
            {
                SqlConn.Close();
            }
        }
        /// <summary>
        /// Only CommandText is replaced. The caller's command keeps its connection, transaction and
        /// any parameters already added, and its connection must already be open.
        /// </summary>
        public static void ExecuteNonQuery(string sql, System.Data.SqlClient.SqlCommand cmd)
        {
            cmd.CommandText = sql;
            cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Every statement runs in one transaction on one connection. If the third of five
        /// statements throws, the first two are rolled back and the exception is rethrown. Each
        /// item is turned into SQL by ToString. An empty list opens the connection, commits nothing
        /// and closes it.
        /// </summary>
        public static void ExecuteNonQueryLst(ref System.Collections.ArrayList arrSQLst)
        {
            SqlConnection SqlConn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
            SqlTransaction tran = null;
            try
            {
                SqlConn.Open();
                tran = SqlConn.BeginTransaction();
                SqlCommand cmd;
                for (int i = 0; i < arrSQLst.Count; i++)
                {
                    cmd = new SqlCommand(arrSQLst[i].ToString(), SqlConn, tran);
                    cmd.ExecuteNonQuery();
                }
                tran.Commit();
            }
            catch (Exception e)
            {
                // tran is still null when Open or BeginTransaction itself failed, so there is
                // nothing to roll back.
                if (tran != null)
                {
                    tran.Rollback();
                }
                throw(e);
            }
            finally
            {
                // The check covers the case where Open threw before the connection was ever
                // opened.
                if (SqlConn.State == ConnectionState.Open)
                    SqlConn.Close();
            }
        }
        /// <summary>
        /// Runs on the caller's connection and transaction and never commits or rolls back, so the
        /// caller decides the outcome. A failing statement stops the loop, and the statements after
        /// it are not run.
        /// </summary>
        public static void ExecuteNonQueryLst(ref System.Collections.ArrayList arrSQLst, System.Data.SqlClient.SqlConnection objConnection, System.Data.SqlClient.SqlTransaction objTransaction)
        {
            SqlCommand cmd;
            for (int i = 0; i < arrSQLst.Count; i++)
            {
                cmd = new SqlCommand(arrSQLst[i].ToString(), objConnection, objTransaction);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// SqlHelper opens its own connection from the connection string. Any failure, including a
        /// batch that yields no table for Tables[0], becomes an ApplicationException holding the
        /// SQL followed by the original exception text.
        /// </summary>
        public static DataTable ExecuteQuery(string sql)
        {
            DataTable dt = null;
            try
            {
                dt = SolraDex.BAP.Util.SqlHelper.ExecuteDataset(ConfigurationSettings.AppSettings["DBConStr"], CommandType.Text, sql).Tables[0];
            }
            catch (Exception ex)
            {
                throw new ApplicationException(sql + ex);
            }
            return dt;
        }

        /// <summary>
        /// Behaves the same as the static ExecuteQuery(string), but needs an instance of the class.
        /// </summary>
        public  DataTable QueryTable(string sql)
        {
            DataTable dt = null;

            try
            {
                dt = SolraDex.BAP.Util.SqlHelper.ExecuteDataset(ConfigurationSettings.AppSettings["DBConStr"], CommandType.Text, sql).Tables[0];
            }
            catch (Exception ex)
            {
                throw new ApplicationException(sql + ex);
            }
            return dt;
        }

        /// <summary>
        /// Uses the caller's connection instead of the app setting, and failures are wrapped the
        /// same way.
        /// </summary>
        public static DataTable ExecuteQuery(string sql, SqlConnection conn)
        {
            DataTable dt = null;
            try
            {
              
                dt = SolraDex.BAP.Util.SqlHelper.ExecuteDataset(conn, CommandType.Text, sql).Tables[0];
            }
            catch (Exception ex)
            {
                throw new ApplicationException(sql + ex);
            }
            return dt;
        }


        /// <summary>
        /// The connection comes from the transaction, so the query can read rows written earlier in
        /// that uncommitted transaction. Unlike the other overloads, it returns null when no result
        /// set comes back and rethrows errors unwrapped.
        /// </summary>
        public static DataTable ExecuteQuery(string sql, SqlTransaction trans)
        {
            DataTable dt = null;

            try
            {
                SqlDataAdapter adapter = new SqlDataAdapter();
                SqlCommand cmd = new SqlCommand();
                cmd.Transaction = trans;
                cmd.CommandText = sql;
                cmd.Connection = trans.Connection;

                adapter.SelectCommand = cmd;

                DataSet ds = new DataSet();
                adapter.Fill(ds);

                if (ds.Tables.Count > 0)
                {
                    dt = ds.Tables[0];
                }
            }
            catch (Exception)
            {
                throw;
            }

            return dt;
        }

        /// <summary>
        /// Returns the first column of the first row as an object, and the caller converts it.
        /// MessageSendIndex appends "" to the result and parses it as an int.
        /// </summary>
        public static object ExecuteScalar(string sql)
        {
            object ob=null;
            try
            {
                    ob = SolraDex.BAP.Util.SqlHelper.ExecuteScalar(ConfigurationSettings.AppSettings["DBConStr"], CommandType.Text, sql);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(sql +ex);
            }
            return ob;
        }

        /// <summary>
        /// Parameterized form with a 120-second timeout. parms must not be null, and an empty array
        /// runs the command with no parameters. A SqlParameter that already belongs to another
        /// command's collection cannot be added, so callers build a new array for each call.
        /// </summary>
        public static void ExecuteNonQuery(string sql, CommandType type, SqlParameter[] parms)
        {
            string ConnString = ConfigurationSettings.AppSettings["DBConStr"];
            SqlConnection SqlConn = new SqlConnection(ConnString);
            try
            {
                SqlConn.Open();
                SqlCommand cmd = SqlConn.CreateCommand();

                cmd.CommandType = type;
                cmd.CommandTimeout = 120;
                cmd.CommandText = sql;
                for (int i = 0; i < parms.Length; i++)
                {
                    cmd.Parameters.Add(parms[i]);
                }
                cmd.ExecuteNonQuery();
            }
            finally
            {
                SqlConn.Close();
            }
        }
    }
}
