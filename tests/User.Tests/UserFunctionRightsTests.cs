using System;
using System.Net;
using Xunit;

// A user's function rights page (BAP_User_Function_R.do) ticks only the functions the user's roles grant:
// the seeded administrator is given one more role for the test, granting one function and leaving one unticked.
namespace User.Tests
{
    public class UserFunctionRightsTests
    {
        const string Fn1 = "5a0c0003-0000-4000-8000-000000000001", Fn2 = "5a0c0003-0000-4000-8000-000000000002";

        [Fact]
        public void RightsPageTicksOnlyGrantedRoleFunctionsAndSavingItGrantsNoMore()
        {
            string user = Db.Admin, role = Guid.NewGuid().ToString();
            Db.Exec("insert into BAP_ROLE (ROLE_ID, NodeID, NAME, ROLE_DESC) values (@p0, @p1, 'rt', '')", role, Db.Root);
            Db.Exec("insert into BAP_USER_ROLE (USER_ROLE_ID, User_ID, Role_ID) values (@p0, @p1, @p2)", Guid.NewGuid().ToString(), user, role);
            Db.Exec("insert into BAP_Role_Function_R (RID, RoleID, FunctionID, RightValue) values (@p0, @p1, @p2, 1), (@p3, @p1, @p4, 0)",
                Guid.NewGuid().ToString(), role, Fn1, Guid.NewGuid().ToString(), Fn2);
            try
            {
                CookieContainer jar = Site.LogOn();
                string page = Site.Send("/user/BAP_User_Function_R.do?id=" + user + "&systemid=100000", null, jar);
                Assert.Contains("value=\"" + Fn1 + "\" checked", page);
                Assert.DoesNotContain("value=\"" + Fn2 + "\" checked", page);
                // saved unchanged (the ticked function, the old list as shown): the unticked one stays withheld
                page = Site.Send("/user/BAP_User_Function_R.do", "id=" + user + "&systemid=100000&oldfunction=" + Fn1 + "&function=" + Fn1, jar);
                Assert.DoesNotContain("value=\"" + Fn2 + "\" checked", page);
                Assert.Equal(0, Convert.ToInt32(Db.Scalar("select count(*) from BAP_User_Function_R where UserID = @p0 and FunctionID = @p1 and RightValue > 0", user, Fn2)));
            }
            finally
            {
                Db.Exec("delete from BAP_User_Function_R where UserID = @p0 and FunctionID in (@p1, @p2)", user, Fn1, Fn2);
                Db.Exec("delete from BAP_Role_Function_R where RoleID = @p0", role);
                Db.Exec("delete from BAP_USER_ROLE where Role_ID = @p0", role);
                Db.Exec("delete from BAP_ROLE where ROLE_ID = @p0", role);
            }
        }
    }
}
