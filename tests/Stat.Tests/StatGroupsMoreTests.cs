using System;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using Xunit;

// The statistics module's further job groups against the started site: template packages, yearly backup,
// postil checks, group copy, period initialisation, report selection, auto-fill, exchange with the upper
// system, template descriptions, organisations as units, covers, unit maintenance and information checks,
// with the rules of withdrawing a submitted report and of cross-table checks.
namespace Stat.Tests
{
    public class StatGroupsMoreTests
    {
        static string Id() { return Guid.NewGuid().ToString(); }

        static string Shown(string page, string key)
        {
            return System.Text.RegularExpressions.Regex.Match(page, "<h3>" + key + "</h3>\\s*<pre>(.*?)</pre>", System.Text.RegularExpressions.RegexOptions.Singleline).Groups[1].Value;
        }

        /// <summary>A package or backup the site wrote under its zip folder (/modules/stat/doc/zip/).</summary>
        static byte[] Download(string zipName)
        {
            using (WebClient web = new WebClient()) return web.DownloadData(Site.Url + "/modules/stat/doc/zip/" + Uri.EscapeDataString(zipName));
        }

        /// <summary>Posts the file as the form's one upload (multipart) in the given session.</summary>
        static string Upload(string path, string fileName, byte[] bytes, CookieContainer jar)
        {
            string boundary = "----" + Guid.NewGuid().ToString("N");
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(Site.Url + path);
            req.Method = "POST";
            req.CookieContainer = jar;
            req.ContentType = "multipart/form-data; boundary=" + boundary;
            byte[] head = Encoding.UTF8.GetBytes("--" + boundary + "\r\nContent-Disposition: form-data; name=\"file\"; filename=\"" + fileName + "\"\r\nContent-Type: application/zip\r\n\r\n");
            byte[] tail = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");
            using (Stream s = req.GetRequestStream()) { s.Write(head, 0, head.Length); s.Write(bytes, 0, bytes.Length); s.Write(tail, 0, tail.Length); }
            using (WebResponse res = req.GetResponse())
            using (StreamReader r = new StreamReader(res.GetResponseStream())) return r.ReadToEnd();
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

                Assert.Equal("接收成功", Shown(Upload("/stat/fromZIPtoDatabaseAction.do", name + ".zip", zip, Site.LogOn("admin")), "result"));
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

                Assert.Equal("1", Shown(Upload("/stat/DataBackByYear.do", Shown(page, "zipName"), zip, Site.LogOn("admin")), "result"));
                Assert.Equal(42L, Db.Query("select Val from " + data + " where Uid = @p0 and Tid = @p1", uid, tid).Rows[0][0]);
            }
            finally { Db.Drop(tid, uid); }
        }

        [Fact]
        public void PostilCheckPointFlagsAUnitUntilItsPostilIsFilled()
        {
            string tid = Db.Template("说明表");
            string uid = Db.Unit("说明单位", Db.Top, tid);
            try
            {
                Db.Exec("insert into Stat_RptCellPostil (Tid, RelRid, RowId, ColId, Flag, PieceId) values (@p0, 1, 2, 1, 0, '')", tid);
                Assert.Contains("success", Site.Get("/stat/createPostilLjjhAction.do?Tid=" + tid));
                Assert.Contains("列1行2应填报表说明", (string)Db.Query("select SqlName from Stat_RptCheckPoint where Tid = @p0", tid).Rows[0][0]);
                Site.Get("/stat/FilterCheckAction.do?uid=" + uid);
                Assert.Equal(1, Db.Query("select HasError from Stat_RptCheckPointNodeState where Tid = @p0", tid).Rows[0][0]);

                Db.Exec("insert into [Stat_RptPostil" + Db.Cid + "] (Uid, Tid, RelRid, RowId, ColId, Val) values (@p0, @p1, 1, 2, 1, '已说明')", uid, tid);
                Site.Get("/stat/FilterCheckAction.do?uid=" + uid);
                Assert.Equal(0, Db.Query("select HasError from Stat_RptCheckPointNodeState where Tid = @p0", tid).Rows[0][0]);
            }
            finally
            {
                Db.Exec("delete from [Stat_RptPostil" + Db.Cid + "] where Tid = @p0", tid);
                foreach (string t in new[] { "Stat_RptCellPostil", "Stat_RptCheckPoint", "Stat_RptCheckPointNodeState" })
                    Db.Exec("delete from " + t + " where Tid = @p0", tid);
                Db.Drop(tid, uid);
            }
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
        public void SubmittedReportIsWithdrawnOnlyBeforeReviewAndCanBeSentBack()
        {
            string tid = Db.Template("撤回表");
            string[] lower = Db.LowerNode("撤回节点", tid);
            string uid = lower[3], keys = "&Uid=" + uid + "&Cid=" + Db.Cid + "&Gid=" + Db.Gid + "&Tid=" + tid;
            Func<object> state = () => Db.Query("select State from Stat_RptUnitSubmit where Uid = @p0", uid).Rows[0][0];
            try
            {
                CookieContainer jar = Site.LogOn(lower[1]);
                Site.PostXml("/stat/SaveAction.do?uid=" + uid + "&cid=" + Db.Cid + "&gid=" + Db.Gid + "&tid=" + tid,
                    "<Workbook><Styles/><Worksheet><Table><Row Index=\"3\"><Cell Index=\"2\"><Data>7</Data></Cell></Row></Table></Worksheet></Workbook>");
                Site.Get("/stat/SubmitAction.do?type=S&isAll=false&Uid=" + uid + "&Cid=" + Db.Cid, jar);
                Assert.Contains("success", Site.Get("/stat/UpdateStateAction.do?type=chehui" + keys, jar));
                Assert.Equal("1", state());

                Site.Get("/stat/SubmitAction.do?type=S&isAll=false&Uid=" + uid + "&Cid=" + Db.Cid, jar);
                Site.Get("/stat/UpdateStateAction.do?type=shenhe" + keys);
                Assert.Contains("提交状态已改变", Site.Get("/stat/UpdateStateAction.do?type=chehui" + keys, jar));
                Assert.Equal("4", state());
                // the upper node sends it back to be filled again
                Site.Get("/stat/UpdateStateAction.do?type=fahui" + keys);
                Assert.Equal("5", state());
            }
            finally { Db.Drop(tid, uid); Db.DropNode(lower); }
        }

        [Fact]
        public void CrossTableCheckComparesTwoTemplatesAndMarksOnlyCrossTableErrors()
        {
            string a = Db.Template("甲表"), b = Db.Template("乙表");
            string uid = Db.Unit("表间单位", Db.Top, a);
            try
            {
                Db.Exec("insert into Stat_RptUnitRptRelate (Uid, Cid, Gid, Tid, OrderId) values (@p0, @p1, @p2, @p3, 2)", uid, Db.Cid, Db.Gid, b);
                Db.Exec("insert into [Stat_RptData" + Db.Cid + "] (Uid, Tid, RelRid, RowId, ColId, Val, V_Type) values (@p0, @p1, 1, 1, 1, 1, 0), (@p0, @p2, 1, 1, 1, 5, 0)", uid, a, b);
                Db.Exec("insert into Stat_RptCheckCdt (Tid, CheckScope, CheckType, CheckCdt, CheckDsc) values (@p0, '4', '1', @p1, '甲不小于乙')", a, "[" + a + ",1,1]>=[" + b + ",1,1]");
                string page = Site.Get("/stat/CheckAction.do?type=T&uid=" + uid + "&cid=" + Db.Cid + "&gid=" + Db.Gid + "&tid=" + a);
                Assert.Contains("第1行第1列的值1 小于 第9表中第1行第1列的值5", page);
                Assert.Equal("1", Db.Query("select State from [Stat_RptCheckState" + Db.Cid + "] where Uid = @p0 and Tid = @p1", uid, a).Rows[0][0]);
            }
            finally { Db.Drop(a, uid); Db.Drop(b); }
        }

        [Fact]
        public void ChosenReportReplacesTheUnitsReportsWithTheTemplatesOrder()
        {
            string tid = Db.Template("选表");
            string uid = Db.Unit("选表单位", Db.Top, Db.Tid);
            try
            {
                Db.Exec("update Stat_RptTemplates set Cmpodr = '4' where Tid = @p0", tid);
                Assert.Contains("保存成功", Site.Post("/stat/SelectReportSave.do", "Uid=" + uid + "&CGTIDs=" + Db.Cid + "," + Db.Gid + "," + tid));
                DataTable rows = Db.Query("select Tid, OrderId from Stat_RptUnitRptRelate where Uid = @p0", uid);
                Assert.Equal(1, rows.Rows.Count);
                Assert.Equal(new object[] { Guid.Parse(tid), 4 }, rows.Rows[0].ItemArray);
            }
            finally { Db.Drop(tid, uid); }
        }

        [Fact]
        public void AutoFillCountsTheUnitsPeopleUnderEachCellsConditions()
        {
            string tid = Db.Template("提数表");
            string uid = Db.Unit("提数单位", Db.Top, tid), b00 = Id();
            try
            {
                Db.Exec("insert into Stat_RptUnitRel (Uid, RelB00, IsIncludeChild) values (@p0, @p1, 0)", uid, b00);
                Db.Exec("insert into A01 (A00, A0101, A0104, BJXA0119) values (@p0, '甲', '1', @p3), (@p1, '乙', '2', @p3), (@p2, '丙', '1', @p3)", Id(), Id(), Id(), b00);
                Db.Exec("insert into A01_Node_R (A00, NodeID) select A00, @p0 from A01 where BJXA0119 = @p1", Db.Root, b00);
                // column 1 counts the men, column 2 the women, over both rows of the area
                Db.Exec("insert into Stat_RptRCDfn (Tid, RelRid, RowId, ColId, CdtStr, SqlTyp) values (@p0, 1, 0, 1, @p1, 1), (@p0, 1, 0, 2, @p2, 1)", tid, "A01.A0104='1'", "A01.A0104='2'");
                Assert.Contains("生成完毕", Site.Get("/stat/GenSpAction.do?Cid=" + Db.Cid + "&Tid=" + tid));
                Assert.Contains("success", Site.Get("/stat/AutoDataTidsAction.do?Tids=" + tid + "&Uid=" + uid + "&Cid=" + Db.Cid + "&Gid=" + Db.Gid));
                Assert.Equal("1,1=2/0 1,2=1/0 2,1=2/0 2,2=1/0", Db.Cells(uid, tid));
            }
            finally
            {
                Db.Exec("drop procedure [Stat_AutoData" + tid + "]");
                Db.Exec("delete from A01_Node_R where A00 in (select A00 from A01 where BJXA0119 = @p0)", b00);
                Db.Exec("delete from A01 where BJXA0119 = @p0", b00);
                Db.Exec("delete from Stat_RptUnitRel where Uid = @p0", uid);
                foreach (string t in new[] { "Stat_RptCellSql", "Stat_RptRCDfn" })
                    Db.Exec("delete from " + t + " where Tid = @p0", tid);
                Db.Drop(tid, uid);
            }
        }

        [Fact]
        public void ReportSentToTheUpperSystemIsReceivedBackIntoTheUnitOfItsCode()
        {
            string tid = Db.Template("交换表");
            string uid = Db.Unit("交换单位", Db.Top, tid), code = "9" + Id().Substring(0, 5);
            try
            {
                Db.Exec("insert into Stat_RptUnits_DmCod_R (UID, DmCod, Pid) values (@p0, @p1, @p2)", uid, code, Db.Pid);
                Db.Exec("insert into [Stat_RptData" + Db.Cid + "] (Uid, Tid, RelRid, RowId, ColId, Val, V_Type) values (@p0, @p1, 1, 2, 1, 77, 0)", uid, tid);
                string path = Shown(Site.Get("/stat/SubmitToZENVEREXAction.do?type=S&Uid=" + uid + "&Cid=" + Db.Cid), "filePath");
                string name = path.Substring(path.LastIndexOf('\\') + 1);
                byte[] zip;
                using (WebClient web = new WebClient()) zip = web.DownloadData(Site.Url + "/modules/stat/doc/" + Uri.EscapeDataString(name));
                Db.Exec("delete from [Stat_RptData" + Db.Cid + "] where Uid = @p0", uid);

                Assert.Contains("数据接收成功", Upload("/stat/AcceptDataFromZENVEREXAction.do?Cid=" + Db.Cid, name, zip, Site.LogOn("admin")));
                Assert.Equal("2,1=77/0", Db.Cells(uid, tid));
            }
            finally
            {
                Db.Exec("delete from Stat_RptUnits_DmCod_R where UID = @p0", uid);
                Db.Drop(tid, uid);
            }
        }

        [Fact]
        public void TemplateDescriptionIsWrittenOutForDownload()
        {
            string tid = Db.Template("说明文件表");
            try
            {
                Db.Exec("insert into Stat_RptTemplateDsc_Files (FileId, FileName, FileDocData) values (@p0, 'desc', @p1)", tid, Encoding.ASCII.GetBytes("DOC1"));
                string url = Shown(Site.Get("/stat/OutPutDescAction.do?Tid=" + tid), "repath");
                Assert.EndsWith("/desc.doc", url);
                using (WebClient web = new WebClient()) Assert.Equal("DOC1", web.DownloadString(Site.Url + url));
            }
            finally { Db.Exec("delete from Stat_RptTemplateDsc_Files where FileId = @p0", tid); Db.Drop(tid); }
        }

        [Fact]
        public void OrganisationBecomesAUnitUnderThePeriodsTopUnitOnlyOnce()
        {
            string b00 = Id();
            Db.Exec("insert into B01 (B00, B0101) values (@p0, '统计机构')", b00);
            try
            {
                Assert.Contains("success", Site.Get("/stat/AddToTongjiOrganAction.do?B00s=" + b00 + ","));
                Site.Get("/stat/AddToTongjiOrganAction.do?B00s=" + b00);
                DataTable rows = Db.Query("select u.Name, h.DmParentCod, p.Pid from Stat_RptUnitRel r join Stat_RptUnits u on u.Uid = r.Uid join Stat_RptUnits_Hiber h on h.DmCod = u.Uid join Stat_RptUnits_Periods_R p on p.Uid = u.Uid where r.RelB00 = @p0", b00);
                Assert.Equal(1, rows.Rows.Count);
                Assert.Equal(new object[] { "统计机构", Guid.Parse(Db.Top), Guid.Parse(Db.Pid) }, rows.Rows[0].ItemArray);
            }
            finally
            {
                foreach (string t in new[] { "Stat_RptUnits_Hiber where DmCod", "Stat_RptUnits_Periods_R where Uid", "Stat_RptUnits where Uid" })
                    Db.Exec("delete from " + t + " in (select Uid from Stat_RptUnitRel where RelB00 = @p0)", b00);
                Db.Exec("delete from Stat_RptUnitRel where RelB00 = @p0", b00);
                Db.Exec("delete from B01 where B00 = @p0", b00);
            }
        }

        [Fact]
        public void CoverIsSavedAndFilledFromTheCoverAndTheUnit()
        {
            string cid = Id(), gid = Id();
            try
            {
                Db.Exec("insert into Stat_RptCoverDfn (Cid, Gid, Title1) values (@p0, @p1, '封面')", cid, gid);
                Db.Exec("insert into Stat_RptCoverPos (ID, Cid, Dsc, TblName, FldName, PosSheet, PosRow, PosCol) values (@p0, @p1, '单位', 'Stat_RptUnits', 'Name', 0, 5, 3), (@p2, @p1, '范围', 'Stat_RptCoverDfn', 'Scope', 0, 6, 3), (@p3, @p1, '时间', 'Stat_RptCoverDfn', 'Time2', 0, 7, 3)", Id(), cid, Id(), Id());
                Site.Post("/stat/CoverPosAction.do", "cid=" + cid + "&gid=" + gid + "&tit2=t&sco=" + Uri.EscapeDataString("全市") + "&uni1=a&uni2=b&startTim=2026-01-01&endTim=2026-09-30&cmtTim=2026-10-15&sec=s");
                string page = Site.Get("/stat/dlgCoverAction.do?cid=" + cid + "&gid=" + gid + "&uid=" + Db.Top);
                Assert.Contains("<td>5</td><td>3</td><td>Stat_RptUnits表Name字段</td><td>本级单位</td>", page);
                Assert.Contains("<td>全市</td>", page);
                // dates show as year and month without a leading zero
                Assert.Contains("<td>2026年9月</td>", page);
            }
            finally
            {
                Db.Exec("delete from Stat_RptCoverDfn where Gid = @p0", gid);
                Db.Exec("delete from Stat_RptCoverPos where Cid = @p0", cid);
            }
        }

        [Fact]
        public void NewUnitIsPlacedUnderItsParentAndAncestorsAndRenamed()
        {
            string name = "维护单位" + Id().Substring(0, 6);
            try
            {
                Site.Post("/stat/UnitEditAction.do", "ParentUid=5ca70000-0000-4000-8000-0000000000e2&Name=" + Uri.EscapeDataString(name) + "&Rptname=r");
                DataTable rows = Db.Query("select h.DmParentCod, h.DmParentLev, u.Uid from Stat_RptUnits u join Stat_RptUnits_Hiber h on h.DmCod = u.Uid where u.Name = @p0 order by h.DmParentLev", name);
                Assert.Equal(new object[] { Guid.Parse("5ca70000-0000-4000-8000-0000000000e2"), 1, Guid.Parse(Db.Top), 2 }, new[] { rows.Rows[0][0], rows.Rows[0][1], rows.Rows[1][0], rows.Rows[1][1] });
                Site.Post("/stat/UnitEditAction.do", "txtUid=" + rows.Rows[0][2] + "&Name=" + Uri.EscapeDataString(name + "改"));
                Assert.Equal(1, Db.Query("select count(*) from Stat_RptUnits where Name = @p0", name + "改").Rows[0][0]);
            }
            finally
            {
                foreach (string n in new[] { name, name + "改" })
                {
                    Db.Exec("delete from Stat_RptUnits_Hiber where DmCod in (select Uid from Stat_RptUnits where Name = @p0)", n);
                    Db.Exec("delete from Stat_RptUnits_Periods_R where Uid in (select Uid from Stat_RptUnits where Name = @p0)", n);
                    Db.Exec("delete from Stat_RptUnits where Name = @p0", n);
                }
            }
        }

        [Fact]
        public void UnitIsEditedFromTheUnitListAndFromTheUnitTree()
        {
            string tid = Db.Template("修改单位表"), uid = Db.Unit("修改单位", Db.Top, tid);
            try
            {
                Assert.Contains("/stat/UpdateStat_RptUnitsAction.do?bap_sys_id=" + uid, Site.Get("/stat/ListStat_RptUnitsAction.do?ParentUid=" + Db.Top));
                string page = Site.Get("/stat/UpdateStat_RptUnitsAction.do?bap_sys_id=" + uid + "&ParentUid=" + Db.Top);
                var fields = new System.Collections.Generic.List<string>();
                foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(page, "name=\"([^\"]+)\" value=\"([^\"]*)\""))
                    fields.AddRange(new[] { m.Groups[1].Value, m.Groups[1].Value == "Tel" ? "6601" : WebUtility.HtmlDecode(m.Groups[2].Value) });
                Site.Post("/stat/UpdateStat_RptUnitsAction.do", fields.ToArray());
                Assert.Equal(new object[] { 9, "修改单位", "修改单位", "6601", 1 }, Db.Query("select Uorder, Name, RptName, Tel, UnitType from Stat_RptUnits where Uid = @p0", uid).Rows[0].ItemArray);

                Assert.Contains("/stat/UnitEditAction.do?txtUid=" + uid, Site.Get("/stat/UnitsTreeAction.do?parentid=" + Db.Top));
                long units = Convert.ToInt64(Db.Scalar("select count(*) from Stat_RptUnits"));
                // a form without a name saves nothing
                Site.Post("/stat/UnitEditAction.do", "txtUid", uid, "Name", "", "Rptname", "无名");
                Site.Post("/stat/UnitEditAction.do", "txtUid", uid, "Name", "树上改名", "Rptname", "树上报名");
                Assert.Equal(units, Convert.ToInt64(Db.Scalar("select count(*) from Stat_RptUnits")));
                Assert.Equal(new object[] { "树上改名", "树上报名" }, Db.Query("select Name, RptName from Stat_RptUnits where Uid = @p0", uid).Rows[0].ItemArray);
            }
            finally { Db.Drop(tid, uid); }
        }

        [Fact]
        public void InformationCheckListsThePeopleOfTheUnitAndClass()
        {
            string a00 = Id(), unit = Id();
            Db.Exec("insert into A01 (A00, A0101, BJXA0112, BJXA0111) values (@p0, '核对人', @p1, 'P1')", a00, unit);
            try
            {
                Assert.Contains("核对人", Site.Get("/stat/ToEditPersonInfoAction.do?type=gb&personbrouse=1&pclass=P1&ap0101=" + unit));
                Assert.DoesNotContain("核对人", Site.Get("/stat/ToEditPersonInfoAction.do?type=dy&personbrouse=1&pclass=P2&ap0101=" + unit));
            }
            finally { Db.Exec("delete from A01 where A00 = @p0", a00); }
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
                Assert.Equal("", Shown(Site.Get("/stat/CopyCatalogAction.do?sourceCid=" + src + "&desCid=" + des), "result"));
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
