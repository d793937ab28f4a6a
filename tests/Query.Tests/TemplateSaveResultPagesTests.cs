using System;
using System.Net;
using Xunit;

// Query (066): the result pages of saving and deleting query templates say what was done: the template
// saved or deleted, or why nothing was (no template chosen, an operation that saves nothing).
namespace Query.Tests
{
    public class TemplateSaveResultPagesTests
    {
        [Fact]
        public void TemplateSaveAndDeletePagesSayWhatWasDone()
        {
            CookieContainer jar = Site.LogOn();
            const string type = "0a0e0000-0000-4000-8000-000000000002";
            string id = Db.Key(), name = "结果" + Guid.NewGuid().ToString("N").Substring(0, 6);
            Db.Exec("insert into BAP_QUERY_TEMPLATE (TemplateID, TemplateName, GroupId, MainTable, MainField, PIndex) values (@p0, @p1, 'A', 'A01', 'A00', 1)", id, name);
            try
            {
                string copy = Site.Send("/query/SaveTemplateDesignQueryAction.do", "type=Save&TemplateID=&TemplateDesc=d&GroupID=A&nodeid=" + type + "&TemplateName=x", jar);
                Assert.Contains("没有选定要另存的模板，未保存。", copy);
                Assert.DoesNotContain("已保存", copy);
                Assert.Contains("已保存对查询模板 " + id + " 的修改：" + name + "改", Site.Send("/query/SaveTemplateDesignQueryAction.do",
                    "type=Modify&TemplateDesc=d&GroupID=A&nodeid=" + type + "&TemplateID=" + id + "&TemplateName=" + name + "改", jar));
                Assert.Equal(name + "改", Db.Exec("select TemplateName from BAP_QUERY_TEMPLATE where TemplateID = @p0", id));
                string none = Site.Send("/query/editTemplateDesignQueryAction.do?type=Delete&nodeid=" + type + "&templist=", null, jar);
                Assert.Contains("没有选定要删除的模板，未删除。", none);
                Assert.DoesNotContain("已删除", none);
                Assert.Contains("已删除模板：" + id, Site.Send("/query/editTemplateDesignQueryAction.do?type=Delete&nodeid=" + type + "&templist=" + id, null, jar));
                Assert.Null(Db.Exec("select TemplateID from BAP_QUERY_TEMPLATE where TemplateID = @p0", id));
            }
            finally { Db.Exec("delete from BAP_QUERY_TEMPLATE where TemplateID = @p0", id); }
        }
    }
}
