// SqlHelper: the static SQL Server helper the code calls as SolraDex.BAP.Util.SqlHelper (in the manner
// of Microsoft's Data Access Application Block v2): ExecuteDataset / ExecuteScalar / ExecuteNonQuery on
// a connection string, a SqlConnection (opened and closed here when it comes closed) or a
// SqlTransaction, with a CommandType, the command text and optional SqlParameters; and (connection
// string, procedure name, parameter values), which runs "EXEC proc …" with the values in order (a named
// SqlParameter is passed by its name). Runs on System.Data.SqlClient.
using System;
using System.Data;
using System.Data.SqlClient;

namespace SolraDex.BAP.Util
{
    public static class SqlHelper
    {
        public static int ExecuteNonQuery(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            using (SqlConnection cn = new SqlConnection(connectionString))
                return ExecuteNonQuery(cn, commandType, commandText, commandParameters);
        }

        public static int ExecuteNonQuery(SqlConnection connection, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            return Run(connection, null, commandType, commandText, commandParameters, c => c.ExecuteNonQuery());
        }

        public static int ExecuteNonQuery(SqlTransaction transaction, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            return Run(transaction.Connection, transaction, commandType, commandText, commandParameters, c => c.ExecuteNonQuery());
        }

        public static int ExecuteNonQuery(string connectionString, string spName, params object[] parameterValues)
        {
            SqlParameter[] ps;
            string text = ProcCall(spName, parameterValues, out ps);
            return ExecuteNonQuery(connectionString, CommandType.Text, text, ps);
        }

        public static DataSet ExecuteDataset(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            using (SqlConnection cn = new SqlConnection(connectionString))
                return ExecuteDataset(cn, commandType, commandText, commandParameters);
        }

        public static DataSet ExecuteDataset(SqlConnection connection, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            return Run(connection, null, commandType, commandText, commandParameters, Fill);
        }

        public static DataSet ExecuteDataset(SqlTransaction transaction, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            return Run(transaction.Connection, transaction, commandType, commandText, commandParameters, Fill);
        }

        public static DataSet ExecuteDataset(string connectionString, string spName, params object[] parameterValues)
        {
            SqlParameter[] ps;
            string text = ProcCall(spName, parameterValues, out ps);
            return ExecuteDataset(connectionString, CommandType.Text, text, ps);
        }

        public static object ExecuteScalar(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            using (SqlConnection cn = new SqlConnection(connectionString))
                return ExecuteScalar(cn, commandType, commandText, commandParameters);
        }

        public static object ExecuteScalar(SqlConnection connection, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            return Run(connection, null, commandType, commandText, commandParameters, c => c.ExecuteScalar());
        }

        public static object ExecuteScalar(SqlTransaction transaction, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            return Run(transaction.Connection, transaction, commandType, commandText, commandParameters, c => c.ExecuteScalar());
        }

        public static object ExecuteScalar(string connectionString, string spName, params object[] parameterValues)
        {
            SqlParameter[] ps;
            string text = ProcCall(spName, parameterValues, out ps);
            return ExecuteScalar(connectionString, CommandType.Text, text, ps);
        }

        private static DataSet Fill(SqlCommand cmd)
        {
            DataSet ds = new DataSet();
            new SqlDataAdapter(cmd).Fill(ds);
            return ds;
        }

        private static T Run<T>(SqlConnection cn, SqlTransaction tx, CommandType type, string text, SqlParameter[] ps, Func<SqlCommand, T> work)
        {
            bool mustClose = cn.State != ConnectionState.Open;
            if (mustClose) cn.Open();
            try
            {
                using (SqlCommand cmd = new SqlCommand(text, cn, tx))
                {
                    cmd.CommandType = type;
                    if (ps != null)
                        foreach (SqlParameter p in ps)
                        {
                            if (p == null) continue;
                            if (p.Value == null && (p.Direction == ParameterDirection.Input || p.Direction == ParameterDirection.InputOutput))
                                p.Value = DBNull.Value;
                            cmd.Parameters.Add(p);
                        }
                    T result = work(cmd);
                    cmd.Parameters.Clear(); // the caller's parameters may be used in another command
                    return result;
                }
            }
            finally
            {
                if (mustClose) cn.Close();
            }
        }

        private static string ProcCall(string spName, object[] values, out SqlParameter[] ps)
        {
            values = values ?? new object[0];
            ps = new SqlParameter[values.Length];
            string[] args = new string[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                SqlParameter p = values[i] as SqlParameter ?? new SqlParameter(null, values[i] ?? DBNull.Value);
                if (string.IsNullOrEmpty(p.ParameterName))
                    args[i] = p.ParameterName = "@p" + i;          // by position
                else
                    args[i] = p.ParameterName + "=" + p.ParameterName; // by name
                ps[i] = p;
            }
            return "EXEC " + spName + (args.Length > 0 ? " " + string.Join(", ", args) : "");
        }
    }
}
