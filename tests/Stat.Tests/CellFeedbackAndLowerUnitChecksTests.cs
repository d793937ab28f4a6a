using System;
using Xunit;

// From a unit's report page: feedback on its cells and its confirmation, and the check of the lower units' reports.
namespace Stat.Tests
{
    public class CellFeedbackAndLowerUnitChecksTests
    {
        [Fact]
        public void FeedbackOnCellsIsGivenAndConfirmedFromTheReportPage()
        {
            string tid = Db.Template("反馈表"), uid = Db.Unit("反馈单位", Db.Top, tid), fb = "[Stat_RptFeedbackInfo" + Db.Cid + "]";
            string keys = "/stat/ShowPageAction.do?UID=" + uid + "&CID=" + Db.Cid + "&gid=" + Db.Gid + "&tid=" + tid;
            try
            {
                Assert.Contains("action=\"/stat/FeedSave.do\"", Site.Get(keys));
                Site.Post("/stat/FeedSave.do", "vUid", uid, "vCid", Db.Cid, "vTid", tid, "RelRid", "1", "RowId", "1", "ColId", "1", "val", "5", "valData", "偏大");
                Assert.Contains("反馈已保存", Site.Post("/stat/FeedSave.do", "vUid", uid, "vCid", Db.Cid, "vTid", tid, "RelRid", "1", "RowId", "2", "ColId", "1", "val", "", "valData", "请核实"));
                Assert.Contains("没有可撤回的反馈", Site.Post("/stat/FeedSave.do", "vUid", uid, "vCid", Db.Cid, "vTid", tid, "RelRid", "1", "RowId", "2", "ColId", "2", "val", "", "valData", ""));
                Assert.Contains("value=\"" + uid + "," + tid + ",1,2,1§\"", Site.Get(keys));
                Site.Post("/stat/FeedBackConfirm.do", "CID", Db.Cid, "count", "1", "shenhe", "1", "feedbackarr", uid + "," + tid + ",1,1,1§", "feedbackarr", uid + "," + tid + ",1,2,1§");
                Assert.Equal(2L, Convert.ToInt64(Db.Scalar("select count(*) from " + fb + " where Uid = @p0 and ValCmd = '1'", uid)));
                Assert.Contains("反馈表第2行第1列有以下审核信息", Db.Scalar("select ErrDsc from Stat_RptUnits where Uid = @p0", uid).ToString());
            }
            finally
            {
                Db.Exec("delete from " + fb + " where Uid = @p0", uid);
                Db.Drop(tid, uid);
            }
        }

        [Fact]
        public void LowerUnitsAreCheckedFromTheUpperUnitsReportPage()
        {
            string tid = Db.Template("反向校核表"), uid = Db.Unit("反向单位", Db.Top, tid);
            try
            {
                Db.Exec("insert into Stat_RptCheckCdt (Tid, CheckScope, CheckType, CheckCdt, CheckDsc) values (@p0, '1', '1', '1>=2', '上行不小于下行')", tid);
                Db.Exec("insert into [Stat_RptData" + Db.Cid + "] (Uid, Tid, RelRid, RowId, ColId, Val, V_Type) values (@p0, @p1, 1, 1, 1, 1, 0), (@p0, @p1, 1, 2, 1, 5, 0)", uid, tid);
                Assert.Contains("action=\"/stat/ReverseAction.do\"", Site.Get("/stat/ShowPageAction.do?UID=" + Db.Top + "&CID=" + Db.Cid + "&gid=" + Db.Gid + "&tid=" + tid));
                string page = Site.Post("/stat/ReverseAction.do", "paraList", Db.Top + "," + Db.Cid + "," + Db.Gid + "," + tid + ",1");
                Assert.Contains("<td>" + uid + "</td><td>1</td><td>1</td><td>上行不小于下行</td><td>第1行第1列的值1 小于 第2行第1列的值5</td>", page);
                Assert.Contains("下级单位未发现错误", Site.Post("/stat/ReverseAction.do", "paraList", Db.Top + "," + Db.Cid + "," + Db.Gid + "," + tid + ",2"));
            }
            finally { Db.Drop(tid, uid); }
        }
    }
}
