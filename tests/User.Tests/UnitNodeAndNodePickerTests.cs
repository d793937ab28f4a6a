using System;
using System.Net;
using Xunit;

// Unit nodes added from the node page (新增申请单位) and their edit, one with a comma in its description, and the
// pickers the node and guikou pages call.
namespace User.Tests
{
    public class UnitNodeAndNodePickerTests
    {
        [Fact]
        public void UnitNodeAndItsEditSaveTheNodeWithoutCreatingAUserAndASecondOfTheNameIsRefused()
        {
            CookieContainer jar = Site.LogOn();
            Assert.Contains("/user/AddZ_UnitNodeTreeAction.do", Site.Send("/user/ListZ_NodeTreeAction.do", null, jar));
            Assert.Contains("action=\"/user/AddZ_UnitNodeTreeAction.do\"", Site.Send("/user/AddZ_UnitNodeTreeAction.do", null, jar));
            string name = "单位" + Guid.NewGuid().ToString("N").Substring(0, 6), logon = "u" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string form = "actionAdd=1&AdminName=a&user_pass=p1&NodeType=1&ContactPhone=12&NAME=" + Uri.EscapeDataString(name) + "&Logon_Name=";
            object users = Db.Scalar("select count(*) from BAP_USER");
            try
            {
                Assert.Equal("redirect:/user/ListZ_Node_DIVAction.do", Site.Send("/user/AddZ_UnitNodeTreeAction.do", form + logon, jar));
                string node = Convert.ToString(Db.Scalar("select NodeID from Z_NodeTree where Name = @p0", name));
                Assert.Equal("12", Db.Scalar("select ContactPhone from Z_NodeTree where NodeID = @p0", node));
                Assert.Equal(users, Db.Scalar("select count(*) from BAP_USER"));   // the licence allows no user: the node has none
                Assert.Contains("已存在名为" + name + "的申请单位", Site.Send("/user/AddZ_UnitNodeTreeAction.do", form + logon + "b", jar));

                // the node's edit, reached from its list, saves its fields and still creates no administrator
                Assert.Contains("/user/UpdateZ_NodeTreeAction.do?id=" + node, Site.Send("/user/ListZ_Node_DIVAction.do?Z_NodeID=" + node, null, jar));
                Assert.StartsWith("redirect:", Site.Send("/user/UpdateZ_NodeTreeAction.do?id=" + node, "actionUpdate=1&Node_ID=" + node + "&NAME=" + Uri.EscapeDataString(name)
                    + "&AdminName=b&user_pass=p2&NodeType=1&ContactPhone=34&Logon_Name=" + logon, jar));
                Assert.Equal("34", Db.Scalar("select ContactPhone from Z_NodeTree where NodeID = @p0", node));
                Assert.Equal(users, Db.Scalar("select count(*) from BAP_USER"));
            }
            finally
            {
                Db.Exec("delete from Z_NodeTree where Name = @p0", name);
            }
        }

        [Fact]
        public void UnitNodeWhoseDescriptionHasACommaIsSavedWithIt()
        {
            CookieContainer jar = Site.LogOn();
            string name = "单位" + Guid.NewGuid().ToString("N").Substring(0, 6), logon = "u" + Guid.NewGuid().ToString("N").Substring(0, 8);
            try
            {
                Assert.Equal("redirect:/user/ListZ_Node_DIVAction.do", Site.Send("/user/AddZ_UnitNodeTreeAction.do", "actionAdd=1&AdminName=a&user_pass=p1&NodeType=1&ContactPhone=12&NAME="
                    + Uri.EscapeDataString(name) + "&Description=" + Uri.EscapeDataString("财务,审计") + "&Logon_Name=" + logon, jar));
                Assert.Equal("财务,审计", Db.Scalar("select Description from Z_NodeTree where Name = @p0", name));
                Assert.Equal("12", Db.Scalar("select ContactPhone from Z_NodeTree where Name = @p0", name));
            }
            finally
            {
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
