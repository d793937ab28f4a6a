using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using SolraDex.BAP.Util;
using Xunit;

namespace SqlServer.Tests
{
    // More T-SQL forms the modules send: recursive CTEs (020 catalogue copy), ISNULL(MAX(id),'0')+1 (061),
    // MariaDB reserved words as names (005, 022), procedure return status (061, 022), EXEC(@sql) (061 position
    // configuration), CHARINDEX and SUBSTRING from 0 (061 GBStatCheckAction, CompareWHTreeAction), int / int (061 zswzzbgzm5nlist), accumulating
    // SELECT @s = @s + x in EXEC'd text (061 position configuration), EXEC(@sql) in a procedure (054 kill2),
    // SYNPerson_wh (061/046 ThreadWork).
    // Scratch objects are named zz_ss2_* and zz_ss3_*.
    public class SqlServerMoreFormTests : IDisposable
    {
        static readonly string Cs = ConfigurationManager.AppSettings["DBConStr"];
        const string G = "5d877897-fd3e-44ac-9096-d3fa9a948ca7";

        public SqlServerMoreFormTests() { Dispose(); }

        public void Dispose()
        {
            foreach (var t in new[] { "zz_ss2_t", "zz_ss2_u", "zz_ss2_l", "zz_ss3_t" })
                Run("IF OBJECT_ID('" + t + "') IS NOT NULL DROP TABLE " + t);
            Run("if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[zz_ss2_p]') and OBJECTPROPERTY(id, N'IsProcedure') = 1) drop procedure [dbo].[zz_ss2_p]");
            Run("if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[zz_ss3_k]') and OBJECTPROPERTY(id, N'IsProcedure') = 1) drop procedure [dbo].[zz_ss3_k]");
            Run("DELETE FROM A01_Function WHERE A00 = '" + P + "'; DELETE FROM A01 WHERE A00 = '" + P + "'");
        }

        const string P = "0f3a7c55-3b1e-4d6a-9c2b-7a5e1d2c3b01";   // the person of the SYNPerson_wh test

        static object One(string sql) => SqlHelper.ExecuteScalar(Cs, CommandType.Text, sql);
        static int Run(string sql) => SqlHelper.ExecuteNonQuery(Cs, CommandType.Text, sql);
        static DataTable Q(string sql) => SqlHelper.ExecuteDataset(Cs, CommandType.Text, sql).Tables[0];
        static object[] Col(DataTable t) => t.Rows.Cast<DataRow>().Select(r => r[0]).ToArray();

        [Fact]
        public void SelfReferencingCteWalksTheChain()
        {
            // CopyCatalogAction: templates copied period after period, followed back from the newest
            Run("CREATE TABLE zz_ss2_t (tid int NOT NULL, lastTid int NULL, cid nvarchar(10) NULL, lastCid nvarchar(10) NULL, gid int NULL, lastGid int NULL)");
            Run("INSERT INTO zz_ss2_t VALUES (3, 2, 'c3', 'c2', 30, 20), (2, 1, 'c2', 'c1', 20, 10), (9, 8, 'x', 'y', 90, 80)");
            var t = Q(@"declare @level int  set @level=0;
                                with uint as
                                (
                                    SELECT DISTINCT tid AS newtid ,lastTid AS tid,cid, lastCid,Gid,lastGid,@level AS lev FROM dbo.zz_ss2_t where Cid='c3'
                                    union all SELECT  E.tid AS newtid,E.lastTid  AS tid,e.cid,e.lastCid,e.Gid,e.lastGid,lev+1 as lev from zz_ss2_t E inner join uint on E.Tid=uint.tid 
                                )

                                SELECT DISTINCT tid ,newtid FROM   uint 
                                union 
                                SELECT DISTINCT lastgid AS tid  , gid AS newtid FROM   uint 
                                ORDER BY tid");
            Assert.Equal(new object[] { 1, 2, 10, 20 }, Col(t));
            // SetInit: the CTE ahead of an INSERT .. SELECT
            Run("CREATE TABLE zz_ss2_u (n int NULL)");
            Run(@" declare @level int  set @level=0;
                        with uint as
                        (
	                        select tid ,lastTid,@level as lev from zz_ss2_t where lastTid='1'
	                        union all select E.tid,E.lastTid,@level+1 as lev from zz_ss2_t E inner join uint on E.lastTid=uint.tid
                        )
                    INSERT INTO zz_ss2_u (n)
                    SELECT tid FROM  (SELECT DISTINCT lastTid AS tid FROM uint UNION SELECT DISTINCT tid FROM uint) units ");
            Assert.Equal(new object[] { 1, 2, 3 }, Col(Q("SELECT n FROM zz_ss2_u ORDER BY n")));
        }

        [Fact]
        public void OverOrdersByTheColumnNotTheSelectListsAliasOfThatName()
        {
            // DanweiPaixuByGuikouAction: row_number() over (order by inpfrq) .. as inpfrq numbers units by their stored order
            var t = Q("select b00, row_number() over (order by inpfrq)-1 as inpfrq from (select 'a' as b00, 3 as inpfrq union all select 'b', 1) t order by inpfrq");
            Assert.Equal(new object[] { "b", "a" }, Col(t));
        }

        [Fact]
        public void IsNullOfMaxPlusOneCountsUp()
        {
            // NianQingGanBuAction: the next ID of a person's rows; ISNULL takes its first argument's type
            Run("CREATE TABLE zz_ss2_t (A00 uniqueidentifier NULL, ID int NULL, s nvarchar(10) NULL)");
            for (int i = 0; i < 3; i++)
                Run("insert into dbo.zz_ss2_t( A00 ,ID, s) select '" + G + "',(select isnull(max(id),'0')+1 from dbo.zz_ss2_t where A00='" + G + "'),'x';");
            Assert.Equal(new object[] { 1, 2, 3 }, Col(Q("SELECT ID FROM zz_ss2_t ORDER BY ID")));
            Assert.Equal("x1", One("SELECT TOP 1 isnull(s, '') + '1' FROM zz_ss2_t"));
        }

        [Fact]
        public void MariaDbReservedWordServesAsAColumnName()
        {
            // InfoQueryResultAction / QueryResultAction read a role's row limit; code sent in MySQL form keeps its LIMIT
            Run("CREATE TABLE zz_ss2_l (templateid nvarchar(36) NULL, [Limit] nvarchar(50) NULL)");
            Run("INSERT INTO zz_ss2_l (templateid, Limit) VALUES ('t1', 'a = 1'), ('t2', 'b')");
            Assert.Equal("a = 1", One("select Limit  from zz_ss2_l where templateid ='t1'"));
            Assert.Equal("b", One("select Limit from zz_ss2_l order by templateid desc limit 0,1;"));
        }

        [Fact]
        public void LikeWithACharacterClassMatchesAsSqlServerDoes()
        {
            // AddBJ108Action numbers a new code after the highest one that starts with no letter
            Run("CREATE TABLE zz_ss2_l (templateid nvarchar(36) NULL, [Limit] nvarchar(50) NULL)");
            Run("INSERT INTO zz_ss2_l (templateid) VALUES ('01'), ('07'), ('a9'), ('1.5')");
            Assert.Equal("07", One("SELECT MAX(templateid) FROM zz_ss2_l where templateid like '[^a-z]%' and templateid not like '_.[0-9]'"));
        }

        [Fact]
        public void ProcedureReturnStatusReachesTheCaller()
        {
            // T-SQL RETURN n in a procedure made through the stand-in; ImportRMPersonAction's RPC with a ReturnValue parameter
            Run("CREATE TABLE zz_ss2_t (name nvarchar(20) NULL)");
            Run("CREATE PROCEDURE [dbo].[zz_ss2_p] @name nvarchar(20) AS BEGIN IF EXISTS (SELECT * FROM zz_ss2_t WHERE name = @name) RETURN 200 INSERT INTO zz_ss2_t VALUES (@name) END");
            Func<string, int> call = name =>
            {
                var rv = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
                SqlHelper.ExecuteNonQuery(Cs, CommandType.StoredProcedure, name, new SqlParameter("@name", "n"), rv);
                return (int)rv.Value;
            };
            Assert.Equal(0, call("[dbo].[zz_ss2_p]"));
            Assert.Equal(200, call("[dbo].[zz_ss2_p]"));
            Assert.Equal(200, One("DECLARE @r int EXEC @r = zz_ss2_p 'n' SELECT @r"));
            // a MariaDB procedure (db/schema) gives its status in @__return
            using (var my = new MySql.Data.MySqlClient.MySqlConnection(Cs + ";AllowUserVariables=true"))
            {
                my.Open();
                new MySql.Data.MySqlClient.MySqlCommand("CREATE OR REPLACE PROCEDURE zz_ss2_p(IN name VARCHAR(20)) BEGIN IF name = 'n' THEN SET @__return = 200; END IF; END", my).ExecuteNonQuery();
            }
            Assert.Equal(200, call("zz_ss2_p "));   // ThreadWork's name, with a trailing blank
        }

        [Fact]
        public void ExecOfAStringBuiltInTheBatch()
        {
            // configPositionsMainAction: a stored condition, its $B00 filled in, run with EXEC into a #temp table
            Run("CREATE TABLE zz_ss2_t (recordid nvarchar(10) NULL, cond nvarchar(2000) NULL)");
            Run("INSERT INTO zz_ss2_t VALUES ('r1', N' DECLARE @count int; SELECT @count = COUNT(*) FROM zz_ss2_t WHERE recordid <> ''$B00''; insert into #zz_ss2_c select @count')");
            var t = Q(@"DECLARE @cond NVARCHAR(2000)
                    declare @B00 NVARCHAR(50)
                    set @B00 = 'x''y'
                    SELECT @cond=cond FROM dbo.zz_ss2_t WHERE recordid = 'r1'
                    IF(ISNULL(@cond,'')<>'')
                    BEGIN
                        CREATE TABLE #zz_ss2_c ( pcount int )
                        SET @cond=REPLACE(@cond,'$B00',REPLACE(@B00,'''',''''''))
                        EXEC (@cond)
                        SET @cond = N'insert into #zz_ss2_c select @n'
                        exec sp_executesql @cond, N'@n int', @n = 5
                    END
                    select pcount from #zz_ss2_c");
            Assert.Equal(new object[] { 1, 5 }, Col(t));
        }

        [Fact]
        public void CharIndexAndSubstringFromZeroStartAtTheFirstCharacter()
        {
            // GBStatCheckAction: the cadre and civil-servant catalogues; ExcelImportAction: the text before a blank
            Run("CREATE TABLE zz_ss3_t (name nvarchar(50) NULL)");
            Run("INSERT INTO zz_ss3_t VALUES (N'干部统计'), (N'公务员统计'), (N'其他 表')");
            Assert.Equal(new object[] { 1, 2 }, Col(Q("select (case when charindex('干部',name,0)<>0 then 1 when charindex('公务员',name,0)<>0 then 2 else 4 end) as ctype from zz_ss3_t where (charindex('干部',name,0)<>0 or charindex('公务员',name,0)<>0) order by ctype")));
            Assert.Equal("其他 ", One("select left(name,charindex(' ',name,0)) from zz_ss3_t where name like N'其他%'"));
            // CompareWHTreeAction: the number before '、' of a document number
            Assert.Equal(12, One("select convert(int,substring(whcode,0,charindex('、',whcode,0))) from (select N'12、13' as whcode) t"));
        }

        [Fact]
        public void IntegerDivisionDropsTheFraction()
        {
            // GBFXReport_zswzzbgzm5nlistAction: whole years in office from months; decimals still divide exactly
            Run("CREATE TABLE zz_ss3_t (d datetime NULL, n int NULL, m decimal(10,2) NULL)");
            Run("INSERT INTO zz_ss3_t VALUES (DATEADD(month, -223, GETDATE()), 7, 7)");
            var r = Q("select datediff(month,d,getdate())/12 AS RBNX, n/2 AS a, m/2 AS b, n/2.0 AS c from zz_ss3_t where datediff(month,d,getdate())/12>5").Rows[0];
            Assert.Equal(18, Convert.ToInt32(r["RBNX"]));
            Assert.Equal(3, Convert.ToInt32(r["a"]));
            Assert.Equal(3.5m, Convert.ToDecimal(r["b"]));
            Assert.Equal(3.5m, Convert.ToDecimal(r["c"]));
        }

        [Fact]
        public void AccumulatingVariableSelectSendsNoRows()
        {
            // Calculat_PersontionPersons: the stored person condition, run with EXEC, appends names to @renyuan;
            // the batch's only result is its final select
            Run("CREATE TABLE zz_ss3_t (recordid nvarchar(10) NULL, nm nvarchar(20) NULL, o int NULL, cond nvarchar(2000) NULL)");
            Run("INSERT INTO zz_ss3_t VALUES ('p', N'乙', 2, NULL), ('p', N'甲', 1, NULL), ('r1', NULL, 0, N'DECLARE @renyuan NVARCHAR(2000);SET @renyuan=''''; SELECT @renyuan=@renyuan+nm+''<br>'' FROM zz_ss3_t WHERE recordid=''p'' ORDER BY o INSERT INTO #zz_ss3_r VALUES(@renyuan)')");
            var ds = SqlHelper.ExecuteDataset(Cs, CommandType.Text, @"DECLARE @cond NVARCHAR(2000)
                    DECLARE @names NVARCHAR(2000)
                    SET @names=''
                    CREATE TABLE #zz_ss3_r (renyuan nvarchar(2000))
                    SELECT @cond=cond FROM dbo.zz_ss3_t WHERE recordid = 'r1'
                    SELECT @names=@names+nm+',' FROM zz_ss3_t WHERE recordid='p' ORDER BY o DESC
                    EXEC (@cond)
                    select @names, (SELECT renyuan FROM #zz_ss3_r)");
            Assert.Single(ds.Tables);
            Assert.Equal(new object[] { "乙,甲,", "甲<br>乙<br>" }, ds.Tables[0].Rows[0].ItemArray);
        }

        [Fact]
        public void ExecOfAStringInAProcedureRunsIt()
        {
            // kill2: a session's connection ended by EXEC('Kill ' + spid) inside the procedure
            Run(@"CREATE PROCEDURE zz_ss3_k @spid INT
                    AS
                        DECLARE @killcmd VARCHAR(100)
                        SET @killcmd = 'Kill ' + CONVERT(VARCHAR(100), @spid)
                        EXEC(@killcmd)");
            using (var victim = new SqlConnection(Cs + ";Pooling=false"))
            {
                victim.Open();
                var spid = new SqlCommand("SELECT @@SPID", victim).ExecuteScalar();
                Assert.Equal(1, One("SELECT COUNT(*) FROM master.dbo.sysprocesses WHERE spid = " + spid));
                SqlHelper.ExecuteNonQuery(Cs, CommandType.StoredProcedure, "zz_ss3_k", new SqlParameter("@spid", spid));
                Assert.ThrowsAny<Exception>(() => new SqlCommand("SELECT 1", victim).ExecuteScalar());
            }
        }

        [Fact]
        public void SynPersonWhBringsTheDerivedRowUpToDate()
        {
            // ThreadWork after a batch edit: "SYNPerson_wh " with @A00
            Run("INSERT INTO A01 (A00, A0101, A01_Order, A0107) VALUES ('" + P + "', N'测试人', 7, '1980-05-01')");
            SqlHelper.ExecuteNonQuery(Cs, CommandType.StoredProcedure, "SYNPerson_wh ", new SqlParameter("@A00", P));
            Assert.Equal("测试人", One("SELECT A01_A0101 FROM A01_Function WHERE A00 = '" + P + "'"));
        }
    }
}
