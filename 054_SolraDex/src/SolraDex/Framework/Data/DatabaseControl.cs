/*
 * Runs server-level SQL Server administration tasks for one instance. A constructor builds a
 * single SqlHelper connected to the master database, using either Windows or SQL login
 * credentials, and each public method builds its SQL and passes it to that helper. Database names
 * spliced into statement text go through QuoteName, and text inside string literals goes through
 * EscapeLiteral; the other values travel as named parameters. RemoteBackupDatabase chains the most
 * steps: it enables xp_cmdshell, backs up to a local folder, maps a network share, copies the file
 * there and deletes the local copy, then disables xp_cmdshell again in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;

namespace  SolraDex.Framework.Data
{
    /// <summary>
    /// Each instance is bound to one server for its whole life, because the helper is created only
    /// in the constructors and never replaced.
    /// </summary>
    public class DatabaseControl
    {
        /// <summary>
        /// Shared by every method. It is set in both constructors, so it is non-null once
        /// construction succeeds.
        /// </summary>
        private SqlHelper helper = null;
        //指定 SQL SERVER 服务器
        public DatabaseControl(string p_strDbInstance)
        {
            // Connects to master because attach, detach, restore and offline operate on whole
            // databases, and a session must not be using the target database. SSPI logs in as the
            // Windows account of the running process. Connect Timeout is in seconds, so 5000
            // allows a very long wait for the connection.
            string connStr = string.Format(@"Data Source={0};Database=master;Integrated Security=SSPI;Connect Timeout=5000", p_strDbInstance);
            helper = new SqlHelper(connStr, "System.Data.SqlClient");
        }

        public DatabaseControl(string p_strDbInstance,string p_strUserName,string p_strPassword)
        {
            // Same connection as the Windows constructor, but it logs in with a SQL Server login
            // passed as UID and PWD instead of the process account.
            string connStr = string.Format(@"Data Source={0};Database=master;UID={1};PWD={2};Connect Timeout=5000", p_strDbInstance,p_strUserName,p_strPassword);
            helper = new SqlHelper(connStr, "System.Data.SqlClient");
        }

        //所有数据库
        public List<string> GetAllDatabases()
        {

            List<string> list = new List<string>();
            // sysdatabases has one row per database on the instance, system databases included.
            // With no ORDER BY, the list comes back in whatever order the server returns the rows.
            string sql = "select name from dbo.sysdatabases";
            foreach (DataRow dr in helper.GetDataTable(sql).Rows)
            {

                // Each row's name column is copied out as a string, so the result holds only names
                // and never the DataRow objects.
                list.Add(dr["name"].ToString());
            }

            return list;
        }


        //附加数据库
        public void AttacheDatabase(string databaseName, string dbFullName, string logFullName)
        {

            // The keys match the parameter names of sp_attach_db: the database name, the data
            // file, then the log file.
            Dictionary<string, Object> paras = new Dictionary<string, Object>();
            paras.Add("dbname", databaseName);
            paras.Add("filename1", dbFullName);
            paras.Add("filename2", logFullName);

            // Runs as a stored-procedure call, so paths and names are passed as values and never
            // spliced into SQL text.
            helper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_attach_db", paras);
        }

        //分离数据库
        //分离后将对应的数据库设置为单用户模式可进行进行压缩操作
        public void DetatchDatabase(string databaseName)
        {
            Dictionary<string, Object> paras = new Dictionary<string, Object>();

            paras.Add("dbname", databaseName);

            // The database must have no other connections for the detach to succeed. KillProccess
            // or Offline can be used first to clear them.
            helper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_detach_db", paras);

        }


        //备份数据库
        public void BackupDatabase(string databaseName, string fullName)
        {
            // Both the database name and the disk path are variables, which BACKUP DATABASE
            // accepts, so neither value needs quoting or escaping here.
            string sql = "backup database @dbname to disk=@fullName ";


            Dictionary<string, Object> paras = new Dictionary<string, Object>();


            paras.Add("dbname", databaseName);
            paras.Add("fullName", fullName);

            helper.ExecuteNonQuery(CommandType.Text, sql, paras);

        }

        /// <summary>
        /// 目标服务器恢复
        /// </summary>
        /// <param name="logicalDataBaseName">数据库逻辑名字</param>
        /// <param name="dbMDFPath">数据库文件存放的地方</param>
        /// <param name="dbLDFPath">数据库日志文件存放的地方</param>
        /// <param name="databaseName">数据库名字   eg  也即是要还原后的数据库名字</param>
        /// <param name="fullName">备份文件的全路径</param>
        public void RestoreDatabase(string logicalDataBaseName, string dbMDFPath, string dbLDFPath, string databaseName, string fullName)
        {
            // MOVE places each logical file at a new physical path, which is needed when the
            // original paths from the backup do not exist on this server. STATS = 10 reports
            // progress every 10 percent. REPLACE overwrites an existing database of the same name.
            string sql = "restore database  @dbname from disk=@fullName  with move @logicalDBName to @dbMDFPath ,move  @logicalDBLogName to @dbLDFPath,stats = 10, replace";
            Dictionary<string, Object> paras = new Dictionary<string, Object>();

            paras.Add("dbname", databaseName);
            paras.Add("fullName", fullName);
            paras.Add("logicalDBName", logicalDataBaseName);
            paras.Add("dbMDFPath", dbMDFPath);
            // The log's logical name is derived by convention instead of being read from the
            // backup. For example, logicalDataBaseName "Sales" gives "Sales_Log", and the restore
            // works only if the backup's log file really has that logical name.
            paras.Add("logicalDBLogName", logicalDataBaseName + "_Log");
            paras.Add("dbLDFPath", dbLDFPath);

            helper.ExecuteNonQuery(CommandType.Text, sql, paras);


        }

        /// <summary>
        /// 目标服务器恢复
        /// </summary>
        public void RestoreDatabase(string databaseName, string fullName)
        {
            // Without MOVE, the files are restored to the physical paths recorded in the backup.
            // REPLACE lets the restore overwrite an existing database of the same name.
            string sql = "restore database  @dbname from disk=@fullName WITH REPLACE";

            Dictionary<string, Object> paras = new Dictionary<string, Object>();

            paras.Add("dbname", databaseName);
            paras.Add("fullName", fullName);

            helper.ExecuteNonQuery(CommandType.Text, sql, paras);
        }

        //将数据库置为offline
        public void Offline(string databaseName)
        {
            // ALTER DATABASE cannot take a parameter for the name, so the name is bracket-quoted
            // into the text. ROLLBACK IMMEDIATE rolls back open transactions and drops their
            // sessions, so the change does not wait for users to disconnect.
            string sql = string.Format("ALTER DATABASE {0} SET OFFLINE WITH ROLLBACK IMMEDIATE", QuoteName(databaseName));
            helper.ExecuteNonQuery(sql);
        }

        //将数据库置为Online
        public void Online(string databaseName)
        {
            // There is no rollback option here, since an offline database has no sessions to end.
            string sql = string.Format("ALTER DATABASE {0} SET ONLINE", QuoteName(databaseName));
            helper.ExecuteNonQuery(sql);
        }


        /// <summary>
        /// 杀掉对应数据库的连接  
        /// </summary>
        /// <param name="databaseName">对应数据库的名字</param>
        public void KillProccess(string databaseName)
        {
            // The script drops any kill2 procedure already in master, creates it again, then calls
            // it with 'DB=name'. kill2 accepts four forms: a range such as "51-60", a list such as
            // "52,53,54", "DB=name", or a single spid. It issues KILL only for sessions whose spid
            // is above 50, because lower spids are reserved for system sessions. For the DB form,
            // RIGHT(@param2, LEN(@param2) - 3) strips the "DB=" prefix; for example, 'DB=Sales'
            // (length 8) yields the last 5 characters, "Sales". A cursor then walks every process
            // whose current database has that name.
            string sql = @"USE [master]
                            GO
                            IF EXISTS ( SELECT  *
                                        FROM    master.dbo.sysobjects
                                        WHERE   id = OBJECT_ID(N'[kill2]')
                                                AND type IN ( N'P', N'PC' ) ) 
                                DROP PROCEDURE [dbo].[kill2]
                            GO

 
                            USE master
                            go
                            SET concat_null_yields_null OFF 
                            go
                            CREATE PROCEDURE kill2 @param2 VARCHAR(500)
                            AS 
                                DECLARE @param VARCHAR(500)
                                DECLARE @startcount INT
                                DECLARE @killcmd VARCHAR(100)
                                DECLARE @endcount INT
                                DECLARE @spid INT
                                DECLARE @spid2 INT
                                DECLARE @tempvar VARCHAR(100)
                                DECLARE @tempvar2 VARCHAR(100)
                                SET @param = REPLACE(@param2, ' ', '')
                                IF CHARINDEX('-', @param) <> 0 
                                    BEGIN
                                        SELECT  @startcount = CONVERT(INT, SUBSTRING(@param, 1,
                                                                                     CHARINDEX('-', @param)
                                                                                     - 1))
                                        SELECT  @endcount = CONVERT(INT, SUBSTRING(@param,
                                                                                   CHARINDEX('-', @param)
                                                                                   + 1,
                                                                                   ( LEN(@param)
                                                                                     - CHARINDEX('-',
                                                                                          @param) )))
                                        PRINT 'Killing all SPIDs from '
                                            + CONVERT(VARCHAR(100), @startcount) + ' to '
                                            + CONVERT(VARCHAR(100), @endcount)
                                        WHILE @startcount <= @endcount 
                                            BEGIN
                                                SET @spid = ( SELECT    spid
                                                              FROM      master.dbo.sysprocesses
                                                              WHERE     spid = @startcount
                                                                        AND spid > 50
                                                            )
                                                IF @spid = @startcount 
                                                    BEGIN
                                                        PRINT 'Killing '
                                                            + CONVERT(VARCHAR(100), @startcount)
                                                        SET @killcmd = 'Kill '
                                                            + CONVERT(VARCHAR(100), @startcount)
                                                        EXEC(@killcmd)
                                                    END
                                                ELSE 
                                                    BEGIN
                                                        PRINT 'Cannot kill the SPID '
                                                            + CONVERT(VARCHAR(100), @startcount)
                                                            + ' because it does not Exist'
                                                    END
                                                SET @startcount = @startcount + 1
                                            END
 
                                    END
 
                                IF CHARINDEX(',', @param) <> 0 
                                    BEGIN
                                        SET @tempvar = @param 
                                        WHILE CHARINDEX(',', @tempvar) <> 0 
                                            BEGIN
                                                SET @tempvar2 = LEFT(@tempvar,
                                                                     CHARINDEX(',', @tempvar) - 1)
                                                SET @spid = ( SELECT    spid
                                                              FROM      master.dbo.sysprocesses
                                                              WHERE     spid = CONVERT(VARCHAR(100), @tempvar2)
                                                                        AND spid > 50
                                                            )
                                                IF @spid = CONVERT(VARCHAR(100), @tempvar2) 
                                                    BEGIN
                                                        PRINT 'Killing ' + CONVERT(VARCHAR(100), @tempvar2)
                                                        SET @killcmd = 'Kill '
                                                            + CONVERT(VARCHAR(100), @tempvar2)
                                                        EXEC (@killcmd)
  
                                                    END
                                                ELSE 
                                                    BEGIN
                                                        PRINT 'Cannot kill the SPID '
                                                            + CONVERT(VARCHAR(100), @tempvar2)
                                                            + ' because it does not Exist'
                                                    END
                                                SET @tempvar = REPLACE(@tempvar,
                                                                       LEFT(@tempvar,
                                                                            CHARINDEX(',', @tempvar)), '')
                                            END
                                        SET @spid = ( SELECT    spid
                                                      FROM      master.dbo.sysprocesses
                                                      WHERE     spid = CONVERT(VARCHAR(100), @tempvar)
                                                                AND spid > 50
                                                    )
                                        IF @spid = CONVERT(VARCHAR(100), @tempvar) 
                                            BEGIN
                                                PRINT 'Killing ' + CONVERT(VARCHAR(100), @tempvar)
                                                SET @killcmd = 'Kill ' + CONVERT(VARCHAR(100), @tempvar)
                                                EXEC (@killcmd)
  
                                            END
                                        ELSE 
                                            BEGIN
                                                PRINT 'Cannot kill the SPID '
                                                    + CONVERT(VARCHAR(100), @tempvar)
                                                    + ' because it does not Exist'
                                            END
                                    END
 
                                IF CHARINDEX('=', @param2) <> 0 
                                    BEGIN
                                        PRINT 'Killing all the SPIDs that are connected to the database '
                                            + RIGHT(@param2, ( LEN(@param2) - 3 ))
                                        DECLARE dbcursor CURSOR forward_only
                                        FOR
                                            SELECT  SPID
                                            FROM    master.dbo.sysprocesses
                                            WHERE   DB_NAME(dbid) = RIGHT(@param2, ( LEN(@param2) - 3 ))
                                        OPEN dbcursor 
                                        FETCH dbcursor INTO @spid
                                        WHILE @@FETCH_STATUS = 0 
                                            BEGIN
                                                SET @spid2 = ( SELECT   spid
                                                               FROM     master.dbo.sysprocesses
                                                               WHERE    spid = @spid
                                                                        AND spid > 50
                                                             )
                                                IF @spid = @spid2 
                                                    BEGIN
                                                        PRINT 'Killing ' + CONVERT(VARCHAR(100), @spid2)
                                                        SET @killcmd = 'Kill '
                                                            + CONVERT(VARCHAR(100), @spid2)
                                                        EXEC (@killcmd)
  
                                                    END
                                                ELSE 
                                                    BEGIN
                                                        PRINT 'Cannot kill the SPID '
                                                            + CONVERT(VARCHAR(100), @spid2)
                                                            + ' because it does not Exist'
                                                    END
 
                                                FETCH dbcursor INTO @spid
                                            END
                                        CLOSE dbcursor
                                        DEALLOCATE dbcursor
 
                                    END
 
                                IF CHARINDEX('-', @param) = 0
                                    AND CHARINDEX(',', @param) = 0
                                    AND CHARINDEX('=', @param) = 0 
                                    BEGIN
                                        SET @spid = ( SELECT    spid
                                                      FROM      master.dbo.sysprocesses
                                                      WHERE     spid = CONVERT(VARCHAR(100), @param)
                                                                AND spid > 50
                                                    )
                                        IF @spid = CONVERT(VARCHAR(100), @param) 
                                            BEGIN
                                                PRINT 'Killing ' + CONVERT(VARCHAR(100), @param)
                                                SET @killcmd = 'Kill ' + CONVERT(VARCHAR(100), @param)
                                                EXEC (@killcmd)
  
                                            END
                                        ELSE 
                                            BEGIN
                                                PRINT 'Cannot kill the SPID '
                                                    + CONVERT(VARCHAR(100), @param)
                                                    + ' because it does not Exist'
                                            END
 
                                    END
                            go
                            kill2 'DB={0}'";


            // {0} is the only format placeholder in the script, so only the name is inserted.
            // Single quotes are doubled so the name stays inside one T-SQL literal; for example,
            // O'Neil becomes 'DB=O''Neil'.
            sql = string.Format(sql, EscapeLiteral(databaseName));


            // The whole script, including its GO separators, is handed to the helper as a single
            // text command.
            helper.ExecuteNonQuery(sql);
        }

        //　开启xp_cmdshell
        public void OpenXPCmdShell() {
            // xp_cmdshell is an advanced option, so "show advanced options" must be on before it
            // can be changed. RECONFIGURE WITH OVERRIDE applies each change at once. The last pair
            // hides the advanced options again, but xp_cmdshell stays enabled.
            string sql = @"EXEC sp_configure 'show advanced options', 1 
                            RECONFIGURE WITH OVERRIDE 
                            EXEC sp_configure 'xp_cmdshell', 1 
                            RECONFIGURE WITH OVERRIDE 
                            EXEC sp_configure   'show advanced options', 0
                            RECONFIGURE WITH OVERRIDE ";

            helper.ExecuteNonQuery(sql);
        }

        //关闭  关闭 xp_cmdshell
        public void CloseXPCmdShell()
        {
            // Mirrors OpenXPCmdShell: advanced options are shown, xp_cmdshell is set to 0, and
            // then advanced options are hidden again.
            string sql = @"EXEC sp_configure 'show advanced options', 1 
                            RECONFIGURE WITH OVERRIDE 
                            EXEC sp_configure 'xp_cmdshell', 0 
                            RECONFIGURE WITH OVERRIDE 
                            EXEC sp_configure   'show advanced options', 0
                            RECONFIGURE WITH OVERRIDE 
                            ";

            helper.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// The server backs up to its own local disk, then pushes the file to shareFolder with
        /// shell commands that run under the SQL Server service account. The credentials are used
        /// to map the share from the server side.
        /// </summary>
        public void RemoteBackupDatabase(string databaseName,string shareFolder,string backupFileName, string userName, string password, string localMachineAddress)
        {

            // Called before the try block, so if enabling fails, the finally block that disables
            // xp_cmdshell is never reached.
            OpenXPCmdShell();
            try
            {

            // The backup is written to this fixed folder on the database server, not on the
            // machine running this code.
            string backupFolderPath = @"c:\bd\";
            string backupFilePath = backupFolderPath + "\\" + backupFileName;

            // The batch runs in order: create the folder (NO_OUTPUT discards its messages), back
            // up with INIT so any file with the same name is overwritten, map the share with net
            // use, copy the file to the share, then delete the local copy. {3} appears twice, so
            // the same quoted share path is used both for mapping and as the copy target.
            string sql = @"   exec xp_cmdshell 'mkdir {0}', NO_OUTPUT    backup database {1} to disk= '{2}' with init   exec xp_cmdshell 'net use {3} {4} /user:{5}'    exec xp_cmdshell   'copy {6}   {3}'   exec master..xp_cmdshell 'del {6}' ";
            string safeFilePath = EscapeLiteral(backupFilePath);
            string shellFilePath = EscapeLiteral(ShellArgument(backupFilePath));
            sql = string.Format(sql, backupFolderPath, QuoteName(databaseName), safeFilePath, EscapeLiteral(ShellArgument(shareFolder)), EscapeLiteral(ShellArgument(password)), EscapeLiteral(ShellArgument(localMachineAddress + "\\" + userName)), shellFilePath);

            helper.ExecuteNonQuery(CommandType.Text, sql);

            }
            finally
            {
            // Runs whether the batch succeeds or throws, so xp_cmdshell is turned off again after
            // any failure in the backup, net use or copy steps.
            CloseXPCmdShell();
            }
        }


        public void RemoteBackupDatabase(string databaseName, string shareFolder, string userName, string password, string localMachineAddress)
        {
            // Derives a default file name from the database name; for example, "Sales" becomes
            // "remotebackup_Sales.bak".
            RemoteBackupDatabase(databaseName, shareFolder,"remotebackup_" + databaseName + ".bak", userName, password, localMachineAddress);
        }

        private static string QuoteName(string name)
        {
            // Doubling ] keeps the name inside one bracketed identifier; for example, a]b becomes
            // [a]]b]. A null name becomes an empty bracket pair, [].
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }

        private static string EscapeLiteral(string value)
        {
            // Doubling single quotes keeps the value inside one T-SQL string literal. A null value
            // is returned as null, which string.Format writes as an empty string.
            return value == null ? value : value.Replace("'", "''");
        }

        private static string ShellArgument(string value)
        {
            string text = value ?? string.Empty;
            // Quotes and line breaks would end or split the quoted argument on the command line,
            // and a NUL would cut the string short, so these characters are rejected and the
            // method throws instead of altering the value.
            if (text.IndexOfAny(new[] { '"', '\r', '\n', '\0' }) >= 0)
            {
                throw new ArgumentException("Value contains characters that are not allowed in a command argument.");
            }
            // Wrapping the value in double quotes lets paths and passwords that contain spaces
            // pass to the shell as a single argument.
            return "\"" + text + "\"";
        }
    }
}
