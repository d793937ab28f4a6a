using System;
using System.Net;
using Xunit;

// Users (025): the result pages of the password change (修改密码) and of the manual order (人工排序) say what
// the save did: the saved user, the saved order, or why nothing was saved.
namespace User.Tests
{
    public class PasswordAndOrderSaveResultPagesTests
    {
        [Fact]
        public void PasswordPageNamesTheSavedUserAndSaysWhetherThePasswordWasChanged()
        {
            CookieContainer jar = Site.LogOn();
            string pass = (string)Db.Scalar("select PASSWORD from BAP_USER where User_ID = @p0", Db.Admin);
            string name = (string)Db.Scalar("select NAME from BAP_USER where User_ID = @p0", Db.Admin);
            string form = Site.Send("/user/UpdateBAP_USERPassWord.do", null, jar);
            Assert.Contains("name=\"user_pass\"", form);
            Assert.DoesNotContain("已保存", form);
            string saved = Site.Send("/user/UpdateBAP_USERPassWord.do", "User_ID=" + Db.Admin + "&NAME=" + Uri.EscapeDataString(name), jar);
            Assert.Contains("已保存用户 admin（" + name + "）。", saved);
            Assert.DoesNotContain("新密码", saved);
            Assert.Equal(pass, Db.Scalar("select PASSWORD from BAP_USER where User_ID = @p0", Db.Admin));
        }

        [Fact]
        public void OrderPageSaysTheOrderWasNotSavedWhenTheDatabaseRefusedIt()
        {
            CookieContainer jar = Site.LogOn();
            object was = Db.Scalar("select sequence from BAP_USER where User_ID = @p0", Db.Admin);
            try
            {
                string bad = Site.Send("/user/Order.do?tablename=bap_user&Keycolumn=no_such_column&Opt=SORT&IDS=" + Db.Admin, null, jar);
                Assert.Contains("排序没有保存", bad);
                Assert.DoesNotContain("已保存", bad);
                Assert.Contains("没有要排序的记录，未保存排序", Site.Send("/user/Order.do?tablename=bap_user&Keycolumn=user_id&Opt=SORT&IDS=", null, jar));
                Assert.Contains("已保存 bap_user 的排序（按 user_id 依次为）：" + Db.Admin, Site.Send("/user/Order.do?tablename=bap_user&Keycolumn=user_id&Opt=SORT&IDS=" + Db.Admin, null, jar));
            }
            finally { Db.Exec("update BAP_USER set sequence = @p0 where User_ID = @p1", was, Db.Admin); }
        }

        [Fact]
        public void OrderPageOpenedWithoutSortingSaysNothingWasSaved()
        {
            Assert.Contains("没有要求排序，未保存排序。", Site.Send("/user/Order.do?tablename=bap_user&Keycolumn=user_id", null, Site.LogOn()));
        }
    }
}
