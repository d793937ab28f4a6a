using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using SolraDex.BAP.Util;
using Xunit;

namespace SqlServer.Tests
{
    // What some jobs send, as SQL Server takes it: a batch naming a procedure as its first word (008
    // Organ.changeType), MySQL procedure text (061 RMBWeiHuAction's fallback batch), a procedure that leaves T-SQL
    // to run (gbxxgl's GBXXGL_GoAbroad*), the report module's backups (069 BackUp*, Restore). Scratch objects: zz_ss4_*.
    public class SqlServerJobFormTests : IDisposable
    {
        static readonly string Cs = ConfigurationManager.AppSettings["DBConStr"];

        public SqlServerJobFormTests() { Dispose(); }

        public void Dispose()
        {
            Run("IF OBJECT_ID('zz_ss4_t') IS NOT NULL DROP TABLE zz_ss4_t");
            foreach (var p in new[] { "zz_ss4_p", "zz_ss4_q" })
                Run("if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[" + p + "]') and OBJECTPROPERTY(id, N'IsProcedure') = 1) drop procedure [dbo].[" + p + "]");
            if (One("select count(*) from sysdatabases where name = 'zz_ss4_db'").ToString() != "0") Run("EXEC sp_detach_db @dbname = 'zz_ss4_db'");
        }

        static object One(string sql, params SqlParameter[] ps) => SqlHelper.ExecuteScalar(Cs, CommandType.Text, sql, ps);
        static int Run(string sql, params SqlParameter[] ps) => SqlHelper.ExecuteNonQuery(Cs, CommandType.Text, sql, ps);

        [Fact]
        public void BatchNamingAProcedureFirstRunsIt()
        {
            Run("CREATE TABLE zz_ss4_t (s nvarchar(20) NULL)");
            Run("CREATE PROCEDURE zz_ss4_p @d00 nvarchar(20) AS INSERT INTO zz_ss4_t VALUES (@d00)");
            Run("  zz_ss4_p @d00='a'");
            Run("  dbo.zz_ss4_p @D00 ='b'");
            Assert.Equal(2L, Convert.ToInt64(One("SELECT COUNT(*) FROM zz_ss4_t WHERE s IN ('a', 'b')")));
        }

        [Fact]
        public void MySqlProcedureTextIsRefusedWholeAsSqlServerRefusesIt()
        {
            // RMBWeiHuAction's batch when MariaDB refused it: nothing of it runs, not even the DROP ahead of the CREATE
            Run("CREATE PROCEDURE zz_ss4_q AS SELECT 1");
            var e = Assert.Throws<SqlException>(() => Run(" DROP PROCEDURE IF EXISTS zz_ss4_q;   \r\n CREATE PROCEDURE zz_ss4_q() BEGIN \r\n declare num int;\r\n"
                + " select count(*) into num from a39 where a00 = 'x';\r\n if(num=0)\r\n Then\r\n insert into a39 (a00,A3909,A3911) values ('x',''5'',''3'') ;\r\n"
                + " end if;\r\n END  ;  \r\n CALL zz_ss4_q(); ;\nUPDATE A01 SET A0101 = 'y' WHERE 1 = 0"));
            Assert.Contains("Incorrect syntax", e.Message);
            Assert.Equal("1", One("select count(*) from sysobjects where name = 'zz_ss4_q'").ToString());
        }

        [Fact]
        public void ProcedureLeavingTSqlInTsqlVariableGivesItsRows()
        {
            Run("CREATE TABLE zz_ss4_t (s nvarchar(20) NULL)");
            Run("INSERT INTO zz_ss4_t VALUES ('a'), (NULL)");
            Run("CREATE PROCEDURE zz_ss4_p @sql nvarchar(max), @n int AS SET @__tsql = 'select top ' + CAST(@n AS varchar(10)) + ' s from (' + @sql + ') x order by s'");
            using (var con = new SqlConnection(Cs))
            using (var cmd = new SqlCommand("zz_ss4_p", con) { CommandType = CommandType.StoredProcedure })
            {
                cmd.Parameters.AddWithValue("@sql", "select isnull(s, '-') + '!' as s from dbo.zz_ss4_t");
                cmd.Parameters.AddWithValue("@n", 5);
                var t = new DataTable();
                new SqlDataAdapter(cmd).Fill(t);
                Assert.Equal(new[] { "-!", "a!" }, new[] { t.Rows[0][0], t.Rows[1][0] });
            }
        }

        [Fact]
        public void BackupIsRestoredOverLaterChangesAndItsFileDeleted()
        {
            string dir = Path.Combine(Path.GetTempPath(), "zz_ss4_" + Guid.NewGuid().ToString("N")), file = dir + "\\zz_ss4_db_1.bak";
            Directory.CreateDirectory(dir);
            try
            {
                Run("EXEC sp_attach_db @dbname = 'zz_ss4_db', @filename1 = @p, @filename2 = ''", new SqlParameter("@p", dir + "/zz_ss4_db.mdf"));
                string db = "server=127.0.0.1;Initial Catalog=zz_ss4_db;uid=enterprise;pwd=enterprise";
                SqlHelper.ExecuteNonQuery(db, CommandType.Text, "CREATE TABLE t (id int NOT NULL PRIMARY KEY, s nvarchar(20) NULL)");
                SqlHelper.ExecuteNonQuery(db, CommandType.Text, "INSERT INTO t VALUES (1, N'备份前')");
                Run("backup database zz_ss4_db to disk= '" + file + "'");
                SqlHelper.ExecuteNonQuery(db, CommandType.Text, "UPDATE t SET s = 'after'; INSERT INTO t VALUES (2, 'new'); CREATE TABLE u (n int NULL)");
                Run("RESTORE DATABASE @dbName FROM DISK = @disk", new SqlParameter("@dbName", "zz_ss4_db"), new SqlParameter("@disk", file));
                Assert.Equal("备份前", SqlHelper.ExecuteScalar(db, CommandType.Text, "SELECT s FROM t WHERE id = 1"));
                Assert.Equal("1", SqlHelper.ExecuteScalar(db, CommandType.Text, "SELECT COUNT(*) FROM t").ToString());
                Assert.Throws<SqlException>(() => SqlHelper.ExecuteScalar(db, CommandType.Text, "SELECT COUNT(*) FROM u"));
                Assert.Throws<SqlException>(() => Run("RESTORE DATABASE zz_ss4_db FROM DISK = '" + dir + "/none.bak'"));
                Run("Exec xp_cmdshell @cmd", new SqlParameter("@cmd", "del \"" + file + "\""));
                Assert.False(File.Exists(dir + "/zz_ss4_db_1.bak"));
            }
            finally { Dispose(); Directory.Delete(dir, true); }
        }
    }
}
