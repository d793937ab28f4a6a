using System;
using System.Net;
using Xunit;

// The condition-field trees and the role field rights they follow (a seeded info set granted whole, an info set granted
// whole in one system only there), info sets by group, common queries
// run from the catalogue, display templates deleted together, chosen persons checked, the super
// query's type tree and the unit list on the seed.
namespace Query.Tests
{
    public class FieldTreesCataloguesAndUnitListTests
    {
        const string AdminRole = "22222222-2222-2222-2222-222222222222";

        [Fact]
        public void ConditionFieldTreeShowsOnlyTheFieldsTheRoleMayQuery()
        {
            CookieContainer jar = Site.LogOn();
            string tbl = "ZQ" + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpper();
            string[] ids = { Db.Key(), Db.Key(), Db.Key() };
            Db.Exec("insert into s_infsetdefine (TblCod, TableDsc, GrpCod, IsSingleRecord, IsCanDel) values (@p0, @p1, 'A', 1, 1)", tbl, "条件集" + tbl);
            try
            {
                for (int i = 0; i < 3; i++)
                {
                    Db.Exec("insert into s_FieldsDefine (ID, TblCod, FldCod, FldCpt, FldTyp) values (@p0, @p1, @p2, @p3, 'C')", ids[i], tbl, tbl + "0" + i, "字段" + i);
                    Db.Exec("insert into S_FieldDefine_SysID (S_FieldDefineID, SystemID, ID, IsRCTJ, IsQryField) values (@p0, 1011, @p0, 1, 1)", ids[i]);
                    if (i < 2)   // the third field is not granted to the role
                        Db.Exec("insert into Bap_Role_FieldsDefine_R (RoleID, FieldID, RightValue) values (@p0, @p1, 1)", AdminRole, ids[i]);
                }
                Assert.Contains("/query/ExtQueryTypeListAction.do?forward=tree&amp;QryOrRctj=1", Site.Send("/query/Guide.do", null, jar) + Site.Send("/query/ExtQueryTypeListAction.do?QryOrRctj=1", null, jar));
                string tables = Site.Send("/query/ExtQueryTypeListAction.do?forward=tree&QryOrRctj=1", null, jar);
                Assert.Contains("name=\"tblcod\" value=\"" + tbl + "\"", tables);
                string fields = Site.Send("/query/ExtQueryTypeListAction.do?forward=tree&nodetype=Table&QryOrRctj=1&tblcod=" + tbl, null, jar);
                Assert.Contains("字段0（" + tbl + "." + tbl + "00", fields);
                Assert.DoesNotContain("字段2", fields);
                // two sets at once; an order that is no field list is ignored (default: by field code)
                string both = Site.Send("/query/ExtQueryTreeListAction.do", "forward=success&nodetype=Table&QryOrRctj=1&tblcod=" + tbl + "&tblcod=A01&orderfields=" + Uri.EscapeDataString("FldCod desc;x"), jar);
                Assert.Contains("<td>出生日期</td>", both);
                Assert.True(both.IndexOf("<td>字段0</td>") < both.IndexOf("<td>字段1</td>"));
                Assert.DoesNotContain("字段2", both);
            }
            finally
            {
                foreach (string id in ids)
                {
                    Db.Exec("delete from Bap_Role_FieldsDefine_R where FieldID = @p0", id);
                    Db.Exec("delete from S_FieldDefine_SysID where ID = @p0", id);
                    Db.Exec("delete from s_FieldsDefine where ID = @p0", id);
                }
                Db.Exec("delete from s_infsetdefine where TblCod = @p0", tbl);
            }
        }

        [Fact]
        public void InfoSetsAreListedByTheirGroup()
        {
            CookieContainer jar = Site.LogOn();
            string grp = "Q" + Guid.NewGuid().ToString("N").Substring(0, 5), t1 = grp + "T1", t2 = grp + "T2";
            Db.Exec("insert into s_infsetdefine (TblCod, TableDsc, GrpCod, IsSingleRecord, IsCanDel) values (@p0, '集一', @p2, 1, 1), (@p1, '集二', @p2, 0, 1)", t1, t2, grp);
            try
            {
                Assert.Contains("/query/ShowTableAction.do?grpCode=A", Site.Send("/query/Guide.do", null, jar));
                string page = Site.Send("/query/ShowTableAction.do", "grpCode=" + grp, jar);
                Assert.Contains("<td>" + t1 + "</td><td>集一</td><td>" + grp + "</td><td>1</td>", page);
                Assert.Contains("<td>" + t2 + "</td><td>集二</td>", page);
                Assert.DoesNotContain("<td>A01</td>", page);
                Assert.DoesNotContain(t1, Site.Send("/query/ShowTableAction.do?grpCode=" + grp + "X", null, jar));   // no such group: an empty list
            }
            finally { Db.Exec("delete from s_infsetdefine where GrpCod = @p0", grp); }
        }

        [Fact]
        public void QueryIsSavedAsACommonQueryAndRunFromTheCatalogue()
        {
            CookieContainer jar = Site.LogOn();
            string name = "常用" + Guid.NewGuid().ToString("N").Substring(0, 6), a = Db.Key(), b = Db.Key();
            Db.Person(a, name + "甲", null);
            Db.Person(b, name + "乙", null);
            try
            {
                string result = Site.Send("/query/GetSqlstrAction.do", "forward=success&tempid=" + Db.Template + "&displaytempid=" + Db.Display + "&para=" + Db.NameParam + "=" + Uri.EscapeDataString(name + "甲"), jar);
                Assert.Contains("name=\"param\" value=\"para=" + Db.NameParam + "=" + name + "甲\"", result);
                string save = "tempID=" + Db.Template + "&displaytempID=" + Db.Display + "&param=" + Uri.EscapeDataString("para=" + Db.NameParam + "=" + name + "甲") + "&queryName=" + Uri.EscapeDataString(name);
                Assert.Contains("常用查询已保存", Site.Send("/query/SaveQueryTemplateAction.do", save, jar));
                Assert.Contains("该模板已存在", Site.Send("/query/SaveQueryTemplateAction.do", save, jar));   // same name again
                string tree = Site.Send("/query/TemplateTypeListAction.do?id=0a0e0000-0000-4000-8000-000000000001", null, jar);
                string link = System.Text.RegularExpressions.Regex.Match(tree, "<a href=\"(/query/GetSqlstrAction.do\\?[^\"]+)\">" + name + "</a>").Groups[1].Value;
                string run = Site.Send(WebUtility.HtmlDecode(link).Replace(name + "甲", Uri.EscapeDataString(name + "甲")), null, jar);
                Assert.Contains(name + "甲", run);
                Assert.DoesNotContain(name + "乙", run);
            }
            finally
            {
                Db.Exec("delete from BAP_QUERY_QUERYTEMPLATE where QueryName = @p0", name);
                Db.DropPerson(a);
                Db.DropPerson(b);
            }
        }

        [Fact]
        public void SelectedDisplayTemplatesOfATypeAreDeletedTogether()
        {
            CookieContainer jar = Site.LogOn();
            string type = Db.Key(), name = "删显示" + Guid.NewGuid().ToString("N").Substring(0, 6);
            try
            {
                foreach (string n in new[] { "甲", "乙" })
                    Site.Send("/query/SaveTemplateDesignViewAction.do", "type=Add&TemplateID=&GroupID=A&TemplateDesc=x&nodeid=" + type + "&TemplateName=" + Uri.EscapeDataString(name + n), jar);
                var ids = System.Text.RegularExpressions.Regex.Matches(Site.Send("/query/ListTemplateDesignViewAction.do?typeid=" + type, null, jar), "name=\"SelectedItems\" value=\"([^\"]+)\"");
                Assert.Equal(2, ids.Count);
                Assert.Contains("出错", Site.Send("/query/QueryDisplayTemplateBusinessAction.do", "type=Delete&nodeid=" + type, jar));   // none chosen
                string page = Site.Send("/query/QueryDisplayTemplateBusinessAction.do", "type=Delete&nodeid=" + type + "&SelectedItems=" + ids[0].Groups[1].Value + "&SelectedItems=" + ids[1].Groups[1].Value, jar);
                Assert.Contains("/query/ListTemplateDesignViewAction.do?typeid=" + type, page);
                Assert.Equal(0L, Convert.ToInt64(Db.Exec("select count(*) from BAP_QUERY_DISPLAY_TEMPLATE where DisplayTemplateName like @p0", name + "%")));
            }
            finally
            {
                Db.Exec("delete from BAP_QUERY_DISPLAY_TEMPLATE where DisplayTemplateName like @p0", name + "%");
                Db.Exec("delete from BAP_Query_Display_Template_Group_R where GroupID = @p0", type);
            }
        }

        [Fact]
        public void PersonsChosenOnAResultAreCheckedByTheReviewTemplates()
        {
            CookieContainer jar = Site.LogOn();
            string name = "校核" + Guid.NewGuid().ToString("N").Substring(0, 6), a = Db.Key(), b = Db.Key();
            Db.Person(a, name + "无生日", null);
            Db.Person(b, name + "有生日", "1980-05-05");
            try
            {
                string result = Site.Send("/query/GetSqlstrAction.do", "forward=success&tempid=" + Db.Template + "&displaytempid=" + Db.Display + "&para=" + Db.NameParam + "=" + Uri.EscapeDataString(name), jar);
                Assert.Contains("name=\"persons\" value=\"" + a + "\" form=\"checkPersons\"", result);
                Assert.Contains("action=\"/query/CheckDataListAction.do\"", result);
                string check = Site.Send("/query/CheckDataListAction.do", "persons=" + a + "&persons=" + b, jar);
                Assert.Contains("<td>" + name + "无生日</td><td></td><td>出生日期未填写</td>", check);   // the seeded check 未填出生日期
                Assert.DoesNotContain(name + "有生日", check);
            }
            finally
            {
                Db.DropPerson(a);
                Db.DropPerson(b);
            }
        }

        [Fact]
        public void SuperQuerySaveOffersTheTemplateTypeTree()
        {
            CookieContainer jar = Site.LogOn();
            string a = Db.Key(), b = Db.Key(), code = "SQ" + Guid.NewGuid().ToString("N").Substring(0, 6);
            Db.Exec("insert into BAP_CT_QUERY_TEMPLATE_TYPE (CodeID, CodeName, CodeValue, PIndex, ParentID, SystemID) values (@p0, '超查根', @p2, 1, @p0, 1011), (@p1, '超查子', 'x', 1, @p0, 1011)", a, b, code);
            try
            {
                Assert.Contains("/query/SQTemplateTypeTreeAction.do?codevalue=ChaXunMuBan", Site.Send("/query/SuperQueryAction.do", null, jar));
                string tree = Site.Send("/query/SQTemplateTypeTreeAction.do?codevalue=" + code, null, jar);
                Assert.Contains("超查根</td><td>" + a + "</td>", tree);
                Assert.DoesNotContain("超查子", tree);   // a type with no template the user may see is left out
                Assert.Contains("&nbsp;&nbsp;&nbsp;&nbsp;人员查询</td><td>0a0e0000-0000-4000-8000-000000000002</td>", Site.Send("/query/SQTemplateTypeTreeAction.do?codevalue=ChaXunMuBan", null, jar));
                Assert.DoesNotContain("<td>", Site.Send("/query/SQTemplateTypeTreeAction.do?codevalue=" + code + "X", null, jar));   // unknown type: nothing
            }
            finally { Db.Exec("delete from BAP_CT_QUERY_TEMPLATE_TYPE where CodeID in (@p0, @p1)", a, b); }
        }

        [Fact]
        public void UnitListStartsFromTheSeededTopUnit()
        {
            CookieContainer jar = Site.LogOn();
            string page = Site.Send("/query/ListDWAction.do?treetype=2", null, jar);
            Assert.Contains("<table border=\"1\" id=\"objects\">", page);   // no crash on index 0: a top-level ZB02 unit of the node exists
        }

        [Fact]
        public void UnitListOpensOnTheGuikouTreeOfANodeWithoutGuikous()
        {
            CookieContainer jar = Site.LogOn();
            Assert.Equal(0L, Convert.ToInt64(Db.Exec("select count(*) from B01_jb02_R where NodeID = @p0", Db.Root)));
            Assert.Contains("<table border=\"1\" id=\"objects\">", Site.Send("/query/ListDWAction.do?treetype=1", null, jar));
        }

        [Fact]
        public void UnitListOfAUnitWithoutSubunitsSortsByName()
        {
            CookieContainer jar = Site.LogOn();
            string page = Site.Send("/query/ListDWAction.do?treetype=2&nodetype=DW&dwid=0a0e0009-0000-4000-8000-000000000002&sort=DmCpt%20desc", null, jar);
            Assert.Contains("<table border=\"1\" id=\"objects\">", page);   // the seeded 办公室 has no subunits: an empty list
        }

        [Fact]
        public void RoleFieldRightsAreSetOnTheRolePagesAndTheConditionTreeFollowsThem()
        {
            CookieContainer jar = Site.LogOn();
            string tbl = "ZR" + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpper(), id = Db.Key();
            string tree = "/query/ExtQueryTypeListAction.do?forward=tree&nodetype=Table&QryOrRctj=1&tblcod=" + tbl, save = "id=" + AdminRole + "&systemid=1011";
            try
            {
                Db.Exec("insert into s_infsetdefine (TblCod, TableDsc, GrpCod, IsSingleRecord, IsCanDel) values (@p0, @p1, 'A', 1, 1)", tbl, "权限集" + tbl);
                Db.Exec("insert into s_FieldsDefine (ID, TblCod, FldCod, FldCpt, FldTyp) values (@p0, @p1, @p2, '权限字段', 'C')", id, tbl, tbl + "01");
                Db.Exec("insert into S_FieldDefine_SysID (S_FieldDefineID, SystemID, ID, IsRCTJ, IsQryField) values (@p0, 1011, @p0, 1, 1)", id);
                Assert.Contains("/user/rolemanage.do?id=" + AdminRole, Site.Send("/user/ListBAP_ROLE.do", null, jar));
                string sets = "/user/s_InfsetDefine_Manage_Action.do?id=" + AdminRole + "&systemid=1011";
                Assert.Contains(sets, Site.Send("/user/rolemanage.do?id=" + AdminRole, null, jar));   // the cadre system's 信息集 tab
                string fieldsPage = "/user/s_InfsetDefineTree_Action.do?id=" + AdminRole + "&systemid=1011&parentid=" + tbl;
                Assert.Contains(fieldsPage.Replace("&", "&amp;"), Site.Send(sets, null, jar));   // the set, in group A 人员
                Assert.Contains("name=\"function_true\" value=\"" + id + "\"", Site.Send(fieldsPage, null, jar));
                Assert.DoesNotContain("权限字段", Site.Send(tree, null, jar));   // not granted yet
                Assert.DoesNotContain("id=\"flag\"", Site.Send("/user/s_InfsetDefine_Manage_Action.do", save, jar));   // nothing ticked: nothing saved
                Assert.Contains("保存成功", Site.Send("/user/s_InfsetDefine_Manage_Action.do", save + "&function_true=" + id, jar));
                Assert.Contains("权限字段（" + tbl + "." + tbl + "01", Site.Send(tree, null, jar));
                Assert.Contains("保存成功", Site.Send("/user/s_InfsetDefine_Manage_Action.do", save + "&function_false=" + id, jar));
                Assert.DoesNotContain("权限字段", Site.Send(tree, null, jar));
            }
            finally
            {
                Db.Exec("delete from Bap_Role_FieldsDefine_R where FieldID = @p0", id);
                Db.Exec("delete from S_FieldDefine_SysID where ID = @p0", id);
                Db.Exec("delete from s_FieldsDefine where ID = @p0", id);
                Db.Exec("delete from s_infsetdefine where TblCod = @p0", tbl);
            }
        }

        [Fact]
        public void InfoSetGrantedWholeInOneSystemGivesNoRightInAnother()
        {
            CookieContainer jar = Site.LogOn();
            string tbl = "ZS" + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpper(), id = Db.Key(), cadre = Db.Key(), party = Db.Key();
            try
            {
                Db.Exec("insert into s_infsetdefine (TblCod, TableDsc, GrpCod, IsSingleRecord, IsCanDel) values (@p0, @p1, 'A', 1, 1)", tbl, "两系统集" + tbl);
                Db.Exec("insert into s_FieldsDefine (ID, TblCod, FldCod, FldCpt, FldTyp) values (@p0, @p1, @p2, '两系统字段', 'C')", id, tbl, tbl + "01");
                Db.Exec("insert into S_FieldDefine_SysID (S_FieldDefineID, SystemID, ID, IsRCTJ, IsQryField) values (@p0, 1011, @p1, 1, 1), (@p0, 2000, @p2, 1, 1)", id, cadre, party);
                Assert.Contains("保存成功", Site.Send("/user/s_InfsetDefine_Manage_Action.do", "id=" + AdminRole + "&systemid=1011&group_true=" + tbl, jar));
                Assert.Equal(1, Convert.ToInt32(Db.Exec("select RightValue from Bap_Role_FieldsDefine_R where RoleID = @p0 and FieldID = @p1", AdminRole, cadre)));
                Assert.Equal(0L, Convert.ToInt64(Db.Exec("select count(*) from Bap_Role_FieldsDefine_R where FieldID = @p0", party)));
            }
            finally
            {
                Db.Exec("delete from Bap_Role_FieldsDefine_R where FieldID in (@p0, @p1)", cadre, party);
                Db.Exec("delete from S_FieldDefine_SysID where S_FieldDefineID = @p0", id);
                Db.Exec("delete from s_FieldsDefine where ID = @p0", id);
                Db.Exec("delete from s_infsetdefine where TblCod = @p0", tbl);
            }
        }

        [Fact]
        public void SeededInfoSetGrantedWholeGivesTheRoleEachOfItsFields()
        {
            CookieContainer jar = Site.LogOn();
            string sets = "/user/s_InfsetDefine_Manage_Action.do?id=" + AdminRole + "&systemid=2000";
            string before = Convert.ToString(Db.Exec("select group_concat(Rid) from Bap_Role_FieldsDefine_R where RoleID = @p0", AdminRole));
            const string fields = " from S_FieldDefine_SysID s join s_FieldsDefine f on f.ID = s.S_FieldDefineID where f.TblCod = 'A01' and s.SystemID = 2000";
            try
            {
                Assert.Contains("人员基本信息（A01）部分字段未授予", Site.Send(sets, null, jar));   // the party system's person fields
                string saved = Site.Send("/user/s_InfsetDefine_Manage_Action.do", "id=" + AdminRole + "&systemid=2000&group_true=A01", jar);
                Assert.Contains("人员基本信息（A01）字段全部授予", saved);
                Assert.Equal(Convert.ToInt64(Db.Exec("select count(*)" + fields)),
                    Convert.ToInt64(Db.Exec("select count(*) from Bap_Role_FieldsDefine_R r where r.RoleID = @p0 and r.RightValue = 1 and r.FieldID in (select s.ID" + fields + ")", AdminRole)));
                Assert.Equal(0L, Convert.ToInt64(Db.Exec("select count(*) from Bap_Role_FieldsDefine_R where RoleID = @p0 and FieldID is null", AdminRole)));
            }
            finally
            {
                Db.Exec("delete from Bap_Role_FieldsDefine_R where RoleID = @p0 and find_in_set(Rid, @p1) = 0", AdminRole, before);
            }
        }
    }
}
