using Xunit;

// Organisation move (OrganMove.do and its procedure Dyxxgl_Org_InfoChange) against the started site.
namespace Dyxxgl.Tests
{
    public class OrganisationMoveTests
    {
        [Fact]
        public void MovedOrganisationAndItsChildGoUnderTheNewParent()
        {
            string from = Db.Organ("迁出党委", "611", "951"), to = Db.Organ("迁入党委", "611", "952"), child = Db.Organ("迁移支部", "631", "951001", from);
            try
            {
                string page = Site.Post("/dyxxgl/Manage/Organ/OrganMove.do", "organid", child, "oparentcod", to, "onodeid", "", "unitid", "",
                    "uparentcod", "", "unodeid", "", "synnode", "0");
                Assert.DoesNotContain("Could not find", page);
                Assert.Equal(to, Db.Scalar("select D0127 from D01 where D00 = @p0", child));
                Assert.Equal(1L, System.Convert.ToInt64(Db.Scalar("select count(*) from PartyMana_Hiber where DmCod = @p0 and DmParentCod = @p1 and DmParentLev = 1", child, to)));
                Assert.Equal(0L, System.Convert.ToInt64(Db.Scalar("select count(*) from PartyMana_Hiber where DmCod = @p0 and DmParentCod = @p1", child, from)));
            }
            finally { Db.DropOrgan(child); Db.DropOrgan(to); Db.DropOrgan(from); }
        }
    }
}
