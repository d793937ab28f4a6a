using System;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using Xunit;

// Units and covers from their pages: organisations made units, new units placed and renamed, units edited from
// the list and the tree with their stored fields, and covers saved and filled; on rows made here and removed again.
namespace Stat.Tests
{
    public class UnitsAndCoversTests
    {
        static string Id() { return Guid.NewGuid().ToString(); }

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
                // the form of the 新增 link on the list of the upper unit
                string page = Site.Get(WebUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Match(Site.Get("/stat/ListStat_RptUnitsAction.do?Uid=5ca70000-0000-4000-8000-0000000000e2"), "href=\"([^\"]*)\">新增<").Groups[1].Value));
                Site.Post(System.Text.RegularExpressions.Regex.Match(page, "<form method=\"post\" action=\"([^\"]*)\"").Groups[1].Value, "ParentUid", System.Text.RegularExpressions.Regex.Match(page, "name=\"ParentUid\"[^>]*value=\"([^\"]*)\"").Groups[1].Value, "Name", name, "Rptname", "r");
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
        public void UnitInformationFromTheUnitTreeShowsTheStoredFieldsAndASaveKeepsTheOnesNotChanged()
        {
            string tid = Db.Template("修改单位表"), uid = Db.Unit("修改单位", Db.Top, tid);
            try
            {
                Db.Exec("update Stat_RptUnits set Tel = '6601', UnitCode = '1100-01', ErrDsc = '数据与\"其他\"表一致', RelLeader = '主管甲' where Uid = @p0", uid);
                Assert.Contains("/stat/UpdateStat_RptUnitsAction.do?bap_sys_id=" + uid, Site.Get("/stat/ListStat_RptUnitsAction.do?Uid=" + Db.Top));
                string link = System.Text.RegularExpressions.Regex.Match(Site.Get("/stat/UnitsTreeAction.do?parentid=" + Db.Top), "href=\"([^\"]*bap_sys_id=" + uid + "[^\"]*)\">单位信息<").Groups[1].Value;
                string page = Site.Get(WebUtility.HtmlDecode(link));
                Assert.Contains("name=\"Tel\" value=\"6601\"", page);
                var fields = new System.Collections.Generic.List<string>();
                foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(page, "name=\"([^\"]+)\" value=\"([^\"]*)\""))
                    fields.AddRange(new[] { m.Groups[1].Value, m.Groups[1].Value == "Name" ? "树上改名" : WebUtility.HtmlDecode(m.Groups[2].Value) });
                // the save leads back to the list of the unit's upper unit
                Assert.Equal("redirect:/stat/ListStat_RptUnitsAction.do?Uid=" + Db.Top, Site.Post("/stat/UpdateStat_RptUnitsAction.do", fields.ToArray()));
                Assert.Equal(new object[] { 9, "树上改名", "修改单位", "6601", "1100-01", 1, "数据与\"其他\"表一致", "主管甲" }, Db.Query("select Uorder, Name, RptName, Tel, UnitCode, UnitType, ErrDsc, RelLeader from Stat_RptUnits where Uid = @p0", uid).Rows[0].ItemArray);
                Assert.Contains("<h1>出错</h1>", Site.Get("/stat/UpdateStat_RptUnitsAction.do?bap_sys_id="));
            }
            finally { Db.Drop(tid, uid); }
        }

        [Fact]
        public void UnitCheckFindsAnotherUnitWithTheSameReportName()
        {
            string tid = Db.Template("同名检查表"), uid = Db.Unit("同名检查单位", Db.Top, tid);
            try
            {
                Assert.Equal("success", Site.Post("/stat/JudgeUnitAction.do", "RptName", "同名检查单位", "Uid", "", "UnitType", "1", "name", "新检查单位").Trim());
            }
            finally { Db.Drop(tid, uid); }
        }
    }
}
