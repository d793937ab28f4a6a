using System;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

// The result export page, and the super query: its operators, running it, saving it as a template
// (in the party system) with a duplicate name reported, and my templates published, withdrawn and deleted.
namespace Query.Tests
{
    public class ResultExportAndSuperQueryTests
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
                string sqlid = Regex.Match(page, "name=\"sqlid\" value=\"([^\"]*)\"").Groups[1].Value;
                string form = "sqlid=" + sqlid + "&keyCount=1&orderDir=asc&orderField=";
                Site.Send("/commons/Export.do", form + Uri.EscapeDataString("姓名"), jar);
                Assert.Equal("application/vnd.ms-excel", Site.LastHeaders["Content-Type"]);
                // an order column the result lacks is answered with the message, no file
                Assert.Contains("Cannot find column", Site.Send("/commons/Export.do", form + "NoSuchColumn", jar));
            }
            finally { Db.DropPerson(a); Db.DropPerson(b); }
        }

        /// <summary>Removes a saved super query template and its rows.</summary>
        internal static void DropTemplate(string id)
        {
            foreach (string t in new[] { "bap_query_template_group_r where QueryTemplateID", "BAP_QUERY_TEMPLATE_RELATION where TemplateID",
                "BAP_QUERY_TEMPLATE_RELATION_DYGL where TemplateID", "BAP_User_Query_Template_R where QueryTemplateID", "BAP_QUERY_TEMPLATE where TemplateID" })
                Db.Exec("delete from " + t + " = @p0", id ?? "");
        }

        [Fact]
        public void SuperQueryListsItsOperatorsAndRunsItsCondition()
        {
            CookieContainer jar = Site.LogOn();
            string p = "SR" + Guid.NewGuid().ToString("N").Substring(0, 6), other = "SO" + Guid.NewGuid().ToString("N").Substring(0, 6), a = Db.Key(), b = Db.Key();
            try
            {
                Db.Person(a, p + "甲", "1970-01-01");
                Db.Person(b, other, "1971-01-01");
                string page = Site.Send("/query/SuperQueryAction.do", null, jar);
                Assert.Contains("<td>107</td><td>包含</td>", page);
                Assert.Contains("<td>109</td><td>介于</td>", page);
                // a date field is offered the ordered comparisons, not 包含
                string dates = Site.Send("/query/DropDownListAction.do?type=compare&datatype=T&id=1", null, jar);
                Assert.Contains("109|介于|between|2", dates);
                Assert.DoesNotContain("包含", dates);
                string made = Site.Send("/query/SQueryTemplateBusinessAction.do", "type=Query&GroupID=A&sqlluoji=&DisplayTemplateID=" + Db.Display
                    + "&Sqwhere=" + Uri.EscapeDataString("A01|A01.A0101|姓名|C|||107|包含|like||" + p + "|"), jar);
                string run = WebUtility.HtmlDecode(Regex.Match(made, "href=\"(/query/GetSqlstrAction.do\\?displaytempid=[^\"]*&amp;sqlid=[^\"]+)\"").Groups[1].Value);
                string result = Site.Send(run, null, jar);
                Assert.Contains("<td>" + p + "甲</td>", result);
                Assert.DoesNotContain(other, result);
            }
            finally { Db.DropPerson(a); Db.DropPerson(b); }
        }

        [Fact]
        public void SuperQueryFindsANameWithAnApostrophe()
        {
            CookieContainer jar = Site.LogOn();
            string a = Db.Key(), p = "O'Neil" + Guid.NewGuid().ToString("N").Substring(0, 6);
            try
            {
                Db.Person(a, p, "1970-01-01");
                string made = Site.Send("/query/SQueryTemplateBusinessAction.do", "type=Query&GroupID=A&sqlluoji=&DisplayTemplateID=" + Db.Display
                    + "&Sqwhere=" + Uri.EscapeDataString("A01|A01.A0101|姓名|C|||107|包含|like||" + p + "|"), jar);
                string run = WebUtility.HtmlDecode(Regex.Match(made, "href=\"(/query/GetSqlstrAction.do\\?displaytempid=[^\"]*&amp;sqlid=[^\"]+)\"").Groups[1].Value);
                Assert.Contains("<td>" + p + "</td>", Site.Send(run, null, jar));
            }
            finally { Db.DropPerson(a); }
        }

        [Fact]
        public void SuperQuerySavedInThePartySystemKeepsItsDisplayTemplateForThePartyLists()
        {
            CookieContainer jar = Site.LogOn();
            Assert.Contains("/dyxxgl/Manage/Organ/ToOrganBrowse.do", Site.Send("/user/GetUserUrlAction.do", null, jar));
            Site.Send("/dyxxgl/Manage/Organ/ToOrganBrowse.do", null, jar);   // entering the party module enters system 2000
            string name = "SP" + Guid.NewGuid().ToString("N").Substring(0, 6);
            string form = "GroupID=A&TemplateName=" + name + "&TemplateType=0a0e0000-0000-4000-8000-000000000002&DisplayTemplateID=" + Db.Display
                + "&Sqwhere=" + Uri.EscapeDataString("A01|A01.A0101|姓名|C|||107|包含|like||" + name + "|");
            string id = null;
            try
            {
                string page = Site.Send("/query/SQueryTemplateBusinessAction.do", "type=Add&" + form, jar);
                id = Regex.Match(page, "id=\"RTempID\">([^<]+)<").Groups[1].Value;
                Assert.Contains("pagesize=23", page);   // the party system's page size
                Assert.Equal(Db.Display, Convert.ToString(Db.Exec("select DisplayTemplateID from BAP_QUERY_TEMPLATE_RELATION_DYGL where TemplateID = @p0 and IsDefault = 1", id)));
                string again = Site.Send("/query/SQueryTemplateBusinessAction.do", "type=Addcheck&" + form, jar);
                Assert.Contains("<h1>出错</h1>", again);
                Assert.Contains("同名查询模板", again);
            }
            finally { DropTemplate(id); }
        }

        [Fact]
        public void MyTemplateIsPublishedWithdrawnAndDeletedEachAnsweredWithTheActionsMessage()
        {
            CookieContainer jar = Site.LogOn();
            string name = "SM" + Guid.NewGuid().ToString("N").Substring(0, 6);
            string form = "GroupID=A&TemplateType=0a0e0000-0000-4000-8000-000000000002&DisplayTemplateID=" + Db.Display
                + "&Sqwhere=" + Uri.EscapeDataString("A01|A01.A0101|姓名|C|||107|包含|like||" + name + "|") + "&TemplateName=";
            const string resources = "select count(*) from s_scheme_resource where type = '0004' and value1 = @p0";
            string id = null;
            try
            {
                string check = Site.Send("/query/SQueryTemplateBusinessAction.do", "type=Addcheck&" + form + name, jar);   // a new name: ok
                Assert.Contains("<p id=\"error\">ok</p>", check);
                Assert.DoesNotContain("出错", check);
                id = Regex.Match(Site.Send("/query/SQueryTemplateBusinessAction.do", "type=Add&" + form + name, jar), "id=\"RTempID\">([^<]+)<").Groups[1].Value;
                Match mine = Regex.Match(Site.Send("/query/SQueryTemplateBusinessAction.do?type=MyTemplate", null, jar),
                    "name=\"TemplateID\" value=\"" + id + "\"><input type=\"hidden\" name=\"tempName\" value=\"([^\"]*)\">");
                Assert.Equal(name, mine.Groups[1].Value);
                string fields = "TemplateID=" + id + "&tempName=" + name + "&type=";
                foreach (string type in new[] { "ShareTemp", "UnShareTemp", "DelTemplate" })
                {
                    string page = Site.Send("/query/SQueryTemplateBusinessAction.do", fields + type, jar);
                    Assert.Contains("<p id=\"error\">ok</p>", page);
                    Assert.DoesNotContain("出错", page);
                    if (type == "ShareTemp") Assert.Equal(1L, Convert.ToInt64(Db.Exec(resources, id)));
                    if (type == "UnShareTemp") Assert.Equal(0L, Convert.ToInt64(Db.Exec(resources, id)));
                }
                Assert.Equal(0L, Convert.ToInt64(Db.Exec("select count(*) from BAP_QUERY_TEMPLATE where TemplateID = @p0", id)));
            }
            finally
            {
                Db.Exec("delete from s_scheme_node_r where POINT_RESOURCENAME = @p0", name);
                Db.Exec("delete from s_scheme_point_resource_r where resourceid in (select id from s_scheme_resource where value1 = @p0)", id ?? "");
                Db.Exec("delete from s_scheme_resource_nodetype_r where resourceid in (select id from s_scheme_resource where value1 = @p0)", id ?? "");
                Db.Exec("delete from s_scheme_resource where value1 = @p0", id ?? "");
                DropTemplate(id);
            }
        }
    }
}
