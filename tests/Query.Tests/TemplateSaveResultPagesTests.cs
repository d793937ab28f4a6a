using System;
using System.Net;
using Xunit;

// Query (066): the result pages of saving and deleting query templates say what was done: the template
// saved or deleted, or why nothing was (no template chosen, an operation that saves nothing); a template
// saved from its condition XML keeps each condition's comparison.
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

        [Fact]
        public void TemplateCopiedInLearningModeKeepsItsConditions()
        {
            CookieContainer jar = Site.LogOn();
            const string type = "0a0e0000-0000-4000-8000-000000000002";
            string id = Db.Key(), name = "学习" + Guid.NewGuid().ToString("N").Substring(0, 6);
            Db.Exec("insert into BAP_QUERY_TEMPLATE (TemplateID, TemplateName, GroupId, MainTable, MainField, TemplateSQL, WhereSQL, JoinSQL, PIndex) values (@p0, @p1, 'A', 'A01', 'A00', 'select A01.A00 from A01', 'A01.A0104 = ''1''', '', 1)", id, name);
            Db.Exec("insert into BAP_QUERY_TEMPLATEDESC (QuerySubID, TemplateID, TblCod, FldCod, FldCpt) values (@p0, @p1, 'A01', 'A0104', '性别')", Db.Key(), id);   // a condition, no parameter
            try
            {
                Assert.Contains("已把查询模板 " + id + " 另存为：" + name + "副本", Site.Send("/query/SaveTemplateDesignQueryAction.do",
                    "type=Save&TemplateDesc=d&GroupID=A&nodeid=" + type + "&TemplateID=" + id + "&TemplateName=" + name + "副本", jar));
                Assert.Equal("性别", Db.Exec("select d.FldCpt from BAP_QUERY_TEMPLATEDESC d join BAP_QUERY_TEMPLATE t on t.TemplateID = d.TemplateID where t.TemplateName = @p0", name + "副本"));
            }
            finally
            {
                Db.Exec("delete from BAP_QUERY_TEMPLATEDESC where TemplateID in (select TemplateID from BAP_QUERY_TEMPLATE where TemplateName like @p0)", name + "%");
                Db.Exec("delete from BAP_Query_Template_Group_R where QueryTemplateID in (select TemplateID from BAP_QUERY_TEMPLATE where TemplateName like @p0)", name + "%");
                Db.Exec("delete from BAP_QUERY_TEMPLATE where TemplateName like @p0", name + "%");
            }
        }

        [Fact]
        public void TemplateSavedWithANotInConditionOfOneValueExcludesThatValue()
        {
            CookieContainer jar = Site.LogOn();
            string name = "不在" + Guid.NewGuid().ToString("N").Substring(0, 6);
            string item = "<item><tblcod>A01</tblcod><fldcod>A0104</fldcod><fldcpt>性别</fldcpt><dmgrp></dmgrp><datatype>C</datatype><formula><not>0</not><bracket_left></bracket_left>"
                + "<formula_left><name>性别</name><value>A01.A0104</value><datatype>C</datatype></formula_left><compare><compareid>9</compareid><name>不在</name><value>not in</value><element>1</element></compare>"
                + "<value1><name>1</name><value>1</value><datatype>C</datatype><isparameter>0</isparameter></value1><bracket_right></bracket_right><logic></logic></formula></item>";
            string temp = "<template><name>" + name + "</name><description>d</description><group>A</group><maintable>A01</maintable><mainfield>A00</mainfield><items>" + item + "</items></template>";
            Assert.Contains("保存成功", Site.Send("/query/SaveTemplateAction.do", "parahtml=&paraxml=" + Uri.EscapeDataString("<parameters><templateid></templateid><items></items></parameters>")
                + "&tempxml=" + Uri.EscapeDataString(temp), jar));
            string id = Db.Exec("select TemplateID from BAP_QUERY_TEMPLATE where TemplateName = @p0", name) + "";
            try { Assert.Contains("A01.A0104 <> '1'", Db.Exec("select WhereSQL from BAP_QUERY_TEMPLATE where TemplateID = @p0", id) + ""); }
            finally { Db.Exec("delete from BAP_QUERY_TEMPLATEDESC where TemplateID = @p0; delete from BAP_QUERY_TEMPLATE_XML where TemplateID = @p0; delete from BAP_QUERY_TEMPLATE where TemplateID = @p0", id); }
        }
    }
}
