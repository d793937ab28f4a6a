using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using MySqlParameter = MySql.Data.MySqlClient.MySqlParameter;
using SolraDex.BAP.Util;
using SolraDex.BAP.Util.DB;
using Xunit;

namespace SqlServer.Tests
{
    // 043's SqlHelper / DataSource (SqlClient through the SQL Server stand-in) and MySqlHelper (MySql.Data
    // straight to MariaDB) on a scratch table t_ss that each test gets new.
    public class SqlServerTests : IDisposable
    {
        static readonly string Cs = ConfigurationManager.AppSettings["DBConStr"];

        public SqlServerTests()
        {
            Run("IF OBJECT_ID('t_ss') IS NOT NULL DROP TABLE t_ss");
            Run("CREATE TABLE [dbo].[t_ss] ([id] int IDENTITY(1,1) PRIMARY KEY, g uniqueidentifier NULL, s nvarchar(50) NULL, n int NULL, d datetime NULL)");
        }

        public void Dispose() { Run("DROP TABLE t_ss"); }

        static DataTable Q(string sql, params SqlParameter[] ps) => DataSource.ExecuteQuery(sql, CommandType.Text, ps);
        static DataRow Row(string sql, params SqlParameter[] ps) => Q(sql, ps).Rows[0];
        static object One(string sql, params SqlParameter[] ps) => SqlHelper.ExecuteScalar(Cs, CommandType.Text, sql, ps);
        static int Run(string sql, params SqlParameter[] ps) => SqlHelper.ExecuteNonQuery(Cs, CommandType.Text, sql, ps);
        static object[] Col(DataTable t) => t.Select().Select(x => x[0]).ToArray();
        static void Fill() => Run("INSERT INTO t_ss (n, s) VALUES (1, 'a'), (2, 'b'), (3, 'c'), (4, 'd'), (5, 'e')");

        [Fact]
        public void NamesLiteralsNullsAndNow()
        {
            Run("INSERT INTO [dbo].[t_ss] ([g], [s], n, d) VALUES (NEWID(), N'中文', NULL, GETDATE())");
            var r = Row("SELECT ISNULL(n, -1) AS n, [s] + '-' + s AS s2, g, DATEDIFF(ss, d, GETDATE()) AS age FROM dbo.t_ss WITH (NOLOCK) WHERE s = N'中文'");
            Assert.Equal(-1, r["n"]);
            Assert.Equal("中文-中文", r["s2"]);
            Assert.IsType<Guid>(r["g"]);
            Assert.InRange((int)r["age"], 0, 60);
            // a uniqueidentifier compares equal to its literal with braces or trailing blanks, as on SQL Server
            string g = r["g"].ToString();
            Assert.Equal(1, One("SELECT COUNT(*) FROM t_ss WHERE g = '{" + g + "}'"));
            Assert.Equal(1, One("SELECT COUNT(*) FROM t_ss WHERE g = '" + g.ToUpper() + "  '"));
        }

        [Fact]
        public void TopInQueriesAndSubqueriesAndRowNumberPaging()
        {
            Fill();
            Assert.Equal(new object[] { 5, 4 }, Col(Q("SELECT TOP 2 n FROM t_ss ORDER BY n DESC")));
            Assert.Equal(new object[] { "a!", "b!" }, Col(Q("SELECT TOP (@k) s + '!' FROM t_ss ORDER BY n", new SqlParameter("@k", 2))));
            Assert.Equal(3, One("SELECT TOP 1 n FROM t_ss WHERE n IN (SELECT TOP 3 n FROM t_ss ORDER BY n DESC) ORDER BY n"));
            Assert.Equal(5, Q("SELECT * FROM (SELECT TOP 100 PERCENT n FROM t_ss ORDER BY n) x").Rows.Count);
            Assert.Equal(new object[] { 4, 3 }, Col(Q("SELECT n FROM (SELECT ROW_NUMBER() OVER (ORDER BY n DESC) AS rn, n FROM t_ss) t WHERE rn BETWEEN 2 AND 3 ORDER BY rn")));
        }

        [Fact]
        public void StringFunctions()
        {
            Run("INSERT INTO t_ss (s) VALUES ('abcdef  ')");
            var r = Row("SELECT LEN(s) AS a, CHARINDEX('cd', s) AS b, SUBSTRING(s, 2, 3) AS c, LEFT(s, 2) + RIGHT(RTRIM(s), 2) AS d, "
                + "STUFF(s, 2, 3, 'X') AS e, REPLICATE('ab', 2) + SPACE(1) + '|' AS f, s + s AS g FROM t_ss");
            Assert.Equal(new object[] { 6, 3, "bcd", "abef", "aXef  ", "abab |", "abcdef  abcdef  " }, r.ItemArray);
        }

        [Fact]
        public void ConvertCastAndDateFunctions()
        {
            Run("INSERT INTO t_ss (s, n, d) VALUES ('42', 7, '2024-03-05 14:07:09')");
            var r = Row("SELECT CONVERT(varchar(10), d, 120) AS a, CONVERT(varchar(19), d, 20) AS b, CONVERT(varchar(8), d, 112) AS c, "
                + "CONVERT(int, s) + 1 AS e, 'n' + CAST(n AS varchar(5)) AS f, CONVERT(datetime, '2024-01-31') AS g, DATEADD(day, 1, d) AS h, "
                + "DATEDIFF(month, '2023-12-31', d) AS i, DATEPART(yy, d) AS j, DATENAME(year, d) AS k FROM t_ss");
            Assert.Equal(new object[] { "2024-03-05", "2024-03-05 14:07:09", "20240305", 43, "n7", new DateTime(2024, 1, 31),
                new DateTime(2024, 3, 6, 14, 7, 9), 3, 2024, "2024" }, r.ItemArray);
        }

        [Fact]
        public void IdentityTempTablesAndJoinedUpdateDelete()
        {
            Fill();
            Assert.Equal(6, Convert.ToInt32(One("INSERT INTO t_ss (n, s) VALUES (6, 'f'); SELECT SCOPE_IDENTITY()")));
            Assert.Equal(7, Convert.ToInt32(One("INSERT INTO t_ss (n, s) VALUES (7, 'g') SELECT @@IDENTITY")));
            using (var cn = new SqlConnection(Cs))
            {
                cn.Open();   // #t lives as long as the connection
                SqlHelper.ExecuteNonQuery(cn, CommandType.Text, "SELECT id, n INTO #t FROM t_ss WITH (NOLOCK) WHERE n <= 2");
                SqlHelper.ExecuteNonQuery(cn, CommandType.Text, "UPDATE t SET s = 'u' + t.s FROM t_ss t INNER JOIN #t ON #t.id = t.id WHERE #t.n = 1");
                SqlHelper.ExecuteNonQuery(cn, CommandType.Text, "DELETE t_ss FROM t_ss INNER JOIN #t x ON x.id = t_ss.id WHERE x.n = 2");
                Assert.Equal(2, SqlHelper.ExecuteScalar(cn, CommandType.Text, "SELECT COUNT(*) FROM #t"));
                SqlHelper.ExecuteNonQuery(cn, CommandType.Text, "DROP TABLE #t");
            }
            Assert.Equal(new object[] { "ua", "c" }, Col(Q("SELECT s FROM t_ss WHERE n <= 3 ORDER BY n")));
        }

        [Fact]
        public void DeclareSetIfExistsWhileBatches()
        {
            const string batch = @"DECLARE @i int, @s nvarchar(20)
SET @i = 0
WHILE @i < 3
BEGIN
  SET @i = @i + 1
  INSERT INTO t_ss (n, s) VALUES (@i, 'w')
END
IF NOT EXISTS (SELECT * FROM t_ss WHERE n = 9)
  INSERT INTO t_ss (n, s) VALUES (9, 'new')
ELSE
BEGIN
  SET @s = 'old'
  UPDATE t_ss SET s = @s WHERE n = 9
END";
            Run(batch);
            Run(batch);
            Assert.Equal(6, One("SELECT COUNT(*) FROM t_ss WHERE n BETWEEN 1 AND 3"));
            Assert.Equal("old", One("SELECT s FROM t_ss WHERE n = 9"));
        }

        [Fact]
        public void ExecAndStoredProcedureWithOutputAndReturnValue()
        {
            Fill();
            DataSource.ExecuteNonQuery("CREATE OR REPLACE PROCEDURE t_ss_p(IN a INT, OUT b INT) BEGIN SET b = a * 2; SELECT s FROM t_ss WHERE n = a; END");
            try
            {
                var o = new SqlParameter("@b", SqlDbType.Int) { Direction = ParameterDirection.Output };
                var rv = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
                var t = SqlHelper.ExecuteDataset(Cs, CommandType.StoredProcedure, "t_ss_p", new SqlParameter("@a", 3), o, rv).Tables[0];
                Assert.Equal("c", t.Rows[0][0]);
                Assert.Equal(6, o.Value);
                Assert.Equal(0, rv.Value);
                var ds = SqlHelper.ExecuteDataset(Cs, CommandType.Text, "DECLARE @x int EXEC dbo.t_ss_p @b = @x OUTPUT, @a = 4 SELECT @x AS x");
                Assert.Equal("d", ds.Tables[0].Rows[0][0]);
                Assert.Equal(8, ds.Tables[1].Rows[0][0]);
            }
            finally { DataSource.ExecuteNonQuery("DROP PROCEDURE t_ss_p"); }
        }

        [Fact]
        public void CatalogueViews()
        {
            Assert.Equal(1, One("SELECT COUNT(*) FROM sysobjects WHERE id = OBJECT_ID('dbo.t_ss') AND xtype = 'U'"));
            Assert.Equal(new object[] { "id", "g", "s", "n", "d" }, Col(Q("SELECT name FROM syscolumns WHERE id = object_id(N'[dbo].[t_ss]') ORDER BY colid")));
            Assert.Equal(5, One("SELECT COUNT(*) FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 't_ss'"));
            Assert.Equal(1, One("SELECT COUNT(*) FROM master..sysdatabases WHERE name = 'enterprise'"));
            Assert.Equal(DBNull.Value, One("SELECT OBJECT_ID('t_ss_none')"));
        }

        [Fact]
        public void ParametersBindByNameWithNullsAndStrings()
        {
            Run("INSERT INTO t_ss (n, s) VALUES (@n, @s)", new SqlParameter("@n", 1), new SqlParameter("@s", "x'y"));
            Run("INSERT INTO t_ss (n, s) VALUES (@n, @s)", new SqlParameter("@s", DBNull.Value), new SqlParameter("@n", 2));
            var t = Q("SELECT @p + s + @p AS a, ISNULL(s, @p) AS b FROM t_ss WHERE n >= @n ORDER BY n", new SqlParameter("@p", "!"), new SqlParameter("@n", 1));
            Assert.Equal(new object[] { "!x'y!", "x'y" }, t.Rows[0].ItemArray);
            Assert.Equal(new object[] { DBNull.Value, "!" }, t.Rows[1].ItemArray);
        }

        [Fact]
        public void EachTypeRoundTrips()
        {
            var types = "int bigint smallint tinyint bit decimal(18,4) float real datetime uniqueidentifier char(4) varchar(20) nvarchar(20) text ntext varbinary(50) image".Split(' ');
            var v = new object[] { 2147483647, 9007199254740993L, (short)-32768, (byte)255, true, 12345678901234.5678m, 1.0 / 3, 0.25f,
                new DateTime(2024, 2, 29, 23, 59, 58, 500), Guid.NewGuid(), "abcd", "varchar", "汉字ñ", new string('t', 5000), "长文本",
                new byte[] { 0, 1, 254, 255 }, new byte[9000] };
            Run("IF OBJECT_ID('t_ss_ty') IS NOT NULL DROP TABLE t_ss_ty");
            Run("CREATE TABLE t_ss_ty (" + string.Join(", ", types.Select((t, k) => "c" + k + " " + t)) + ")");
            try
            {
                foreach (object[] row in new[] { v, new object[v.Length] })
                    Run("INSERT INTO t_ss_ty VALUES (" + string.Join(", ", types.Select((t, k) => "@p" + k)) + ")", types.Select((t, k) => new SqlParameter("@p" + k,
                        (SqlDbType)Enum.Parse(typeof(SqlDbType), t.Split('(')[0], true)) { Value = row[k] ?? DBNull.Value, Precision = 18, Scale = 4 }).ToArray());
                var t2 = Q("SELECT * FROM t_ss_ty ORDER BY c0 DESC");
                Assert.Equal(v, t2.Rows[0].ItemArray);
                Assert.All(t2.Rows[1].ItemArray, x => Assert.Equal(DBNull.Value, x));
            }
            finally { Run("DROP TABLE t_ss_ty"); }
        }

        [Fact]
        public void TransactionsCommitAndRollBack()
        {
            using (var cn = new SqlConnection(Cs))
            {
                cn.Open();
                var tx = cn.BeginTransaction();
                SqlHelper.ExecuteNonQuery(tx, CommandType.Text, "INSERT INTO t_ss (n) VALUES (1)");
                tx.Commit();
                tx = cn.BeginTransaction();
                Assert.Equal(1, SqlHelper.ExecuteNonQuery(tx, CommandType.Text, "INSERT INTO t_ss (n) VALUES (2)"));
                Assert.Equal(2, SqlHelper.ExecuteScalar(tx, CommandType.Text, "SELECT COUNT(*) FROM t_ss"));
                tx.Rollback();
            }
            var list = new ArrayList { "INSERT INTO t_ss (n) VALUES (3)", "INSERT INTO t_ss_none (n) VALUES (4)" };
            Assert.Throws<SqlException>(() => DataSource.ExecuteNonQueryLst(ref list));
            list.RemoveAt(1);
            DataSource.ExecuteNonQueryLst(ref list);
            Assert.Equal(new object[] { 1, 3 }, Col(Q("SELECT n FROM t_ss ORDER BY n")));
        }

        [Fact]
        public void MariaDbErrorSurfacesAsSqlException()
        {
            Assert.Equal(2, Run("INSERT INTO t_ss (id, n) VALUES (1, 1), (2, 2)"));
            var e = Assert.Throws<SqlException>(() => Run("UPDATE t_ss SET n = 0 WHERE id = 2; INSERT INTO t_ss (id) VALUES (1)"));
            Assert.Equal(2627, e.Number);
            Assert.Contains("Duplicate entry '1'", e.Message);
            Assert.Equal(208, Assert.Throws<SqlException>(() => One("SELECT * FROM t_ss_none")).Number);
        }

        [Fact]
        public void RowWrittenThroughOnePathReadsThroughTheOther()
        {
            Guid g1 = Guid.NewGuid(), g2 = Guid.NewGuid();
            var d = new DateTime(2024, 5, 6, 7, 8, 9);
            Run("INSERT INTO t_ss (g, s, n, d) VALUES (@g, @s, 1, @d)", new SqlParameter("@g", g1), new SqlParameter("@s", "经SqlClient"), new SqlParameter("@d", d));
            var my = DataSource.ExecuteQuery("SELECT [g], s, n, d FROM dbo.t_ss WHERE n = 1").Rows[0];
            Assert.Equal(new object[] { g1, "经SqlClient", 1, d }, my.ItemArray);
            MySqlHelper.ExecuteDataset("INSERT INTO t_ss (g, s, n, d) VALUES (@g, @s, 2, @d)", new MySqlParameter("@g", g2.ToString()), new MySqlParameter("@s", "经MySql"), new MySqlParameter("@d", d));
            Assert.Equal(new object[] { g2, "经MySql", 2, d }, Row("SELECT g, s, n, d FROM t_ss WHERE n = 2").ItemArray);
        }
    }
}
