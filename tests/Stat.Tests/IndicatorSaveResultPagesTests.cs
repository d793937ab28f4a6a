using System;
using Xunit;

// Statistics (020): the result pages of saving a template's check formulas (审核公式) and its cell indicator
// (单元格指标) say what was stored: the formulas given, or that none were and the old ones are gone.
namespace Stat.Tests
{
    public class IndicatorSaveResultPagesTests
    {
        [Fact]
        public void CheckFormulaAndCellIndicatorPagesSayWhatWasStored()
        {
            string tid = Db.Template("结果页表");
            try
            {
                Db.Exec("insert into Stat_RptCheckCdt (Tid, CheckScope, CheckType, CheckCdt, CheckDsc) values (@p0, 1, 1, '[1,1]>0', '旧')", tid);
                string empty = Site.Post("/stat/SaveCheckInfoAction.do", "curTid", tid, "Check", "", "CheckDsc", "", "CheckType", "", "TextPageNum", "1");
                Assert.Contains("没有存入审核公式", empty);
                Assert.DoesNotContain("已保存", empty);
                Assert.Null(Db.Scalar("select CheckCdt from Stat_RptCheckCdt where Tid = @p0", tid));
                Assert.Contains("已保存本表的审核公式：[1,2]>=0#", Site.Post("/stat/SaveCheckInfoAction.do", "curTid", tid, "Check", "[1,2]>=0#", "CheckDsc", "新#", "CheckType", "0#", "TextPageNum", "2"));
                Assert.Equal("[1,2]>=0", Db.Scalar("select CheckCdt from Stat_RptCheckCdt where Tid = @p0", tid));

                string keys = "tid=" + tid + "&cid=" + Db.Cid + "&gid=" + Db.Gid + "&rid=1&row=1&col=2&Info=";
                string blank = Site.Post("/stat/SaveCellReferAction.do", keys + "&content=");
                Assert.Contains("没有填写公式", blank);
                Assert.DoesNotContain("已保存", blank);
                Assert.Contains("已保存区域 1 行 1 列 2 的指标：[1,1]*2", Site.Post("/stat/SaveCellReferAction.do", keys + "&content=" + Uri.EscapeDataString("[1,1]*2")));
                Assert.Equal("[1,1]*2", Db.Scalar("select comptEqual from Stat_RptDataDfn where Tid = @p0 and RowId = 1 and ColId = 2", tid));
            }
            finally { Db.Drop(tid); }
        }
    }
}
