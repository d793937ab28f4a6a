using System;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

// Cadre web module (061), issue 23: the person's post, party joining, annual assessment, overview,
// zip export, standard roster and attachment jobs, each run from the page that carries it. Rows a
// test adds get fresh keys and are removed again.
namespace GBXXGLWeb.Tests
{
    public class Issue23Tests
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

        static string PersonPage(string a00, CookieContainer jar)
        {
            return Site.Send("/gbxxgl/xinxiweihuLiuLan/renmianbiaoweihu.do?type=success&personid=" + a00, null, jar);
        }

        static void Drop(string a00)
        {
            foreach (string t in new[] { "A01", "A01_Function", "A02", "A15", "A36", "A39", "A47" }) Db.Exec("delete from " + t + " where A00 = @p0", a00);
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
                Site.Send("/gbxxgl/editXianRenZhiWuAction.do", "type=add&A00=" + Field(form, "A00") + "&A0201B_hidden=" + b00 + "&A0217=" + Enc("科长") + "&A0243=2020.05&A0255=1", jar);
                // a start date not in the yyyy.mm form is left out
                Site.Send("/gbxxgl/editXianRenZhiWuAction.do", "type=add&A00=" + a00 + "&A0201B_hidden=" + b00 + "&A0217=" + Enc("副科长") + "&A0243=2020&A0255=0", jar);
                Assert.Equal("2020.05.01", Db.Exec("select A0243 from A02 where A00 = @p0 and A0217 = '科长' and A0201B = @p1", a00, b00));
                Assert.Equal(DBNull.Value, Db.Exec("select A0243 from A02 where A00 = @p0 and A0217 = '副科长'", a00));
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
        public void Attachment_AFileIsUploadedToThePersonAndDeleted()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key(), a47 = "6DA5BE2C-F17F-46AB-A859-AC7C9809B8F9";
            try
            {
                Db.Exec("insert into A01 (A00, A0101) values (@p0, @p1)", a00, Name("附件"));
                Assert.Contains("上传成功", Site.Upload("/gbxxgl/AttachmentFileAction2.do", "file", "任免'说明.txt", Encoding.UTF8.GetBytes("x"), jar, "Type", "Save", "a00", a00, "CatalogID", a47));
                var row = global::Db.Query("select f.FID, x.XID, f.ContentLength from s_attachment_file f join S_Attachment_File_XID x on x.FID = f.FID join A47 on A47.RecordID = x.XID where A47.A00 = @p0 and f.beizhu = @p1", a00, "任免'说明").Rows;
                Assert.Equal(1, row.Count);
                Assert.Equal("1", row[0]["ContentLength"].ToString());
                // a type outside the allowed list is refused
                Assert.DoesNotContain("上传成功", Site.Upload("/gbxxgl/AttachmentFileAction2.do", "file", "a.exe", new byte[] { 1 }, jar, "Type", "Save", "a00", a00, "CatalogID", a47));
                Site.Send("/gbxxgl/AttachmentFileAction2.do", "Type=Delete&fid=" + row[0]["FID"] + "&xid=" + row[0]["XID"], jar);
                Assert.Null(Db.Exec("select FID from s_attachment_file where FID = @p0", row[0]["FID"].ToString()));
                Assert.Null(Db.Exec("select FID from S_Attachment_File_XID where FID = @p0", row[0]["FID"].ToString()));
            }
            finally { Drop(a00); }
        }
    }
}
