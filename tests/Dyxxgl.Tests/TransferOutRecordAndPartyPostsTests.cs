using System;
using System.Data;
using Xunit;

// A member's transfer out, whose record stays the current one (sync procedure SYNBJJC03), and the party posts
// saved from the member page (sync procedure SYNA16).
namespace Dyxxgl.Tests
{
    public class TransferOutRecordAndPartyPostsTests
    {
        const string M = "/dyxxgl/Manage/";

        [Fact]
        public void TransferOutKeepsItsRecordAsTheCurrentOne()
        {
            string from = Db.Organ("记录转出支部", "631", "961"), to = Db.Organ("记录转入支部", "631", "962"), a = Db.Person("记录党员", from);
            string node = Guid.NewGuid().ToString();
            try
            {
                Db.Exec("insert into Z_NodeTree (NodeID, ParentID, Name, FullName) values (@p0, @p1, '转入节点', '转入节点')", node, Db.Node);
                Db.Exec("update D01_Node_R set NodeID = @p1 where D00 = @p0", to, node);
                Site.Post(M + "ZuzhiGuanxi/MemberMoveOutAdd.do", "urlparms", "a=" + a + ",b=" + to + ",c=2024-06-01,d=工作调动");
                DataTable rows = Db.Query("select BJJC0311, BJJC0399 from BJJC03 where A00 = @p0", a);
                Assert.Single(rows.Rows);
                Assert.Equal("记录转入支部", rows.Rows[0]["BJJC0311"]);
                Assert.Equal("1", rows.Rows[0]["BJJC0399"]);
            }
            finally
            {
                foreach (DataRow r in Db.Query("select A00 from A01_Node_History where A00_history = @p0", a).Rows) Db.DropPerson(r[0].ToString());
                Db.Exec("delete from A01_Node_History where A00_history = @p0", a);
                Db.Exec("delete from BJJC03 where A00 = @p0", a); Db.Exec("delete from T_TransferPerson where A00 = @p0", a);
                Db.Exec("delete from Z_NodeTree where NodeID = @p0", node);
                Db.DropPerson(a); Db.DropOrgan(from); Db.DropOrgan(to);
            }
        }

        [Fact]
        public void PartyPostsAreSavedFromTheMemberPage()
        {
            string branch = Db.Organ("职务支部", "631", "963"), a = Db.Person("职务党员", branch);
            try
            {
                Assert.Contains("PartyPerson/BJJA16.do?personid=" + a, Site.Get(M + "PartyPerson/EditPersonInfo.do?personid=" + a + "&pclass=P1"));
                Assert.Contains("UpdateBJJA16.do", Site.Get(M + "PartyPerson/BJJA16.do?personid=" + a));
                // values written as the form's label says: text and dates quoted, a party post code or '' for none, null
                string page = Site.Post(M + "PartyPerson/UpdateBJJA16.do", "personId", a, "change", "1", "values",
                    "'2020-01-01',null,'支部书记','001A',null|,'2023-01-01',null,'组织委员','','兼'");
                Assert.Contains("<td>支部书记</td><td>书记</td>", page);
                Assert.Contains("<td>组织委员</td><td></td><td>兼</td>", page);
                Assert.Equal("1", Db.Scalar("select BJJA1699 from BJJA16 where A00 = @p0 and BJJA1603 = '组织委员'", a));
                // a text typed without quotes is refused and the saved posts stay
                Assert.Contains("FormatException", Site.Post(M + "PartyPerson/UpdateBJJA16.do", "personId", a, "change", "1", "values", "'2024-01-01',null,宣传委员,null,null"));
                Assert.Equal(2L, Convert.ToInt64(Db.Scalar("select count(*) from BJJA16 where A00 = @p0", a)));
            }
            finally { Db.Exec("delete from BJJA16 where A00 = @p0", a); Db.DropPerson(a); Db.DropOrgan(branch); }
        }
    }
}
