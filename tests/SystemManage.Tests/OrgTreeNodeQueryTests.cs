using Xunit;

// The org tree page asks for the node query of its level and of a unit's children.
namespace SystemManage.Tests
{
    public class OrgTreeNodeQueryTests
    {
        const string RootUnit = "0a0e0009-0000-4000-8000-000000000001";

        [Fact]
        public void OrgTreeGivesTheNodeQueryOfItsLevel()
        {
            Assert.Contains("/orgtree/NewOrgTreeStrAction.do?nodeid=", Site.Get("/orgtree/NewOrgTreeAction.do"));
            string units = Site.Get("/orgtree/NewOrgTreeStrAction.do?nodetype=DW&dmcod=" + RootUnit);
            Assert.Contains("s.dmparentcod='" + RootUnit + "'", units);
            Assert.Contains("FROM dbo.Z_NodeTree", Site.Get("/orgtree/NewOrgTreeStrAction.do"));
        }

        [Fact]
        public void VirtualExamSetShowsItsUnitsToAUserWithoutRankCodes()
        {
            string gk = "gk" + new System.Random().Next(100000, 999999);
            Db.Exec("insert into JB02 (Dmcod, NodeID, DmCpt, InpFrq) values (@p0, @p1, '考核集', 1); insert into B01_JB02_R (RID, B00, NodeID, Dmcod) values (uuid(), @p2, @p1, @p0)", gk, Db.Root, RootUnit);
            try { Assert.Contains("示例局</span> (DW)", Site.Get("/orgtree/NewOrgTreeAction.do?isqy=0&hasjb02=1&Isvirtual=1&nodetype=GK&guikou=" + gk)); }
            finally { Db.Exec("delete from JB02 where Dmcod = @p0; delete from B01_JB02_R where Dmcod = @p0", gk); }
        }
    }
}
