using System;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

// Cadre web module (061) on the started site: the trips-abroad count, its per-country list and the list of
// people abroad, counted by the seeded cadre identity; the code lists a trip's country is named from; the
// women, non-party and minority cadre reports; the unit post staffing (query module) with its people count.
// Rows a test adds get fresh keys and are removed again.
namespace GBXXGLWeb.Tests
{
    public class TripsAbroadAndCadreAnalysisTests
    {
        static string Enc(string s) { return Uri.EscapeDataString(s); }

        static string Name(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 6); }

        static void Drop(string a00)
        {
            foreach (string t in new[] { "A01", "A01_Function", "A01_Node_R", "A01_JB03_R", "A02", "A02_Function", "A12" }) Db.Exec("delete from " + t + " where A00 = @p0", a00);
        }

        [Fact]
        public void TripsAbroad_ACadreOfTheSeededIdentityIsCountedPerCountryAndListed()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key(), name = Name("出境"), land = Name("国");
            try
            {
                Db.Exec("insert into A01 (A00, A0101, BJXA0109) values (@p0, @p1, '1')", a00, name);
                Db.Exec("insert into A01_Function (A00, A01_Order) values (@p0, '0000000000-0000000000-0000000001-0000000001')", a00);
                Db.Exec("insert into A01_Node_R (A00, NodeID, pk) values (@p0, @p1, 1)", a00, Db.Root);
                Db.Exec("insert into A12 (A00, A1201, A1237, BJXA1231) values (@p0, @p1, '2022-05-01', '考察'), (@p0, '美国', '2023-06-01', '会议')", a00, land);
                Assert.Contains("<td>01</td><td>市管干部</td>", Site.Send("/gbxxgl/UpDateOfIdentityAction.do", "PersonID=" + a00 + "&ClassId=1&Identity=01", jar));
                string counts = Site.Send("/gbxxgl/GoAbroadAction.do", null, jar);
                Assert.Contains("<td>" + land + "</td><td>1</td>", counts);
                string link = WebUtility.HtmlDecode(Regex.Match(counts, "href=\"(/gbxxgl/GoAbroadAction.do\\?type=1&amp;country=" + land + "[^\"]*)\"").Groups[1].Value);
                string one = Site.Send(link.Replace(land, Enc(land)), null, jar);
                Assert.Contains("<td>" + name + "</td><td>" + land + "</td>", one);
                Assert.DoesNotContain("会议", one);
                string people = Site.Send("/gbxxgl/GoAbroadPersonAction.do", "outTime=2020-01-01&backTime=2030-01-01&country=&pname=" + Enc(name), jar);
                Assert.Contains("<td>" + land + "</td>", people);
                Assert.Contains("<td>美国</td>", people);
                // a country none of the trips names lists nobody
                Assert.DoesNotContain(name, Site.Send("/gbxxgl/GoAbroadPersonAction.do", "outTime=2020-01-01&backTime=2030-01-01&country=" + Enc("无此国") + "&pname=", jar));
                // the places code list the trips are matched with holds the countries
                Assert.Contains("<td>840</td><td>美利坚合众国</td>", Site.Send("/gbxxgl/LoadDicAction.do?code=ZB01", null, jar));
            }
            finally { Drop(a00); }
        }

        [Fact]
        public void AnalysisReports_AWomanHoldingAPostEnteredOnHerPageIsCounted()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key(), b00 = Db.Key();
            try
            {
                Db.Unit(b00, Name("女干部单位"), null, null);
                Db.Exec("insert into A01 (A00, A0101, A0104, A0141, A0117, BJXA0109, BJXA0118) values (@p0, @p1, '2', '13', '03', '1', @p2)", a00, Name("女"), b00);
                Site.Send("/gbxxgl/editXianRenZhiWuAction.do", "type=add&A00=" + a00 + "&A0201B_hidden=" + b00 + "&A0217=" + Enc("局长") + "&A0243=2020.01&A0255=1", jar);
                string guide = Site.Send("/gbxxgl/GgxxglGuideAction.do", null, jar);
                foreach (string report in new[] { "dwgb", "ngb", "ssmz" }) Assert.Contains("/gbxxgl/GBFXReport_nsfgbpbqk_" + report + "Action.do", guide);
                Assert.Matches("<tr><td>" + a00 + "</td><td>" + b00 + "</td>", Site.Send("/gbxxgl/GBFXReport_nsfgbpbqk_ngbAction.do", null, jar));
                Assert.Contains("<td>" + a00 + "</td>", Site.Send("/gbxxgl/GBFXReport_nsfgbpbqk_dwgbAction.do", null, jar));
                Assert.Contains("<td>" + a00 + "</td>", Site.Send("/gbxxgl/GBFXReport_nsfgbpbqk_ssmzAction.do", null, jar));
            }
            finally { Drop(a00); Db.DropUnit(b00); }
        }

        [Fact]
        public void PostStaffing_CountsThePeopleInEachApprovedPost_AndAsksForAPost()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key(), b00 = Db.Key(), top = Db.Key(), post = "T" + a00.Substring(0, 6);
            try
            {
                Db.Unit(top, Name("配备上级"), null, null);
                Db.Unit(b00, Name("配备单位"), top, null);
                Db.Exec("insert into ZB08 (DmCod, DmCpt) values (@p0, @p1)", post, Name("职务"));
                Db.Exec("insert into B09 (B00, B0901B, B0911) values (@p0, @p1, 2)", b00, post);
                Db.Exec("insert into A01 (A00, A0101, BJXA0109) values (@p0, @p1, '1')", a00, Name("配备"));
                Db.Exec("insert into A02 (RecordID, A00, A0201B, A0215B, A0255) values (@p0, @p1, @p2, @p3, '1')", Db.Key(), a00, b00, post);
                Assert.Contains("/query/DWPeiZhiAction.do?dw=" + b00, Site.Send("/query/ListDWAction.do?treetype=2&nodetype=DW&dwid=" + top, null, jar));
                string page = Site.Send("/query/DWPeiZhiAction.do?dw=" + b00, null, jar);
                Assert.Contains("<td>2</td><td>1</td>", page);
                Assert.Contains("/query/DWPeiZhiAction.do?dw=" + b00 + "&amp;isfancha=1&amp;zhiwu=" + post, page);
                string people = Site.Send("/query/DWPeiZhiAction.do?dw=" + b00 + "&isfancha=1&zhiwu=" + post, null, jar);
                Assert.Contains("/query/GetSqlstrAction.do", people);
                string listed = Site.Send("/query/GetSqlstrAction.do", "sqlid=" + Regex.Match(people, "name=\"sqlid\" value=\"([^\"]+)\"").Groups[1].Value + "&displaytempid=0a0e0002-0000-4000-8000-000000000001&forward=success", jar);
                Assert.Contains("a02.a0201b='" + b00 + "'", WebUtility.HtmlDecode(listed));
                Assert.Contains("职务不能为空", Site.Send("/query/DWPeiZhiAction.do?dw=" + b00 + "&isfancha=1&zhiwu=", null, jar));
            }
            finally
            {
                Drop(a00);
                Db.Exec("delete from B09 where B00 = @p0", b00);
                Db.Exec("delete from ZB08 where DmCod = @p0", post);
                Db.DropUnit(b00);
                Db.DropUnit(top);
            }
        }
    }
}
