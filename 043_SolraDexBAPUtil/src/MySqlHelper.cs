/*
 * Runs SQL on MySQL through MySql.Data, and on SQL Server through SqlClient when TSqlOr decides
 * the text is T-SQL. The ExecuteDataset, ExecuteNonQuery and one-argument ExecuteScalar methods
 * open their own connection from DBConStr, rewrite common T-SQL forms with GetSQLStr, run the SQL
 * and close the connection. TSqlOr passes the text to a caller's MySQL delegate and, on the error
 * numbers IsTSql accepts, reruns the original text through TSql. The static constructor patches
 * the driver's charset table before any member runs.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using MySql.Data.MySqlClient;
using System.Configuration;
using System.Web;

namespace SolraDex.BAP.Util
{
    public sealed class MySqlHelper
    {
        // MySql.Data 6.9 reads SHOW WARNINGS after any statement that warns; MariaDB sends those
        // columns as utf8mb3, a name its charset map lacks, and the read fails. Same encoding as utf8.
        static MySqlHelper()
        {
            // CharSetMap and its private static field mapping are reached by reflection. If the
            // driver lacks them, this constructor throws, and every member of MySqlHelper then
            // fails with TypeInitializationException. RunClassConstructor makes sure the map's own
            // static initializer has filled the dictionary before it is read.
            Type map = typeof(MySqlConnection).Assembly.GetType("MySql.Data.MySqlClient.CharSetMap");
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(map.TypeHandle);
            System.Collections.IDictionary names = (System.Collections.IDictionary)map.GetField("mapping",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            // The lock guards the driver's shared dictionary, and the Contains check adds the
            // alias only once, pointing at the same entry as utf8.
            lock (names) if (!names.Contains("utf8mb3")) names["utf8mb3"] = names["utf8"];
        }

        /// <summary>
        /// 获取数据库连接
        /// </summary>
        /// <returns></returns>
        public MySqlConnection getInstance()
        {
            // Returns an unopened connection; the caller opens and disposes it.
            MySqlConnection mycon = new MySqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]);
            return mycon;
        }
        /// <summary>
        /// Open the connection to the database 
        /// </summary>
        /// <returns></returns>
        public bool OpenConnection()
        {
            // The result only reports whether DBConStr could be opened. Only error numbers 0 and
            // 1045 print a message; other MySqlException numbers return false silently, and other
            // exception types propagate.
            MySqlConnection connection = new MySqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]);
            try
            {
                connection.Open();
                Console.Write("连接数据库成功");
                return true;
            }
            catch (MySqlException ex)
            {
                switch (ex.Number)
                {
                    case 0:
                        Console.Write("无法连接服务器. 请联系服务器管理员");
                        break;

                    case 1045:
                        Console.Write("无效账号密码, 请再试一次");
                        break;
                }
                return false;
            }
        }

        /// <summary>
        /// Close the connection to the database
        /// </summary>
        /// <returns></returns>
        public bool CloseConnection()
        {
            MySqlConnection connection = new MySqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]);

            try
            {
                connection.Close();
                return true;
            }
            catch (MySqlException er)
            {
                Console.Write(er.Message);
                return false;
            }
        }

        /// <summary>
        /// Create a MySqlDataAdapter
        /// </summary>
        /// <param name="SQL"></param>
        /// <returns></returns>
        public MySqlDataAdapter GetAdapter(String SQL)
        {
            // Fill on this adapter opens and closes the connection itself. The SQL is not passed
            // through GetSQLStr, so it must already be MySQL.
            MySqlConnection mycon = new MySqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]);
            MySqlDataAdapter Adapter = new MySqlDataAdapter(SQL, mycon);
            return Adapter;
        }


        /// <summary>
        /// 创建mysql命令
        /// </summary>
        /// <param name="SQL"></param>
        /// <returns></returns>
        public MySqlCommand CreateCmd(String SQL)
        {
            // The caller must open the command's Connection before executing it.
            MySqlConnection mycon = new MySqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]);
            MySqlCommand mycmd = new MySqlCommand(SQL, mycon);
            return mycmd;
        }

        public DataTable GetDataTable(String SQL, String Table_name)
        {
            MySqlConnection mycon = new MySqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]);
            MySqlDataAdapter mda = new MySqlDataAdapter(SQL, mycon);
            DataTable mytable = new DataTable(Table_name);
            // Fill opens and closes the connection itself, and the SQL is sent unchanged.
            mda.Fill(mytable);
            return mytable;
        }

        /// <summary>
        /// 获取Read()实例 
        /// </summary>
        /// <param name="SQL"></param>
        /// <returns></returns>
        public MySqlDataReader GetReader(string SQL)
        {
            MySqlConnection mycon = new MySqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]);
            MySqlCommand mysqlcmd = new MySqlCommand(SQL, mycon);
            MySqlDataReader reader;
            try
            {
                mycon.Open();
                // CloseConnection ties the connection to the reader: closing or disposing the
                // reader closes the connection, so the caller must do one of them. Any failure is
                // replaced by an Exception whose message is only the SQL.
                reader = mysqlcmd.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                throw new Exception(SQL);
            }
            return reader;
 
        }
        /// <summary>
        /// 运行存储过程  
        /// </summary>
        public static DataSet RunProcedure(string connectionString, string storedProcName, IDataParameter[] parameters)
        {
            using (MySqlConnection connection = new MySqlConnection(connectionString))
            {
                connection.Open();
                MySqlCommand command = new MySqlCommand(storedProcName, connection);
                command.CommandType = CommandType.StoredProcedure;
                if (parameters != null)
                {
                    foreach (MySqlParameter parameter in parameters)
                    {
                        // Input and InputOutput parameters left null are sent as DBNull, so the
                        // procedure receives SQL NULL. Every element must be a MySqlParameter, or
                        // the foreach cast throws InvalidCastException.
                        if ((parameter.Direction == ParameterDirection.InputOutput || parameter.Direction == ParameterDirection.Input) && parameter.Value == null)
                        {
                            parameter.Value = DBNull.Value;
                        }
                        command.Parameters.Add(parameter);
                    }
                }

                using (MySqlDataAdapter sda = new MySqlDataAdapter(command))
                {
                    try
                    {
                        DataSet ds = new DataSet();
                        // The first result table is named "ds". Clearing afterwards detaches the
                        // parameters so they can join another command, while output values stay on
                        // the objects.
                        sda.Fill(ds, "ds");
                        command.Parameters.Clear();
                        return ds;
                    }
                    catch (MySqlException E)
                    {
                        throw new Exception(E.Message);
                    }

                }
            }
        }

        public static DataSet ExecuteDataset(string SQL)
        {
            MySqlConnection mycon = new MySqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]);
            // The connection is opened before the adapter is built, so Fill leaves it open; it is
            // closed on both the success and the failure path.
            SQL = GetSQLStr(SQL);
            DataSet ds = new DataSet();
            mycon.Open();
            MySqlDataAdapter mda = new MySqlDataAdapter(SQL, mycon);
            try
            {
                mda.Fill(ds);
            }
            catch (Exception ee)
            {
                mycon.Close();
                throw ee;
            }
            mycon.Close();
            return ds;
        }

        public static DataSet ExecuteDataset(string dbconstr, string SQL)
        {
            // Works like the one-argument form but on the given connection string; the using block
            // disposes the connection even when Fill throws.
            SQL = GetSQLStr(SQL);
            DataSet ds = new DataSet();
            using (MySqlConnection mycon = new MySqlConnection(dbconstr))
            {

                mycon.Open();
                using (MySqlCommand mycmd = new MySqlCommand(SQL, mycon))
                {
                    MySqlDataAdapter mda = new MySqlDataAdapter(SQL, mycon);
                    try
                    {
                        mda.Fill(ds);
                    }
                    catch (Exception ee)
                    {
                        throw ee;
                    }
                }
                mycon.Close();
            }
            return ds;
        }

        //执行查询的方法
        public static DataSet ExecuteDataset(string SQL, CommandType commandType, params MySqlParameter[] commandParameters)
        {
            // Null entries in commandParameters are skipped, and null Input or InputOutput values
            // become DBNull. On a MySqlException the connection is closed before the rethrow.
            MySqlConnection mycon = new MySqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]);
            SQL = GetSQLStr(SQL);
            MySqlCommand mycmd = new MySqlCommand(SQL, mycon);
            mycmd.CommandType = commandType;
            mycon.Open();
            try
            {
                if (commandParameters != null)
                {
                    foreach (MySqlParameter parameter in commandParameters)
                    {
                        if (parameter != null)
                        {
                            if ((parameter.Direction == ParameterDirection.InputOutput || parameter.Direction == ParameterDirection.Input) && parameter.Value == null)
                            {
                                parameter.Value = DBNull.Value;
                            }
                            mycmd.Parameters.Add(parameter);
                        }
                    }
                }
                MySqlDataAdapter mda = new MySqlDataAdapter(mycmd);

                DataSet ds = new DataSet();

                mda.Fill(ds);

                mycmd.Parameters.Clear();

                mycon.Close();

                return ds;

            }
            catch (MySqlException ea)
            {
                mycon.Close();
                throw ea;
            }

        }
        //执行查询的方法
        public static DataSet ExecuteDataset(string SQL, params MySqlParameter[] commandParameters)
        {
            // Works like the overload above, with the command left as Text; a MySqlParameter[]
            // given as the second argument binds here.
            SQL = GetSQLStr(SQL);
            MySqlConnection mycon = new MySqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]);
            MySqlCommand mycmd = new MySqlCommand(SQL, mycon);
            mycon.Open();
            try
            {
                if (commandParameters != null)
                {
                    foreach (MySqlParameter parameter in commandParameters)
                    {
                        if (parameter != null)
                        {
                            if ((parameter.Direction == ParameterDirection.InputOutput || parameter.Direction == ParameterDirection.Input) && parameter.Value == null)
                            {
                                parameter.Value = DBNull.Value;
                            }
                            mycmd.Parameters.Add(parameter);
                        }
                    }
                }
                MySqlDataAdapter mda = new MySqlDataAdapter(mycmd);
                
                DataSet ds = new DataSet();
                
                mda.Fill(ds);
                
                mycmd.Parameters.Clear();
                
                mycon.Close();
                
                return ds;
            }
            catch (MySqlException ea)
            {
                mycon.Close();
                throw ea;
            }
        }

        //执行插入、删除和更新(没有返回值)
        public static void ExecuteNonQuery(string SQL)
        {
            SQL = GetSQLStr(SQL);
            MySqlConnection mycon = new MySqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]);
            MySqlCommand mycmd = new MySqlCommand(SQL, mycon);
            mycon.Open();
            try
            {
                // The affected row count is discarded.
                int rows = mycmd.ExecuteNonQuery();

            }
            catch (Exception ee)
            {
                mycon.Close();
                throw ee;
            }
            mycon.Close();

        }
        // The callers' SQL (060, 067 DataSource) is partly T-SQL that GetSQLStr does not turn into
        // MySQL (#temp tables, SELECT ... INTO, "expr, *", CAST AS int, DECLARE, CONVERT with a style,
        // [guid-named] tables, BACKUP/RESTORE ...). MariaDB refuses such a batch at parse time (syntax /
        // wrong function or argument count, or a T-SQL "alias = expr" read as a column, or a SQL Server
        // collation, or a name in OVER (..) that MariaDB takes for the select list's alias); it then
        // runs through SqlClient, i.e. the SQL Server stand-in, which rewrites
        // T-SQL for the same database, as 065 and 045 run all theirs. GetSQLStr turns only
        // "exec p @a=1" forms into CALL, so a batch that calls
        // a procedure the T-SQL way goes to the stand-in first; so does one that joins strings with
        // '+' (MariaDB would add them as numbers, without error). SQL Server reads '{guid}' as a
        // uniqueidentifier; MariaDB's UUID columns refuse the braces, so mySql gets them dropped.
        // MariaDB runs a batch statement by statement, and an unknown column or function (1054, 1305)
        // in a later one comes after the earlier ones ran: a batch of several statements refused so
        // is not sent on (its statements would run twice).
        public static DataTable TSqlOr(string sql, bool query, Func<string, DataTable> mySql, string conStr = null)
        {
            // The test runs on the original text. "exec " after the start, a ';' or whitespace, or
            // a '+' next to a quote (also "') +") sends the batch straight to TSql. So "select 'a'
            // + name from t" matches "' +" and never reaches mySql.
            if (!System.Text.RegularExpressions.Regex.IsMatch(sql, @"(^|[;\s])exec\s|'\)?\s*\+|\+\s*'", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                try
                {
                    // A MySqlException that IsTSql accepts falls through the empty catch to TSql.
                    // The exception is 1054 or 1305 when a second statement follows a ';' outside
                    // quoted literals: the regex skips '...' strings, '' included. So "update t
                    // set a='x;y'" counts as one statement and "update t set a=1; select b" as
                    // two. That case and every other failure are rethrown as ApplicationException
                    // with the SQL.
                    return mySql(System.Text.RegularExpressions.Regex.Replace(sql, @"'\{([0-9A-Fa-f]{8}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{12})\}'", "'$1'"));
                }
                catch (MySqlException ex) when (IsTSql(ex) && !((ex.Number == 1054 || ex.Number == 1305) && System.Text.RegularExpressions.Regex.IsMatch(sql, @"^(?>'(?:[^']|'')*'|[^';])*;\s*\S"))) { }
                catch (Exception ex) { throw new ApplicationException(sql + ex); }
            // Reached when the filter matched or MySQL refused the text as T-SQL; query and conStr
            // are used only on this path.
            return TSql(sql, query, conStr);
        }

        public static bool IsTSql(MySqlException ex)
        {
            // TSqlOr treats these error numbers as a T-SQL refusal; 1054 and 1305 also get its
            // multi-statement check.
            return ex.Number == 1064 || ex.Number == 1582 || ex.Number == 1305 || ex.Number == 1054 || ex.Number == 1273 || ex.Number == 4016;
        }

        /// <summary>Runs sql through SqlClient on conStr (else "DBConStr"): its first table, or an empty one.</summary>
        public static DataTable TSql(string sql, bool query, string conStr = null)
        {
            try
            {
                // A null or empty conStr falls back to DBConStr, read on each call; the timeout is
                // 1000 seconds.
                using (SqlConnection con = new SqlConnection(string.IsNullOrEmpty(conStr) ? System.Configuration.ConfigurationSettings.AppSettings["DBConStr"] : conStr))
                {
                    SqlCommand cmd = new SqlCommand(sql, con);
                    cmd.CommandTimeout = 1000;
                    DataSet ds = new DataSet();
                    // For a query, Fill opens and closes the connection itself. A non-query opens
                    // it explicitly and leaves ds with no tables, so the result is a new empty
                    // DataTable.
                    if (query) new SqlDataAdapter(cmd).Fill(ds);
                    else { con.Open(); cmd.ExecuteNonQuery(); }
                    return ds.Tables.Count > 0 ? ds.Tables[0] : new DataTable();
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException(sql + ex);
            }
        }

        public static object FirstCell(DataTable dt)
        {
            // The result is null when the table has no rows or no columns; a database NULL in the
            // first cell comes back as DBNull.Value.
            return dt.Rows.Count > 0 && dt.Columns.Count > 0 ? dt.Rows[0][0] : null;
        }

        /// <summary>
        /// Every rewrite is plain text substitution, so matching text inside string literals and
        /// identifiers changes too. The result always ends with exactly one ';'.
        /// </summary>
        public static string GetSQLStr(string sql)
        {
            //去括号
            sql = sql.Replace("[", "");
            sql = sql.Replace("]", "");
            //去掉dbo.前缀
            sql = System.Text.RegularExpressions.Regex.Replace(sql, "dbo.", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);//替换dbo.
            //isnull替换IFNULL
            sql = System.Text.RegularExpressions.Regex.Replace(sql, "isnull", "IFNULL", System.Text.RegularExpressions.RegexOptions.IgnoreCase);//替换isnull为IFNULL
            //GETDATE()替换为now()
            sql = System.Text.RegularExpressions.Regex.Replace(sql, @"GETDATE\(\)", "now()", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            sql = System.Text.RegularExpressions.Regex.Replace(sql, @"GetCurDate\(\)", "now()", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            sql = System.Text.RegularExpressions.Regex.Replace(sql, @"newid\(\)", "uuid()", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            // Only a plain or dotted name as the second argument is converted:
            // "convert(varchar(10), a.b)" becomes "CAST(a.b AS CHAR(10))". A CONVERT with a style
            // or an expression is left as it is.
            sql = System.Text.RegularExpressions.Regex.Replace(sql, @"convert\s*\(\s*n?varchar\s*\((\d+)\)\s*,\s*([\w\.]+)\s*\)", "CAST($2 AS CHAR($1))", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            // Rebuilds the batch statement by statement, split on ";". Statements with "top N" or
            // "exec" are rewritten; all others are kept in tmp as they are.
            string tmp = "";
            // The split breaks at every ';', including one inside a string literal.
            string[] sqls = sql.Split(';');
            //top替换为limt字段
            string exec = "";
            foreach (string s in sqls)
            {
                bool isTop = System.Text.RegularExpressions.Regex.IsMatch(s, @"top\s\d+", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                // This is a substring test, true wherever the letters exec appear in the
                // statement.
                bool isExec = System.Text.RegularExpressions.Regex.IsMatch(s, "exec", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                if (isTop)
                {
                    System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex(@"top\s\d+", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    System.Text.RegularExpressions.Match m = re.Match(s);
                    // "select top 5 a from t" becomes "select  a from t  limit 0, 5;". topn keeps
                    // its leading space.
                    string topn = System.Text.RegularExpressions.Regex.Replace(m.Value.ToString(), "top", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);//替换
                    exec = System.Text.RegularExpressions.Regex.Replace(s, @"top\s\d+", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);//替换

                    tmp += exec + "  limit 0," + topn + ";";
                }
                if (isExec)
                {
                    // "exec p @a=1 @b='x'" becomes "call p (1,'x')". proc is the text before the
                    // first '@', and each '@' piece adds the trimmed text after its first '='. The
                    // statement must contain an '@', since IndexOf returns -1 otherwise and
                    // Substring throws.
                    exec = System.Text.RegularExpressions.Regex.Replace(s, "exec", "call", System.Text.RegularExpressions.RegexOptions.IgnoreCase);//替换
                    int pos = exec.IndexOf("@");
                    string proc = exec.Substring(0, pos);
                    string paras = exec.Substring(pos + 1, exec.Length - pos - 1);
                    string paravalues = "";
                    //去@参数
                    string value = "";
                    foreach (string p in paras.Split('@'))
                    {
                        value = p.Split('=')[1].Trim();
                        paravalues += value + ",";
                    }
                    exec = proc + "(" + paravalues.TrimEnd(',') + ")";
                    tmp += exec + ";";
                }
                if (!isTop && !isExec)
                {
                    tmp += s + ";";
                }
            }
            if (tmp != "") { sql = tmp; }
            // TrimEnd removes every trailing ';', including those from empty pieces. "select 1;"
            // splits into "select 1" and "", tmp becomes "select 1;;", and the result is "select
            // 1;".
            sql = sql.TrimEnd(';');
            //sql语句以;结束
            sql = sql + ';';
            return sql;
        }

        public DataSet GetDataSet(String SQL, DataSet Ds, int StartIndex, int PageSize, String tablename)
        {
            MySqlConnection mycon = new MySqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]);
            MySqlDataAdapter mda = new MySqlDataAdapter(SQL, mycon);
            try
            {
                // Fill skips the first StartIndex records and keeps up to PageSize of them in
                // tablename, but the whole result is still read from the server. The rows go into
                // the caller's Ds, which is returned.
                mda.Fill(Ds, StartIndex, PageSize, tablename);
            }
            catch (Exception e)
            {
                throw e;
            }
            return Ds;
        }

        public static object ExecuteScalar(string sql, CommandType type, params SqlParameter[] parameters)
        {
            MySqlConnection mycon = new MySqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]);
            using (MySqlConnection conn = mycon)
            {
                conn.Open();
                using (MySqlCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = sql;
                    cmd.CommandType = type;

                    // The SQL is sent unchanged, without GetSQLStr, and the using block disposes
                    // the connection.
                    cmd.Parameters.AddRange(parameters);
                    return cmd.ExecuteScalar();
                }
            }
        }

        public static object ExecuteScalar(string sql)
        {
            object result = null;
            MySqlConnection conn = new MySqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]);
            // Unlike the other ExecuteScalar overloads, this one applies GetSQLStr. The result is
            // the first column of the first row, or null when there are no rows.
            sql = GetSQLStr(sql);
            using (MySqlConnection connection = conn)
            {
                connection.Open();
                using (MySqlCommand cmd = connection.CreateCommand())
                {
                    cmd.CommandText = sql;
                    result = cmd.ExecuteScalar();
                }
                connection.Close();
            }
            return result;
        }

        public static object ExecuteScalar(string sql, params SqlParameter[] parameters)
        {
            MySqlConnection conn = new MySqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]);
            object result;
            MySqlConnection connection = conn;
            using (connection)
            {
                connection.Open();
                using (MySqlCommand cmd = connection.CreateCommand())
                {
                    cmd.CommandText = sql;
                    // The SQL is sent as text without GetSQLStr, so T-SQL forms are not rewritten.
                    cmd.Parameters.AddRange(parameters);
                    result = cmd.ExecuteScalar();
                }
                connection.Close();
                return result;
            }
        }


        //执行插入
        public void getInsert(MySqlCommand mySqlCommand)
        {

            try
            {
                // The command's connection must already be open. Failures are only written to the
                // console, so the caller cannot tell a failed insert from a successful one.
                mySqlCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                Console.WriteLine("插入数据失败了！" + message);
            }
        }

        //执行修改
        public void getUpdate(MySqlCommand mySqlCommand)
        {
            try
            {
                // Handles failures like getInsert: a failed update is only reported on the
                // console.
                mySqlCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                Console.WriteLine("修改数据失败了！" + message);

            }
        }

        //执行删除
        public static void getDel(MySqlCommand mySqlCommand)
        {
            try
            {
                // Handles failures like getInsert. This method is static, while getInsert and
                // getUpdate need an instance.
                mySqlCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                Console.WriteLine("删除数据失败了！" + message);

            }
        }
    }

}
