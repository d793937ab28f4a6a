/*
 * Wraps the provider-neutral ADO.NET classes so callers can run SQL text or stored procedures in
 * one call, against a database picked from application configuration or passed to the constructor.
 * Every public call follows the same path: BuildConnection opens the shared connection, and
 * PrepareCommand fills the shared command with text, type, transaction and parameters. The command
 * then runs, and a finally block disposes the command and calls CloseConnection, which clears both
 * fields for the next call. The connection, command, local transaction and the useTransation flag
 * are instance fields that every method reads and writes, so one instance carries one call at a
 * time. Transactional variants put TransactionHandlerNet1 Open between BuildConnection and
 * PrepareCommand, then Commit after execution, and Rollback on any exception.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data;
using System.Configuration;
using SolraDex.Framework.IO;
using System.Transactions;

namespace SolraDex.Framework.Data
{
    /// <summary>
    /// Keeps one provider factory and one connection string for its whole life. The connection,
    /// command and transaction are built on demand and dropped after each call. They live in fields
    /// rather than locals, so two threads using one instance at once would share a single command
    /// and connection; give each thread its own instance.
    /// </summary>
    public class SqlHelper
    {
        #region 属性变量

        /// <summary>
        /// Per instance, so each helper keeps the provider name and connection string that its own
        /// constructor set.
        /// </summary>
        private string myProviderName = string.Empty;
        /// <summary>
        /// Copied into the connection's ConnectionString each time BuildConnection or
        /// PrepareCommand finds the connection closed. The string chosen by the constructor is
        /// therefore the only one this instance ever connects with.
        /// </summary>
        private string myConnectionString = string.Empty;

        /// <summary>
        /// Provider factory from DbProviderFactories. It creates the connection, the command (which
        /// in turn creates parameters) and the data adapters, so no provider-specific type appears
        /// anywhere else in the class. Both constructors set it; the finalizer clears it.
        /// </summary>
        private DbProviderFactory myFactory;
        /// <summary>
        /// Created by BuildConnection when none is held. CloseConnection disposes it and clears the
        /// field, so the next call creates a new one.
        /// </summary>
        private DbConnection myConnection;
        /// <summary>
        /// The state this class last recorded, not the live state of the connection.
        /// BuildConnection and PrepareCommand set it to Open when they open the connection, and
        /// CloseConnection tests it before calling Close. A connection closed by something else,
        /// such as a reader created with CommandBehavior.CloseConnection, can therefore still read
        /// Open here.
        /// </summary>
        private ConnectionState myConnectionState;
        /// <summary>
        /// Ambient transaction used only by TransationHandlerNet2. It is non-null from Open until
        /// Complete and null otherwise.
        /// </summary>
        private TransactionScope myTransactionScope;

        /// <summary>
        /// Local transaction begun on myConnection by TransactionHandlerNet1 Open. It is not set
        /// back to null after Commit or Rollback. useTransation, not whether this field is null,
        /// decides whether PrepareCommand attaches it to the command and whether Rollback touches
        /// it.
        /// </summary>
        private DbTransaction myTransaction;
        /// <summary>
        /// The one command that PrepareCommand configures. It is created only when the field is
        /// null, so inside a batch loop the same object runs each statement in turn with its text,
        /// type and parameters overwritten. CloseConnection sets it back to null.
        /// </summary>
        private DbCommand myCommand;
        /// <summary>
        /// Scratch reference for the parameter being built. After CreateParameters returns it
        /// points at the last parameter added.
        /// </summary>
        private DbParameter myParameter;
        /// <summary>
        /// True from a successful TransactionHandlerNet1 Open until the following Commit or
        /// Rollback, and from TransationHandlerNet2 Open until Complete. PrepareCommand reads it to
        /// decide whether to attach myTransaction, and Rollback reads it to decide whether a
        /// transaction exists to undo.
        /// </summary>
        private bool useTransation = false;

        #endregion

        #region 构造和释构

        /// <summary>
        /// Picks connection settings from configuration in three steps. A named entry "DBConStr"
        /// wins. Otherwise, with several entries, the first whose connection string contains "DB"
        /// but not "aspnetdb" is taken. With exactly one entry, that entry is used whatever it
        /// holds. If the configuration has no connection strings at all, the constructor throws
        /// before any factory is created.
        /// </summary>
        public SqlHelper()
        {
            // Because Count is non-zero past this point, one of the branches below always assigns
            // cs, so the ProviderName check further down never sees a null cs.
            if (ConfigurationManager.ConnectionStrings.Count != 0)
            {
                //优先使用配置节中默认数据库
                string str = "DBConStr";
                string strSystemDb = "aspnetdb";

                //连接配置节中默认数据库
                ConnectionStringSettings cs = ConfigurationManager.ConnectionStrings[str];

                if (cs == null)
                {
                    //连接配置中第一个非系统数据库，或默认数据库
                    if (ConfigurationManager.ConnectionStrings.Count > 1)
                    {
                        // Example with entries A (contains "aspnetdb"), B ("...Catalog=ShopDB")
                        // and C: at i=0 A fails the test, at i=1 B contains "DB" and not
                        // "aspnetdb", so the loop breaks with cs and myConnectionString both taken
                        // from B, and C is never read. If no entry passes, the loop runs to the
                        // end and leaves the last entry selected. The test is case-sensitive, so
                        // "Catalog=shopdb" would not match.
                        for (int i = 0; i < ConfigurationManager.ConnectionStrings.Count; i++)
                        {
                            cs = ConfigurationManager.ConnectionStrings[i];
                            myConnectionString = cs.ConnectionString;

                            if (myConnectionString.IndexOf("DB") != -1 && myConnectionString.IndexOf(strSystemDb) == -1)
                            {
                                break;
                            }
                        }
                    }
                    else if (ConfigurationManager.ConnectionStrings.Count == 1)
                    {
                        cs = ConfigurationManager.ConnectionStrings[0];
                        myConnectionString = cs.ConnectionString;
                    }
                }
                else
                {
                    myConnectionString = cs.ConnectionString;
                }

                // When the chosen entry gives no provider name, the SQL Server provider name is
                // used instead, so an entry holding only a connection string still resolves to a
                // factory. myProviderName is set only in this constructor.
                if (cs.ProviderName == null)
                {
                    myProviderName = "System.Data.SqlClient";
                }
                else
                {
                    myProviderName = cs.ProviderName;
                }

                // GetFactory looks the name up among the providers registered with
                // DbProviderFactories and throws for an unknown name. A wrong provider therefore
                // fails while the helper is being built, not at its first query.
                myFactory = DbProviderFactories.GetFactory(myProviderName);
            }
            else
            {
                throw new Exception("Dbh:数据库连接配置不正确，请重新配置！");
            }
        }

        /// <summary>
        /// Uses the given connection string and provider directly. The connection string is kept
        /// for this instance only. myProviderName is left as it was.
        /// </summary>
        public SqlHelper(string connectionString, string providerName)
        {
            myConnectionString = connectionString;
            // Reads no configuration. providerName must name a registered provider, or GetFactory
            // throws here.
            myFactory = DbProviderFactories.GetFactory(providerName);
        }

        /// <summary>
        /// Only drops the factory reference. Connections and commands are released by
        /// CloseConnection at the end of each call, not here.
        /// </summary>
        ~SqlHelper()
        {
            myFactory = null;
        }
        #endregion

        #region 基础入口方法

        #region Connection相关操作
        /// <summary>
        /// 连接数据库
        /// </summary>
        public void BuildConnection()
        {
            // A new connection object is created whenever none is held, for example after
            // CloseConnection.
            if (myConnection == null)
            {
                myConnection = myFactory.CreateConnection();
            }
            // The connection opens only from Closed, so an already open connection is left alone.
            // That is what lets BuildConnection and then PrepareCommand, which repeats this check,
            // run back to back without a second Open.
            if (myConnection.State == ConnectionState.Closed)
            {
                // The connection string is set only while the connection is closed, because
                // providers reject a change to it on an open connection.
                myConnection.ConnectionString = myConnectionString;
                myConnection.Open();
                // Recorded so that CloseConnection knows this class opened the connection and
                // should close it.
                myConnectionState = ConnectionState.Open;
            }
        }

        /// <summary>
        /// 关闭数据库
        /// </summary>
        public void CloseConnection()
        {
            try
            {
                // Close runs only when this class recorded an open. The finally below disposes the
                // connection whether Close ran, was skipped or threw.
                if (myConnectionState == ConnectionState.Open)
                {
                    myConnection.Close();
                    myConnectionState = ConnectionState.Closed;
                }
            }
            catch (DbException ex)
            {
                // A provider error from Close is rethrown as a plain Exception whose message
                // starts with "dbh:". The finally still disposes the connection and clears both
                // fields before the exception leaves.
                throw new Exception("dbh:" + ex.Message);
            }
            finally
            {
                // The fields are cleared, so BuildConnection and PrepareCommand create new
                // objects on the next call.
                if (myConnection != null)
                {
                    myConnection.Dispose();
                }
                myConnection = null;
                myCommand = null;
            }
        }
        #endregion

        #region Transaction 事务相关
        /// <summary>
        /// 处理使用.net 1.1的事务
        /// </summary>
        /// <param name="transationType"></param>
        private void TransactionHandlerNet1(TransationTypeNet1 transationType)
        {
            switch (transationType)
            {
                case TransationTypeNet1.Open:
                    try
                    {
                        // useTransation is set here, before PrepareCommand runs, and that order is
                        // what makes PrepareCommand attach the new transaction to the command. If
                        // the order were reversed, the command would be sent without its
                        // Transaction set.
                        myTransaction = myConnection.BeginTransaction();
                        useTransation = true;
                    }
                    catch (InvalidOperationException ex)
                    {
                        throw new Exception("dbh:" + ex.Message);
                    }
                    break;
                case TransationTypeNet1.Commit:
                    // A transaction's Connection becomes null once it has been committed or rolled
                    // back. A transaction that is already finished is therefore not committed a
                    // second time, and in that case useTransation is left as it was.
                    if (myTransaction.Connection != null)
                    {
                        try
                        {
                            myTransaction.Commit();
                            useTransation = false;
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
                        // Why the check matters: if BuildConnection throws inside
                        // ExcuteNonQueryUseTransaction, Open never ran and useTransation is still
                        // false. myTransaction is then either null or a transaction an earlier
                        // call already committed, so calling Rollback on it would throw and hide
                        // the original error.
                        if (useTransation)//回滚前判断是否开启事务，这里的判断必须要有
                        {
                            myTransaction.Rollback();
                        }

                        // Cleared even when nothing was rolled back, so a later PrepareCommand on
                        // this instance does not attach the finished transaction.
                        useTransation = false;
                    }
                    catch (InvalidOperationException ex)
                    {
                        throw new Exception("dbh:" + ex.Message);
                    }
                    break;
            }

        }

        /// <summary>
        /// .net 2.0新类transaction
        /// </summary>
        /// <param name="transationType"></param>
        public void TransationHandlerNet2(TransationTypeNet2 transationType)
        {
            switch (transationType)
            {
                case TransationTypeNet2.Open:
                    try
                    {
                        // The scope is created only when none is held. Complete disposes it and
                        // clears the field, so an Open after Complete creates a new scope.
                        if (myTransactionScope == null)//这里需要判断是否为空
                        {
                            myTransactionScope = new TransactionScope();
                        }
                        useTransation = true;
                    }
                    catch (InvalidOperationException ex)
                    {
                        throw new Exception("dbh:" + ex.Message);
                    }
                    break;
                case TransationTypeNet2.Complete:
                    try
                    {
                        // Complete only marks the scope as successful; the Dispose that follows
                        // performs the commit. A scope disposed without Complete rolls back.
                        myTransactionScope.Complete();
                        myTransactionScope.Dispose();//这里释放对象
                        myTransactionScope = null;
                        useTransation = false;
                    }
                    catch (InvalidOperationException ex)
                    {
                        throw new Exception("dbh:" + ex.Message);
                    }
                    break;
            }
        }

        #endregion

        #region Command方法

        /// <summary>
        /// 建立Command的参数数组
        /// </summary>
        /// <param name="parameters"></param>
        public void CreateParameters(object[,] parameters)
        {
            myCommand.Parameters.Clear();
            for (int i = 0; i < parameters.Length / 2; i++)
            {
                myParameter = myCommand.CreateParameter();
                myParameter.ParameterName = parameters[i, 0].ToString();
                myParameter.Value = parameters[i, 1];
                myCommand.Parameters.Add(myParameter);
            }
        }

        /// <summary>
        /// 建立Command的参数数组
        /// </summary>
        /// <param name="parameters"></param>
        public void CreateParameters(Parameter[] parameters)
        {
            myCommand.Parameters.Clear();
            Parameter item;
            for (int i = 0; i < parameters.Length; i++)
            {
                item = parameters[i];
                myParameter = myCommand.CreateParameter();
                myParameter.ParameterName = item.parameterName;
                myParameter.Value = item.parameterValue;
                myCommand.Parameters.Add(myParameter);
            }
        }

        /// <summary>
        /// 建立Command的参数数组
        /// </summary>
        /// <param name="parameters"></param>
        public void CreateParameters(Dictionary<string, object> parameters)
        {
            myCommand.Parameters.Clear();
            foreach (string key in parameters.Keys)
            {
                myParameter = myCommand.CreateParameter();
                myParameter.ParameterName = key;
                myParameter.Value = parameters[key];
                myCommand.Parameters.Add(myParameter);
            }
        }

        /// <summary>
        /// 建立Command命令
        /// </summary>
        /// <param name="commandText"></param>
        private void PrepareCommand(string commandText)
        {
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
            myCommand.CommandType = CommandType.Text;
            myCommand.CommandText = commandText;
            // The transaction is attached only while useTransation is true, that is, between
            // TransactionHandlerNet1 Open and Commit or Rollback.
            if (useTransation)
            {
                myCommand.Transaction = myTransaction;
            }
        }

        /// <summary>
        /// 建立Command命令
        /// </summary>
        /// <param name="commandType"></param>
        /// <param name="commandText"></param>
        private void PrepareCommand(CommandType commandType, string commandText)
        {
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
            if (useTransation)
            {
                myCommand.Transaction = myTransaction;
            }
        }

        /// <summary>
        /// 建立Command命令和参数
        /// </summary>
        /// <param name="commandType"></param>
        /// <param name="commandText"></param>
        /// <param name="parameters"></param>
        private void PrepareCommand(CommandType commandType, string commandText, object[,] parameters)
        {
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
            if (useTransation)
            {
                myCommand.Transaction = myTransaction;
            }
            if (parameters != null)
            {
                CreateParameters(parameters);
            }
        }

        /// <summary>
        /// 建立Command命令和参数
        /// </summary>
        /// <param name="commandType"></param>
        /// <param name="commandText"></param>
        /// <param name="parameters"></param>
        private void PrepareCommand(CommandType commandType, string commandText, Parameter[] parameters)
        {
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
            if (useTransation)
            {
                myCommand.Transaction = myTransaction;
            }
            if (parameters != null)
            {
                CreateParameters(parameters);
            }
        }

        /// <summary>
        /// 建立Command命令和参数
        /// </summary>
        /// <param name="commandType"></param>
        /// <param name="commandText"></param>
        /// <param name="parameters"></param>
        private void PrepareCommand(CommandType commandType, string commandText, Dictionary<string, object> parameters)
        {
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
            if (useTransation)
            {
                myCommand.Transaction = myTransaction;
            }
            if (parameters != null)
            {
                CreateParameters(parameters);
            }
        }

        #endregion
        #endregion
        #region 执行SQL方法合集
        #region 执行SQL入口方法
        /// <summary>
        /// Runs one text statement and returns the affected-row count reported by the provider. The
        /// finally disposes the command, and CloseConnection then nulls it along with the
        /// connection, so the next call creates new objects. The connection closes whether the
        /// statement succeeded or threw.
        /// </summary>
        public virtual int ExcuteNonQuery(string commandText)
        {
            try
            {
                BuildConnection();
                PrepareCommand(commandText);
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
        /// Same flow with a caller-chosen CommandType, for example StoredProcedure with the
        /// procedure name as commandText.
        /// </summary>
        public virtual int ExcuteNonQuery(CommandType commandType, string commandText)
        {
            try
            {
                //建立连接
                BuildConnection();
                //设置Command
                PrepareCommand(commandType, commandText);
                return myCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        public virtual int ExcuteNonQuery(CommandType commandType, string commandText, object[,] parameters)
        {
            try
            {
                //建立连接
                BuildConnection();
                //设置Command
                PrepareCommand(commandType, commandText, parameters);
                return myCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// Delegates to the three-argument version, which already disposes the command and runs
        /// CloseConnection in its own finally. This finally then calls CloseConnection again on
        /// fields that are already cleared, so it finds nothing open.
        /// </summary>
        public virtual int ExcuteNonQuery(CommandType commandType, string commandText, object[,] parameters, bool isDisploseCommand)
        {
            try
            {
                return ExcuteNonQuery(commandType, commandText, parameters);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null && isDisploseCommand) // 在这里使用传入的参数来维护 Command 对象
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// Parameter-struct variant; the command, connection and clean-up follow the same order as
        /// the text-only version.
        /// </summary>
        public virtual int ExcuteNonQuery(CommandType commandType, string commandText, Parameter[] parameters)
        {
            try
            {
                //建立连接
                BuildConnection();
                //设置Command
                PrepareCommand(commandType, commandText, parameters);
                return myCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        public virtual int ExcuteNonQuery(CommandType commandType, string commandText, Parameter[] parameters, bool isDisploseCommand)
        {
            try
            {
                return ExcuteNonQuery(commandType, commandText, parameters);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null && isDisploseCommand)// 在这里使用传入的参数来维护 Command 对象
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// Dictionary variant: each key becomes a parameter name and its value the parameter value.
        /// </summary>
        public virtual int ExcuteNonQuery(CommandType commandType, string commandText, Dictionary<string, object> parameters)
        {
            try
            {
                //建立连接
                BuildConnection();
                //设置Command
                PrepareCommand(commandType, commandText, parameters);
                return myCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        public virtual int ExcuteNonQuery(CommandType commandType, string commandText, Dictionary<string, object> parameters, bool isDisploseCommand)
        {
            try
            {
                return ExcuteNonQuery(commandType, commandText, parameters);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null && isDisploseCommand)// 在这里使用传入的参数来维护 Command 对象
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// Opens the connection once and runs each string in list order on the same command object.
        /// There is no transaction here. If the third of five statements throws, the first two are
        /// not undone by this method and the last two never run. An empty list opens and closes the
        /// connection without executing anything.
        /// </summary>
        public virtual void ExcuteNonQuery(List<string> commandTexts)
        {
            try
            {
                //建立连接
                BuildConnection();
                foreach (string text in commandTexts)
                {
                    PrepareCommand(text);
                    myCommand.ExecuteNonQuery();
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// Every string in the list runs with the same CommandType.
        /// </summary>
        public virtual void ExcuteNonQuery(CommandType commandType, List<string> commandTexts)
        {
            try
            {
                //建立连接
                BuildConnection();
                foreach (string text in commandTexts)
                {
                    PrepareCommand(commandType, text);
                    myCommand.ExecuteNonQuery();
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// parameters[i] belongs to commandTexts[i], and commandTexts.Count drives the loop, so
        /// parameters needs at least that many entries. Example: with 3 texts and 2 dictionaries,
        /// the first two statements run and then parameters[2] throws ArgumentOutOfRangeException.
        /// Extra dictionaries are ignored.
        /// </summary>
        public virtual void ExcuteNonQuery(CommandType commandType, List<string> commandTexts, List<Dictionary<string, object>> parameters)
        {
            try
            {
                //建立连接
                BuildConnection();
                for (int i = 0; i < commandTexts.Count; i++)
                {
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
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// commandTypes is indexed in step with commandTexts. A shorter commandTypes list fails at
        /// its first missing index, after the earlier statements have already run.
        /// </summary>
        public virtual void ExcuteNonQuery(List<CommandType> commandTypes, List<string> commandTexts)
        {
            try
            {
                //建立连接
                BuildConnection();
                for (int i = 0; i < commandTexts.Count; i++)
                {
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
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// 每个sql拼成sql脚本序列化后的集合，同 List&lt;CommandType&gt; commandTypes, List&lt;string&gt; commandTexts 的一对一映射
        /// </summary>
        /// <param name="commandTypes">sql类型集合，和sql列表的相同索引的item对应</param>
        /// <param name="commandTexts">sql语句集合</param>
        /// <param name="parameters">sql语句中的参数集合，每个sql语句的参数是集合，所以是二维集合</param>
        public virtual void ExcuteNonQuery(List<CommandType> commandTypes, List<string> commandTexts, List<Dictionary<string, object>> parameters)
        {
            try
            {
                //建立连接
                BuildConnection();
                // Index i takes its type, text and parameters together. For example, i=1 runs
                // commandTexts[1] as commandTypes[1] with parameters[1]. Entries in commandTypes
                // or parameters beyond commandTexts.Count are never read.
                for (int i = 0; i < commandTexts.Count; i++)
                {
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
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }


        /// <summary>
        /// Array counterpart of the List&lt;string&gt; batch: the same order, one connection, and
        /// no rollback of statements that already ran.
        /// </summary>
        public virtual void ExcuteNonQuery(string[] commandTexts)
        {
            try
            {
                //建立连接
                BuildConnection();
                foreach (string text in commandTexts)
                {
                    PrepareCommand(text);
                    myCommand.ExecuteNonQuery();
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// Array batch where every element shares one CommandType.
        /// </summary>
        public virtual void ExcuteNonQuery(CommandType commandType, string[] commandTexts)
        {
            try
            {
                //建立连接
                BuildConnection();
                foreach (string text in commandTexts)
                {
                    PrepareCommand(commandType, text);
                    myCommand.ExecuteNonQuery();
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// Arrays throw IndexOutOfRangeException, not ArgumentOutOfRangeException, when parameters
        /// is shorter than commandTexts. Statements before the failing index have already executed
        /// by then.
        /// </summary>
        public virtual void ExcuteNonQuery(CommandType commandType, string[] commandTexts, Dictionary<string, object>[] parameters)
        {
            try
            {
                //建立连接
                BuildConnection();
                for (int i = 0; i < commandTexts.Length; i++)
                {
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
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// commandTypes[i] applies to commandTexts[i]; the length of commandTexts sets how many
        /// statements run.
        /// </summary>
        public virtual void ExcuteNonQuery(CommandType[] commandTypes, string[] commandTexts)
        {
            try
            {
                //建立连接
                BuildConnection();
                for (int i = 0; i < commandTexts.Length; i++)
                {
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
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// Each index draws one element from all three arrays, which must be at least as long as
        /// commandTexts.
        /// </summary>
        public virtual void ExcuteNonQuery(CommandType[] commandTypes, string[] commandTexts, Dictionary<string, object>[] parameters)
        {
            try
            {
                //建立连接
                BuildConnection();
                for (int i = 0; i < commandTexts.Length; i++)
                {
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
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// Dispatches on useTransaction. True runs the statement inside a local DbTransaction
        /// through ExcuteNonQueryUseTransaction; false uses the plain version with the same
        /// arguments. The bool-taking methods that follow choose between the two paths the same
        /// way.
        /// </summary>
        public int ExcuteNonQuery(string commandText, bool useTransaction)
        {
            if (useTransaction)
            {
                return ExcuteNonQueryUseTransaction(commandText);
            }
            return ExcuteNonQuery(commandText);
        }

        public virtual int ExcuteNonQuery(CommandType commandType, string commandText, bool useTransaction)
        {
            if (useTransaction)
            {
                return ExcuteNonQueryUseTransaction(commandType, commandText);
            }
            return ExcuteNonQuery(commandType, commandText);
        }

        /// <summary>
        /// isDisploseCommand is passed unchanged to whichever path is chosen.
        /// </summary>
        public virtual int ExcuteNonQuery(CommandType commandType, string commandText, object[,] parameters, bool isDisploseCommand, bool useTransaction)
        {
            if (useTransaction)
            {
                return ExcuteNonQueryUseTransaction(commandType, commandText, parameters, isDisploseCommand);
            }
            return ExcuteNonQuery(commandType, commandText, parameters, isDisploseCommand);
        }

        public virtual int ExcuteNonQuery(CommandType commandType, string commandText, Parameter[] parameters, bool isDisploseCommand, bool useTransaction)
        {
            if (useTransaction)
            {
                return ExcuteNonQueryUseTransaction(commandType, commandText, parameters, isDisploseCommand);
            }
            return ExcuteNonQuery(commandType, commandText, parameters, isDisploseCommand);
        }

        public virtual int ExcuteNonQuery(CommandType commandType, string commandText, Dictionary<string, object> parameters, bool isDisploseCommand, bool useTransaction)
        {
            if (useTransaction)
            {
                return ExcuteNonQueryUseTransaction(commandType, commandText, parameters, isDisploseCommand);
            }
            return ExcuteNonQuery(commandType, commandText, parameters, isDisploseCommand);
        }

        /// <summary>
        /// For batches, true makes the list all-or-nothing. A failure at any statement rolls back
        /// every earlier statement in the list, whereas false leaves them applied.
        /// </summary>
        public void ExcuteNonQuery(List<string> commandTexts, bool useTransaction)
        {
            if (useTransaction)
            {
                ExcuteNonQueryUseTransaction(commandTexts);
            }
            else
            {
                ExcuteNonQuery(commandTexts);
            }
        }

        public virtual void ExcuteNonQuery(CommandType commandType, List<string> commandTexts, bool useTransaction)
        {
            if (useTransaction)
            {
                ExcuteNonQueryUseTransaction(commandType, commandTexts);
            }
            else
            {
                ExcuteNonQuery(commandType, commandTexts);
            }
        }

        /// <summary>
        /// Passes commandType and the paired dictionaries to the chosen path; the index pairing
        /// rules of the batch versions apply to both.
        /// </summary>
        public virtual void ExcuteNonQuery(CommandType commandType, List<string> commandTexts, List<Dictionary<string, object>> parameters, bool useTransaction)
        {
            if (useTransaction)
            {
                ExcuteNonQueryUseTransaction(commandType, commandTexts, parameters);
            }
            else
            {
                ExcuteNonQuery(commandType, commandTexts, parameters);
            }
        }

        public virtual void ExcuteNonQuery(List<CommandType> commandTypes, List<string> commandTexts, bool useTransaction)
        {
            if (useTransaction)
            {
                ExcuteNonQueryUseTransaction(commandTypes, commandTexts);
            }
            else
            {
                ExcuteNonQuery(commandTypes, commandTexts);
            }
        }

        public virtual void ExcuteNonQuery(List<CommandType> commandTypes, List<string> commandTexts, List<Dictionary<string, object>> parameters, bool useTransaction)
        {
            if (useTransaction)
            {
                ExcuteNonQueryUseTransaction(commandTypes, commandTexts, parameters);
            }
            else
            {
                ExcuteNonQuery(commandTypes, commandTexts, parameters);
            }
        }

        public virtual void ExcuteNonQuery(string[] commandTexts, bool useTransaction)
        {
            if (useTransaction)
            {
                ExcuteNonQueryUseTransaction(commandTexts);
            }
            else
            {
                ExcuteNonQuery(commandTexts);
            }
        }

        public virtual void ExcuteNonQuery(CommandType commandType, string[] commandTexts, bool useTransaction)
        {
            if (useTransaction)
            {
                ExcuteNonQueryUseTransaction(commandType, commandTexts);
            }
            else
            {
                ExcuteNonQuery(commandType, commandTexts);
            }
        }

        public virtual void ExcuteNonQuery(CommandType commandType, string[] commandTexts, Dictionary<string, object>[] parameters, bool useTransaction)
        {
            if (useTransaction)
            {
                ExcuteNonQueryUseTransaction(commandType, commandTexts, parameters);
            }
            else
            {
                ExcuteNonQuery(commandType, commandTexts, parameters);
            }
        }

        public virtual void ExcuteNonQuery(CommandType[] commandTypes, string[] commandTexts, bool useTransaction)
        {
            if (useTransaction)
            {
                ExcuteNonQueryUseTransaction(commandTypes, commandTexts);
            }
            else
            {
                ExcuteNonQuery(commandTypes, commandTexts);
            }
        }

        public virtual void ExcuteNonQuery(CommandType[] commandTypes, string[] commandTexts, Dictionary<string, object>[] parameters, bool useTransaction)
        {
            if (useTransaction)
            {
                ExcuteNonQueryUseTransaction(commandTypes, commandTexts, parameters);
            }
            else
            {
                ExcuteNonQuery(commandTypes, commandTexts, parameters);
            }
        }

        #endregion

        #region 事务方法
        /// <summary>
        /// The order of steps is fixed. BuildConnection must open the connection before
        /// BeginTransaction can run. Open must set useTransation before PrepareCommand so the
        /// command receives the transaction. Commit comes before the finally closes the connection,
        /// because closing a connection with a pending transaction discards its work.
        /// </summary>
        private int ExcuteNonQueryUseTransaction(string commandText)
        {
            try
            {
                //开启连接
                BuildConnection();
                //开启事务
                TransactionHandlerNet1(TransationTypeNet1.Open);
                //设置Command
                PrepareCommand(commandText);
                //执行SQL
                int i = myCommand.ExecuteNonQuery();
                //提交事务
                TransactionHandlerNet1(TransationTypeNet1.Commit);

                return i;
            }
            catch (Exception ex)
            {
                //回滚事务
                TransactionHandlerNet1(TransationTypeNet1.Rollback);

                // By this point Rollback has undone the statement if a transaction was open. If
                // Rollback itself threw, that exception would have left the catch instead of this
                // one.
                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// Same transactional sequence with a caller-chosen CommandType; a stored procedure runs
        /// inside the local transaction like plain text.
        /// </summary>
        private int ExcuteNonQueryUseTransaction(CommandType commandType, string commandText)
        {
            try
            {
                //开启连接
                BuildConnection();
                //开启事务
                TransactionHandlerNet1(TransationTypeNet1.Open);
                //设置Command
                PrepareCommand(commandType, commandText);
                //执行SQL
                int i = myCommand.ExecuteNonQuery();
                //提交事务
                TransactionHandlerNet1(TransationTypeNet1.Commit);

                return i;
            }
            catch (Exception ex)
            {
                //回滚事务
                TransactionHandlerNet1(TransationTypeNet1.Rollback);

                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// Transactional single statement with an n×2 name/value array; parameters are attached
        /// after the transaction so both reach the command before it runs.
        /// </summary>
        private int ExcuteNonQueryUseTransaction(CommandType commandType, string commandText, object[,] parameters)
        {
            try
            {
                //开启连接
                BuildConnection();
                //开启事务
                TransactionHandlerNet1(TransationTypeNet1.Open);
                //设置Command
                PrepareCommand(commandType, commandText, parameters);
                //执行SQL
                int i = myCommand.ExecuteNonQuery();
                //提交事务
                TransactionHandlerNet1(TransationTypeNet1.Commit);

                return i;
            }
            catch (Exception ex)
            {
                //回滚事务
                TransactionHandlerNet1(TransationTypeNet1.Rollback);

                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// Wraps the three-argument transactional version, which commits or rolls back and closes
        /// the connection in its own finally before this finally runs.
        /// </summary>
        private int ExcuteNonQueryUseTransaction(CommandType commandType, string commandText, object[,] parameters, bool isDisploseCommand)
        {
            try
            {
                return ExcuteNonQueryUseTransaction(commandType, commandText, parameters);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null && isDisploseCommand)// 在这里使用传入的参数来维护 Command 对象
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// Parameter-struct variant of the single-statement transactional flow; a failure inside
        /// CreateParameters also leads to Rollback.
        /// </summary>
        private int ExcuteNonQueryUseTransaction(CommandType commandType, string commandText, Parameter[] parameters)
        {
            try
            {
                //开启连接
                BuildConnection();
                //开启事务
                TransactionHandlerNet1(TransationTypeNet1.Open);
                //设置Command
                PrepareCommand(commandType, commandText, parameters);
                //执行SQL
                int i = myCommand.ExecuteNonQuery();
                //提交事务
                TransactionHandlerNet1(TransationTypeNet1.Commit);

                return i;
            }
            catch (Exception ex)
            {
                //回滚事务
                TransactionHandlerNet1(TransationTypeNet1.Rollback);

                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// Delegates to the Parameter-struct transactional version, which does the commit, rollback
        /// and clean-up itself.
        /// </summary>
        private int ExcuteNonQueryUseTransaction(CommandType commandType, string commandText, Parameter[] parameters, bool isDisploseCommand)
        {
            try
            {
                return ExcuteNonQueryUseTransaction(commandType, commandText, parameters);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null && isDisploseCommand)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// Dictionary variant; the returned count is taken before Commit, so it is returned only if
        /// the commit succeeds.
        /// </summary>
        private int ExcuteNonQueryUseTransaction(CommandType commandType, string commandText, Dictionary<string, object> parameters)
        {
            try
            {
                //开启连接
                BuildConnection();
                //开启事务
                TransactionHandlerNet1(TransationTypeNet1.Open);
                //设置Command
                PrepareCommand(commandType, commandText, parameters);
                //执行SQL
                int i = myCommand.ExecuteNonQuery();
                //提交事务
                TransactionHandlerNet1(TransationTypeNet1.Commit);

                return i;
            }
            catch (Exception ex)
            {
                //回滚事务
                TransactionHandlerNet1(TransationTypeNet1.Rollback);

                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// Delegates to the dictionary transactional version, which finishes the transaction and
        /// releases the connection before this finally runs.
        /// </summary>
        private int ExcuteNonQueryUseTransaction(CommandType commandType, string commandText, Dictionary<string, object> parameters, bool isDisploseCommand)
        {
            try
            {
                return ExcuteNonQueryUseTransaction(commandType, commandText, parameters);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null && isDisploseCommand)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// All statements share one DbTransaction. With statements A, B and C where C fails,
        /// Rollback undoes A and B and nothing is committed. Commit is reached only after every
        /// statement has run, and an empty list commits an empty transaction.
        /// </summary>
        private void ExcuteNonQueryUseTransaction(List<string> commandTexts)
        {
            try
            {
                //开启连接
                BuildConnection();
                //开启事务
                TransactionHandlerNet1(TransationTypeNet1.Open);
                foreach (string commandText in commandTexts)
                {
                    //设置Command
                    PrepareCommand(commandText);
                    //执行SQL
                    myCommand.ExecuteNonQuery();
                }
                //提交事务
                TransactionHandlerNet1(TransationTypeNet1.Commit);
            }
            catch (Exception ex)
            {
                //回滚事务
                TransactionHandlerNet1(TransationTypeNet1.Rollback);

                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// Same all-or-nothing batch with one CommandType for every statement.
        /// </summary>
        private void ExcuteNonQueryUseTransaction(CommandType commandType, List<string> commandTexts)
        {
            try
            {
                //开启连接
                BuildConnection();
                //开启事务
                TransactionHandlerNet1(TransationTypeNet1.Open);
                foreach (string commandText in commandTexts)
                {
                    //设置Command
                    PrepareCommand(commandType, commandText);
                    //执行SQL
                    myCommand.ExecuteNonQuery();
                }
                //提交事务
                TransactionHandlerNet1(TransationTypeNet1.Commit);
            }
            catch (Exception ex)
            {
                //回滚事务
                TransactionHandlerNet1(TransationTypeNet1.Rollback);

                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// parameters[i] pairs with commandTexts[i]. If parameters is shorter, the index error is
        /// caught like any other failure and rolls back the statements already run, so nothing from
        /// the batch stays applied.
        /// </summary>
        private void ExcuteNonQueryUseTransaction(CommandType commandType, List<string> commandTexts, List<Dictionary<string, object>> parameters)
        {
            try
            {
                //开启连接
                BuildConnection();
                //开启事务
                TransactionHandlerNet1(TransationTypeNet1.Open);
                for (int i = 0; i < commandTexts.Count; i++)
                {
                    //设置Command
                    PrepareCommand(commandType, commandTexts[i], parameters[i]);
                    //执行SQL
                    myCommand.ExecuteNonQuery();
                }
                //提交事务
                TransactionHandlerNet1(TransationTypeNet1.Commit);
            }
            catch (Exception ex)
            {
                //回滚事务
                TransactionHandlerNet1(TransationTypeNet1.Rollback);

                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// commandTypes is read at the same index as commandTexts; a missing type stops the batch
        /// and rolls it back.
        /// </summary>
        private void ExcuteNonQueryUseTransaction(List<CommandType> commandTypes, List<string> commandTexts)
        {
            try
            {
                //开启连接
                BuildConnection();
                //开启事务
                TransactionHandlerNet1(TransationTypeNet1.Open);
                for (int i = 0; i < commandTexts.Count; i++)
                {
                    //设置Command
                    PrepareCommand(commandTypes[i], commandTexts[i]);
                    //执行SQL
                    myCommand.ExecuteNonQuery();
                }
                //提交事务
                TransactionHandlerNet1(TransationTypeNet1.Commit);
            }
            catch (Exception ex)
            {
                //回滚事务
                TransactionHandlerNet1(TransationTypeNet1.Rollback);

                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// Three parallel lists inside one transaction. For example, with 4 texts, 4 types and 4
        /// dictionaries, either all four statements commit together or a failure at any index rolls
        /// them all back.
        /// </summary>
        private void ExcuteNonQueryUseTransaction(List<CommandType> commandTypes, List<string> commandTexts, List<Dictionary<string, object>> parameters)
        {
            try
            {
                //开启连接
                BuildConnection();
                //开启事务
                TransactionHandlerNet1(TransationTypeNet1.Open);
                for (int i = 0; i < commandTexts.Count; i++)
                {
                    //设置Command
                    PrepareCommand(commandTypes[i], commandTexts[i], parameters[i]);
                    //执行SQL
                    myCommand.ExecuteNonQuery();
                }
                //提交事务
                TransactionHandlerNet1(TransationTypeNet1.Commit);
            }
            catch (Exception ex)
            {
                //回滚事务
                TransactionHandlerNet1(TransationTypeNet1.Rollback);

                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }


        /// <summary>
        /// Array version of the transactional text batch; the statements run in array order on one
        /// command.
        /// </summary>
        private void ExcuteNonQueryUseTransaction(string[] commandTexts)
        {
            try
            {
                //开启连接
                BuildConnection();
                //开启事务
                TransactionHandlerNet1(TransationTypeNet1.Open);
                foreach (string commandText in commandTexts)
                {
                    //设置Command
                    PrepareCommand(commandText);
                    //执行SQL
                    myCommand.ExecuteNonQuery();
                }
                //提交事务
                TransactionHandlerNet1(TransationTypeNet1.Commit);
            }
            catch (Exception ex)
            {
                //回滚事务
                TransactionHandlerNet1(TransationTypeNet1.Rollback);

                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// Array batch with one shared CommandType inside a single transaction.
        /// </summary>
        private void ExcuteNonQueryUseTransaction(CommandType commandType, string[] commandTexts)
        {
            try
            {
                //开启连接
                BuildConnection();
                //开启事务
                TransactionHandlerNet1(TransationTypeNet1.Open);
                foreach (string commandText in commandTexts)
                {
                    //设置Command
                    PrepareCommand(commandType, commandText);
                    //执行SQL
                    myCommand.ExecuteNonQuery();
                }
                //提交事务
                TransactionHandlerNet1(TransationTypeNet1.Commit);
            }
            catch (Exception ex)
            {
                //回滚事务
                TransactionHandlerNet1(TransationTypeNet1.Rollback);

                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// Arrays of texts and dictionaries paired by index; an array that is too short triggers
        /// Rollback of the earlier statements.
        /// </summary>
        private void ExcuteNonQueryUseTransaction(CommandType commandType, string[] commandTexts, Dictionary<string, object>[] parameters)
        {
            try
            {
                //开启连接
                BuildConnection();
                //开启事务
                TransactionHandlerNet1(TransationTypeNet1.Open);
                for (int i = 0; i < commandTexts.Length; i++)
                {
                    //设置Command
                    PrepareCommand(commandType, commandTexts[i], parameters[i]);
                    //执行SQL
                    myCommand.ExecuteNonQuery();
                }
                //提交事务
                TransactionHandlerNet1(TransationTypeNet1.Commit);
            }
            catch (Exception ex)
            {
                //回滚事务
                TransactionHandlerNet1(TransationTypeNet1.Rollback);

                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// Types and texts paired by index, all committed together or all rolled back.
        /// </summary>
        private void ExcuteNonQueryUseTransaction(CommandType[] commandTypes, string[] commandTexts)
        {
            try
            {
                //开启连接
                BuildConnection();
                //开启事务
                TransactionHandlerNet1(TransationTypeNet1.Open);
                for (int i = 0; i < commandTexts.Length; i++)
                {
                    //设置Command
                    PrepareCommand(commandTypes[i], commandTexts[i]);
                    //执行SQL
                    myCommand.ExecuteNonQuery();
                }
                //提交事务
                TransactionHandlerNet1(TransationTypeNet1.Commit);
            }
            catch (Exception ex)
            {
                //回滚事务
                TransactionHandlerNet1(TransationTypeNet1.Rollback);

                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// Same as the three-list transactional batch but with arrays; commandTexts.Length sets the
        /// number of statements.
        /// </summary>
        private void ExcuteNonQueryUseTransaction(CommandType[] commandTypes, string[] commandTexts, Dictionary<string, object>[] parameters)
        {
            try
            {
                //开启连接
                BuildConnection();
                //开启事务
                TransactionHandlerNet1(TransationTypeNet1.Open);
                for (int i = 0; i < commandTexts.Length; i++)
                {
                    //设置Command
                    PrepareCommand(commandTypes[i], commandTexts[i], parameters[i]);
                    //执行SQL
                    myCommand.ExecuteNonQuery();
                }
                //提交事务
                TransactionHandlerNet1(TransationTypeNet1.Commit);
            }
            catch (Exception ex)
            {
                //回滚事务
                TransactionHandlerNet1(TransationTypeNet1.Rollback);

                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }
        #endregion
        #endregion

        #region 保留的执行SQL原始方法

        #region 执行SQL构造

        /// <summary>
        /// Returns an open reader that owns the connection. With CommandBehavior.CloseConnection,
        /// closing the reader closes the connection, so the caller must close or dispose it. For
        /// that reason the finally only disposes the command, and CloseConnection runs only on
        /// failure. myConnection still refers to this connection afterwards, so the next call on
        /// the instance reuses it, reopening it once the reader has closed it.
        /// </summary>
        public DbDataReader ExcuteReader(string commandText)
        {
            try
            {
                //建立连接
                BuildConnection();
                //设置Command
                PrepareCommand(commandText);
                //执行SQL
                DbDataReader dr = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
                //清空参数
                myCommand.Parameters.Clear();

                return dr;
            }
            catch (Exception ex)
            {
                //关闭连接
                CloseConnection();
                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
            }
        }

        /// <summary>
        /// Caller-chosen CommandType with the same ownership rule: the connection stays open until
        /// the returned reader is closed.
        /// </summary>
        public DbDataReader ExcuteReader(CommandType commandType, string commandText)
        {
            try
            {
                //建立连接
                BuildConnection();
                //设置Command
                PrepareCommand(commandType, commandText);
                //执行SQL
                DbDataReader dr = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
                //清空参数
                myCommand.Parameters.Clear();

                return dr;
            }
            catch (Exception ex)
            {
                //关闭连接
                CloseConnection();
                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
            }
        }

        /// <summary>
        /// Parameters are created in PrepareCommand and removed from the command once the reader
        /// exists; the reader keeps the connection open as in the other reader methods.
        /// </summary>
        public DbDataReader ExcuteReader(CommandType commandType, string commandText, object[,] parameters)
        {
            try
            {
                //建立连接
                BuildConnection();
                //设置Command
                PrepareCommand(commandType, commandText, parameters);
                //执行SQL
                DbDataReader dr = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
                //清空参数
                myCommand.Parameters.Clear();

                return dr;
            }
            catch (Exception ex)
            {
                //关闭连接
                CloseConnection();
                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
            }
        }

        /// <summary>
        /// Parameter-struct variant; on failure CloseConnection runs in the catch and no reader is
        /// returned.
        /// </summary>
        public DbDataReader ExcuteReader(CommandType commandType, string commandText, Parameter[] parameters)
        {
            try
            {
                //建立连接
                BuildConnection();
                //设置Command
                PrepareCommand(commandType, commandText, parameters);
                //执行SQL
                DbDataReader dr = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
                //清空参数
                myCommand.Parameters.Clear();

                return dr;
            }
            catch (Exception ex)
            {
                //关闭连接
                CloseConnection();
                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
            }
        }

        /// <summary>
        /// Dictionary variant of the reader call, with the same rule that the caller closes the
        /// reader.
        /// </summary>
        public DbDataReader ExcuteReader(CommandType commandType, string commandText, Dictionary<string, object> parameters)
        {
            try
            {
                //建立连接
                BuildConnection();
                //设置Command
                PrepareCommand(commandType, commandText, parameters);
                //执行SQL
                DbDataReader dr = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
                //清空参数
                myCommand.Parameters.Clear();

                return dr;
            }
            catch (Exception ex)
            {
                //关闭连接
                CloseConnection();
                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
            }
        }


        /// <summary>
        /// Fills a new DataSet through a provider data adapter whose SelectCommand is the shared
        /// command. The connection is already open, so Fill uses it as it is, and the finally
        /// closes it once the rows are copied into memory. The returned DataSet needs no open
        /// connection. A statement returning several result sets yields one table for each.
        /// </summary>
        public DataSet DataAdapter(string commandText)
        {
            DbDataAdapter myDataAdapter = null;
            try
            {
                //建立连接
                BuildConnection();
                myDataAdapter = myFactory.CreateDataAdapter();
                //设置Command
                PrepareCommand(commandText);
                myDataAdapter.SelectCommand = myCommand;
                DataSet ds = new DataSet();
                myDataAdapter.Fill(ds);

                return ds;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// Same in-memory fill with a caller-chosen CommandType, for example a stored procedure
        /// that returns rows.
        /// </summary>
        public DataSet DataAdapter(CommandType commandType, string commandText)
        {
            DbDataAdapter myDataAdapter = null;
            try
            {
                //建立连接
                BuildConnection();
                myDataAdapter = myFactory.CreateDataAdapter();
                //设置Command
                PrepareCommand(commandType, commandText);
                myDataAdapter.SelectCommand = myCommand;
                DataSet ds = new DataSet();
                myDataAdapter.Fill(ds);

                return ds;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// Fill with an n×2 name/value array attached to the select command.
        /// </summary>
        public DataSet DataAdapter(CommandType commandType, string commandText, object[,] parameters)
        {
            DbDataAdapter myDataAdapter = null;
            try
            {
                //建立连接
                BuildConnection();
                myDataAdapter = myFactory.CreateDataAdapter();
                //设置Command
                PrepareCommand(commandType, commandText, parameters);
                myDataAdapter.SelectCommand = myCommand;
                DataSet ds = new DataSet();
                myDataAdapter.Fill(ds);

                return ds;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// Fill with Parameter structs; each result set of the command becomes a table in the
        /// DataSet.
        /// </summary>
        public DataSet DataAdapter(CommandType commandType, string commandText, Parameter[] parameters)
        {
            DbDataAdapter myDataAdapter = null;
            try
            {
                //建立连接
                BuildConnection();
                myDataAdapter = myFactory.CreateDataAdapter();
                //设置Command
                PrepareCommand(commandType, commandText, parameters);
                myDataAdapter.SelectCommand = myCommand;
                DataSet ds = new DataSet();
                myDataAdapter.Fill(ds);

                return ds;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// Fill with dictionary parameters; the connection is closed before the caller sees the
        /// DataSet.
        /// </summary>
        public DataSet DataAdapter(CommandType commandType, string commandText, Dictionary<string, object> parameters)
        {
            DbDataAdapter myDataAdapter = null;
            try
            {
                //建立连接
                BuildConnection();
                myDataAdapter = myFactory.CreateDataAdapter();
                //设置Command
                PrepareCommand(commandType, commandText, parameters);
                myDataAdapter.SelectCommand = myCommand;
                DataSet ds = new DataSet();
                myDataAdapter.Fill(ds);

                return ds;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// Fill skips startIndex records and then copies at most recordNumber into a table named
        /// "DBHelperTable1". Example: startIndex 20 and recordNumber 10 give records 20 to 29
        /// counted from 0, the third page of ten; fewer rows come back if the result has under 30.
        /// The skipped records are still read from the server before being discarded.
        /// </summary>
        public DataSet DataAdapter(CommandType commandType, string commandText, int startIndex, int recordNumber)
        {
            DbDataAdapter myDataAdapter = null;
            try
            {
                //建立连接
                BuildConnection();
                myDataAdapter = myFactory.CreateDataAdapter();
                //设置Command
                PrepareCommand(commandType, commandText);
                myDataAdapter.SelectCommand = myCommand;
                DataSet ds = new DataSet();
                myDataAdapter.Fill(ds, startIndex, recordNumber, "DBHelperTable1");

                return ds;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// Same paging with an n×2 parameter array; the page lands in a table named
        /// "DBHelperTable2".
        /// </summary>
        public DataSet DataAdapter(CommandType commandType, string commandText, object[,] parameters, int startIndex, int recordNumber)
        {
            DbDataAdapter myDataAdapter = null;
            try
            {
                //建立连接
                BuildConnection();
                myDataAdapter = myFactory.CreateDataAdapter();
                //设置Command
                PrepareCommand(commandType, commandText, parameters);
                myDataAdapter.SelectCommand = myCommand;
                DataSet ds = new DataSet();
                myDataAdapter.Fill(ds, startIndex, recordNumber, "DBHelperTable2");

                return ds;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// Same paging with Parameter structs; the page lands in a table named "DBHelperTable3".
        /// </summary>
        public DataSet DataAdapter(CommandType commandType, string commandText, Parameter[] parameters, int startIndex, int recordNumber)
        {
            DbDataAdapter myDataAdapter = null;
            try
            {
                //建立连接
                BuildConnection();
                myDataAdapter = myFactory.CreateDataAdapter();
                //设置Command
                PrepareCommand(commandType, commandText, parameters);
                myDataAdapter.SelectCommand = myCommand;
                DataSet ds = new DataSet();
                myDataAdapter.Fill(ds, startIndex, recordNumber, "DBHelperTable3");

                return ds;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }


        /// <summary>
        /// Returns only the first table Fill produced; later result sets are discarded. The command
        /// must return at least one result set, otherwise Tables[0] throws and the finally still
        /// closes the connection.
        /// </summary>
        public virtual DataTable GetDataTable(string commandText)
        {
            DbDataAdapter myDataAdapter = null;
            try
            {
                //建立连接
                BuildConnection();
                myDataAdapter = myFactory.CreateDataAdapter();
                //设置Command
                PrepareCommand(commandText);
                myDataAdapter.SelectCommand = myCommand;
                DataSet ds = new DataSet();
                myDataAdapter.Fill(ds);
                DataTable dt = ds.Tables[0];

                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// First result table of a command run with the caller's CommandType.
        /// </summary>
        public virtual DataTable GetDataTable(CommandType commandType, string commandText)
        {
            DbDataAdapter myDataAdapter = null;
            try
            {
                //建立连接
                BuildConnection();
                myDataAdapter = myFactory.CreateDataAdapter();
                //设置Command
                PrepareCommand(commandType, commandText);
                myDataAdapter.SelectCommand = myCommand;
                DataSet ds = new DataSet();
                myDataAdapter.Fill(ds);
                DataTable dt = ds.Tables[0];

                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// First result table for a command with an n×2 name/value array.
        /// </summary>
        public virtual DataTable GetDataTable(CommandType commandType, string commandText, object[,] parameters)
        {
            DbDataAdapter myDataAdapter = null;
            try
            {
                //建立连接
                BuildConnection();
                myDataAdapter = myFactory.CreateDataAdapter();
                //设置Command
                PrepareCommand(commandType, commandText, parameters);
                myDataAdapter.SelectCommand = myCommand;
                DataSet ds = new DataSet();
                myDataAdapter.Fill(ds);
                DataTable dt = ds.Tables[0];

                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// First result table for a command with Parameter structs.
        /// </summary>
        public virtual DataTable GetDataTable(CommandType commandType, string commandText, Parameter[] parameters)
        {
            DbDataAdapter myDataAdapter = null;
            try
            {
                //建立连接
                BuildConnection();
                myDataAdapter = myFactory.CreateDataAdapter();
                //设置Command
                PrepareCommand(commandType, commandText, parameters);
                myDataAdapter.SelectCommand = myCommand;
                DataSet ds = new DataSet();
                myDataAdapter.Fill(ds);
                DataTable dt = ds.Tables[0];

                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// First result table for a command with dictionary parameters.
        /// </summary>
        public virtual DataTable GetDataTable(CommandType commandType, string commandText, Dictionary<string, object> parameters)
        {
            DbDataAdapter myDataAdapter = null;
            try
            {
                //建立连接
                BuildConnection();
                myDataAdapter = myFactory.CreateDataAdapter();
                //设置Command
                PrepareCommand(commandType, commandText, parameters);
                myDataAdapter.SelectCommand = myCommand;
                DataSet ds = new DataSet();
                myDataAdapter.Fill(ds);
                DataTable dt = ds.Tables[0];

                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// Paged: Fill writes only the requested window into its named table, and Tables[0] is that
        /// table. For example, startIndex 0 with recordNumber 50 returns the first 50 rows at most.
        /// </summary>
        public virtual DataTable GetDataTable(CommandType commandType, string commandText, int startIndex, int recordNumber)
        {
            DbDataAdapter myDataAdapter = null;
            try
            {
                //建立连接
                BuildConnection();
                myDataAdapter = myFactory.CreateDataAdapter();
                //设置Command
                PrepareCommand(commandType, commandText);
                myDataAdapter.SelectCommand = myCommand;
                DataSet ds = new DataSet();
                myDataAdapter.Fill(ds, startIndex, recordNumber, "DBHelperTable1");
                DataTable dt = ds.Tables[0];

                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// Paged with an n×2 parameter array; the window is applied after the server returns the
        /// full result.
        /// </summary>
        public virtual DataTable GetDataTable(CommandType commandType, string commandText, object[,] parameters, int startIndex, int recordNumber)
        {
            DbDataAdapter myDataAdapter = null;
            try
            {
                //建立连接
                BuildConnection();
                myDataAdapter = myFactory.CreateDataAdapter();
                //设置Command
                PrepareCommand(commandType, commandText, parameters);
                myDataAdapter.SelectCommand = myCommand;
                DataSet ds = new DataSet();
                myDataAdapter.Fill(ds, startIndex, recordNumber, "DBHelperTable2");
                DataTable dt = ds.Tables[0];

                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// Paged with Parameter structs; the returned table holds at most recordNumber rows.
        /// </summary>
        public virtual DataTable GetDataTable(CommandType commandType, string commandText, Parameter[] parameters, int startIndex, int recordNumber)
        {
            DbDataAdapter myDataAdapter = null;
            try
            {
                //建立连接
                BuildConnection();
                myDataAdapter = myFactory.CreateDataAdapter();
                //设置Command
                PrepareCommand(commandType, commandText, parameters);
                myDataAdapter.SelectCommand = myCommand;
                DataSet ds = new DataSet();
                myDataAdapter.Fill(ds, startIndex, recordNumber, "DBHelperTable3");
                DataTable dt = ds.Tables[0];

                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// The table name passed to Fill does not affect the result here, because the first table
        /// is returned by index.
        /// </summary>
        public virtual DataTable GetDataTable(CommandType commandType, string commandText, Dictionary<string, object> parameters, int startIndex, int recordNumber)
        {
            DbDataAdapter myDataAdapter = null;
            try
            {
                //建立连接
                BuildConnection();
                myDataAdapter = myFactory.CreateDataAdapter();
                //设置Command
                PrepareCommand(commandType, commandText, parameters);
                myDataAdapter.SelectCommand = myCommand;
                DataSet ds = new DataSet();
                myDataAdapter.Fill(ds, startIndex, recordNumber, "DBHelperTable2");
                DataTable dt = ds.Tables[0];

                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// Returns the first column of the first row. The result is null when the query returns no
        /// rows and DBNull.Value when that cell is SQL NULL, so callers must check for both before
        /// casting.
        /// </summary>
        public object ExecuteScalar(string commandText)
        {
            try
            {
                //建立连接
                BuildConnection();
                //设置Command
                PrepareCommand(commandText);

                return myCommand.ExecuteScalar();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// Scalar read with a caller-chosen CommandType, such as a stored procedure that selects
        /// one value.
        /// </summary>
        public object ExecuteScalar(CommandType commandType, string commandText)
        {
            try
            {
                //建立连接
                BuildConnection();
                //设置Command
                PrepareCommand(commandType, commandText);

                return myCommand.ExecuteScalar();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// Scalar read with an n×2 name/value array.
        /// </summary>
        public object ExecuteScalar(CommandType commandType, string commandText, object[,] parameters)
        {
            try
            {
                //建立连接
                BuildConnection();
                //设置Command
                PrepareCommand(commandType, commandText, parameters);

                return myCommand.ExecuteScalar();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// Scalar read with Parameter structs.
        /// </summary>
        public object ExecuteScalar(CommandType commandType, string commandText, Parameter[] parameters)
        {
            try
            {
                //建立连接
                BuildConnection();
                //设置Command
                PrepareCommand(commandType, commandText, parameters);

                return myCommand.ExecuteScalar();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// Scalar read with dictionary parameters; the connection is closed before the value is
        /// returned.
        /// </summary>
        public object ExecuteScalar(CommandType commandType, string commandText, Dictionary<string, object> parameters)
        {
            try
            {
                //建立连接
                BuildConnection();
                //设置Command
                PrepareCommand(commandType, commandText, parameters);

                return myCommand.ExecuteScalar();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
        }

        /// <summary>
        /// Chooses the transactional or plain scalar path, like the ExcuteNonQuery dispatchers.
        /// </summary>
        public object ExecuteScalar(string commandText, bool useTransaction)
        {
            if (useTransaction)
            {
                return ExecuteScalarUseTransaction(commandText);
            }
            return ExecuteScalar(commandText);
        }

        public object ExecuteScalar(CommandType commandType, string commandText, bool useTransaction)
        {
            if (useTransaction)
            {
                return ExecuteScalarUseTransaction(commandType, commandText);
            }
            return ExecuteScalar(commandType, commandText);
        }

        public object ExecuteScalar(CommandType commandType, string commandText, object[,] parameters, bool useTransaction)
        {
            if (useTransaction)
            {
                return ExecuteScalarUseTransaction(commandType, commandText, parameters);
            }
            return ExecuteScalar(commandType, commandText, parameters);
        }

        public object ExecuteScalar(CommandType commandType, string commandText, Parameter[] parameters, bool useTransaction)
        {
            if (useTransaction)
            {
                return ExecuteScalarUseTransaction(commandType, commandText, parameters);
            }
            return ExecuteScalar(commandType, commandText, parameters);
        }

        public object ExecuteScalar(CommandType commandType, string commandText, Dictionary<string, object> parameters, bool useTransaction)
        {
            if (useTransaction)
            {
                return ExecuteScalarUseTransaction(commandType, commandText, parameters);
            }
            return ExecuteScalar(commandType, commandText, parameters);
        }
        #endregion

        #region 事务方法
        /// <summary>
        /// i is declared outside the try because the return follows the finally; the compiler
        /// treats it as assigned because the catch always rethrows. The value is returned only
        /// after Commit and CloseConnection, so a failed commit never hands back a result.
        /// </summary>
        private object ExecuteScalarUseTransaction(string commandText)
        {
            object i;
            try
            {
                //开启连接
                BuildConnection();
                //开启事务
                TransactionHandlerNet1(TransationTypeNet1.Open);
                //设置Command
                PrepareCommand(commandText);
                //执行SQL
                i = myCommand.ExecuteScalar();
                //提交事务
                TransactionHandlerNet1(TransationTypeNet1.Commit);
            }
            catch (Exception ex)
            {
                //回滚事务
                TransactionHandlerNet1(TransationTypeNet1.Rollback);

                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
            return i;
        }

        /// <summary>
        /// Transactional scalar with a caller-chosen CommandType; Rollback runs on any failure from
        /// BuildConnection onwards.
        /// </summary>
        private object ExecuteScalarUseTransaction(CommandType commandType, string commandText)
        {
            object i;
            try
            {
                //开启连接
                BuildConnection();
                //开启事务
                TransactionHandlerNet1(TransationTypeNet1.Open);
                //设置Command
                PrepareCommand(commandType, commandText);
                //执行SQL
                i = myCommand.ExecuteScalar();
                //提交事务
                TransactionHandlerNet1(TransationTypeNet1.Commit);
            }
            catch (Exception ex)
            {
                //回滚事务
                TransactionHandlerNet1(TransationTypeNet1.Rollback);

                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
            return i;
        }

        /// <summary>
        /// Transactional scalar with an n×2 parameter array; the value is read inside the
        /// transaction and returned after the commit.
        /// </summary>
        private object ExecuteScalarUseTransaction(CommandType commandType, string commandText, object[,] parameters)
        {
            object i;
            try
            {
                //开启连接
                BuildConnection();
                //开启事务
                TransactionHandlerNet1(TransationTypeNet1.Open);
                //设置Command
                PrepareCommand(commandType, commandText, parameters);
                //执行SQL
                i = myCommand.ExecuteScalar();
                //提交事务
                TransactionHandlerNet1(TransationTypeNet1.Commit);
            }
            catch (Exception ex)
            {
                //回滚事务
                TransactionHandlerNet1(TransationTypeNet1.Rollback);

                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
            return i;
        }

        /// <summary>
        /// Transactional scalar with Parameter structs, following the same Open, Prepare, Execute,
        /// Commit order.
        /// </summary>
        private object ExecuteScalarUseTransaction(CommandType commandType, string commandText, Parameter[] parameters)
        {
            object i;
            try
            {
                //开启连接
                BuildConnection();
                //开启事务
                TransactionHandlerNet1(TransationTypeNet1.Open);
                //设置Command
                PrepareCommand(commandType, commandText, parameters);
                //执行SQL
                i = myCommand.ExecuteScalar();
                //提交事务
                TransactionHandlerNet1(TransationTypeNet1.Commit);
            }
            catch (Exception ex)
            {
                //回滚事务
                TransactionHandlerNet1(TransationTypeNet1.Rollback);

                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
            return i;
        }

        /// <summary>
        /// Transactional scalar with dictionary parameters; a failed Commit leads to Rollback and
        /// the value is discarded.
        /// </summary>
        private object ExecuteScalarUseTransaction(CommandType commandType, string commandText, Dictionary<string, object> parameters)
        {
            object i;
            try
            {
                //开启连接
                BuildConnection();
                //开启事务
                TransactionHandlerNet1(TransationTypeNet1.Open);
                //设置Command
                PrepareCommand(commandType, commandText, parameters);
                //执行SQL
                i = myCommand.ExecuteScalar();
                //提交事务
                TransactionHandlerNet1(TransationTypeNet1.Commit);
            }
            catch (Exception ex)
            {
                //回滚事务
                TransactionHandlerNet1(TransationTypeNet1.Rollback);

                throw ex;
            }
            finally
            {
                //释放资源
                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                CloseConnection();
            }
            return i;
        }

        #endregion
        #endregion

        #region 枚举和结构声明
        /// <summary>
        /// Values start at 1, so Open=1, Commit=2 and Rollback=3. The default value 0 is no member,
        /// and TransactionHandlerNet1 ignores it.
        /// </summary>
        public enum TransationTypeNet1 : uint
        {
            Open = 1,
            Commit,
            Rollback
        }

        /// <summary>
        /// Open=1 and Complete=2. There is no rollback member, since a TransactionScope rolls back
        /// when it is disposed without Complete.
        /// </summary>
        public enum TransationTypeNet2 : uint
        {
            Open = 1,
            Complete
        }

        /// <summary>
        /// Name/value pair consumed by CreateParameters(Parameter[]). The name goes to
        /// ParameterName unchanged, so any prefix the provider expects, such as "@" for SQL Server,
        /// must be included.
        /// </summary>
        public struct Parameter
        {
            public string parameterName;
            public object parameterValue;

            public Parameter(string name, object value)
            {
                this.parameterName = name;
                this.parameterValue = value;
            }
        }
        #endregion
    }
}
