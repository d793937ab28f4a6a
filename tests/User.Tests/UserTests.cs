using System;
using System.Data;
using System.IO;
using System.Net;
using System.Web;
using System.Web.SessionState;
using SolraDex.SystemRight.GBXXGL;
using Xunit;

// Users, login and rights (025/040/028) on the started site and its database. Rows a test adds get
// fresh keys and are removed again; what it changes on the seeded administrator is put back.
namespace User.Tests
{
    public class UserTests
    {
        static string Enc(string s) { return Uri.EscapeDataString(s); }

        static string NewName(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 8); }

        [Fact]
        public void LogOnReachesTheMainPageAndLogOffEndsTheSession()
        {
            CookieContainer jar = new CookieContainer();
            Assert.Contains("name=\"UserName\"", Site.Send("/logon.do", null, jar));
            Assert.Equal("redirect:/user/GetUserUrlAction.do", Site.Send("/logon.do", "actionLogon=1&UserName=admin&Password=admin123", jar));
            Assert.Contains("id=\"menu\"", Site.Send("/user/GetUserUrlAction.do", null, jar));
            Site.Send("/logon.do?clear=1", null, jar);
            Assert.StartsWith("redirect:/logon.do?ret=", Site.Send("/user/GetUserUrlAction.do", null, jar));
        }

        [Fact]
        public void MainPageListsTheModuleEntries()
        {
            string page = Site.Send("/user/GetUserUrlAction.do", null, Site.LogOn());
            Assert.Contains("href=\"/user/ListBAP_USERAction.do\"", page);
            Assert.Contains("href=\"/portal/Versionhelp.do\"", page);
        }

        [Fact]
        public void WrongPasswordUnknownUserAndEmptyFieldsAreRefused()
        {
            Assert.Contains("<p id=\"error\">密码错误</p>", Site.Send("/logon.do", "actionLogon=1&UserName=admin&Password=wrong", new CookieContainer()));
            Assert.Contains("<p id=\"error\">登录的用户不存在</p>", Site.Send("/logon.do", "actionLogon=1&UserName=nobody&Password=x", new CookieContainer()));
            Assert.Contains("<p id=\"error\">登录的用户不存在</p>", Site.Send("/logon.do", "actionLogon=1&UserName=&Password=", new CookieContainer()));
        }

        [Fact]
        public void RememberCookiesLogOnWithTheStoredPassword()
        {
            CookieContainer jar = new CookieContainer();
            Uri site = new Uri(Site.Url);
            jar.Add(site, new Cookie("remember", "true"));
            jar.Add(site, new Cookie("user", "admin"));
            jar.Add(site, new Cookie("password", (string)Db.Scalar("select PASSWORD from BAP_USER where User_ID = @p0", Db.Admin)));
            Assert.Equal("redirect:/user/GetUserUrlAction.do", Site.Send("/logon.do", null, jar));
        }

        [Fact]
        public void ExpiredPasswordMustBeChangedBeforeLogOn()
        {
            // the administrator's password, 40 days old, expires under a 30-day limit set for his node;
            // what the change page writes on his row (password, time, contact fields) is put back after
            DataRow was = Db.Query("select PASSWORD, PasswordUpdateTime, RelationPerson, department, TelePhone from BAP_USER where User_ID = @p0", Db.Admin).Rows[0];
            Db.Exec("update BAP_USER set PasswordUpdateTime = @p0 where User_ID = @p1", DateTime.Now.AddDays(-40), Db.Admin);
            Db.Exec("delete from s_Constant where CName = 'passwordValidNode'");
            Db.Exec("insert into s_Constant (CName, CValue) values ('passwordValidNode', @p0)", Db.Root);
            Db.Exec("update s_Constant set CValue = '30' where CName = 'passwordValidTime'");
            try
            {
                CookieContainer jar = new CookieContainer();
                Assert.Contains("UpdateBAP_USERPassWord_passwordExpired.do", Site.Send("/logon.do", "actionLogon=1&UserName=admin&Password=admin123", jar));
                Assert.Equal("redirect:/logon.do", Site.Send("/user/UpdateBAP_USERPassWord_passwordExpired.do",
                    "LOGON_NAME=admin&name=n&department=d&telephone=t&user_pass_old=admin123&user_pass=newpass1", jar));
                Assert.Equal("redirect:/user/GetUserUrlAction.do", Site.Send("/logon.do", "actionLogon=1&UserName=admin&Password=newpass1", jar));
            }
            finally
            {
                Db.Exec("update s_Constant set CValue = '0' where CName = 'passwordValidTime'");
                Db.Exec("delete from s_Constant where CName = 'passwordValidNode'");
                Db.Exec("update BAP_USER set PASSWORD = @p0, PasswordUpdateTime = @p1, RelationPerson = @p2, department = @p3, TelePhone = @p4 where User_ID = @p5",
                    was[0], was[1], was[2], was[3], was[4], Db.Admin);
            }
        }

        [Fact]
        public void ExpiredPasswordChangeWithoutANewPasswordKeepsTheOldOne()
        {
            DataRow was = Db.Query("select PASSWORD, PasswordUpdateTime, RelationPerson, department, TelePhone from BAP_USER where User_ID = @p0", Db.Admin).Rows[0];
            try
            {
                Site.Send("/user/UpdateBAP_USERPassWord_passwordExpired.do", "LOGON_NAME=admin&name=n&department=d&telephone=t&user_pass_old=admin123", new CookieContainer());
                Assert.Equal("redirect:/user/GetUserUrlAction.do", Site.Send("/logon.do", "actionLogon=1&UserName=admin&Password=admin123", new CookieContainer()));
            }
            finally
            {
                Db.Exec("update BAP_USER set PASSWORD = @p0, PasswordUpdateTime = @p1, RelationPerson = @p2, department = @p3, TelePhone = @p4 where User_ID = @p5",
                    was[0], was[1], was[2], was[3], was[4], Db.Admin);
            }
        }

        [Fact]
        public void OwnPasswordChangeTakesEffect()
        {
            Assert.Contains("保存成功", Site.Send("/user/UpdateBAP_USERPassWord.do", "User_ID=" + Db.Admin + "&user_pass=admin1234", Site.LogOn()));
            try { Assert.Equal("redirect:/user/GetUserUrlAction.do", Site.Send("/logon.do", "actionLogon=1&UserName=admin&Password=admin1234", new CookieContainer())); }
            finally { Site.Send("/user/UpdateBAP_USERPassWord.do", "User_ID=" + Db.Admin + "&user_pass=admin123", Site.LogOn("admin", "admin1234")); }
        }

        [Fact]
        public void UsersAreListedSearchedAndEditedWhileAddingIsRefusedByTheLicence()
        {
            CookieContainer jar = Site.LogOn();
            Assert.Contains("用户数超过上限", Site.Send("/user/AddBAP_USERAction.do", "actionAdd=1&LOGON_NAME=u1&NAME=u1", jar));
            Assert.Contains("/user/ViewBAP_USERAction.do?id=" + Db.Admin, Site.Send("/user/ListBAP_USER_DIVAction.do?searchDetail=adm", null, jar));
            string name = (string)Db.Scalar("select NAME from BAP_USER where User_ID = @p0", Db.Admin);
            string pass = (string)Db.Scalar("select PASSWORD from BAP_USER where User_ID = @p0", Db.Admin);
            string form = "actionUpdate=1&User_ID=" + Db.Admin + "&LOGON_NAME=admin&user_pass=" + Enc(pass) + "&RTXNumber=0&GroupID=00000000-0000-0000-0000-000000000000"
                + "&roleids=&roleids=22222222-2222-2222-2222-222222222222&NAME=";
            try
            {
                Assert.Contains("id=\"saved\"", Site.Send("/user/UpdateBAP_USERAction.do", form + Enc("改名"), jar));
                Assert.Contains("改名", Site.Send("/user/ViewBAP_USERAction.do?id=" + Db.Admin, null, jar));
            }
            finally { Site.Send("/user/UpdateBAP_USERAction.do", form + Enc(name), jar); }
        }

        [Fact]
        public void SavingAUserWithHisPasswordUnchangedKeepsThePasswordAge()
        {
            object was = Db.Scalar("select PasswordUpdateTime from BAP_USER where User_ID = @p0", Db.Admin);
            DateTime old = new DateTime(2020, 1, 2, 3, 4, 5);
            Db.Exec("update BAP_USER set PasswordUpdateTime = @p0 where User_ID = @p1", old, Db.Admin);
            try
            {
                string pass = (string)Db.Scalar("select PASSWORD from BAP_USER where User_ID = @p0", Db.Admin);
                string name = (string)Db.Scalar("select NAME from BAP_USER where User_ID = @p0", Db.Admin);
                Assert.Contains("id=\"saved\"", Site.Send("/user/UpdateBAP_USERAction.do", "actionUpdate=1&User_ID=" + Db.Admin + "&LOGON_NAME=admin&user_pass=" + Enc(pass)
                    + "&RTXNumber=0&GroupID=00000000-0000-0000-0000-000000000000&roleids=&roleids=22222222-2222-2222-2222-222222222222&NAME=" + Enc(name), Site.LogOn()));
                Assert.Equal(old, Convert.ToDateTime(Db.Scalar("select PasswordUpdateTime from BAP_USER where User_ID = @p0", Db.Admin)));
            }
            finally { Db.Exec("update BAP_USER set PasswordUpdateTime = @p0 where User_ID = @p1", was, Db.Admin); }
        }

        [Fact]
        public void DepartmentsAreAddedUpdatedAndDeleted()
        {
            CookieContainer jar = Site.LogOn();
            string name = NewName("部门");
            Assert.Equal("redirect:/user/ListBAP_GROUPSActionDIV.do", Site.Send("/user/AddBAP_GROUPSAction.do",
                "actionAdd=1&GroupName=" + Enc(name) + "&Description=d&ParentID=00000000-0000-0000-0000-000000000000&locationid=", jar));
            string id = Db.Scalar("select GroupID from BAP_GROUPS where GroupName = @p0", name).ToString();
            Site.Send("/user/UpdateBAP_GROUPSAction.do", "actionUpdate=1&ID=" + id + "&GroupName=" + Enc(name) + "&Description=changed&locationid=", jar);
            Assert.Equal("changed", Db.Scalar("select Description from BAP_GROUPS where GroupID = @p0", id));
            Assert.Contains(name, Site.Send("/user/ListBAP_GROUPSActionDIV.do", null, jar));
            Site.Send("/user/DeleteBAP_GROUPSAction.do?ids='" + id + "'&locationid=", null, jar);
            Assert.Null(Db.Scalar("select GroupID from BAP_GROUPS where GroupID = @p0", id));
        }

        [Fact]
        public void UserAndDepartmentPagesOfferTheNodesDepartments()
        {
            CookieContainer jar = Site.LogOn();
            string upper = NewName("部门"), lower = NewName("部门");
            try
            {
                foreach (string name in new[] { upper, lower })
                    Site.Send("/user/AddBAP_GROUPSAction.do", "actionAdd=1&GroupName=" + Enc(name) + "&Description=d&ParentID=00000000-0000-0000-0000-000000000000&locationid=", jar);
                string up = Db.Scalar("select GroupID from BAP_GROUPS where GroupName = @p0", upper).ToString(), low = Db.Scalar("select GroupID from BAP_GROUPS where GroupName = @p0", lower).ToString();
                Site.Send("/user/UpdateBAP_GROUPSAction.do", "actionUpdate=1&ID=" + low + "&GroupName=" + Enc(lower) + "&Description=d&ParentID=" + up + "&locationid=", jar);
                string edit = Site.Send("/user/UpdateBAP_GROUPSAction.do?id=" + low + "&locationid=", null, jar);
                Assert.Contains("<option value=\"" + up + "\" selected>" + upper + "</option>", edit);
                Assert.DoesNotContain("<option value=\"" + low + "\"", edit);
                Assert.Contains("<option value=\"" + low + "\">" + lower + "</option>", Site.Send("/user/ListBAP_USERAction.do", null, jar));
                Assert.Contains("<option value=\"" + low + "\" >" + lower + "</option>", Site.Send("/user/UpdateBAP_USERAction.do?id=" + Db.Admin, null, jar));
            }
            finally { Db.Exec("delete from BAP_GROUPS where GroupName in (@p0, @p1)", upper, lower); }
        }

        [Fact]
        public void RolesAreAddedGivenUsersAndDeleted()
        {
            CookieContainer jar = Site.LogOn();
            string name = NewName("角色");
            Assert.Equal("redirect:/user/ListBAP_ROLE.do", Site.Send("/user/AddBAP_ROLEAction.do", "actionAdd=1&NAME=" + Enc(name) + "&ROLE_DESC=d", jar));
            string id = Db.Scalar("select ROLE_ID from BAP_ROLE where NAME = @p0", name).ToString();
            try
            {
                Assert.Contains("保存成功", Site.Send("/user/AddUserToRole.do", "type=1&id=_" + Db.Admin + "_," + id, jar));
                Assert.Equal(1, Convert.ToInt32(Db.Scalar("select count(*) from BAP_USER_ROLE where User_ID = @p0 and Role_ID = @p1", Db.Admin, id)));
                Site.Send("/user/DeleteBAP_ROLEAction.do?ids='" + id + "'", null, jar);
                Assert.Null(Db.Scalar("select ROLE_ID from BAP_ROLE where ROLE_ID = @p0", id));
            }
            finally
            {
                Db.Exec("delete from BAP_USER_ROLE where Role_ID = @p0", id);
                Db.Exec("delete from BAP_Role_Function_R where RoleID = @p0", id);
                Db.Exec("delete from BAP_ROLE where ROLE_ID = @p0", id);
            }
        }

        [Fact]
        public void RoleFunctionRightsAreSaved()
        {
            const string fn = "5a0c0003-0000-4000-8000-000000000002";
            string role = Guid.NewGuid().ToString();
            Db.Exec("insert into BAP_ROLE (ROLE_ID, NodeID, NAME, ROLE_DESC) values (@p0, @p1, @p2, '')", role, Db.Root, NewName("r"));
            try
            {
                string page = Site.Send("/user/BAP_Role_Function_R.do", "id=" + role + "&systemid=100000&oldfunction=&function=" + fn, Site.LogOn());
                Assert.Contains("<p id=\"flag\">保存成功</p>", page);
                Assert.Contains("value=\"" + fn + "\" checked", page);
            }
            finally
            {
                Db.Exec("delete from BAP_Role_Function_R where RoleID = @p0", role);
                Db.Exec("delete from BAP_ROLE where ROLE_ID = @p0", role);
            }
        }

        [Fact]
        public void RoleFunctionPageTicksTheRolesFunctions()
        {
            const string fn = "5a0c0003-0000-4000-8000-000000000001";
            string role = Guid.NewGuid().ToString();
            Db.Exec("insert into BAP_ROLE (ROLE_ID, NodeID, NAME, ROLE_DESC) values (@p0, @p1, @p2, '')", role, Db.Root, NewName("r"));
            Db.Exec("insert into BAP_Role_Function_R (RID, RoleID, FunctionID, RightValue) values (@p0, @p1, @p2, 1)", Guid.NewGuid().ToString(), role, fn);
            try
            {
                Assert.Contains("value=\"" + fn + "\" checked", Site.Send("/user/user_definedFunction_Action.do?id=" + role + "&systemid=100000", null, Site.LogOn()));
            }
            finally
            {
                Db.Exec("delete from BAP_Role_Function_R where RoleID = @p0", role);
                Db.Exec("delete from BAP_ROLE where ROLE_ID = @p0", role);
            }
        }

        [Fact]
        public void RoleNodePageTicksTheNodesJustSavedAndSaysSo()
        {
            string role = Guid.NewGuid().ToString(), group = Guid.NewGuid().ToString(), node = Guid.NewGuid().ToString();
            Db.Exec("insert into BAP_ROLE (ROLE_ID, NodeID, NAME, ROLE_DESC) values (@p0, @p1, @p2, '')", role, Db.Root, NewName("r"));
            Db.Exec("insert into Z_Node_ZENVEREX_Group (GroupID, GroupName) values (@p0, @p1)", group, NewName("g"));
            Db.Exec("insert into Z_Node_ZENVEREX_R (NodeID, Name) values (@p0, @p1)", node, NewName("n"));
            Db.Exec("insert into Z_Node_ZENVEREX_Group_R (GroupID, NodeID, NodeName) values (@p0, @p1, '')", group, node);
            try
            {
                string page = Site.Send("/user/Bap_Role_Node_R_Action.do", "id=" + role + "&systemid=100000&nodeids=" + node, Site.LogOn());
                Assert.Contains("<p id=\"flag\">保存成功</p>", page);
                Assert.Contains("value=\"" + node + "\" checked", page);
            }
            finally
            {
                Db.Exec("delete from Bap_Role_Node_R where RoleID = @p0", role);
                Db.Exec("delete from Z_Node_ZENVEREX_Group_R where GroupID = @p0", group);
                Db.Exec("delete from Z_Node_ZENVEREX_R where NodeID = @p0", node);
                Db.Exec("delete from Z_Node_ZENVEREX_Group where GroupID = @p0", group);
                Db.Exec("delete from BAP_ROLE where ROLE_ID = @p0", role);
            }
        }

        [Fact]
        public void GuikouIsListedAndEdited()
        {
            CookieContainer jar = Site.LogOn();
            Assert.Contains("/user/UpdateBJ108Action.do?bap_sys_id=01", Site.Send("/user/GuikouSetAction.do", null, jar));
            try
            {
                Assert.Equal("redirect:/user/GuikouSetAction.do", Site.Send("/user/UpdateBJ108Action.do", "actionUpdate=1&bap_sys_id=01&DmCpt=" + Enc("本级") + "&DmHnd=note", jar));
                Assert.Equal("note", Db.Scalar("select DmHnd from BJ108 where Dmcod = '01'"));
            }
            finally { Db.Exec("update BJ108 set DmHnd = '' where Dmcod = '01'"); }
        }

        [Fact]
        public void NodesAreListedAndAddingIsRefusedByTheLicence()
        {
            CookieContainer jar = Site.LogOn();
            Assert.Contains("/user/ListZ_Node_DIVAction.do?Z_NodeID=" + Db.Root, Site.Send("/user/ListZ_NodeTreeAction.do", null, jar));
            Assert.Contains("/user/UpdateZ_NodeTreeAction.do?id=" + Db.Root, Site.Send("/user/ListZ_Node_DIVAction.do", null, jar));
            Assert.Contains("用户数超过上限", Site.Send("/user/AddZ_NodeTreeAction.do", "actionAdd=1&NAME=n", jar));
        }

        [Fact]
        public void NodePageWithoutAnIdEditsTheOwnNode()
        {
            Assert.Contains("name=\"Node_ID\" value=\"" + Db.Root + "\"", Site.Send("/user/UpdateZ_NodeTreeAction.do", null, Site.LogOn()));
        }

        [Fact]
        public void SortOrderIsStored()
        {
            string a = Guid.NewGuid().ToString(), b = Guid.NewGuid().ToString();
            foreach (string g in new[] { a, b })
                Db.Exec("insert into BAP_GROUPS (GroupID, NodeID, GroupName, sequence) values (@p0, @p1, @p0, 5)", g, Db.Root);
            try
            {
                Site.Send("/user/Order.do?tablename=bap_groups&Keycolumn=groupid&Opt=SORT&IDS=" + b + "," + a, null, Site.LogOn());
                Assert.Equal(1, Convert.ToInt32(Db.Scalar("select sequence from BAP_GROUPS where GroupID = @p0", a)));
                Assert.Equal(0, Convert.ToInt32(Db.Scalar("select sequence from BAP_GROUPS where GroupID = @p0", b)));
            }
            finally { Db.Exec("delete from BAP_GROUPS where GroupID in (@p0, @p1)", a, b); }
        }

        [Fact]
        public void NodePickListsNodesAndCaptchaIsAnImage()
        {
            CookieContainer jar = Site.LogOn();
            Assert.Contains("/logon.do?NodeID=" + Db.Root, Site.Send("/nodeselect.do", null, jar));
            Assert.StartsWith("image/png", Site.Send("/user/GetValidateCode.do", null, jar));
        }

        [Fact]
        public void RightsHelperListsTheFacadeMembers()
        {
            CookieContainer jar = Site.LogOn();
            Assert.Contains("member=GetFunRight", Site.Send("/user/GBUserRightHelperAction.do", null, jar));
            Assert.Contains("User_ID='" + Db.Admin + "'", Site.Send("/user/GBUserRightHelperAction.do?member=GetFunRight", null, jar));
        }

        static void Session(string user)
        {
            HttpContext ctx = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(TextWriter.Null));
            SessionStateUtility.AddHttpSessionStateToContext(ctx, new HttpSessionStateContainer("t", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 10, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = ctx;
            ctx.Session["USER_ID"] = user;
            ctx.Session["SYSTEM_ID"] = "100000";
        }

        [Fact]
        public void RightsSqlIsEmptyWithoutAUserAndQuotesTheUserId()
        {
            Session("");
            Assert.Equal("select s_fieldsdefine.id from s_fieldsdefine where 1<>1", UserRight.GetFieldsRight());
            Session("a'b");
            Assert.Contains("User_ID='a''b'", UserRight.GetFieldsRight());
            Session(Db.Admin);
            Db.Scalar(UserRight.GetInfsetRight());
        }
    }
}
