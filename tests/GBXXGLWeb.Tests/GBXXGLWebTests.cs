using System;
using System.Net;
using Xunit;

// Cadre web module (061) on the started site: the main page, code tables, unit trees, virtual units,
// ordering, the person record, overview, export, batch edit and exits, then the rules the unit trees
// rest on. Rows a test adds get fresh keys and are removed again.
namespace GBXXGLWeb.Tests
{
    public class GBXXGLWebTests
    {
        static string Enc(string s) { return Uri.EscapeDataString(s); }

        static string Name(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 6); }

        [Fact]
        public void MainPageLeadsToTheModuleNavigation()
        {
            CookieContainer jar = Site.LogOn();
            Assert.Contains("href=\"/gbxxgl/GgxxglGuideAction.do\"", Site.Send("/user/GetUserUrlAction.do", null, jar));
            string guide = Site.Send("/gbxxgl/GgxxglGuideAction.do", null, jar);
            Assert.Contains("href=\"/gbxxgl/ListJB01Action.do\"", guide);
            Assert.Contains("id=\"recent\"", guide);
        }

        [Fact]
        public void CodeTables_OfficeIsAddedListedAndDeleted()
        {
            CookieContainer jar = Site.LogOn();
            string name = Name("处室");
            Assert.Equal("redirect:/gbxxgl/ListJB01Action.do", Site.Send("/gbxxgl/AddJB01Action.do",
                "actionAdd=1&NodeID=" + Db.Root + "&DmCpt=" + Enc(name) + "&DmAbr1=" + Enc(name) + "&DmHnd=x", jar));
            string code = Db.Exec("select Dmcod from JB01 where DmCpt = @p0 and NodeID = @p1", name, Db.Root) as string;
            try
            {
                Assert.NotNull(code);
                Assert.Contains(name, Site.Send("/gbxxgl/ListJB01Action.do?pageSize=1000", null, jar));
                Assert.Contains("已存在名称为", Site.Send("/gbxxgl/AddJB01Action.do", "actionAdd=1&NodeID=" + Db.Root + "&DmCpt=" + Enc(name), jar));
                Assert.Equal("redirect:/gbxxgl/ListJB01Action.do?temp=0", Site.Send("/gbxxgl/DeleteJB01Action.do?bap_sys_id=" + code, null, jar));
                Assert.Null(Db.Exec("select Dmcod from JB01 where Dmcod = @p0 and NodeID = @p1", code, Db.Root));
            }
            finally { Db.Exec("delete from JB01 where DmCpt = @p0", name); }
        }

        [Fact]
        public void CodeTables_AFixedReserveBatchDeletedAloneIsKept()
        {
            CookieContainer jar = Site.LogOn();
            string code = "R" + Guid.NewGuid().ToString("N").Substring(0, 6);
            try
            {
                Db.Exec("insert into JB004 (Dmcod, DmGrp, DmCpt, InpFrq, Attribute) values (@p0, 'JB004', @p1, 9, 0)", code, Name("批次"));
                Site.Send("/gbxxgl/DeleteJB004Action.do?bap_sys_id=" + code, null, jar);
                Assert.Equal(code, Db.Exec("select Dmcod from JB004 where Dmcod = @p0", code));
            }
            finally { Db.Exec("delete from JB004 where Dmcod = @p0", code); }
        }

        [Fact]
        public void Trees_AUnitOpensBelowItsParent()
        {
            CookieContainer jar = Site.LogOn();
            string p = Db.Key(), c = Db.Key(), pn = Name("上级"), cn = Name("下级");
            try
            {
                Db.Unit(p, pn, null, null);
                Db.Unit(c, cn, p, null);
                string root = Site.Send("/gbxxgl/NewOrgTreeAction.do?forward=tree&nodeid=&nodetype=Root", null, jar);
                Assert.Contains(pn, root);
                Assert.DoesNotContain(cn, root);
                Assert.Contains(cn, Site.Send("/gbxxgl/NewOrgTreeAction.do?forward=tree&nodeid=" + Db.Root + "&nodetype=DW&dmcod=" + p, null, jar));
            }
            finally { Db.DropUnit(p); Db.DropUnit(c); }
        }

        [Fact]
        public void Trees_InAGroupAUnitSitsBelowItsNearestAncestorOfThatGroup()
        {
            // top (group G) > middle (no group) > low (group G): low opens below top, not at the group's top
            CookieContainer jar = Site.LogOn();
            string gk = "T" + Guid.NewGuid().ToString("N").Substring(0, 6);
            string top = Db.Key(), mid = Db.Key(), low = Db.Key(), tn = Name("顶"), mn = Name("中"), ln = Name("低");
            try
            {
                Db.Unit(top, tn, null, gk);
                Db.Unit(mid, mn, top, null);
                Db.Unit(low, ln, mid, gk);
                Db.Exec("insert into ZB02_Hiber (DmCod, DmParentCod, DmParentLev) values (@p0, @p1, 2)", low, top);
                string group = Site.Send("/gbxxgl/ListG099Action.do?treetype=1&utype=GK&unitsId=" + gk, null, jar);
                Assert.Contains(tn, group);
                Assert.DoesNotContain(ln, group);
                string below = Site.Send("/gbxxgl/ListG099Action.do?treetype=1&utype=DW&unitsId=" + gk + "&dwid=" + top, null, jar);
                Assert.Contains(ln, below);
                Assert.DoesNotContain(mn, below);
            }
            finally { Db.DropUnit(top); Db.DropUnit(mid); Db.DropUnit(low); }
        }

        [Fact]
        public void VirtualUnit_IsAddedWithItsUnitsListedAndDeleted()
        {
            CookieContainer jar = Site.LogOn();
            string b00 = Db.Key(), name = Name("虚"), office = "V" + Guid.NewGuid().ToString("N").Substring(0, 6), gk = "V" + Guid.NewGuid().ToString("N").Substring(0, 6);
            try
            {
                Db.Unit(b00, Name("单位"), null, gk);
                Db.Exec("insert into JB01 (Dmcod, NodeID, DmCpt) values (@p0, @p1, 'office')", office, Db.Root);
                Db.Exec("insert into JB02 (Dmcod, NodeID, DmCpt) values (@p0, @p1, 'group')", gk, Db.Root);
                Assert.Contains("添加虚单位成功", Site.Send("/gbxxgl/AddB01VirtualAction.do",
                    "actionAdd=1&Name=" + Enc(name) + "&JB01Dmcod=" + office + "&JB02Dmcod=" + gk + "&B00=" + b00, jar));
                Assert.Contains("不能存在相同虚单位名称", Site.Send("/gbxxgl/AddB01VirtualAction.do", "actionAdd=1&Name=" + Enc(name), jar));
                string b00v = Db.Exec("select B00V from B01Virtual where Name = @p0", name).ToString();
                Assert.Equal(b00, Db.Exec("select B00 from B01Virtual_B00 where B00V = @p0", b00v).ToString());
                Assert.Contains(name, Site.Send("/gbxxgl/ListB01VirtualAction.do", null, jar));
                Assert.Contains("删除虚单位成功", Site.Send("/gbxxgl/DeleteB01VirtualAction.do?B00V=" + b00v, null, jar));
                Assert.Null(Db.Exec("select B00V from B01Virtual where B00V = @p0", b00v));
            }
            finally
            {
                Db.Exec("delete from B01Virtual where Name = @p0", name);
                Db.Exec("delete from JB01 where Dmcod = @p0", office);
                Db.Exec("delete from JB02 where Dmcod = @p0", gk);
                Db.DropUnit(b00);
            }
        }
        [Fact]
        public void Ordering_PeopleTakeTheirUnitPlaceAndTheOrderGiven()
        {
            // the order posted for a unit becomes each person's A02.A0225 and the A01_Order key
            // "0000000000-0000000000-<unit order>-<place>", by which the unit's list is sorted
            CookieContainer jar = Site.LogOn();
            string unit = Db.Key(), a = Db.Key(), b = Db.Key();
            try
            {
                Db.Unit(unit, Name("单位"), null, null);
                Db.Exec("update B01 set B01_Order = 7 where B00 = @p0", unit);
                foreach (string p in new[] { a, b })
                {
                    Db.Exec("insert into A01 (A00, A0101, BJXA0118) values (@p0, @p1, @p2)", p, p == a ? "甲" + a.Substring(0, 4) : "乙" + b.Substring(0, 4), unit);
                    Db.Exec("insert into A02 (RecordID, A00, A0201B, A0255, A0223) values (@p0, @p1, @p2, '1', '1')", Db.Key(), p, unit);
                }
                Site.Send("/gbxxgl/UpDateUnitSortResultAction.do", "UnitID=" + unit + "&PersonIDs=" + b + "|" + a, jar);
                Assert.Equal("1", Db.Exec("select A0225 from A02 where A00 = @p0", b).ToString());
                Assert.Equal("0000000000-0000000000-0000000007-0000000002", Db.Exec("select A01_Order from A01 where A00 = @p0", a));
                string list = Site.Send("/gbxxgl/UnitInnerSort.do?UnitID=" + unit, null, jar);
                Assert.True(list.IndexOf(b) < list.IndexOf(a) && list.IndexOf(a) > 0);
            }
            finally
            {
                foreach (string p in new[] { a, b }) { Db.Exec("delete from A01 where A00 = @p0", p); Db.Exec("delete from A02 where A00 = @p0", p); }
                Db.DropUnit(unit);
            }
        }
        [Fact]
        public void PersonRecord_NewPersonIsRegisteredSavedAndFound()
        {
            CookieContainer jar = Site.LogOn();
            string page = Site.Send("/gbxxgl/xinxiweihuLiuLan/renmianbiaoweihu.do?type=success", null, jar);
            int at = page.IndexOf("name=\"A00\" value=\"") + 18;
            string a00 = page.Substring(at, 36), name = Name("干部");
            try
            {
                Assert.Equal("redirect:/gbxxgl/xinxiweihuLiuLan/renmianbiaoweihu.do?type=success&personid=" + a00, Site.Send("/gbxxgl/AddPersonSaveAction.do",
                    "A00=" + a00 + "&Table=A01&Fields=A0101&A0101=" + Enc(name) + "&A2907=2020&A2911_hidden=1", jar));
                Assert.Contains("保存成功", Site.Send("/gbxxgl/xinxiweihuLiuLan/renmianbiaoweihu.do", "type=updatePerson&personid=" + a00
                    + "&isupdatea01=true&isupdatea36=false&jtcyinfo=%5B%5D&xm=" + Enc(name) + "&xingbie_hidden=1&birth=1980-02-03&jiceng_nianshu=&jiceng_yueshu=", jar));
                Assert.Equal(Db.Root, Db.Exec("select NodeID from A01_Node_R where A00 = @p0", a00).ToString());
                Assert.Equal(name, Db.Exec("select A01_A0101 from A01_Function where A00 = @p0", a00));
                Assert.Contains("1980-02-03", Site.Send("/gbxxgl/xinxiweihuLiuLan/renmianbiaoweihu.do?type=success&personid=" + a00, null, jar));
                Assert.Contains(a00, Site.Send("/gbxxgl/GetPersonIDByNameAction.do?useext=1&pagesize=50&query=" + Enc(name), null, jar));
            }
            finally
            {
                foreach (string t in new[] { "A01", "A01_Node_R", "A01_Function", "A29", "A39" }) Db.Exec("delete from " + t + " where A00 = @p0", a00);
            }
        }
        [Fact]
        public void PersonRecord_AListedFieldNotPostedIsLeftOutOfTheSave()
        {
            CookieContainer jar = Site.LogOn();
            string page = Site.Send("/gbxxgl/xinxiweihuLiuLan/renmianbiaoweihu.do?type=success", null, jar);
            int at = page.IndexOf("name=\"A00\" value=\"") + 18;
            string a00 = page.Substring(at, 36), name = Name("干部");
            try
            {
                Assert.Equal("redirect:/gbxxgl/xinxiweihuLiuLan/renmianbiaoweihu.do?type=success&personid=" + a00, Site.Send("/gbxxgl/AddPersonSaveAction.do",
                    "A00=" + a00 + "&Table=A01&Fields=A0101|A0104&A0101=" + Enc(name) + "&A2907=2020&A2911_hidden=1", jar));
                Assert.Equal(name, Db.Exec("select A0101 from A01 where A00 = @p0", a00));
            }
            finally
            {
                foreach (string t in new[] { "A01", "A01_Node_R", "A01_Function", "A29", "A39" }) Db.Exec("delete from " + t + " where A00 = @p0", a00);
            }
        }
        [Fact]
        public void Overview_ShowsTheRecordWithAssessmentsByYearAndTheResumeByLine()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key(), name = Name("概览");
            try
            {
                Db.Exec("insert into A01 (A00, A0101) values (@p0, @p1)", a00, name);
                Db.Exec("insert into A15 (A00, A1502, A1517) values (@p0, '2020', '称职'), (@p0, '2019', '优秀')", a00);
                Db.Exec("insert into A17 (A00, ID, A1701) values (@p0, 2, '2001.09-2005.07 某局科员'), (@p0, 1, '1997.09-2001.07 某大学学习')", a00);
                string page = Site.Send("/gbxxgl/XinXiGaiLanAction.do?personid=" + a00, null, jar);
                Assert.Contains(name, page);
                Assert.Contains("2019 优秀；2020 称职", page);
                Assert.True(page.IndexOf("<li>1997.09-2001.07 某大学学习") > 0 && page.IndexOf("<li>1997.09") < page.IndexOf("<li>2001.09"));
            }
            finally { foreach (string t in new[] { "A01", "A15", "A17" }) Db.Exec("delete from " + t + " where A00 = @p0", a00); }
        }
        [Fact]
        public void Export_PersonFileIsSentAsAnAttachment()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key(), name = Name("导出");
            try
            {
                Db.Exec("insert into A01 (A00, A0101, A0107) values (@p0, @p1, '1975-06-01')", a00, name);
                string file = Site.Send("/gbxxgl/ExportPerson30.do?A01_ids30=" + a00, null, jar);
                Assert.Contains("<?xml", file);
                Assert.Contains(name, file);
            }
            finally { Db.Exec("delete from A01 where A00 = @p0", a00); }
        }
        [Fact]
        public void Export_WithNoPersonChosenSaysSo()
        {
            Assert.Contains("未选择要导出的人员", Site.Send("/gbxxgl/ExportPerson.do", null, Site.LogOn()));
        }
        [Fact]
        public void Batch_OneFieldIsChangedForEachPickedPersonInTurn()
        {
            CookieContainer jar = Site.LogOn();
            Site.Send("/gbxxgl/GgxxglGuideAction.do", null, jar);   // enters the cadre system (1011), whose fields are open to batch change
            string a = Db.Key(), b = Db.Key(), ids = a + "," + b;
            try
            {
                foreach (string p in new[] { a, b }) Db.Exec("insert into A01 (A00, A0101) values (@p0, @p1)", p, Name("批"));
                Assert.Contains("A0187A", Site.Send("/gbxxgl/piliangweihu/batchreworkAction.do?convene=A01&type=WH&p_id=" + ids, null, jar));
                Site.Send("/gbxxgl/piliangweihu/saveChangeAction.do", "tableId=A01&type=WH&tempId=false&checkId=&dmgrp=&changeValueCode=&codeId=A0187A&personId="
                    + ids + "&p_id=" + ids + "&changeValue=" + Enc("经济:法律"), jar);
                Assert.Equal("经济", Db.Exec("select A0187A from A01 where A00 = @p0", a));
                Assert.Equal("法律", Db.Exec("select A0187A from A01 where A00 = @p0", b));
            }
            finally { foreach (string p in new[] { a, b }) Db.Exec("delete from A01 where A00 = @p0", p); }
        }
        [Fact]
        public void Batch_ClearingTheIdentitiesLeavesNoIdentityRows()
        {
            CookieContainer jar = Site.LogOn();
            Site.Send("/gbxxgl/GgxxglGuideAction.do", null, jar);
            string a00 = Db.Key();
            try
            {
                Db.Exec("insert into A01 (A00, A0101, BJXA0110) values (@p0, @p1, '1')", a00, Name("清"));
                Db.Exec("insert into A01_JB03_R (RID, A00, Dmcod, NodeID) values (@p0, @p1, '1', @p2)", Db.Key(), a00, Db.Root);
                Site.Send("/gbxxgl/piliangweihu/saveChangeAction.do", "tableId=A01&type=WH&tempId=false&checkId=&dmgrp=JB03&changeValueCode=&codeId=BJXA0110&personId="
                    + a00 + "&p_id=" + a00 + "&changeValue=", jar);
                Assert.Equal("", Db.Exec("select BJXA0110 from A01 where A00 = @p0", a00) + "");
                Assert.Equal(0, Convert.ToInt32(Db.Exec("select count(*) from A01_JB03_R where A00 = @p0", a00)));
            }
            finally { foreach (string t in new[] { "A01", "A01_JB03_R" }) Db.Exec("delete from " + t + " where A00 = @p0", a00); }
        }
        [Fact]
        public void Exit_RetirementEndsThePostsAndRecordsTheExitOnce()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key();
            try
            {
                Db.Exec("insert into A01 (A00, A0101, BJXA0109) values (@p0, @p1, '1')", a00, Name("退"));
                Db.Exec("insert into A01_Node_R (A00, NodeID, pk) values (@p0, @p1, 1)", a00, Db.Root);
                Db.Exec("insert into A02 (RecordID, A00, A0201B, A0255) values (@p0, @p1, 'u', '1')", Db.Key(), a00);
                string form = "personid=" + a00 + "&tuixiutime=2024-01-01&pizhunwenhao=" + Enc("组干[2024]1号");
                Assert.Contains(a00 + ",$$", Site.Send("/gbxxgl/BanLiTuiXiuAction.do", form, jar));
                Assert.Equal("2", Db.Exec("select BJXA0109 from A01 where A00 = @p0", a00));
                Assert.Equal("0", Db.Exec("select A0255 from A02 where A00 = @p0", a00));
                Assert.Equal("1", Db.Exec("select A3001 from A30 where A00 = @p0", a00));
                // a person who has left can't leave again: the id comes back among the failed ones
                Assert.Contains("$" + a00 + ",$", Site.Send("/gbxxgl/GBCiZhiAction.do", "personid=" + a00 + "&cizhitime=2024-02-01&pizhunwenhao=x&cizhileibie=", jar));
                Assert.Equal(1, Convert.ToInt32(Db.Exec("select count(*) from A30 where A00 = @p0", a00)));
            }
            finally { foreach (string t in new[] { "A01", "A01_Node_R", "A02", "A30" }) Db.Exec("delete from " + t + " where A00 = @p0", a00); }
        }

        [Fact]
        public void PersonSuggest_ReadsTheLimitWhenNoPageSizeIsSent()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key(), name = Name("提示");
            try
            {
                Db.Exec("insert into A01 (A00, A0101, BJXA0109, BJXA0198) values (@p0, @p1, '1', '1')", a00, name);
                Db.Exec("insert into A01_Node_R (A00, NodeID) values (@p0, @p1)", a00, Db.Root);
                Db.Exec("insert into A01_JB03_R (RID, A00, Dmcod, NodeID) values (@p0, @p1, '01', @p2)", Db.Key(), a00, Db.Root);
                Assert.Contains(a00, Site.Send("/gbxxgl/GetPersonIDByNameAction.do?useext=1&limit=10&query=" + Enc(name), null, jar));
            }
            finally
            {
                foreach (string t in new[] { "A01", "A01_Node_R", "A01_JB03_R" }) Db.Exec("delete from " + t + " where A00 = @p0", a00);
            }
        }
    }
}
