using System;
using System.Data;
using System.Data.SqlClient;

namespace SolraDex.ProxyServer.ImportDataHelper
{
    /// <summary>
    /// Static helpers that fill "{Column}" placeholders in SQL text and run commands through
    /// ADO.NET; the constructor is empty and every member is static.
    /// </summary>
    internal class ImportDataHelper
    {
        internal ImportDataHelper()
        {
        }

        /// <summary>
        /// Replaces every "{ReplaceColumnName}" in sql with a literal for ReplaceColumnData, chosen
        /// by the one-letter DataType code; an unknown code leaves sql unchanged. ReplaceColumnData
        /// must not be null, since each branch calls ToString or GetType on it.
        /// </summary>
        public static void ReplaceSql(ref string sql, object ReplaceColumnData, string DataType, string ReplaceColumnName)
        {
            switch (DataType)
            {
                // Blank becomes SQL null; anything else is quoted as given, with no doubling of
                // single quotes.
                case "G":
                    ///===========================================
                    ///取该列的类型：GUID型
                    ///===========================================
                    if (ReplaceColumnData.ToString().Trim().Length == 0)
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "null");
                    else
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "'" + ReplaceColumnData.ToString() + "'");
                    break;
                // DBNull gives null and blank gives an empty string literal. "True"/"False" in any
                // case become 1/0; other text must parse as a short ("1", "0", "-1"), or
                // Convert.ToInt16 throws.
                case "B":
                    ///===========================================
                    ///取该列的类型：Bool
                    ///===========================================
                    if (ReplaceColumnData.GetType().Name == "DBNull")
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "null");
                    else if (ReplaceColumnData.ToString().Trim().Length == 0)
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "''");
                    else
                        if (ReplaceColumnData.ToString().ToUpper() == "FALSE"
                        || ReplaceColumnData.ToString().ToUpper() == "TRUE")
                            sql = sql.Replace("{" + ReplaceColumnName + "}", Convert.ToInt16(Convert.ToBoolean(ReplaceColumnData.ToString())).ToString());
                        else
                            sql = sql.Replace("{" + ReplaceColumnName + "}", (Convert.ToInt16(ReplaceColumnData.ToString()).ToString()));
                    break;
                // The value is written unquoted, so a non-null, non-blank value has to be valid
                // SQL numeric text already.
                case "I":
                    ///===========================================
                    ///取该列的类型：数值型
                    ///===========================================
                    if (ReplaceColumnData.GetType().Name == "DBNull")
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "null");
                    else if (ReplaceColumnData.ToString().Trim().Length == 0)
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "''");
                    else
                        sql = sql.Replace("{" + ReplaceColumnName + "}", (ReplaceColumnData.ToString()));
                    break;
                // Only this branch, "M" and "L" double embedded quotes, so O'Neil goes in as 'O''Neil'.
                case "C":
                    ///===========================================
                    ///取该列的类型：字符型
                    ///===========================================
                    if (ReplaceColumnData.GetType().Name == "DBNull")
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "null");
                    else if (ReplaceColumnData.ToString().Trim().Length == 0)
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "''");
                    else
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "'" + GetSqlsData(ReplaceColumnData.ToString()) + "'");
                    break;
                // Unlike "I", DBNull is not tested first; a DBNull gives an empty ToString and so
                // falls into the null branch.
                case "D":
                    ///===========================================
                    ///取该列的类型：数值型
                    ///===========================================
                    if (ReplaceColumnData.ToString().Trim().Length == 0)
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "null");
                    else
                        sql = sql.Replace("{" + ReplaceColumnName + "}", (ReplaceColumnData.ToString()));
                    break;
                case "R":
                    ///===========================================
                    ///取该列的类型：数值型
                    ///===========================================
                    if (ReplaceColumnData.ToString().Trim().Length == 0)
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "null");
                    else
                        sql = sql.Replace("{" + ReplaceColumnName + "}", (ReplaceColumnData.ToString()));
                    break;
                // The value must parse as a date on this machine's culture; text that fails the
                // parse becomes null instead of raising.
                case "T":
                    ///===========================================
                    ///取该列的类型：日期型
                    ///===========================================
                    if (ReplaceColumnData.ToString().Trim().Length == 0)
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "null");
                    else
                        try
                        {
                            // The parse only validates; the original text, not the parsed value,
                            // goes into the SQL.
                            DateTime s = Convert.ToDateTime(ReplaceColumnData.ToString());
                            sql = sql.Replace("{" + ReplaceColumnName + "}", "'" + ReplaceColumnData.ToString() + "'");
                        }
                        catch
                        {
                            sql = sql.Replace("{" + ReplaceColumnName + "}", "null");
                        }
                    break;
                // Blank becomes '' rather than null, so this column type never receives null.
                case "M":
                    ///===========================================
                    ///取该列的类型：短文本备注字段类型
                    ///===========================================
                    if (ReplaceColumnData.ToString().Trim().Length == 0)
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "''");
                    else
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "'" + GetSqlsData(ReplaceColumnData.ToString()) + "'");
                    break;
                // Like "M": quoted, with embedded quotes doubled.
                case "L":
                    ///===========================================
                    ///取该列的类型：长文本以上备注字段类型
                    ///===========================================
                    if (ReplaceColumnData.ToString().Trim().Length == 0)
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "''");
                    else
                        sql = sql.Replace("{" + ReplaceColumnName + "}", "'" + GetSqlsData(ReplaceColumnData.ToString()) + "'");
                    break;

            }
        }

        /// <summary>
        /// Doubles each single quote so the text can sit inside a '...' SQL literal, e.g. it's
        /// -&gt; it''s.
        /// </summary>
        public static string GetSqlsData(string columnData)
        {
            if (columnData.IndexOf('\'') != -1)
            {
                return columnData.Replace("'", "''");
            }
            else
            {
                return columnData;
            }
        }

        /// <summary>
        /// Execute a SqlCommand and return the resultset as a DataSet using the provided connection string.
        /// </summary>
        /// <remarks>
        /// e.g.:  
        ///  DataSet ds = ExecuteDataset(connString, CommandType.StoredProcedure, "PublishOrders");
        /// </remarks>
        /// <param name="connectionString">a valid connection string for a SqlConnection</param>
        /// <param name="commandType">the CommandType (stored procedure, text, etc.)</param>
        /// <param name="commandText">the stored procedure name or T-SQL command</param>
        /// <returns>a DataSet containing the resultset generated by the command</returns>
        public static DataSet ExecuteDataset(string connectionString, CommandType commandType, string commandText)
        {
            return ExecuteDataset(connectionString, commandType, commandText, (SqlParameter[])null);
        }

        public static DataSet ExecuteDataset(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            // An empty string is refused with the same exception as null.
            if (connectionString == null || connectionString.Length == 0) throw new ArgumentNullException("connectionString");

            // Create & open a SqlConnection, and dispose of it after we are done
            using (SqlConnection cn = new SqlConnection(connectionString))
            {
                // The connection is already open when passed on, so the inner overload does not
                // close it; the using block disposes it after the DataSet is returned.
                cn.Open();

                // Call the overload that takes a connection in place of the connection string
                return ExecuteDataset(cn, commandType, commandText, commandParameters);
            }
        }

        /// <summary>
        /// Execute a SqlCommand and return the resultset as a DataSet using the provided connection.
        /// </summary>
        /// <remarks>
        /// e.g.:  
        ///  DataSet ds = ExecuteDataset(connection, CommandType.StoredProcedure, "PublishOrders");
        /// </remarks>
        /// <param name="connection">a valid SqlConnection</param>
        /// <param name="commandType">the CommandType (stored procedure, text, etc.)</param>
        /// <param name="commandText">the stored procedure name or T-SQL command</param>
        /// <returns>a DataSet containing the resultset generated by the command</returns>
        public static DataSet ExecuteDataset(SqlConnection connection, CommandType commandType, string commandText)
        {
            return ExecuteDataset(connection, commandType, commandText, (SqlParameter[])null);
        }

        /// <summary>
        /// Execute a SqlCommand and return the resultset as a DataSet using the provided connection.
        /// </summary>
        /// <remarks>
        /// e.g.:  
        ///  DataSet ds = ExecuteDataset(connection, CommandType.StoredProcedure, "PublishOrders", new SqlParameter("@prodid", 24));
        /// </remarks>
        /// <param name="connection">a valid SqlConnection</param>
        /// <param name="commandType">the CommandType (stored procedure, text, etc.)</param>
        /// <param name="commandText">the stored procedure name or T-SQL command</param>
        /// <param name="commandParameters">an array of SqlParamters used to execute the command</param>
        /// <returns>a DataSet containing the resultset generated by the command</returns>
        public static DataSet ExecuteDataset(SqlConnection connection, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            // The command is never disposed here; only the adapter is wrapped in using.
            if (connection == null) throw new ArgumentNullException("connection");

            // Create a command and prepare it for execution
            SqlCommand cmd = new SqlCommand();
            bool mustCloseConnection = false;
            PrepareCommand(cmd, connection, (SqlTransaction)null, commandType, commandText, commandParameters, out mustCloseConnection);

            // Create the DataAdapter & DataSet
            using (SqlDataAdapter da = new SqlDataAdapter(cmd))
            {
                DataSet ds = new DataSet();
                // Fill the DataSet using default values for DataTable names, etc
                da.Fill(ds);
                // Detach the SqlParameters from the command object, so they can be used again
                cmd.Parameters.Clear();

                // Closes only a connection this call opened itself, so a caller's open connection
                // stays open.
                if (mustCloseConnection)
                    connection.Close();

                // Return the dataset
                return ds;
            }
        }

        /// <summary>
        /// Execute a SqlCommand (that returns no resultset) against the database specified in the connection string 
        /// using the provided parameters.
        /// </summary>
        /// <remarks>
        /// e.g.:  
        ///  int result = ExecuteNonQuery(connString, CommandType.StoredProcedure, "PublishOrders", new SqlParameter("@prodid", 24));
        /// </remarks>
        /// <param name="connectionString">a valid connection string for a SqlConnection</param>
        /// <param name="commandType">the CommandType (stored procedure, text, etc.)</param>
        /// <param name="commandText">the stored procedure name or T-SQL command</param>
        /// <returns>an int representing the number of rows affected by the command</returns>
        public static int ExecuteNonQuery(string connectionString, CommandType commandType, string commandText)
        {
            return ExecuteNonQuery(connectionString, commandType, commandText, (SqlParameter[])null);
        }

        /// <summary>
        /// Execute a SqlCommand (that returns no resultset) against the database specified in the connection string 
        /// using the provided parameters.
        /// </summary>
        /// <remarks>
        /// e.g.:  
        ///  int result = ExecuteNonQuery(connString, CommandType.StoredProcedure, "PublishOrders", new SqlParameter("@prodid", 24));
        /// </remarks>
        /// <param name="connectionString">a valid connection string for a SqlConnection</param>
        /// <param name="commandType">the CommandType (stored procedure, text, etc.)</param>
        /// <param name="commandText">the stored procedure name or T-SQL command</param>
        /// <param name="commandParameters">an array of SqlParamters used to execute the command</param>
        /// <returns>an int representing the number of rows affected by the command</returns>
        public static int ExecuteNonQuery(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            // An empty string is refused with the same exception as null.
            if (connectionString == null || connectionString.Length == 0) throw new ArgumentNullException("connectionString");

            // Create & open a SqlConnection, and dispose of it after we are done
            using (SqlConnection cn = new SqlConnection(connectionString))
            {
                // The connection is opened here, so the inner overload leaves it open and the
                // using block closes it.
                cn.Open();

                // Call the overload that takes a connection in place of the connection string
                return ExecuteNonQuery(cn, commandType, commandText, commandParameters);
            }
        }

        /// <summary>
        /// Execute a SqlCommand (that returns no resultset) against the provided connection 
        /// using the provided parameters.
        /// </summary>
        /// <remarks>
        /// e.g.:  
        ///  int result = ExecuteNonQuery(connection, CommandType.StoredProcedure, "PublishOrders", new SqlParameter("@prodid", 24));
        /// </remarks>
        /// <param name="connection">a valid SqlConnection</param>
        /// <param name="commandType">the CommandType (stored procedure, text, etc.)</param>
        /// <param name="commandText">the stored procedure name or T-SQL command</param>
        /// <param name="commandParameters">an array of SqlParamters used to execute the command</param>
        /// <returns>an int representing the number of rows affected by the command</returns>
        public static int ExecuteNonQuery(SqlConnection connection, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            if (connection == null) throw new ArgumentNullException("connection");

            // Create a command and prepare it for execution
            SqlCommand cmd = new SqlCommand();
            bool mustCloseConnection = false;
            // If ExecuteNonQuery throws, the close below is skipped and a connection opened here
            // stays open.
            PrepareCommand(cmd, connection, (SqlTransaction)null, commandType, commandText, commandParameters, out mustCloseConnection);

            // Finally, execute the command
            int retval = cmd.ExecuteNonQuery();

            // Detach the SqlParameters from the command object, so they can be used again
            cmd.Parameters.Clear();

            // Closes only a connection that PrepareCommand had to open.
            if (mustCloseConnection)
                connection.Close();

            return retval;
        }

        // attachs SqlParameter[] into the command
        private static void PrepareCommand(SqlCommand command, SqlConnection connection, SqlTransaction transaction, CommandType commandType, string commandText, SqlParameter[] commandParameters, out bool mustCloseConnection)
        {
            // Records in mustCloseConnection whether it opened the connection, so callers close
            // only what they opened; the out value is set on both branches before any other use.
            if (command == null) throw new ArgumentNullException("command");
            if (commandText == null || commandText.Length == 0) throw new ArgumentNullException("commandText");

            // If the provided connection is not open, we will open it
            if (connection.State != ConnectionState.Open)
            {
                mustCloseConnection = true;
                connection.Open();
            }
            else
            {
                mustCloseConnection = false;
            }

            // Associate the connection with the command
            command.Connection = connection;
            // This timeout is in seconds, so 1800000 is about 500 hours, in effect no limit for
            // these long sync commands.
            command.CommandTimeout = 1800000;
            // Set the command text (stored procedure name or SQL statement)
            command.CommandText = commandText;

            // If we were provided a transaction, assign it
            if (transaction != null)
            {
                // A transaction whose Connection is null has already been committed or rolled back
                // and cannot be attached.
                if (transaction.Connection == null) throw new ArgumentException("The transaction was rollbacked or commited, please provide an open transaction.", "transaction");
                command.Transaction = transaction;
            }
            // Set the command type
            command.CommandType = commandType;

            // Attach the command parameters if they are provided
            if (commandParameters != null)
            {
                AttachParameters(command, commandParameters);
            }

            return;
        }

        // adds typed parameters to the command's parameters collection
        private static void AttachParameters(SqlCommand command, SqlParameter[] commandParameters)
        {
            if (command == null) throw new ArgumentNullException("command");

            // Null entries in the array are skipped instead of added.
            if (commandParameters != null)
            {
                foreach (SqlParameter p in commandParameters)
                {
                    if (p != null)
                    {
                        // 检查未分配值的输出参数,将其分配以DBNull.Value.
                        if ((p.Direction == ParameterDirection.InputOutput || p.Direction == ParameterDirection.Input) &&
                            (p.Value == null))
                        {
                            // Input parameters left null are sent as DBNull, since a null Value
                            // would otherwise not be sent to the server as an SQL NULL.
                            p.Value = DBNull.Value;
                        }
                        command.Parameters.Add(p);
                    }
                }
            }
        }
    }
}
