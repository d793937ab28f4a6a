using System;
using Xunit;

// The party pages' save and delete results say what the action did: saved/deleted only when given input and
// nothing failed, the failure's message (errInfo), the refusal, or that nothing was given otherwise.
namespace Dyxxgl.Tests
{
    public class SaveAndDeleteResultPagesTests
    {
        const string M = "/dyxxgl/Manage/";

        [Fact]
        public void SaveAndDeletePagesSayWhatTheActionDid()
        {
            string branch = Db.Organ("结果页支部", "631", "976"), a = Db.Person("结果页甲", branch);
            try
            {
                // dues base: nothing given is not saved
                string empty = Site.Post(M + "DangfeiGuanli/DangfeijsAdd.do", "Infomation", "");
                Assert.Contains("未保存", empty);
                Assert.DoesNotContain("已保存", empty);

                // a post record without values fails and says why
                string bad = Site.Post(M + "Organ/partyOrganFormAdd.do", "urlparms", "a00=" + a + ",c0511");
                Assert.Contains("保存失败：", bad);
                Assert.DoesNotContain("已保存", bad);

                // a new member with nothing filled in is not stored, and no member is linked
                string none = Site.Post(M + "PartyPerson/UpdateA01.do", "allinfo", "?personid=&nodeid=" + Db.Node + "&organid=" + branch +
                    "&organname=&stra01values=A0101￡ЖA0104￡ЖA0107￡ЖA0184￡ЖA0144￡&stra37values=&stra39values=&strc02values=&strbjja99values=" +
                    "&strsuperxuelivalues=&strsuperxueweivalues=&strsuperzhichengvalues=&strBJJC09Values=");
                Assert.Contains("未保存党员", none);
                Assert.DoesNotContain("EditPersonInfo.do?personid=", none);

                // a delete without a person deletes nothing
                Assert.Contains("没有选择人员，未删除", Site.Get(M + "PartyPerson/DeleteA01ByID.do"));
            }
            finally { Db.DropPerson(a); Db.DropOrgan(branch); }
        }

        [Fact]
        public void ImportFromCadresWithNothingGivenInANewSessionSaysSaved()
        {
            System.Net.CookieContainer jar = Site.LogOn();
            Assert.Contains("已保存", Site.Send(M + "PartyPerson/gbToDyAdd.do", "Infomation=", jar));
            Assert.Contains("已保存", Site.Send(M + "PartyPerson/gbUnitToDyAdd.do", "Infomation=", jar));
        }

        [Fact]
        public void MemberListDeleteThatMeetsASharedMemberDeletesNoneOfTheChosen()
        {
            string branch = Db.Organ("共享删除支部", "631", "978"), a = Db.Person("共享删除甲", branch), b = Db.Person("共享删除乙", branch);
            Db.Exec("update A01 set BJXA0198 = '1' where A00 = @p0", b);
            try
            {
                Assert.Contains("没有删除人员。", Site.Post(M + "PartyPerson/DeletePersonBySelectedId.do", "selectedid", a + b));
                Assert.Equal(a, Db.Scalar("select A00 from A01 where A00 = @p0", a) + "");
            }
            finally { Db.DropPerson(a); Db.DropPerson(b); Db.DropOrgan(branch); }
        }

        [Fact]
        public void MemberListDeleteSaysWhatItDeletedAndWhatItRefused()
        {
            string branch = Db.Organ("列表删除支部", "631", "977"), a = Db.Person("列表删除甲", branch), b = Db.Person("列表删除乙", branch);
            Db.Exec("update A01_Node_R set NodeID = @p0 where A00 = @p1", Guid.NewGuid().ToString(), b);
            try
            {
                Assert.Contains("name=\"selectedid\" value=\"" + a + "\"", Site.Get(M + "PartyPerson/EditPersonInfo.do?personbrouse=1&ap0101=" + branch + "&pclass=P1&organid=" + branch));
                string other = Site.Post(M + "PartyPerson/DeletePersonBySelectedId.do", "selectedid", b);
                Assert.Contains("没有删除人员。", other);
                Assert.Contains("所选人员含有非本节点数据，不能删除", other);
                Assert.Contains("已删除 1 人。", Site.Post(M + "PartyPerson/DeletePersonBySelectedId.do", "selectedid", a));
                Assert.Null(Db.Scalar("select A00 from A01 where A00 = @p0", a));
                string again = Site.Post(M + "PartyPerson/DeletePersonBySelectedId.do", "selectedid", a);
                Assert.Contains("没有删除人员。", again);
                Assert.Contains("所选人员含有非本节点数据，不能删除", again);
            }
            finally { Db.DropPerson(a); Db.DropPerson(b); Db.DropOrgan(branch); }
        }
    }
}
