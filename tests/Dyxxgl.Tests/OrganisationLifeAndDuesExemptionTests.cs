using Xunit;

// The organisation-life save, reached from the member and organisation pages: the record (BJJD12) with its
// attendances (BJJC07), each save running "EXEC SYN<table>"; the dues exemption saves fields of an existing
// member's A01 row.
namespace Dyxxgl.Tests
{
    public class OrganisationLifeAndDuesExemptionTests
    {
        const string M = "/dyxxgl/Manage/";

        [Fact]
        public void OrganisationLifeIsSavedWithItsAttendanceAndNotWithoutIt()
        {
            string branch = Db.Organ("生活支部", "631", "961"), a = Db.Person("生活甲", branch);
            try
            {
                Assert.Contains("EducationManage/partyOrganizeLife.do?organId=" + branch, Site.Get(M + "PartyPerson/EditPersonInfo.do?personid=" + a + "&pclass=P1"));
                Assert.Contains("a00=" + a, Site.Get(M + "EducationManage/partyOrganizeLife.do?organId=" + branch));
                Assert.Contains("错误", Site.Post(M + "EducationManage/partyOrganizeLifeAdd.do", "urlorg", "d00=" + branch + ",bjjd1203=漏填人员"));
                Assert.Contains("已保存", Site.Post(M + "EducationManage/partyOrganizeLifeAdd.do",
                    "urlorg", "d00=" + branch + ",bjjd1201=2026-12-01,bjjd1203=学习会", "urlperson", "a00=" + a + ",bjjc0703=1"));
                Assert.Equal("学习会", Db.Scalar("select group_concat(BJJD1203) from BJJD12 where D00 = @p0", branch));
                Assert.Equal(a, Db.Scalar("select c.A00 from BJJC07 c join BJJD12 d on d.RecordID = c.BJJD12RecId where d.D00 = @p0", branch) + "");
            }
            finally { Db.Exec("delete from BJJC07 where A00 = @p0", a); Db.Exec("delete from BJJD12 where D00 = @p0", branch); Db.DropPerson(a); Db.DropOrgan(branch); }
        }

        [Fact]
        public void DuesExemptionUpdatesTheExistingMemberAndAFieldWithoutValueFails()
        {
            string branch = Db.Organ("免交支部", "631", "962"), a = Db.Person("免交甲", branch);
            try
            {
                Assert.Contains("a00=" + a, Site.Get(M + "DangfeiGuanli/DangfeiList.do?fd_A01_AP0101=" + branch));
                Assert.Contains("保存失败", Site.Post(M + "DangfeiGuanli/MianJiaoDangFeiAdd.do", "urlparms", "a00=" + a + ",a0187a"));
                Assert.Contains("已保存", Site.Post(M + "DangfeiGuanli/MianJiaoDangFeiAdd.do", "urlparms", "a00=" + a + ",a0187a=免交党费:"));
                Assert.Equal("免交党费", Db.Scalar("select group_concat(A0187A) from A01 where A00 = @p0", a));
            }
            finally { Db.DropPerson(a); Db.DropOrgan(branch); }
        }
    }
}
