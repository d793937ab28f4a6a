using System;
using System.Data;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

// The statistics module (006/020) against the started site and database: one test per joined job
// group, on the seeded catalog/group/period and on templates and units made here and removed again.
namespace Stat.Tests
{
    public class StatTests
    {
        /// <summary>The data-entry client's workbook: sheet 0 with the given (row, col, text) cells.</summary>
        static string Book(params object[] cells)
        {
            string rows = "";
            for (int i = 0; i < cells.Length; i += 3)
                rows += "<Row Index=\"" + cells[i] + "\"><Cell Index=\"" + cells[i + 1] + "\"><Data>" + cells[i + 2] + "</Data></Cell></Row>";
            return "<Workbook><Styles/><Worksheet><Table>" + rows + "</Table></Worksheet></Workbook>";
        }

        static string Keys(string uid, string tid) { return "uid=" + uid + "&cid=" + Db.Cid + "&gid=" + Db.Gid + "&tid=" + tid; }

        [Fact]
        public void EntryPutsTheSystemAndCurrentPeriodInTheSession()
        {
            string page = Site.Get("/stat/statIndex.do?SystemId=2015");
            Assert.Contains("系统 2015，当前时期 2026年 (" + Db.Pid + ")", page);
        }

        [Fact]
        public void CatalogAddMakesItsDataTablesAndDeleteDropsThem()
        {
            Assert.StartsWith("redirect:/stat/ListStat_RptCatalogAction.do",
                Site.Post("/stat/AddStat_RptCatalogAction.do", "actionAdd=1&Name=测试年度&SystemId=2015&StartTime=2030-01-01&EndTime=2030-12-31&OrderId=9"));
            string cid = Db.Query("select Cid from Stat_RptCatalog where Name = '测试年度'").Rows[0][0].ToString();
            try
            {
                Assert.Contains(cid, Site.Get("/stat/ListStat_RptCatalogAction.do"));
                Assert.Equal(0, Db.Query("select count(*) from [Stat_RptData" + cid + "]").Rows[0][0]);
            }
            finally { Site.Get("/stat/DeleteStat_RptCatalogAction.do?bap_sys_id=" + cid); }
            Assert.Equal(0, Db.Query("select count(*) from Stat_RptCatalog where Cid = @p0", cid).Rows[0][0]);
            Assert.Equal(0, Db.Query("select count(*) from information_schema.tables where table_name = @p0", "stat_rptdata" + cid).Rows[0][0]);
        }

        [Fact]
        public void CatalogsAndPeriodsDeletedAsAListLoseTheirDataTablesAndYearLinks()
        {
            string[] cids = new string[2], pids = { Guid.NewGuid().ToString(), Guid.NewGuid().ToString() };
            for (int i = 0; i < 2; i++)
            {
                Site.Post("/stat/AddStat_RptCatalogAction.do", "actionAdd=1&Name=同删年度" + i + "&SystemId=2015&StartTime=2031-01-01&EndTime=2031-12-31&OrderId=9");
                cids[i] = Db.Query("select Cid from Stat_RptCatalog where Name = @p0", "同删年度" + i).Rows[0][0].ToString();
                Db.Exec("insert into Stat_RptNodePeriods (Pid, SystemID, NodeId, Description, OrderID) values (@p0, 2015, @p1, '2031年', 9)", pids[i], Db.Root);
                Db.Exec("insert into Stat_RptPeriodsCatalog_R (Pid, Cid, CidDesc) values (@p0, @p1, '2031')", pids[i], Db.Cid);
            }
            Site.Get("/stat/DeleteStat_RptCatalogAction.do?bap_sys_id=" + Uri.EscapeDataString("'" + cids[0] + "','" + cids[1] + "'"));
            Site.Get("/stat/DeleteStat_RptNodePeriodsAction.do?bap_sys_id=" + Uri.EscapeDataString("'" + pids[0] + "','" + pids[1] + "'"));
            for (int i = 0; i < 2; i++)
            {
                Assert.Equal(0, Db.Query("select count(*) from information_schema.tables where table_name = @p0", "stat_rptdata" + cids[i]).Rows[0][0]);
                Assert.Equal(0, Db.Query("select count(*) from Stat_RptPeriodsCatalog_R where Pid = @p0", pids[i]).Rows[0][0]);
            }
        }

        [Fact]
        public void DesignTreeLeadsFromCatalogToGroupToTemplateDesign()
        {
            Assert.Contains("/stat/GroupTreeAction.do?cid=" + Db.Cid, Site.Get("/stat/CatalogTreeAction.do"));
            Assert.Contains("/stat/TemplatesTreeAction.do?gid=" + Db.Gid, Site.Get("/stat/GroupTreeAction.do?cid=" + Db.Cid));
            string templates = Site.Get("/stat/TemplatesTreeAction.do?gid=" + Db.Gid + "&cid=" + Db.Cid);
            Assert.Contains("人员情况表", templates);
            Assert.Contains("/stat/DefineCheckAction.do?curTid=" + Db.Tid, templates);
        }

        [Fact]
        public void AreaIsCreatedRefusedWhenItOverlapsFoundAndDeleted()
        {
            string tid = Db.Template("区域表");
            try
            {
                string area = "tid=" + tid + "&sheet=1&startRow=5&startCol=2&Rnum=2&Cnum=3&TitleRow=4&TitleCol=1&Range=KuangWai&SelectBianHao=2&BianHao=NewBianHao&RelRow=1&RelCol=1";
                Assert.Equal("", Site.Post("/stat/CreateAreaAction.do", area));
                DataRow row = Db.Query("select ShId, AbsRow, AbsCol, RowNum, ColNum from Stat_RptAreaDfn where Tid = @p0 and RelRid = 2", tid).Rows[0];
                Assert.Equal(new object[] { 1, 5, 2, 2, 3 }, row.ItemArray);
                Assert.Equal("区域范围冲突！", Site.Post("/stat/CreateAreaAction.do", area.Replace("SelectBianHao=2", "SelectBianHao=3")));
                Assert.Equal("2|1|1", Site.Get("/stat/GetCurrentRangeAction.do?tid=" + tid + "&sheet=1&row=5&col=2"));
                Assert.Equal("5;2;2;3;", Site.Get("/stat/DeleteCurrentRangeAction.do?tid=" + tid + "&sheet=1&row=6&col=3"));
                Assert.Equal(1, Db.Query("select count(*) from Stat_RptAreaDfn where Tid = @p0", tid).Rows[0][0]);
            }
            finally { Db.Drop(tid); }
        }

        [Fact]
        public void AreaCrossingAnotherIsRefusedAndAnAreaIsDeletedFromItsFirstCell()
        {
            string tid = Db.Template("十字区域表");
            try
            {
                string area = "tid=" + tid + "&sheet=1&startRow=5&startCol=2&Rnum=1&Cnum=5&TitleRow=4&TitleCol=1&Range=KuangWai&SelectBianHao=2&BianHao=NewBianHao&RelRow=1&RelCol=1";
                Assert.Equal("", Site.Post("/stat/CreateAreaAction.do", area));
                // a column area across the row area: no corner of either lies in the other
                Assert.Equal("区域范围冲突！", Site.Post("/stat/CreateAreaAction.do", area.Replace("startRow=5&startCol=2&Rnum=1&Cnum=5", "startRow=3&startCol=4&Rnum=5&Cnum=1").Replace("SelectBianHao=2", "SelectBianHao=3")));
                Assert.Equal("5;2;1;5;", Site.Get("/stat/DeleteCurrentRangeAction.do?tid=" + tid + "&sheet=1&row=5&col=2"));
            }
            finally { Db.Drop(tid); }
        }

        [Fact]
        public void CellIndicatorIsSavedAndShownForItsCell()
        {
            string tid = Db.Template("指标表");
            try
            {
                string keys = "tid=" + tid + "&cid=" + Db.Cid + "&gid=" + Db.Gid + "&rid=1&row=3&col=3&Info=两倍";
                string blank = Site.Post("/stat/SaveCellReferAction.do", keys + "&content=");
                Assert.Contains("没有填写公式", blank);
                Assert.DoesNotContain("已保存", blank);
                // the result page says what was stored
                Assert.Contains("已保存区域 1 行 3 列 3 的指标：[1,1]*2", Site.Post("/stat/SaveCellReferAction.do", keys + "&content=" + Uri.EscapeDataString("[1,1]*2")));
                Assert.Equal("[1,1]*2", Db.Query("select ComptEqual from Stat_RptDataDfn where Tid = @p0 and RowId = 3 and ColId = 3", tid).Rows[0][0]);
                // the cell is named by its place on the sheet, inside area 1
                string page = Site.Get("/stat/CellReferAction.do?Tid=" + tid + "&cid=" + Db.Cid + "&gid=" + Db.Gid + "&sheet=0&row=3&col=3");
                Assert.Contains("两倍", page);
            }
            finally { Db.Drop(tid); }
        }

        [Fact]
        public void EnteredWorkbookIsStoredAsScaledWholeNumbers()
        {
            string tid = Db.Template("填报表");
            string uid = Db.Unit("填报单位", Db.Top, tid);
            try
            {
                string page = Site.PostXml("/stat/SaveAction.do?" + Keys(uid, tid), Book(3, 2, "12", 3, 3, "2.25", 4, 2, "-3", 4, 3, "0", 9, 9, "5"));
                Assert.Contains("success", page);
                // cells outside the area and zeros are not stored; decimals keep their places in V_Type
                Assert.Equal("1,1=12/0 1,2=225/2 2,1=-3/0", Db.Cells(uid, tid));
            }
            finally { Db.Drop(tid, uid); }
        }

        [Fact]
        public void ReportPagesEntryFormStartsFromTheStoredWorkbookSoAnEditedRowKeepsTheOthers()
        {
            string tid = Db.Template("页面填报表");
            string uid = Db.Unit("页面填报单位", Db.Top, tid);
            try
            {
                Site.PostXml("/stat/SaveAction.do?" + Keys(uid, tid), Book(3, 2, "12", 4, 3, "2.25"));
                string page = Site.Get("/stat/ShowPageAction.do?UID=" + uid + "&CID=" + Db.Cid + "&gid=" + Db.Gid + "&tid=" + tid);
                Match form = Regex.Match(page, "<textarea name=\"([^\"]*)\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline);
                Assert.Contains("<Row Index='3'><Cell Index='2'><Data Type='Number'>12</Data></Cell></Row>", form.Groups[2].Value);
                // row 4 edited, with a text that is no number (not stored) added; a text/plain form sends name=value
                string cells = form.Groups[2].Value.Replace(">2.25</Data></Cell>", ">5</Data></Cell><Cell Index='2'><Data>七</Data></Cell>");
                string body = WebUtility.HtmlDecode(form.Groups[1].Value) + "=" + WebUtility.HtmlDecode(cells);
                Assert.Contains("id=\"result\">success<", Site.PostXml("/stat/SaveAction.do?" + Keys(uid, tid), body, "text/plain"));
                Assert.Equal("1,1=12/0 2,2=5/0", Db.Cells(uid, tid));
            }
            finally { Db.Drop(tid, uid); }
        }

        [Fact]
        public void CheckRunRecordsEachFailingCellAndTheState()
        {
            string tid = Db.Template("校核表");
            string uid = Db.Unit("校核单位", Db.Top, tid);
            try
            {
                Db.Exec("insert into Stat_RptCheckCdt (Tid, CheckScope, CheckType, CheckCdt, CheckDsc) values (@p0, 1, 1, '1>=2', '第一行不小于第二行')", tid);
                Site.PostXml("/stat/SaveAction.do?" + Keys(uid, tid), Book(3, 2, "5", 3, 3, "1", 4, 2, "3", 4, 3, "4"));
                string page = Site.Get("/stat/CheckAction.do?type=T&" + Keys(uid, tid));
                Assert.Contains("第1行第2列的值1 小于 第2行第2列的值4", page);
                Assert.DoesNotContain("第1行第1列", page);
                Assert.Equal("2", Db.Query("select State from [Stat_RptCheckState" + Db.Cid + "] where Uid = @p0 and Tid = @p1", uid, tid).Rows[0][0]);

                Site.PostXml("/stat/SaveAction.do?" + Keys(uid, tid), Book(3, 2, "5", 3, 3, "4", 4, 2, "3", 4, 3, "4"));
                Site.Get("/stat/CheckAction.do?type=T&" + Keys(uid, tid));
                Assert.Equal("3", Db.Query("select State from [Stat_RptCheckState" + Db.Cid + "] where Uid = @p0 and Tid = @p1", uid, tid).Rows[0][0]);
            }
            finally { Db.Drop(tid, uid); }
        }

        [Fact]
        public void ComputeFormulaFillsItsCellFromTheEnteredOnes()
        {
            string tid = Db.Template("计算表");
            string uid = Db.Unit("计算单位", Db.Top, tid);
            try
            {
                Site.Post("/stat/SaveComptAction.do", "curTid=" + tid + "&UserContent=" + Uri.EscapeDataString("[2,2]=[1,1]+[1,2]-[2,1]"));
                Site.PostXml("/stat/SaveAction.do?" + Keys(uid, tid), Book(3, 2, "10", 3, 3, "2.5", 4, 2, "4"));
                // saving runs the template's compute formulas
                Assert.Equal("1,1=10/0 1,2=25/1 2,1=4/0 2,2=85/1", Db.Cells(uid, tid));
                Db.Exec("update [Stat_RptData" + Db.Cid + "] set Val = 6 where Uid = @p0 and Tid = @p1 and RowId = 2 and ColId = 1", uid, tid);
                Assert.Contains("success", Site.Get("/stat/ComputeAction.do?type=T&" + Keys(uid, tid)));
                Assert.Equal("1,1=10/0 1,2=25/1 2,1=6/0 2,2=65/1", Db.Cells(uid, tid));
            }
            finally { Db.Drop(tid, uid); }
        }

        [Fact]
        public void FormulasTypedOnePerLineAreEachComputedAndShownOnePerLine()
        {
            string tid = Db.Template("多式计算表");
            string uid = Db.Unit("多式计算单位", Db.Top, tid);
            try
            {
                // the third formula writes its constant without brackets, which the computation reports
                Site.Post("/stat/SaveComptAction.do", "curTid", tid, "UserContent", "[2,1]=[1,1]+[1,2]\r\n[2,2]=[1,1]*[2]\r\n[1,1]=[1,2]*2");
                Assert.Contains(">[2,1]=[1,1]+[1,2]&#10;[2,2]=[1,1]*[2]&#10;[1,1]=[1,2]*2</textarea>", Site.Get("/stat/DefineComptAction.do?curTid=" + tid));
                Site.PostXml("/stat/SaveAction.do?" + Keys(uid, tid), Book(3, 2, "6", 3, 3, "1.5"));
                Assert.Contains("<li>计算式[1,1]=[1,2]*2中计算阶段出现错误", Site.Get("/stat/ComputeAction.do?type=T&" + Keys(uid, tid)));
                Assert.Equal("1,1=6/0 1,2=15/1 2,1=75/1 2,2=12/0", Db.Cells(uid, tid));
            }
            finally { Db.Drop(tid, uid); }
        }

        [Fact]
        public void CollectSumsTheLowerUnitsIntoTheUpperOne()
        {
            string tid = Db.Template("汇总表");
            string top = Db.Unit("汇总单位", null, tid), a = Db.Unit("甲", top, tid), b = Db.Unit("乙", top, tid);
            try
            {
                Site.PostXml("/stat/SaveAction.do?" + Keys(a, tid), Book(3, 2, "1.5", 4, 3, "2"));
                Site.PostXml("/stat/SaveAction.do?" + Keys(b, tid), Book(3, 2, "3", 3, 3, "7"));
                Site.Get("/stat/CollectAction.do?isCollectData=true&isCollectPostil=false&" + Keys(top, tid));
                Assert.Equal("1,1=45/1 1,2=70/1 2,2=20/1", Db.Cells(top, tid));
            }
            finally { Db.Drop(tid, top, a, b); }
        }

        [Fact]
        public void ReportTreeListsTheUnitsCatalogGroupsAndTemplates()
        {
            string tid = Db.Template("树表");
            string uid = Db.Unit("树单位", Db.Top, tid);
            try
            {
                Assert.Contains("2026", Site.Get("/stat/RptTreeAction.do?uid=" + uid));
                Assert.Contains("基本情况", Site.Get("/stat/RptTreeAction.do?type=C&uid=" + uid + "&cid=" + Db.Cid));
                Assert.Contains("树表", Site.Get("/stat/RptTreeAction.do?type=G&uid=" + uid + "&cid=" + Db.Cid + "&gid=" + Db.Gid));
            }
            finally { Db.Drop(tid, uid); }
        }

        [Fact]
        public void GroupTypeIsSavedAsItsTypeAndTheGroupShowsInItsUnitTypesReportTree()
        {
            string tid = Db.Template("类型表"), uid = Db.Unit("类型单位", Db.Top, tid);
            Site.Post("/stat/AddStat_RptGroupsAction.do", "actionAdd", "1", "cid", Db.Cid, "Name", "类型组", "Description", "V说明", "GrpType", "1", "Cmpodr", "9");
            string gid = Db.Scalar("select Gid from Stat_RptGroups where Name = '类型组'").ToString();
            try
            {
                Assert.Equal(new object[] { "V说明", "1" }, Db.Query("select Description, GrpType from Stat_RptGroups where Gid = @p0", gid).Rows[0].ItemArray);
                Assert.Contains("<td>类型组</td><td>1</td>", Site.Get("/stat/ReportTreeAction.do?cid=" + Db.Cid + "&uid=" + uid));
                string form = "";
                foreach (Match m in Regex.Matches(Site.Get("/stat/UpdateStat_RptGroupsAction.do?bap_sys_id=" + gid + "&cid=" + Db.Cid), "name=\"([^\"]+)\" value=\"([^\"]*)\""))
                    form += m.Groups[1].Value + "=" + Uri.EscapeDataString(m.Groups[2].Value) + "&";
                Site.Post("/stat/UpdateStat_RptGroupsAction.do", form);
                Assert.Equal(new object[] { "V说明", "1" }, Db.Query("select Description, GrpType from Stat_RptGroups where Gid = @p0", gid).Rows[0].ItemArray);
            }
            finally { Site.Get("/stat/DeleteStat_RptGroupsAction.do?bap_sys_id=" + gid + "&cid=" + Db.Cid); Db.Drop(tid, uid); }
        }
    
        [Fact]
        public void LowerNodeSubmitsUpAndTheUpperNodeApprovesAndCollectsIt()
        {
            string tid = Db.Template("上报表");
            string[] lower = Db.LowerNode("上报节点", tid);
            string uid = lower[3];
            try
            {
                System.Net.CookieContainer jar = Site.LogOn(lower[1]);
                Site.PostXml("/stat/SaveAction.do?" + Keys(uid, tid), Book(3, 2, "8", 4, 3, "1.5"));
                Assert.Contains("success", Site.Get("/stat/SubmitAction.do?type=S&isAll=false&Uid=" + uid + "&Cid=" + Db.Cid, jar));
                DataRow sent = Db.Query("select SubmitUid, State from Stat_RptUnitSubmit where Uid = @p0 and Tid = @p1", uid, tid).Rows[0];
                Assert.Equal(new object[] { Guid.Parse(Db.Top), "2" }, sent.ItemArray);

                Site.Get("/stat/UpdateStateAction.do?type=shenhe&Uid=" + uid + "&Cid=" + Db.Cid + "&Gid=" + Db.Gid + "&Tid=" + tid);
                Assert.Equal("4", Db.Query("select State from Stat_RptUnitSubmit where Uid = @p0", uid).Rows[0][0]);
                Site.Get("/stat/CollectAction.do?isCollectData=true&isCollectPostil=false&" + Keys(Db.Top, tid));
                // the sums take the largest number of decimal places among the lower units
                Assert.Equal("1,1=80/1 2,2=15/1", Db.Cells(Db.Top, tid));
            }
            finally { Db.Drop(tid, uid); Db.DropNode(lower); }
        }
    
        [Fact]
        public void ChosenPeriodBecomesTheNodesCurrentOne()
        {
            Assert.Equal("redirect:/stat/statIndex.do", Site.Get("/stat/SelectCurrentPeriodsAction.do?Pid=" + Db.Pid));
            Assert.Equal(Guid.Parse(Db.Pid), Db.Query("select Pid from Stat_RptNodeState where SystemID = 2015 and NodeId = @p0", Db.Root).Rows[0][0]);
        }

        [Fact]
        public void YearsOfAPeriodAreCheckedOnTheirPageAndReplacedWhenSaved()
        {
            string pid = Guid.NewGuid().ToString();
            Db.Exec("insert into Stat_RptNodePeriods (Pid, SystemID, NodeId, Description, OrderID) values (@p0, 2015, @p1, '年度测试期', 9)", pid, Db.Root);
            try
            {
                Assert.Contains("/stat/CatalogToPeriodsAction.do?Pid=" + Db.Pid, Site.Get("/stat/statIndex.do?SystemId=2015"));
                string box = "name=\"CheckedStr\" value=\"" + Db.Cid + "\"";
                Assert.Contains(box + "> 2026</label>", Site.Get("/stat/CatalogToPeriodsAction.do?Pid=" + pid));
                // an empty entry in the list is passed over
                Assert.Equal("redirect:/stat/CatalogToPeriodsAction.do?Pid=" + pid, Site.Post("/stat/CatalogToPeriodsAction.do", "action", "save", "Pid", pid, "CheckedStr", Db.Cid + ","));
                Assert.Equal("2026年度统计", Db.Scalar("select CidDesc from Stat_RptPeriodsCatalog_R where Pid = @p0", pid));
                Assert.Contains(box + " checked> 2026</label>", Site.Get("/stat/CatalogToPeriodsAction.do?Pid=" + pid));
                Site.Post("/stat/CatalogToPeriodsAction.do", "action", "save", "Pid", pid);
                Assert.Equal(0L, Convert.ToInt64(Db.Scalar("select count(*) from Stat_RptPeriodsCatalog_R where Pid = @p0", pid)));
            }
            finally
            {
                Db.Exec("delete from Stat_RptPeriodsCatalog_R where Pid = @p0", pid);
                Db.Exec("delete from Stat_RptNodePeriods where Pid = @p0", pid);
            }
        }

        [Fact]
        public void TemplateFileIsUploadedAsTheRequestBody()
        {
            string tid = Db.Template("文件表");
            try
            {
                Site.PostXml("/stat/UpCellFileAction.do?curTid=" + tid, "CELL");
                Assert.Equal("CELL", System.Text.Encoding.ASCII.GetString((byte[])Db.Query("select FileCellData from Stat_RptTemplate_Files where FileId = @p0", tid).Rows[0][0]));
                Assert.Contains(tid, Site.Get("/stat/OpenCellTemplatesAction.do?tid=" + tid));
            }
            finally { Db.Exec("delete from Stat_RptTemplate_Files where FileId = @p0", tid); Db.Drop(tid); }
        }

        [Fact]
        public void ReviewPointsAreNumberedWithinTheirCatalogAndRenamed()
        {
            string cid = Guid.NewGuid().ToString();
            try
            {
                Site.Post("/stat/keyReviewPointsSaveAction.do", "optype=add&Name=要点一&IsMany=0&Cid=" + cid);
                Site.Post("/stat/keyReviewPointsSaveAction.do", "optype=add&Name=要点二&IsMany=1&Cid=" + cid);
                DataTable rows = Db.Query("select RecordId, Name, OrderId from Stat_RptKeyReviewPoints where Cid = @p0 order by OrderId", cid);
                Assert.Equal(new object[] { "要点一", 1, "要点二", 2 }, new[] { rows.Rows[0][1], rows.Rows[0][2], rows.Rows[1][1], rows.Rows[1][2] });
                Site.Post("/stat/keyReviewPointsSaveAction.do", "optype=edit&Name=改名&IsMany=0&RecordID=" + rows.Rows[0][0]);
                Assert.Equal("改名", Db.Query("select Name from Stat_RptKeyReviewPoints where RecordId = @p0", rows.Rows[0][0]).Rows[0][0]);
            }
            finally { Db.Exec("delete from Stat_RptKeyReviewPoints where Cid = @p0", cid); }
        }
    
        [Fact]
        public void ValueFilterBuildsAQueryThatFindsTheUnitsMeetingIt()
        {
            string tid = Db.Template("筛选表");
            string a = Db.Unit("大值单位", Db.Top, tid), b = Db.Unit("小值单位", Db.Top, tid);
            try
            {
                Site.PostXml("/stat/SaveAction.do?" + Keys(a, tid), Book(3, 3, "7.5"));
                Site.PostXml("/stat/SaveAction.do?" + Keys(b, tid), Book(3, 3, "2"));
                string page = Site.Post("/stat/dealToSQLAction.do", "Ccid=" + Db.Cid + "&Cgid=" + Db.Gid + "&Ctid=" + tid + "&hidevalue=1:1:2&desc=x&zuhe=&opra=" + Uri.EscapeDataString(">5"));
                string sql = System.Net.WebUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Match(page, "<pre id=\"result\">(.*?)</pre>", System.Text.RegularExpressions.RegexOptions.Singleline).Groups[1].Value);
                DataTable found = Db.Query(sql);
                Assert.Equal(1, found.Rows.Count);
                Assert.Equal("大值单位", found.Rows[0][1]);
                Assert.Equal(7.5, Convert.ToDouble(found.Rows[0][4]));
            }
            finally { Db.Drop(tid, a, b); }
        }
    }
}
