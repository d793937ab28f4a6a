using System;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

// Cadre web module (061): a unit's rosters: the standard roster saved, renamed and deleted, a changed field
// logged with its old and new value, and the person list with the people of the units below. Rows a test
// adds get fresh keys and are removed again.
namespace GBXXGLWeb.Tests
{
    public class UnitRostersTests
    {
        static string Enc(string s) { return Uri.EscapeDataString(s); }

        static string Name(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 6); }

        static void DropPerson(string a00)
        {
            foreach (string t in new[] { "A01", "A01_Node_R", "A01_Function", "A01_JB03_R", "A01_JB01_R" }) Db.Exec("delete from " + t + " where A00 = @p0", a00);
        }

        [Fact]
        public void Rosters_AUnitsRosterIsSavedWithItsLongPostsRenamedAndDeleted()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key(), b00 = Db.Key(), name = Name("名册人"), unit = Name("名册单位");
            string posts = "某某市某某局党组书记、局长，某某市某某委员会副主任（兼），某某市某某工作领导小组办公室主任（兼）、机关党委书记";
            try
            {
                Db.Unit(b00, unit, null, null);
                Db.Exec("insert into A01 (A00, A0101, A0104, BJXA0198, BJXA0109, A0107, A01_Order, A0201B) values (@p0, @p1, '1', '1', 1, '1980-05-01', '1', @p2)", a00, name, posts);
                Db.Exec("insert into A02 (RecordID, A00, A0201B, A0255, A0243) values (@p0, @p1, @p2, '1', '2015-01-01')", Db.Key(), a00, b00);
                string roster = Site.Send("/gbxxgl/GetStandardPersonListData.do?Unit=" + b00, null, jar);
                Assert.Contains(name, roster);
                Assert.Contains("1980.05", roster);
                // the page's save form carries the roster as shown, the person's long posts with it
                string row = WebUtility.HtmlDecode(Regex.Match(roster, "name=\"listData\" value='([^']*)'").Groups[1].Value);
                Assert.Contains(unit + "名册", Site.Send("/gbxxgl/SaveStandardPersonListData.do", "SaveType=SaveAndNew&B00=" + b00 + "&B00s=" + b00 + "&listData=" + Enc(row), jar));
                string list = Db.Exec("select RecordID from BAP_PersonListName_Standard_History where RecordName like @p0", unit + "名册%").ToString();
                Assert.Equal(name + posts, Db.Exec("select concat(h.A0101, h.A0201B) from BAP_PersonListData_Standard_History h join BAP_PersonList_Name_Data_Standard_History n on n.PersonRecordID = h.RecordID where n.ListRecordID = @p0", list));
                string guide = Site.Send("/gbxxgl/GetHistoryStandardPersonList.do", null, jar);
                string listUnit = Regex.Match(guide, list + "\"><input type=\"hidden\" name=\"type\" value=\"rename\"><input type=\"hidden\" name=\"B00\" value=\"([^\"]*)\"").Groups[1].Value;
                Assert.Contains("新名", Site.Send("/gbxxgl/EditHistoryStandardPersonList.do", "type=rename&RecordID=" + list + "&FileName=" + Enc(unit + "新名") + "&B00=" + listUnit, jar));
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

        [Fact]
        public void Roster_WithSubUnitsListsAPersonOfAUnitBelow()
        {
            CookieContainer jar = Site.LogOn();
            string top = Db.Key(), sub = Db.Key(), a00 = Db.Key(), name = Name("下级");
            try
            {
                Db.Exec("insert into B01 (B00, B0101) values (@p0, '上级单位')", top);
                Db.Exec("insert into B01 (B00, B0101, B0144B) values (@p0, '下级单位', @p1)", sub, top);
                Db.Exec("insert into A01 (A00, A0101, BJXA0109) values (@p0, @p1, '1')", a00, name);
                Db.Exec("insert into A02 (RecordID, A00, A0201B, A0255) values (@p0, @p1, @p2, '1')", Db.Key(), a00, sub);
                Assert.DoesNotContain(name, Site.Send("/gbxxgl/ZZBLDGB/showPersonList.do?B00=" + top, null, jar));
                Assert.Contains("<td>" + name + "</td>", Site.Send("/gbxxgl/ZZBLDGB/showPersonList.do?B00=" + top + "&showXiaJi=1", null, jar));
            }
            finally
            {
                Db.Exec("delete from A02 where A00 = @p0", a00);
                Db.Exec("delete from A01 where A00 = @p0", a00);
                Db.Exec("delete from B01 where B00 in (@p0, @p1)", top, sub);
            }
        }

        [Fact]
        public void Roster_AndTheRecycledList_ShowAllTheirPeopleOnOnePage()
        {
            CookieContainer jar = Site.LogOn();
            string unit = Db.Key(), a00 = Db.Key(), gone = Db.Key(), name = Name("全部"), goneName = Name("回收");
            try
            {
                Db.Exec("insert into B01 (B00, B0101) values (@p0, '单位全部')", unit);
                Db.Exec("insert into A01 (A00, A0101, BJXA0109) values (@p0, @p1, '1'), (@p2, @p3, '5')", a00, name, gone, goneName);
                Db.Exec("insert into A02 (RecordID, A00, A0201B, A0255) values (@p0, @p1, @p2, '1')", Db.Key(), a00, unit);
                Assert.Contains("<td>" + name + "</td>", Site.Send("/gbxxgl/ZZBLDGB/showPersonList.do?B00=" + unit + "&pagesize=all", null, jar));
                Assert.Contains(goneName, Site.Send("/gbxxgl/ZZBLDGB/showRecyclePersonList.do?pagesize=all", null, jar));
            }
            finally
            {
                Db.Exec("delete from A02 where A00 = @p0", a00);
                Db.Exec("delete from A01 where A00 in (@p0, @p1)", a00, gone);
                Db.Exec("delete from B01 where B00 = @p0", unit);
            }
        }

        [Fact]
        public void Rosters_TheStandardRosterOfTwoUnitsListsThePeopleOfBoth()
        {
            CookieContainer jar = Site.LogOn();
            string a1 = Db.Key(), a2 = Db.Key(), b1 = Db.Key(), b2 = Db.Key(), n1 = Name("名册甲"), n2 = Name("名册乙");
            try
            {
                Db.Unit(b1, Name("名册单位"), null, null);
                Db.Unit(b2, Name("名册单位"), null, null);
                foreach (var p in new[] { new[] { a1, n1, b1 }, new[] { a2, n2, b2 } })
                {
                    Db.Exec("insert into A01 (A00, A0101, A0104, BJXA0198, BJXA0109, A0107, A01_Order) values (@p0, @p1, '1', '1', 1, '1980-05-01', '1')", p[0], p[1]);
                    Db.Exec("insert into A02 (RecordID, A00, A0201B, A0255, A0243) values (@p0, @p1, @p2, '1', '2015-01-01')", Db.Key(), p[0], p[2]);
                }
                string roster = Site.Send("/gbxxgl/GetStandardPersonListData.do?Unit=" + b1 + "," + b2, null, jar);
                Assert.Contains(n1, roster);
                Assert.Contains(n2, roster);
            }
            finally
            {
                foreach (string a00 in new[] { a1, a2 }) { DropPerson(a00); Db.Exec("delete from A02 where A00 = @p0", a00); }
                Db.DropUnit(b1); Db.DropUnit(b2);
            }
        }
    }
}
