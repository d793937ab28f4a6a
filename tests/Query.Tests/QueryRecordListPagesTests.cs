using System;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

// Query jobs reached from the pages that list their records (parameters, templates, display templates, a check template's input templates,
// reviews and their run, units) and the dquery list. Rows a test adds are removed again.
namespace Query.Tests
{
    public class QueryRecordListPagesTests
    {
        static string Name(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 6); }

        /// <summary>Removes the scheme resources (and their point, node-type and node rows) a saved template published under the name.</summary>
        static void DropResources(string name)
        {
            const string res = "(select ID from S_SCHEME_RESOURCE where Name like @p0)";
            Db.Exec("delete from S_SCHEME_NODE_R where Point_Resource in (select RID from S_SCHEME_POINT_RESOURCE_R where ResourceID in " + res + ")", name + "%");
            Db.Exec("delete from s_scheme_resource_nodetype_r where resourceid in " + res, name + "%");
            Db.Exec("delete from S_SCHEME_POINT_RESOURCE_R where ResourceID in " + res, name + "%");
            Db.Exec("delete from S_SCHEME_RESOURCE where Name like @p0", name + "%");
        }

        [Fact]
        public void ParameterEnumItemsAreAddedEditedAndDeleted()
        {
            CookieContainer jar = Site.LogOn();
            string p = Db.Key(), item = Name("项");
            Db.Exec("insert into BAP_QUERY_PARAMETER (ParaID, TemplateID, PIndex, CName, ParaName, ParaType) values (@p0, @p1, 9, 'x', 'x', 'C')", p, Db.Template);
            try
            {
                Assert.Contains("/query/QueryTemplateTreeAction.do?paraid=" + p, Site.Send("/query/ListBAP_QUERY_PARAMETERAction.do?pageno=0&sort=PIndex desc", null, jar) + Site.Send("/query/ListBAP_QUERY_PARAMETERAction.do", null, jar));
                Assert.Contains("<p id=\"parameters\"></p>", Site.Send("/query/QueryTemplateTreeAction.do?paraid=" + p, null, jar));   // none yet: an empty list
                Site.Send("/query/EditTemplateParasAction.do", "action=add&Ptype=C&PdmGrp=&Pvalue=1&Pid=" + p + "&Pname=" + Uri.EscapeDataString(item), jar);
                string id = Regex.Match(Site.Send("/query/QueryTemplateTreeAction.do?paraid=" + p, null, jar), "'id' : '([^']+)', 'text' : '" + item + "'").Groups[1].Value;
                Assert.Contains("value=\"" + item + "\"", Site.Send("/query/EditTemplateParasAction.do?action=show&Pid=" + p + "&Paraid=" + id, null, jar));
                Site.Send("/query/EditTemplateParasAction.do", "action=edit&Ptype=C&PdmGrp=&Pvalue=2&Pid=" + p + "&Paraid=" + id + "&Pname=" + item + "乙", jar);
                Assert.Contains(item + "乙", Site.Send("/query/QueryTemplateTreeAction.do?paraid=" + p, null, jar));
                Site.Send("/query/EditTemplateParasAction.do", "action=delete&Pid=" + p + "&Paraid=" + id, jar);
                Assert.DoesNotContain(item, Site.Send("/query/QueryTemplateTreeAction.do?paraid=" + p, null, jar));
            }
            finally { Db.Exec("delete from BAP_QUERY_PARAMETER where ParaID = @p0", p); }
        }

        [Fact]
        public void ParameterEnumItemsStayWhenTheFormIsSentWithoutAnAction()
        {
            CookieContainer jar = Site.LogOn();
            string p = Db.Key(), item = Name("项");
            Db.Exec("insert into BAP_QUERY_PARAMETER (ParaID, TemplateID, PIndex, CName, ParaName, ParaType) values (@p0, @p1, 9, 'x', 'x', 'C')", p, Db.Template);
            try
            {
                Site.Send("/query/EditTemplateParasAction.do", "action=add&Ptype=C&PdmGrp=&Pvalue=1&Pid=" + p + "&Pname=" + Uri.EscapeDataString(item), jar);
                Site.Send("/query/EditTemplateParasAction.do", "Ptype=C&PdmGrp=&Pvalue=2&Pid=" + p + "&Pname=" + Uri.EscapeDataString(item), jar);
                Assert.Contains(item, Site.Send("/query/QueryTemplateTreeAction.do?paraid=" + p, null, jar));
            }
            finally { Db.Exec("delete from BAP_QUERY_PARAMETER where ParaID = @p0", p); }
        }

        [Fact]
        public void TemplateIsBrowsedShownAndDeletedWithItsParameters()
        {
            CookieContainer jar = Site.LogOn();
            string t = Db.Key(), p = Db.Key(), name = Name("模板");
            Db.Exec("insert into BAP_QUERY_TEMPLATE (TemplateID, TemplateName, MainTable, MainField, WhereSQL, TemplateSQL, GroupId) values (@p0, @p1, 'A01', 'A00', 'A01.A0104 = ''1''', 'select A01.A00 from A01', 'A')", t, name);
            Db.Exec("insert into BAP_QUERY_PARAMETER (ParaID, TemplateID, PIndex, CName, ParaName, ParaType) values (@p0, @p1, 1, 'x', 'x', 'C')", p, t);
            Db.Exec("insert into BAP_QUERY_TEMPLATE_RELATION (RelationID, TemplateID, DisplayTemplateID, IsDefault, PIndex) values (@p0, @p1, @p2, 1, 1)", Db.Key(), t, Db.Display);
            try
            {
                Assert.Contains("/query/DeleteTemplateAction.do?tempid=" + t, Site.Send("/query/ListBAP_QUERY_TEMPLATEAction.do?sort=TemplateName desc", null, jar) + Site.Send("/query/ListBAP_QUERY_TEMPLATEAction.do?sort=TemplateName", null, jar));
                Assert.Contains("A01.A0104 = '1'", Site.Send("/query/ShowStandardAction.do?tempId=" + t, null, jar));
                Assert.Contains("/query/ReloadDisplayTemplateAction.do?tempid=" + t + "&amp;displaytempid=" + Db.Display, Site.Send("/query/QueryBrowseHomePageAction.do?tempid=" + t, null, jar));
                Assert.Contains("/query/GetSqlstrAction.do?forward=success&amp;tempid=" + t + "&displaytempid=" + Db.Display, Site.Send("/query/ReloadDisplayTemplateAction.do?tempid=" + t + "&displaytempid=" + Db.Display, null, jar));
                Assert.Contains("出错", Site.Send("/query/QueryBrowseHomePageAction.do", null, jar));   // neither template nor display template
                Assert.Contains("已删除", Site.Send("/query/DeleteTemplateAction.do?tempid=" + t, null, jar));
                Assert.Equal(0L, Convert.ToInt64(Db.Exec("select count(*) from BAP_QUERY_PARAMETER where TemplateID = @p0", t)));
            }
            finally
            {
                Db.Exec("delete from BAP_QUERY_TEMPLATE_RELATION where TemplateID = @p0", t);
                Db.Exec("delete from BAP_QUERY_PARAMETER where TemplateID = @p0", t);
                Db.Exec("delete from BAP_QUERY_TEMPLATE where TemplateID = @p0", t);
            }
        }

        [Fact]
        public void DisplayTemplateListsItsOrderAndFilterColumns()
        {
            CookieContainer jar = Site.LogOn();
            Assert.Contains("/query/FilterListAction.do?displaytempid=" + Db.Display, Site.Send("/query/ListBAP_QUERY_DISPLAY_TEMPLATEAction.do", null, jar));
            Assert.Contains("<td>出生日期</td><td>A01</td><td>A0107</td>", Site.Send("/query/OrderColumnsListAction.do?displaytempid=" + Db.Display, null, jar));
            string filter = Site.Send("/query/FilterListAction.do?displaytempid=" + Db.Display, null, jar);
            Assert.Contains("<td>姓名</td>", filter);
            Assert.DoesNotContain("<td>出生日期</td>", filter);   // not a filter column
        }

        [Fact]
        public void ReviewIsMadeThePersonCheckAndAPersonsReasonIsShown()
        {
            CookieContainer jar = Site.LogOn();
            string w = Db.Key(), a = Db.Key(), name = Name("审");
            Db.Person(a, name, "1970-01-01");
            Db.Exec("insert into BAP_QUERY_TEMPLATE_WHERE (WhereID, WhereSql, WhereDsc) values (@p0, 'A01.A0104 = ''1''', @p1)", w, name + "男");
            Db.Exec("insert into BAP_QUERY_TEMPLATE_WHERE_R (rid, templateid, whereid) values (@p0, @p1, @p2)", Db.Key(), Db.Template, w);
            try
            {
                Assert.Contains("/query/SetPersonCheckAction.do?ischeck=1&amp;reviewid=" + Db.Review, Site.Send("/query/S_Review_Action.do?option=list", null, jar));
                Site.Send("/query/SetPersonCheckAction.do?ischeck=1&reviewid=" + Db.Review, null, jar);
                Assert.Equal("1", Db.Exec("select personCheck from s_review where Reviewid = @p0", Db.Review).ToString());
                Site.Send("/query/SetPersonCheckAction.do?ischeck=0&reviewid=" + Db.Review, null, jar);   // unticked: no review checks persons
                Assert.Equal("0", Db.Exec("select personCheck from s_review where Reviewid = @p0", Db.Review).ToString());
                string reason = Site.Send("/query/getIncludeReasonAction.do?type=person&personA00=" + a + "&templateId=" + Db.Template, null, jar);
                Assert.Contains("<td>" + name + "男</td><td>A01.A0104 = '1'</td><td>是</td>", reason);
            }
            finally
            {
                Db.Exec("delete from BAP_QUERY_TEMPLATE_WHERE_R where whereid = @p0", w);
                Db.Exec("delete from BAP_QUERY_TEMPLATE_WHERE where WhereID = @p0", w);
                Db.DropPerson(a);
            }
        }

        [Fact]
        public void UnitsAreFoundByNameAndTheirStaffingIsShown()
        {
            CookieContainer jar = Site.LogOn();
            string b = Db.Key(), c = Db.Key(), name = Name("单位");
            Db.Exec("insert into B01 (B00, B0101, B0104, B0144B) values (@p0, @p1, @p1, @p2)", b, name, Db.RootUnit);
            Db.Exec("insert into B01 (B00, B0101, B0104, B0144B) values (@p0, @p1, @p1, @p2)", c, name + "下", b);
            try
            {
                Assert.Contains("action=\"/query/showDanWeiListAction.do\"", Site.Send("/query/Guide.do", null, jar));
                string found = Site.Send("/query/showDanWeiListAction.do?B0101=" + Uri.EscapeDataString(name), null, jar);
                Assert.Contains("<span id=\"AllCount\">2</span>", found);
                Assert.Contains("/query/BZJBQKTJBAction.do?dwid=" + b, found);
                Assert.Contains("<span id=\"AllCount\">1</span>", Site.Send("/query/showDanWeiListAction.do?B00=" + b, null, jar));
                Assert.Contains("<span id=\"AllCount\">0</span>", Site.Send("/query/showDanWeiListAction.do?B0101=" + Name("无"), null, jar));
                Assert.Contains("<h1>" + name + " 编制基本情况</h1>", Site.Send("/query/BZJBQKTJBAction.do?dwid=" + b, null, jar));
            }
            finally { Db.Exec("delete from B01 where B00 in (@p0, @p1)", b, c); }
        }

        [Fact]
        public void DQueryListsPersonsPageByPage()
        {
            CookieContainer jar = Site.LogOn();
            Assert.Contains("/dquery/DyQueryResultAction.do?sqlFile=PersonList.sql", Site.Send("/query/Guide.do", null, jar));
            string a = Db.Key(), name = Name("列");
            Db.Person(a, name, "1970-01-01");
            try
            {
                string page = Site.Send("/dquery/DyQueryResultAction.do?sqlFile=PersonList.sql&keyField=a00&pagesize=1000", null, jar);
                Assert.Contains(name, page);
                Assert.Contains("pageno=", Site.Send("/dquery/DyQueryResultAction.do?sqlFile=PersonList.sql&keyField=a00&pagesize=1", null, jar));
            }
            finally { Db.DropPerson(a); }
        }

        [Fact]
        public void DQueryMiddleAndLastPagesShowTheRowsOfTheirPlaceInTheOrder()
        {
            CookieContainer jar = Site.LogOn();
            string[] a = { "ffffffff-ffff-4fff-bfff-fffffffffff1", "ffffffff-ffff-4fff-bfff-fffffffffff2", "ffffffff-ffff-4fff-bfff-fffffffffff3" };
            string name = Name("页");
            try
            {
                for (int i = 0; i < 3; i++) Db.Person(a[i], name + i, null);
                int total = Convert.ToInt32(Db.Exec("select count(*) from A01"));
                string list = "/dquery/DyQueryResultAction.do?sqlFile=PersonList.sql&keyField=a00&pagesize=1&pageno=";
                Assert.Contains(name + "1", Site.Send(list + "1", null, jar));
                Assert.Contains("ffffffff", Site.Send("/dquery/DyQueryResultAction.do?sqlFile=PersonList.sql&keyField=a00&orderDirect=asc&pagesize=1&pageno=" + (total - 1), null, jar));
            }
            finally { foreach (string k in a) Db.DropPerson(k); }
        }

        [Fact]
        public void TemplateOfATypeIsAddedModifiedAndDeletedFromTheDesignList()
        {
            CookieContainer jar = Site.LogOn();
            const string type = "0a0e0000-0000-4000-8000-000000000002";
            Assert.Contains("typeid=" + type, Site.Send("/query/DesignHeadAction.do", null, jar));
            string list = "/query/ListTemplateDesignQueryAction.do?optiontype=1&typeid=" + type, name = Name("设计");
            Assert.Contains("/query/editTemplateDesignQueryAction.do?type=Add", Site.Send(list, null, jar));
            Assert.Contains("name=\"TemplateName\"", Site.Send("/query/editTemplateDesignQueryAction.do?type=Add&systemid=1011&nodeid=" + type, null, jar));
            string id = null;
            try
            {
                Assert.Contains("已保存", Site.Send("/query/SaveTemplateDesignQueryAction.do", "type=Add&TemplateID=&TemplateDesc=d&GroupID=A&nodeid=" + type + "&TemplateName=" + name, jar));
                id = Db.Exec("select t.TemplateID from BAP_QUERY_TEMPLATE t join BAP_Query_Template_Group_R g on g.QueryTemplateID = t.TemplateID where t.TemplateName = @p0 and g.GroupID = @p1", name, type).ToString();
                Assert.Contains("id=" + id, Site.Send(list, null, jar));
                Assert.Contains("value=\"" + name + "\"", Site.Send("/query/editTemplateDesignQueryAction.do?type=Modify&systemid=1011&nodeid=" + type + "&id=" + id, null, jar));
                Site.Send("/query/SaveTemplateDesignQueryAction.do", "type=Modify&TemplateDesc=d&GroupID=A&nodeid=" + type + "&TemplateID=" + id + "&TemplateName=" + name + "改", jar);
                Assert.Equal(name + "改", Db.Exec("select TemplateName from BAP_QUERY_TEMPLATE where TemplateID = @p0", id));
                Assert.Contains("出错", Site.Send("/query/SaveTemplateDesignQueryAction.do", "type=Modify&TemplateID=&TemplateDesc=d&GroupID=A&nodeid=" + type + "&TemplateName=x", jar));   // no template named
                Assert.Contains("已删除", Site.Send("/query/editTemplateDesignQueryAction.do?type=Delete&nodeid=" + type + "&templist=" + id, null, jar));
                Assert.Null(Db.Exec("select TemplateID from BAP_QUERY_TEMPLATE where TemplateID = @p0", id));
            }
            finally
            {
                Db.Exec("delete from BAP_QUERY_TEMPLATE where TemplateName like @p0", name + "%");
                Db.Exec("delete from BAP_Query_Template_Group_R where QueryTemplateID = @p0", id ?? "");
                DropResources(name);
            }
        }

        [Fact]
        public void TemplateTypesAndDisplayTemplatesArePickedForTheSuperQuery()
        {
            CookieContainer jar = Site.LogOn();
            Assert.Contains("/query/TypeTemplateTreeAction.do?CodeValue=ChaXunMuBan", Site.Send("/query/SuperQueryAction.do", null, jar));
            Assert.Contains("<td>0a0e0000-0000-4000-8000-000000000002</td><td>人员查询</td>", Site.Send("/query/TypeTemplateTreeAction.do?CodeValue=ChaXunMuBan", null, jar));
            Assert.DoesNotContain("<td>", Site.Send("/query/TypeTemplateTreeAction.do?CodeValue=NoSuchType", null, jar));
            Assert.Contains("/query/TypeTemplateTreeAction.do?CodeValue=ChaXunMuBan", Site.Send("/query/TemplateTypeTreeListAction.do", null, jar));
            Assert.Contains("/query/SuperQueryTemplateAction.do?group=A", Site.Send("/query/SuperQueryAction.do", null, jar));
            Assert.Contains("<td>" + Db.Display + "</td><td>人员基本信息</td>", Site.Send("/query/SuperQueryTemplateAction.do?group=A", null, jar));
            Assert.DoesNotContain(Db.Display, Site.Send("/query/SuperQueryTemplateAction.do?group=B", null, jar));
            Assert.Contains("<td>" + Db.Display + "</td>", Site.Send("/query/ListQueryDisplayTemplateAction.do", null, jar));
        }

        [Fact]
        public void TemplateTypesAreAddedEditedAndTemplatesMovedBetweenThem()
        {
            CookieContainer jar = Site.LogOn();
            string name = Name("分类"), t = Db.Key(), id = null;
            Db.Exec("insert into BAP_QUERY_TEMPLATE (TemplateID, TemplateName, GroupId) values (@p0, @p1, 'A')", t, name);
            Db.Exec("insert into BAP_Query_Template_Group_R (QueryTemplateID, GroupID) values (@p0, '0a0e0000-0000-4000-8000-000000000002')", t);
            try
            {
                Assert.Contains("name=\"sType\" value=\"Add\"", Site.Send("/query/DesignHeadAction.do", null, jar));
                Assert.Contains("/query/GudingQueryListAction.do", Site.Send("/query/Guide.do", null, jar));
                Assert.Contains("常用人员查询", Site.Send("/query/GudingQueryListAction.do", null, jar));   // the seeded fixed-query types
                Site.Send("/query/TemplateGroupManageAction.do", "sType=Add&systemid=1011&GDesc=d&pIndex=0&GName=" + name, jar);
                id = Db.Exec("select CodeID from BAP_CT_QUERY_TEMPLATE_TYPE where CodeName = @p0", name).ToString();
                Assert.Contains("value=\"" + name + "\"", Site.Send("/query/TemplateGroupManageAction.do?sType=GetCTInfo&gNode=" + id, null, jar));
                Site.Send("/query/TemplateGroupManageAction.do", "sType=Modi&GDesc=d2&pIndex=1&gNode=" + id + "&GName=" + name + "改", jar);
                Assert.Equal(name + "改", Db.Exec("select CodeName from BAP_CT_QUERY_TEMPLATE_TYPE where CodeID = @p0", id));
                string move = Site.Send("/query/TemplateChangeGroupAction.do?systemid=1011&templates=" + t, null, jar);
                Assert.Contains("name=\"goupid\" value=\"" + t + "\"", move);
                Assert.Contains("value=\"0a0e0000-0000-4000-8000-000000000007\"", move);   // the seeded fixed-query type
                Site.Send("/query/TemplateGroupManageAction.do", "sType=ChangeGroup&goupid=" + t + "&gNode=" + id, jar);
                Assert.Equal(id, Db.Exec("select GroupID from BAP_Query_Template_Group_R where QueryTemplateID = @p0", t));
                Assert.Contains("不能删除", Site.Send("/query/TemplateGroupManageAction.do?sType=Del&gNode=" + id, null, jar));   // it holds a template
                Db.Exec("delete from BAP_Query_Template_Group_R where QueryTemplateID = @p0", t);
                Site.Send("/query/TemplateGroupManageAction.do?sType=Del&gNode=" + id, null, jar);
                Assert.Null(Db.Exec("select CodeID from BAP_CT_QUERY_TEMPLATE_TYPE where CodeID = @p0", id));
            }
            finally
            {
                Db.Exec("delete from BAP_Query_Template_Group_R where QueryTemplateID = @p0", t);
                Db.Exec("delete from BAP_QUERY_TEMPLATE where TemplateID = @p0", t);
                Db.Exec("delete from BAP_CT_QUERY_TEMPLATE_TYPE where CodeName like @p0", name + "%");
            }
        }

        [Fact]
        public void TemplateGetsItsDisplayTemplatesFromTheDesignList()
        {
            CookieContainer jar = Site.LogOn();
            const string type = "0a0e0000-0000-4000-8000-000000000002";
            string t = Db.Key();
            Db.Exec("insert into BAP_QUERY_TEMPLATE (TemplateID, TemplateName, GroupId) values (@p0, 'rel', 'A')", t);
            Db.Exec("insert into BAP_Query_Template_Group_R (QueryTemplateID, GroupID) values (@p0, @p1)", t, type);
            try
            {
                Assert.Contains("/query/ListViewTemplateAction.do?optiontype=1&amp;systemid=1011&amp;typeid=" + type + "&amp;nodeid=" + t, Site.Send("/query/ListTemplateDesignQueryAction.do?optiontype=1&typeid=" + type, null, jar));
                string pick = Site.Send("/query/ListViewTemplateAction.do?optiontype=1&systemid=1011&nodeid=" + t, null, jar);
                Assert.Contains("action=\"/query/SaveQueryTemplateRelationAction.do\"", pick);
                Assert.Contains("name=\"viewlist\" value=\"" + Db.Display + "\" >", pick);   // offered, not yet used
                Site.Send("/query/SaveQueryTemplateRelationAction.do", "optiontype=1&typeid=" + type + "&templateid=" + t + "&viewlist=" + Db.Display + ",7d4017bd-fdb9-4b5d-bdcb-87890fc4c552&defaultview=" + Db.Display, jar);
                Assert.Equal(2L, Convert.ToInt64(Db.Exec("select count(*) from BAP_QUERY_TEMPLATE_RELATION where TemplateID = @p0", t)));
                Assert.Equal(Db.Display, Db.Exec("select DisplayTemplateID from BAP_QUERY_TEMPLATE_RELATION where TemplateID = @p0 and IsDefault = 1", t).ToString());
                Site.Send("/query/SaveQueryTemplateRelationAction.do", "optiontype=1&typeid=" + type + "&templateid=" + t + "&viewlist=" + Db.Display + "&defaultview=", jar);   // no default named: none is default
                Assert.Equal(0L, Convert.ToInt64(Db.Exec("select count(*) from BAP_QUERY_TEMPLATE_RELATION where TemplateID = @p0 and IsDefault = 1", t)));
            }
            finally
            {
                Db.Exec("delete from BAP_QUERY_TEMPLATE_RELATION where TemplateID = @p0", t);
                Db.Exec("delete from BAP_Query_Template_Group_R where QueryTemplateID = @p0", t);
                Db.Exec("delete from BAP_QUERY_TEMPLATE where TemplateID = @p0", t);
            }
        }

        [Fact]
        public void DisplayTemplateOfATypeIsAddedModifiedAndCopiedWithItsColumns()
        {
            CookieContainer jar = Site.LogOn();
            const string type = "0a0e0000-0000-4000-8000-000000000003";
            string list = Site.Send("/query/ListTemplateDesignViewAction.do?typeid=" + type, null, jar), name = Name("显示");
            Assert.Contains("/query/EditDisplayQueryTemplateAction.do?type=Add&amp;nodeid=" + type, list);
            Assert.Contains("TemplateId=" + Db.Display, list);
            Assert.Contains("value=\"人员基本信息\"", Site.Send("/query/EditDisplayQueryTemplateAction.do?type=Modify&nodeid=" + type + "&TemplateId=" + Db.Display, null, jar));
            try
            {
                Site.Send("/query/SaveTemplateDesignViewAction.do", "type=Add&TemplateID=&TemplateDesc=d&GroupID=A&nodeid=" + type + "&TemplateName=" + name, jar);
                string id = Db.Exec("select t.DisplayTemplateID from BAP_QUERY_DISPLAY_TEMPLATE t join BAP_Query_Display_Template_Group_R g on g.DisplayTemplateID = t.DisplayTemplateID where t.DisplayTemplateName = @p0 and g.GroupID = @p1", name, type).ToString();
                Site.Send("/query/SaveTemplateDesignViewAction.do", "type=Modify&TemplateDesc=d2&GroupID=A&nodeid=" + type + "&TemplateID=" + id + "&TemplateName=" + name + "改", jar);
                Assert.Equal(name + "改", Db.Exec("select DisplayTemplateName from BAP_QUERY_DISPLAY_TEMPLATE where DisplayTemplateID = @p0", id));
                Assert.Contains("出错", Site.Send("/query/SaveTemplateDesignViewAction.do", "type=Modify&TemplateID=&TemplateDesc=d&GroupID=A&nodeid=" + type + "&TemplateName=x", jar));   // no template named
                Site.Send("/query/SaveTemplateDesignViewAction.do", "type=Save&TemplateDesc=d&GroupID=A&nodeid=" + type + "&TemplateID=" + Db.Display + "&TemplateName=" + name + "副本", jar);
                Assert.Equal(4L, Convert.ToInt64(Db.Exec("select count(*) from BAP_QUERY_DISPLAY_COLUMNS c join BAP_QUERY_DISPLAY_TEMPLATE t on t.DisplayTemplateID = c.DisplayTemplateId where t.DisplayTemplateName = @p0", name + "副本")));
            }
            finally
            {
                Db.Exec("delete from BAP_QUERY_DISPLAY_COLUMNS where DisplayTemplateId in (select DisplayTemplateID from BAP_QUERY_DISPLAY_TEMPLATE where DisplayTemplateName like @p0)", name + "%");
                Db.Exec("delete from BAP_Query_Display_Template_Group_R where DisplayTemplateID in (select DisplayTemplateID from BAP_QUERY_DISPLAY_TEMPLATE where DisplayTemplateName like @p0)", name + "%");
                DropResources(name);
                Db.Exec("delete from BAP_QUERY_DISPLAY_TEMPLATE where DisplayTemplateName like @p0", name + "%");
            }
        }

        [Fact]
        public void DisplayTemplateModifiedKeepsItsOrder()
        {
            CookieContainer jar = Site.LogOn();
            const string type = "0a0e0000-0000-4000-8000-000000000003";
            string id = Db.Key(), name = Name("排序");
            Db.Exec("insert into BAP_QUERY_DISPLAY_TEMPLATE (DisplayTemplateID, DisplayTemplateName, GroupId, MainTable, SqlSelect, SqlOrderBy, KeyCount, PIndex) values (@p0, @p1, 'A', 'A01', 'select A01.A00 from A01', 'order by A01.A0101', 1, 1)", id, name);
            try
            {
                Site.Send("/query/SaveTemplateDesignViewAction.do", "type=Modify&TemplateDesc=d&GroupID=A&nodeid=" + type + "&TemplateID=" + id + "&TemplateName=" + name + "改", jar);
                Assert.Equal(name + "改", Db.Exec("select DisplayTemplateName from BAP_QUERY_DISPLAY_TEMPLATE where DisplayTemplateID = @p0", id));
                Assert.Equal("order by A01.A0101", Db.Exec("select SqlOrderBy from BAP_QUERY_DISPLAY_TEMPLATE where DisplayTemplateID = @p0", id));
            }
            finally { Db.Exec("delete from BAP_QUERY_DISPLAY_TEMPLATE where DisplayTemplateID = @p0", id); }
        }

        [Fact]
        public void ReviewsAreReorderedAsRequested()
        {
            CookieContainer jar = Site.LogOn();
            string a = Db.Key(), b = Db.Key(), name = Name("序");
            object seeded = Db.Exec("select Pindex from s_review where Reviewid = @p0", Db.Review);
            try
            {
                foreach (string[] r in new[] { new[] { a, "5" }, new[] { b, "6" } })   // after the seeded review (1), with a gap
                {
                    Db.Exec("insert into s_review (Reviewid, NodeID, Name, TemplateId, Pindex, personCheck) values (@p0, @p1, @p2, '0a0e0001-0000-4000-8000-000000000003', @p3, 0)", r[0], Db.Root, name + r[1], int.Parse(r[1]));
                    Db.Exec("insert into s_Review_Template_R (RID, Reviewid, TemplateId, IsRemind, Porder) values (@p0, @p1, '0a0e0001-0000-4000-8000-000000000002', 0, 1)", Db.Key(), r[0]);
                }
                Site.Send("/query/S_Review_Action.do", "option=order&ids=" + b + "," + a + "," + Db.Review, jar);
                Assert.Equal("0 1 2", Db.Exec("select Pindex from s_review where Reviewid = @p0", b) + " " + Db.Exec("select Pindex from s_review where Reviewid = @p0", a)
                    + " " + Db.Exec("select Pindex from s_review where Reviewid = @p0", Db.Review));
            }
            finally
            {
                Db.Exec("delete from s_Review_Template_R where Reviewid in (@p0, @p1)", a, b);
                Db.Exec("delete from s_review where Reviewid in (@p0, @p1)", a, b);
                Db.Exec("update s_review set Pindex = @p1 where Reviewid = @p0", Db.Review, seeded);
            }
        }

        [Fact]
        public void ReviewIsAddedByPickingItsCheckTemplates()
        {
            CookieContainer jar = Site.LogOn();
            Assert.Contains("/query/ReViewTemplate.do?option=add", Site.Send("/query/S_Review_Action.do?option=list", null, jar));
            const string check = "0a0e0001-0000-4000-8000-000000000002";   // seeded check template 未填出生日期
            Assert.Contains("name=\"xhtemplateid\" value=\"" + check + "\"", Site.Send("/query/ReViewTemplate.do?option=add", null, jar));
            Assert.Contains("value=\"" + check + "\" checked", Site.Send("/query/ReViewTemplate.do?option=edit&reviewid=" + Db.Review, null, jar));
            string name = Name("审");
            try
            {
                string form = "option=add&reviewid=&templateid=0a0e0001-0000-4000-8000-000000000003&xhtemplateid=" + check + "&remindinfo=1&name=";
                Site.Send("/query/S_Review_Action.do", form, jar);   // no name: nothing is saved
                Assert.Equal(0L, Convert.ToInt64(Db.Exec("select count(*) from s_review where Name = ''")));
                Site.Send("/query/S_Review_Action.do", form + name, jar);
                Assert.Equal(1, Convert.ToInt32(Db.Exec("select t.IsRemind from s_review r join s_Review_Template_R t on t.Reviewid = r.Reviewid where r.Name = @p0 and t.TemplateId = @p1", name, check)));
            }
            finally
            {
                Db.Exec("delete from s_Review_Template_R where Reviewid in (select Reviewid from s_review where Name = @p0)", name);
                Db.Exec("delete from s_review where Name = @p0", name);
            }
        }

        [Fact]
        public void CheckTemplateIsLinkedToInputTemplatesFromItsTypesListAndThenOfferedForAReview()
        {
            CookieContainer jar = Site.LogOn();
            const string type = "0a0e0000-0000-4000-8000-000000000005", input = "0a0e000e-0000-4000-8000-000000000001";   // seeded check type 基本信息校核, input template 人员基本信息
            string p = Name("核"), check = null;
            try
            {
                check = Regex.Match(Site.Send("/query/SQueryTemplateBusinessAction.do", "type=Add&GroupID=A&TemplateName=" + p + "&TemplateType=" + type + "&DisplayTemplateID=" + Db.Display
                    + "&Sqwhere=" + Uri.EscapeDataString("A01|A01.A0101|姓名|C|||107|包含|like||" + p + "|"), jar), "id=\"RTempID\">([^<]+)<").Groups[1].Value;
                Assert.DoesNotContain("value=\"" + check + "\"", Site.Send("/query/ReViewTemplate.do?option=add", null, jar));
                Assert.Contains("/query/ListTemplateDesignQueryAction.do?optiontype=2&amp;typeid=" + type + "\"", Site.Send("/query/DesignHeadAction.do", null, jar));
                string link = WebUtility.HtmlDecode(Regex.Match(Site.Send("/query/ListTemplateDesignQueryAction.do?optiontype=2&typeid=" + type, null, jar),
                    "href=\"(/query/ListViewTemplateAction.do\\?optiontype=2[^\"]*nodeid=" + check + ")\">录入模板<").Groups[1].Value);
                Assert.Contains("name=\"viewlist\" value=\"" + input + "\" >", Site.Send(link, null, jar));
                Assert.Contains("的录入模板：" + input, Site.Send("/query/SaveQueryTemplateRelationAction.do", "optiontype=2&templateid=" + check + "&typeid=" + type + "&viewlist=" + input, jar));
                Assert.Contains("name=\"viewlist\" value=\"" + input + "\" checked", Site.Send(link, null, jar));
                Assert.Contains("name=\"xhtemplateid\" value=\"" + check + "\"", Site.Send("/query/ReViewTemplate.do?option=add", null, jar));
            }
            finally
            {
                Db.Exec("delete from s_Input_Template_xh_R where xhtemplateid = @p0", check ?? "");
                ResultExportAndSuperQueryTests.DropTemplate(check);
            }
        }

        [Fact]
        public void DesignHomeLeadsThroughTheSystemsTypeTreeToTheDesignLists()
        {
            CookieContainer jar = Site.LogOn();
            Assert.Contains("/query/TemplateDesignHome.do", Site.Send("/query/Guide.do", null, jar));
            Assert.Contains("/query/TemplateDesignTreeDisplayAction.do?codevalue=ChaXunMuBan&amp;systemid=1011", Site.Send("/query/TemplateDesignHome.do", null, jar));
            string tree = Site.Send("/query/TemplateDesignTreeDisplayAction.do?codevalue=ChaXunMuBan&systemid=1011", null, jar);
            Assert.Contains("/query/ListTemplateDesignViewAction.do?typeid=0a0e0000-0000-4000-8000-000000000003", tree);
            Assert.DoesNotContain("typeid=", Site.Send("/query/TemplateDesignTreeDisplayAction.do?codevalue=NoSuchType&systemid=1011", null, jar));
        }

        [Fact]
        public void ReviewOverASavedSuperQueryListsThePersonsInRangeWithTheirReasonsAndSavesTheirCount()
        {
            CookieContainer jar = Site.LogOn();
            const string check = "0a0e0001-0000-4000-8000-000000000002";   // seeded check template 未填出生日期 (出生日期未填写)
            const string unlinked = "0a0e0001-0000-4000-8000-000000000003";   // 全部人员: no input template mends it, so the review skips it
            string p = Name("审"), q = p + "\"", other = Name("外"), a = Db.Key(), b = Db.Key(), c = Db.Key(), range = null, reviewid = null;
            try
            {
                Db.Person(a, q + "无生日", null);
                Db.Person(b, q + "有生日", "1980-05-05");
                Db.Person(c, other, null);   // outside the range
                // the range: a super query saved as a template, its condition in T-SQL (isnull), with a double quote
                range = Regex.Match(Site.Send("/query/SQueryTemplateBusinessAction.do", "type=Add&GroupID=A&TemplateName=" + p + "&TemplateType=0a0e0000-0000-4000-8000-000000000002&DisplayTemplateID=" + Db.Display
                    + "&Sqwhere=" + Uri.EscapeDataString("A01|A01.A0101|姓名|C|||107|包含|like||" + q + "|"), jar), "id=\"RTempID\">([^<]+)<").Groups[1].Value;
                string review = "option=add&templateid=" + range + "&xhtemplateid=" + check + "," + unlinked + "&remindinfo=0,0&name=" + Uri.EscapeDataString(p);
                Assert.Contains("审核类型成功", Site.Send("/query/S_Review_Action.do", review, jar));
                Assert.Contains("存在名称相同的审核类型", Site.Send("/query/S_Review_Action.do", review, jar));   // the same name again: not saved
                Assert.Equal(1L, Convert.ToInt64(Db.Exec("select count(*) from s_review where Name = @p0", p)));
                // the range's SQL stays on the server; the list hands over its key
                string list = Site.Send("/query/S_Review_Action.do?option=list", null, jar);
                Match run = Regex.Match(list, "<td>" + p + "</td>.*?name=\"reviewid\" value=\"([^\"]+)\".*?name=\"sqlid\" value=\"([^\"]+)\"", RegexOptions.Singleline);
                Assert.DoesNotContain("cdttable", list);
                reviewid = run.Groups[1].Value;
                string fields = "reviewid=" + reviewid + "&sqlid=" + run.Groups[2].Value;
                string page = Site.Send("/query/CheckAllTemplateAction.do", "showType=show&" + fields, jar);
                Assert.Contains("<td>" + q + "无生日</td><td></td><td>·出生日期未填写</td>", page);
                Assert.Contains("错误数 <span id=\"errorcount\">1</span>", page);
                Assert.DoesNotContain(q + "有生日", page);
                Assert.DoesNotContain(other, page);
                // the row's 原因 link shows the check's condition tested on the person
                string reason = WebUtility.HtmlDecode(Regex.Match(page, "href=\"(/query/getIncludeReasonAction.do[^\"]+)\"").Groups[1].Value);
                Assert.Contains("<td>出生日期未填写</td><td>A01.A0107 is null</td><td>是</td>", Site.Send(reason, null, jar));
                // 保存统计 posts the same range: one person, one error; once a day
                Assert.Contains("<form method=\"post\" action=\"/query/ReviewSaveAction.do\"><input type=\"hidden\" name=\"reviewid\" value=\"" + reviewid + "\"><input type=\"hidden\" name=\"sqlid\" value=\"" + run.Groups[2].Value + "\">", list);
                Assert.Contains("保存成功", Site.Send("/query/ReviewSaveAction.do", fields, jar));
                Assert.Equal("1/1", Db.Exec("select concat(s.PersonNo, '/', s.ErrNo) from bap_datacheck_YWStat s join bap_datacheck_YWStat_R r on r.ID = s.R_reviewID where r.ReviewID = @p0 and s.Dmcod = 'all'", reviewid));
                Assert.Contains("保存信息已经存在", Site.Send("/query/ReviewSaveAction.do", fields, jar));
            }
            finally
            {
                Db.Exec("delete from bap_datacheck_YWStat where R_reviewID in (select ID from bap_datacheck_YWStat_R where ReviewID = @p0)", reviewid ?? "");
                Db.Exec("delete from bap_datacheck_YWStat_R where ReviewID = @p0", reviewid ?? "");
                Db.Exec("delete from s_Review_Template_R where Reviewid in (select Reviewid from s_review where Name = @p0)", p);
                Db.Exec("delete from s_review where Name = @p0", p);
                ResultExportAndSuperQueryTests.DropTemplate(range);
                Db.DropPerson(a);
                Db.DropPerson(b);
                Db.DropPerson(c);
            }
        }
    }
}
