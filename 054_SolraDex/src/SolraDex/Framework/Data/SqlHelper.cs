/*
 * Wraps ADO.NET provider-factory access to a database behind one instance that holds a single
 * connection, command and transaction at a time. The constructors settle a connection string and a
 * DbProviderFactory, either from configuration or from the caller. Every execute method then
 * follows one path: BuildConnection opens the shared connection, a PrepareCommand overload fills
 * the shared command and attaches any parameters, the command runs, and a finally block disposes
 * the command and calls CloseConnection, which disposes and clears both fields. Transactional
 * variants call TransactionHandlerNet1 between opening and preparing, so PrepareCommand sees the
 * useTransation flag and enlists the command, then commit or roll back. Reader methods leave the
 * connection open and rely on CommandBehavior.CloseConnection. Because connection, command,
 * transaction and flag are instance fields, calls on one instance must not overlap.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Configuration;
using System.Transactions;
using System.Text;
using System.Collections.Generic;
using System.IO;
using SolraDex.Framework.Web;
using SolraDex.Framework.Text.RegularExpressions;

namespace SolraDex.Framework.Data
{
    /// <summary>
    /// SqlDBHelper,SqlServer数据库访问通用类框架
    /// </summary>
    public class SqlHelper
    {
        /// <summary>
        /// 参数结构
        /// </summary>
        public struct Parameter
        {
            /// <summary>
            /// Copied unchanged into DbParameter.ParameterName by CreateParameters, so any prefix
            /// the provider expects, such as @ for SqlClient, must already be part of the name.
            /// </summary>
            public string parameterName;
            /// <summary>
            /// Assigned directly to DbParameter.Value; no DbType is set anywhere in this class, so
            /// the provider infers the parameter type from this value.
            /// </summary>
            public object parameterValue;

            /// <summary>
            /// Pairs a name and a value for the Parameter[] overloads of the execute, reader,
            /// adapter and scalar methods.
            /// </summary>
            public Parameter(string name, object value)
            {
                this.parameterName = name;
                this.parameterValue = value;
            }
        }

        /// <summary>
        /// 事物处理类型.NET2及以上版本
        /// </summary>
        public enum TransationTypeNet2 : uint
        {
            /// <summary>
            /// 开启事物，用TransactionScope模式，将生成transaction实例
            /// </summary>
            Open = 0X01,

            /// <summary>
            /// 提交事物，用TransactionScope模式
            /// </summary>
            Complete = 0X02
        }

        /// <summary>
        /// 事物处理类型.NET1.0
        /// </summary>
        public enum TransationTypeNet1 : uint
        {
            /// <summary>
            /// 开启事物，用传统方式
            /// </summary>
            Open = 0X01,
            /// <summary>
            /// 提交事物，用传统方式
            /// </summary>
            Commit = 0X02,
            /// <summary>
            /// 回滚事物，用传统方式
            /// </summary>
            Rollback = 0X03
        }

        /// <summary>
        /// DbProviderFactory实例
        /// </summary>
        private DbProviderFactory myFactory;

        /// <summary>
        /// dbConnection实例
        /// </summary>
        private DbConnection myConnection;

        /// <summary>
        /// 连接状态
        /// </summary>
        private ConnectionState myConnectionState;
        
        /// <summary>
        /// TransactionScope实例
        /// </summary>
        private TransactionScope myTransactionScope;

        /// <summary>
        /// dbTransation实例
        /// </summary>
        private DbTransaction myTransaction;

        /// <summary>
        /// dbCommand实例
        /// </summary>
        private DbCommand myCommand;

        /// <summary>
        /// dbParameter实例
        /// </summary>
        private DbParameter myParameter;

        /// <summary>
        /// 连接提供程序名
        /// </summary>
        private string myProviderName = string.Empty;

        /// <summary>
        /// 连接字符串
        /// </summary>
        private string myConnectionString = string.Empty;

        /// <summary>
        /// 是否使用事务
        /// </summary>
        private bool useTransation = false;

        #region 构造函数
        /// <summary>
        /// 类构造函数，初始化数据库连接,可以多数据库连接,
        /// 使用格式:连接名_连接字符串，若未指定连接名，则取最后一个配置的数据库连接字符串，
        /// 当有多个数据库配置，并且希望是第一个配置为主数据库连接时，需配置连接字符串名为DBConStr
        /// </summary>
        public SqlHelper(string connectionStringName = "DBConStr")
        {
            //初始数据库连接配置
            if (ConfigurationManager.ConnectionStrings.Count > 0)
            {
                // Connection strings that contain this literal are passed over when the fallback
                // loop below searches for an entry. The literal is matched as written, in lower
                // case.
                string db = "aspnetdb";
                // Lookup by name returns null when no entry has that name, which sends control
                // into the fallback search. With the default argument the name looked up is
                // DBConStr.
                ConnectionStringSettings myConfig = ConfigurationManager.ConnectionStrings[connectionStringName];
                if (myConfig == null)
                {
                    // With several entries the loop below picks one; with exactly one entry that
                    // entry is used whatever its connection string contains.
                    if (ConfigurationManager.ConnectionStrings.Count > 1)
                    {
                        // Each pass overwrites both myConfig and myConnectionString before
                        // testing, so if no entry passes the test the last entry in the collection
                        // stays selected. Example: three entries whose strings are, in order, one
                        // containing aspnetdb, one containing DB but not aspnetdb, and a third;
                        // the first is rejected, the second is chosen and the loop stops.
                        for (int i = 0; i < ConfigurationManager.ConnectionStrings.Count; i++)
                        {
                            myConfig = ConfigurationManager.ConnectionStrings[i];
                            myConnectionString = myConfig.ConnectionString;
                            // IndexOf with a string argument is case-sensitive, so DB must appear
                            // in upper case somewhere in the connection string; an entry
                            // containing aspnetdb is rejected even when it also contains DB.
                            if (myConnectionString.IndexOf("DB") != -1 && myConnectionString.IndexOf(db) == -1)
                            {
                                break;
                            }
                        }
                    }
                    else if (ConfigurationManager.ConnectionStrings.Count == 1)
                    {
                        // The only configured entry is taken without the DB test applied in the
                        // loop above.
                        myConfig = ConfigurationManager.ConnectionStrings[0];
                        myConnectionString = myConfig.ConnectionString;
                    }
                }
                else
                {
                    // A named entry was found, so its string is used and the fallback search is
                    // skipped.
                    myConnectionString = myConfig.ConnectionString;
                }

                // An appSettings value under the same key as the connection string name overrides
                // whatever connection string was chosen above and forces the SqlClient provider. A
                // missing key and an empty value both count as no override, because null is turned
                // into an empty string before the comparison.
                if ((ConfigurationManager.AppSettings[connectionStringName] ?? "") != "")
                {
                    myConnectionString = ConfigurationManager.AppSettings[connectionStringName] ?? "";
                    myProviderName = "System.Data.SqlClient";
                    // GetFactory throws if the invariant name is not registered with
                    // DbProviderFactories, so a misconfigured provider fails here in the
                    // constructor rather than on first use.
                    myFactory = DbProviderFactories.GetFactory(myProviderName);
                }
                else
                {
                    // myConfig cannot be null at this point: when the named lookup failed, one of
                    // the branches above assigned an entry from the collection, which is known to
                    // be non-empty. An entry without a providerName falls back to SqlClient.
                    if (string.IsNullOrEmpty(myConfig.ProviderName))
                    {
                        myProviderName = "System.Data.SqlClient";
                    }
                    else
                    {
                        // The provider named on the configuration entry decides which factory, and
                        // therefore which connection, command and adapter types, every later call
                        // uses.
                        myProviderName = myConfig.ProviderName;
                    }
                    //创建dbProviderFactory 和数据库连接
                    myFactory = DbProviderFactories.GetFactory(myProviderName);
                }
            }
            else
            {
                // Reached only when no connection strings are configured at all; the constructor
                // never returns with an unusable factory in that case.
                throw new Exception("Dbh:数据库连接配置不正确，请重新配置！");
            }
        }

        /// <summary>
        /// 另外一种构造函数，初始化连接字符串和提供程序名
        /// </summary>
        /// <param name="connectionString">连接字符串</param>
        /// <param name="providerName">连接提供程序名</param>
        public SqlHelper(string connectionString, string providerName)
        {
            // This constructor bypasses configuration entirely. myProviderName stays empty because
            // only the factory is needed to build connections, commands and adapters.
            myConnectionString = connectionString;
            // An unregistered provider name makes GetFactory throw here, before the instance can
            // be used.
            myFactory = DbProviderFactories.GetFactory(providerName);
        }

        /// <summary>
        /// 类析构函数，释放DbProviderFactory实例
        /// </summary>
        ~SqlHelper()
        {
            // Only drops the factory reference; connections and commands are disposed by
            // CloseConnection, never by this finalizer.
            myFactory = null;
        }
        #endregion

        #region 数据库连接相关(连接、断开、判断)
        /// <summary>
        /// 建立连接
        /// </summary>
        public void BuildConnection()
        {
            // BuildConnection must run before any PrepareCommand overload, TransactionHandlerNet1
            // or GetSchema, because those dereference myConnection without a null check.
            if (myConnection == null)
            {
                // A new connection object is created whenever none is held, for example after
                // CloseConnection.
                myConnection = myFactory.CreateConnection();
            }
            // Only a Closed connection is opened. One that is still open, for example because an
            // earlier ExcuteReader call left it open for its reader, is reused as it is. Other
            // states such as Broken are neither reopened nor replaced.
            if (myConnection.State == ConnectionState.Closed)
            {
                //运行中可能会突然更改连接字符串，每次在尝试连接前都更新连接字符串
                myConnection.ConnectionString = myConnectionString;
                // Open throws on a malformed connection string or an unreachable server; the
                // tracked state is updated only after Open succeeds.
                myConnection.Open();
                // myConnectionState records what this class did, not the live state of the
                // connection; CloseConnection relies on it to decide whether Close has to be
                // called.
                myConnectionState = ConnectionState.Open;
            }
        }

        /// <summary>
        /// 判断是否能建立连接
        /// </summary>
        /// <returns>能建立连接返回true，否则返回false</returns>
        public bool IsConnected()
        {
            // Starts false so that any failure path returns false.
            bool result = false;
            try
            {
                // This is not a read-only probe: on success the connection stays open and held in
                // myConnection until a later call reaches CloseConnection.
                BuildConnection();
                result = true;
            }
            catch (Exception)
            {
                // Every exception, including a missing provider or a bad connection string, maps
                // to false and the exception itself is discarded.
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 断开连接
        /// </summary>
        public void CloseConnection()
        {
            try
            {
                // Guarded by the tracked state rather than myConnection.State. If a reader closed
                // the connection in the meantime the tracked state is still Open and Close is
                // called again, which ADO.NET allows on a closed connection.
                if (myConnectionState == ConnectionState.Open)
                {
                    myConnection.Close();
                    // If Close throws, this line is skipped and the tracked state stays Open; the
                    // finally block still clears the connection, so the next BuildConnection
                    // creates and opens a new one and sets the state again.
                    myConnectionState = ConnectionState.Closed;
                }
            }
            catch (System.Data.Common.DbException ex)
            {
                // Provider errors during Close are rethrown as a plain Exception carrying only the
                // message with a dbh: prefix; the original exception is not attached as an inner
                // exception.
                throw new Exception("dbh:" + ex.Message);
            }
            finally
            {
                if (myConnection != null)
                {
                    // This runs even when Close failed. The fields are cleared, so BuildConnection
                    // and PrepareCommand create new objects on the next call.
                    myConnection.Dispose();
                }
                myConnection = null;
                // The command object is not disposed here; each execute method disposes it in its
                // own finally block before calling this method.
                myCommand = null;
            }
        }
        #endregion

        #region 事务处理方式方法实现,适应于NET1.0和2.0及以上框架版本
        /// <summary>
        /// 事物方式处理实现.NET1.0框架
        /// </summary>
        /// <param name="transationType">事物处理类型</param>
        private void TransactionHandlerNet1(TransationTypeNet1 transationType)
        {
            // Callers run Open after BuildConnection and before PrepareCommand, then Commit after
            // their last command, or Rollback from their catch block. PrepareCommand attaches
            // myTransaction only while useTransation is true, so Open has to come before the
            // command is prepared.
            switch (transationType)
            {
                case TransationTypeNet1.Open:
                    try
                    {
                        // BeginTransaction needs an open connection and throws
                        // InvalidOperationException when the connection is closed or when the
                        // provider does not allow a second transaction on it.
                        myTransaction = myConnection.BeginTransaction();
                        // The flag is set only after BeginTransaction succeeds, so a failed Open
                        // leaves the Rollback branch with nothing to undo.
                        this.useTransation = true;
                    }
                    catch (InvalidOperationException ex)
                    {
                        // The InvalidOperationException is replaced by a plain Exception that
                        // keeps only its message behind a dbh: prefix.
                        throw new Exception("dbh:" + ex.Message);
                    }
                    break;
                case TransationTypeNet1.Commit:
                    // A transaction whose Connection is null is skipped without error and
                    // useTransation is left as it was.
                    if (myTransaction.Connection != null)
                    {
                        try
                        {
                            myTransaction.Commit();
                            // The flag is cleared only after Commit returns. If Commit throws, the
                            // flag stays true, so the caller's catch block goes on to the Rollback
                            // branch and a rollback is attempted.
                            this.useTransation = false;
                        }
                        catch (InvalidOperationException ex)
                        {
                            throw new Exception("dbh:" + ex.Message);
                        }
                    }
                    break;
                case TransationTypeNet1.Rollback:
                    try
                    {
                        // Rollback runs only when Open succeeded and Commit has not cleared the
                        // flag. This is what lets every catch block call Rollback unconditionally,
                        // even when the failure happened in BuildConnection before any transaction
                        // existed.
                        if (this.useTransation == true)
                        {
                            myTransaction.Rollback();
                        }
                        // Reset on both paths so the next operation on this instance does not
                        // attach a finished transaction to its command. If Rollback itself throws,
                        // the reset is skipped and the wrapped exception leaves this method.
                        this.useTransation = false;
                    }
                    catch (InvalidOperationException ex)
                    {
                        throw new Exception("dbh:" + ex.Message);
                    }
                    break;
            }

        }

        /// <summary>
        /// 事物方式处理实现.NET2及以上版本框架
        /// </summary>
        /// <param name="transationType">事物处理类型</param>
        public void TransationHandlerNet2(TransationTypeNet2 transationType)
        {
            // Callers drive this handler themselves: Open, then the operations that should share
            // the scope, then Complete. It shares the useTransation flag with the Net1 handler.
            switch (transationType)
            {
                case TransationTypeNet2.Open:
                    try
                    {
                        // An existing scope is reused, so calling Open twice does not create a
                        // second, nested scope.
                        if (myTransactionScope == null)
                        {
                            // A new TransactionScope joins the ambient transaction or starts one;
                            // connections opened afterwards on the same thread can enlist in it
                            // when the provider supports that.
                            myTransactionScope = new TransactionScope();
                        }
                        // Setting the shared flag also makes every PrepareCommand overload assign
                        // the myTransaction field to the command's Transaction while the scope is
                        // open.
                        this.useTransation = true;
                    }
                    catch (InvalidOperationException ex)
                    {
                        throw new Exception("dbh:" + ex.Message);
                    }
                    break;
                case TransationTypeNet2.Complete:
                    try
                    {
                        // Complete must follow Open: with no scope the field is null and the call
                        // fails before anything is reset. Complete marks the work as ready and the
                        // Dispose call that follows ends the scope, which is when the ambient
                        // transaction is committed.
                        myTransactionScope.Complete();
                        myTransactionScope.Dispose();
                        // Clearing the field lets the next Open create a fresh scope instead of
                        // reusing the disposed one.
                        myTransactionScope = null;
                        this.useTransation = false;
                    }
                    catch (InvalidOperationException ex)
                    {
                        throw new Exception("dbh:" + ex.Message);
                    }
                    break;
            }
        }


        #endregion

        #region 参数处理方法
        /// <summary>
        /// 创建参数数组
        /// </summary>
        /// <param name="parameters">参数数组</param>
        public void CreateParameters(object[,] parameters)
        {
            // The command may already hold parameters, so they are cleared before the new set is
            // added.
            myCommand.Parameters.Clear();
            // Length of a two-dimensional array counts every cell, so halving it gives the row
            // count only when the array has exactly two columns, name in column 0 and value in
            // column 1. Example: new object[3, 2] has Length 6 and yields 3 parameters.
            for (int i = 0; i < parameters.Length / 2; i++)
            {
                // myParameter is a scratch field reused by all three overloads; each iteration
                // replaces it with a new parameter created by the command, which therefore belongs
                // to the same provider.
                myParameter = myCommand.CreateParameter();
                // ToString is called on column 0, so a null name cell throws
                // NullReferenceException before the parameter is added.
                myParameter.ParameterName = parameters[i, 0].ToString();
                myParameter.Value = parameters[i, 1];

                // Parameters are added in row order, which matters for providers that bind
                // parameters by position rather than by name.
                myCommand.Parameters.Add(myParameter);
            }
        }

        /// <summary>
        /// 创建参数结构
        /// </summary>
        /// <param name="parameters"></param>
        public void CreateParameters(Parameter[] parameters)
        {
            // Clears first, like the other overloads, so a repeated call replaces the parameter
            // set rather than appending to it. myCommand must already exist; the private callers
            // guarantee that by running PrepareCommand first.
            myCommand.Parameters.Clear();
            for (int i = 0; i < parameters.Length; i++)
            {
                // Parameter is a struct, so this local is a copy of the array element; nothing
                // here writes back to the caller's array.
                Parameter temp = parameters[i];
                myParameter = myCommand.CreateParameter();
                myParameter.ParameterName = temp.parameterName;
                myParameter.Value = temp.parameterValue;

                myCommand.Parameters.Add(myParameter);
            }
        }

        /// <summary>
        /// 创建参数字典
        /// </summary>
        /// <param name="parameters">参数字典</param>
        public void CreateParameters(Dictionary<string, object> parameters)
        {
            myCommand.Parameters.Clear();
            // Parameters are added in the dictionary's enumeration order; providers that bind by
            // name match on the key, so for them the order does not matter.
            foreach (string key in parameters.Keys)
            {
                myParameter = myCommand.CreateParameter();
                myParameter.ParameterName = key;
                // The value is read with the indexer for each key; a null value is passed through
                // to DbParameter.Value unchanged.
                myParameter.Value = parameters[key];

                myCommand.Parameters.Add(myParameter);
            }
        }
        #endregion

        #region 执行方式处理相关
        #region 准备执行命令
        /// <summary>
        /// 准备执行命令
        /// </summary>
        /// <param name="commandText">执行的Sql语句</param>
        private void PrepareCommand(string commandText)
        {
            // This repeats BuildConnection's open step. After BuildConnection it normally finds
            // the connection open, but it also covers a connection closed in between, for example
            // by a reader. myConnection must not be null, so BuildConnection has to run first.
            if (myConnection.State == ConnectionState.Closed)
            {
                myConnection.ConnectionString = myConnectionString;
                myConnection.Open();
                myConnectionState = ConnectionState.Open;
            }
            // The command is created when none is held; CloseConnection clears the reference after
            // each use.
            if (myCommand == null)
            {
                myCommand = myFactory.CreateCommand();
            }

            // The connection is reassigned every time because the batch loops prepare the same
            // command object again for each text.
            myCommand.Connection = myConnection;
            // This overload always uses CommandType.Text; every other overload takes the command
            // type from the caller.
            myCommand.CommandType = CommandType.Text;
            myCommand.CommandText = commandText;
            // CommandTimeout is measured in seconds, so 9999 allows almost three hours. Only this
            // text-only overload sets it; the others leave whatever the command already holds,
            // which for a newly created command is the provider default.
            myCommand.CommandTimeout = 9999;
            // When TransactionHandlerNet1 has opened a transaction, the command joins it;
            // providers such as SqlClient reject a command on a connection with a pending local
            // transaction unless the command carries that transaction.
            if (this.useTransation)
            {
                myCommand.Transaction = myTransaction;
            }
        }

        /// <summary>
        /// 准备执行命令
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">执行的命令文本</param>
        private void PrepareCommand(CommandType commandType, string commandText)
        {
            // Same open and create steps as the text-only overload, without the timeout. The
            // caller's CommandType decides whether commandText is read as SQL, a stored procedure
            // name or a table name.
            if (myConnection.State == ConnectionState.Closed)
            {
                myConnection.ConnectionString = myConnectionString;
                myConnection.Open();
                myConnectionState = ConnectionState.Open;
            }
            if (myCommand == null)
            {
                myCommand = myFactory.CreateCommand();
            }

            myCommand.Connection = myConnection;
            // With CommandType.StoredProcedure, commandText is the procedure name and parameters
            // bind to the procedure's parameters.
            myCommand.CommandType = commandType;
            myCommand.CommandText = commandText;
            // Enlists the command in the Net1 transaction while the shared flag is set.
            if (this.useTransation)
            {
                myCommand.Transaction = myTransaction;
            }
        }

        /// <summary>
        /// 准备执行命令
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">执行的命令文本</param>
        /// <param name="parameters">参数数组</param>
        private void PrepareCommand(CommandType commandType, string commandText, object[,] parameters)
        {
            // The connection is opened here too, so this overload works whether or not
            // BuildConnection already opened it, as long as the connection object exists.
            if (myConnection.State == ConnectionState.Closed)
            {
                myConnection.ConnectionString = myConnectionString;
                myConnection.Open();
                myConnectionState = ConnectionState.Open;
            }
            if (myCommand == null)
            {
                myCommand = myFactory.CreateCommand();
            }

            myCommand.Connection = myConnection;
            myCommand.CommandType = commandType;
            myCommand.CommandText = commandText;
            if (this.useTransation)
            {
                myCommand.Transaction = myTransaction;
            }
            // A null array skips CreateParameters, so the command keeps whatever parameters it
            // already holds; a command created for this call has none.
            if (parameters != null)
            {
                CreateParameters(parameters);
            }
        }

        /// <summary>
        /// 准备执行命令
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">执行的命令文本</param>
        /// <param name="parameters">参数结构</param>
        private void PrepareCommand(CommandType commandType, string commandText, Parameter[] parameters)
        {
            // Same steps as the object[,] overload, for the Parameter struct array.
            if (myConnection.State == ConnectionState.Closed)
            {
                myConnection.ConnectionString = myConnectionString;
                myConnection.Open();
                myConnectionState = ConnectionState.Open;
            }
            if (myCommand == null)
            {
                myCommand = myFactory.CreateCommand();
            }

            myCommand.Connection = myConnection;
            myCommand.CommandType = commandType;
            myCommand.CommandText = commandText;
            if (this.useTransation)
            {
                myCommand.Transaction = myTransaction;
            }
            // Null means no parameters are added; an empty array still clears the collection
            // through CreateParameters.
            if (parameters != null)
            {
                CreateParameters(parameters);
            }

        }

        /// <summary>
        /// 准备执行命令
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">执行的命令文本</param>
        /// <param name="parameters">参数结构</param>
        private void PrepareCommand(CommandType commandType, string commandText, Dictionary<string, object> parameters)
        {
            // Dictionary version of the same preparation, used by the single and batch execute
            // methods that take parameter dictionaries.
            if (myConnection.State == ConnectionState.Closed)
            {
                myConnection.ConnectionString = myConnectionString;
                myConnection.Open();
                myConnectionState = ConnectionState.Open;
            }
            if (myCommand == null)
            {
                myCommand = myFactory.CreateCommand();
            }

            myCommand.Connection = myConnection;
            myCommand.CommandType = commandType;
            myCommand.CommandText = commandText;
            if (this.useTransation)
            {
                myCommand.Transaction = myTransaction;
            }
            // In the batch loops the same command is prepared for every text, so CreateParameters
            // clearing the collection is what keeps one text's parameters from reaching the next;
            // a null entry skips that clearing.
            if (parameters != null)
            {
                CreateParameters(parameters);
            }
        }
        #endregion

        #region 执行非查询类操作，如Insert、Update、Delete
        #region 无事务
        #region 单次执行
        /// <summary>
        /// 执行Sql,适合于文本命令，执行非查询操作，如Insert,Update,Delete等，不使用事务
        /// </summary>
        /// <param name="commandText">命令文本</param>
        /// <returns>执行命令所影响的行数</returns>
        public virtual int ExecuteNonQuery(string commandText)
        {
            try
            {
                // Each call opens the connection, runs the command and closes the connection in
                // finally, even on success, so nothing carries over between calls.
                BuildConnection();
                PrepareCommand(commandText);
                // Returns the provider's affected-row count; for statements that affect no rows in
                // a countable way, such as DDL, or when counting is switched off on the server,
                // the provider can return -1.
                return myCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // myCommand is null when BuildConnection failed before PrepareCommand ran;
                // otherwise it is disposed here, and CloseConnection then clears the reference.
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        /// <summary>
        /// 执行Sql，适合于非文本命令，执行非查询操作，如Insert,Update,Delete等，不使用事务
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">命令文本</param>
        /// <returns>执行命令所影响的行数</returns>
        public virtual int ExecuteNonQuery(CommandType commandType, string commandText)
        {
            try
            {
                // Each call gets its own connection, opened here and closed in finally.
                BuildConnection();
                PrepareCommand(commandType, commandText);
                // The count of affected rows is returned after the finally block has disposed the
                // command and closed the connection.
                return myCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        /// <summary>
        /// 执行Sql，支持存储过程和文件命令，使用参数数组，执行非查询操作，如Insert,Update,Delete等，不使用事务
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">命令文本</param>
        /// <param name="parameters">参数数组</param>
        /// <returns>执行命令所影响的行数</returns>
        public virtual int ExecuteNonQuery(CommandType commandType, string commandText, object[,] parameters)
        {
            try
            {
                BuildConnection();
                // The object[,] overload of PrepareCommand adds one parameter per row of the
                // array, using the two-column layout that CreateParameters expects.
                PrepareCommand(commandType, commandText, parameters);
                // The result is only known once the command has run; the finally block then
                // releases the command and the connection.
                return myCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        /// <summary>
        /// 执行Sql，支持存储过程和文件命令，使用参数数组，执行非查询操作，如Insert,Update,Delete等，不使用事务
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">命令文本</param>
        /// <param name="parameters">参数数组</param>
        /// <param name="isDisploseCommand">是否释放command，若用于批量执行则执行完后再释放</param>
        /// <returns>执行命令所影响的行数</returns>
        public virtual int ExecuteNonQuery(CommandType commandType, string commandText, object[,] parameters, bool isDisploseCommand)
        {
            try
            {
                // Runs through the three-argument overload, which opens, executes, disposes and
                // closes on its own.
                return this.ExecuteNonQuery(commandType, commandText, parameters);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (myCommand != null && isDisploseCommand == true)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        /// <summary>
        /// 执行Sql，支持存储过程和文件命令，使用参数结构，执行非查询操作，如Insert,Update,Delete等，不使用事务
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">命令文本</param>
        /// <param name="parameters">参数结构数组</param>
        /// <returns>执行命令所影响的行数</returns>
        public virtual int ExecuteNonQuery(CommandType commandType, string commandText, Parameter[] parameters)
        {
            try
            {
                BuildConnection();
                // Parameters come from the struct array through the Parameter[] overload of
                // CreateParameters.
                PrepareCommand(commandType, commandText, parameters);
                return myCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        /// <summary>
        /// 执行Sql，支持存储过程和文件命令，使用参数结构，执行非查询操作，如Insert,Update,Delete等，不使用事务
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">命令文本</param>
        /// <param name="parameters">参数结构数组</param>
        /// <param name="isDisploseCommand">是否释放command，若用于批量执行则执行完后再释放</param>
        /// <returns>执行命令所影响的行数</returns>
        public virtual int ExecuteNonQuery(CommandType commandType, string commandText, Parameter[] parameters, bool isDisploseCommand)
        {
            try
            {
                // Delegates to the Parameter[] overload, which handles opening, execution and
                // cleanup.
                return this.ExecuteNonQuery(commandType, commandText, parameters);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (myCommand != null && isDisploseCommand == true)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        /// <summary>
        /// 执行Sql，支持存储过程和文件命令，使用参数字典，执行非查询操作，如Insert,Update,Delete等，不使用事务
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">命令文本</param>
        /// <param name="parameters">参数字典</param>
        /// <returns>执行命令所影响的行数</returns>
        public virtual int ExecuteNonQuery(CommandType commandType, string commandText, Dictionary<string, object> parameters)
        {
            try
            {
                BuildConnection();
                // Parameters come from the dictionary, one parameter per key.
                PrepareCommand(commandType, commandText, parameters);
                return myCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        /// <summary>
        /// 执行Sql，支持存储过程和文件命令，使用参数字典，执行非查询操作，如Insert,Update,Delete等，不使用事务
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">命令文本</param>
        /// <param name="parameters">参数字典</param>
        /// <param name="isDisploseCommand">是否释放command，若用于批量执行则执行完后再释放</param>
        /// <returns>执行命令所影响的行数</returns>
        public virtual int ExecuteNonQuery(CommandType commandType, string commandText, Dictionary<string, object> parameters, bool isDisploseCommand)
        {
            try
            {
                // Delegates to the dictionary overload, which handles opening, execution and
                // cleanup.
                return this.ExecuteNonQuery(commandType, commandText, parameters);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (myCommand != null && isDisploseCommand == true)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        #endregion
        #region 批量执行(不含参数),每次调用前都须清空的ChangedRowCounts数组
        /// <summary>
        /// 批量执行Sql,适合于文本命令，执行非查询操作，如Insert,Update,Delete等，不使用事务
        /// </summary>
        /// <param name="commandTexts">命令文本列表</param>
        public virtual void ExecuteNonQuery(List<string> commandTexts)
        {
            try
            {
                // All texts share one open connection and one command object that PrepareCommand
                // retargets for each text. There is no transaction: a failing text stops the loop,
                // and the texts before it remain applied.
                BuildConnection();
                foreach (string t in commandTexts)
                {
                    PrepareCommand(t);
                    // The affected-row count of each text is discarded; the method returns
                    // nothing.
                    myCommand.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        /// <summary>
        /// 批量执行Sql，适合于非文本命令，执行非查询操作，如Insert,Update,Delete等，不使用事务
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandTexts">命令文本列表</param>
        public virtual void ExecuteNonQuery(CommandType commandType, List<string> commandTexts)
        {
            try
            {
                // Every text in the list is run with the same CommandType, on one connection.
                BuildConnection();
                foreach (string t in commandTexts)
                {
                    // The same command object is prepared again for each text, so only its last
                    // state is disposed in finally.
                    PrepareCommand(commandType, t);
                    myCommand.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }


        }
        /// <summary>
        /// 批量执行Sql，支持存储过程和文件命令，使用参数字典，执行非查询操作，如Insert,Update,Delete等，不使用事务
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandTexts">命令文本列表</param>
        /// <param name="parameters">参数字典列表</param>
        public virtual void ExecuteNonQuery(CommandType commandType, List<string> commandTexts, List<Dictionary<string, object>> parameters)
        {
            try
            {
                // One connection serves the whole batch; no transaction is opened, so completed
                // texts stay applied if a later one fails.
                BuildConnection();
                for (int i = 0; i < commandTexts.Count; i++)
                {
                    // parameters is indexed alongside commandTexts, so it needs at least as many
                    // entries as there are texts; a shorter list throws
                    // ArgumentOutOfRangeException partway through, after the earlier texts have
                    // run. A null entry skips CreateParameters for that text.
                    PrepareCommand(commandType, commandTexts[i], parameters[i]);
                    myCommand.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        /// <summary>
        /// 批量执行Sql，支持存储过程和文件命令，执行非查询操作，如Insert,Update,Delete等，不使用事务
        /// </summary>
        /// <param name="commandTypes">命令类型数组</param>
        /// <param name="commandTexts">命令文本列表</param>
        public virtual void ExecuteNonQuery(List<CommandType> commandTypes, List<string> commandTexts)
        {
            try
            {
                // Each text carries its own CommandType, so SQL texts and procedure names can be
                // mixed in one batch.
                BuildConnection();
                for (int i = 0; i < commandTexts.Count; i++)
                {
                    // commandTypes[i] pairs with commandTexts[i]; the loop length comes from
                    // commandTexts, so a shorter commandTypes list throws
                    // ArgumentOutOfRangeException after the earlier texts have run.
                    PrepareCommand(commandTypes[i], commandTexts[i]);
                    myCommand.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        /// <summary>
        /// 批量执行Sql，支持存储过程和文件命令，使用参数字典数组，执行非查询操作，如Insert,Update,Delete等，不使用事务
        /// </summary>
        /// <param name="commandTypes">命令类型数组</param>
        /// <param name="commandTexts">命令文本列表</param>
        /// <param name="parameters">参数字典列表</param>
        public virtual void ExecuteNonQuery(List<CommandType> commandTypes, List<string> commandTexts, List<Dictionary<string, object>> parameters)
        {
            try
            {
                BuildConnection();
                for (int i = 0; i < commandTexts.Count; i++)
                {
                    // Type, text and parameter dictionary are taken from the same index of the
                    // three lists; all three must be at least as long as commandTexts.
                    PrepareCommand(commandTypes[i], commandTexts[i], parameters[i]);
                    myCommand.ExecuteNonQuery();

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        /// <summary>
        /// 批量执行Sql,适合于文本命令，执行非查询操作，如Insert,Update,Delete等，不使用事务
        /// </summary>
        /// <param name="commandTexts">命令文本数组</param>
        public virtual void ExecuteNonQuery(string[] commandTexts)
        {
            try
            {
                // Array form of the list batch: one connection, no transaction, texts run in array
                // order.
                BuildConnection();
                foreach (string t in commandTexts)
                {
                    PrepareCommand(t);
                    // A failure here ends the loop; earlier texts are already applied because no
                    // transaction wraps the batch.
                    myCommand.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        /// <summary>
        /// 批量执行Sql，适合于非文本命令，执行非查询操作，如Insert,Update,Delete等，不使用事务
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandTexts">命令文本数组</param>
        public virtual void ExecuteNonQuery(CommandType commandType, string[] commandTexts)
        {
            try
            {
                BuildConnection();
                foreach (string t in commandTexts)
                {
                    // All array texts use the one CommandType given by the caller.
                    PrepareCommand(commandType, t);
                    myCommand.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        /// <summary>
        /// 批量执行Sql，支持存储过程和文件命令，使用参数字典，执行非查询操作，如Insert,Update,Delete等，不使用事务
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandTexts">命令文本数组</param>
        /// <param name="parameters">参数字典数组</param>
        public virtual void ExecuteNonQuery(CommandType commandType, string[] commandTexts, Dictionary<string, object>[] parameters)
        {
            try
            {
                BuildConnection();
                for (int i = 0; i < commandTexts.Length; i++)
                {
                    // Arrays are indexed the same way as the lists; a shorter parameters array
                    // throws IndexOutOfRangeException at the first missing entry, after the
                    // earlier texts have run.
                    PrepareCommand(commandType, commandTexts[i], parameters[i]);
                    myCommand.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        /// <summary>
        /// 批量执行Sql，支持存储过程和文件命令，执行非查询操作，如Insert,Update,Delete等，不使用事务
        /// </summary>
        /// <param name="commandTypes">命令类型数组</param>
        /// <param name="commandTexts">命令文本数组</param>
        public virtual void ExecuteNonQuery(CommandType[] commandTypes, string[] commandTexts)
        {
            try
            {
                BuildConnection();
                for (int i = 0; i < commandTexts.Length; i++)
                {
                    // commandTypes must be at least as long as commandTexts, index for index.
                    PrepareCommand(commandTypes[i], commandTexts[i]);
                    myCommand.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        /// <summary>
        /// 批量执行Sql，支持存储过程和文件命令，使用参数字典数组，执行非查询操作，如Insert,Update,Delete等，不使用事务
        /// </summary>
        /// <param name="commandTypes">命令类型数组</param>
        /// <param name="commandTexts">命令文本数组</param>
        /// <param name="parameters">参数字典数组</param>
        public virtual void ExecuteNonQuery(CommandType[] commandTypes, string[] commandTexts, Dictionary<string, object>[] parameters)
        {
            try
            {
                BuildConnection();
                for (int i = 0; i < commandTexts.Length; i++)
                {
                    // Type, text and parameters share the same index; each dictionary applies only
                    // to its own text.
                    PrepareCommand(commandTypes[i], commandTexts[i], parameters[i]);
                    myCommand.ExecuteNonQuery();

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        #endregion
        #endregion
        #region 可选是否使用事务
        /// <summary>
        /// 执行Sql,适合于文本命令，执行非查询操作，如Insert,Update,Delete等
        /// </summary>
        /// <param name="commandText">命令文本</param>
        /// <param name="useTransaction">是否使用事务</param>
        /// <returns>执行命令所影响的行数</returns>
        public int ExecuteNonQuery(string commandText, bool useTransaction)
        {
            // Only selects the path. The transactional variant uses the Net1 handler with a
            // connection-level transaction, not TransactionScope.
            if (useTransaction)
            {
                return this.ExecuteNonQueryUseTransaction(commandText);
            }
            else
            {
                return this.ExecuteNonQuery(commandText);
            }
        }
        /// <summary>
        /// 执行Sql，适合于非文本命令，执行非查询操作，如Insert,Update,Delete等
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">命令文本</param>
        /// <param name="useTransaction">是否使用事务</param>
        /// <returns>执行命令所影响的行数</returns>
        public virtual int ExecuteNonQuery(CommandType commandType, string commandText, bool useTransaction)
        {
            // With useTransaction true the single command runs inside its own transaction that is
            // committed or rolled back before the connection closes.
            if (useTransaction)
            {
                return this.ExecuteNonQueryUseTransaction(commandType, commandText);
            }
            else
            {
                return this.ExecuteNonQuery(commandType, commandText);
            }
        }
        /// <summary>
        /// 执行Sql，支持存储过程和文件命令，使用参数数组，执行非查询操作，如Insert,Update,Delete等
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">命令文本</param>
        /// <param name="parameters">参数数组</param>
        /// <param name="isDisploseCommand">是否释放command，若用于批量执行则执行完后再释放</param>
        /// <param name="useTransaction">是否使用事务</param>
        /// <returns>执行命令所影响的行数</returns>
        public virtual int ExecuteNonQuery(CommandType commandType, string commandText, object[,] parameters, bool isDisploseCommand, bool useTransaction)
        {
            // isDisploseCommand is passed through unchanged to whichever path is chosen.
            if (useTransaction)
            {
                return this.ExecuteNonQueryUseTransaction(commandType, commandText, parameters, isDisploseCommand);
            }
            else
            {
                return this.ExecuteNonQuery(commandType, commandText, parameters, isDisploseCommand);
            }
        }
        /// <summary>
        /// 执行Sql，支持存储过程和文件命令，使用参数结构，执行非查询操作，如Insert,Update,Delete等
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">命令文本</param>
        /// <param name="parameters">参数结构数组</param>
        /// <param name="isDisploseCommand">是否释放command，若用于批量执行则执行完后再释放</param>
        /// <param name="useTransaction">是否使用事务</param>
        /// <returns>执行命令所影响的行数</returns>
        public virtual int ExecuteNonQuery(CommandType commandType, string commandText, Parameter[] parameters, bool isDisploseCommand, bool useTransaction)
        {
            // Chooses between the private transactional method and the public one for the
            // struct-array parameters.
            if (useTransaction)
            {
                return this.ExecuteNonQueryUseTransaction(commandType, commandText, parameters, isDisploseCommand);
            }
            else
            {
                return this.ExecuteNonQuery(commandType, commandText, parameters, isDisploseCommand);
            }
        }
        /// <summary>
        /// 执行Sql，支持存储过程和文件命令，使用参数字典，执行非查询操作，如Insert,Update,Delete等
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">命令文本</param>
        /// <param name="parameters">参数字典</param>
        /// <param name="isDisploseCommand">是否释放command，若用于批量执行则执行完后再释放</param>
        /// <param name="useTransaction">是否使用事务</param>
        /// <returns>执行命令所影响的行数</returns>
        public virtual int ExecuteNonQuery(CommandType commandType, string commandText, Dictionary<string, object> parameters, bool isDisploseCommand, bool useTransaction)
        {
            // Chooses between the transactional and plain paths for dictionary parameters.
            if (useTransaction)
            {
                return this.ExecuteNonQueryUseTransaction(commandType, commandText, parameters, isDisploseCommand);
            }
            else
            {
                return this.ExecuteNonQuery(commandType, commandText, parameters, isDisploseCommand);
            }
        }

        /// <summary>
        /// 批量执行Sql,适合于文本命令，执行非查询操作，如Insert,Update,Delete等
        /// </summary>
        /// <param name="commandTexts">命令文本列表</param>
        /// <param name="useTransaction">是否使用事务</param>
        public void ExecuteNonQuery(List<string> commandTexts, bool useTransaction)
        {
            // With useTransaction true the whole list runs in one transaction, so one failing text
            // undoes all of them; without it earlier texts stay applied.
            if (useTransaction)
            {
                this.ExecuteNonQueryUseTransaction(commandTexts);
            }
            else
            {
                this.ExecuteNonQuery(commandTexts);
            }
        }
        /// <summary>
        /// 批量执行Sql，适合于非文本命令，执行非查询操作，如Insert,Update,Delete等
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandTexts">命令文本列表</param>
        /// <param name="useTransaction">是否使用事务</param>
        public virtual void ExecuteNonQuery(CommandType commandType, List<string> commandTexts, bool useTransaction)
        {
            // The same choice for a list of texts that share one CommandType.
            if (useTransaction)
            {
                this.ExecuteNonQueryUseTransaction(commandType, commandTexts);
            }
            else
            {
                this.ExecuteNonQuery(commandType, commandTexts);
            }
        }
        /// <summary>
        ///批量执行Sql，支持存储过程和文件命令，使用参数字典，执行非查询操作，如Insert,Update,Delete等
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandTexts">命令文本列表</param>
        /// <param name="parameters">参数字典列表</param>
        /// <param name="useTransaction">是否使用事务</param>
        public virtual void ExecuteNonQuery(CommandType commandType, List<string> commandTexts, List<Dictionary<string, object>> parameters, bool useTransaction)
        {
            // The same choice for texts with a parameter dictionary each.
            if (useTransaction)
            {
                this.ExecuteNonQueryUseTransaction(commandType, commandTexts, parameters);
            }
            else
            {
                this.ExecuteNonQuery(commandType, commandTexts, parameters);
            }
        }
        /// <summary>
        /// 批量执行Sql，支持存储过程和文件命令，执行非查询操作，如Insert,Update,Delete等
        /// </summary>
        /// <param name="commandTypes">命令类型数组</param>
        /// <param name="commandTexts">命令文本列表</param>
        /// <param name="useTransaction">是否使用事务</param>
        public virtual void ExecuteNonQuery(List<CommandType> commandTypes, List<string> commandTexts, bool useTransaction)
        {
            // The same choice for texts with a CommandType each.
            if (useTransaction)
            {
                this.ExecuteNonQueryUseTransaction(commandTypes, commandTexts);
            }
            else
            {
                this.ExecuteNonQuery(commandTypes, commandTexts);
            }
        }
        /// <summary>
        ///批量执行Sql，支持存储过程和文件命令，使用参数字典，执行非查询操作，如Insert,Update,Delete等
        /// </summary>
        /// <param name="commandTypes">命令类型数组</param>
        /// <param name="commandTexts">命令文本列表</param>
        /// <param name="parameters">参数字典列表</param>
        /// <param name="useTransaction">是否使用事务</param>
        public virtual void ExecuteNonQuery(List<CommandType> commandTypes, List<string> commandTexts, List<Dictionary<string, object>> parameters, bool useTransaction)
        {
            // The same choice for texts with a CommandType and a parameter dictionary each.
            if (useTransaction)
            {
                this.ExecuteNonQueryUseTransaction(commandTypes, commandTexts, parameters);
            }
            else
            {
                this.ExecuteNonQuery(commandTypes, commandTexts, parameters);
            }
        }

        /// <summary>
        /// 批量执行Sql,适合于文本命令，执行非查询操作，如Insert,Update,Delete等
        /// </summary>
        /// <param name="commandTexts">命令文本数组</param>
        /// <param name="useTransaction">是否使用事务</param>
        public virtual void ExecuteNonQuery(string[] commandTexts, bool useTransaction)
        {
            // Array form: true makes the batch all or nothing, false runs each text on its own.
            if (useTransaction)
            {
                this.ExecuteNonQueryUseTransaction(commandTexts);
            }
            else
            {
                this.ExecuteNonQuery(commandTexts);
            }
        }
        /// <summary>
        /// 批量执行Sql，适合于非文本命令，执行非查询操作，如Insert,Update,Delete等
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandTexts">命令文本数组</param>
        /// <param name="useTransaction">是否使用事务</param>
        public virtual void ExecuteNonQuery(CommandType commandType, string[] commandTexts, bool useTransaction)
        {
            // Array form for texts that share one CommandType.
            if (useTransaction)
            {
                this.ExecuteNonQueryUseTransaction(commandType, commandTexts);
            }
            else
            {
                this.ExecuteNonQuery(commandType, commandTexts);
            }
        }
        /// <summary>
        ///批量执行Sql，支持存储过程和文件命令，使用参数字典，执行非查询操作，如Insert,Update,Delete等
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandTexts">命令文本数组</param>
        /// <param name="parameters">参数字典数组</param>
        /// <param name="useTransaction">是否使用事务</param>
        public virtual void ExecuteNonQuery(CommandType commandType, string[] commandTexts, Dictionary<string, object>[] parameters, bool useTransaction)
        {
            // Array form for texts that share one CommandType and have a parameter dictionary
            // each.
            if (useTransaction)
            {
                this.ExecuteNonQueryUseTransaction(commandType, commandTexts, parameters);
            }
            else
            {
                this.ExecuteNonQuery(commandType, commandTexts, parameters);
            }
        }
        /// <summary>
        /// 批量执行Sql，支持存储过程和文件命令，执行非查询操作，如Insert,Update,Delete等
        /// </summary>
        /// <param name="commandTypes">命令类型数组</param>
        /// <param name="commandTexts">命令文本数组</param>
        /// <param name="useTransaction">是否使用事务</param>
        public virtual void ExecuteNonQuery(CommandType[] commandTypes, string[] commandTexts, bool useTransaction)
        {
            // Array form for texts with a CommandType each.
            if (useTransaction)
            {
                this.ExecuteNonQueryUseTransaction(commandTypes, commandTexts);
            }
            else
            {
                this.ExecuteNonQuery(commandTypes, commandTexts);
            }
        }
        /// <summary>
        ///批量执行Sql，支持存储过程和文件命令，使用参数字典，执行非查询操作，如Insert,Update,Delete等
        /// </summary>
        /// <param name="commandTypes">命令类型数组</param>
        /// <param name="commandTexts">命令文本数组</param>
        /// <param name="parameters">参数字典</param>
        /// <param name="useTransaction">是否使用事务</param>
        public virtual void ExecuteNonQuery(CommandType[] commandTypes, string[] commandTexts, Dictionary<string, object>[] parameters, bool useTransaction)
        {
            // Array form for texts with a CommandType and a parameter dictionary each.
            if (useTransaction)
            {
                this.ExecuteNonQueryUseTransaction(commandTypes, commandTexts, parameters);
            }
            else
            {
                this.ExecuteNonQuery(commandTypes, commandTexts, parameters);
            }
        }
        #endregion

        #region 使用事务
        #region 单次执行
        /// <summary>
        ///执行Sql,适合于文本命令，执行非查询操作，如Insert,Update,Delete等，使用事务(Transaction_传统方式实现即适合于NET1.0的所有方式)
        /// </summary>
        /// <param name="commandText">命令文本</param>
        /// <returns>执行命令所影响的行数</returns>
        private int ExecuteNonQueryUseTransaction(string commandText)
        {
            try
            {
                // The order matters: BeginTransaction needs the open connection from
                // BuildConnection, and PrepareCommand has to run after Open so that it sees
                // useTransation and sets the command's Transaction.
                BuildConnection();
                this.TransactionHandlerNet1(TransationTypeNet1.Open);
                PrepareCommand(commandText);
                int result = myCommand.ExecuteNonQuery();
                // Commit happens inside the try, before the finally block closes the connection; a
                // connection closed with a transaction still pending ends that transaction without
                // committing it.
                TransactionHandlerNet1(TransationTypeNet1.Commit);
                return result;
            }
            catch (Exception ex)
            {
                // Called for any failure, including one in BuildConnection before Open ran; the
                // useTransation check inside the handler makes that case do nothing. If the
                // rollback itself throws, its wrapped exception propagates in place of the
                // original one.
                TransactionHandlerNet1(TransationTypeNet1.Rollback);
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        /// <summary>
        /// 执行Sql，适合于非文本命令，执行非查询操作，如Insert,Update,Delete等，使用事务(Transaction_传统方式实现即适合于NET1.0的所有方式)
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">命令文本</param>
        /// <returns>执行命令所影响的行数</returns>
        private int ExecuteNonQueryUseTransaction(CommandType commandType, string commandText)
        {
            try
            {
                BuildConnection();
                // The transaction is opened after the connection and before the command is
                // prepared, as PrepareCommand needs.
                this.TransactionHandlerNet1(TransationTypeNet1.Open);
                PrepareCommand(commandType, commandText);
                int result = myCommand.ExecuteNonQuery();
                // The result is read before Commit, so a failed commit is rolled back and no count
                // is returned.
                TransactionHandlerNet1(TransationTypeNet1.Commit);
                return result;
            }
            catch (Exception ex)
            {
                // The rollback happens before the finally block closes the connection.
                TransactionHandlerNet1(TransationTypeNet1.Rollback);
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        /// <summary>
        /// 执行Sql，支持存储过程和文件命令，使用参数数组，执行非查询操作，如Insert,Update,Delete等，使用事务(Transaction_传统方式实现即适合于NET1.0的所有方式)
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">命令文本</param>
        /// <param name="parameters">参数数组</param>
        /// <returns>执行命令所影响的行数</returns>
        private int ExecuteNonQueryUseTransaction(CommandType commandType, string commandText, object[,] parameters)
        {
            try
            {
                BuildConnection();
                // The same open, prepare, execute, commit order, with parameters added from the
                // two-column array.
                this.TransactionHandlerNet1(TransationTypeNet1.Open);
                PrepareCommand(commandType, commandText, parameters);
                int result = myCommand.ExecuteNonQuery();
                // Only a committed command returns its affected-row count.
                TransactionHandlerNet1(TransationTypeNet1.Commit);
                return result;
            }
            catch (Exception ex)
            {
                // Any failure from preparing, executing or committing reaches this rollback.
                TransactionHandlerNet1(TransationTypeNet1.Rollback);
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        /// <summary>
        /// 执行Sql，支持存储过程和文件命令，使用参数数组，执行非查询操作，如Insert,Update,Delete等，使用事务(Transaction_传统方式实现即适合于NET1.0的所有方式)
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">命令文本</param>
        /// <param name="parameters">参数数组</param>
        /// <param name="isDisploseCommand">是否释放command，若用于批量执行则执行完后再释放</param>
        /// <returns>执行命令所影响的行数</returns>
        private int ExecuteNonQueryUseTransaction(CommandType commandType, string commandText, object[,] parameters, bool isDisploseCommand)
        {
            try
            {
                // Delegates to the three-argument transactional method, which commits or rolls
                // back and then closes on its own.
                return this.ExecuteNonQueryUseTransaction(commandType, commandText, parameters);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (myCommand != null && isDisploseCommand == true)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        /// <summary>
        /// 执行Sql，支持存储过程和文件命令，使用参数结构，执行非查询操作，如Insert,Update,Delete等，使用事务(Transaction_传统方式实现即适合于NET1.0的所有方式)
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">命令文本</param>
        /// <param name="parameters">参数结构数组</param>
        /// <returns>执行命令所影响的行数</returns>
        private int ExecuteNonQueryUseTransaction(CommandType commandType, string commandText, Parameter[] parameters)
        {
            try
            {
                BuildConnection();
                // Begins the transaction for a command built from the struct array.
                this.TransactionHandlerNet1(TransationTypeNet1.Open);
                PrepareCommand(commandType, commandText, parameters);
                int result = myCommand.ExecuteNonQuery();
                // A successful Commit clears useTransation, so the next operation on this instance
                // starts without a transaction.
                TransactionHandlerNet1(TransationTypeNet1.Commit);
                return result;
            }
            catch (Exception ex)
            {
                TransactionHandlerNet1(TransationTypeNet1.Rollback);
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        /// <summary>
        /// 执行Sql，支持存储过程和文件命令，使用参数结构，执行非查询操作，如Insert,Update,Delete等，使用事务(Transaction_传统方式实现即适合于NET1.0的所有方式)
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">命令文本</param>
        /// <param name="parameters">参数结构数组</param>
        /// <param name="isDisploseCommand">是否释放command，若用于批量执行则执行完后再释放</param>
        /// <returns>执行命令所影响的行数</returns>
        private int ExecuteNonQueryUseTransaction(CommandType commandType, string commandText, Parameter[] parameters, bool isDisploseCommand)
        {
            try
            {
                // Delegates to the Parameter[] transactional method, which performs the whole
                // open, commit and close cycle.
                return this.ExecuteNonQueryUseTransaction(commandType, commandText, parameters);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (myCommand != null && isDisploseCommand == true)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        /// <summary>
        /// 执行Sql，支持存储过程和文件命令，使用参数字典，执行非查询操作，如Insert,Update,Delete等，使用事务(Transaction_传统方式实现即适合于NET1.0的所有方式)
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">命令文本</param>
        /// <param name="parameters">参数字典</param>
        /// <returns>执行命令所影响的行数</returns>
        private int ExecuteNonQueryUseTransaction(CommandType commandType, string commandText, Dictionary<string, object> parameters)
        {
            try
            {
                BuildConnection();
                // Begins the transaction for a command built from the dictionary.
                this.TransactionHandlerNet1(TransationTypeNet1.Open);
                PrepareCommand(commandType, commandText, parameters);
                int result = myCommand.ExecuteNonQuery();
                // The count comes from before the commit; it is returned only if the commit
                // succeeds.
                TransactionHandlerNet1(TransationTypeNet1.Commit);
                return result;
            }
            catch (Exception ex)
            {
                TransactionHandlerNet1(TransationTypeNet1.Rollback);
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        /// <summary>
        /// 执行Sql，支持存储过程和文件命令，使用参数字典，执行非查询操作，如Insert,Update,Delete等，使用事务(Transaction_传统方式实现即适合于NET1.0的所有方式)
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">命令文本</param>
        /// <param name="parameters">参数字典</param>
        /// <param name="isDisploseCommand">是否释放command，若用于批量执行则执行完后再释放</param>
        /// <returns>执行命令所影响的行数</returns>
        private int ExecuteNonQueryUseTransaction(CommandType commandType, string commandText, Dictionary<string, object> parameters, bool isDisploseCommand)
        {
            try
            {
                // Delegates to the dictionary transactional method.
                return this.ExecuteNonQueryUseTransaction(commandType, commandText, parameters);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (myCommand != null && isDisploseCommand == true)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        #endregion
        #region 批量执行
        /// <summary>
        /// 批量执行Sql，适合于文本命令，执行非查询操作，如Insert,Update,Delete等，使用事务(Transaction_传统方式实现即适合于NET1.0的所有方式)
        /// </summary>
        /// <param name="commandTexts">命令文本列表</param>
        private void ExecuteNonQueryUseTransaction(List<string> commandTexts)
        {
            try
            {
                // All texts run inside one transaction on one connection, so a failure on any text
                // rolls back the whole batch, including texts that had already succeeded.
                BuildConnection();
                this.TransactionHandlerNet1(TransationTypeNet1.Open);
                foreach (string t in commandTexts)
                {
                    PrepareCommand(t);
                    // Each text runs on the same command object, re-enlisted in the transaction by
                    // PrepareCommand.
                    myCommand.ExecuteNonQuery();

                }
                // Reached only after every text has run; the batch is committed in one step.
                TransactionHandlerNet1(TransationTypeNet1.Commit);
            }
            catch (Exception ex)
            {
                // Undoes every text of the batch that ran before the failure.
                TransactionHandlerNet1(TransationTypeNet1.Rollback);
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        /// <summary>
        /// 批量执行Sql，适合于非文本命令，执行非查询操作，如Insert,Update,Delete等，使用事务(Transaction_传统方式实现即适合于NET1.0的所有方式)
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandTexts">命令文本列表</param>
        private void ExecuteNonQueryUseTransaction(CommandType commandType, List<string> commandTexts)
        {
            try
            {
                BuildConnection();
                // One transaction covers every text, all prepared with the same CommandType.
                this.TransactionHandlerNet1(TransationTypeNet1.Open);
                foreach (string t in commandTexts)
                {
                    PrepareCommand(commandType, t);
                    myCommand.ExecuteNonQuery();
                }
                // Commits the batch after its last text.
                TransactionHandlerNet1(TransationTypeNet1.Commit);
            }
            catch (Exception ex)
            {
                TransactionHandlerNet1(TransationTypeNet1.Rollback);
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        /// <summary>
        ///批量执行Sql，支持存储过程和文件命令，使用参数字典，执行非查询操作，如Insert,Update,Delete等，使用事务(Transaction_传统方式实现即适合于NET1.0的所有方式)
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandTexts">命令文本列表</param>
        /// <param name="parameters">参数字典列表</param>
        private void ExecuteNonQueryUseTransaction(CommandType commandType, List<string> commandTexts, List<Dictionary<string, object>> parameters)
        {
            try
            {
                BuildConnection();
                // One transaction covers the batch; each text receives its own parameter
                // dictionary.
                this.TransactionHandlerNet1(TransationTypeNet1.Open);
                for (int i = 0; i < commandTexts.Count; i++)
                {
                    // parameters must have an entry for every text; a missing entry throws inside
                    // the transaction and the batch is rolled back.
                    PrepareCommand(commandType, commandTexts[i], parameters[i]);
                    myCommand.ExecuteNonQuery();
                }
                TransactionHandlerNet1(TransationTypeNet1.Commit);
            }
            catch (Exception ex)
            {
                TransactionHandlerNet1(TransationTypeNet1.Rollback);
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        /// <summary>
        /// 批量执行Sql，支持存储过程和文件命令，执行非查询操作，如Insert,Update,Delete等，使用事务(Transaction_传统方式实现即适合于NET1.0的所有方式)
        /// </summary>
        /// <param name="commandTypes">命令类型数组</param>
        /// <param name="commandTexts">命令文本列表</param>
        private void ExecuteNonQueryUseTransaction(List<CommandType> commandTypes, List<string> commandTexts)
        {
            try
            {
                BuildConnection();
                // One transaction covers texts that each carry their own CommandType.
                this.TransactionHandlerNet1(TransationTypeNet1.Open);
                for (int i = 0; i < commandTexts.Count; i++)
                {
                    // A shorter commandTypes list throws inside the try, so the texts already run
                    // are rolled back.
                    PrepareCommand(commandTypes[i], commandTexts[i]);
                    myCommand.ExecuteNonQuery();
                }
                TransactionHandlerNet1(TransationTypeNet1.Commit);
            }
            catch (Exception ex)
            {
                TransactionHandlerNet1(TransationTypeNet1.Rollback);
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        /// <summary>
        ///批量执行Sql，支持存储过程和文件命令，使用参数字典，执行非查询操作，如Insert,Update,Delete等，使用事务(Transaction_传统方式实现即适合于NET1.0的所有方式)
        /// </summary>
        /// <param name="commandTypes">命令类型数组</param>
        /// <param name="commandTexts">命令文本列表</param>
        /// <param name="parameters">参数字典列表</param>
        private void ExecuteNonQueryUseTransaction(List<CommandType> commandTypes, List<string> commandTexts, List<Dictionary<string, object>> parameters)
        {
            try
            {
                BuildConnection();
                // One transaction covers texts with their own type and their own parameters.
                this.TransactionHandlerNet1(TransationTypeNet1.Open);
                for (int i = 0; i < commandTexts.Count; i++)
                {
                    PrepareCommand(commandTypes[i], commandTexts[i], parameters[i]);
                    myCommand.ExecuteNonQuery();
                }
                // All three lists were consumed in step; the batch commits only if every index
                // succeeded.
                TransactionHandlerNet1(TransationTypeNet1.Commit);
            }
            catch (Exception ex)
            {
                TransactionHandlerNet1(TransationTypeNet1.Rollback);
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        /// <summary>
        /// 批量执行Sql，适合于文本命令，执行非查询操作，如Insert,Update,Delete等，使用事务(Transaction_传统方式实现即适合于NET1.0的所有方式)
        /// </summary>
        /// <param name="commandTexts">命令文本数组</param>
        private void ExecuteNonQueryUseTransaction(string[] commandTexts)
        {
            try
            {
                BuildConnection();
                // Array form of the transactional batch: all texts commit together or none do.
                this.TransactionHandlerNet1(TransationTypeNet1.Open);
                foreach (string t in commandTexts)
                {
                    PrepareCommand(t);
                    // Each text executes inside the open transaction; its row count is discarded.
                    myCommand.ExecuteNonQuery();

                }
                TransactionHandlerNet1(TransationTypeNet1.Commit);
            }
            catch (Exception ex)
            {
                TransactionHandlerNet1(TransationTypeNet1.Rollback);
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        /// <summary>
        /// 批量执行Sql，适合于非文本命令，执行非查询操作，如Insert,Update,Delete等，使用事务(Transaction_传统方式实现即适合于NET1.0的所有方式)
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandTexts">命令文本数组</param>
        private void ExecuteNonQueryUseTransaction(CommandType commandType, string[] commandTexts)
        {
            try
            {
                BuildConnection();
                // Array texts sharing one CommandType, all in one transaction.
                this.TransactionHandlerNet1(TransationTypeNet1.Open);
                foreach (string t in commandTexts)
                {
                    PrepareCommand(commandType, t);
                    myCommand.ExecuteNonQuery();

                }
                TransactionHandlerNet1(TransationTypeNet1.Commit);
            }
            catch (Exception ex)
            {
                TransactionHandlerNet1(TransationTypeNet1.Rollback);
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        /// <summary>
        ///批量执行Sql，支持存储过程和文件命令，使用参数字典，执行非查询操作，如Insert,Update,Delete等，使用事务(Transaction_传统方式实现即适合于NET1.0的所有方式)
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandTexts">命令文本数组</param>
        /// <param name="parameters">参数字典数组</param>
        private void ExecuteNonQueryUseTransaction(CommandType commandType, string[] commandTexts, Dictionary<string, object>[] parameters)
        {
            try
            {
                BuildConnection();
                // Array texts with a dictionary each, all in one transaction.
                this.TransactionHandlerNet1(TransationTypeNet1.Open);
                for (int i = 0; i < commandTexts.Length; i++)
                {
                    // A shorter parameters array throws IndexOutOfRangeException inside the try,
                    // so the transaction is rolled back.
                    PrepareCommand(commandType, commandTexts[i], parameters[i]);
                    myCommand.ExecuteNonQuery();
                }
                TransactionHandlerNet1(TransationTypeNet1.Commit);
            }
            catch (Exception ex)
            {
                TransactionHandlerNet1(TransationTypeNet1.Rollback);
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        /// <summary>
        /// 批量执行Sql，支持存储过程和文件命令，执行非查询操作，如Insert,Update,Delete等，使用事务(Transaction_传统方式实现即适合于NET1.0的所有方式)
        /// </summary>
        /// <param name="commandTypes">命令类型数组</param>
        /// <param name="commandTexts">命令文本数组</param>
        private void ExecuteNonQueryUseTransaction(CommandType[] commandTypes, string[] commandTexts)
        {
            try
            {
                BuildConnection();
                // Array texts with their own CommandType, all in one transaction.
                this.TransactionHandlerNet1(TransationTypeNet1.Open);
                for (int i = 0; i < commandTexts.Length; i++)
                {
                    PrepareCommand(commandTypes[i], commandTexts[i]);
                    myCommand.ExecuteNonQuery();
                }
                TransactionHandlerNet1(TransationTypeNet1.Commit);
            }
            catch (Exception ex)
            {
                TransactionHandlerNet1(TransationTypeNet1.Rollback);
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        /// <summary>
        ///批量执行Sql，支持存储过程和文件命令，使用参数字典，执行非查询操作，如Insert,Update,Delete等，使用事务(Transaction_传统方式实现即适合于NET1.0的所有方式)
        /// </summary>
        /// <param name="commandTypes">命令类型数组</param>
        /// <param name="commandTexts">命令文本数组</param>
        /// <param name="parameters">参数字典</param>
        private void ExecuteNonQueryUseTransaction(CommandType[] commandTypes, string[] commandTexts, Dictionary<string, object>[] parameters)
        {
            try
            {
                BuildConnection();
                // Array texts with their own CommandType and dictionary, all in one transaction.
                this.TransactionHandlerNet1(TransationTypeNet1.Open);
                for (int i = 0; i < commandTexts.Length; i++)
                {
                    PrepareCommand(commandTypes[i], commandTexts[i], parameters[i]);
                    myCommand.ExecuteNonQuery();
                }
                // Commits only after the last index; any earlier failure leads to the rollback
                // below.
                TransactionHandlerNet1(TransationTypeNet1.Commit);
            }
            catch (Exception ex)
            {
                TransactionHandlerNet1(TransationTypeNet1.Rollback);
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        #endregion
        #endregion
        #endregion
        #endregion

        #region 返回SqlDataReader
        /// <summary>
        /// 执行Sql，默认CommandType为Text,不支持文件执行
        /// </summary>
        /// <param name="commandText">验证SQL语句</param>
        /// <returns>数据读取器 DataReader</returns>
        public DbDataReader ExcuteReader(string commandText)
        {
            try
            {
                BuildConnection();
                PrepareCommand(commandText);
                // CommandBehavior.CloseConnection makes the connection close when the caller
                // closes the returned reader, so on success this method does not call
                // CloseConnection; the caller owns closing the reader.
                DbDataReader result = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
                myCommand.Parameters.Clear();
                // myConnection still points at the reader's open connection after this returns, so
                // the next call on this instance reuses that connection, and its CloseConnection
                // closes and disposes it.
                return result;
            }
            catch (Exception ex)
            {
                // On failure no reader reaches the caller to close the connection, so it is closed
                // and cleared here instead.
                CloseConnection();
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    // Disposing the command does not close the returned reader or the connection
                    // it reads from.
                    myCommand.Dispose();
                }
            }
        }
        /// <summary>
        /// 执行Sql 支持存储过程和文件执行
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">命令文本</param>
        /// <returns>数据读取器 DataReader</returns>
        public DbDataReader ExcuteReader(CommandType commandType, string commandText)
        {
            try
            {
                BuildConnection();
                PrepareCommand(commandType, commandText);
                // Same reader pattern with a caller-chosen CommandType: the caller closes the
                // reader, and that closes the connection.
                DbDataReader result = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
                myCommand.Parameters.Clear();
                return result;
            }
            catch (Exception ex)
            {
                // The connection is released here only when execution failed.
                CloseConnection();
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
            }
        }
        /// <summary>
        /// 执行Sql 支持存储过程和文件执行,使用参数数组
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">命令文本</param>
        /// <param name="parameters">参数数组</param>
        /// <returns>数据读取器 DataReader</returns>
        public DbDataReader ExcuteReader(CommandType commandType, string commandText, object[,] parameters)
        {
            try
            {
                BuildConnection();
                PrepareCommand(commandType, commandText, parameters);
                // The reader is returned with the connection still open; parameters from the
                // two-column array were attached by PrepareCommand.
                DbDataReader result = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
                myCommand.Parameters.Clear();
                return result;
            }
            catch (Exception ex)
            {
                CloseConnection();
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
            }
        }
        /// <summary>
        /// 执行Sql 支持存储过程和文件执行,使用参数结构
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">命令文本</param>
        /// <param name="parameters">参数结构数组</param>
        /// <returns>数据读取器 DataReader</returns>
        public DbDataReader ExcuteReader(CommandType commandType, string commandText, Parameter[] parameters)
        {
            try
            {
                BuildConnection();
                PrepareCommand(commandType, commandText, parameters);
                // Reader built from a command with struct-array parameters; closing the reader
                // closes the connection.
                DbDataReader result = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
                myCommand.Parameters.Clear();
                return result;
            }
            catch (Exception ex)
            {
                CloseConnection();
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
            }
        }
        /// <summary>
        /// 执行Sql 支持存储过程和文件执行,使用参数字典
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">命令文本</param>
        /// <param name="parameters">参数字典</param>
        /// <returns>数据读取器 DataReader</returns>
        public DbDataReader ExcuteReader(CommandType commandType, string commandText, Dictionary<string, object> parameters)
        {
            try
            {
                BuildConnection();
                PrepareCommand(commandType, commandText, parameters);
                // Reader built from a command with dictionary parameters; closing the reader
                // closes the connection.
                DbDataReader result = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
                myCommand.Parameters.Clear();
                return result;
            }
            catch (Exception ex)
            {
                CloseConnection();
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
            }
        }
        #endregion

        #region 返回DataSet
        /// <summary>
        /// 执行Sql，适合于文本命令
        /// </summary>
        /// <param name="commandText">命令文本</param>
        /// <returns>DataSet</returns>
        public DataSet DataAdapter(string commandText)
        {
            DbDataAdapter dataAdapter = null;
            try
            {
                BuildConnection();
                // The adapter comes from the same factory as the connection, so it matches the
                // provider.
                dataAdapter = myFactory.CreateDataAdapter();
                PrepareCommand(commandText);
                dataAdapter.SelectCommand = myCommand;
                DataSet result = new DataSet();
                // Fill adds one table for each result set the command returns, named Table, Table1
                // and so on. The connection is already open, so Fill leaves it open and
                // CloseConnection in finally closes it.
                dataAdapter.Fill(result);
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        /// <summary>
        ///  执行Sql，适合于非文本命令
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">命令文本</param>
        /// <returns></returns>
        public DataSet DataAdapter(CommandType commandType, string commandText)
        {
            DbDataAdapter dataAdapter = null;
            try
            {
                BuildConnection();
                // Same as the text version, but the CommandType comes from the caller, so a stored
                // procedure returning several result sets gives several tables.
                dataAdapter = myFactory.CreateDataAdapter();
                PrepareCommand(commandType, commandText);
                dataAdapter.SelectCommand = myCommand;
                DataSet result = new DataSet();
                // The whole DataSet is built before the connection closes, so it stays usable
                // after this method returns.
                dataAdapter.Fill(result);
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        /// <summary>
        ///  执行Sql，适合于非文本命令，使用参数数组
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">命令文本</param>
        /// <param name="parameters">参数数组</param>
        /// <returns></returns>
        public DataSet DataAdapter(CommandType commandType, string commandText, object[,] parameters)
        {
            DbDataAdapter dataAdapter = null;
            try
            {
                BuildConnection();
                dataAdapter = myFactory.CreateDataAdapter();
                // Parameters from the two-column array are attached before the adapter runs the
                // command.
                PrepareCommand(commandType, commandText, parameters);
                dataAdapter.SelectCommand = myCommand;
                DataSet result = new DataSet();
                dataAdapter.Fill(result);
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        /// <summary>
        ///  执行Sql，适合于非文本命令，使用参数结构数组
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">命令文本</param>
        /// <param name="parameters">参数结构数组</param>
        /// <returns></returns>
        public DataSet DataAdapter(CommandType commandType, string commandText, Parameter[] parameters)
        {
            DbDataAdapter dataAdapter = null;
            try
            {
                BuildConnection();
                dataAdapter = myFactory.CreateDataAdapter();
                // Parameters from the struct array are attached before Fill runs the command.
                PrepareCommand(commandType, commandText, parameters);
                dataAdapter.SelectCommand = myCommand;
                DataSet result = new DataSet();
                dataAdapter.Fill(result);
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        /// <summary>
        ///  执行Sql，适合于非文本命令，使用参数字典
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">命令文本</param>
        /// <param name="parameters">参数字典</param>
        /// <returns></returns>
        public DataSet DataAdapter(CommandType commandType, string commandText, Dictionary<string, object> parameters)
        {
            DbDataAdapter dataAdapter = null;
            try
            {
                BuildConnection();
                dataAdapter = myFactory.CreateDataAdapter();
                // Parameters from the dictionary are attached before Fill runs the command.
                PrepareCommand(commandType, commandText, parameters);
                dataAdapter.SelectCommand = myCommand;
                DataSet result = new DataSet();
                dataAdapter.Fill(result);
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        /// <summary>
        /// 返回DataSet,带分页，带分页，不指定总记录数更快，适合于非文本命令
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">命令文本</param>
        /// <param name="startIndex">起始行</param>
        /// <param name="recordNumber">记录数</param>
        /// <returns>DataSet</returns>
        public DataSet DataAdapter(CommandType commandType, string commandText, int startIndex, int recordNumber)
        {
            DbDataAdapter dataAdapter = null;
            try
            {
                BuildConnection();
                dataAdapter = myFactory.CreateDataAdapter();
                PrepareCommand(commandType, commandText);
                dataAdapter.SelectCommand = myCommand;
                DataSet result = new DataSet();
                // Fill with a start record and a maximum count copies only that window into a
                // table named DBHelperTable1. Example: startIndex 20 and recordNumber 10 give the
                // records at zero-based positions 20 to 29; the skipped rows are still read from
                // the server. A count of 0 takes every record from the start position on.
                dataAdapter.Fill(result, startIndex, recordNumber, "DBHelperTable1");
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        /// <summary>
        /// 返回DataSet,带分页，带分页，不指定总记录数更快，使用参数数组，适合于非文本命令
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">命令文本</param>
        /// <param name="startIndex">起始行</param>
        /// <param name="recordNumber">记录数</param>
        /// <param name="parameters">参数数组</param>
        /// <returns>DataSet</returns>
        public DataSet DataAdapter(CommandType commandType, string commandText, object[,] parameters, int startIndex, int recordNumber)
        {
            DbDataAdapter dataAdapter = null;
            try
            {
                BuildConnection();
                dataAdapter = myFactory.CreateDataAdapter();
                PrepareCommand(commandType, commandText, parameters);
                dataAdapter.SelectCommand = myCommand;
                DataSet result = new DataSet();
                // Paged fill for a command with array parameters; the window lands in a table
                // named DBHelperTable2.
                dataAdapter.Fill(result, startIndex, recordNumber, "DBHelperTable2");
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        /// <summary>
        /// 返回DataSet,带分页，带分页，不指定总记录数更快，使用参数结构数组，适合于非文本命令
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">命令文本</param>
        /// <param name="startIndex">起始行</param>
        /// <param name="recordNumber">记录数</param>
        /// <param name="parameters">参数结构数组</param>
        /// <returns>DataSet</returns>
        public DataSet DataAdapter(CommandType commandType, string commandText, Parameter[] parameters, int startIndex, int recordNumber)
        {
            DbDataAdapter dataAdapter = null;
            try
            {
                BuildConnection();
                dataAdapter = myFactory.CreateDataAdapter();
                PrepareCommand(commandType, commandText, parameters);
                dataAdapter.SelectCommand = myCommand;
                DataSet result = new DataSet();
                // Paged fill for a command with struct-array parameters; the window lands in a
                // table named DBHelperTable3.
                dataAdapter.Fill(result, startIndex, recordNumber, "DBHelperTable3");
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        #endregion

        #region 返回DataTable
        /// <summary>
        /// 返回DataTable,指定数据库连接名和CommandType为Text
        /// </summary>
        /// <param name="commandText">命令文本</param>    
        /// <returns>DataTable</returns>
        public virtual DataTable GetDataTable(string commandText)
        {
            DbDataAdapter dataAdapter = null;
            try
            {
                BuildConnection();
                dataAdapter = myFactory.CreateDataAdapter();
                PrepareCommand(commandText);
                dataAdapter.SelectCommand = myCommand;
                DataSet dataSet = new DataSet();
                dataAdapter.Fill(dataSet);
                // Tables[0] is the first result set. A command that returns no result set leaves
                // the DataSet empty, and this index then throws IndexOutOfRangeException.
                DataTable result = dataSet.Tables[0];
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }

        }

        /// <summary>
        /// 返回DataTable,指定数据库连接名和CommandType
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">命令文本</param>
        /// <returns>DataTable</returns>
        public virtual DataTable GetDataTable(CommandType commandType, string commandText)
        {
            DbDataAdapter dataAdapter = null;
            try
            {
                BuildConnection();
                dataAdapter = myFactory.CreateDataAdapter();
                PrepareCommand(commandType, commandText);
                dataAdapter.SelectCommand = myCommand;
                DataSet dataSet = new DataSet();
                dataAdapter.Fill(dataSet);
                // Only the first result set is returned; any further result sets filled into the
                // DataSet are dropped.
                DataTable result = dataSet.Tables[0];
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// 返回DataTable,指定数据库连接名和CommandType,使用参数数组
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">命令文本</param>
        /// <param name="parameters">参数数组</param>
        /// <returns>DataTable</returns>
        public virtual DataTable GetDataTable(CommandType commandType, string commandText, object[,] parameters)
        {
            DbDataAdapter dataAdapter = null;
            try
            {
                BuildConnection();
                dataAdapter = myFactory.CreateDataAdapter();
                PrepareCommand(commandType, commandText, parameters);
                dataAdapter.SelectCommand = myCommand;
                DataSet dataSet = new DataSet();
                dataAdapter.Fill(dataSet);
                // First result set of a command with parameters from the two-column array.
                DataTable result = dataSet.Tables[0];
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        /// <summary>
        /// 返回DataTable,指定数据库连接名和CommandType,使用参数结构数组
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">命令文本</param>
        /// <param name="parameters">参数结构数组</param>
        /// <returns>DataTable</returns>
        public virtual DataTable GetDataTable(CommandType commandType, string commandText, Parameter[] parameters)
        {
            DbDataAdapter dataAdapter = null;
            try
            {
                BuildConnection();
                dataAdapter = myFactory.CreateDataAdapter();
                PrepareCommand(commandType, commandText, parameters);
                dataAdapter.SelectCommand = myCommand;
                DataSet dataSet = new DataSet();
                dataAdapter.Fill(dataSet);
                // First result set of a command with struct-array parameters.
                DataTable result = dataSet.Tables[0];
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        /// <summary>
        /// 返回DataTable,指定数据库连接名和CommandType,使用参数字典
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">命令文本</param>
        /// <param name="parameters">参数字典</param>
        /// <returns>DataTable</returns>
        public virtual DataTable GetDataTable(CommandType commandType, string commandText, Dictionary<string, object> parameters)
        {
            DbDataAdapter dataAdapter = null;
            try
            {
                BuildConnection();
                dataAdapter = myFactory.CreateDataAdapter();
                PrepareCommand(commandType, commandText, parameters);
                dataAdapter.SelectCommand = myCommand;
                DataSet dataSet = new DataSet();
                dataAdapter.Fill(dataSet);
                // First result set of a command with dictionary parameters.
                DataTable result = dataSet.Tables[0];
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        /// <summary>
        /// 返回DataTable,带分页，带分页，不指定总记录数更快
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">命令文本</param>
        /// <param name="startIndex">起始行</param>
        /// <param name="recordNumber">记录数,=-1则取出所有</param>
        /// <returns>DataTable</returns>
        public virtual DataTable GetDataTable(CommandType commandType, string commandText, int startIndex, int recordNumber)
        {
            DbDataAdapter dataAdapter = null;
            try
            {
                BuildConnection();
                dataAdapter = myFactory.CreateDataAdapter();
                PrepareCommand(commandType, commandText);
                dataAdapter.SelectCommand = myCommand;
                DataSet dataSet = new DataSet();
                // The paged window is filled into a table named DBHelperTable1, which is then
                // returned as the first table of the DataSet. Example: startIndex 0 and
                // recordNumber 50 return at most the first 50 rows.
                dataAdapter.Fill(dataSet, startIndex, recordNumber, "DBHelperTable1");
                DataTable result = dataSet.Tables[0];
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        /// <summary>
        /// 返回DataTable,带分页，带分页，不指定总记录数更快，使用参数数组
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">命令文本</param>
        /// <param name="parameters">参数数组</param>
        /// <param name="startIndex">起始行</param>
        /// <param name="recordNumber">记录数</param>
        /// <returns>DataTable</returns>
        public virtual DataTable GetDataTable(CommandType commandType, string commandText, object[,] parameters, int startIndex, int recordNumber)
        {
            DbDataAdapter dataAdapter = null;
            try
            {
                BuildConnection();
                dataAdapter = myFactory.CreateDataAdapter();
                PrepareCommand(commandType, commandText, parameters);
                dataAdapter.SelectCommand = myCommand;
                DataSet dataSet = new DataSet();
                // Paged window for array parameters, filled into a table named DBHelperTable2.
                dataAdapter.Fill(dataSet, startIndex, recordNumber, "DBHelperTable2");
                DataTable result = dataSet.Tables[0];
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        /// <summary>
        /// 返回DataTable,带分页，带分页，不指定总记录数更快，,使用参数结构数组
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">命令文本</param>
        /// <param name="parameters">参数结构数组</param>
        /// <param name="startIndex">起始行</param>
        /// <param name="recordNumber">记录数</param>
        /// <returns>DataTable</returns>
        public virtual DataTable GetDataTable(CommandType commandType, string commandText, Parameter[] parameters, int startIndex, int recordNumber)
        {
            DbDataAdapter dataAdapter = null;
            try
            {
                BuildConnection();
                dataAdapter = myFactory.CreateDataAdapter();
                PrepareCommand(commandType, commandText, parameters);
                dataAdapter.SelectCommand = myCommand;
                DataSet dataSet = new DataSet();
                // Paged window for struct-array parameters, filled into a table named
                // DBHelperTable3.
                dataAdapter.Fill(dataSet, startIndex, recordNumber, "DBHelperTable3");
                DataTable result = dataSet.Tables[0];
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        /// <summary>
        /// 返回DataTable,带分页，带分页，不指定总记录数更快，,使用参数字典
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">命令文本</param>
        /// <param name="parameters">参数字典</param>
        /// <param name="startIndex">起始行</param>
        /// <param name="recordNumber">记录数</param>
        /// <returns>DataTable</returns>
        public virtual DataTable GetDataTable(CommandType commandType, string commandText, Dictionary<string, object> parameters, int startIndex, int recordNumber)
        {
            DbDataAdapter dataAdapter = null;
            try
            {
                BuildConnection();
                dataAdapter = myFactory.CreateDataAdapter();
                PrepareCommand(commandType, commandText, parameters);
                dataAdapter.SelectCommand = myCommand;
                DataSet dataSet = new DataSet();
                // Paged window for dictionary parameters, filled into a table named
                // DBHelperTable2.
                dataAdapter.Fill(dataSet, startIndex, recordNumber, "DBHelperTable2");
                DataTable result = dataSet.Tables[0];
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// 执行Sql并返回所影响的记录
        /// </summary>
        /// <param name="commandText">命令文本</param>
        /// <returns></returns>
        public virtual DataTable ExecuteQuery(string commandText)
        {
            //为返回执行后的记录集设置OUTPUT
            if (commandText.ToUpper().IndexOf("INSERT") > -1)
            {
                // A text containing INSERT anywhere, in any case, takes this branch, even when it
                // is an UPDATE that mentions INSERT. RegularExpression.Insert receives the
                // closing-parenthesis pattern, the text and the OUTPUT INSERTED.* clause, and its
                // result replaces commandText.
                commandText = RegularExpression.Insert(@"\)", commandText, @" OUTPUT INSERTED.* ", 0, false);
            }
            else if (commandText.ToUpper().IndexOf("UPDATE") > -1)
            {
                if (commandText.ToUpper().IndexOf("WHERE") > -1)
                {
                    // For an UPDATE with a WHERE, the same helper receives WHERE as the pattern;
                    // where exactly the clause lands in the text is decided by that helper.
                    commandText = RegularExpression.Insert(@"WHERE", commandText, @" OUTPUT INSERTED.* ", 0, true);
                }
                else
                {
                    // Without a WHERE the clause goes at the end. Example: UPDATE T SET A = 1
                    // becomes UPDATE T SET A = 1 OUTPUT INSERTED.* , which in SQL Server returns
                    // every updated row with its new values.
                    commandText += " OUTPUT INSERTED.* ";
                }

            }
            // The text runs through GetDataTable as a plain text command, so the returned table
            // holds the rows produced by OUTPUT; any other statement runs unchanged and returns
            // its first result set.
            return GetDataTable(commandText);
        }
        #endregion

        #region 返回由SQL返回的组合结果的第一行的首列中的单一值，忽略额外的行和列。
        /// <summary>
        /// 执行Sql语句，返回第一行首列值，其他忽略不返回
        /// </summary>
        /// <param name="commandText">Sql语句</param>
        /// <returns>字典值</returns>
        public object ExecuteScalar(string commandText)
        {
            try
            {
                BuildConnection();
                PrepareCommand(commandText);
                // ExecuteScalar returns the first column of the first row; with no rows it returns
                // null, and a database NULL comes back as DBNull.Value, so callers have to check
                // for both.
                return myCommand.ExecuteScalar();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// 执行Sql语句，返回第一行首列值，其他忽略不返回
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">Sql语句或者存储过程名称</param>
        /// <returns></returns>
        public object ExecuteScalar(CommandType commandType, string commandText)
        {
            try
            {
                BuildConnection();
                PrepareCommand(commandType, commandText);
                // Same single-value read with a caller-chosen CommandType, so a stored procedure's
                // first result set can be read.
                return myCommand.ExecuteScalar();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// 执行Sql语句，返回第一行首列值，其他忽略不返回，参数使用参数数组
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">Sql语句或者存储过程名称</param>
        /// <param name="parameters">参数数组</param>
        /// <returns>字典值</returns>
        public object ExecuteScalar(CommandType commandType, string commandText, object[,] parameters)
        {
            try
            {
                BuildConnection();
                PrepareCommand(commandType, commandText, parameters);
                // Single value from a command with parameters from the two-column array.
                return myCommand.ExecuteScalar();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// 执行Sql语句，返回第一行首列值，其他忽略不返回，参数使用参数数组
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">Sql语句或者存储过程名称</param>
        /// <param name="parameters">参数</param>
        /// <returns>字典值</returns>
        public object ExecuteScalar(CommandType commandType, string commandText, Parameter[] parameters)
        {
            try
            {
                BuildConnection();
                PrepareCommand(commandType, commandText, parameters);
                // Single value from a command with struct-array parameters.
                return myCommand.ExecuteScalar();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// 执行Sql语句，返回第一行首列值，其他忽略不返回，参数使用参数字典
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">Sql语句或者存储过程名称</param>
        /// <param name="parameters">参数</param>
        /// <returns>字典值</returns>
        public object ExecuteScalar(CommandType commandType, string commandText, Dictionary<string, object> parameters)
        {
            try
            {
                BuildConnection();
                PrepareCommand(commandType, commandText, parameters);
                // Single value from a command with dictionary parameters.
                return myCommand.ExecuteScalar();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// 执行Sql语句，返回第一行首列值，其他忽略不返回，可使用事务
        /// </summary>
        /// <param name="commandText">Sql语句</param>
        /// <param name="useTransaction">是否使用事务</param>
        /// <returns>字典值</returns>
        public object ExecuteScalar(string commandText, bool useTransaction)
        {
            if (useTransaction)
            {
                // With useTransaction true the command runs inside a connection-level transaction
                // that is committed before the value is returned.
                return this.ExecuteScalarUseTransaction(commandText);
            }
            else
            {
                return this.ExecuteScalar(commandText);
            }
        }

        /// <summary>
        /// 执行Sql语句，返回第一行首列值，其他忽略不返回，可使用事务
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">Sql语句或者存储过程名称</param>
        /// <param name="useTransaction">是否使用事务</param>
        /// <returns>字典值</returns>
        public object ExecuteScalar(CommandType commandType, string commandText, bool useTransaction)
        {
            if (useTransaction)
            {
                // Chooses the transactional or plain scalar path for a caller-chosen CommandType.
                return this.ExecuteScalarUseTransaction(commandType, commandText);
            }
            else
            {
                return this.ExecuteScalar(commandType, commandText);
            }
        }

        /// <summary>
        /// 执行Sql语句，返回第一行首列值，其他忽略不返回，参数使用参数数组，可使用事务
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">Sql语句或者存储过程名称</param>
        /// <param name="parameters">参数数组</param>
        /// <param name="useTransaction">是否使用事务</param>
        /// <returns>字典值</returns>
        public object ExecuteScalar(CommandType commandType, string commandText, object[,] parameters, bool useTransaction)
        {
            if (useTransaction)
            {
                // Chooses the transactional or plain scalar path for array parameters.
                return this.ExecuteScalarUseTransaction(commandType, commandText, parameters);
            }
            else
            {
                return this.ExecuteScalar(commandType, commandText, parameters);
            }
        }

        /// <summary>
        /// 执行Sql语句，返回第一行首列值，其他忽略不返回，参数使用参数数组，可使用事务
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">Sql语句或者存储过程名称</param>
        /// <param name="parameters">参数</param>
        /// <param name="useTransaction">是否使用事务</param>
        /// <returns>字典值</returns>
        public object ExecuteScalar(CommandType commandType, string commandText, Parameter[] parameters, bool useTransaction)
        {
            if (useTransaction)
            {
                // Chooses the transactional or plain scalar path for struct-array parameters.
                return this.ExecuteScalarUseTransaction(commandType, commandText, parameters);
            }
            else
            {
                return this.ExecuteScalar(commandType, commandText, parameters);
            }
        }

        /// <summary>
        /// 执行Sql语句，返回第一行首列值，其他忽略不返回，参数使用参数字典，可使用事务
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">Sql语句或者存储过程名称</param>
        /// <param name="parameters">参数</param>
        /// <param name="useTransaction">是否使用事务</param>
        /// <returns>字典值</returns>
        public object ExecuteScalar(CommandType commandType, string commandText, Dictionary<string, object> parameters, bool useTransaction)
        {
            if (useTransaction)
            {
                // Chooses the transactional or plain scalar path for dictionary parameters.
                return this.ExecuteScalarUseTransaction(commandType, commandText, parameters);
            }
            else
            {
                return this.ExecuteScalar(commandType, commandText, parameters);
            }
        }

        /// <summary>
        /// 执行Sql语句，返回第一行首列值，其他忽略不返回,参数使用参数数组
        /// </summary>
        /// <param name="commandText">Sql语句</param>
        /// <returns>字典值</returns>
        private object ExecuteScalarUseTransaction(string commandText)
        {
            try
            {
                BuildConnection();
                // Same order as the transactional non-query methods: open the connection, begin
                // the transaction, then prepare so the command joins it.
                this.TransactionHandlerNet1(TransationTypeNet1.Open);
                PrepareCommand(commandText);
                object result = myCommand.ExecuteScalar();
                // The value is read before Commit; a failed commit is rolled back and no value is
                // returned.
                this.TransactionHandlerNet1(TransationTypeNet1.Commit);
                return result;
            }
            catch (Exception ex)
            {
                // Rolls back on any failure; if the transaction was never opened the handler does
                // nothing.
                this.TransactionHandlerNet1(TransationTypeNet1.Rollback);
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// 执行Sql语句，返回第一行首列值，其他忽略不返回,参数使用参数数组
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">Sql语句或者存储过程名称</param>
        /// <returns>字典值</returns>
        private object ExecuteScalarUseTransaction(CommandType commandType, string commandText)
        {
            try
            {
                BuildConnection();
                // Begins the transaction before a command of the caller's CommandType is prepared.
                this.TransactionHandlerNet1(TransationTypeNet1.Open);
                PrepareCommand(commandType, commandText);
                object result = myCommand.ExecuteScalar();
                this.TransactionHandlerNet1(TransationTypeNet1.Commit);
                return result;
            }
            catch (Exception ex)
            {
                this.TransactionHandlerNet1(TransationTypeNet1.Rollback);
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// 执行Sql语句，返回第一行首列值，其他忽略不返回，参数使用参数数组
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">Sql语句或者存储过程名称</param>
        /// <param name="parameters">参数数组</param>
        /// <returns>字典值</returns>
        private object ExecuteScalarUseTransaction(CommandType commandType, string commandText, object[,] parameters)
        {
            try
            {
                BuildConnection();
                // Begins the transaction before the command with array parameters is prepared.
                this.TransactionHandlerNet1(TransationTypeNet1.Open);
                PrepareCommand(commandType, commandText, parameters);
                object result = myCommand.ExecuteScalar();
                this.TransactionHandlerNet1(TransationTypeNet1.Commit);
                return result;
            }
            catch (Exception ex)
            {
                this.TransactionHandlerNet1(TransationTypeNet1.Rollback);
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// 执行Sql语句，返回第一行首列值，其他忽略不返回，参数使用参数数组
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">Sql语句或者存储过程名称</param>
        /// <param name="parameters">参数</param>
        /// <returns>字典值</returns>
        private object ExecuteScalarUseTransaction(CommandType commandType, string commandText, Parameter[] parameters)
        {
            try
            {
                BuildConnection();
                // Begins the transaction before the command with struct-array parameters is
                // prepared.
                this.TransactionHandlerNet1(TransationTypeNet1.Open);
                PrepareCommand(commandType, commandText, parameters);
                object result = myCommand.ExecuteScalar();
                this.TransactionHandlerNet1(TransationTypeNet1.Commit);
                return result;
            }
            catch (Exception ex)
            {
                this.TransactionHandlerNet1(TransationTypeNet1.Rollback);
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// 执行Sql语句，返回第一行首列值，其他忽略不返回，参数使用参数字典
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">Sql语句或者存储过程名称</param>
        /// <param name="parameters">参数</param>
        /// <returns>字典值</returns>
        private object ExecuteScalarUseTransaction(CommandType commandType, string commandText, Dictionary<string, object> parameters)
        {
            try
            {
                BuildConnection();
                // Begins the transaction before the command with dictionary parameters is
                // prepared.
                this.TransactionHandlerNet1(TransationTypeNet1.Open);
                PrepareCommand(commandType, commandText, parameters);
                object result = myCommand.ExecuteScalar();
                // Commit precedes the return, and the finally block closes the connection after
                // it.
                this.TransactionHandlerNet1(TransationTypeNet1.Commit);
                return result;
            }
            catch (Exception ex)
            {
                this.TransactionHandlerNet1(TransationTypeNet1.Rollback);
                throw ex;
            }
            finally
            {
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        #endregion

        #region 返回SchemaTable

        /// <summary>
        /// 获取连接字符串对应的数据库SchemaTable
        /// </summary>
        /// <returns>DataTable</returns>
        public virtual DataTable GetSchema()
        {
            try
            {
                BuildConnection();
                DataTable result;
                // GetSchema with Tables asks the provider for its table metadata collection, whose
                // columns depend on the provider. No command is created here, so only the
                // connection needs closing afterwards.
                result = myConnection.GetSchema("Tables");
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection();
            }
        }
        #endregion

        #region 批量copy
        #region 1.0版
        #region 只适合SqlServer
        /// <summary>
        /// //批量提交，效率最高，一次传入表名和列名
        /// </summary>
        /// <param name="dt">要传入的DataTable</param>
        /// <param name="tableName">传入的目标数据库表名</param>
        /// <param name="fieldsMap">字段映射字典，Key为目标表字段名，Value为原数据表的字段名</param>
        public void BulkCopy(DataTable dt, string tableName, Dictionary<string, string> fieldsMap)
        {
            // SqlClient types are used directly, so this works only when the factory produces a
            // SqlConnection; the as casts give null for any other provider.
            BuildConnection();
            // The transaction is begun before the try block and is committed or rolled back inside
            // it. useTransation is not touched, so this transaction is separate from the one kept
            // by TransactionHandlerNet1.
            System.Data.SqlClient.SqlTransaction transaction = this.myConnection.BeginTransaction() as System.Data.SqlClient.SqlTransaction;//尽量在要传输的表上把约束给去掉
            // KeepIdentity copies identity values from the source rows instead of letting the
            // destination table generate new ones.
            System.Data.SqlClient.SqlBulkCopy sqlBulkCopy = new System.Data.SqlClient.SqlBulkCopy(this.myConnection as System.Data.SqlClient.SqlConnection, System.Data.SqlClient.SqlBulkCopyOptions.KeepIdentity, transaction);//创建新copy
            sqlBulkCopy.DestinationTableName = tableName;//定义服务器上目标表的名称
            foreach (string tbFieldsName in fieldsMap.Keys)
            {
                // SqlBulkCopyColumnMappings.Add takes the source column first and the destination
                // column second, so each key is used as a column name in dt and its value as a
                // column name in the destination table.
                sqlBulkCopy.ColumnMappings.Add(tbFieldsName, fieldsMap[tbFieldsName]);
            }
            // BulkCopyTimeout is measured in seconds.
            sqlBulkCopy.BulkCopyTimeout = 9999;//定义在完成批量复制操作之前至多等待9999秒钟。

            //将目标dt插入到数据库的表中
            try
            {
                // WriteToServer sends every row of dt within the transaction; if it fails, the
                // rollback below leaves none of the rows in the table.
                sqlBulkCopy.WriteToServer(dt);
                transaction.Commit();
            }
            catch (Exception ex)
            {
                transaction.Rollback();
                throw ex;
            }
            finally
            {
                // The bulk copy is closed and the transaction disposed before CloseConnection,
                // because both depend on the connection that CloseConnection disposes.
                sqlBulkCopy.Close();
                transaction.Dispose();
                CloseConnection();
            }
        }

        /// <summary>
        /// 由于列字段完全一样，所以不用传入列字段，和上一个不同的是BulkCopy传入的是DataTable，批量提交。
        /// </summary>
        /// <param name="dt">要传入的DataTable</param>
        public void BulkCopy(DataTable dt)
        {
            // A DataTable created without a name has an empty TableName, so the name of the
            // destination table has to be set on dt before this call.
            if ((dt.TableName ?? "") == "")
            {
                throw new Exception("尚未指定表名，无法执行批量插入操作！");
            }
            BuildConnection();
            System.Data.SqlClient.SqlTransaction transaction = this.myConnection.BeginTransaction() as System.Data.SqlClient.SqlTransaction;//尽量在要传输的表上把约束给去掉
            System.Data.SqlClient.SqlBulkCopy sqlBulkCopy = new System.Data.SqlClient.SqlBulkCopy(this.myConnection as System.Data.SqlClient.SqlConnection, System.Data.SqlClient.SqlBulkCopyOptions.KeepIdentity, transaction);//创建新copy
            sqlBulkCopy.DestinationTableName = dt.TableName;//定义服务器上目标表的名称
            foreach (DataColumn dataColumn in dt.Columns)
            {
                // Every column maps to a destination column of the same name, so the destination
                // table needs a matching column for each column in dt.
                sqlBulkCopy.ColumnMappings.Add(dataColumn.ColumnName, dataColumn.ColumnName);
            }
            sqlBulkCopy.BulkCopyTimeout = 9999;//定义在完成批量复制操作之前至多等待9999秒钟。

            //将dt插入到数据库的表中
            try
            {
                // Same transactional write as the mapped version: all rows commit together or the
                // rollback undoes them.
                sqlBulkCopy.WriteToServer(dt);
                transaction.Commit();
            }
            catch (Exception ex)
            {
                transaction.Rollback();
                throw ex;
            }
            finally
            {
                sqlBulkCopy.Close();
                transaction.Dispose();
                CloseConnection();
            }
        }


        #endregion
        #endregion
        #endregion

        #region 文件
        /// <summary>
        /// 从路径中读取sql文件并执行
        /// </summary>
        /// <param name="path">绝对路径</param>
        public virtual void ExecuteFile(string path)
        {
            FileStream fs = null;
            StreamReader sr = null;
            try
            {
                // FileMode.Open requires the file to exist and throws FileNotFoundException
                // otherwise.
                fs = new FileStream(path, FileMode.Open);
                // A StreamReader built without an encoding reads UTF-8 and switches encoding when
                // the file starts with a byte order mark.
                sr = new StreamReader(fs);

                StringBuilder sqlSb = new StringBuilder();
                string sqlLine = "";
                // Text is sent when a GO line follows it; text after the last GO is sent as the
                // final batch once the file has been read.
                while ((sqlLine = sr.ReadLine()) != null)
                {
                    // A separator is a line that is exactly GO after trimming, in any letter case;
                    // a line such as GO 5 or GO followed by a comment is kept as SQL text.
                    // Example: the lines CREATE TABLE A(x int), go and INSERT A VALUES(1) give two
                    // batches.
                    if (sqlLine.Trim().ToUpper() != "GO")
                    {
                        sqlSb.AppendLine(sqlLine);
                    }
                    else
                    {
                        if (sqlSb.ToString().Trim() != "")
                        {
                            // Each batch goes through ExecuteNonQuery with a single string, which
                            // opens and closes its own connection, so batches share no
                            // transaction; a failing batch stops the file with earlier batches
                            // already applied.
                            ExecuteNonQuery(sqlSb.ToString());
                        }
                        // Clearing the builder stops one batch from being sent again with the
                        // next. A batch with no text is skipped.
                        sqlSb.Remove(0, sqlSb.Length);
                    }
                }
                if (sqlSb.ToString().Trim() != "")
                {
                    ExecuteNonQuery(sqlSb.ToString());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (fs != null)
                {
                    // The stream is closed before the reader; the reader's later Close closes the
                    // same stream again without error.
                    fs.Close();
                }
                if (sr != null)
                {
                    sr.Close();
                }
            }
        }
        #endregion
    }
}
