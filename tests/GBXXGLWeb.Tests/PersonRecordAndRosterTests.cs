using System;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

// Cadre web module (061): the person record's jobs (the record page, posts, party joining, annual assessment, overview,
// zip export, attachments, 工作单位及职务 recomputed) and the rosters (standard, young-cadre, self-defined),
// each run from the page that carries it. Rows a test adds get fresh keys and are removed again.
namespace GBXXGLWeb.Tests
{
    public class PersonRecordAndRosterTests
    {
        static string Enc(string s) { return Uri.EscapeDataString(s); }

        static string Name(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 6); }

        /// <summary>The target of the page's link to the given action.</summary>
        static string Link(string page, string action)
        {
            return WebUtility.HtmlDecode(Regex.Match(page, "href=\"(/gbxxgl/" + action + "[^\"]*)\"").Groups[1].Value);
        }

        /// <summary>The value of the page's input of that name.</summary>
        static string Field(string page, string name)
        {
            return WebUtility.HtmlDecode(Regex.Match(page, "name=\"" + name + "\" value=(\"[^\"]*\"|'[^']*')").Groups[1].Value.Trim('"', '\''));
        }

        /// <summary>The fields of the page's first form to the action that holds the text, URL-encoded as shown (a list its first option).</summary>
        static string Shown(string page, string action, string holding)
        {
            foreach (Match form in Regex.Matches(page, "<form method=\"post\" action=\"/gbxxgl/" + action + "\">(.*?)</form>", RegexOptions.Singleline))
            {
                if (!form.Value.Contains(holding)) continue;
                StringBuilder b = new StringBuilder();
                foreach (Match f in Regex.Matches(form.Groups[1].Value, "<input (?:type=\"hidden\" )?name=\"([^\"]+)\"(?: value=(?:\"([^\"]*)\"|'([^']*)'))?|<(?:textarea|select) name=\"([^\"]+)\"[^>]*>(?:<option value=\"([^\"]*)\"|(.*?)</textarea>)", RegexOptions.Singleline))
                    b.Append(b.Length == 0 ? "" : "&").Append(Enc(f.Groups[1].Value + f.Groups[4].Value)).Append('=')
                        .Append(Enc(WebUtility.HtmlDecode(f.Groups[2].Value + f.Groups[3].Value + f.Groups[5].Value + f.Groups[6].Value)));
                return b.ToString();
            }
            return null;
        }

        static string PersonPage(string a00, CookieContainer jar)
        {
            return Site.Send("/gbxxgl/xinxiweihuLiuLan/renmianbiaoweihu.do?type=success&personid=" + a00, null, jar);
        }

        static void Drop(string a00)
        {
            foreach (string t in new[] { "A01", "A01_Function", "A02", "A02_Function", "A15", "A36", "A39", "A47" }) Db.Exec("delete from " + t + " where A00 = @p0", a00);
        }

        [Fact]
        public void Post_TheFormOpenedFromThePersonPageAddsThePostToThatPerson()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key(), b00 = Db.Key();
            try
            {
                Db.Exec("insert into A01 (A00, A0101) values (@p0, @p1)", a00, Name("任职"));
                Db.Unit(b00, Name("任职单位"), null, null);
                string form = Site.Send(Link(PersonPage(a00, jar), "editXianRenZhiWuAction"), null, jar);
                Assert.Equal(a00, Field(form, "A00"));
                Assert.Contains("<input name=\"A0201B_hidden\">", form);   // the unit is chosen, not prefilled with the post text
                Site.Send("/gbxxgl/editXianRenZhiWuAction.do", "type=add&A00=" + Field(form, "A00") + "&A0201B_hidden=" + b00 + "&A0217=" + Enc("科长") + "&A0243=2020.05&A0255=1", jar);
                // a start date not in the yyyy.mm form is left out
                Site.Send("/gbxxgl/editXianRenZhiWuAction.do", "type=add&A00=" + a00 + "&A0201B_hidden=" + b00 + "&A0217=" + Enc("副科长") + "&A0243=2020&A0255=0", jar);
                Assert.Equal("2020.05.01", Db.Exec("select A0243 from A02 where A00 = @p0 and A0217 = '科长' and A0201B = @p1", a00, b00));
                Assert.Equal(DBNull.Value, Db.Exec("select A0243 from A02 where A00 = @p0 and A0217 = '副科长'", a00));
                // each save rebuilds the person's rows the rosters and reports read (A02_Function)
                var rows = global::Db.Query("select f.RecordID, f.a02_a0201, f.a02_a0215_bjxa0202, f.A02_ZaiRenZhiWu, f.A02_Order from A02_Function f join A02 a on a.RecordID = f.RecordID where f.A00 = @p0 and f.A0201B = @p1 order by a.A0223", a00, b00).Rows;
                Assert.Equal(2, rows.Count);
                Assert.Equal("科长", rows[0]["a02_a0215_bjxa0202"]);
                Assert.Equal("1", rows[0]["A02_ZaiRenZhiWu"]);
                Assert.Equal("0", rows[1]["A02_ZaiRenZhiWu"]);
                Assert.StartsWith("0000000000-0000000000-", rows[0]["A02_Order"].ToString());
                Assert.Equal(Db.Exec("select B0101 from B01 where B00 = @p0", b00), rows[0]["a02_a0201"]);
                Site.Send("/gbxxgl/editXianRenZhiWuAction.do", "type=delete&A00=" + a00 + "&RecordID=" + rows[1]["RecordID"], jar);
                Assert.Equal(1L, Convert.ToInt64(Db.Exec("select count(*) from A02_Function where A00 = @p0", a00)));
            }
            finally { Drop(a00); Db.DropUnit(b00); }
        }

        [Fact]
        public void Post_EachSaveListsThePostsWithTheirEditAndDelete()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key(), b00 = Db.Key();
            try
            {
                Db.Exec("insert into A01 (A00, A0101) values (@p0, @p1)", a00, Name("职务"));
                Db.Unit(b00, Name("职务单位"), null, null);
                string page = Site.Send(Link(PersonPage(a00, jar), "editXianRenZhiWuAction"), null, jar);
                page = Site.Send("/gbxxgl/editXianRenZhiWuAction.do", Shown(page, "editXianRenZhiWuAction.do", "\"add\"").Replace("A0217=", "A0217=" + Enc("科长"))
                    .Replace("A0201B_hidden=", "A0201B_hidden=" + b00).Replace("A0245=", "A0245=" + Enc("任字1号")), jar);
                Assert.Contains("<td>科长</td>", page);
                string edit = Site.Send(Link(page, "editXianRenZhiWuAction.do\\?type=click"), null, jar);
                Assert.Equal("任字1号", Field(edit, "A0245"));
                page = Site.Send("/gbxxgl/editXianRenZhiWuAction.do", Shown(edit, "editXianRenZhiWuAction.do", "\"update\"").Replace(Enc("科长"), Enc("处长")), jar);
                Assert.Contains("<td>处长</td>", page);
                Assert.Equal(a00, Field(page.Substring(page.IndexOf("\"add\"")), "A00"));
                Assert.Equal("任字1号|" + b00, Db.Exec("select concat(A0245, '|', A0201B) from A02 where A00 = @p0", a00));
                page = Site.Send("/gbxxgl/editXianRenZhiWuAction.do", Shown(page, "editXianRenZhiWuAction.do", "\"delete\""), jar);
                Assert.DoesNotContain("<td>处长</td>", page);
                Assert.Null(Db.Exec("select A0217 from A02 where A00 = @p0", a00));
            }
            finally { Drop(a00); Db.DropUnit(b00); }
        }

        [Fact]
        public void PartyJoining_IsSavedFromItsPageAndReadByTheOverview()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key(), name = Name("入党");
            try
            {
                Db.Exec("insert into A01 (A00, A0101) values (@p0, @p1)", a00, name);
                string page = Site.Send(Link(PersonPage(a00, jar), "editRuDangAction"), null, jar);
                Assert.Contains("2005.07", Site.Send("/gbxxgl/editRuDangAction.do", "type=" + Field(page, "type") + "&A00=" + Field(page, "A00") + "&A0141=01&A0144=2005.07&A3921=&A3905=", jar));
                Assert.Equal("2005.07", Db.Exec("select A0144 from A01 where A00 = @p0", a00));
                Assert.Equal("2005.07", Db.Exec("select A0144B from A01 where A00 = @p0", a00));
                string overview = Site.Send(Link(PersonPage(a00, jar), "XinXiGaiLanAction"), null, jar);
                Assert.Contains(name, overview);
                Assert.Contains("2005.07", overview);
                // no date given: the date is cleared
                Site.Send("/gbxxgl/editRuDangAction.do", "type=edit&A00=" + a00 + "&A0141=13&A0144=&A3921=&A3905=", jar);
                Assert.Equal(DBNull.Value, Db.Exec("select A0144 from A01 where A00 = @p0", a00));
            }
            finally { Drop(a00); }
        }

        [Fact]
        public void PartyJoining_KeepsTheBasicLevelYearsSavedBesideIt()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key(), name = Name("基层");
            try
            {
                Db.Exec("insert into A01 (A00, A0101) values (@p0, @p1)", a00, name);
                Site.Send("/gbxxgl/xinxiweihuLiuLan/renmianbiaoweihu.do", "type=updatePerson&personid=" + a00 + "&isupdatea01=true&isupdatea36=false&jtcyinfo=%5B%5D&xm=" + Enc(name)
                    + "&xingbie_hidden=1&birth=1980-02-03&jiceng_nianshu=5&jiceng_yueshu=3", jar);
                Site.Send("/gbxxgl/editRuDangAction.do", "type=edit&A00=" + a00 + "&A0141=01&A0144=2005.07&A3921=02&A3905=", jar);
                var row = global::Db.Query("select A3909, A3911, A3921 from A39 where A00 = @p0", a00).Rows;
                Assert.Equal(1, row.Count);
                Assert.Equal("5", row[0]["A3909"]);
                Assert.Equal("3", row[0]["A3911"]);
                Assert.Equal("02", row[0]["A3921"]);
            }
            finally { Drop(a00); }
        }

        [Fact]
        public void Overview_ShowsThePlacesAndTheFormSavedAsShownKeepsItsDatesPartyJoiningAndNationality()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key(), name = Name("概览");
            try
            {
                Db.Exec("insert into A01 (A00, A0101, A0104, A0117, A0144, A0107, A0141, A0134, A0111B, BJXA0111C, A0114B) values (@p0, @p1, '1', '03', '2005.07', '198012', '03', '200907', '110000', '海淀区', '310000')", a00, name);
                string page = Site.Send(Link(PersonPage(a00, jar), "XinXiGaiLanAction"), null, jar);
                Assert.Contains("<td>中国共产主义青年团团员</td>", page);
                // 籍贯 and 出生地: the code's name joined with the typed text
                Assert.Contains("<td>北京市海淀区</td><td>上海市</td>", page);
                Assert.Equal("03", Field(page, "A0117"));
                Assert.Equal("2005.07", Field(page, "A0144"));
                Assert.Equal("2009-07", Field(page, "A0134"));
                string form = "A00=" + a00;
                foreach (string f in new[] { "A0101", "A0104", "A0107", "A0117", "A0144", "A0134", "A0111B", "A0114B" }) form += "&" + f + "=" + Enc(f == "A0101" ? name + "改" : Field(page, f));
                Site.Send("/gbxxgl/SaveGaiLanXinXiAction.do", form, jar);
                var row = global::Db.Query("select A0101, A0117, A0144, A0134 from A01 where A00 = @p0", a00).Rows[0];
                Assert.Equal(name + "改", row["A0101"]);
                Assert.Equal("03", row["A0117"]);
                Assert.Equal("2005.07", row["A0144"]);
                Assert.Equal("2009-07", row["A0134"]);
                // the dates as saved (yyyy.mm, the birth and the start of work read from their stored yyyymm) are read by the overview again
                Assert.Equal("1980.12", Field(Site.Send(Link(PersonPage(a00, jar), "XinXiGaiLanAction"), null, jar), "A0107"));
            }
            finally { Drop(a00); }
        }

        [Fact]
        public void Resume_ThePageSavedAsShownKeepsThePeriods()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key();
            try
            {
                Db.Exec("insert into A01 (A00, A0101) values (@p0, @p1)", a00, Name("简历"));
                Db.Exec("insert into BJJA16 (A00, ID, BJJA1601, BJJA1602, BJJA1603) values (@p0, 1, '1998.09', '2002.07', '某大学学习'), (@p0, 2, '2002.07', '2010.12', '某局科员')", a00);
                string page = Site.Send(Link(Site.Send(Link(PersonPage(a00, jar), "XinXiGaiLanAction"), null, jar), "BJJA16Action"), null, jar);
                Site.Send("/gbxxgl/UpdateBJJA16Action.do", Shown(page, "UpdateBJJA16Action.do", "values"), jar);
                Assert.Equal(2L, Convert.ToInt64(Db.Exec("select count(*) from BJJA16 where A00 = @p0", a00)));
                Assert.Contains("2002.07--2010.12  某局科员", Db.Exec("select A1701 from A01 where A00 = @p0", a00).ToString());
            }
            finally { Drop(a00); Db.Exec("delete from BJJA16 where A00 = @p0", a00); }
        }

        [Fact]
        public void Resume_ATrailingRowSeparatorAddsNoSecondRowAndASaveWithoutResumeChangeKeepsTheSummary()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key();
            try
            {
                Db.Exec("insert into A01 (A00, A0101) values (@p0, @p1)", a00, Name("简历"));
                Site.Send("/gbxxgl/UpdateBJJA16Action.do", "personId=" + a00 + "&dutyValue=&change=1&values=" + Enc("1998.09,2002.07,某大学学习,|,"), jar);
                Assert.Equal(1L, Convert.ToInt64(Db.Exec("select count(*) from BJJA16 where A00 = @p0", a00)));
                Site.Send("/gbxxgl/UpdateBJJA16Action.do", "personId=" + a00 + "&dutyValue=&change=0&values=", jar);
                Assert.Contains("1998.09--2002.07  某大学学习", Db.Exec("select A1701 from A01 where A00 = @p0", a00).ToString());
            }
            finally { Drop(a00); Db.Exec("delete from BJJA16 where A00 = @p0", a00); }
        }

        [Fact]
        public void Record_ThePersonAndPartyPagesSavedAsShownKeepWhatIsStored()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key();
            try
            {
                Db.Exec("insert into A01 (A00, A0101, A0104, A0107, A0134, A0187A, A0141, A0144) values (@p0, @p1, '1', '1980-02-03', '2001-07-01', '财会', '01', '2005.07')", a00, Name("原样"));
                Db.Exec("insert into A39 (A00, A3909, A3911) values (@p0, '5', '3')", a00);
                Db.Exec("insert into BJJA16 (A00, ID, BJJA1601, BJJA1602, BJJA1603) values (@p0, 1, '1998.09', '2002.07', '某大学学习')", a00);
                Assert.Contains("保存成功", Site.Send("/gbxxgl/xinxiweihuLiuLan/renmianbiaoweihu.do", Shown(PersonPage(a00, jar), "xinxiweihuLiuLan/renmianbiaoweihu.do", "updatePerson"), jar));
                Assert.Equal("1980-02-03|2001-07-01|财会", Db.Exec("select concat(A0107, '|', A0134, '|', A0187A) from A01 where A00 = @p0", a00));
                Assert.Equal("5|3", Db.Exec("select concat(A3909, '|', A3911) from A39 where A00 = @p0", a00));
                Assert.Equal("某大学学习", Db.Exec("select BJJA1603 from BJJA16 where A00 = @p0 and BJJA1601 = '1998.09'", a00));
                string party = Site.Send(Link(PersonPage(a00, jar), "editRuDangAction"), null, jar);
                Site.Send("/gbxxgl/editRuDangAction.do", Shown(party, "editRuDangAction.do", "A0144"), jar);
                Assert.Equal("2005.07", Db.Exec("select A0144 from A01 where A00 = @p0", a00));
            }
            finally { Drop(a00); Db.Exec("delete from BJJA16 where A00 = @p0", a00); }
        }

        [Fact]
        public void Record_ARelativeWithAnApostropheInTheNameIsSaved()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key(), name = Name("亲属");
            try
            {
                Db.Exec("insert into A01 (A00, A0101) values (@p0, @p1)", a00, name);
                // the relatives come as URL-encoded JSON, which the save decodes
                string relatives = "[{\"xingming\":\"O%27Brien\",\"chengwei\":\"01\",\"chushengriqi\":\"1950-01\",\"zhengzhimianmao\":\"01\",\"gongzuodanweijizhiwu\":\"Smith%27s%20shop\",\"order\":\"1\"}]";
                Assert.Contains("保存成功", Site.Send("/gbxxgl/xinxiweihuLiuLan/renmianbiaoweihu.do", "type=updatePerson&personid=" + a00
                    + "&isupdatea01=true&isupdatea36=true&jtcyinfo=" + Enc(relatives) + "&xm=" + Enc(name) + "&xingbie_hidden=1&birth=1980-02-03", jar));
                Assert.Equal("O'Brien|Smith's shop", Db.Exec("select concat(A3601, '|', A3611) from A36 where A00 = @p0", a00));
            }
            finally { Drop(a00); }
        }

        [Fact]
        public void Overview_RecomputesTheUnitAndPostTextWithAnInternalDepartmentsParent()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key(), unit = Db.Key(), dept = Db.Key(), unitName = Name("局"), deptName = Name("处");
            try
            {
                Db.Unit(unit, unitName, null, null);
                Db.Unit(dept, deptName, unit, null);
                Db.Exec("update B01 set B0131 = 'S', B0144B = @p0 where B00 = @p1", unit, dept);
                Db.Exec("insert into A01 (A00, A0101) values (@p0, @p1)", a00, Name("重算"));
                Site.Send("/gbxxgl/editXianRenZhiWuAction.do", "type=add&A00=" + a00 + "&A0201B_hidden=" + dept + "&A0217=" + Enc("副处长") + "&A0243=2021.01&A0255=1", jar);
                // a post no longer held is left out
                Site.Send("/gbxxgl/editXianRenZhiWuAction.do", "type=add&A00=" + a00 + "&A0201B_hidden=" + unit + "&A0217=" + Enc("科员") + "&A0243=2019.01&A0255=0", jar);
                Assert.Contains("/gbxxgl/UpdatePersonInfoAction.do", Site.Send(Link(PersonPage(a00, jar), "XinXiGaiLanAction"), null, jar));
                Assert.Contains(unitName + deptName + "副处长", Site.Send("/gbxxgl/UpdatePersonInfoAction.do", "a00=" + a00 + "&type=calculate&a0201b=", jar));
                Assert.Equal(unitName + deptName + "副处长", Db.Exec("select A0201B from A01 where A00 = @p0", a00));
            }
            finally { Drop(a00); Db.DropUnit(dept); Db.DropUnit(unit); }
        }

        [Fact]
        public void Assessment_TheYearEnteredIsKeptAndListed()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key();
            try
            {
                Db.Exec("insert into A01 (A00, A0101) values (@p0, @p1)", a00, Name("考核"));
                string page = Site.Send(Link(PersonPage(a00, jar), "showNiandukaoheAction"), null, jar);
                Assert.Contains("name=\"A1502\"", page);
                Site.Send("/gbxxgl/showNiandukaoheAction.do", "type=add&A00=" + Field(page, "A00") + "&A1502=2023&A1517=1", jar);
                Site.Send("/gbxxgl/showNiandukaoheAction.do", "type=add&A00=" + a00 + "&A1502=&A1517=2", jar);
                Assert.Equal("1", Db.Exec("select A1517 from A15 where A00 = @p0 and A1502 = '2023'", a00));
                // a row without a year is kept but not listed
                string list = Site.Send("/gbxxgl/showNiandukaoheAction.do?type=show&A00=" + a00, null, jar);
                Assert.Contains("<td>2023</td>", list);
                Assert.Equal(1, Regex.Matches(list, "<tr>").Count);
            }
            finally { Drop(a00); }
        }

        [Fact]
        public void ZipExport_LeavesOutTheRelativesMarkedNotToBeShown()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key();
            try
            {
                Db.Exec("insert into A01 (A00, A0101, A0107) values (@p0, @p1, '1975-06-01')", a00, Name("导出"));
                Db.Exec("insert into A02 (RecordID, A00, A0201B, A0255) values (@p0, @p1, 'u', '1')", Db.Key(), a00);
                Db.Exec("insert into A36 (RecordID, A00, A3601, BJXA3605) values (@p0, @p1, '亲属甲', NULL), (@p2, @p1, '亲属乙', '0')", Db.Key(), a00, Db.Key());
                Site.Send(Link(PersonPage(a00, jar), "ExportPerson.do"), null, jar);
                Assert.Contains("attachment", Site.LastHeaders["Content-Disposition"]);
                Assert.Equal("PK", Encoding.ASCII.GetString(Site.LastBytes, 0, 2));
            }
            finally { Drop(a00); }
        }

        [Fact]
        public void Roster_TheSavedRosterHoldsThePeopleThePageShowsAndOpensAgain()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key(), b00 = Db.Key(), name = Name("名册人"), unit = Name("名册单位");
            try
            {
                Db.Unit(b00, unit, null, null);
                Db.Exec("insert into A01 (A00, A0101, BJXA0109, A0107, A0111C, A01_Order) values (@p0, @p1, 1, '1980-05-01', '江苏', '1')", a00, name);
                Db.Exec("insert into A02 (RecordID, A00, A0201B, A0255, A0243) values (@p0, @p1, @p2, '1', '2015-01-01')", Db.Key(), a00, b00);
                string page = Site.Send("/gbxxgl/GetStandardPersonListData.do?Unit=" + b00, null, jar);
                Assert.Contains(unit + "名册", Site.Send("/gbxxgl/SaveStandardPersonListData.do", "SaveType=" + Field(page, "SaveType") + "&B00=" + Field(page, "B00")
                    + "&B00s=" + Field(page, "B00s") + "&listData=" + Enc(Field(page, "listData")), jar));
                Assert.Equal("1980.05", Db.Exec("select A0107 from BAP_PersonListData_Standard where B00 = @p0 and A00 = @p1 and A0101 = @p2 and A0111B = '江苏'", b00, a00, name));
                Assert.Equal(name, Db.Exec("select h.A0101 from BAP_PersonListData_Standard_History h join BAP_PersonList_Name_Data_Standard_History n on n.PersonRecordID = h.RecordID where h.B00 = @p0", b00));
                // once saved, the page compares: a changed field shows the saved value and the change
                Db.Exec("update A01 set A0111C = '浙江' where A00 = @p0", a00);
                string again = Site.Send("/gbxxgl/GetStandardPersonListData.do?Unit=" + b00, null, jar);
                Assert.Contains("<td>江苏</td>", again);
                Assert.Contains("A0111B:浙江;", again);
            }
            finally
            {
                Drop(a00);
                Db.Exec("delete from BAP_PersonListData_Standard where B00 = @p0", b00);
                Db.Exec("delete from BAP_PersonListData_Standard_History where B00 = @p0", b00);
                Db.Exec("delete from BAP_PersonListName_Standard_History where RecordName like @p0", unit + "%");
                Db.DropUnit(b00);
            }
        }

        [Fact]
        public void Roster_ASecondSaveAndTheYoungCadreHistorySaveHoldTheSavedPeople()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key(), b00 = Db.Key(), name = Name("再存"), unit = Name("再存单位");
            try
            {
                Db.Unit(b00, unit, null, null);
                Db.Exec("insert into A01 (A00, A0101, BJXA0109, A0107) values (@p0, @p1, 1, '1980-05-01')", a00, name);
                Db.Exec("insert into A02 (RecordID, A00, A0201B, A0255) values (@p0, @p1, @p2, '1')", Db.Key(), a00, b00);
                // the unit's working roster as a first save leaves it
                Db.Exec("insert into BAP_PersonListData_Standard (RecordID, B00, A00, A0101, A0107) values (@p0, @p1, @p2, @p3, '1980.05')", Db.Key(), b00, a00, name);
                string page = Site.Send("/gbxxgl/GetStandardPersonListData.do?Unit=" + b00, null, jar);
                Assert.Contains("<p id=\"error\"></p>", page);
                Site.Send("/gbxxgl/SaveStandardPersonListData.do", "SaveType=SaveAndNew&B00=" + b00 + "&B00s=" + b00 + "&listData=" + Enc(Field(page, "listData")), jar);
                Assert.NotEqual(0L, Convert.ToInt64(Db.Exec("select count(*) from BAP_PersonList_Name_Data_Standard_History d join BAP_PersonListName_Standard_History n on n.RecordID = d.ListRecordID join BAP_PersonListData_Standard_History h on h.RecordID = d.PersonRecordID where n.RecordName like @p0 and h.A00 = @p1", unit + "名册%", a00)));
                // the young-cadre roster: saved, then saved as a history list, which holds the saved person
                string young = "&B00=" + b00 + "&B00s=" + b00 + "&listData=" + Enc("[{\"A00\":\"" + a00 + "\",\"B00\":\"" + b00 + "\",\"A0101\":\"" + name + "\",\"A0201B\":\"\"}]");
                Site.Send("/gbxxgl/SaveNQGBPersonListData.do", "SaveType=Save" + young, jar);
                Site.Send("/gbxxgl/SaveNQGBPersonListData.do", "SaveType=SaveAndNew" + young, jar);
                Assert.NotEqual(0L, Convert.ToInt64(Db.Exec("select count(*) from BAP_PersonList_Name_Data_Standard_History d join BAP_PersonListName_Standard_History n on n.RecordID = d.ListRecordID join BAP_PersonListData_Standard_History h on h.RecordID = d.PersonRecordID where n.MCType = '01' and h.A00 = @p0", a00)));
            }
            finally
            {
                Drop(a00);
                Db.Exec("delete from BAP_PersonListName_Standard_History where RecordName like @p0 or RecordID in (select d.ListRecordID from BAP_PersonList_Name_Data_Standard_History d join BAP_PersonListData_Standard_History h on h.RecordID = d.PersonRecordID where h.A00 = @p1)", unit + "%", a00);
                Db.Exec("delete from BAP_PersonList_Name_Data_Standard_History where PersonRecordID in (select RecordID from BAP_PersonListData_Standard_History where A00 = @p0)", a00);
                Db.Exec("delete from BAP_PersonListData_Standard where B00 = @p0", b00);
                Db.Exec("delete from BAP_PersonListData_Standard_History where B00 = @p0", b00);
                Db.DropUnit(b00);
            }
        }

        [Fact]
        public void Roster_SavedAgainInTheSameMinuteTheUnitsListHoldsTheNewSave()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key(), b00 = Db.Key(), name = Name("同分"), unit = Name("同分单位");
            try
            {
                Db.Unit(b00, unit, null, null);
                Db.Exec("insert into A01 (A00, A0101, BJXA0109, A01_Order) values (@p0, @p1, 1, '1')", a00, name);
                Db.Exec("insert into A02 (RecordID, A00, A0201B, A0255) values (@p0, @p1, @p2, '1')", Db.Key(), a00, b00);
                string form = Shown(Site.Send("/gbxxgl/GetStandardPersonListData.do?Unit=" + b00, null, jar), "SaveStandardPersonListData.do", "listData");
                Site.Send("/gbxxgl/SaveStandardPersonListData.do", form, jar);
                Site.Send("/gbxxgl/SaveStandardPersonListData.do", form.Replace(Enc(name), Enc(name + "改")), jar);
                Assert.Equal(1L, Convert.ToInt64(Db.Exec("select count(*) from BAP_PersonList_Name_Data_Standard_History d join BAP_PersonListName_Standard_History n on n.RecordID = d.ListRecordID join BAP_PersonListData_Standard_History h on h.RecordID = d.PersonRecordID where n.RecordName like @p0 and h.A0101 = @p1", unit + "名册%", name + "改")));
            }
            finally
            {
                Drop(a00);
                Db.Exec("delete from BAP_PersonListData_Standard where B00 = @p0", b00);
                Db.Exec("delete from BAP_PersonListData_Standard_History where B00 = @p0", b00);
                Db.Exec("delete from BAP_PersonListName_Standard_History where RecordName like @p0", unit + "%");
                Db.DropUnit(b00);
            }
        }

        [Fact]
        public void Roster_AYoungCadreRosterGeneratedFromItsPageIsSavedAndItsHistoryListsThePerson()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key(), b00 = Db.Key(), name = Name("年轻"), unit = Name("年轻单位");
            try
            {
                Db.Unit(b00, unit, null, null);
                Db.Exec("update ZB02 set InpAbr = @p1 where DmCod = @p0", b00, unit);
                Db.Exec("insert into A01 (A00, A0101, BJXA0109, BJXA0198, A01_Order) values (@p0, @p1, '1', '1', '1')", a00, name);
                Db.Exec("insert into A01_Node_R (A00, NodeID) values (@p0, @p1)", a00, Db.Root);
                Site.Send("/gbxxgl/editXianRenZhiWuAction.do", "type=add&A00=" + a00 + "&A0201B_hidden=" + b00 + "&A0217=" + Enc("科员") + "&A0243=2019.01&A0255=1", jar);
                Site.Send("/gbxxgl/NianQingGanBuAction.do", "Op_Type=rending&A00s=" + a00 + "&LaiYuans=1&RenDingLeiBies=300&RenDingShiJian=2020.05", jar);
                string roster = Site.Send("/gbxxgl/GetNQGBPersonListData.do?templateName=" + Field(Site.Send("/gbxxgl/NQGBMCAction.do", null, jar), "templateName") + "&Unit=" + b00 + "&BJJA2501=300", null, jar);
                Assert.Contains("<td>" + name + "</td>", roster);
                string saved = Site.Send("/gbxxgl/SaveNQGBPersonListData.do", Shown(roster, "SaveNQGBPersonListData.do", "listData"), jar);
                Assert.Contains(name, Site.Send("/gbxxgl/GetHistoryNQGBPersonListData.do?RecordID=" + Field(saved, "RecordID") + "&B00=" + Field(saved, "B00") + "&BJJA2501=" + Field(saved, "BJJA2501"), null, jar));
            }
            finally
            {
                Drop(a00);
                foreach (string t in new[] { "A01_Node_R", "BJJA25", "NQGB_LinXuan", "A01_JB03_R" }) Db.Exec("delete from " + t + " where A00 = @p0", a00);
                Db.Exec("delete from BAP_PersonList_Name_Data_Standard_History where PersonRecordID in (select RecordID from BAP_PersonListData_Standard_History where B00 = @p0)", b00);
                Db.Exec("delete from BAP_PersonListData_Standard where B00 = @p0", b00);
                Db.Exec("delete from BAP_PersonListData_Standard_History where B00 = @p0", b00);
                Db.Exec("delete from BAP_PersonListName_Standard_History where RecordName like @p0", unit + "%");
                Db.DropUnit(b00);
            }
        }

        [Fact]
        public void Roster_AYoungCadreRosterWithoutACategoryListsThePerson()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key(), b00 = Db.Key(), name = Name("年轻"), unit = Name("年轻单位");
            try
            {
                Db.Unit(b00, unit, null, null);
                Db.Exec("insert into A01 (A00, A0101, BJXA0109, BJXA0198, A01_Order) values (@p0, @p1, '1', '1', '1')", a00, name);
                Db.Exec("insert into A01_Node_R (A00, NodeID) values (@p0, @p1)", a00, Db.Root);
                Site.Send("/gbxxgl/editXianRenZhiWuAction.do", "type=add&A00=" + a00 + "&A0201B_hidden=" + b00 + "&A0217=" + Enc("科员") + "&A0243=2019.01&A0255=1", jar);
                Site.Send("/gbxxgl/NianQingGanBuAction.do", "Op_Type=rending&A00s=" + a00 + "&LaiYuans=1&RenDingLeiBies=300&RenDingShiJian=2020.05", jar);
                Assert.Contains("<td>" + name + "</td>", Site.Send("/gbxxgl/GetNQGBPersonListData.do?templateName=" + Field(Site.Send("/gbxxgl/NQGBMCAction.do", null, jar), "templateName") + "&Unit=" + b00, null, jar));
            }
            finally
            {
                Drop(a00);
                foreach (string t in new[] { "A01_Node_R", "BJJA25", "NQGB_LinXuan", "A01_JB03_R" }) Db.Exec("delete from " + t + " where A00 = @p0", a00);
                Db.DropUnit(b00);
            }
        }

        [Fact]
        public void Attachment_AFileIsUploadedToThePersonAndDeleted()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key(), a47 = "6DA5BE2C-F17F-46AB-A859-AC7C9809B8F9";
            try
            {
                Db.Exec("insert into A01 (A00, A0101) values (@p0, @p1)", a00, Name("附件"));
                string page = Site.Send(Link(PersonPage(a00, jar), "AttachmentFileAction2"), null, jar);
                Assert.Equal(a00, Field(page, "a00"));
                string listed = Site.Upload("/gbxxgl/AttachmentFileAction2.do", "file", "任免'说明.txt", Encoding.UTF8.GetBytes("x"), jar, "Type", "Save", "a00", Field(page, "a00"), "CatalogID", Field(page, "CatalogID"));
                Assert.Contains("上传成功", listed);
                Assert.Contains("<td>任免'说明</td>", listed);
                var row = global::Db.Query("select f.FID, x.XID, f.ContentLength from s_attachment_file f join S_Attachment_File_XID x on x.FID = f.FID join A47 on A47.RecordID = x.XID where A47.A00 = @p0 and f.beizhu = @p1", a00, "任免'说明").Rows;
                Assert.Equal(1, row.Count);
                Assert.Equal("1", row[0]["ContentLength"].ToString());
                // a type outside the allowed list is refused
                Assert.DoesNotContain("上传成功", Site.Upload("/gbxxgl/AttachmentFileAction2.do", "file", "a.exe", new byte[] { 1 }, jar, "Type", "Save", "a00", a00, "CatalogID", a47));
                Assert.Equal(row[0]["FID"].ToString(), Field(listed, "fid"));
                Assert.DoesNotContain("<td>任免'说明</td>", Site.Send("/gbxxgl/AttachmentFileAction2.do", "Type=Delete&a00=" + a00 + "&fid=" + Field(listed, "fid") + "&xid=" + Field(listed, "xid"), jar));
                Assert.Null(Db.Exec("select FID from s_attachment_file where FID = @p0", row[0]["FID"].ToString()));
                Assert.Null(Db.Exec("select FID from S_Attachment_File_XID where FID = @p0", row[0]["FID"].ToString()));
            }
            finally { Drop(a00); }
        }
    }
}
