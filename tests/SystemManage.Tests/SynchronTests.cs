using System;
using System.Data;
using System.Net;
using Xunit;

// User synchronisation with the SSO user centre (003 Synchron, 023 SynchronUserData), through the
// site's SSO_ServicePath (the stubs/SsoUserCenter stand-in, serving this database's users and nodes).
// The user listed and associated is the seeded administrator, moved to a new node for the test; his node
// and key are put back after.
namespace SystemManage.Tests
{
    public class SynchronTests
    {
        [Fact]
        public void CentreListsANodesUsersAndAssociatesTheChosenOne()
        {
            string node = Db.Node("同步节点");
            string user = Db.AdminUser;
            CookieContainer jar = Site.LogOn();   // logged on at his own node, before the move
            DataRow was = Db.Query("select NodeID, UserKey, NAME from BAP_USER where User_ID = @p0", user).Rows[0];
            Db.Exec("update BAP_USER set NodeID = @p0, UserKey = '' where User_ID = @p1", node, user);
            try
            {
                Assert.Contains("/SystemManage/Synchron.do?type=user&amp;nodeid=" + node, Site.Get("/SystemManage/Synchron.do", jar));
                string list = Site.Get("/SystemManage/Synchron.do?type=user&nodeid=" + node, jar);
                Assert.Contains("value=\"" + user + "\"", list);
                Assert.Contains(was["NAME"].ToString(), list);

                Assert.Contains("关联用户：true", Site.Send("/SystemManage/Synchron.do", "id=" + user, jar));
                Assert.NotEqual("", Db.Query("select UserKey from BAP_USER where User_ID = @p0", user).Rows[0][0].ToString());
                Assert.Contains("关联用户：false", Site.Send("/SystemManage/Synchron.do", "id=" + Guid.NewGuid(), jar));
            }
            finally
            {
                Db.Exec("update BAP_USER set NodeID = @p0, UserKey = @p1 where User_ID = @p2", was["NodeID"], was["UserKey"], user);
                Db.DropNode(node);
            }
        }

        [Fact]
        public void TakingUsersFromTheCentreForANodeWithNothingNewReportsDone()
        {
            string node = Db.Node("同步节点");
            try
            {
                Assert.Contains("同步完成", Site.Post("/systemmanage/SynchronUserList.do", "first=1&type=SSOToLocal&id=" + node + "," + node));
            }
            finally { Db.DropNode(node); }
        }
    }
}
