using System;
using System.IO;
using Xunit;

// The system customisation pages (xtdz): the output-condition definition split by flagView, and the SQL analysis.
namespace FormDesign.Tests
{
    public class OutputDefinitionAndSqlAnalysisTests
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
        public void OutputDefinitionFirstOpenedEmptyIsSavedAfterwards()
        {
            string name = "fd" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string file = Path.Combine(Site.Web, "modules", "report", "doc", name + ".data.definition.xml");
            try
            {
                string url = "/xtdz/GetOutPutSQLDefinition.do?filename=" + name + "&fileDataSource=ds&flag=view";
                Site.Get(url);   // opening a new definition creates its file empty
                Site.Post("/xtdz/SaveOutPutSQLDefinition.do", "filename", name, "filedatasource", "ds", "jsdata", "[{\"FldCod\":\"A0101\",\"flagView\":\"1\"}]");
                Assert.Contains("A0101", Site.Get(url));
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
