using System;
using Xunit;

// The party pages' save and delete results say what the action did: saved/deleted only when given input and
// nothing failed, the failure's message (errInfo) or that nothing was given otherwise; the member save links
// the saved person with the class it saved (an inflow member as P4).
namespace Dyxxgl.Tests
{
    public class SaveAndDeleteResultPagesTests
    {
        const string M = "/dyxxgl/Manage/";

        [Fact]
        public void SaveAndDeletePagesSayWhatTheActionDid()
        {
            string branch = Db.Organ("结果页支部", "631", "976"), a = Db.Person("结果页甲", branch), p = null;
            try
            {
                // dues base: nothing given is not saved, a given base is
                string empty = Site.Post(M + "DangfeiGuanli/DangfeijsAdd.do", "Infomation", "");
                Assert.Contains("未保存", empty);
                Assert.DoesNotContain("已保存", empty);
                Assert.Contains("已保存。", Site.Post(M + "DangfeiGuanli/DangfeijsAdd.do", "Infomation", a + ",100,2:"));
                Assert.Equal(100m, Convert.ToDecimal(Db.Scalar("select BJJA9901 from BJJA99 where A00 = @p0", a)));

                // a post record without values fails and says why
                string bad = Site.Post(M + "Organ/partyOrganFormAdd.do", "urlparms", "a00=" + a + ",c0511");
                Assert.Contains("保存失败：", bad);
                Assert.DoesNotContain("已保存", bad);

                // an inflow member's saved page links it as P4; its delete names it, a delete without a person deletes nothing
                string saved = Site.Post(M + "PartyPerson/UpdateA01.do", "allinfo", "?personid=&nodeid=" + Db.Node + "&organid=" + branch +
                    "&organname=&stra01values=A0101￡结果页流入ЖA0104￡1ЖA0107￡1980-01-02&stra37values=&stra39values=&strc02values=&strbjja99values=" +
                    "&strsuperxuelivalues=&strsuperxueweivalues=&strsuperzhichengvalues=&strBJJC09Values=&strbjja98values=BJJA9801￡2024-05-01");
                p = saved.Substring(saved.IndexOf("personid=") + 9, 36);
                Assert.Contains("personid=" + p + "&amp;pclass=P4", saved);
                Assert.Contains("没有选择人员，未删除", Site.Get(M + "PartyPerson/DeleteA01ByID.do"));
                Assert.Contains("已删除：" + p, Site.Get(M + "PartyPerson/DeleteA01ByID.do?personid=" + p));
                Assert.Null(Db.Scalar("select A00 from A01 where A00 = @p0", p));
            }
            finally
            {
                if (p != null) { Db.Exec("delete from BJJA98 where A00 = @p0", p); Db.DropPerson(p); }
                Db.DropPerson(a); Db.DropOrgan(branch);
            }
        }
    }
}
