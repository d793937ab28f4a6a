using System;
using Xunit;

// User synchronisation with the SSO user centre (003 Synchron, 023 SynchronUserData), through the
// site's SSO_ServicePath (the stubs/SsoUserCenter stand-in, serving this database's users and nodes).
namespace SystemManage.Tests
{
    public class SynchronTests
    {
        [Fact]
        public void CentreListsANodesUsersAndAssociatesTheChosenOne()
        {
            string node = Db.Node("同步节点");
            string user = Guid.NewGuid().ToString();
            Db.Exec("insert into BAP_USER (User_ID, NodeID, NAME, LOGON_NAME, UserKey) values (@p0, @p1, @p2, @p3, '')", user, node, "同步用户", "sync" + user.Substring(0, 8));
            try
            {
                Assert.Contains("/SystemManage/Synchron.do?type=user&amp;nodeid=" + node, Site.Get("/SystemManage/Synchron.do"));
                string list = Site.Get("/SystemManage/Synchron.do?type=user&nodeid=" + node);
                Assert.Contains("value=\"" + user + "\"", list);
                Assert.Contains("同步用户", list);

                Assert.Contains("关联用户：true", Site.Post("/SystemManage/Synchron.do", "id=" + user));
                Assert.NotEqual("", Db.Query("select UserKey from BAP_USER where User_ID = @p0", user).Rows[0][0].ToString());
                Assert.Contains("关联用户：false", Site.Post("/SystemManage/Synchron.do", "id=" + Guid.NewGuid()));
            }
            finally
            {
                Db.Exec("delete from BAP_USER where User_ID = @p0", user);
                Db.DropNode(node);
            }
        }
    }
}
