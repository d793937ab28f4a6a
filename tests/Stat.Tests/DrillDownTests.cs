using System.Text.RegularExpressions;
using Xunit;

namespace Stat.Tests
{
    /// <summary>A template's check point, opened from its check page (009 StatQueryResultAction).</summary>
    public class DrillDownTests
    {
        [Fact]
        public void ACheckPointsRowsAreListedAndPagedFromTheTemplatesCheckPage()
        {
            string tid = Db.Template("钻取表");
            string a = Db.Unit("钻取甲", Db.Top, tid), b = Db.Unit("钻取乙", Db.Top, tid);
            Db.Exec("insert into Stat_RptCheckPoint (Id, Tid, SqlStr, SqlName) values (1, @p0, @p1, '钻取')", tid,
                "select U.Name as 单位名称 from Stat_RptUnits U inner join Stat_RptUnitRptRelate R on R.Uid = U.Uid where R.Tid = '" + tid + "'");
            bool stateGone = false;
            try
            {
                string form = "action=\"/dquery/StatQueryResultAction.do\"><input type=\"hidden\" name=\"TemplateID\" value=\"" + tid + "\"><input type=\"hidden\" name=\"QueryID\" value=\"1\">";
                Assert.Contains(form, Site.Get("/stat/createPostilLjjhAction.do?Tid=" + tid));
                string page = Site.Post("/dquery/StatQueryResultAction.do", "TemplateID", tid, "QueryID", "1", "uid", "", "pagesize", "1");
                Assert.Contains("共 2 条，第 1 / 2 页", page);
                string next = Regex.Match(page, "<a href=\"([^\"]*)\">下一页").Groups[1].Value.Replace("&amp;", "&");
                Assert.Contains("第 2 / 2 页", Site.Get("/dquery/StatQueryResultAction.do" + next));
                page = Site.Post("/dquery/StatQueryResultAction.do", "TemplateID", tid, "QueryID", "1", "uid", b);
                Assert.Contains("<td>钻取乙</td>", page);
                Assert.DoesNotContain("钻取甲", page);
                Assert.Contains("no SqlStr Find", Site.Post("/dquery/StatQueryResultAction.do", "TemplateID", tid, "QueryID", "2", "uid", ""));
                Db.Exec("delete from Stat_RptNodeState where SystemID = 2015 and NodeId = @p0", Db.Root);
                stateGone = true;
                Assert.Contains("共 0 条", Site.Post("/dquery/StatQueryResultAction.do", "TemplateID", tid, "QueryID", "1", "uid", ""));
            }
            finally
            {
                if (stateGone) Db.Exec("insert into Stat_RptNodeState (SystemID, NodeId, Pid) values (2015, @p0, @p1)", Db.Root, Db.Pid);
                Db.Exec("delete from Stat_RptCheckPoint where Tid = @p0", tid);
                Db.Drop(tid, a, b);
            }
        }
    }
}
