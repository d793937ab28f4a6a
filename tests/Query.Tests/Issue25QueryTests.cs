using System;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

// Issue 25, items 1-2: the result export page and saving a super query as a template.
namespace Query.Tests
{
    public class Issue25QueryTests
    {
        [Fact]
        public void ExportPageShowsTheRowsAndExportsThemToExcel()
        {
            CookieContainer jar = Site.LogOn();
            string p = "EX" + Guid.NewGuid().ToString("N").Substring(0, 6), a = Db.Key(), b = Db.Key();
            try
            {
                Db.Person(a, p + "甲", "1970-01-01");
                Db.Person(b, p + "乙", "1971-01-01");
                Assert.Contains("/query/ExportShowResultAction.do?tempid=" + Db.Template, Site.Send("/query/GetSqlstrAction.do?forward=success&tempid=" + Db.Template + "&displaytempid=" + Db.Display, null, jar));
                string page = Site.Send("/query/ExportShowResultAction.do?tempid=" + Db.Template, null, jar);
                Assert.Contains(p + "甲", page);
                Assert.Contains(p + "乙", page);
                string sql = WebUtility.HtmlDecode(Regex.Match(page, "name=\"sql4Excel\" value=\"([^\"]*)\"").Groups[1].Value);
                string form = "sql4Excel=" + Uri.EscapeDataString(sql) + "&keyCount=1&orderDir=asc&orderField=";
                Site.Send("/commons/Export.do", form + Uri.EscapeDataString("姓名"), jar);
                Assert.Equal("application/vnd.ms-excel", Site.LastHeaders["Content-Type"]);
                // an order column the result lacks is answered with the message, no file
                Assert.Contains("Cannot find column", Site.Send("/commons/Export.do", form + "NoSuchColumn", jar));
            }
            finally { Db.DropPerson(a); Db.DropPerson(b); }
        }

        [Fact]
        public void SuperQueryIsSavedAsATemplateAndADuplicateNameIsReported()
        {
            CookieContainer jar = Site.LogOn();
            string name = "SQ" + Guid.NewGuid().ToString("N").Substring(0, 6);
            Assert.Contains("/query/SQueryTemplateBusinessAction.do", Site.Send("/query/SuperQueryAction.do", null, jar));
            string form = "GroupID=A&TemplateName=" + name + "&TemplateType=0a0e0000-0000-4000-8000-000000000002&DisplayTemplateID=" + Db.Display
                + "&Sqwhere=" + Uri.EscapeDataString("A01|A01.A0101|姓名|C|||107|包含|like||" + name + "|");
            string id = null;
            try
            {
                string page = Site.Send("/query/SQueryTemplateBusinessAction.do", "type=Add&" + form, jar);
                id = Regex.Match(page, "id=\"RTempID\">([^<]+)<").Groups[1].Value;
                Assert.Contains(name, (string)Db.Exec("select TemplateSQL from BAP_QUERY_TEMPLATE where TemplateID = @p0", id));
                Assert.Contains(name, Site.Send("/query/SQueryTemplateBusinessAction.do?type=MyTemplate", null, jar));
                Assert.Contains("同名查询模板", Site.Send("/query/SQueryTemplateBusinessAction.do", "type=Addcheck&" + form, jar));
            }
            finally
            {
                Db.Exec("delete from bap_query_template_group_r where QueryTemplateID = @p0", id ?? "");
                Db.Exec("delete from BAP_QUERY_TEMPLATE_RELATION where TemplateID = @p0", id ?? "");
                Db.Exec("delete from BAP_User_Query_Template_R where QueryTemplateID = @p0", id ?? "");
                Db.Exec("delete from BAP_QUERY_TEMPLATE where TemplateID = @p0", id ?? "");
            }
        }
    }
}
