using System;
using System.Data;
using Xunit;

// Units and periods from their pages: the units' order, organisations, chosen reports and their joint check,
// the unit information check, the unit lists and tree while other nodes have periods, and the period tree; on rows
// made here and removed again.
namespace Stat.Tests
{
    public class UnitsAndPeriodsTests
    {
        static string Id() { return Guid.NewGuid().ToString(); }

        [Fact]
        public void UnitOrderIsSavedFromTheUnitsPage()
        {
            string a = Db.Unit("顺序甲", Db.Top, Db.Tid), b = Db.Unit("顺序乙", Db.Top, Db.Tid);
            try
            {
                Site.Post("/stat/ChangePartyOrder.do", "uids", b + "," + a);
                Assert.Equal("1,0", Db.Scalar("select Uorder from Stat_RptUnits where Uid = @p0", a) + "," + Db.Scalar("select Uorder from Stat_RptUnits where Uid = @p0", b));
            }
            finally
            {
                foreach (string u in new[] { a, b })
                    foreach (string t in new[] { "Stat_RptUnits", "Stat_RptUnits_Periods_R", "Stat_RptUnitRptRelate" })
                        Db.Exec("delete from " + t + " where Uid = @p0", u);
                Db.Exec("delete from Stat_RptUnits_Hiber where DmCod in (@p0, @p1)", a, b);
            }
        }

        [Fact]
        public void UnitsOrganisationsAreSavedFromTheUnitPageAndReplaceTheOldOnes()
        {
            string tid = Db.Template("组织范围表"), uid = Db.Unit("组织范围单位", Db.Top, tid), a = Id(), b = Id();
            try
            {
                Assert.Contains("组织范围", Site.Get("/stat/ListStat_RptUnitsAction.do"));
                Assert.Contains("name=\"uid\" value=\"" + uid + "\"", Site.Get("/stat/ManageUnitTreeAction.do?uid=" + uid));
                Site.Post("/stat/SaveRelAction.do", "uid", uid, "parentid", "", "str", a, "str", b);
                Assert.Equal(2L, Convert.ToInt64(Db.Scalar("select count(*) from Stat_RptUnitRel where Uid = @p0", uid)));
                string page = Site.Post("/stat/SaveRelAction.do", "uid", uid, "parentid", "", "str", b);
                Assert.Equal(b, Db.Scalar("select RelB00 from Stat_RptUnitRel where Uid = @p0", uid).ToString());
                Assert.Contains("value=\"" + b + "\" checked", page);
            }
            finally
            {
                Db.Exec("delete from Stat_RptUnitRel where Uid = @p0", uid);
                Db.Drop(tid, uid);
            }
        }

        [Fact]
        public void ReportsChosenForAUnitOnItsPageAreSavedAndAMalformedListIsReported()
        {
            string tid = Db.Template("选择表"), uid = Db.Unit("选择单位", Db.Top, Db.Tid);
            try
            {
                string cgt = Db.Cid + "," + Db.Gid + "," + tid;
                string page = Site.Get("/stat/SelectReportAction.do?Uid=" + uid);
                Assert.Contains("<td>" + cgt + "</td>", page);
                Assert.Contains(">" + Db.Cid + "," + Db.Gid + "," + Db.Tid + "</textarea>", page);
                Assert.Contains("保存成功", Site.Post("/stat/SelectReportSave.do", "Uid", uid, "CGTIDs", Db.Cid + "," + Db.Gid + "," + Db.Tid + ";" + cgt));
                Assert.Equal(2, Convert.ToInt32(Db.Scalar("select count(*) from Stat_RptUnitRptRelate where Uid = @p0", uid)));
                Assert.Contains("出现异常", Site.Post("/stat/SelectReportSave.do", "Uid", uid, "CGTIDs", cgt + ";" + Db.Cid));
                Assert.Contains("/stat/ResetReportAction.do?uid=" + uid, Site.Get("/stat/SelectReportAction.do?Uid=" + uid));
                Site.Get("/stat/ResetReportAction.do?uid=" + uid);
                Assert.Equal(0, Convert.ToInt32(Db.Scalar("select count(*) from Stat_RptUnitRptRelate where Uid = @p0", uid)));
            }
            finally
            {
                Db.Exec("delete from Stat_RptUnitRptRelate where Uid = @p0", uid);
                Db.Drop(tid, uid);
            }
        }

        [Fact]
        public void ChosenReportsWithAnUnknownTemplateLeaveTheUnitsReportsAsTheyWere()
        {
            string tid = Db.Template("原有表"), uid = Db.Unit("原有单位", Db.Top, tid);
            try
            {
                Assert.Contains("出现异常", Site.Post("/stat/SelectReportSave.do", "Uid", uid, "CGTIDs", Db.Cid + "," + Db.Gid + "," + Db.Tid + ";" + Db.Cid + "," + Db.Gid + "," + Id()));
                Assert.Equal(tid, Db.Scalar("select cast(Tid as char) from Stat_RptUnitRptRelate where Uid = @p0", uid));
            }
            finally { Db.Drop(tid, uid); }
        }

        [Fact]
        public void UnitsChosenReportsAreCheckedTogetherFromTheirPage()
        {
            string tid = Db.Template("批量校核表"), uid = Db.Unit("批量校核单位", Db.Top, tid);
            try
            {
                Site.Post("/stat/SaveCheckInfoAction.do", "curTid", tid, "Check", "1>=2#", "CheckDsc", "一行不小于二行#", "CheckType", "0#", "TextPageNum", "2");
                Site.PostXml("/stat/SaveAction.do?uid=" + uid + "&cid=" + Db.Cid + "&gid=" + Db.Gid + "&tid=" + tid,
                    "<Workbook><Styles/><Worksheet><Table><Row Index=\"3\"><Cell Index=\"2\"><Data>1</Data></Cell></Row><Row Index=\"4\"><Cell Index=\"2\"><Data>5</Data></Cell></Row></Table></Worksheet></Workbook>");
                Assert.Contains("name=\"tidlist\" size=\"80\" value=\"" + tid + "\"", Site.Get("/stat/SelectReportAction.do?Uid=" + uid));
                Assert.Contains("<td>一行不小于二行</td><td>第1行第1列的值1 小于 第2行第1列的值5</td>", Site.Post("/stat/MutiCheckAction.do", "uidlist", uid, "tidlist", tid));
            }
            finally
            {
                Db.Exec("delete from Stat_RptUnitRptRelate where Uid = @p0", uid);
                Db.Drop(tid, uid);
            }
        }

        [Fact]
        public void UnitInformationCheckPageCarriesTheUnitTypeIntoTheNewUnitForm()
        {
            Assert.Contains("/stat/ToEditUnitInfoAction.do?type=gb", Site.Get("/stat/statIndex.do"));
            Assert.Contains("name=\"utype\" value=\"2\"", Site.Get("/stat/ToEditUnitInfoAction.do?type=gb&utype=2"));
        }

        [Fact]
        public void UnitListsAndTheUnitTreeAnswerWhileAnotherNodeHasACurrentPeriod()
        {
            string tid = Db.Template("两节点表"), a = Db.Unit("两节点上级", Db.Top, tid), b = Db.Unit("两节点下级", a, tid), node = Id();
            Db.Exec("insert into Stat_RptNodeState (SystemID, NodeId, Pid) values (2015, @p0, @p1)", node, Id());
            try
            {
                Assert.Contains("<td>两节点下级</td>", Site.Get("/stat/ListStat_RptUnitsAction.do?Uid=" + a));
                Assert.Contains("<li>两节点下级", Site.Get("/stat/UnitsTreeAction.do?parentid=" + a));
                Assert.Contains("<td>两节点上级</td>", Site.Get("/stat/ListStat_RptUnitsAction.do"));
            }
            finally
            {
                Db.Exec("delete from Stat_RptNodeState where NodeId = @p0", node);
                Db.Drop(tid, a, b);
            }
        }

        [Fact]
        public void UnitListLeadsToEachUnitsLowerUnitsAndPagesThroughThem()
        {
            string tid = Db.Template("分页表"), top = Db.Unit("分页上级", Db.Top, tid);
            var units = new System.Collections.Generic.List<string> { top };
            try
            {
                for (int i = 1; i <= 21; i++)
                {
                    units.Add(Db.Unit("分页下级" + i, top, tid));
                    Db.Exec("update Stat_RptUnits set Uorder = @p1 where Uid = @p0", units[i], i);
                }
                units.Add(Db.Unit("分页再下级", units[1], tid));
                string page = Site.Get("/stat/ListStat_RptUnitsAction.do?Uid=" + top);
                Assert.Contains("<td>分页下级20</td>", page);
                Assert.DoesNotContain("<td>分页下级21</td>", page);
                string next = System.Text.RegularExpressions.Regex.Match(page, "href=\"([^\"]*)\">下一页<").Groups[1].Value;
                Assert.Contains("<td>分页下级21</td>", Site.Get("/stat/ListStat_RptUnitsAction.do" + System.Net.WebUtility.HtmlDecode(next)));
                Assert.Contains("<td>分页再下级</td>", Site.Get("/stat/ListStat_RptUnitsAction.do?Uid=" + units[1]));
                Assert.Contains("href=\"/stat/ListStat_RptUnitsAction.do?Uid=" + units[1] + "\">下级单位<", page);
                Assert.Contains("href=\"/stat/ListStat_RptUnitsAction.do?Uid=" + top + "\">返回列表<", Site.Get("/stat/UpdateStat_RptUnitsAction.do?bap_sys_id=" + units[1] + "&ParentUid=" + top));
            }
            finally { Db.Drop(tid, units.ToArray()); }
        }

        [Fact]
        public void PeriodsPageListsThePeriodsWithTheirLinks()
        {
            string pid = Id(), node = Id();
            Db.Exec("insert into Stat_RptNodePeriods (Pid, SystemID, NodeId, Description, OrderID) values (@p0, 2015, @p1, '测试时期', 9)", pid, Db.Root);
            Db.Exec("insert into Stat_RptNodeState (SystemID, NodeId, Pid) values (2015, @p0, @p1)", node, Id());
            try
            {
                // another node has a current period too; the node's own is shown and not offered again
                string page = Site.Get("/stat/PeriodsTreeAction.do");
                Assert.Contains("<p>当前时期 " + Db.Pid + "</p>", page);
                Assert.Contains("<td>测试时期</td><td>" + pid + "</td>", page);
                Assert.Contains("/stat/SelectCurrentPeriodsAction.do?Pid=" + pid, page);
                Assert.DoesNotContain("/stat/SelectCurrentPeriodsAction.do?Pid=" + Db.Pid, page);
            }
            finally
            {
                Db.Exec("delete from Stat_RptNodeState where NodeId = @p0", node);
                Db.Exec("delete from Stat_RptNodePeriods where Pid = @p0", pid);
            }
        }
    }
}
