using System;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using Xunit;

// Statistics years from their pages: template packages exported and received back as a new year, the yearly
// backup and a unit's year return, groups and catalogues copied into a new year, and a new period's initialisation;
// on rows made here and removed again.
namespace Stat.Tests
{
    public class YearsPackagesAndBackupsTests
    {
        static string Id() { return Guid.NewGuid().ToString(); }

        /// <summary>The text of the page's element with the given id (the value the action put there).</summary>
        static string Shown(string page, string id)
        {
            return System.Net.WebUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Match(page, "id=\"" + id + "\"[^>]*>(.*?)</", System.Text.RegularExpressions.RegexOptions.Singleline).Groups[1].Value);
        }

        /// <summary>A package or backup the site wrote under its zip folder (/modules/stat/doc/zip/).</summary>
        static byte[] Download(string zipName)
        {
            using (WebClient web = new WebClient()) return web.DownloadData(Site.Url + "/modules/stat/doc/zip/" + Uri.EscapeDataString(zipName));
        }

        /// <summary>The text of one entry of a zip the site wrote (each local header holds its size, or a zip64 field does).</summary>
        static string ZipEntry(byte[] zip, string name)
        {
            for (int at = 0; BitConverter.ToInt32(zip, at) == 0x04034b50; )
            {
                int method = BitConverter.ToInt16(zip, at + 8), size = BitConverter.ToInt32(zip, at + 18);
                int nameLength = BitConverter.ToInt16(zip, at + 26), data = at + 30 + nameLength + BitConverter.ToInt16(zip, at + 28);
                if (size == -1) size = (int)BitConverter.ToInt64(zip, at + 30 + nameLength + 12);
                string entry = Encoding.UTF8.GetString(zip, at + 30, nameLength);
                if (entry.EndsWith(name))
                    using (Stream s = new MemoryStream(zip, data, size))
                    using (StreamReader r = new StreamReader(method == 8 ? new System.IO.Compression.DeflateStream(s, System.IO.Compression.CompressionMode.Decompress) : s))
                        return r.ReadToEnd();
                at = data + size;
            }
            return null;
        }

        [Fact]
        public void TemplatePackageIsExportedAndReceivedBackAsANewYear()
        {
            string cid = Id(), gid = Id(), tid = Id(), name = "包" + cid.Substring(0, 8);
            try
            {
                Db.Exec("insert into Stat_RptCatalog (Cid, SystemId, Name, OrderId, StartTime, EndTime) values (@p0, 2015, @p1, 7, '2028-01-01', '2028-12-31')", cid, name);
                Db.Exec("insert into Stat_RptGroups (Gid, Name, GrpType, Cmpodr) values (@p0, '包组', '1', '1')", gid);
                Db.Exec("insert into Stat_RptGroupsCatalog_R (ID, Cid, Gid) values (@p0, @p1, @p2)", Id(), cid, gid);
                Db.Exec("insert into Stat_RptTemplates (Tid, Gid, Name, Cmpodr) values (@p0, @p1, '包表', '1')", tid, gid);
                Db.Exec("insert into Stat_RptAreaDfn (Tid, RelRid, ShId, AbsRow, AbsCol, RowNum, ColNum) values (@p0, 1, 0, 3, 2, 2, 2)", tid);
                Db.Exec("insert into Stat_RptCheckCdt (Tid, CheckScope, CheckType, CheckCdt, CheckDsc) values (@p0, '1', '1', '1>=2', '包内校核')", tid);
                Assert.Equal("ok", Shown(Site.Get("/stat/ToXmlToZipAction.do?catalogIDs=" + cid), "isItSuccess"));
                byte[] zip = Download(name + ".zip");
                Db.Exec("delete from Stat_RptCatalog where Cid = @p0", cid);
                foreach (string t in new[] { "Stat_RptTemplates", "Stat_RptAreaDfn", "Stat_RptCheckCdt" })
                    Db.Exec("delete from " + t + " where Tid = @p0", tid);

                Assert.Equal("接收成功", Shown(Site.Upload("/stat/fromZIPtoDatabaseAction.do", "file", name + ".zip", zip, Site.LogOn("admin")), "result"));
                Assert.Equal(name, Db.Query("select Name from Stat_RptCatalog where Cid = @p0", cid).Rows[0][0]);
                Assert.Equal("包表", Db.Query("select Name from Stat_RptTemplates where Tid = @p0", tid).Rows[0][0]);
                // tables keyed on several columns come back too
                Assert.Equal(new object[] { 3, 2, 2, 2 }, Db.Query("select AbsRow, AbsCol, RowNum, ColNum from Stat_RptAreaDfn where Tid = @p0 and RelRid = 1", tid).Rows[0].ItemArray);
                Assert.Equal("1>=2", Db.Query("select CheckCdt from Stat_RptCheckCdt where Tid = @p0", tid).Rows[0][0]);
                // the received year gets its data tables and a period on the node
                Assert.Equal(1, Db.Query("select count(*) from information_schema.tables where table_name = @p0", "stat_rptdata" + cid).Rows[0][0]);
                Assert.Equal(name, Db.Query("select Description from Stat_RptNodePeriods where NodeId = @p0 and Pid in (select Pid from Stat_RptPeriodsCatalog_R where Cid = @p1)", Db.Root, cid).Rows[0][0]);
            }
            finally
            {
                Db.Exec("exec Stat_Delete_RptUserDataTbl_CID @p0", cid);
                Db.Exec("delete from Stat_RptNodePeriods where Pid in (select Pid from Stat_RptPeriodsCatalog_R where Cid = @p0)", cid);
                foreach (string t in new[] { "Stat_RptPeriodsCatalog_R", "Stat_RptGroupsCatalog_R", "Stat_RptCatalog" })
                    Db.Exec("delete from " + t + " where Cid = @p0", cid);
                Db.Exec("delete from Stat_RptGroups where Gid = @p0", gid);
                foreach (string t in new[] { "Stat_RptTemplates", "Stat_RptAreaDfn", "Stat_RptCheckCdt" })
                    Db.Exec("delete from " + t + " where Tid = @p0", tid);
            }
        }

        [Fact]
        public void YearBackupRestoresTheUnitsData()
        {
            string tid = Db.Template("备份表");
            string uid = Db.Unit("备份单位", Db.Top, tid);
            string data = "[Stat_RptData" + Db.Cid + "]";
            try
            {
                Db.Exec("insert into " + data + " (Uid, Tid, RelRid, RowId, ColId, Val, V_Type) values (@p0, @p1, 1, 1, 1, 42, 0)", uid, tid);
                string page = Site.Get("/stat/DataBakByYearAction.do?pid=" + Db.Pid + "&zipName=" + tid.Substring(0, 8));
                Assert.Equal("success", Shown(page, "result"));
                byte[] zip = Download(Shown(page, "zipName"));
                Db.Exec("delete from " + data + " where Uid = @p0", uid);

                Assert.Equal("1", Shown(Site.Upload("/stat/DataBackByYear.do", "file", Shown(page, "zipName"), zip, Site.LogOn("admin")), "result"));
                Assert.Equal(42L, Db.Query("select Val from " + data + " where Uid = @p0 and Tid = @p1", uid, tid).Rows[0][0]);
            }
            finally { Db.Drop(tid, uid); }
        }

        [Fact]
        public void GroupsAreCopiedIntoANewYearWithTheirTemplatesAndAreas()
        {
            string cid = Id();
            Db.Exec("insert into Stat_RptCatalog (Cid, SystemId, Name, OrderId, StartTime, EndTime) values (@p0, 2015, '复制年', 5, '2027-01-01', '2027-12-31')", cid);
            Db.Exec("insert into Stat_RptGroupsCatalog_R (ID, Cid, Gid) values (@p0, @p1, @p2)", Id(), cid, Id());
            try
            {
                Assert.Contains("成功", Site.Get("/stat/CopyGroupAction.do?cid=" + cid + "&lastcid=" + Db.Cid));
                DataTable copied = Db.Query("select t.Tid, t.Name, c.LastTid, (select count(*) from Stat_RptAreaDfn a where a.Tid = t.Tid) from Stat_RptCompareTemplates c join Stat_RptTemplates t on t.Tid = c.Tid join Stat_RptGroupsCatalog_R r on r.Gid = t.Gid and r.Cid = c.Cid where c.Cid = @p0", cid);
                Assert.Equal(1, copied.Rows.Count);
                Assert.NotEqual(Guid.Parse(Db.Tid), copied.Rows[0][0]);
                Assert.Equal(new object[] { "人员情况表", Guid.Parse(Db.Tid), 1 }, new[] { copied.Rows[0][1], copied.Rows[0][2], Convert.ToInt32(copied.Rows[0][3]) });
            }
            finally
            {
                foreach (string t in new[] { "Stat_RptAreaDfn", "Stat_RptTemplates", "Stat_RptCheckCdt", "Stat_RptCellState", "Stat_RptRCDfn" })
                    Db.Exec("delete from " + t + " where Tid in (select Tid from Stat_RptCompareTemplates where Cid = @p0)", cid);
                Db.Exec("delete from Stat_RptGroups where Gid in (select Gid from Stat_RptGroupsCatalog_R where Cid = @p0)", cid);
                foreach (string t in new[] { "Stat_RptCompareTemplates", "Stat_RptGroupsCatalog_R", "Stat_RptCatalogCfg", "Stat_RptCoverDfn", "Stat_RptCatalog" })
                    Db.Exec("delete from " + t + " where Cid = @p0", cid);
            }
        }

        [Fact]
        public void GroupCopyThatFailsRemovesOnlyWhatItCopied()
        {
            string src = Id(), des = Id(), sg = Id(), dg = Id(), st = Id(), dt = Id();
            try
            {
                Db.Exec("insert into Stat_RptCatalog (Cid, SystemId, Name, OrderId, StartTime, EndTime) values (@p0, 2015, '败源年', 6, '2033-01-01', '2033-12-31'), (@p1, 2015, '败新年', 6, '2034-01-01', '2034-12-31')", src, des);
                Db.Exec("insert into Stat_RptGroups (Gid, Name, GrpType, Cmpodr) values (@p0, '源组', '1', '1'), (@p1, '原有组', '1', '1')", sg, dg);
                Db.Exec("insert into Stat_RptGroupsCatalog_R (ID, Cid, Gid) values (@p0, @p1, @p2), (@p3, @p4, @p5)", Id(), src, sg, Id(), des, dg);
                // the source template's view statement fails when the copy runs it
                Db.Exec("insert into Stat_RptTemplates (Tid, Gid, Name, Cmpodr, SqlView) values (@p0, @p1, '源表', '1', 'select * from no_such_view_table'), (@p2, @p3, '原有表', '1', '')", st, sg, dt, dg);
                Assert.Contains("执行过程中出现异常", Site.Get("/stat/CopyGroupAction.do?cid=" + des + "&lastcid=" + src));
                DataTable left = Db.Query("select t.Name from Stat_RptGroupsCatalog_R r left join Stat_RptTemplates t on t.Gid = r.Gid where r.Cid = @p0", des);
                Assert.Equal(1, left.Rows.Count);
                Assert.Equal("原有表", left.Rows[0][0]);
            }
            finally
            {
                Db.Exec("delete from Stat_RptTemplates where Tid in (@p0, @p1) or Gid in (select Gid from Stat_RptGroupsCatalog_R where Cid = @p2)", st, dt, des);
                Db.Exec("delete from Stat_RptGroups where Gid in (@p0, @p1) or Gid in (select Gid from Stat_RptGroupsCatalog_R where Cid = @p2)", sg, dg, des);
                foreach (string t in new[] { "Stat_RptCompareTemplates", "Stat_RptGroupsCatalog_R", "Stat_RptCatalogCfg", "Stat_RptCoverDfn", "Stat_RptCatalog" })
                    Db.Exec("delete from " + t + " where Cid in (@p0, @p1)", src, des);
            }
        }

        [Fact]
        public void InitialisingANewPeriodCarriesTheUnitsOverOnce()
        {
            string tid = Db.Template("旧年表");
            string[] node = Db.LowerNode("初始化节点", tid);
            string child = Id(), cid = Id(), pid = Id(), newTid = Id();
            try
            {
                Db.Exec("insert into Stat_RptUnits (Uid, Uorder, Name, RptName, UnitType) values (@p0, 2, '旧下级', '旧下级', 1)", child);
                Db.Exec("insert into Stat_RptUnits_Hiber (DmCod, DmParentCod, DmParentLev) values (@p0, @p1, 1)", child, node[3]);
                Db.Exec("insert into Stat_RptUnits_Periods_R (Uid, Pid, NodeID) values (@p0, @p1, @p2)", child, node[2], node[0]);
                Db.Exec("insert into Stat_RptUnitRptRelate (Uid, Cid, Gid, Tid, OrderId) values (@p0, @p1, @p2, @p3, 1)", child, Db.Cid, Db.Gid, tid);
                Db.Exec("insert into Stat_RptCatalog (Cid, SystemId, Name, OrderId) values (@p0, 2015, '2027', 2)", cid);
                Db.Exec("insert into Stat_RptNodePeriods (Pid, SystemID, NodeId, Description, OrderID) values (@p0, 2015, @p1, '2027年', 2)", pid, node[0]);
                Db.Exec("insert into Stat_RptPeriodsCatalog_R (Pid, Cid, CidDesc) values (@p0, @p1, '2027')", pid, cid);
                Db.Exec("insert into Stat_RptTemplates (Tid, Gid, Name, Cmpodr) values (@p0, @p1, '新年表', '8')", newTid, Db.Gid);
                Db.Exec("insert into Stat_RptCompareTemplates (Cid, Gid, Tid, LastCid, LastGid, LastTid) values (@p0, @p1, @p2, @p3, @p1, @p4)", cid, Db.Gid, newTid, Db.Cid, tid);
                Db.Exec("insert into Stat_CheckCalogInit (Cid, NodeId, State, UpdateTime) values (@p0, @p1, '1', getdate())", Db.Cid, node[0]);

                CookieContainer jar = Site.LogOn(node[1]);
                Assert.Contains("初始化成功", Site.Get("/stat/SetInit.do", jar));
                DataTable units = Db.Query("select u.Name, h.DmParentLev from Stat_RptUnits_Periods_R p join Stat_RptUnits u on u.Uid = p.Uid join Stat_RptUnits_Hiber h on h.DmCod = u.Uid where p.Pid = @p0 order by h.DmParentLev", pid);
                Assert.Equal(new object[] { "初始化节点", 0, "旧下级", 1 }, new[] { units.Rows[0][0], units.Rows[0][1], units.Rows[1][0], units.Rows[1][1] });
                Assert.Equal(1, Db.Query("select count(*) from Stat_RptUnitRptRelate where Tid = @p0", newTid).Rows[0][0]);
                Assert.Contains("已初始化过", Site.Get("/stat/SetInit.do", jar));
            }
            finally
            {
                Db.Exec("delete from Stat_RptUnits_Hiber where DmCod in (select Uid from Stat_RptUnits_Periods_R where Pid = @p0)", pid);
                Db.Exec("delete from Stat_RptUnits where Uid in (select Uid from Stat_RptUnits_Periods_R where Pid = @p0)", pid);
                Db.Exec("delete from Stat_RptUnits_Periods_R where Pid = @p0", pid);
                foreach (string t in new[] { "Stat_RptUnitRptRelate", "Stat_RptUnitSubmit", "Stat_RptCompareUnit", "Stat_RptCompareTemplates", "Stat_RptPeriodsCatalog_R", "Stat_RptCatalog" })
                    Db.Exec("delete from " + t + " where Cid = @p0", cid);
                Db.Exec("delete from Stat_CheckCalogInit where NodeId = @p0", node[0]);
                Db.Exec("delete from Stat_RptNodePeriods where Pid = @p0", pid);
                Db.Exec("delete from Stat_RptTemplates where Tid = @p0", newTid);
                Db.Drop(tid, node[3], child);
                Db.DropNode(node);
            }
        }

        [Fact]
        public void YearReturnOfAUnitWithItsChildrenPacksTheChildrensData()
        {
            string tid = Db.Template("退回表");
            string parent = Db.Unit("退回上级", Db.Top, tid);
            string child = Db.Unit("退回下级", parent, tid);
            string data = "[Stat_RptData" + Db.Cid + "]";
            try
            {
                Db.Exec("insert into " + data + " (Uid, Tid, RelRid, RowId, ColId, Val, V_Type) values (@p0, @p1, 1, 1, 1, 61, 0)", child, tid);
                string page = Site.Get("/stat/ReturnDataByYearAction.do?uid=" + parent + "&cid=" + Db.Cid + "&hasChild=1");
                Assert.Equal("success", Shown(page, "result"));
                byte[] zip = Download(Shown(page, "zipName"));
                string units = ZipEntry(zip, "Stat_RptUnits.xml");
                Assert.Contains(parent, units);
                Assert.Contains(child, units);
                Assert.Contains(child, ZipEntry(zip, "Stat_RptData" + Db.Cid + ".xml"));
                // without hasChild only the unit itself is packed
                page = Site.Get("/stat/ReturnDataByYearAction.do?uid=" + parent + "&cid=" + Db.Cid);
                Assert.DoesNotContain(child, ZipEntry(Download(Shown(page, "zipName")), "Stat_RptUnits.xml"));
            }
            finally
            {
                Db.Exec("delete from " + data + " where Uid = @p0", child);
                Db.Drop(tid, parent, child);
            }
        }

        [Fact]
        public void CatalogIsCopiedWithItsTemplatesAndTheirChecksPointAtTheNewTemplates()
        {
            string src = Id(), des = Id(), gid = Id(), tid = Id();
            try
            {
                Db.Exec("insert into Stat_RptCatalog (Cid, SystemId, Name, OrderId, StartTime, EndTime) values (@p0, 2015, '源年', 6, '2029-01-01', '2029-12-31'), (@p1, 2015, '新年', 6, '2030-01-01', '2030-12-31')", src, des);
                Db.Exec("insert into Stat_RptGroups (Gid, Name, GrpType, Cmpodr) values (@p0, '源组', '1', '1')", gid);
                Db.Exec("insert into Stat_RptGroupsCatalog_R (ID, Cid, Gid) values (@p0, @p1, @p2)", Id(), src, gid);
                Db.Exec("insert into Stat_RptTemplates (Tid, Gid, Name, Cmpodr) values (@p0, @p1, '源表', '1')", tid, gid);
                Db.Exec("insert into Stat_RptAreaDfn (Tid, RelRid, ShId, AbsRow, AbsCol, RowNum, ColNum) values (@p0, 1, 0, 3, 2, 2, 2)", tid);
                Db.Exec("insert into Stat_RptCheckCdt (Tid, CheckScope, CheckType, CheckCdt, CheckDsc) values (@p0, '4', '1', @p1, '本表')", tid, "[" + tid + ",1,1]>=0");

                Assert.Equal("成功", Shown(Site.Get("/stat/CopyCatalogAction.do?sourceCid=" + src + "&desCid=" + des), "result"));
                DataTable copied = Db.Query("select t.Tid, t.Name, t.Gid, (select count(*) from Stat_RptAreaDfn a where a.Tid = t.Tid) from Stat_RptTemplates t join Stat_RptGroupsCatalog_R r on r.Gid = t.Gid where r.Cid = @p0", des);
                Assert.Equal(1, copied.Rows.Count);
                Assert.NotEqual(Guid.Parse(tid), copied.Rows[0][0]);
                Assert.NotEqual(Guid.Parse(gid), copied.Rows[0][2]);
                Assert.Equal(new object[] { "源表", 1 }, new[] { copied.Rows[0][1], Convert.ToInt32(copied.Rows[0][3]) });
                string newTid = copied.Rows[0][0].ToString();
                Assert.Equal("[" + newTid + ",1,1]>=0", Db.Query("select CheckCdt from Stat_RptCheckCdt where Tid = @p0", newTid).Rows[0][0]);
                // a year that already has groups is not copied into again
                Assert.Contains("已有套表，未复制", Shown(Site.Get("/stat/CopyCatalogAction.do?sourceCid=" + src + "&desCid=" + des), "notCopied"));
                Assert.Equal(1, Db.Query("select count(*) from Stat_RptGroupsCatalog_R where Cid = @p0", des).Rows[0][0]);
            }
            finally
            {
                foreach (string t in new[] { "Stat_RptAreaDfn", "Stat_RptCheckCdt", "Stat_RptTemplates" })
                    Db.Exec("delete from " + t + " where Tid = @p0 or Tid in (select Tid from Stat_RptCompareTemplates where Cid = @p1)", tid, des);
                Db.Exec("delete from Stat_RptGroups where Gid = @p0 or Gid in (select Gid from Stat_RptGroupsCatalog_R where Cid = @p1)", gid, des);
                foreach (string t in new[] { "Stat_RptCompareTemplates", "Stat_RptGroupsCatalog_R", "Stat_RptCatalogCfg", "Stat_RptCoverDfn", "Stat_RptCatalog" })
                    Db.Exec("delete from " + t + " where Cid in (@p0, @p1)", src, des);
                Db.Exec("delete from Stat_RptCatalog_Files where FileId = @p0", des);
            }
        }
    }
}
