using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

// Issue 25, items 3-5: saving a record right after entering form design, the output-condition
// definition split by flagView, and the SQL analysis.
namespace FormDesign.Tests
{
    public class Issue25FormDesignTests
    {
        [Fact]
        public void RecordIsSavedAndDeletedStraightAfterEnteringFormDesign()
        {
            CookieContainer jar = Site.LogOn();
            Site.Send("/formdesign/BaseAction.do", null, jar);
            string name = "FD" + Guid.NewGuid().ToString("N").Substring(0, 6);
            string page = Site.Send("/formdesign/Save.do", "Table=A01&PK=&PKValue=&FormName=f&A0104=1&A0101=" + Uri.EscapeDataString(name), jar);
            string a00 = Convert.ToString(Site.Exec("SELECT A00 FROM A01 WHERE A0101=@p0", name));
            try
            {
                Assert.Contains("已保存：" + a00, page);
                Site.Send("/formdesign/Delete.do", "Table=A01&PK=A00&FormName=f&PKValue=" + a00, jar);
                Assert.Equal(0L, Site.Exec("SELECT COUNT(*) FROM A01 WHERE A0101=@p0", name));
                // a delete without its key names nothing and leaves the rows alone
                Assert.DoesNotContain("Exception", Site.Send("/formdesign/Delete.do", "Table=A01&FormName=f", jar));
            }
            finally { Site.Exec("DELETE FROM A01 WHERE A0101=@p0", name); }
        }
    }

    public class Issue25XtdzTests
    {
        [Fact]
        public void OutputDefinitionShowsConditionOrViewItems()
        {
            string name = "fd" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string file = Path.Combine(Site.Web, "modules", "report", "doc", name + ".data.definition.xml");
            try
            {
                Site.Post("/xtdz/SaveOutPutSQLDefinition.do", "filename", name, "filedatasource", "ds",
                    "jsdata", "[{\"FldCod\":\"A0101\",\"flagView\":\"1\"},{\"FldCod\":\"A0104\",\"flagView\":\"0\"}]");
                string url = "/xtdz/GetOutPutSQLDefinition.do?filename=" + name + "&fileDataSource=ds&flag=";
                string query = Site.Get(url + "query"), view = Site.Get(url + "view");
                Assert.True(query.Contains("A0104") && !query.Contains("A0101"));
                Assert.True(view.Contains("A0101") && !view.Contains("A0104"));
                Assert.DoesNotContain("A010", Site.Get(url + "other"));   // neither flag: no items
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void SqlAnalysisSplitsTheStatementUnlessAKeywordRepeats()
        {
            string page = Site.Post("/xtdz/AnalySqlStat.do", "sql",
                "select A01.A00, A01.A0101 as 姓名 from A01 left join A02 on A01.A00=A02.A00 where A01.A0104='1' order by A01.A0101");
            Assert.Contains("<td>a01.a00, a01.a0101 as 姓名</td><td>left join a02 on a01.a00=a02.a00</td><td>a01.a0104='1'</td><td>a01.a0101</td><td>a01</td><td>a00</td>", page);
            string nested = Site.Post("/xtdz/AnalySqlStat.do", "sql", "select A00 from A01 where A00 in (select A00 from A02)");
            Assert.Contains("<td>aaaa</td><td></td><td></td>", nested);
        }
    }
}
