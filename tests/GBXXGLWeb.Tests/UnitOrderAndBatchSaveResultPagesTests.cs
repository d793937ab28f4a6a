using System;
using System.Net;
using Xunit;

// Cadre web module (061): the result pages of the unit order in a category (归口) and of the batch change
// (批量维护) say what the save did: saved only when given something to save and nothing failed, else why not.
namespace GBXXGLWeb.Tests
{
    public class UnitOrderAndBatchSaveResultPagesTests
    {
        static string Name(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 6); }

        [Fact]
        public void UnitOrderPage_SaysNothingWasSavedWhenNoUnitIsGiven()
        {
            string unit = Db.Key();
            try
            {
                Db.Unit(unit, Name("序"), null, null);
                string empty = Site.Post("/gbxxgl/GK2orderAction.do", "arrb00", "", "arrporder", "");
                Assert.Contains("没有要排序的单位，未保存", empty);
                Assert.DoesNotContain("已保存", empty);
                Assert.Contains("已保存单位顺序：单位 " + unit + "，顺序 7", Site.Post("/gbxxgl/GK2orderAction.do", "arrb00", unit, "arrporder", "7"));
                Assert.Equal("7", Db.Exec("select BJXB0123 from B01 where B00 = @p0", unit) + "");
            }
            finally { Db.DropUnit(unit); }
        }

        [Fact]
        public void BatchChangePage_GivesTheFailureWhenFewerRecordsThanPersonsAreGiven()
        {
            CookieContainer jar = Site.LogOn();
            Site.Send("/gbxxgl/GgxxglGuideAction.do", null, jar);   // enters the cadre system (1011), whose A0187A is open to batch change
            string a = Db.Key(), b = Db.Key();
            try
            {
                foreach (string p in new[] { a, b }) Db.Exec("insert into A01 (A00, A0101) values (@p0, @p1)", p, Name("批"));
                string form = "PersonsID=" + a + "," + b + "&personsAndRecord=&LastStr=" + a + ";n;A0187A:" + Uri.EscapeDataString("经济") + "." + b + ";n;A0187A:"
                    + Uri.EscapeDataString("法律") + "&ChangedColumnsCounts=1&CodeIdDescription=d,A0187A,u,s&tableId=A01&p_id=" + a + "," + b + "&type=WH";
                string bad = Site.Send("/gbxxgl/piliangweihu/batchUpdateAction.do", form + "&tempid=true&RecordsID=r1", jar);
                Assert.Contains("保存失败：", bad);
                Assert.DoesNotContain("已保存", bad);
                Assert.Contains("已保存信息集 A01 的修改", Site.Send("/gbxxgl/piliangweihu/batchUpdateAction.do", form + "&tempid=false&RecordsID=", jar));
                Assert.Equal("法律", Db.Exec("select A0187A from A01 where A00 = @p0", b));
            }
            finally { foreach (string p in new[] { a, b }) Db.Exec("delete from A01 where A00 = @p0", p); }
        }
    }
}
