using System;
using System.Net;
using Xunit;

// Issue 31: unit nodes added from the node page, and the pickers the node and guikou pages call.
namespace User.Tests
{
    public class Issue31UserTests
    {
        [Fact]
        public void UnitNodeIsAddedWithItsAdministratorAndASecondOfTheNameIsRefused()
        {
            CookieContainer jar = Site.LogOn();
            Assert.Contains("/user/AddZ_UnitNodeTreeAction.do", Site.Send("/user/ListZ_NodeTreeAction.do", null, jar));
            Assert.Contains("action=\"/user/AddZ_UnitNodeTreeAction.do\"", Site.Send("/user/AddZ_UnitNodeTreeAction.do", null, jar));
            string name = "单位" + Guid.NewGuid().ToString("N").Substring(0, 6), logon = "u" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string form = "actionAdd=1&AdminName=a&user_pass=p1&NodeType=1&NAME=" + Uri.EscapeDataString(name) + "&Logon_Name=";
            try
            {
                Assert.Equal("redirect:/user/ListZ_Node_DIVAction.do", Site.Send("/user/AddZ_UnitNodeTreeAction.do", form + logon, jar));
                Assert.Equal(logon, Db.Scalar("select u.LOGON_NAME from BAP_USER u join Z_NodeTree n on n.NodeID = u.NodeID where n.Name = @p0", name));
                Assert.Contains("已存在名为" + name + "的申请单位", Site.Send("/user/AddZ_UnitNodeTreeAction.do", form + logon + "b", jar));
            }
            finally
            {
                Db.Exec("delete from BAP_USER_ROLE where User_ID in (select User_ID from BAP_USER where NodeID in (select NodeID from Z_NodeTree where Name = @p0))", name);
                Db.Exec("delete from BAP_USER where NodeID in (select NodeID from Z_NodeTree where Name = @p0)", name);
                Db.Exec("delete from Z_NodeTree where Name = @p0", name);
            }
        }

        [Fact]
        public void NodePagesOfferTheNodeTreeTypesAndUnitCodes()
        {
            CookieContainer jar = Site.LogOn();
            Assert.Contains("/user/NodeTreeAssign.do?table=z_nodetree", Site.Send("/user/ListZ_NodeTreeAction.do", null, jar));
            Assert.Contains("/user/NodeTreeAssignDIV.do?table=z_nodetree", Site.Send("/user/NodeTreeAssign.do?table=z_nodetree", null, jar));
            Assert.Contains("/user/NodeTypeAssign.do?mynodetype=", Site.Send("/user/AddZ_UnitNodeTreeAction.do", null, jar));
            Assert.Contains("1 单位节点", Site.Send("/user/NodeTypeAssign.do?mynodetype=1", null, jar));
            string b = Guid.NewGuid().ToString(), name = "码" + Guid.NewGuid().ToString("N").Substring(0, 6);
            Db.Exec("insert into B01 (B00, B0101) values (@p0, @p1)", b, name);
            Db.Exec("insert into ZB02 (DmCod, DmCpt, DmHnd) values (@p0, @p1, @p1)", b, name);
            try
            {
                Assert.Contains("/user/GetDanweiDmcodAction.do", Site.Send("/user/GuikouSetAction.do", null, jar));
                Assert.Contains(b, Site.Send("/user/GetDanweiDmcodAction.do?dmcpt=" + Uri.EscapeDataString(name), null, jar));
                Assert.DoesNotContain(b, Site.Send("/user/GetDanweiDmcodAction.do?dmcpt=", null, jar));   // no name: no codes
            }
            finally
            {
                Db.Exec("delete from ZB02 where DmCod = @p0", b);
                Db.Exec("delete from B01 where B00 = @p0", b);
            }
            Assert.Equal("redirect:/user/GetUserUrlAction.do", Site.Send("/user/MyHomeAction.do", null, jar));
        }
    }
}
