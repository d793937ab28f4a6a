using Xunit;

// Outflow members (流出党员): registered from the member's page (personBatchSettingAdd) and finished
// (personOutflowFinishDo), both writing the member's BJJA95 record.
namespace Dyxxgl.Tests
{
    public class OutflowMemberTests
    {
        const string M = "/dyxxgl/Manage/PartyPerson/";

        [Fact]
        public void OutflowIsRegisteredAndFinishedNoEarlierThanItBegan()
        {
            string branch = Db.Organ("流出支部", "631", "971"), a = Db.Person("流出党员", branch);
            try
            {
                Assert.Contains("成功：流出党员", Site.Post(M + "personBatchSettingAdd.do", "urlParms", a + "Ж2024-01-01Ж外地Ж务工"));
                Assert.Contains("结束时间有误", Site.Post(M + "personOutflowFinishDo.do", "urlParms", a + "Ж2023-06-01"));
                Assert.Contains("成功：流出党员", Site.Post(M + "personOutflowFinishDo.do", "urlParms", a + "Ж2024-06-01"));
                Assert.Equal("2024-01-01|外地|2024-06-01", Db.Scalar("select concat(BJJA9501, '|', BJJA9504, '|', BJJA9521) from BJJA95 where A00 = @p0", a));
            }
            finally { Db.Exec("delete from BJJA95 where A00 = @p0", a); Db.DropPerson(a); Db.DropOrgan(branch); }
        }
    }
}
