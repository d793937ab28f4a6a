using System;
using System.Net;
using Xunit;

// Cadre web module (061): the organisation-work materials (组工资料): the titles listed and an item found by
// its text. Rows a test adds get fresh keys and are removed again.
namespace GBXXGLWeb.Tests
{
    public class OrganisationWorkMaterialsTests
    {
        static string Name(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 6); }

        [Fact]
        public void Materials_ListTheTitlesAndFindAnItemByItsText()
        {
            CookieContainer jar = Site.LogOn();
            string top = Db.Key(), item = Db.Key(), title = Name("资料"), word = Name("词");
            try
            {
                Db.Exec("insert into IPAD_Material (ID, ParentID, Title, InpFrq) values (@p0, '00000000-0000-0000-0000-000000000000', @p1, 1)", top, title + "目录");
                Db.Exec("insert into IPAD_Material (ID, ParentID, Title, Content, InpFrq) values (@p0, @p1, @p2, @p3, 1)", item, top, title, "内容" + word);
                Assert.Contains(title + "目录", Site.Send("/gbxxgl/ZuGongZiLiao.do?forward=success", null, jar));
                string found = Site.Send("/gbxxgl/ZuGongZiLiao.do?forward=search&txt=" + Uri.EscapeDataString(word), null, jar);
                Assert.Contains("<td>" + title + "</td><td>内容" + word + "</td>", found);
            }
            finally { Db.Exec("delete from IPAD_Material where ID in (@p0, @p1)", top, item); }
        }
    }
}
