using System;
using Xunit;

// Dues paid from the organisation's dues list: the pay form names its values as the save stores them
// (amount due in C0401, amount paid in C0404), and the list and the member's dues detail name the
// member's own branch after its parent committee.
namespace Dyxxgl.Tests
{
    public class DuesRegisterTests
    {
        const string M = "/dyxxgl/Manage/";

        [Fact]
        public void PaidDuesShowAsDueAndPaidUnderTheMembersBranch()
        {
            string committee = Db.Organ("党费党委", "611", "972"), branch = Db.Organ("党费支部", "631", "972001", committee);
            string a = Db.Person("登记甲", branch), b = Db.Person("登记乙", branch);
            try
            {
                Assert.Contains("人员ID,应交金额,实交金额,", Site.Get(M + "DangfeiGuanli/JiaonaDangfei.do?selectedid=" + a));
                Assert.Contains("未保存", Site.Post(M + "DangfeiGuanli/JiaonaDfAdd.do", "Infomation", a + ",10,8,,2024-03-05,张:", "YearAndMonth", ""));
                Assert.Null(Db.Scalar("select C0401 from C04 where A00 = @p0", a));
                Site.Post(M + "DangfeiGuanli/JiaonaDfAdd.do", "Infomation", a + ",10,8,,2024-03-05,张:" + b + ",12,12,,2024-03-05,张:", "YearAndMonth", "2024:3");

                Assert.Contains("<td>党费党委党费支部</td><td>2024年3月</td>", Site.Get(M + "DangfeiGuanli/DangfeiList.do?fd_A01_AP0101=" + branch));
                string detail = Site.Get(M + "DangfeiGuanli/DangfeiMx.do?selectedid=" + a + "&YearYear=2024");
                Assert.Contains("<th>应缴金额</th><th>实缴金额</th>", detail);
                Assert.Contains("<td>10.0000</td><td>8.0000</td><td>2024-03-05</td><td></td><td>党费党委党费支部</td>", detail);
            }
            finally { Db.DropPerson(a); Db.DropPerson(b); Db.DropOrgan(branch); Db.DropOrgan(committee); }
        }

        [Fact]
        public void DuesQueryWithoutDatesShowsNoPayments()
        {
            string branch = Db.Organ("党费查询支部", "631", "973");
            try
            {
                Assert.Contains("jiaonaNum: 0", Site.Post(M + "DangfeiGuanli/ShowDangfeiQueryResult.do", "organid", branch, "startTime", "", "endTime", ""));
            }
            finally { Db.DropOrgan(branch); }
        }

        [Fact]
        public void PayingDuesWithNobodyTickedInANewSessionShowsAnEmptyPayForm()
        {
            Assert.Contains("人员ID,应交金额,实交金额,", Site.Send(M + "DangfeiGuanli/JiaonaDangfei.do", "", Site.LogOn()));
        }
    }
}
