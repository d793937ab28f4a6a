using System;
using System.Net;
using Xunit;

// Cadre web module (061), job groups 10-15 of the module map on the started site: data sharing,
// rosters, young cadres, unit basic situation, statistics, data checks. Rows a test adds get fresh keys
// and are removed again.
namespace GBXXGLWeb.Tests
{
    public class GroupsTenToFifteenTests
    {
        static string Enc(string s) { return Uri.EscapeDataString(s); }

        static string Name(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 6); }

        static void Person(string a00, string name, string state)
        {
            Db.Exec("insert into A01 (A00, A0101, A0104, BJXA0198) values (@p0, @p1, '1', @p2)", a00, name, state);
            Db.Exec("insert into A01_Node_R (A00, NodeID, pk) values (@p0, @p1, '1')", a00, Db.Root);
            Db.Exec("insert into A01_Function (A00, a02_a0215_all, A01_order) values (@p0, '科员', '1')", a00);
        }

        static void DropPerson(string a00)
        {
            foreach (string t in new[] { "A01", "A01_Node_R", "A01_Function", "A01_JB03_R", "A01_JB01_R" }) Db.Exec("delete from " + t + " where A00 = @p0", a00);
        }

        [Fact]
        public void DataSharing_APartyMemberIsSharedIntoTheCadreSetAndBackOut()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key(), name = Name("党员");
            try
            {
                Person(a00, name, "2");
                Assert.Contains(a00, Site.Send("/gbxxgl/DY2GB/DY2GBQuery.do?personinf=" + Enc(name), null, jar));
                Assert.Contains(name, Site.Send("/gbxxgl/DY2GBEditPersonAction.do", "persons=" + a00 + "&persons=", jar));
                Assert.StartsWith("redirect:", Site.Send("/gbxxgl/DY2GBSavePersonAction.do", "ishavesf=1&personInfo=" + a00 + ":1:2:$", jar));
                Assert.Equal("3", Db.Exec("select BJXA0198 from A01 where A00 = @p0", a00).ToString());
                Assert.Equal("2", Db.Exec("select Dmcod from A01_JB03_R where A00 = @p0", a00).ToString());
                Assert.Contains(a00, Site.Send("/gbxxgl/DY2GB/DY2GBQuery.do?iscancle=1&personinf=" + Enc(name), null, jar));
                Assert.Contains("操作成功", Site.Send("/gbxxgl/CancelDY2GBAction.do", "IDList=" + a00, jar));
                Assert.Equal("2", Db.Exec("select BJXA0198 from A01 where A00 = @p0", a00).ToString());
            }
            finally { DropPerson(a00); }
        }

        [Fact]
        public void Rosters_AUnitsRosterIsSavedRenamedAndDeleted()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key(), b00 = Db.Key(), name = Name("名册人"), unit = Name("名册单位");
            try
            {
                Db.Unit(b00, unit, null, null);
                Db.Exec("insert into A01 (A00, A0101, A0104, BJXA0198, BJXA0109, A0107, A01_Order) values (@p0, @p1, '1', '1', 1, '1980-05-01', '1')", a00, name);
                Db.Exec("insert into A02 (RecordID, A00, A0201B, A0255, A0243) values (@p0, @p1, @p2, '1', '2015-01-01')", Db.Key(), a00, b00);
                string roster = Site.Send("/gbxxgl/GetStandardPersonListData.do?Unit=" + b00, null, jar);
                Assert.Contains(name, roster);
                Assert.Contains("1980.05", roster);
                string row = "[{\"A00\":\"" + a00 + "\",\"B00\":\"" + b00 + "\",\"A0101\":\"" + name + "\",\"A0201B\":\"科员\",\"A0107\":\"1980.05\",\"A0111B\":\"\",\"BJJA08_BJJA0812_BJJA0830\":\"\",\"BJJA08_BJJA0806_BJJA0809\":\"\",\"A0601B\":\"\",\"A0144B\":\"\",\"A0134\":\"\",\"A02_A0243_A0253\":\"\",\"RenXianZhiJiShiJian\":\"\",\"UnitMemo\":\"\"}]";
                Assert.Contains(unit + "名册", Site.Send("/gbxxgl/SaveStandardPersonListData.do", "SaveType=SaveAndNew&B00=" + b00 + "&B00s=" + b00 + "&listData=" + Enc(row), jar));
                string list = Db.Exec("select RecordID from BAP_PersonListName_Standard_History where RecordName like @p0", unit + "名册%").ToString();
                Assert.Equal(name, Db.Exec("select h.A0101 from BAP_PersonListData_Standard_History h join BAP_PersonList_Name_Data_Standard_History n on n.PersonRecordID = h.RecordID where n.ListRecordID = @p0", list));
                Assert.Contains("新名", Site.Send("/gbxxgl/EditHistoryStandardPersonList.do", "type=rename&RecordID=" + list + "&FileName=" + Enc(unit + "新名") + "&B00=" + b00, jar));
                Site.Send("/gbxxgl/EditHistoryStandardPersonList.do", "type=delete&RecordID=" + list + "&B00=" + b00, jar);
                Assert.Null(Db.Exec("select RecordID from BAP_PersonListName_Standard_History where RecordID = @p0", list));
            }
            finally
            {
                DropPerson(a00);
                Db.Exec("delete from A02 where A00 = @p0", a00);
                Db.Exec("delete from BAP_PersonListData_Standard where B00 = @p0", b00);
                Db.Exec("delete from BAP_PersonListData_Standard_History where B00 = @p0", b00);
                Db.Exec("delete from BAP_PersonListName_Standard_History where RecordName like @p0", unit + "%");
                Db.DropUnit(b00);
            }
        }

        [Fact]
        public void YoungCadres_ARecognitionIsMadeExitedAndDeleted()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key();
            try
            {
                Db.Exec("insert into A01 (A00, A0101, BJXA0109, BJXA0198) values (@p0, @p1, '1', '1')", a00, Name("年轻"));
                Assert.Contains("成功", Site.Send("/gbxxgl/NianQingGanBuAction.do", "Op_Type=rending&A00s=" + a00 + "&LaiYuans=1&RenDingLeiBies=300&RenDingShiJian=2020.05", jar));
                Assert.Equal("1", Db.Exec("select BJJA2599 from BJJA25 where A00 = @p0", a00));
                Assert.Equal("1", Db.Exec("select LaiYuan from NQGB_LinXuan where A00 = @p0", a00));
                Assert.Equal("61", Db.Exec("select Dmcod from A01_JB03_R where A00 = @p0", a00));
                Assert.Contains("成功", Site.Send("/gbxxgl/NianQingGanBuAction.do", "Op_Type=chuku&A00s=" + a00 + "&ChuKuShiJian=2024.01&ChuKuYuanYin=1", jar));
                Assert.Equal("1", Db.Exec("select BJJA2511 from NQGB_LinXuan where A00 = @p0", a00));
                Assert.Contains("成功", Site.Send("/gbxxgl/NianQingGanBuAction.do", "Op_Type=delete&A00s=" + a00 + "&LaiYuans=1&RenDingLeiBies=300", jar));
                Assert.Null(Db.Exec("select RecordID from BJJA25 where A00 = @p0", a00));
                Assert.Null(Db.Exec("select Dmcod from A01_JB03_R where A00 = @p0", a00));
                Assert.Equal("1", Db.Exec("select IsDelete from NQGB_LinXuan where A00 = @p0", a00));
            }
            finally
            {
                foreach (string t in new[] { "A01", "BJJA25", "NQGB_LinXuan", "A01_JB03_R" }) Db.Exec("delete from " + t + " where A00 = @p0", a00);
            }
        }

        [Fact]
        public void YoungCadres_TheLatestRecognitionIsTheCurrentOneThatExitTouches()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key();
            try
            {
                Db.Exec("insert into A01 (A00, A0101, BJXA0109, BJXA0198) values (@p0, @p1, '1', '1')", a00, Name("年轻"));
                Site.Send("/gbxxgl/NianQingGanBuAction.do", "Op_Type=rending&A00s=" + a00 + "&LaiYuans=1&RenDingLeiBies=100&RenDingShiJian=2018.01", jar);
                Site.Send("/gbxxgl/NianQingGanBuAction.do", "Op_Type=rending&A00s=" + a00 + "&LaiYuans=1&RenDingLeiBies=200&RenDingShiJian=2021.01", jar);
                Assert.Equal("200", Db.Exec("select BJJA2501 from BJJA25 where A00 = @p0 and BJJA2599 = '1'", a00));
                Assert.Equal("100", Db.Exec("select BJJA2501 from BJJA25 where A00 = @p0 and BJJA2599 = '0'", a00));
                Site.Send("/gbxxgl/NianQingGanBuAction.do", "Op_Type=chuku&A00s=" + a00 + "&ChuKuShiJian=2024.01&ChuKuYuanYin=1", jar);
                Assert.Equal("200", Db.Exec("select BJJA2501 from BJJA25 where A00 = @p0 and BJJA2511 = '1'", a00));
                Assert.Equal("1", Db.Exec("select count(*) from BJJA25 where A00 = @p0 and BJJA2511 = '1'", a00).ToString());
            }
            finally
            {
                foreach (string t in new[] { "A01", "BJJA25", "NQGB_LinXuan" }) Db.Exec("delete from " + t + " where A00 = @p0", a00);
            }
        }

        [Fact]
        public void DataChecks_AMoveIsCheckedAndAMissingPhotoIsFound()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key(), rec = Db.Key(), name = Name("体检");
            try
            {
                Db.Exec("insert into A01 (A00, A0101, A0104, BJXA0109, A0106) values (@p0, @p1, '1', '1', @p2)", a00, name, "none-" + a00 + ".jpg");
                Db.Exec("insert into BJQE05 (RecordID, A00, BJQE0557) values (@p0, @p1, 'WH-1')", rec, a00);
                Db.Exec("insert into BJQEDutyFlow (RecordID, MType, StartDate) values (@p0, '07', now())", rec);
                string result = Site.Send("/gbxxgl/checkResultAction.do", "personId=" + a00 + "&recordid=" + rec + "&whText=WH-2", jar);
                Assert.Contains(name, result);
                Assert.Contains("WH-2", result);
                Assert.Equal("1", Db.Exec("select IsPass from BAP_DataCheck_List_R where A00 = @p0 and ErrRecordID = @p1", a00, rec).ToString());
                Assert.Contains("<td>" + name + "</td><td></td><td></td><td>照片文件缺失</td>", Site.Send("/gbxxgl/DataAudit.do", null, jar));
            }
            finally
            {
                foreach (string t in new[] { "A01", "BAP_DataCheck_List_R", "A01_DataAudit_BTG" }) Db.Exec("delete from " + t + " where A00 = @p0", a00);
                Db.Exec("delete from BJQE05 where RecordID = @p0", rec);
                Db.Exec("delete from BJQEDutyFlow where RecordID = @p0", rec);
            }
        }

        [Fact]
        public void BasicSituation_TheNodesRemarkIsSavedAndItsChangeLogged()
        {
            // the change log's time is written as DateTime.Now.ToString(): the site runs in zh-CN (Web.config globalization)
            CookieContainer jar = Site.LogOn();
            string key = Db.Key(), text = Name("基本情况");
            try
            {
                Db.Exec("insert into S_BaseStatInfo (RecordID, sType, JB01, NodeID, AValue, CValue) values (@p0, 'QS_BaseInfo', '', @p1, @p2, 'old')", key, Db.Root, text);
                Assert.Contains(text, Site.Send("/gbxxgl/JiBenQingKuang.do?OpType=QuanShi", null, jar));
                Assert.Contains("新说明", Site.Send("/gbxxgl/JiBenQingKuang.do", "OpType=QuanShi&type=Save&fldcodvalue=" + Enc("新说明"), jar));
                Assert.Equal("新说明", Db.Exec("select CValue from S_BaseStatInfo where RecordID = @p0", key));
                Assert.Contains("新说明", Site.Send("/gbxxgl/ShowUpdateLog4S_BaseStatInfoAction.do?tblCod=S_BaseStatInfo&optype=QuanShi", null, jar));
            }
            finally
            {
                Db.Exec("delete from S_BaseStatInfo where RecordID = @p0", key);
                Db.Exec("delete from BAP_OP_LOG where OP_PK_VALUE = @p0", key);
            }
        }

        [Fact]
        public void Reports_APartTimePostIsListedInThePartTimeCadresReport()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key(), name = Name("兼职");
            try
            {
                Db.Exec("insert into A01 (A00, A0101, A0104, A0107) values (@p0, @p1, '1', '1970-01-01')", a00, name);
                Db.Exec("insert into A01_Function (A00) values (@p0)", a00);
                Db.Exec("insert into BJJA94 (A00, BJJA9408, BJJA9409, BJJA9411) values (@p0, '1', '某学会会长', '2020-01-02')", a00);
                Assert.Contains("<td>" + name + "</td><td>男</td><td>1970.01</td><td></td><td>某学会会长</td><td></td><td>2020-01-02</td>",
                    Site.Send("/gbxxgl/GBFXReport_jzgbxxylbAction.do", null, jar));
            }
            finally { foreach (string t in new[] { "A01", "A01_Function", "BJJA94" }) Db.Exec("delete from " + t + " where A00 = @p0", a00); }
        }

        [Fact]
        public void Rosters_AChangedFieldIsLoggedWithItsOldAndNewValue()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key(), b00 = Db.Key(), name = Name("名册改");
            try
            {
                object group = Db.Exec("select GroupID from BAP_USER where User_ID = '33333333-3333-3333-3333-333333333333'");
                Db.Exec("insert into A01 (A00, A0101) values (@p0, @p1)", a00, name);
                Db.Exec("insert into BAP_PersonListData_Standard (RecordID, GroupID, UserID, B00, A00, A0101, A0107) values (@p0, @p1, '33333333-3333-3333-3333-333333333333', @p2, @p3, @p4, '1980.05')", Db.Key(), group.ToString(), b00, a00, name);
                Site.Send("/gbxxgl/MingCeLog.do", "type=save&OpType=modified&B00=" + b00 + "&PersonDatas=" + Enc("id≒" + a00 + "‡A0107≒1981.01"), jar);
                string log = Site.Send("/gbxxgl/MingCeLog.do?B00=" + b00, null, jar);
                Assert.Contains(name, log);
                Assert.Contains("\"出生年月\"", log);
                Assert.Contains("\"pk_old\":\"1980.05\",\"pk_new\":\"1981.01\"", log);
            }
            finally
            {
                Db.Exec("delete from A01 where A00 = @p0", a00);
                Db.Exec("delete from BAP_PersonListData_Standard where B00 = @p0", b00);
                Db.Exec("delete from BAP_MingCe_Log where B00 = @p0", b00);
            }
        }
    }
}
