using System;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

// Query module (065/066/009) on the started site: one test per job group, then the rules of the
// condition builder and the paging. Rows a test adds get fresh keys and are removed again.
namespace Query.Tests
{
    public class QueryTests
    {
        static string Enc(string s) { return Uri.EscapeDataString(s); }

        static string Name(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 6); }

        static string Run(CookieContainer jar, string para, string extra = "")
        {
            return Site.Send("/query/GetSqlstrAction.do?forward=success&tempid=" + Db.Template + "&displaytempid=" + Db.Display
                + "&para=" + Enc(para) + extra, null, jar);
        }

        static string Between(string page, string id)
        {
            Match m = Regex.Match(page, "id=\"" + id + "\"[^>]*>(.*?)</", RegexOptions.Singleline);
            return m.Success ? m.Groups[1].Value : null;
        }

        [Fact]
        public void MainPageLeadsToTheQueryGuide()
        {
            CookieContainer jar = Site.LogOn();
            Assert.Contains("href=\"/query/Guide.do\"", Site.Send("/user/GetUserUrlAction.do", null, jar));
            Assert.Contains("/query/TemplateTypeListAction.do?id=0a0e0000-0000-4000-8000-000000000001", Site.Send("/query/Guide.do", null, jar));
        }

        [Fact]
        public void Job1_TemplateRunsWithItsParameterAndPages()
        {
            CookieContainer jar = Site.LogOn();
            string p = Name("QT"), a = Db.Key(), b = Db.Key();
            try
            {
                Db.Person(a, p + "甲", "1970-01-01");
                Db.Person(b, p + "乙", "1971-01-01");
                string first = Run(jar, Db.NameParam + "=" + p, "&pagesize=1");
                Assert.Equal("2", Between(first, "AllCount"));
                string second = Run(jar, Db.NameParam + "=" + p, "&pagesize=1&curpage=2");
                Assert.True(first.Contains(p + "甲") ^ second.Contains(p + "甲"));
                Assert.True(first.Contains(p + "乙") ^ second.Contains(p + "乙"));
            }
            finally { Db.DropPerson(a); Db.DropPerson(b); }
        }

        [Fact]
        public void Job1_ConditionBuilderJoinsTheTemplateCondition()
        {
            CookieContainer jar = Site.LogOn();
            string sql = Regex.Replace(Between(Run(jar, Db.NameParam + "=zz"), "strsql"), @"\s+", " ");
            Assert.Contains("inner join (select distinct a01.a00 as col1 from a01 where ( a01.a0101 like '%zz%' ) ) cdttable on a01.a00=cdttable.col1", sql);
            Assert.Contains("order by a01.a0101", sql);
            // an optional condition (between '|') whose parameter is not given becomes 1=1
            Assert.Contains("where ( 1=1 )", Regex.Replace(Between(Run(jar, ""), "strsql"), @"\s+", " "));
        }

        [Fact]
        public void Job1_FileCheckTemplateFindsTheNamedPersonWithAnApostrophe()
        {
            CookieContainer jar = Site.LogOn();
            string t = Db.Key(), a = Db.Key(), name = "O'" + Name("Brien");
            Db.Exec("insert into BAP_QUERY_TEMPLATE (TemplateID, TemplateName, MainTable, MainField, WhereSQL, GroupId) values (@p0, @p1, 'A01', 'A00', 'A01.A0101 = ''${flog_4086613B-7D0F-47B2-B243-4711EE67541B}''', 'A')", t, Name("档案检查"));
            try
            {
                Db.Person(a, name, "1970-01-01");
                Assert.Contains("<td>" + name + "</td>", Site.Send("/query/GetSqlstrAction.do", "forward=success&tempid=" + t + "&displaytempid=" + Db.Display + "&zg_name=" + Enc(name), jar));
            }
            finally { Db.DropPerson(a); Db.Exec("delete from BAP_QUERY_TEMPLATE where TemplateID = @p0", t); }
        }

        [Fact]
        public void Job1_DataListKeepsTheDisplayFilterWrittenWithWhere()
        {
            CookieContainer jar = Site.LogOn();
            string p = Name("QW"), a = Db.Key(), b = Db.Key();
            try
            {
                Db.Person(a, p + "甲", "1970-01-01");
                Db.Person(b, p + "乙", "1971-01-01");
                Db.Exec("update A01 set A0104 = '2' where A00 = @p0", b);
                Db.Exec("update BAP_QUERY_DISPLAY_TEMPLATE set SqlWhere = @p1 where DisplayTemplateID = @p0", Db.Display, "where A01.A0104 = '2'");
                string page = Site.Send("/query/QueryDataListAction.do?tempid=" + Db.Template + "&displaytempid=" + Db.Display
                    + "&" + Db.NameParam.Replace("-", "_") + "=" + Enc(p), null, jar);
                Assert.Contains(p + "乙", page);
                Assert.DoesNotContain(p + "甲", page);
            }
            finally
            {
                Db.Exec("update BAP_QUERY_DISPLAY_TEMPLATE set SqlWhere = '' where DisplayTemplateID = @p0", Db.Display);
                Db.DropPerson(a); Db.DropPerson(b);
            }
        }

        [Fact]
        public void Job2_ReserveListShowsOnlyTheUnitsReserves()
        {
            CookieContainer jar = Site.LogOn();
            string p = Name("HB"), a = Db.Key(), b = Db.Key(), unit = Db.Key();
            try
            {
                Db.Person(a, p + "甲", null);
                Db.Person(b, p + "乙", null);
                Db.Exec("insert into BJJA23 (RecordID, A00, BJJA2301B, BJJA2303, BJJA2314, BJJA2399) values (@p0, @p1, @p2, '正科', '2', 1)", Db.Key(), a, unit);
                Db.Exec("insert into BJJA23 (RecordID, A00, BJJA2301B, BJJA2303, BJJA2314, BJJA2399) values (@p0, @p1, @p2, '正科', '2', 1)", Db.Key(), b, Db.Key());
                string page = Site.Send("/gbxxgl/gethoubei.do?pagesize=15&displaytempid=" + Db.Display + "&orderDwid=" + unit, null, jar);
                Assert.Contains(p + "甲", page);
                Assert.Contains("考察", page);
                Assert.DoesNotContain(p + "乙", page);
            }
            finally { Db.DropPerson(a); Db.DropPerson(b); }
        }

        [Fact]
        public void Job3_ParameterPageCarriesTheGivenValue()
        {
            CookieContainer jar = Site.LogOn();
            string page = Site.Send("/query/LoadParaHtmlAction.do?tempid=" + Db.Template + "&" + Db.NameParam.Replace("-", "_") + "=abc", null, jar);
            Assert.Contains("name=\"" + Db.NameParam + "\" value=\"abc\"", page);
        }

        [Fact]
        public void Job4_CommonQueryPageIsNotWrittenOutsideItsFolder()
        {
            CookieContainer jar = Site.LogOn();
            Assert.Contains("模板生成失败", Site.Send("/query/CreateTemplateAction.do?templateid=" + Enc("../../qt"), null, jar));
        }

        [Fact]
        public void Job5_QueryTemplateIsAddedWithItsDefaultViewAndDeleted()
        {
            CookieContainer jar = Site.LogOn();
            string name = Name("模板");
            Site.Send("/query/QueryTemplateBusinessAction.do", "type=Add&TemplateName=" + Enc(name) + "&Template_Desc=x&GroupID=A&DefaultView=" + Db.Display + "&DisplayTemplateIDs=" + Db.Display, jar);
            string id = Convert.ToString(Db.Exec("select TemplateID from BAP_QUERY_TEMPLATE where TemplateName = @p0", name));
            try
            {
                Assert.NotEqual("", id);
                Assert.Equal("A01", Db.Exec("select MainTable from BAP_QUERY_TEMPLATE where TemplateID = @p0", id));
                Assert.Equal(1, Convert.ToInt32(Db.Exec("select IsDefault from BAP_QUERY_TEMPLATE_RELATION where TemplateID = @p0 and DisplayTemplateID = @p1", id, Db.Display)));
                Site.Send("/query/QueryTemplateBusinessAction.do", "type=Delete&SelectedItems=" + id, jar);
                Assert.Null(Db.Exec("select TemplateID from BAP_QUERY_TEMPLATE where TemplateID = @p0", id));
                Assert.Null(Db.Exec("select RelationID from BAP_QUERY_TEMPLATE_RELATION where TemplateID = @p0", id));
            }
            finally
            {
                Db.Exec("delete from BAP_QUERY_TEMPLATE_RELATION where TemplateID = @p0", id);
                Db.Exec("delete from BAP_QUERY_TEMPLATE where TemplateName = @p0", name);
            }
        }

        [Fact]
        public void Job6_DisplayTemplateIsAddedInItsGroup()
        {
            CookieContainer jar = Site.LogOn();
            string name = Name("视图");
            try
            {
                Site.Send("/query/QueryDisplayTemplateBusinessAction.do", "type=Add&TemplateName=" + Enc(name) + "&Template_Desc=x&GroupID=B", jar);
                Assert.Equal("B", Db.Exec("select GroupId from BAP_QUERY_DISPLAY_TEMPLATE where DisplayTemplateName = @p0", name));
            }
            finally { Db.Exec("delete from BAP_QUERY_DISPLAY_TEMPLATE where DisplayTemplateName = @p0", name); }
        }

        [Fact]
        public void Job7_CatalogueListsTheTemplateUnderItsGroup()
        {
            CookieContainer jar = Site.LogOn();
            string page = Site.Send("/query/TemplateTypeListAction.do?codevalue=ChaXunMuBan", null, jar);
            int group = page.IndexOf(">人员查询<"), template = page.IndexOf("tempid=" + Db.Template);
            Assert.True(group > 0 && template > group);
        }

        [Fact]
        public void Job8_FieldTreeOffersTheQueryFieldsOfA01()
        {
            CookieContainer jar = Site.LogOn();
            string page = Site.Send("/query/QueryTypeListAction.do?QryOrRctj=1", null, jar);
            Assert.Contains("tblcod=A01", page);
            Assert.Contains("fld=A0107", page);
        }

        [Fact]
        public void Job9_SavedQueryIsStoredOnceByName()
        {
            CookieContainer jar = Site.LogOn();
            string name = Name("我的查询");
            string url = "/query/SaveQueryTemplateAction.do?tempID=" + Db.Template + "&displaytempID=" + Db.Display + "&queryName=" + Enc(name);
            try
            {
                Site.Send(url, null, jar);
                Assert.Contains("tempid=" + Db.Template, Convert.ToString(Db.Exec("select URL from Bap_Query_QueryTemplate where QueryName = @p0", name)));
                Assert.Contains("该模板已存在", Site.Send(url, null, jar));
                Assert.Equal(1, Convert.ToInt32(Db.Exec("select count(*) from Bap_Query_QueryTemplate where QueryName = @p0", name)));
            }
            finally { Db.Exec("delete from Bap_Query_QueryTemplate where QueryName = @p0", name); }
        }

        [Fact]
        public void Job10_TemplateTypeIsAddedUpdatedAndDeleted()
        {
            CookieContainer jar = Site.LogOn();
            string name = Name("类别");
            try
            {
                Assert.Equal("redirect:/query/ListBAP_CT_QUERY_TEMPLATE_TYPEAction.do",
                    Site.Send("/query/AddBAP_CT_QUERY_TEMPLATE_TYPEAction.do", "actionAdd=1&CodeName=" + Enc(name) + "&CodeValue=QT&PIndex=9", jar));
                string id = Convert.ToString(Db.Exec("select CodeID from BAP_CT_QUERY_TEMPLATE_TYPE where CodeName = @p0", name));
                Assert.Contains(name, Site.Send("/query/ListBAP_CT_QUERY_TEMPLATE_TYPEAction.do?sort=PIndex%20desc", null, jar));
                Site.Send("/query/UpdateBAP_CT_QUERY_TEMPLATE_TYPEAction.do?bap_sys_id=" + id, "actionUpdate=1&CodeName=" + Enc(name + "改") + "&CodeValue=QT&PIndex=9", jar);
                Assert.Equal(name + "改", Db.Exec("select CodeName from BAP_CT_QUERY_TEMPLATE_TYPE where CodeID = @p0", id));
                Site.Send("/query/DeleteBAP_CT_QUERY_TEMPLATE_TYPEAction.do?bap_sys_id=" + id, null, jar, "/query/ListBAP_CT_QUERY_TEMPLATE_TYPEAction.do");
                Assert.Null(Db.Exec("select CodeID from BAP_CT_QUERY_TEMPLATE_TYPE where CodeID = @p0", id));
            }
            finally { Db.Exec("delete from BAP_CT_QUERY_TEMPLATE_TYPE where CodeName like @p0", name + "%"); }
        }

        [Fact]
        public void Job10_TwoTemplateTypesAndTwoListLinksAreDeletedAtOnce()
        {
            CookieContainer jar = Site.LogOn();
            string name = Name("类别"), a = Db.Key(), b = Db.Key(), t = Db.Key(), r1 = Db.Key(), r2 = Db.Key();
            Db.Exec("insert into BAP_CT_QUERY_TEMPLATE_TYPE (CodeID, CodeName, CodeValue, PIndex, ParentID, SystemID) values (@p0, @p2, 'QT', 9, @p0, 1011), (@p1, @p2, 'QT', 9, @p1, 1011)", a, b, name);
            Db.Exec("insert into BAP_QUERY_TEMPLATE_RELATION (RelationID, TemplateID, DisplayTemplateID, IsDefault, PIndex) values (@p0, @p2, @p3, 1, 1), (@p1, @p2, @p3, 0, 2)", r1, r2, t, Db.Display);
            try
            {
                Site.Send("/query/DeleteBAP_CT_QUERY_TEMPLATE_TYPEAction.do?bap_sys_id=" + a + "," + b, null, jar, "/query/ListBAP_CT_QUERY_TEMPLATE_TYPEAction.do");
                Assert.Equal(0, Convert.ToInt32(Db.Exec("select count(*) from BAP_CT_QUERY_TEMPLATE_TYPE where CodeName = @p0", name)));
                Site.Send("/query/DeleteBAP_QUERY_TEMPLATE_RELATIONAction.do?bap_sys_id=" + r1 + "," + r2, null, jar, "/query/ListBAP_QUERY_TEMPLATE_RELATIONAction.do");
                Assert.Equal(0, Convert.ToInt32(Db.Exec("select count(*) from BAP_QUERY_TEMPLATE_RELATION where TemplateID = @p0", t)));
            }
            finally
            {
                Db.Exec("delete from BAP_CT_QUERY_TEMPLATE_TYPE where CodeName = @p0", name);
                Db.Exec("delete from BAP_QUERY_TEMPLATE_RELATION where TemplateID = @p0", t);
            }
        }

        [Fact]
        public void Job11_OrgTreeOpensTheChildUnitsOfTheRoot()
        {
            CookieContainer jar = Site.LogOn();
            string root = Site.Send("/query/NewOrgTreeAction.do?forward=success", null, jar);
            Assert.Contains("B00=" + Db.RootUnit, root);
            Assert.DoesNotContain("示例局办公室", root);
            Assert.Contains("示例局办公室", Site.Send("/query/NewOrgTreeAction.do?forward=success&B00=" + Db.RootUnit, null, jar));
        }

        [Fact]
        public void Job12_UnitMovesUpAmongItsSiblings()
        {
            CookieContainer jar = Site.LogOn();
            string p = Db.Key(), c1 = Db.Key(), c2 = Db.Key();
            string[] units = { p, c1, c2 };
            try
            {
                for (int i = 0; i < 3; i++)
                {
                    Db.Exec("insert into B01 (B00, B0101, B0104, BJXB0199) values (@p0, @p1, @p1, '1')", units[i], Name("排序"));
                    Db.Exec("insert into ZB02 (DmCod, DmCpt, DmAbr1, DmLevCod, InpFrq) values (@p0, 'x', 'x', '', @p1)", units[i], i);
                    Db.Exec("insert into ZB02_Hiber (DmCod, DmParentCod, DmParentLev) values (@p0, @p1, @p2)", units[i], i == 0 ? "00000000-0000-0000-0000-000000000000" : p, i == 0 ? 0 : 1);
                    Db.Exec("insert into B01_Node_R (B00, NodeID) values (@p0, @p1)", units[i], Db.Root);
                }
                Assert.StartsWith("redirect:/query/ListDWAction.do", Site.Send("/query/MoveUpDownAction.do?treetype=2&utype=DW&direction=up&dw=" + p + "&Dmcod=" + c2, null, jar));
                Assert.Equal(1, Convert.ToInt32(Db.Exec("select InpFrq from ZB02 where DmCod = @p0", c2)));
                Assert.Equal(2, Convert.ToInt32(Db.Exec("select InpFrq from ZB02 where DmCod = @p0", c1)));
            }
            finally
            {
                foreach (string u in units)
                    foreach (string t in new[] { "B01", "ZB02", "ZB02_Hiber", "B01_Node_R" })
                        Db.Exec("delete from " + t + " where " + (t.StartsWith("ZB02") ? "DmCod" : "B00") + " = @p0", u);
            }
        }

        [Fact]
        public void Job13_UnitInfoShowsTheUnit()
        {
            CookieContainer jar = Site.LogOn();
            Assert.Equal("示例局", Between(Site.Send("/query/DWInfoAction.do?dw=" + Db.RootUnit, null, jar), "dwname"));
        }

        [Fact]
        public void Job13_UnitInfoShowsItsGuikou()
        {
            CookieContainer jar = Site.LogOn();
            string r = Db.Key(), dw = Name("归口单位"), gk = Name("归口");
            Db.Exec("insert into BJJB60 (RecordID, B00, BJJB6001, BJJB6004, BJJB6007) values (@p0, @p1, @p2, '业务', @p3)", r, Db.RootUnit, dw, gk);
            try
            {
                string page = Site.Send("/query/DWInfoAction.do?dw=" + Db.RootUnit, null, jar);
                Assert.Equal(dw, Between(page, "guikoudw"));
                Assert.Equal(gk, Between(page, "guikou"));
            }
            finally { Db.Exec("delete from BJJB60 where RecordID = @p0", r); }
        }

        [Fact]
        public void Job14_ReviewListsThePersonsWithoutABirthDate()
        {
            CookieContainer jar = Site.LogOn();
            string p = Name("审"), a = Db.Key(), b = Db.Key();
            try
            {
                Db.Person(a, p + "无生日", null);
                Db.Person(b, p + "有生日", "1980-05-05");
                string page = Site.Send("/query/CheckAllTemplateAction.do", "showType=show&reviewid=" + Db.Review, jar);
                Assert.Contains(p + "无生日", page);
                Assert.DoesNotContain(p + "有生日", page);
            }
            finally { Db.DropPerson(a); Db.DropPerson(b); }
        }

        [Fact]
        public void Job14_ReviewListsThePersonsWhenTheInputFormAddressHasSeveralFields()
        {
            CookieContainer jar = Site.LogOn();
            string p = Name("审"), a = Db.Key();
            const string form = "0a0e000e-0000-4000-8000-000000000001", url = "select URL from s_Input_Template where InputTemplateID = @p0";
            string old = (string)Db.Exec(url, form);
            try
            {
                Db.Person(a, p + "无生日", null);
                Db.Exec("update s_Input_Template set URL = @p1 where InputTemplateID = @p0", form, old + "&type=1");
                Assert.Contains(p + "无生日", Site.Send("/query/CheckAllTemplateAction.do", "showType=show&reviewid=" + Db.Review, jar));
            }
            finally { Db.Exec("update s_Input_Template set URL = @p1 where InputTemplateID = @p0", form, old); Db.DropPerson(a); }
        }

        [Fact]
        public void Job15_ResultMenuNamesThePersonCheckReview()
        {
            CookieContainer jar = Site.LogOn();
            try
            {
                Site.Send("/query/SetPersonCheckAction.do?ischeck=1&reviewid=" + Db.Review, null, jar);
                Assert.Equal(Db.Review, Between(Site.Send("/query/SchemeMenuAction.do?pointid=x", null, jar), "pccheck"));
            }
            finally { Site.Send("/query/SetPersonCheckAction.do?ischeck=0&reviewid=" + Db.Review, null, jar); }
        }

        [Fact]
        public void Job16_DiagnosticsShowThePersonRightSql()
        {
            CookieContainer jar = Site.LogOn();
            Assert.Contains("a00", (Between(Site.Send("/query/TestAction.do?right=8", null, jar), "sql") ?? "").ToLower());
        }

        [Fact]
        public void DQuery_SqlFileRowsArePaged()
        {
            CookieContainer jar = Site.LogOn();
            string p = Name("DQ"), a = Db.Key();
            try
            {
                Db.Person(a, p, null);
                int total = Convert.ToInt32(Db.Exec("select count(*) from A01"));
                string page = Site.Send("/dquery/ShowQueryResultAction.do?sqlFile=PersonList.sql&pagesize=1&pageno=1", null, jar);
                Assert.Contains("共 " + total + " 条，第 2 / " + total + " 页", page);
                Assert.Equal(2, Regex.Matches(page, "<tr>").Count);
            }
            finally { Db.DropPerson(a); }
        }
    }
}
