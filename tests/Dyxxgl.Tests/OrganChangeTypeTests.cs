using Xunit;

// Changing an organisation's type (OrganChangeType.do, 008 Organ.changeType): its batches name the
// procedures synd01 and Dyxxgl_Org_ChangeName as their first word, without EXEC.
namespace Dyxxgl.Tests
{
    public class OrganChangeTypeTests
    {
        [Fact]
        public void BranchBecomesAJointBranchAndItsDerivedTypeFollows()
        {
            string top = Db.Organ("改建党委", "611", "931"), branch = Db.Organ("改建支部", "631", "931001", top);
            try
            {
                string page = Site.Post("/dyxxgl/Manage/Organ/OrganChangeType.do", "SQDZZ_value", branch, "D0121_value", "632", "D0101", "改建联合支部", "D0104", "改建联合支部");
                Assert.Contains("修改成功!", page);
                Assert.Equal("632", Db.Scalar("select D0121 from D01 where D00 = @p0", branch));
                Assert.Equal("632", Db.Scalar("select OrgTypeOfjB006 from D01_Function where D00 = @p0", branch) + "");
            }
            finally { Db.Exec("delete from D01_ChangeTypeHistory where D00 = @p0", branch); Db.DropOrgan(branch); Db.DropOrgan(top); }
        }
    }
}
