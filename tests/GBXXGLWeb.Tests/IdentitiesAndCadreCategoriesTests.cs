using System;
using System.Net;
using Xunit;

// Cadre web module (061): a person's cadre category and identities replaced, and a cadre category (BJ015)
// edited. Rows a test adds get fresh keys and are removed again.
namespace GBXXGLWeb.Tests
{
    public class IdentitiesAndCadreCategoriesTests
    {
        static string Name(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 6); }

        [Fact]
        public void Identity_CategoryAndIdentitiesOfAPersonAreReplaced()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key();
            try
            {
                Db.Exec("insert into A01 (A00, A0101, BJXA0109) values (@p0, @p1, '1')", a00, Name("身份"));
                Db.Exec("insert into A01_JB03_R (RID, A00, Dmcod, NodeID) values (@p0, @p1, '3', @p2)", Db.Key(), a00, Db.Root);
                Assert.Contains("县处级干部", Site.Send("/gbxxgl/ShowClassAction.do?PersonID=" + a00, null, jar));
                Site.Send("/gbxxgl/UpDateOfIdentityAction.do", "PersonID=" + a00 + "&ClassId=2&Identity=1,2", jar);
                Assert.Equal("2", Db.Exec("select BJXA0109 from A01 where A00 = @p0", a00));
                Assert.Equal("1,2", Db.Exec("select BJXA0110 from A01 where A00 = @p0", a00));
                Assert.Equal(0, Convert.ToInt32(Db.Exec("select count(*) from A01_JB03_R where A00 = @p0 and Dmcod = '3'", a00)));
                Assert.Equal(2, Convert.ToInt32(Db.Exec("select count(*) from A01_JB03_R where A00 = @p0", a00)));
            }
            finally { foreach (string t in new[] { "A01", "A01_JB03_R" }) Db.Exec("delete from " + t + " where A00 = @p0", a00); }
        }

        [Fact]
        public void CadreCategory_EditSavesTheNameAndKeepsTheOrder()
        {
            CookieContainer jar = Site.LogOn();
            string code = new Random().Next(900, 999).ToString();
            try
            {
                Db.Exec("delete from BJ015 where Dmcod = @p0", code);
                Db.Exec("insert into BJ015 (Dmcod, DmGrp, DmCpt, DmLevCod, DmAbr1, InpFrq, YesPrv, Attribute, IsCanUse) values (@p0, 'BJ015', '旧类别', @p0, '旧', 5, 1, 7, 1)", code);
                string page = Site.Send("/gbxxgl/UpdateBJ015Action.do?bap_sys_id=" + code, null, jar);
                Assert.Contains("name=\"InpFrq\" value=\"5\"", page);
                Site.Send("/gbxxgl/UpdateBJ015Action.do", "actionUpdate=1&bap_sys_id=" + code + "&Dmcod=" + code + "&DmGrp=BJ015&DmLevCod=" + code
                    + "&InpFrq=5&Attribute=7&IsCanUse=True&DmCpt=" + Uri.EscapeDataString("新类别") + "&DmAbr1=" + Uri.EscapeDataString("新"), jar);
                Assert.Equal("新类别", Db.Exec("select DmCpt from BJ015 where Dmcod = @p0", code));
                Assert.Equal(5, Convert.ToInt32(Db.Exec("select InpFrq from BJ015 where Dmcod = @p0", code)));
            }
            finally { Db.Exec("delete from BJ015 where Dmcod = @p0", code); }
        }

        [Fact]
        public void CadreCategory_ACodeThatIsNoWholeNumberIsEditedToo()
        {
            CookieContainer jar = Site.LogOn();
            string code = "K" + new Random().Next(900, 999);
            try
            {
                Db.Exec("insert into BJ015 (Dmcod, DmGrp, DmCpt, DmLevCod, DmAbr1, InpFrq, YesPrv, Attribute, IsCanUse) values (@p0, 'BJ015', '旧类别', @p0, '旧', 5, 1, 7, 1)", code);
                Site.Send("/gbxxgl/UpdateBJ015Action.do", "actionUpdate=1&bap_sys_id=" + code + "&Dmcod=" + code + "&DmGrp=BJ015&DmLevCod=" + code
                    + "&InpFrq=5&Attribute=7&IsCanUse=True&DmCpt=" + Uri.EscapeDataString("新类别") + "&DmAbr1=" + Uri.EscapeDataString("新"), jar);
                Assert.Equal("新类别", Db.Exec("select DmCpt from BJ015 where Dmcod = @p0", code));
            }
            finally { Db.Exec("delete from BJ015 where Dmcod = @p0", code); }
        }

        [Fact]
        public void DataRange_AUserWithoutOneOpensThePageAndSavesTheFirst()
        {
            CookieContainer jar = Site.LogOn();
            string user = "33333333-3333-3333-3333-333333333333";
            System.Data.DataTable old = global::Db.Query("select UserConfigID, ConfigValue from Bap_Userconfig where Userid = @p0 and ConfigKey = 'DatabaseSelect'", user);
            try
            {
                Db.Exec("delete from Bap_Userconfig where Userid = @p0 and ConfigKey = 'DatabaseSelect'", user);
                Assert.Contains("name=\"gblbID\"", Site.Send("/gbxxgl/ListBAP_Role_Data_Zb910Action.do", null, jar));
                Site.Send("/gbxxgl/ListBAP_Role_Data_Zb910Action.do", "gblbID=2&ClassID=1", jar);
                Assert.Equal("<root><gblb>2</gblb><gbsf>1</gbsf></root>", Db.Exec("select ConfigValue from Bap_Userconfig where Userid = @p0 and ConfigKey = 'DatabaseSelect'", user));
            }
            finally
            {
                Db.Exec("delete from Bap_Userconfig where Userid = @p0 and ConfigKey = 'DatabaseSelect'", user);
                foreach (System.Data.DataRow r in old.Rows)
                    Db.Exec("insert into Bap_Userconfig (UserConfigID, Userid, ConfigKey, ConfigValue) values (@p0, @p1, 'DatabaseSelect', @p2)", r[0].ToString(), user, r[1]);
            }
        }
    }
}
