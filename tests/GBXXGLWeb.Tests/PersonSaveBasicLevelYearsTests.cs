using System;
using System.Net;
using Xunit;

// Cadre web module (061): the person save (RMBWeiHuAction) keeps the years and months at basic level.
namespace GBXXGLWeb.Tests
{
    public class PersonSaveBasicLevelYearsTests
    {
        static string Enc(string s) { return Uri.EscapeDataString(s); }

        [Fact]
        public void PersonSaveKeepsTheYearsAndMonthsAtBasicLevel()
        {
            CookieContainer jar = Site.LogOn();
            string page = Site.Send("/gbxxgl/xinxiweihuLiuLan/renmianbiaoweihu.do?type=success", null, jar);
            int at = page.IndexOf("name=\"A00\" value=\"") + 18;
            string a00 = page.Substring(at, 36), name = "基层" + a00.Substring(0, 6);
            try
            {
                Site.Send("/gbxxgl/AddPersonSaveAction.do", "A00=" + a00 + "&Table=A01&Fields=A0101&A0101=" + Enc(name) + "&A2907=2020&A2911_hidden=1", jar);
                Assert.Contains("保存成功", Site.Send("/gbxxgl/xinxiweihuLiuLan/renmianbiaoweihu.do", "type=updatePerson&personid=" + a00
                    + "&isupdatea01=true&isupdatea36=false&jtcyinfo=%5B%5D&xm=" + Enc(name) + "&xingbie_hidden=1&birth=1980-02-03&jiceng_nianshu=5&jiceng_yueshu=3", jar));
                Assert.Equal("5|3", Db.Exec("select concat(A3909, '|', A3911) from A39 where A00 = @p0", a00));
            }
            finally
            {
                foreach (string t in new[] { "A01", "A01_Node_R", "A01_Function", "A29", "A39" }) Db.Exec("delete from " + t + " where A00 = @p0", a00);
            }
        }
    }
}
