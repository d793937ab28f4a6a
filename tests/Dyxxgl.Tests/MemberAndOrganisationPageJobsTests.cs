using System;
using System.Data;
using Xunit;

// Jobs reached from the member and organisation pages: each goes the way a user clicks, on two members of
// its own, with one harmless mistake the code checks.
namespace Dyxxgl.Tests
{
    public class MemberAndOrganisationPageJobsTests
    {
        const string M = "/dyxxgl/Manage/";

        [Fact]
        public void MemberCreatedHereIsDeletedFromItsPageButASharedOneIsNot()
        {
            string branch = Db.Organ("删除支部", "631", "951"), a = Db.Person("删除甲", branch), b = Db.Person("删除乙", branch);
            try
            {
                Assert.Contains("PartyPerson/DeleteA01ByID.do?personid=" + a, Site.Get(M + "PartyPerson/EditPersonInfo.do?personid=" + a + "&pclass=P1"));
                Assert.Contains("已删除：" + a, Site.Get(M + "PartyPerson/DeleteA01ByID.do?personid=" + a));
                Assert.Null(Db.Scalar("select A00 from A01 where A00 = @p0", a));
                Db.Exec("update A01 set BJXA0198 = '1' where A00 = @p0", b);
                Assert.Contains("不能删除共享人员", Site.Get(M + "PartyPerson/DeleteA01ByID.do?personid=" + b));
                Assert.NotNull(Db.Scalar("select A00 from A01 where A00 = @p0", b));
            }
            finally { Db.DropPerson(a); Db.DropPerson(b); Db.DropOrgan(branch); }
        }

        [Fact]
        public void RedirectLeadsToTheMembersPageAndAnUnknownOrganisationOrUnitToTheErrorPage()
        {
            string branch = Db.Organ("跳转支部", "631", "982"), a = Db.Person("跳转甲", branch);
            try
            {
                Assert.Contains("EditPersonInfo.do?personId=" + a + "&pclass=P1", Site.Get(M + "Organ/redirectUrl.do?type=person&id=" + a));
                Assert.Contains("<title>错误</title>", Site.Get(M + "Organ/redirectUrl.do?type=organ&id=" + Guid.NewGuid()));
                Assert.Contains("<title>错误</title>", Site.Get(M + "Organ/redirectUrl.do?type=unit&id=" + Guid.NewGuid()));
            }
            finally { Db.DropPerson(a); Db.DropOrgan(branch); }
        }

        [Fact]
        public void DuesArePaidMadeUpAndBasedFromTheOrganisationsDuesList()
        {
            string branch = Db.Organ("党费列表支部", "631", "952"), a = Db.Person("交费甲", branch), b = Db.Person("交费乙", branch);
            try
            {
                Assert.Contains("DangfeiList.do?fd_A01_AP0101=" + branch, Site.Get(M + "Organ/EditOrganInfo.do?organid=" + branch + "&nodeid=" + Db.Node));
                Assert.Contains("JiaonaDangfei.do?selectedid=" + b, Site.Get(M + "DangfeiGuanli/DangfeiList.do?fd_A01_AP0101=" + branch));
                Assert.Contains(b + ",,,,,:", Site.Post(M + "DangfeiGuanli/JiaonaDangfei.do", "selectedid", a + "," + b));
                Site.Post(M + "DangfeiGuanli/JiaonaDfAdd.do", "Infomation", a + ",20,20,,2024-03-05,张:" + b + ",40,40,,2024-03-05,张:", "YearAndMonth", "2024:3");
                Site.Post(M + "DangfeiGuanli/BuJiaoDfAdd.do", "Infomation", a + ",25,25,,2024-03-06,张:", "YearAndMonth", "2024:3");
                Site.Post(M + "DangfeiGuanli/JiaonaDfAdd.do", "Infomation", b + ",10,10,,2024-04-05,张:", "YearAndMonth", "");
                Assert.Equal(25m, Convert.ToDecimal(Db.Scalar("select C0401 from C04 where A00 = @p0", a)));
                Assert.Single(Db.Query("select C0401 from C04 where A00 = @p0", b).Rows);

                Assert.Contains(a + ",,:", Site.Get(M + "DangfeiGuanli/ShezhiDangfeiJishu.do?selectedid=" + a));
                Assert.Contains("已保存。", Site.Post(M + "DangfeiGuanli/DangfeijsAdd.do", "Infomation", a + ",3000,15:" + b + ",2000,10:"));
                Assert.Equal(10m, Convert.ToDecimal(Db.Scalar("select BJJA9914 from BJJA99 where A00 = @p0", b)));
            }
            finally { Db.DropPerson(a); Db.DropPerson(b); Db.DropOrgan(branch); }
        }

        [Fact]
        public void TrainingIsAddedFromTheMembersTrainingPage()
        {
            string branch = Db.Organ("培训页支部", "631", "953"), a = Db.Person("培训甲", branch), b = Db.Person("培训乙", branch);
            try
            {
                Assert.Contains("Train/ActiveTrain.do?selectedid=" + a, Site.Get(M + "PartyPerson/EditPersonInfo.do?personid=" + a + "&pclass=P1"));
                string page = Site.Get(M + "Train/ActiveTrain.do?selectedid=" + a + "," + b);
                Assert.Contains("a00=" + b + ",bjja1101=", page);
                Site.Post(M + "Train/ActiveTrainAdd.do", "urlparms", "a00=" + a + ",bjja1101=党校:a00=" + b + ",bjja1101=网络");
                Site.Post(M + "Train/ActiveTrainAdd.do", "urlparms", "");
                Assert.Equal("网络", Db.Scalar("select BJJA1101 from BJJA11 where A00 = @p0", b));
                Assert.Single(Db.Query("select ID from BJJA11 where A00 = @p0", a).Rows);
            }
            finally { Db.Exec("delete from BJJA11 where A00 in (@p0, @p1)", a, b); Db.DropPerson(a); Db.DropPerson(b); Db.DropOrgan(branch); }
        }

        [Fact]
        public void PartyGroupIsMadeAndDeletedFromTheOrganisationPage()
        {
            string branch = Db.Organ("小组页支部", "631", "954"), a = Db.Person("小组甲", branch), b = Db.Person("小组乙", branch);
            try
            {
                Assert.Contains("ShowPartyGroupInfo.do?OpType=add&amp;organId=" + branch, Site.Get(M + "Organ/EditOrganInfo.do?organid=" + branch + "&nodeid=" + Db.Node));
                Assert.Contains("name=\"A00s\" value=\"" + b + "\"", Site.Get(M + "PartyGroup/ShowPartyGroupInfo.do?OpType=add&organId=" + branch));
                Assert.Contains("参数不对", Site.Post(M + "PartyGroup/SavePartyGroupInfo.do", "OpType", "add", "organId", branch, "partyGroupId", "", "partyGroupName", "空小组"));
                Site.Post(M + "PartyGroup/SavePartyGroupInfo.do", "OpType", "add", "organId", branch, "partyGroupId", "", "partyGroupName", "第二党小组", "A00s", a + "," + b);
                string group = Db.Scalar("select DGroupID from D01_PartyGroup_R where D00 = @p0", branch).ToString();
                Assert.Contains("partyGroupIds\" value=\"" + group, Site.Get(M + "Organ/EditOrganInfo.do?organid=" + branch + "&nodeid=" + Db.Node));
                Site.Post(M + "PartyGroup/DelPartyGroupInfo.do", "partyGroupIds", group);
                Assert.Null(Db.Scalar("select DGroupID from D01_PartyGroup_R where D00 = @p0", branch));
                Assert.Empty(Db.Query("select A00 from D01_PartyGroup_A01_R where DGroupID = @p0", group).Rows);
            }
            finally { Db.DropPerson(a); Db.DropPerson(b); Db.DropOrgan(branch); }
        }

        [Fact]
        public void TransferOutGoesFromTheMemberPageToTheOutForm()
        {
            string from = Db.Organ("转出页支部", "631", "955"), to = Db.Organ("转入页支部", "631", "956");
            string a = Db.Person("转出甲", from), b = Db.Person("转出乙", from);
            try
            {
                Assert.Contains("name=\"mustFlag\" value=\"1\"", Site.Get(M + "PartyPerson/EditPersonInfo.do?personid=" + a + "&pclass=P1"));
                string form = Site.Post(M + "ZuzhiGuanxi/MemberMoveOutList.do", "selectedid", a + ":" + b, "mustFlag", "1");
                Assert.Contains("a=" + a + ",b=,c=,d=", form);
                Assert.Contains("a=" + b + ",b=,c=,d=", form);
                Assert.Contains("转入页支部 " + to + ";", form);
                Site.Post(M + "ZuzhiGuanxi/MemberMoveOutAdd.do", "urlparms", "a=" + a + ",b=" + to + ",c=2024-06-01,d=调动:a=" + b + ",b=" + to + ",c=2024-06-01,d=调动");
                Assert.Equal(to, Db.Scalar("select BJXA0112 from A01 where A00 = @p0", b));
                Db.Exec("update A01 set BJXA0111 = 'P3' where A00 = @p0", a);
                Assert.Contains("所选人员已被调出", Site.Post(M + "ZuzhiGuanxi/MemberMoveOutAdd.do", "urlparms", "a=" + a + ",b=" + from + ",c=2024-07-01,d=调动"));
            }
            finally { Db.DropPerson(a); Db.DropPerson(b); Db.DropOrgan(from); Db.DropOrgan(to); }
        }

        [Fact]
        public void ApplicantsAreMarkedActivistsFromTheApplicantPage()
        {
            string branch = Db.Organ("积极分子支部", "631", "957"), a = Db.Person("申请甲", branch), b = Db.Person("申请乙", branch);
            Db.Exec("update A01 set BJXA0111 = 'P2' where A00 in (@p0, @p1)", a, b);
            try
            {
                Assert.Contains("ApplyPerson/Lwrdjjfz.do", Site.Get(M + "PartyPerson/EditPersonInfo.do?personid=" + a + "&pclass=P2"));
                Site.Post(M + "ApplyPerson/Lwrdjjfz.do", "arr", a + ",2024-05-01,,");
                Assert.Null(Db.Scalar("select A00 from C01 where A00 = @p0", a));
                Site.Post(M + "ApplyPerson/Lwrdjjfz.do", "arr", a + ",2024-05-01,,@" + b + ",2024-05-02,,@");
                Assert.Equal("2024-05-02", Db.Scalar("select C0125 from C01 where A00 = @p0", b).ToString());
                Assert.Equal("2", Db.Scalar("select C0117 from C01 where A00 = @p0", a).ToString());
            }
            finally { Db.DropPerson(a); Db.DropPerson(b); Db.DropOrgan(branch); }
        }
    }
}
