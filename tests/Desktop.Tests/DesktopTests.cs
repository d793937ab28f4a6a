using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace Desktop.Tests
{
    /// <summary>The stand-in's master database (attach/detach, sysdatabases) and a scratch folder per test.</summary>
    static class Env
    {
        public const string Master = "server=127.0.0.1;Initial Catalog=master;uid=enterprise;pwd=enterprise";

        public static object Scalar(string sql, params object[] values)
        {
            using (var cn = new SqlConnection(Master))
            {
                var cmd = new SqlCommand(sql, cn);
                for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
                cn.Open();
                return cmd.ExecuteScalar();
            }
        }

        public static void Detach(string db)
        {
            if (Scalar("select count(*) from sysdatabases where name=@p0", db).ToString() != "0")
                Scalar("EXEC sp_detach_db @dbname=@p0", db);
        }

        public static string Folder()
        {
            string d = Path.Combine(Path.GetTempPath(), "desktop-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(d);
            return d;
        }

        public static string Bin => Path.GetDirectoryName(typeof(Env).Assembly.Location);
    }

    // 017 AttachDb, the program itself under Xvfb: attach from the install path given as argument, then
    // again, which detaches the attached database and backs its files up first.
    public class AttachDbTests
    {
        static void Run(string exeDir, string installPath)
        {
            var p = Process.Start(new ProcessStartInfo("xvfb-run", "-a timeout 80 mono AttachDb.exe " + installPath)
            { WorkingDirectory = exeDir, UseShellExecute = false });
            bool done = p.WaitForExit(90000);
            if (!done) p.Kill();
            Assert.True(done, "AttachDb did not close itself (a message box is open)");
        }

        [Fact]
        public void AttachesThenBacksUpAndAttachesAgain()
        {
            const string db = "DeskAttachT";
            string exeDir = Env.Folder(), install = Env.Folder();
            try
            {
                foreach (var f in new[] { "AttachDb.exe", "AttachDb.exe.config" })
                    File.Copy(Path.Combine(Env.Bin, f), Path.Combine(exeDir, f));
                Directory.CreateDirectory(Path.Combine(exeDir, "dbname"));
                File.WriteAllText(Path.Combine(exeDir, "dbname", "DbName.txt"), db + "\r\n");
                File.WriteAllText(Path.Combine(exeDir, db + "_data.mdf"), "data v1");
                File.WriteAllText(Path.Combine(exeDir, db + "_log.ldf"), "log v1");

                Run(exeDir, install);
                string mdf = Path.Combine(install, "DB\\" + db + "_data.mdf");
                Assert.Equal(mdf, Env.Scalar("SELECT filename FROM sysdatabases WHERE name=@p0", db));
                Assert.Equal("data v1", File.ReadAllText(Path.Combine(install, "DB", db + "_data.mdf")));

                File.WriteAllText(Path.Combine(exeDir, db + "_data.mdf"), "data v2");
                Run(exeDir, install);
                Assert.Equal("data v1", File.ReadAllText(Path.Combine(install, "backUpDataBase", "database", db + "_data.mdf")));
                Assert.True(File.Exists(Path.Combine(install, "backUpDataBase", "database", db + "_log.ldf")));
                Assert.Equal("data v2", File.ReadAllText(Path.Combine(install, "DB", db + "_data.mdf")));
                Assert.Equal(mdf, Env.Scalar("SELECT filename FROM sysdatabases WHERE name=@p0", db));
            }
            finally { Env.Detach(db); Directory.Delete(exeDir, true); Directory.Delete(install, true); }
        }

        [Fact]
        public void FailedBackupLeavesTheDataFiles()
        {
            const string db = "DeskAttachB";
            string exeDir = Env.Folder(), install = Env.Folder();
            try
            {
                foreach (var f in new[] { "AttachDb.exe", "AttachDb.exe.config" })
                    File.Copy(Path.Combine(Env.Bin, f), Path.Combine(exeDir, f));
                Directory.CreateDirectory(Path.Combine(exeDir, "dbname"));
                File.WriteAllText(Path.Combine(exeDir, "dbname", "DbName.txt"), db);
                File.WriteAllText(Path.Combine(exeDir, db + "_data.mdf"), "data v1");
                File.WriteAllText(Path.Combine(exeDir, db + "_log.ldf"), "log v1");
                Run(exeDir, install);

                File.WriteAllText(Path.Combine(exeDir, db + "_data.mdf"), "data v2");
                File.WriteAllText(Path.Combine(install, "backUpDataBase"), "");   // a file where the backup folder goes
                Run(exeDir, install);
                Assert.Equal("data v1", File.ReadAllText(Path.Combine(install, "DB", db + "_data.mdf")));
                Assert.Equal("1", Env.Scalar("select count(*) from sysdatabases where name=@p0", db).ToString());
            }
            finally { Env.Detach(db); Directory.Delete(exeDir, true); Directory.Delete(install, true); }
        }
    }

    // 034 checkdatabase: the lookups its Main reports from (file of an attached database, open sessions on it).
    public class CheckDatabaseTests
    {
        static object Call(string method, params object[] args)
        {
            typeof(checkdatabase.Program).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(new checkdatabase.Program(), args);
            return args;
        }

        [Fact]
        public void FindsFileAndCountsSessionsOfAttachedDatabase()
        {
            const string db = "DeskCheckT";
            string dir = Env.Folder(), mdf = Path.Combine(dir, db + "_data.mdf");
            File.WriteAllText(mdf, "data");
            try
            {
                Env.Scalar("EXEC sp_attach_db @dbname=@p0, @filename1=@p1, @filename2=@p2", db, mdf, Path.Combine(dir, db + "_log.ldf"));
                using (var session = new SqlConnection("server=127.0.0.1;Initial Catalog=" + db + ";uid=enterprise;pwd=enterprise"))
                {
                    session.Open();
                    var a = (object[])Call("getDbFileName", db, "", false);
                    Assert.Equal(mdf, a[1]);
                    Assert.False((bool)a[2]);
                    Assert.Equal(1, ((object[])Call("Closeline", db, 0))[1]);
                }
                var none = (object[])Call("getDbFileName", "DeskCheckAbsent", "x", false);
                Assert.Equal("", none[1]);
                Assert.False((bool)none[2]);
            }
            finally { Env.Detach(db); Directory.Delete(dir, true); }
        }
    }

    // 033 AcceptDb: a package (zip of an XML table dump) unzipped and upserted by primary key, trailing CRLF trimmed.
    public class AcceptDbTests
    {
        const string Db = "server=127.0.0.1;database=enterprise;uid=enterprise;pwd=enterprise";

        [Fact]
        public void UnzipsPackageAndUpsertsByPrimaryKey()
        {
            string dir = Env.Folder();
            Guid kept = Guid.NewGuid(), added = Guid.NewGuid();
            using (var cn = new SqlConnection(Db))
            {
                cn.Open();
                Action<string> exec = sql => new SqlCommand(sql, cn).ExecuteNonQuery();
                try
                {
                    exec("CREATE TABLE acceptdb_t (Tid uniqueidentifier NOT NULL PRIMARY KEY, Name nvarchar(50))");
                    exec("INSERT INTO acceptdb_t VALUES ('" + kept + "', 'old')");
                    var ds = new DataSet();
                    var t = ds.Tables.Add("acceptdb_t");
                    t.Columns.Add("Tid", typeof(Guid)); t.Columns.Add("Name", typeof(string));
                    t.Rows.Add(kept, "renamed\r\n"); t.Rows.Add(added, "new");
                    var xml = new MemoryStream(); ds.WriteXml(xml, XmlWriteMode.WriteSchema);
                    string zip = Path.Combine(dir, "pkg.zip");
                    using (var z = new ZipOutputStream(File.Create(zip)))
                    {
                        z.PutNextEntry(new ZipEntry("acceptdb_t.xml"));
                        xml.WriteTo(z);
                    }

                    var accept = new AcceptDb.AcceptDb();
                    accept.UnZipFile(zip, Path.Combine(dir, "pkg"));
                    accept.UpdateDB(cn, "acceptdb_t", Path.Combine(dir, "pkg", "acceptdb_t.xml"));

                    Assert.Equal("renamed", new SqlCommand("SELECT Name FROM acceptdb_t WHERE Tid='" + kept + "'", cn).ExecuteScalar());
                    Assert.Equal("new", new SqlCommand("SELECT Name FROM acceptdb_t WHERE Tid='" + added + "'", cn).ExecuteScalar());
                }
                finally { exec("DROP TABLE acceptdb_t"); Directory.Delete(dir, true); }
            }
        }
    }

    // 033 AcceptDb, the program itself under Xvfb as the README starts it: beside it BapPortal, the site's own
    // folder (its DBConStr and stat settings), and the package StatTemplate.zip in its folder.
    public class AcceptDbProgramTests
    {
        const string Db = "server=127.0.0.1;database=enterprise;uid=enterprise;pwd=enterprise";

        static object Scalar(string sql, Guid id)
        {
            using (var cn = new SqlConnection(Db))
            {
                var cmd = new SqlCommand(sql, cn);
                cmd.Parameters.AddWithValue("@p0", id);
                cn.Open();
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>A table's rows as the exporter writes them: all its columns, in its order, with their types.</summary>
        static void Xml(ZipOutputStream zip, string table, params object[][] rows)
        {
            var t = new DataTable(table);
            using (var a = new SqlDataAdapter("select * from " + table + " where 1=0", Db)) a.Fill(t);
            foreach (DataColumn c in t.Columns) if (c.DataType == typeof(int)) c.DefaultValue = 0;  // the NOT NULL counters
            foreach (object[] r in rows)
            {
                DataRow row = t.NewRow();
                for (int i = 0; i < r.Length; i += 2) row[(string)r[i]] = r[i + 1];
                t.Rows.Add(row);
            }
            var ds = new DataSet(); ds.Tables.Add(t);
            var xml = new MemoryStream(); ds.WriteXml(xml, XmlWriteMode.WriteSchema);
            zip.PutNextEntry(new ZipEntry(table + ".xml"));
            xml.WriteTo(zip);
        }

        /// <summary>A package of one year (catalog) with a group of two templates; runs AcceptDb on it and
        /// returns its log once it has closed, or once it shows its error message.</summary>
        static string Accept(Guid cid, Guid gid, Guid[] tids, bool broken, string sqlView = null, Action<ZipOutputStream> more = null)
        {
            string root = Env.Folder(), dir = Path.Combine(root, "AcceptDb");
            Directory.CreateDirectory(dir);
            string web = Path.GetFullPath(Path.Combine(Env.Bin, "../../../../web"));
            Process.Start("ln", "-s " + web + " " + Path.Combine(root, "BapPortal")).WaitForExit();
            using (var z = new ZipOutputStream(File.Create(Path.Combine(dir, "StatTemplate.zip"))))
            {
                Xml(z, "Stat_RptCatalog", new object[] { "Cid", cid, "SystemId", 2015, "Name", "接收年" + cid.ToString().Substring(0, 4), "OrderId", 9,
                    "StartTime", new DateTime(2030, 1, 1), "EndTime", new DateTime(2030, 12, 31), "Description", "年度" });
                Xml(z, "Stat_RptGroups", new object[] { "Gid", gid, "Name", "接收组" });
                Xml(z, "Stat_RptGroupsCatalog_R", new object[] { "ID", Guid.NewGuid(), "Cid", cid, "Gid", gid });
                Xml(z, "Stat_RptTemplates", new object[] { "Tid", tids[0], "Gid", gid, "Name", "表一", "SqlView", (object)sqlView ?? DBNull.Value }, new object[] { "Tid", tids[1], "Gid", gid, "Name", "表二" });
                if (more != null) more(z);
                // a truncated postil-file table (the import takes it last): it fails once all the rest is in
                if (broken)
                {
                    var ds = new DataSet(); ds.Tables.Add("Stat_RptPostil_Files").Columns.Add("FileId", typeof(Guid));
                    ds.Tables[0].Rows.Add(Guid.NewGuid());
                    z.PutNextEntry(new ZipEntry("Stat_RptPostil_Files.xml"));
                    ds.WriteXml(z, XmlWriteMode.WriteSchema);
                }
            }
            File.Delete(Path.Combine(Env.Bin, "AcceptDb.log"));
            var p = Process.Start(new ProcessStartInfo("xvfb-run", "-a timeout 80 mono " + Path.Combine(Env.Bin, "AcceptDb.exe"))
            { WorkingDirectory = dir, UseShellExecute = false });
            string log = Path.Combine(Env.Bin, "AcceptDb.log");  // log4net's file, beside the program
            for (int i = 0; i < 90 && !p.HasExited; i++)
            {
                if (File.Exists(log) && File.ReadAllText(log).Contains("proc_AcceptDBInfoDel")) break;
                System.Threading.Thread.Sleep(1000);
            }
            if (!p.HasExited) { Process.Start("pkill", "-f " + Path.Combine(Env.Bin, "AcceptDb.exe")).WaitForExit(); p.WaitForExit(5000); }
            string text = File.Exists(log) ? File.ReadAllText(log) : "";
            Directory.Delete(root, true);
            return text;
        }

        [Fact]
        public void ImportsAPackageOfTwoTemplatesFromTheSitesSettings()
        {
            Guid cid = Guid.NewGuid(), gid = Guid.NewGuid();
            Guid[] tids = { Guid.NewGuid(), Guid.NewGuid() };
            try
            {
                string log = Accept(cid, gid, tids, false);
                Assert.DoesNotContain("异常", log);
                Assert.Equal(2, Convert.ToInt32(Scalar("select count(*) from Stat_RptTemplates where Gid=@p0", gid)));
                Assert.Equal("接收年" + cid.ToString().Substring(0, 4), Scalar("select CidDesc from Stat_RptPeriodsCatalog_R where Cid=@p0", cid));
            }
            finally { Scalar("exec proc_AcceptDBInfoDel @p0", cid); }
        }

        [Fact]
        public void TemplateWhoseViewScriptAlwaysFailsDoesNotStopTheImport()
        {
            Guid cid = Guid.NewGuid(), gid = Guid.NewGuid();
            Guid[] tids = { Guid.NewGuid(), Guid.NewGuid() };
            try
            {
                string log = Accept(cid, gid, tids, false, "create view acceptdb_noview as select * from acceptdb_no_such_table");
                Assert.DoesNotContain("异常", log);
                Assert.Contains("Stat_Create_RptUserDataTbl_CID", log);
                Assert.Equal(2, Convert.ToInt32(Scalar("select count(*) from Stat_RptTemplates where Gid=@p0", gid)));
                Assert.Equal("接收年" + cid.ToString().Substring(0, 4), Scalar("select CidDesc from Stat_RptPeriodsCatalog_R where Cid=@p0", cid));
            }
            finally { Scalar("exec proc_AcceptDBInfoDel @p0", cid); }
        }

        [Fact]
        public void TemplateFilesAfterOneWithoutContentAreWritten()
        {
            Guid cid = Guid.NewGuid(), gid = Guid.NewGuid();
            string tail = Guid.NewGuid().ToString("N").Substring(0, 8);
            // the file without content sorts first whichever way the rows are read
            Guid[] tids = { new Guid("00000000-0000-0000-0000-0000" + tail), new Guid("ffffffff-ffff-ffff-ffff-ffff" + tail) };
            string web = Path.GetFullPath(Path.Combine(Env.Bin, "../../../../web"));
            string file = Path.Combine(web, "modules", "stat", "doc", "temp", tids[1] + ".cll");
            try
            {
                Accept(cid, gid, tids, false, null, z => Xml(z, "Stat_RptTemplate_Files", new object[] { "FileId", tids[0], "FileName", "表一" },
                    new object[] { "FileId", tids[1], "FileName", "表二", "FileCellData", new byte[] { 1, 2, 3 } }));
                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(file));
            }
            finally
            {
                Scalar("exec proc_AcceptDBInfoDel @p0", cid);
                File.Delete(file);
            }
        }

        [Fact]
        public void BrokenPackageIsRolledBackByTheProcedure()
        {
            Guid cid = Guid.NewGuid(), gid = Guid.NewGuid();
            Guid[] tids = { Guid.NewGuid(), Guid.NewGuid() };
            string log = Accept(cid, gid, tids, true);
            Assert.Contains("删除导入的下发盘信息", log);
            Assert.DoesNotContain("删除下发盘信息失败", log);
            Assert.Equal(0, Convert.ToInt32(Scalar("select count(*) from Stat_RptTemplates where Gid=@p0", gid)));
            Assert.Equal(0, Convert.ToInt32(Scalar("select count(*) from Stat_RptCatalog where Cid=@p0", cid)));
            Assert.Equal(0, Convert.ToInt32(Scalar("select count(*) from Stat_RptPeriodsCatalog_R where Cid=@p0", cid)));
        }
    }

    // 001 DataExchange: the upgrade scripts run in the order FileNameSort gives (Explorer's: 2 before 10).
    public class DataExchangeTests
    {
        [Fact]
        public void ScriptsSortInNaturalOrder()
        {
            var files = new[] { new FileInfo("/u/10_b.sql"), new FileInfo("/u/2_a.sql"), new FileInfo("/u/1_c.sql"), new FileInfo("/u/A.sql") };
            Array.Sort(files, new DataExchange.frmMain.FileNameSort());
            Assert.Equal(new[] { "1_c.sql", "2_a.sql", "10_b.sql", "A.sql" }, Array.ConvertAll(files, f => f.Name));
        }
    }

    // 036 DBTool.Common: a file zipped (its name taken after the last backslash, CRC set) and unzipped again.
    public class CompressDataTests
    {
        [Fact]
        public void ZipsFileAndUnzipsItBack()
        {
            string dir = Env.Folder();
            try
            {
                File.WriteAllText(Path.Combine(dir, "a.txt"), "党员 data", Encoding.UTF8);
                var c = new DBTool.Common.CompressData();
                c.ZipFile(new[] { dir + "\\a.txt", Path.Combine(dir, "a.zip") });
                c.UnZip(new[] { Path.Combine(dir, "a.zip"), Path.Combine(dir, "out") + Path.DirectorySeparatorChar });
                Assert.Equal("党员 data", File.ReadAllText(Path.Combine(dir, "out", "a.txt"), Encoding.UTF8));
            }
            finally { Directory.Delete(dir, true); }
        }
    }
}
