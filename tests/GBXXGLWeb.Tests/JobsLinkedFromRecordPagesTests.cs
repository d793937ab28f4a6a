using System;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

// Cadre web module (061): jobs reached by a link or form from the pages that list or show their records
// (main page, statistics, person overview, node lists).
namespace GBXXGLWeb.Tests
{
    public class JobsLinkedFromRecordPagesTests
    {
        static string Name(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 6); }

        static void AddPerson(string a00, string name)
        {
            Db.Exec("insert into A01 (A00, A0101, A0104, A0107, BJXA0109) values (@p0, @p1, '1', '1980-01-01', '1')", a00, name);
        }

        static void DropPerson(string a00)
        {
            foreach (string t in new[] { "BJJA16", "A11", "A02", "A01" })
                Db.Exec("delete from " + t + " where A00 = @p0", a00);
        }

        [Fact]
        public void CollectCheck_ListsTemplatesAndEachNodesResult_AndAsksForATemplate()
        {
            CookieContainer jar = Site.LogOn();
            string cid = Db.Key(), tid = Db.Key(), name = Name("干部模板");
            try
            {
                Db.Exec("insert into Stat_RptCatalog (Cid, SystemId, Name, Description, RptStyle, OrderId) values (@p0, '5010', '干部年报', '', 1, 0)", cid);
                Db.Exec("insert into Stat_CollectTemplateDefine values (@p0, @p1, @p2)", tid, name, cid);
                Db.Exec("insert into Stat_CollectTemplateData values (@p0, @p1, 1, 2, 3, now(), '2人', '0人', '1人', '0人', '0人', '0人', '0人', 9)", tid, Db.Root);
                Db.Exec("insert into Stat_CollectTPData values (@p0, @p1, 1, 7, 5)", tid, Db.Root);
                Db.Exec("insert into Stat_CollectTPContentDefine values (@p0, 1, 1, '总数', '1=1')", tid);
                Assert.Contains("/gbxxgl/GBStatCheckAction.do", Site.Send("/gbxxgl/GgxxglGuideAction.do", null, jar));
                string list = Site.Send("/gbxxgl/GBStatCheckAction.do", null, jar);
                Assert.Contains("/gbxxgl/TGGBStatCheckAction.do?tid=" + tid, list);
                string node = Site.Send("/gbxxgl/TGGBStatCheckAction.do?tid=" + tid, null, jar);
                Assert.Contains("/gbxxgl/Stat_DataCollectAction.do?tid=" + tid, node);
                Assert.Contains("<td>7</td><td>5</td><td>2</td>", node);
                Assert.Contains("结果 |7|", Site.Send("/gbxxgl/Stat_DataCollectAction.do?tid=" + tid + "&nodeid=" + Db.Root, null, jar));
                Assert.Contains("请传入查询模板ID", Site.Send("/gbxxgl/CheckResult.do?tid=", null, jar));
            }
            finally
            {
                foreach (string t in new[] { "Stat_CollectTPContentDefine", "Stat_CollectTPData", "Stat_CollectTemplateData", "Stat_CollectTemplateDefine" })
                    Db.Exec("delete from " + t + " where TemplateID = @p0", tid);
                Db.Exec("delete from Stat_RptCatalog where Cid = @p0", cid);
            }
        }

        [Fact]
        public void Overview_EditsTheResumeAndShowsTrainings()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key(), name = Name("概览");
            try
            {
                AddPerson(a00, name);
                Db.Exec("insert into A11 (A00, A1107, A1131) values (@p0, '2010-05-01', '中青班')", a00);
                string overview = Site.Send("/gbxxgl/XinXiGaiLanAction.do?personid=" + a00, null, jar);
                Assert.Contains("/gbxxgl/BJJA16Action.do?personid=" + a00, overview);
                Assert.Contains("2010-05-01 中青班", Site.Send("/gbxxgl/PeiXunQingKuangAction.do?personid=" + a00, null, jar));
                string saved = Site.Post("/gbxxgl/UpdateBJJA16Action.do", "personId", a00, "change", "1", "dutyValue", "",
                    "values", "2001-01-01,2006-01-01,某局副科长,1|,2006-01-01,2010-01-01,某局科长,1");
                Assert.Contains("2006.01", saved);
                Assert.Equal(2L, Convert.ToInt64(Db.Exec("select count(*) from BJJA16 where A00 = @p0", a00)));
                Assert.Contains("2001.01", Site.Send("/gbxxgl/BJJA16Action.do?personid=" + a00, null, jar));
            }
            finally { DropPerson(a00); }
        }

        [Fact]
        public void ResumeMarks_AddListAndDelete_AndRefuseAnEmptyName()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key(), mark = Name("标");
            try
            {
                AddPerson(a00, Name("标记"));
                Assert.Contains("请输入经历名", Site.Post("/gbxxgl/JLMarkAction.do", "personid", a00, "showtype", "1", "biaoji", "", "marktype", "1"));
                Assert.Contains("添加成功", Site.Post("/gbxxgl/JLMarkAction.do", "personid", a00, "showtype", "1", "biaoji", mark, "marktype", "1"));
                string code = Db.Exec("select Dmcod from JLMark where DmCpt = @p0", mark) + "";
                Assert.Contains("DelJLMarkAction.do?biaoji=" + code, Site.Send("/gbxxgl/LoadJLMarkAction.do?personid=" + a00 + "&marktype=1", null, jar));
                Assert.Contains("删除成功", Site.Send("/gbxxgl/DelJLMarkAction.do?biaoji=" + code + "&personid=" + a00 + "&marktype=1", null, jar));
                Assert.Equal(0L, Convert.ToInt64(Db.Exec("select count(*) from JLMark where DmCpt = @p0", mark)));
            }
            finally
            {
                Db.Exec("delete from Bap_Group_JLMark_R where Dmcod in (select Dmcod from JLMark where DmCpt = @p0)", mark);
                Db.Exec("delete from JLMark where DmCpt = @p0", mark);
                DropPerson(a00);
            }
        }

        [Fact]
        public void PersonStore_MovesToTheDeletedStoreAndBack()
        {
            string a00 = Db.Key();
            try
            {
                AddPerson(a00, Name("库"));
                Assert.Contains("FakeDeletePersonAction.do", Site.Get("/gbxxgl/XinXiGaiLanAction.do?personid=" + a00));
                Assert.Equal("success", Site.Post("/gbxxgl/FakeDeletePersonAction.do", "personid", a00, "OpType", "FAKEDELETE").Trim());
                Assert.Equal("5", Db.Exec("select BJXA0109 from A01 where A00 = @p0", a00) + "");
                Site.Post("/gbxxgl/FakeDeletePersonAction.do", "personid", a00, "OpType", "RECOVERY");
                Assert.Equal("1", Db.Exec("select BJXA0109 from A01 where A00 = @p0", a00) + "");
            }
            finally { DropPerson(a00); }
        }

        [Fact]
        public void NodeTemplates_ShowTheNodeForAPerson()
        {
            string a00 = Db.Key(), node = Name("节点");
            try
            {
                AddPerson(a00, Name("分配"));
                Assert.Contains("节点：", Site.Get("/gbxxgl/ListNodeIDAction.do?persons=" + a00 + "&batchType=x"));
                Assert.Contains("节点 " + node, Site.Get("/gbxxgl/ListTemplateAction.do?personid=" + a00 + "&nodeid=" + Db.Root + "&nodename=" + Uri.EscapeDataString(node)));
            }
            finally { DropPerson(a00); }
        }

        [Fact]
        public void BatchPersons_FindByNameAndPost_AndCheckRepeatedAssessmentYears()
        {
            string a00 = Db.Key(), unit = Db.Key(), name = Name("批");
            try
            {
                AddPerson(a00, name);
                Db.Unit(unit, Name("批单位"), null, null);
                Db.Exec("insert into A02 (RecordID, A00, A0201B, A0255) values (@p0, @p1, @p2, '1')", Db.Key(), a00, unit);
                Db.Exec("insert into A02_Function (RecordID, A00, A0201B) values (@p0, @p1, @p2)", Db.Key(), a00, unit);
                Db.Exec("insert into A15 (A00, BJXA1502) values (@p0, '2020')", a00);
                Assert.Contains("QueryGBData.do", Site.Get("/gbxxgl/piliangweihu/PLWHquery.do?pagesize=50&curpage=1"));
                Assert.Contains("<td>" + name + "</td>", Site.Get("/gbxxgl/piliangweihu/QueryGBData.do?checkbox_bjxA0109=0&unitinfo=" + unit + "&personinfo=" + Uri.EscapeDataString(name)));
                Assert.Equal(name + ":2020", Site.Post("/gbxxgl/CheckTable.do", "TableId", "A15", "PersonsID", a00, "YearsPids", a00 + ":2020,2021").Trim());
                Assert.Equal("", Site.Post("/gbxxgl/CheckTable.do", "TableId", "A15", "PersonsID", a00, "YearsPids", a00 + ":2022").Trim());
            }
            finally { Db.Exec("delete from A15 where A00 = @p0", a00); Db.Exec("delete from A02_Function where A00 = @p0", a00); DropPerson(a00); Db.DropUnit(unit); }
        }

        [Fact]
        public void SelfDefinedRoster_ReadsAColumn_SavesRenamesAndDeletes_AndRefusesBadData()
        {
            string a00 = Db.Key(), name = Name("自"), other = Db.Key(), otherName = Name("自");
            try
            {
                AddPerson(a00, name);
                AddPerson(other, otherName);
                Assert.Contains("/gbxxgl/CreateColumn.do", Site.Get("/gbxxgl/SelfDefiningPersonListAction.do"));
                Assert.Contains("name=\"Col\" value=\"A0101\"", Site.Get("/gbxxgl/CreateColumn.do"));
                string column = Site.Post("/gbxxgl/AddOneColData.do", "Col", "A0101", "A00", a00 + "," + other + ",", "params", "");
                Assert.Contains("<td>" + name + "</td>", column);
                Assert.Contains("<td>" + otherName + "</td>", column);
                Assert.Contains("failed", Site.Post("/gbxxgl/SavePersonListData.do", "ExistColumns", "A0101,", "listData", "not json"));
                Site.Post("/gbxxgl/SavePersonListData.do", "ExistColumns", "A0101,", "listData", "[{\"A00\":\"" + a00 + "\",\"A0101\":\"" + name + "\"}]");
                string saved = Db.Exec("select SaveDate from BAP_PersonListData_SelfDefining where A00 = @p0 and Value = @p1", a00, name) + "";
                Assert.NotEqual("", saved);
                Assert.Contains("新名册" + name, Site.Post("/gbxxgl/EditHistorySelfDefiningPersonList.do", "type", "rename", "UserID", "33333333-3333-3333-3333-333333333333", "SaveDate", saved, "NewName", "新名册" + name));
                Site.Post("/gbxxgl/EditHistorySelfDefiningPersonList.do", "type", "delete", "UserID", "33333333-3333-3333-3333-333333333333", "SaveDate", saved);
                Assert.Equal(0L, Convert.ToInt64(Db.Exec("select count(*) from BAP_PersonListData_SelfDefining where A00 = @p0", a00)));
            }
            finally { Db.Exec("delete from BAP_PersonListData_SelfDefining where A00 = @p0", a00); DropPerson(a00); DropPerson(other); }
        }

        [Fact]
        public void SelfDefinedRoster_AColumnIsReadWhenTheParametersEndInAnAmpersand()
        {
            string a00 = Db.Key(), name = Name("自");
            try
            {
                AddPerson(a00, name);
                Assert.Contains("<td>" + name + "</td>", Site.Post("/gbxxgl/AddOneColData.do", "Col", "A0101", "A00", a00 + ",", "params", "year=2020&"));
            }
            finally { DropPerson(a00); }
        }

        [Fact]
        public void HistoryRoster_TheGuidesListOpensItsPeopleByItsUnitAndSavesACopy()
        {
            string list = Db.Key(), row = Db.Key(), a00 = Db.Key(), unit = Db.Key(), name = Name("史");
            try
            {
                Db.Exec("insert into BAP_PersonListName_Standard_History (RecordID, UserID, RecordName, ModifiedDate) values (@p0, '33333333-3333-3333-3333-333333333333', @p1, '2026-01-01')", list, name);
                Db.Exec("insert into BAP_PersonListData_Standard_History (RecordID, B00, A00, A0107, A0101) values (@p0, @p1, @p2, '1980.01', @p3)", row, unit, a00, name);
                Db.Exec("insert into BAP_PersonList_Name_Data_Standard_History (RecordID, ListRecordID, PersonRecordID) values (@p0, @p1, @p2)", Db.Key(), list, row);
                Db.Exec("insert into A02_Function (RecordID, A00, A0201B) values (@p0, @p1, @p2)", Db.Key(), a00, unit);
                string lists = Site.Get("/gbxxgl/GetHistoryStandardPersonList.do");
                string page = Site.Get(WebUtility.HtmlDecode(Regex.Match(lists, "href=\"(/gbxxgl/GetHistoryStandardPersonListData.do\\?RecordID=" + list + "[^\"]*)\"").Groups[1].Value));
                Assert.Contains("<td>" + name + "</td>", page);
                Assert.Contains("/gbxxgl/SaveHisStandardPersonListData.do", page);
                Assert.Contains("/gbxxgl/MingCeLog.do?MingceID=" + list, page);
                long before = Convert.ToInt64(Db.Exec("select count(*) from BAP_PersonListName_Standard_History"));
                Site.Post("/gbxxgl/SaveHisStandardPersonListData.do", "type", "new", "RecordID", list, "B00", unit,
                    "listData", "[{\"A00\":\"" + a00 + "\",\"B00\":\"" + unit + "\",\"A0101\":\"" + name + "\",\"A0201B\":\"\",\"A0107\":\"1980.01\"}]");
                Assert.Equal(before + 1, Convert.ToInt64(Db.Exec("select count(*) from BAP_PersonListName_Standard_History")));
            }
            finally
            {
                Db.Exec("delete from BAP_PersonListName_Standard_History where RecordID = @p0 or RecordID in (select ListRecordID from BAP_PersonList_Name_Data_Standard_History where PersonRecordID in (select RecordID from BAP_PersonListData_Standard_History where A00 = @p1))", list, a00);
                Db.Exec("delete from BAP_PersonList_Name_Data_Standard_History where PersonRecordID in (select RecordID from BAP_PersonListData_Standard_History where A00 = @p0)", a00);
                Db.Exec("delete from BAP_PersonListData_Standard_History where A00 = @p0", a00);
                Db.Exec("delete from A02_Function where A00 = @p0", a00);
            }
        }

        [Fact]
        public void SpecialCheck_RecordsTheDocumentNumberForAnAppointment()
        {
            string a00 = Db.Key(), rec = Db.Key();
            try
            {
                AddPerson(a00, Name("审"));
                Db.Exec("insert into BJQE05 (RecordID, A00, BJQE0514, BJQE0557) values (@p0, @p1, '科长', '文1')", rec, a00);
                Db.Exec("insert into BJQEDutyFlow (RecordID, MType, StartDate) values (@p0, '07', now())", rec);
                string page = Site.Post("/gbxxgl/checkResultAction.do", "personId", a00, "recordid", rec, "whText", "文2");
                Assert.Contains(rec, page);
                Assert.Equal("文2", Db.Exec("select temWH from BAP_DataCheck_List_R where ErrRecordID = @p0", rec) + "");
                Assert.Contains("/gbxxgl/PartRecheckAction.do", Site.Get("/gbxxgl/TempStarAction.do"));
            }
            finally
            {
                Db.Exec("delete from BAP_DataCheck_List_R where ErrRecordID = @p0", rec);
                Db.Exec("delete from BJQEDutyFlow where RecordID = @p0", rec);
                Db.Exec("delete from BJQE05 where RecordID = @p0", rec);
                DropPerson(a00);
            }
        }

        [Fact]
        public void OfficeAssignment_SavesAPersonsAndAUnitsOffice()
        {
            string a00 = Db.Key(), unit = Db.Key(), office = Name("H");
            try
            {
                AddPerson(a00, Name("处"));
                Db.Unit(unit, Name("处单位"), null, null);
                Assert.Contains("PersonUnitAddListAction.do?action=unit", Site.Get("/gbxxgl/GgxxglGuideAction.do"));
                Assert.Contains("success", Site.Post("/gbxxgl/SaveUnitAddListAction.do", "strB00", unit + "|" + office));
                Assert.Equal(office, Db.Exec("select Dmcod from B01_JB01_R where B00 = @p0", unit) + "");
                Assert.Contains("success", Site.Post("/gbxxgl/SavePersonAddListAction.do", "strA00", a00 + "||" + office, "Desc", ""));
                Assert.Contains("OK", Site.Post("/gbxxgl/CSEdit/CSEditSave.do", "personid", a00, "dmcod", office + "," + office + "2"));
                Assert.Equal(2L, Convert.ToInt64(Db.Exec("select count(*) from A01_JB01_R where A00 = @p0", a00)));
            }
            finally
            {
                Db.Exec("delete from A01_JB01_R where A00 = @p0", a00);
                Db.Exec("delete from B01_JB01_R where B00 = @p0", unit);
                DropPerson(a00); Db.DropUnit(unit);
            }
        }

        [Fact]
        public void OverviewSave_WritesTheBaseFields()
        {
            string a00 = Db.Key(), name = Name("览");
            try
            {
                AddPerson(a00, Name("旧"));
                Assert.Contains("SaveGaiLanXinXiAction.do", Site.Get("/gbxxgl/XinXiGaiLanAction.do?personid=" + a00));
                Site.Post("/gbxxgl/SaveGaiLanXinXiAction.do", "A00", a00, "A0101", name, "A0104", "2", "A0107", "1981-02-03", "A0117", "01",
                    "A0144", "", "A0134", "2001-07-01", "A0111B", "", "A0114B", "");
                Assert.Equal(name + "|2", Db.Exec("select concat(A0101, '|', A0104) from A01 where A00 = @p0", a00) + "");
            }
            finally { DropPerson(a00); }
        }

        [Fact]
        public void ImportLog_ListsTheDaysAndThePeopleAdded()
        {
            string a00 = Db.Key(), name = Name("导");
            try
            {
                AddPerson(a00, name);
                Db.Exec("insert into BAP_OP_LOG (LOG_ID, LOG_DATE, OP_NAME, OP_PK_VALUE, OP_USER_ID, NODEID, OP_TABLE) values (@p0, '2026-01-02 10:00:00', 'Add', @p1, '33333333-3333-3333-3333-333333333333', @p2, 'A01')", Db.Key(), a00, Db.Root);
                Assert.Contains("ExcelImportMain.do?optype=&amp;logtime=2026-01-02", Site.Get("/gbxxgl/ExcelImportMain.do?optype=&logtime=&QueryName="));
                Assert.Contains(name + ",男", Site.Get("/gbxxgl/ExcelImportMain.do?optype=&logtime=2026-01-02&QueryName="));
            }
            finally { Db.Exec("delete from BAP_OP_LOG where OP_PK_VALUE = @p0", a00); DropPerson(a00); }
        }

        [Fact]
        public void ManualCounts_AreSavedPerOffice_AndABadPartIsIgnored()
        {
            string office = Name("H");
            try
            {
                Site.Post("/gbxxgl/HStatDataAction.do", "stardate", "2026-01-01", "enddate", "2026-12-31", "dmcod", office, "part", "HtotalNo", "value", "7");
                Site.Post("/gbxxgl/HStatDataAction.do", "stardate", "2026-01-01", "enddate", "2026-12-31", "dmcod", office, "part", "HpartNo", "value", "3");
                Site.Post("/gbxxgl/HStatDataAction.do", "stardate", "2026-01-01", "enddate", "2026-12-31", "dmcod", office, "part", "HpartNo;x", "value", "9");
                Assert.Equal("7|3", Db.Exec("select concat(HtotalNo, '|', HpartNo) from bap_datacheck_stat where JB01Dmcod = @p0", office) + "");
            }
            finally { Db.Exec("delete from bap_datacheck_stat where JB01Dmcod = @p0", office); }
        }

        [Fact]
        public void UnitPersonCategory_ListsThePeopleItsStoredQueryFinds()
        {
            string a00 = Db.Key(), unit = Db.Key(), name = Name("类");
            try
            {
                AddPerson(a00, name);
                Db.Exec("insert into A02 (RecordID, A00, A0201B, A0255) values (@p0, @p1, @p2, '1')", Db.Key(), a00, unit);
                Db.Exec("insert into BJJB60 (B00, BJJB6026C) values (@p0, @p1)", unit,
                    "[{\"type\":\"selectSql\",\"sql\":\"select a0101 from a01 inner join a02 on a02.a00 = a01.a00 \"},{\"type\":\"whereSql\",\"sql\":\"where a02.a0201b = '@B00'\"}]");
                Assert.Contains("JiBenQingKuangshowPersonFcAction.do", Site.Get("/gbxxgl/JiBenQingKuangStateInfoAction.do?type=init&B00=" + unit));
                Assert.Contains("<td>" + name + "</td>", Site.Get("/gbxxgl/JiBenQingKuangshowPersonFcAction.do?type=x&dwid=" + unit));
            }
            finally { Db.Exec("delete from BJJB60 where B00 = @p0", unit); DropPerson(a00); }
        }

        [Fact]
        public void UnitOrder_GridListsTheUnitsOfACategory_AndSavesAnOrder()
        {
            string unit = Db.Key(), gk = Name("G");
            try
            {
                Db.Unit(unit, Name("序"), null, gk);
                Assert.Contains(unit, Site.Get("/gbxxgl/GridAction.do?GuiKou=00000000-0000-0000-0000-000000000000&dmcod=" + gk));
                Assert.Contains("已保存", Site.Post("/gbxxgl/GK2orderAction.do", "arrb00", unit, "arrporder", "5"));
                Assert.Equal("5", Db.Exec("select BJXB0123 from B01 where B00 = @p0", unit) + "");
            }
            finally { Db.DropUnit(unit); }
        }

        [Fact]
        public void UnitOrder_TheRosterGridListsOnlyTheRosterUnitsOfACategory()
        {
            string onRoster = Db.Key(), offRoster = Db.Key(), gk = Name("G");
            try
            {
                Db.Unit(onRoster, Name("册"), null, gk);
                Db.Unit(offRoster, Name("序"), null, gk);
                Db.Exec("update B01 set BJXB0126 = 1 where B00 = @p0", onRoster);
                string page = Site.Get("/gbxxgl/GridAction.do?GuiKou=00000000-0000-0000-0000-000000000000&isShangMingCe=1&dmcod=" + gk);
                Assert.Contains(onRoster, page);
                Assert.DoesNotContain(offRoster, page);
            }
            finally { Db.DropUnit(onRoster); Db.DropUnit(offRoster); }
        }

        [Fact]
        public void OfficeCounts_GiveTransfersAndMembers()
        {
            string a00 = Db.Key(), office = Name("H");
            try
            {
                AddPerson(a00, Name("室"));
                Db.Exec("insert into JB01 (Dmcod, NodeID, DmCpt) values (@p0, @p1, @p0)", office, Db.Root);
                Db.Exec("insert into A01_JB01_R (RID, A00, Dmcod, NodeID) values (@p0, @p1, @p2, @p3)", Db.Key(), a00, office, Db.Root);
                Assert.Contains("GetHuaZhuanJb01Info.do?bap_sys_id=" + office, Site.Get("/gbxxgl/ListJB01Action.do"));
                Assert.Equal("0|1", Site.Get("/gbxxgl/GetHuaZhuanJb01Info.do?bap_sys_id=" + office).Trim());
            }
            finally { Db.Exec("delete from A01_JB01_R where A00 = @p0", a00); Db.Exec("delete from JB01 where Dmcod = @p0", office); DropPerson(a00); }
        }

        [Fact]
        public void Overview_AssessmentPageOfAPersonWithYearlyAssessmentsAnswers()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key(), name = Name("测评");
            try
            {
                AddPerson(a00, name);
                Db.Exec("insert into Examine_A01 (A00, Niandu, Pingjunfen, Paiming, Renshu, Youxiulv) values (@p0, '2020', 91.5, 3, 20, 0.25)", a00);
                Assert.Contains(name, Site.Send("/gbxxgl/CePingQingKuangAction.do?personid=" + a00, null, jar));
            }
            finally
            {
                Db.Exec("delete from Examine_A01 where A00 = @p0", a00);
                DropPerson(a00);
            }
        }

        [Fact]
        public void BatchPersons_FindSeveralByNameAmongAllStates()
        {
            string a1 = Db.Key(), a2 = Db.Key(), n1 = Name("批甲"), n2 = Name("批乙");
            try
            {
                foreach (var p in new[] { new[] { a1, n1 }, new[] { a2, n2 } })
                {
                    AddPerson(p[0], p[1]);
                    Db.Exec("update A01 set BJXA0198 = '1' where A00 = @p0", p[0]);
                    Db.Exec("insert into A01_Node_R (A00, NodeID) values (@p0, @p1)", p[0], Db.Root);
                    Db.Exec("insert into A01_JB03_R (RID, A00, Dmcod, NodeID) values (@p0, @p1, '01', @p2)", Db.Key(), p[0], Db.Root);
                }
                string found = Site.Get("/gbxxgl/piliangweihu/PLWHquery.do?pagesize=50&curpage=1&isBjxA0109=0&personinf=" + Uri.EscapeDataString(n1 + "," + n2));
                Assert.Contains(a1, found);
                Assert.Contains(a2, found);
            }
            finally
            {
                foreach (string a00 in new[] { a1, a2 }) { Db.Exec("delete from A01_Node_R where A00 = @p0", a00); Db.Exec("delete from A01_JB03_R where A00 = @p0", a00); DropPerson(a00); }
            }
        }
    }
}
