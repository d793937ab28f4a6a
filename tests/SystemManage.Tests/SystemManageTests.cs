using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using SolraDex.OrgTree.Web;
using SolraDex.Portal.Function.Data;
using s_Function_Group = SolraDex.Portal.Function.Data.s_Function_Group;
using SolraDex.SystemManage.Data;
using Xunit;

// System management (003/023), the org tree (018) and the portal menu data (062), against the
// started site and database. Rows get fresh keys and are removed again.
namespace SystemManage.Tests
{
    public class SystemManageTests
    {
        const string HasJb02 = "88f4c1e8-1313-4b3e-b36e-817a1009d9bc", IsQy = "c3836bae-55ac-4c74-b03c-9beffef394c4", IsV = "9128af02-96e5-4dce-866a-58eb4e5455b2";

        [Fact]
        public void EntryShowsTheRootAndItsNodes()
        {
            string node = Db.Node("入口节点");
            try
            {
                string page = Site.Get("/systemmanage/SystemManagementAction.do");
                Assert.Contains("入口节点", page);
                Assert.Contains("/systemmanage/SystemConstantAction.do?id=" + node, page);
            }
            finally { Db.DropNode(node); }
        }

        [Fact]
        public void NodeConstantsAreChosenFromTheTypeDefaultsThenEdited()
        {
            string node = Db.Node("常量节点");
            try
            {
                string div = "/systemmanage/ConstantDIVAction.do?nodeid=" + node + "&systemid=1011";
                Assert.Contains("value=\"" + HasJb02 + "_HasJB02\">", Site.Get(div));
                Site.Post("/systemmanage/SaveConstantData.do", "nodeid=" + node + "&systemid=1011&list=" + HasJb02 + "_HasJB02&list=" + IsV + "_IsV&list=");
                DataTable rows = Db.Query("select ID, CNAME, CVALUE from S_NODE_CONSTANT_R where NODEID = @p0 order by PORDER", node);
                Assert.Equal(new[] { "HasJB02", "IsV" }, rows.Rows.Cast<DataRow>().Select(r => (string)r["CNAME"]));
                Assert.Equal("0", rows.Rows[0]["CVALUE"]);
                Assert.Contains("value=\"" + HasJb02 + "_HasJB02\" checked>", Site.Get(div));

                string answer = Site.Post("/systemmanage/UpdateConstant.do", "id=" + rows.Rows[0]["ID"] + "&CVALUE=1");
                Assert.Contains("/systemmanage/EditConstantList.do?id=" + node, answer);
                Assert.Equal("1", Db.Query("select CVALUE from S_NODE_CONSTANT_R where ID = @p0", rows.Rows[0]["ID"]).Rows[0][0]);
            }
            finally { Db.DropNode(node); }
        }

        [Fact]
        public void SavedConstantListReplacesTheSystemsRowsAndNeedsItsTrailingComma()
        {
            string node = Db.Node("列表节点");
            try
            {
                ConstantPointData data = new ConstantPointData();
                data.SaveConstant_NodeList(node, HasJb02 + "_HasJB02");
                Assert.Empty(Db.Query("select ID from S_NODE_CONSTANT_R where NODEID = @p0", node).Rows);
                data.SaveConstant_NodeList(node, HasJb02 + "_HasJB02," + IsQy + "_IsQY,");
                data.DeleteConstantList(node, "1011");
                data.SaveConstant_NodeList(node, IsQy + "_IsQY,");
                Assert.Equal("IsQY", Db.Query("select CNAME from S_NODE_CONSTANT_R where NODEID = @p0", node).Rows.Cast<DataRow>().Single()[0]);
            }
            finally { Db.DropNode(node); }
        }

        [Fact]
        public void SchemePointResourcesAreBoundToTheNode()
        {
            string node = Db.Node("资源节点"), point = Guid.NewGuid().ToString(), res = Guid.NewGuid().ToString(), rid = Guid.NewGuid().ToString();
            Db.Exec("insert into S_SCHEME_POINT (ID, NAME, SYSTEMID) values (@p0, '测试配置点', 1011)", point);
            Db.Exec("insert into S_SCHEME_RESOURCE (ID, NAME, TYPE) values (@p0, '测试资源', '0009')", res);
            Db.Exec("insert into S_SCHEME_POINT_RESOURCE_R (RID, POINTID, RESOURCEID) values (@p0, @p1, @p2)", rid, point, res);
            try
            {
                string div = "/systemmanage/SchemeResouceDataDIVAction.do?nodeid=" + node + "&pointid=" + point + "&systemid=1011";
                Assert.Contains("value=\"" + res + "\">", Site.Get(div));
                Site.Post("/systemmanage/SchemeResouceSaveAction.do", "nodeid=" + node + "&pointid=" + point + "&systemid=1011&list=" + res + "&list=");
                DataRow bound = Db.Query("select POINT_RESOURCE, POINT_RESOURCENAME from S_SCHEME_NODE_R where NODEID = @p0", node).Rows.Cast<DataRow>().Single();
                Assert.Equal(rid, bound[0].ToString());
                Assert.Equal("测试资源", bound[1]);
                Assert.Contains("value=\"" + res + "\" checked>", Site.Get(div));
            }
            finally
            {
                Db.DropNode(node);
                Db.Exec("delete from S_SCHEME_POINT_RESOURCE_R where RID = @p0", rid);
                Db.Exec("delete from S_SCHEME_RESOURCE where ID = @p0", res);
                Db.Exec("delete from S_SCHEME_POINT where ID = @p0", point);
            }
        }

        [Fact]
        public void TempFilesAreListedAndDeleted()
        {
            string dir = Path.Combine(Site.Root, "web/modules/report/doc/temp");
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "sm-" + Guid.NewGuid() + ".txt");
            File.WriteAllText(file, "x");
            Match shown = Regex.Match(Site.Get("/systemmanage/ShowAction.do"), "name=\"path\" value=\"([^\"]*" + Path.GetFileName(file) + ")\"");
            Assert.True(shown.Success);
            Assert.Contains("已删除", Site.Post("/systemmanage/DeleteAction.do", "path=" + Uri.EscapeDataString(shown.Groups[1].Value)));
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void DeleteRefusesFilesOutsideTheSite()
        {
            string file = Path.GetTempFileName();
            try
            {
                Assert.Contains("删除失败", Site.Post("/systemmanage/DeleteAction.do", "path=" + Uri.EscapeDataString(file)));
                Assert.True(File.Exists(file));
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void UserSyncFormNeedsNoServiceUntilSentThenSendsTheTable()
        {
            Assert.Contains("value=\"1011," + Db.Root + "\"", Site.Get("/systemmanage/SynchronUserList.do?id=1011," + Db.Root));
            Assert.Contains("同步完成", Site.Post("/systemmanage/SynchronUserList.do", "id=1011," + Db.Root + "&first=1&type=all"));
        }

        [Fact]
        public void OrgTreeListsTheTopNodes()
        {
            string node = Db.Node("机构树节点");
            try { Assert.Contains("机构树节点</span> (NODE)", Site.Get("/orgtree/NewOrgTreeAction.do")); }
            finally { Db.DropNode(node); }
        }

        [Fact]
        public void OrgTreeFirstLoadReadsTheNodeConstants()
        {
            string node = Db.Node("配置节点");
            try
            {
                foreach (string[] c in new[] { new[] { HasJb02, "1" }, new[] { IsQy, "0" }, new[] { IsV, "1" } })
                    Db.Exec("insert into S_NODE_CONSTANT_R (ID, NODECONSTANTID, NODEID, CNAME, CVALUE, PORDER) values (@p0, @p1, @p2, 'c', @p3, 1)", Guid.NewGuid().ToString(), c[0], node, c[1]);
                Db.Exec("insert into Z_Node_ZENVEREX_R (NodeID, Name) values (@p0, '树根')", node);
                OrgTreeConfig_BJ first = new OrgTreeConfig_BJ("1", node, "", "", "", "All", "", "0");
                Assert.Equal(new[] { "1", "0", "1", "树根", "All" }, new[] { first.HasJb02, first.IsQY, first.Isvirtual, first.rootName, first.CheckBoxType });
                Assert.Equal("0", new OrgTreeConfig_BJ("1", node, "", "", "", "", "1", "0").Isvirtual);
                Db.Exec("update S_NODE_CONSTANT_R set CVALUE = '0' where NODEID = @p0 and NODECONSTANTID = @p1", node, IsV);
                Assert.Equal("0", new OrgTreeConfig_BJ("1", node, "", "", "", "", "", "0").Isvirtual);
            }
            finally { Db.DropNode(node); }
        }

        [Fact]
        public void OrgTreeFirstLoadOfANodeWithoutConstantsTakesTheDefaults()
        {
            string node = Db.Node("无配置节点");
            try
            {
                OrgTreeConfig_BJ first = new OrgTreeConfig_BJ("1", node, "", "", "", "", "", "0");
                Assert.Equal(new[] { "0", "0", "0", "" }, new[] { first.HasJb02, first.IsQY, first.Isvirtual, first.rootName });
            }
            finally { Db.DropNode(node); }
        }

        [Fact]
        public void PortalMenuShowsTheFunctionsTheUserHasRightsTo()
        {
            string g = Guid.NewGuid().ToString(), f1 = Guid.NewGuid().ToString(), f2 = Guid.NewGuid().ToString();
            int sys = new Random().Next(900000, 999999);
            Db.Exec("insert into JB_SystemID (SystemID, SystemName, Porder) values (@p0, '测试系统', 99)", sys);
            Db.Exec("insert into s_Function_Group (GroupId, GroupName, ParentID, Porder, PubStaus, SystemId) values (@p0, '测试菜单', @p0, 99, 1, @p1)", g, sys);
            foreach (string f in new[] { f1, f2 })
            {
                Db.Exec("insert into s_Function (FunctionId, FunctionName, Porder, PubStatus, URL) values (@p0, @p1, 1, 1, @p2)", f, "功能" + f, "/t/" + f + ".do");
                Db.Exec("insert into s_Function_Group_R (GroupId, FunctionId) values (@p0, @p1)", g, f);
            }
            try
            {
                s_Function_GroupDAO dao = new s_Function_GroupDAO();
                IList systems = new ArrayList();
                Assert.DoesNotContain(dao.GetRootGroupsByUserID(new Guid(Db.AdminUser), ref systems).Cast<s_Function_Group>(), x => x.GroupId == new Guid(g));

                Db.Exec("insert into BAP_Role_Function_R (Rid, RoleID, FunctionID, RightValue) values (uuid(), @p0, @p1, 1), (uuid(), @p0, @p2, 1)", Db.AdminRole, f1, f2);
                Db.Exec("insert into BAP_User_Function_R (Rid, UserID, FunctionID, RightValue) values (uuid(), @p0, @p1, 0)", Db.AdminUser, f2);
                Assert.Contains(dao.GetRootGroupsByUserID(new Guid(Db.AdminUser), ref systems).Cast<s_Function_Group>(), x => x.GroupId == new Guid(g));
                Assert.Contains(systems.Cast<SolraDex.Portal.Data.JB_SystemID>(), s => s.SystemID == sys);

                string menu = Site.Get("/systemmanage/SystemManageAction.do");
                Assert.Contains("<a href=\"/t/" + f1 + ".do\">", menu);
                Assert.DoesNotContain(f2, menu);
            }
            finally
            {
                Db.Exec("delete from BAP_Role_Function_R where FunctionId in (@p0, @p1)", f1, f2);
                Db.Exec("delete from BAP_User_Function_R where FunctionId in (@p0, @p1)", f1, f2);
                Db.Exec("delete from s_Function_Group_R where GroupId = @p0", g);
                Db.Exec("delete from s_Function where FunctionId in (@p0, @p1)", f1, f2);
                Db.Exec("delete from s_Function_Group where GroupId = @p0", g);
                Db.Exec("delete from JB_SystemID where SystemID = @p0", sys);
            }
        }
    }
}
