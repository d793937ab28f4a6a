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
    }
}
