using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using SolraDex.BAP.Util;
using Xunit;

namespace SqlServer.Tests
{
    // T-SQL forms the modules send as text through the stand-in: sp_executesql inside a batch (045 import
    // rules), procedures created at run time (020 stat auto-fill), INSERT .. EXEC (066), cursors (061, 069),
    // CONVERT styles, the bag import's DDL (015), transactions left by a failed batch, NOT NULL column
    // metadata, SqlBulkCopy (022, 046).
    // Scratch objects are named zz_ss_*.
    public class SqlServerBatchFormTests : IDisposable
    {
        static readonly string Cs = ConfigurationManager.AppSettings["DBConStr"];
        const string G = "5d877897-fd3e-44ac-9096-d3fa9a948ca7";

        public SqlServerBatchFormTests()
        {
            Dispose();
            Run("CREATE TABLE zz_ss_a (A00 uniqueidentifier NOT NULL, ID int NULL, A0201 nvarchar(20) NULL, A0202 int NULL, A0203 datetime NULL, F bit NULL)");
        }

        public void Dispose()
        {
            foreach (var t in new[] { "zz_ss_q", "zz_ss_a", "zz_ss_k", "zz_ss_n", "zz_ss_b" })
                Run("IF OBJECT_ID('" + t + "') IS NOT NULL DROP TABLE " + t);
            Run("if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[zz_ss_p-1]') and OBJECTPROPERTY(id, N'IsProcedure') = 1) drop procedure [dbo].[zz_ss_p-1]");
        }

        static object One(string sql) => SqlHelper.ExecuteScalar(Cs, CommandType.Text, sql);
        static int Run(string sql) => SqlHelper.ExecuteNonQuery(Cs, CommandType.Text, sql);
        static DataTable Q(string sql) => SqlHelper.ExecuteDataset(Cs, CommandType.Text, sql).Tables[0];

        [Fact]
        public void ImportRulesRunSpExecuteSqlInsideTheBatch()
        {
            // ImportNewRule's upsert (single-record table) and append (multi-record table, ID = max + 1), and
            // ImportPerson's delete; '' for an int parameter is 0, as SQL Server converts it
            string upsert = " if exists (select * from zz_ss_a   where   A00='" + G + "')   exec sp_executesql N'update zz_ss_a set   A00=@P0 ,  A0201=@P1 ,  A0202=@P2 ,  F=@P3  where A00=@P0',"
                + "N'@P0  uniqueidentifier ,@P1  nvarchar(20) ,@P2  int ,@P3  bit ', @P0='" + G + "' ,  @P1='{0}' ,  @P2={1} ,  @P3={2} else  exec sp_executesql N' insert into zz_ss_a( A00, A0201, A0202, F) values ( @P0,@P1,@P2,@P3)',"
                + "N'@P0  uniqueidentifier ,@P1  nvarchar(20) ,@P2  int ,@P3  bit ', @P0='" + G + "' ,  @P1='{0}' ,  @P2={1} ,  @P3={2}";
            // ImportPerson runs the rule between trigger switches, in one transaction
            var list = new System.Collections.ArrayList { "ALTER  TABLE  zz_ss_a DISABLE TRIGGER A02_Insert ", string.Format(upsert, "o''k", "''", "'true'"), "ALTER  TABLE  zz_ss_a ENABLE TRIGGER A02_Insert" };
            SolraDex.BAP.Util.DB.DataSource.ExecuteNonQueryLst(ref list);
            Assert.Equal(new object[] { "o'k", 0, true }, Q("SELECT A0201, A0202, F FROM zz_ss_a").Rows[0].ItemArray);
            Run(string.Format(upsert, "新", "7", "''"));
            Assert.Equal(new object[] { "新", 7, false }, Q("SELECT A0201, A0202, F FROM zz_ss_a").Rows[0].ItemArray);
            string append = " exec sp_executesql N' insert into zz_ss_a( ID, A00, A0203) select  case  when max (Id) >0  then max (Id)+1  else  1  end  as id ,@P1,@P2   from zz_ss_a where A00=@P1 ',"
                + "N'@P1  uniqueidentifier ,@P2  datetime ', @P1='" + G + "' , @P2='2024-03-05'";
            Run(append);
            Run(append);
            Assert.Equal(new object[] { 1, 2 }, Q("SELECT ID FROM zz_ss_a WHERE ID IS NOT NULL ORDER BY ID").Rows.Cast<DataRow>().Select(r => r[0]).ToArray());
            Run(" exec sp_executesql N' delete from ZZ_SS_A where a00 =@p1',N'@p1  uniqueidentifier',@p1='" + G + "'");
            Assert.Equal(0, One("SELECT COUNT(*) FROM zz_ss_a"));
        }

        [Fact]
        public void ProcedureCreatedAtRunTimeThenExecuted()
        {
            // CellSql.GenSp's form: drop if there, create with @parameters, a #temp table, DECLARE/IF; then AutoData's execute
            Run("INSERT INTO zz_ss_a (A00, A0201, A0202) VALUES ('" + G + "', 'u1', 1), (NEWID(), 'u1', 2), (NEWID(), 'u2', 3)");
            Run("CREATE PROCEDURE [dbo].[zz_ss_p-1] @uid varchar(36), @min int = 2, @startdate datetime, @total int OUTPUT\r\nAS\r\nBEGIN\r\ndeclare @val int"
                + "\r\nselect A00, A0202 into [#zz_ss_tmp] from zz_ss_a where A0201=@uid"
                + "\r\nselect @val=count(distinct cast(a00 as varchar(36))) from [#zz_ss_tmp] a01 where A0202 >= @min"
                + "\r\nif @val<>0 insert into zz_ss_a(A00, A0201, A0202, A0203) values(NEWID(), 'sum', @val, @startdate)"
                + "\r\nset @total = @val\r\ndrop table [#zz_ss_tmp]\r\nEND");
            Run("execute [dbo].[zz_ss_p-1] 'u1', 1, '2024/1/1 0:00:00', null");
            Assert.Equal(new object[] { 2, new DateTime(2024, 1, 1) }, Q("SELECT A0202, A0203 FROM zz_ss_a WHERE A0201 = 'sum'").Rows[0].ItemArray);
            // by RPC: the default fills @min, the OUTPUT parameter comes back, SELECT @val = .. gives no rows
            var total = new SqlParameter("@total", SqlDbType.Int) { Direction = ParameterDirection.Output };
            var ds = SqlHelper.ExecuteDataset(Cs, CommandType.StoredProcedure, "zz_ss_p-1", new SqlParameter("@uid", "u1"), new SqlParameter("@startdate", DateTime.Now), total);
            Assert.Equal(1, total.Value);
            Assert.Equal(0, ds.Tables.Count);
        }

        [Fact]
        public void UpsertBlocksEndedBySemicolonsBeforeElse()
        {
            // the stat module's update-time upsert: END; then ELSE
            string upsert = @"IF EXISTS ( SELECT  1 FROM    sys.objects WHERE   object_id = OBJECT_ID('dbo.zz_ss_a') AND type = 'U' )
                BEGIN
                    IF NOT EXISTS ( SELECT  * FROM    dbo.zz_ss_a WHERE   A00 = '" + G + @"' )
                        BEGIN
                            INSERT  INTO dbo.zz_ss_a ( A00, A0202 ) VALUES  ( '" + G + @"', 1 );
                        END;
                    ELSE
                        BEGIN
                            UPDATE  dbo.zz_ss_a SET     A0202 = A0202 + 1 WHERE   A00 = '" + G + @"';
                        END;
                END;";
            Run(upsert);
            Run(upsert);
            Assert.Equal(2, One("SELECT A0202 FROM zz_ss_a"));
        }

        [Fact]
        public void CursorLoopOverRowsAsTheInfoPagesRunIt()
        {
            // the cadre info pages' (061, 069) cursor that joins one line per row into a table variable
            Run("INSERT INTO zz_ss_a (A00, A0201, A0202) VALUES (NEWID(), 'a', 1), (NEWID(), 'b', 2)");
            var t = Q(@"DECLARE @INFO NVARCHAR(1000)
                SET @INFO=''
                DECLARE @fenshu NVARCHAR(100)
                DECLARE CUR_A0101 CURSOR FOR
                    SELECT A0201 + ':' + CONVERT(NVARCHAR(10), A0202) AS info FROM dbo.zz_ss_a ORDER BY A0202 DESC
                OPEN CUR_A0101
                FETCH NEXT FROM CUR_A0101 INTO @fenshu
                WHILE @@FETCH_STATUS=0
                BEGIN
                    SET @INFO=@INFO+@fenshu+'<br>'
                FETCH NEXT FROM CUR_A0101 INTO @fenshu
                END
                CLOSE CUR_A0101
                DEALLOCATE CUR_A0101
                DECLARE @tb1 Table ( info NVARCHAR(1000),B00 UNIQUEIDENTIFIER )
                INSERT INTO @tb1 SELECT @INFO,'" + G + @"'
                SELECT info FROM @tb1");
            Assert.Equal("b:2<br>a:1<br>", t.Rows[0][0]);
        }

        [Fact]
        public void InsertExecFillsATempTableFromAProcedure()
        {
            Run("INSERT INTO zz_ss_a (A00, A0201) VALUES ('" + G + "', 'x'), (NEWID(), 'y')");
            Run("CREATE PROCEDURE [zz_ss_p-1] @b00 varchar(36), @type nvarchar(10) AS SELECT A00, A0201 + @type AS t FROM zz_ss_a WHERE A0201 <> 'y' OR @b00 = 'all'");
            var t = Q(@"CREATE TABLE #zz_ss_h(a00 UNIQUEIDENTIFIER ,MarkInfo NVARCHAR(50) )
                     INSERT INTO #zz_ss_h
                            EXEC dbo.[zz_ss_p-1] @b00='one' ,@type='!'
                    SELECT a.MarkInfo, b.A0201 FROM #zz_ss_h a INNER JOIN zz_ss_a b ON b.a00 = a.a00
                     DROP   TABLE   #zz_ss_h ");
            Assert.Equal(new object[] { "x!", "x" }, t.Rows.Cast<DataRow>().Single().ItemArray);
        }

        [Fact]
        public void ConvertStyleAppliesToDatesOnly()
        {
            Run("INSERT INTO zz_ss_a (A00, A0201, A0202, A0203) VALUES ('" + G + "', '1970.01', 12, '2024-03-05 14:07:09')");
            var r = Q("SELECT CONVERT(varchar(10) , A0201, 20) AS a, convert(nvarchar(10), A0202, 10) + '.' AS b, CONVERT(varchar(10), A0203, 120) AS c, "
                + "convert(nvarchar(4), A0203, 120) AS d, convert(nvarchar(19), GETDATE(), 120) AS e FROM zz_ss_a").Rows[0];
            Assert.Equal(new object[] { "1970.01", "12.", "2024-03-05", "2024" }, r.ItemArray.Take(4).ToArray());
            Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd HH"), ((string)r["e"]).Substring(0, 13));
        }

        [Fact]
        public void BagImportDdlRunsInsideTheImportTransaction()
        {
            Run("CREATE TABLE zz_ss_n (NodeID uniqueidentifier NOT NULL PRIMARY KEY)");
            using (var cn = new SqlConnection(Cs))
            {
                cn.Open();
                var tx = cn.BeginTransaction();
                // MessageReceiveIndex.BuildZ_SendQueueTemplate's batch
                new SqlCommand("BEGIN TRANSACTION CreateTempTable if not exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[zz_ss_q]') and OBJECTPROPERTY(id, N'IsUserTable') = 1) begin "
                    + "CREATE TABLE [dbo].[zz_ss_q]([MsgID] [uniqueidentifier] NOT NULL,[MsgOrder] [int] IDENTITY(1,1) NOT NULL,[MsgType] [nvarchar](10) COLLATE Chinese_PRC_CI_AS NOT NULL,"
                    + "[SourceNodeID] [uniqueidentifier] NOT NULL,[EventType] [nvarchar](200) COLLATE Chinese_PRC_CI_AS NOT NULL DEFAULT (''),[MsgText] [ntext] COLLATE Chinese_PRC_CI_AS NOT NULL,"
                    + "[SystemID] [int] NOT NULL DEFAULT ((0)) PRIMARY KEY NONCLUSTERED ([MsgID] ASC)  WITH (IGNORE_DUP_KEY = OFF) ON [PRIMARY]) ON [PRIMARY] TEXTIMAGE_ON [PRIMARY];"
                    + "\tALTER TABLE [dbo].[zz_ss_q]  WITH NOCHECK ADD  CONSTRAINT \t[FK_zz_ss_q_n] FOREIGN KEY([SourceNodeID]) REFERENCES [dbo].[zz_ss_n] ([NodeID]) ON UPDATE CASCADE ON DELETE CASCADE; "
                    + "ALTER TABLE [dbo].[zz_ss_q] CHECK CONSTRAINT [FK_zz_ss_q_n];  end SAVE TRANSACTION CreateTempTable  ROLLBACK TRANSACTION CreateTempTable  COMMIT TRANSACTION", cn, tx).ExecuteNonQuery();
                new SqlCommand("INSERT INTO zz_ss_n VALUES ('" + G + "') INSERT INTO zz_ss_q (MsgID, MsgType, SourceNodeID, MsgText) VALUES (NEWID(), 't', '" + G + "', 'x')", cn, tx).ExecuteNonQuery();
                tx.Commit();
            }
            // 046's column check
            Run("IF NOT EXISTS (SELECT name FROM sys.columns WHERE OBJECT_ID = OBJECT_ID('zz_ss_q') AND name = 'NodeId') ALTER TABLE zz_ss_q ADD NodeId UNIQUEIDENTIFIER");
            Run("IF NOT EXISTS (SELECT name FROM sys.columns WHERE OBJECT_ID = OBJECT_ID('zz_ss_q') AND name = 'NodeId') ALTER TABLE zz_ss_q ADD NodeId UNIQUEIDENTIFIER");
            Assert.Equal(new object[] { 1, "", 0, DBNull.Value }, Q("SELECT MsgOrder, EventType, SystemID, NodeId FROM zz_ss_q").Rows[0].ItemArray);
            Assert.Throws<SqlException>(() => Run("INSERT INTO zz_ss_q (MsgID, MsgType, SourceNodeID, MsgText) VALUES (NEWID(), 't', NEWID(), 'x')"));
            Run("DELETE FROM zz_ss_n");
            Assert.Equal(0, One("SELECT COUNT(*) FROM zz_ss_q"));
        }

        [Fact]
        public void FailedBatchLeavesNoTransactionOnThePooledConnection()
        {
            using (var cn = new SqlConnection(Cs))
            {
                cn.Open();
                Assert.Throws<SqlException>(() => new SqlCommand("BEGIN TRANSACTION INSERT INTO zz_ss_a (A00, A0201) VALUES (NEWID(), 'lost') INSERT INTO zz_ss_none VALUES (1)", cn).ExecuteNonQuery());
            }
            using (var cn = new SqlConnection(Cs))
            {
                cn.Open();   // the same pooled connection, reset; then a client transaction left open after a failure
                var tx = cn.BeginTransaction();
                new SqlCommand("INSERT INTO zz_ss_a (A00, A0201) VALUES (NEWID(), 'lost too')", cn, tx).ExecuteNonQuery();
                Assert.Throws<SqlException>(() => new SqlCommand("INSERT INTO zz_ss_none VALUES (1)", cn, tx).ExecuteNonQuery());
            }
            using (var cn = new SqlConnection(Cs))
            {
                cn.Open();
                new SqlCommand("INSERT INTO zz_ss_a (A00, A0201) VALUES (NEWID(), 'kept')", cn).ExecuteNonQuery();
            }
            SqlConnection.ClearAllPools();
            Assert.Equal("kept", One("SELECT A0201 FROM zz_ss_a"));
        }

        [Fact]
        public void NotNullKeyColumnsGiveTheAdapterItsPrimaryKey()
        {
            Run("CREATE TABLE zz_ss_k (id int IDENTITY(1,1) NOT NULL PRIMARY KEY, flag bit NOT NULL, f float NOT NULL, d datetime NOT NULL, n int NULL)");
            Run("INSERT INTO zz_ss_k (flag, f, d) VALUES (1, 0.5, '2024-01-02')");
            using (var cn = new SqlConnection(Cs))
            {
                var da = new SqlDataAdapter("SELECT * FROM zz_ss_k", cn) { MissingSchemaAction = MissingSchemaAction.AddWithKey };
                var cb = new SqlCommandBuilder(da);
                var t = new DataTable();
                da.Fill(t);
                Assert.Equal(new[] { "id" }, t.PrimaryKey.Select(c => c.ColumnName).ToArray());
                Assert.Equal(new[] { false, false, false, false, true }, t.Columns.Cast<DataColumn>().Select(c => c.AllowDBNull).ToArray());
                Assert.Equal(new object[] { 1, true, 0.5, new DateTime(2024, 1, 2), DBNull.Value }, t.Rows[0].ItemArray);
                Assert.True(t.Columns["id"].AutoIncrement);
                t.Rows.Find(1)["n"] = 5;
                t.Rows.Add(null, false, 1.5, DateTime.Today, 6);
                da.Update(t);
            }
            Assert.Equal(new object[] { 5, 6 }, Q("SELECT n FROM zz_ss_k ORDER BY id").Rows.Cast<DataRow>().Select(r => r[0]).ToArray());
        }

        [Fact]
        public void BulkCopyLoadsTheMappedColumns()
        {
            // LoadFileAction's form: a DataTable of Column1..n mapped by name onto the staging table's columns
            Run("CREATE TABLE zz_ss_b (id int IDENTITY(1,1) PRIMARY KEY, A00 uniqueidentifier NULL, s nvarchar(20) NULL, n int NULL DEFAULT 3, d datetime NULL, m decimal(10,2) NULL, f bit NULL, x ntext NULL)");
            var t = new DataTable();
            foreach (var c in new[] { typeof(Guid), typeof(string), typeof(int), typeof(DateTime), typeof(decimal), typeof(bool), typeof(string) })
                t.Columns.Add("Column" + (t.Columns.Count + 1), c);
            t.Rows.Add(new Guid(G), "党员", 7, new DateTime(2024, 3, 5, 1, 2, 3), 12.5m, true, new string('长', 5000));
            t.Rows.Add(DBNull.Value, "b", DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value);
            using (var cn = new SqlConnection(Cs))
            {
                cn.Open();
                using (var bc = new SqlBulkCopy(cn))
                {
                    bc.DestinationTableName = "zz_ss_b";
                    foreach (var m in new[] { "A00", "s", "n", "d", "m", "f", "x" }) bc.ColumnMappings.Add(new SqlBulkCopyColumnMapping("Column" + (bc.ColumnMappings.Count + 1), m));
                    bc.WriteToServer(t);
                }
            }
            var r = Q("SELECT A00, s, n, d, m, f, x FROM zz_ss_b ORDER BY id");
            Assert.Equal(new object[] { new Guid(G), "党员", 7, new DateTime(2024, 3, 5, 1, 2, 3), 12.5m, true, new string('长', 5000) }, r.Rows[0].ItemArray);
            Assert.Equal(new object[] { DBNull.Value, "b", 3, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value }, r.Rows[1].ItemArray);   // NULL takes the default
        }
    }
}
