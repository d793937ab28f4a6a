using System;
using System.Net;
using Xunit;

// Cadre web module (061): units kept with a path code (NewAddDepartmentInfoAction): a child unit is added,
// renamed, and only a leaf is deleted. Rows a test adds get fresh keys and are removed again.
namespace GBXXGLWeb.Tests
{
    public class UnitAddRenameAndDeleteTests
    {
        static string Enc(string s) { return Uri.EscapeDataString(s); }

        static string Name(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 6); }

        [Fact]
        public void Units_AChildUnitIsAddedRenamedAndOnlyALeafIsDeleted()
        {
            CookieContainer jar = Site.LogOn();
            string parent = Db.Key(), name = Name("机构");
            string child = null;
            try
            {
                Db.Exec("insert into B01 (B00, B0101, B0104, BJXB0116) values (@p0, @p1, @p1, '-9' + right(@p0, 2))", parent, Name("上级"));
                child = Site.Send("/gbxxgl/NewAddDepartmentInfoAction.do", "type=add&B0144B=" + parent + "&B0101=" + Enc(name) + "&B0104=x&B0131=&BJXB0115=0", jar);
                child = System.Text.RegularExpressions.Regex.Match(child, "id=\"result\">([0-9a-f-]{36})<").Groups[1].Value;
                Assert.Equal(name, Db.Exec("select DmCpt from ZB02 where DmCod = @p0", child));
                Assert.Equal(Db.Exec("select BJXB0116 from B01 where B00 = @p0", parent) + "-001", Db.Exec("select BJXB0116 from B01 where B00 = @p0", child));
                Site.Send("/gbxxgl/NewAddDepartmentInfoAction.do", "type=update&B00=" + child + "&B0101=" + Enc(name + "改") + "&B0104=x&B0144B=" + parent + "&B0131=", jar);
                Assert.Equal(name + "改", Db.Exec("select B0101 from B01 where B00 = @p0", child));
                Assert.Contains("有下级单位", Site.Send("/gbxxgl/NewAddDepartmentInfoAction.do", "type=delete&B00=" + parent, jar));
                Assert.Contains("success", Site.Send("/gbxxgl/NewAddDepartmentInfoAction.do", "type=delete&B00=" + child, jar));
                Assert.Null(Db.Exec("select B00 from B01 where B00 = @p0", child));
            }
            finally
            {
                foreach (string b in new[] { parent, child }) if (!string.IsNullOrEmpty(b)) { Db.Exec("delete from B01 where B00 = @p0", b); Db.Exec("delete from ZB02 where DmCod = @p0", b); }
            }
        }
    }
}
