using System;
using System.Net;
using Xunit;

// Cadre web module (061): statistics and reports: the part-time cadres report, a statistic run through its
// procedure and kept for the next visit, and a report's description found by its procedure name. Rows a
// test adds get fresh keys and are removed again.
namespace GBXXGLWeb.Tests
{
    public class StatisticsReportsTests
    {
        static string Name(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 6); }

        [Fact]
        public void Reports_APartTimePostIsListedInThePartTimeCadresReport()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key(), name = Name("兼职");
            try
            {
                Db.Exec("insert into A01 (A00, A0101, A0104, A0107) values (@p0, @p1, '1', '1970-01-01')", a00, name);
                Db.Exec("insert into A01_Function (A00) values (@p0)", a00);
                Db.Exec("insert into BJJA94 (A00, BJJA9408, BJJA9409, BJJA9411) values (@p0, '1', '某学会会长', '2020-01-02')", a00);
                Assert.Contains("<td>" + name + "</td><td>男</td><td>1970.01</td><td></td><td>某学会会长</td><td></td><td>2020-01-02</td>",
                    Site.Send("/gbxxgl/GBFXReport_jzgbxxylbAction.do", null, jar));
            }
            finally { foreach (string t in new[] { "A01", "A01_Function", "BJJA94" }) Db.Exec("delete from " + t + " where A00 = @p0", a00); }
        }

        [Fact]
        public void Statistic_RunsItsProcedureAndKeepsTheResultForTheNextVisit()
        {
            CookieContainer jar = Site.LogOn();
            string proc = Name("stat_"), a00 = Db.Key(), name = Name("统");
            try
            {
                Db.Exec("insert into A01 (A00, A0101) values (@p0, @p1)", a00, name);
                Db.Exec("CREATE PROCEDURE " + proc + " (@NodeID varchar(36), @userID varchar(36)) AS SELECT '" + name + "' AS [sql], COUNT(*) AS val, '' AS con, 1 AS rowNum FROM A01 WHERE A0101 = '" + name + "'");
                Assert.Contains("结果 1#", Site.Send("/gbxxgl/StatAction.do?name=" + proc + "&procpara=" + Uri.EscapeDataString("@NodeID|@userID"), null, jar));
                Assert.Contains("条件 " + name + "#", Site.Send("/gbxxgl/StatAction.do?isLoad=1&name=" + proc, null, jar));
            }
            finally
            {
                Db.Exec("delete from StatValue where statname = @p0", proc);
                Db.Exec("drop procedure " + proc);
                Db.Exec("delete from A01 where A00 = @p0", a00);
            }
        }

        [Fact]
        public void ReportDescription_IsShownByTheProcedureName()
        {
            CookieContainer jar = Site.LogOn();
            string proc = Name("proc_");
            try
            {
                Assert.Contains("没有报表说明!", Site.Send("/gbxxgl/StatBaoBiaoAction.do?name=" + proc, null, jar));
                Db.Exec("insert into s_StatInfo (StatName, StatDesc, StatInfo) values (@p0, '干部年龄结构', '按年龄段统计')", proc);
                Assert.Contains("干部年龄结构 按年龄段统计", Site.Send("/gbxxgl/StatBaoBiaoAction.do?name=" + proc, null, jar));
            }
            finally { Db.Exec("delete from s_StatInfo where StatName = @p0", proc); }
        }
    }
}
