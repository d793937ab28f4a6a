using System;
using Xunit;

// Inflow members (流入党员, P4) from the tree's 其他人员: saved with their inflow data, which runs
// Dyxxgl_Update_MovePartyData, the saved page linking them as P4; deleted from their page, which runs
// Dyxxgl_Update_Data.
namespace Dyxxgl.Tests
{
    public class InflowMemberTests
    {
        const string M = "/dyxxgl/Manage/";

        static string SaveInflow(string name, string organ)
        {
            string page = Site.Post(M + "PartyPerson/UpdateA01.do", "allinfo", "?personid=&nodeid=" + Db.Node + "&organid=" + organ +
                "&organname=&stra01values=A0101￡" + name + "ЖA0104￡1ЖA0107￡1980-01-02&stra37values=&stra39values=&strc02values=&strbjja99values=" +
                "&strsuperxuelivalues=&strsuperxueweivalues=&strsuperzhichengvalues=&strBJJC09Values=&strbjja98values=BJJA9801￡2024-05-01");
            int i = page.IndexOf("personid=") + 9;
            Assert.Contains("personid=" + page.Substring(i, 36) + "&amp;pclass=P4", page);
            return page.Substring(i, 36);
        }

        [Fact]
        public void InflowMemberIsAddedWithItsInflowDataAndDeletedFromItsPage()
        {
            string branch = Db.Organ("流入支部", "631", "971");
            string a = null, b = null;
            try
            {
                Assert.Contains("strbjja98values=BJJA9801￡", Site.Get(M + "PartyPerson/EditPersonInfo.do?personbrouse=1&ap0101=" + branch + "&pclass=P4&organid=" + branch));
                Assert.Contains("参数获取失败", Site.Post(M + "PartyPerson/UpdateA01.do", "allinfo", ""));
                a = SaveInflow("流入甲", branch); b = SaveInflow("流入乙", branch);
                Assert.Equal("P4", Db.Scalar("select BJXA0111 from A01 where A00 = @p0", b));
                Assert.Equal("流入乙", Db.Scalar("select A01_A0101 from A01_Function where A00 = @p0", b));
                Assert.Contains("流入时间 2024-05-01", Site.Get(M + "PartyPerson/EditPersonInfo.do?personid=" + a + "&pclass=P4"));

                Assert.Contains("已删除", Site.Get(M + "PartyPerson/DeleteA01ByID.do?personid=" + a));
                Assert.Null(Db.Scalar("select A00 from A01_Function where A00 = @p0", a));
                Assert.Null(Db.Scalar("select A00 from BJJA98 where A00 = @p0", a));
                Assert.Equal("2024-05-01", Db.Scalar("select BJJA9801 from BJJA98 where A00 = @p0", b));
            }
            finally
            {
                foreach (string p in new[] { a, b }) if (p != null) { Db.Exec("delete from BJJA98 where A00 = @p0", p); Db.DropPerson(p); }
                Db.DropOrgan(branch);
            }
        }
    }
}
