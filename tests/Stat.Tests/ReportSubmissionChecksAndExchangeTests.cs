using System;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using Xunit;

// Reports from their pages: postil check points, withdrawing a submitted report, cross-table checks, the chosen
// reports, auto-fill, the exchange with the upper system, template descriptions and the information check; on rows
// made here and removed again.
namespace Stat.Tests
{
    public class ReportSubmissionChecksAndExchangeTests
    {
        static string Id() { return Guid.NewGuid().ToString(); }

        /// <summary>Where the page's link with the given id leads (a file the action wrote).</summary>
        static string Link(string page, string id)
        {
            return WebUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Match(page, "id=\"" + id + "\" href=\"([^\"]*)\"").Groups[1].Value);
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
        public void FilterCheckOfASystemWithoutACurrentPeriodAnswersItsPage()
        {
            CookieContainer jar = Site.LogOn();
            Site.Get("/stat/statIndex.do?SystemId=2016", jar);
            Assert.Contains("id=\"done\"", Site.Get("/stat/FilterCheckAction.do", jar));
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
        public void ReportUnderReviewKeepsItsStateWhenSubmittedAgain()
        {
            string tid = Db.Template("复报表");
            string[] lower = Db.LowerNode("复报节点", tid);
            string uid = lower[3], submit = "/stat/SubmitAction.do?type=S&isAll=false&Uid=" + uid + "&Cid=" + Db.Cid;
            try
            {
                CookieContainer jar = Site.LogOn(lower[1]);
                Site.Get(submit, jar);
                Site.Get("/stat/UpdateStateAction.do?type=shenhe&Uid=" + uid + "&Cid=" + Db.Cid + "&Gid=" + Db.Gid + "&Tid=" + tid);
                Assert.Contains("数据审核中不能上报", Site.Get(submit, jar));
                Assert.Equal("4", Db.Scalar("select State from Stat_RptUnitSubmit where Uid = @p0", uid).ToString());
            }
            finally { Db.Drop(tid, uid); Db.DropNode(lower); }
        }

        [Fact]
        public void ReportUnderReviewKeepsItsStateWhenSentToTheUpperNodeAgain()
        {
            string tid = Db.Template("再报表");
            string[] lower = Db.LowerNode("再报节点", tid);
            string uid = lower[3];
            try
            {
                CookieContainer jar = Site.LogOn(lower[1]);
                Site.Get("/stat/SubmitDataAction.do?UID=" + uid + "&CID=" + Db.Cid, jar);
                Site.Get("/stat/UpdateStateAction.do?type=shenhe&Uid=" + uid + "&Cid=" + Db.Cid + "&Gid=" + Db.Gid + "&Tid=" + tid);
                Assert.Contains("数据审核中不能上报", Site.Get("/stat/SubmitDataAction.do?UID=" + uid + "&CID=" + Db.Cid, jar));
                Assert.Equal("4", Db.Scalar("select State from Stat_RptUnitSubmit where Uid = @p0", uid).ToString());
            }
            finally { Db.Drop(tid, uid); Db.DropNode(lower); }
        }

        [Fact]
        public void SubmitPageOfAUnitWhoseNodeIsNotInTheSystemsTreeIsShown()
        {
            string tid = Db.Template("无树表");
            string[] lower = Db.LowerNode("无树节点", tid);
            try
            {
                CookieContainer jar = Site.LogOn(lower[1]);
                Db.Exec("delete from Z_Node_PartyStat_R where NodeID = @p0", lower[0]);
                Assert.Contains("<h1>上报：无树节点</h1>", Site.Get("/stat/ShowSubmitInfoAction.do?UID=" + lower[3] + "&CID=" + Db.Cid, jar));
            }
            finally { Db.Drop(tid, lower[3]); Db.DropNode(lower); }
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
        public void AutoFillOverAUnitsWholeCatalogRunsForItsTemplates()
        {
            string tid = Db.Template("整年提数表");
            string uid = Db.Unit("整年提数单位", Db.Top, tid);
            try
            {
                Assert.Contains("生成完毕", Site.Get("/stat/GenSpAction.do?Cid=" + Db.Cid + "&Tid=" + tid));
                Assert.Contains("<span id=\"result\">success</span>", Site.Get("/stat/AutoDataTidsAction.do?Uid=" + uid + "&Cid=" + Db.Cid));
            }
            finally
            {
                Db.Exec("drop procedure [Stat_AutoData" + tid + "]");
                Db.Drop(tid, uid);
            }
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
                string path = Link(Site.Get("/stat/SubmitToZENVEREXAction.do?type=S&Uid=" + uid + "&Cid=" + Db.Cid), "filePath");
                string name = path.Substring(path.LastIndexOf('/') + 1);
                byte[] zip;
                using (WebClient web = new WebClient()) zip = web.DownloadData(Site.Url + "/modules/stat/doc/" + Uri.EscapeDataString(name));
                Db.Exec("delete from [Stat_RptData" + Db.Cid + "] where Uid = @p0", uid);

                Assert.Contains("数据接收成功", Site.Upload("/stat/AcceptDataFromZENVEREXAction.do?Cid=" + Db.Cid, "file", name, zip, Site.LogOn("admin")));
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
                string url = Link(Site.Get("/stat/OutPutDescAction.do?Tid=" + tid), "repath");
                Assert.EndsWith("/desc.doc", url);
                using (WebClient web = new WebClient()) Assert.Equal("DOC1", web.DownloadString(Site.Url + url));
            }
            finally { Db.Exec("delete from Stat_RptTemplateDsc_Files where FileId = @p0", tid); Db.Drop(tid); }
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

    }
}
