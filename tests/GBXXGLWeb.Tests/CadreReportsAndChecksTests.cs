using System;
using System.Net;
using Xunit;

// Cadre web module (061) on the started site: the statistics reports' person functions, the data checks'
// recheck and the appointment-form import's answer. Rows a test adds get fresh keys and are removed again.
namespace GBXXGLWeb.Tests
{
    public class CadreReportsAndChecksTests
    {
        const string StaffingUnit = "A795FBD9-267F-4315-9D17-A4DA2BD9846C";   // the unit GBFXReport_bzjgqktjbAction reports on

        static string Name(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 6); }

        static void Drop(string a00)
        {
            foreach (string t in new[] { "A01", "A01_Function", "A02", "BJJA16" }) Db.Exec("delete from " + t + " where A00 = @p0", a00);
        }

        [Fact]
        public void Reports_OnlyAPostMarkedZeroCountsInTheStaffingReport()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key(), post = Name("职务");
            try
            {
                Db.Exec("insert into A01 (A00, A0101, BJXA0109) values (@p0, @p1, '1')", a00, Name("编制"));
                Db.Exec("insert into A01_Function (A00) values (@p0)", a00);
                Db.Exec("insert into A02 (RecordID, A00, A0201B, A0255, BJXA0204, A0219) values (@p0, @p1, @p2, '1', '0', @p3)", Db.Key(), a00, StaffingUnit, post);
                Assert.Contains(post, Site.Send("/gbxxgl/GBFXReport_bzjgqktjbAction.do", null, jar));
                Db.Exec("update A02 set BJXA0204 = '1' where A00 = @p0", a00);
                Assert.DoesNotContain(post, Site.Send("/gbxxgl/GBFXReport_bzjgqktjbAction.do", null, jar));
            }
            finally { Drop(a00); }
        }

        [Fact]
        public void Reports_TheLeadersRankIsTheRankOfTheirPostInTheirUnit()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key(), b00 = Db.Key(), unit = Name("单位"), post = Name("职务");
            try
            {
                Db.Exec("insert into B01 (B00, B0101, B0127) values (@p0, @p1, '0121')", b00, unit);
                Db.Exec("insert into A01 (A00, A0101, BJXA0109, BJXA0118) values (@p0, @p1, '1', @p2)", a00, Name("班子"), b00);
                Db.Exec("insert into A02 (RecordID, A00, A0201B, A0255, BJXA0204, A0219, A0221) values (@p0, @p1, @p2, '1', '0', @p3, '0131')", Db.Key(), a00, b00, post);
                Assert.Contains("<tr><td>" + a00 + "</td><td>" + unit + " " + post + "</td><td></td><td>0131</td>",
                    Site.Send("/gbxxgl/GBFXReport_ldbznljgqktjbAction.do", null, jar));
            }
            finally { Drop(a00); Db.Exec("delete from B01 where B00 = @p0", b00); }
        }

        [Fact]
        public void Reports_YearsInTheCityCommitteeCountFromItsFirstResumeLine()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key(), name = Name("组工");
            try
            {
                Db.Exec("insert into A01 (A00, A0101, BJXA0109) values (@p0, @p1, '1')", a00, name);
                Db.Exec("insert into A01_Function (A00) values (@p0)", a00);
                Db.Exec("insert into BJJA16 (A00, BJJA1601, BJJA1603) values (@p0, '2000-01-01', '某县县委'), (@p0, '2008-05-01', '市委组织部干部处'), (@p0, '2015-03-01', '市委办公厅')", a00);
                Assert.Contains("<td>2008.05</td>", Site.Send("/gbxxgl/GBFXReport_zswzzbgzm5nlistAction.do", null, jar).Split(new[] { "<td>" + name + "</td>" }, StringSplitOptions.None)[1].Split(new[] { "</tr>" }, StringSplitOptions.None)[0]);
            }
            finally { Drop(a00); }
        }

        [Fact]
        public void Positions_ASavedTwoPostConfigurationIsCalculated()
        {
            CookieContainer jar = Site.LogOn();
            string b00 = Db.Key();
            try
            {
                Db.Exec("insert into B01 (B00, B0101) values (@p0, @p1)", b00, Name("配置"));
                Site.Send("/gbxxgl/configPositionsMainAction.do", "type=save_configrationcontent&B00=" + b00 + "&json="
                    + Uri.EscapeDataString("[{\"Cpt\":\"局长\",\"Cod\":\"" + Name("J") + "\"},{\"Cpt\":\"副局长\",\"Cod\":\"" + Name("F") + "\"}]"), jar);
                object rec = Db.Exec("select recordid from B09_PeiZhi where B00 = @p0", b00);
                Assert.NotNull(rec);
                Assert.Contains("<p> " + b00 + " SJ ", Site.Send("/gbxxgl/configPositionsMainAction.do?type=data_calculateperson&B00=" + b00 + "&recordid=" + rec, null, jar));
            }
            finally { Db.Exec("delete from B09_PeiZhi where B00 = @p0", b00); Db.Exec("delete from B01 where B00 = @p0", b00); }
        }

        [Fact]
        public void Checks_ARecheckRecordsTheErrorAsPassedInTheNode()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key(), rec = Db.Key();
            try
            {
                Site.Send("/gbxxgl/reCheckAction.do?personid=" + a00 + "&errId=" + rec, null, jar);
                Assert.Equal("1", Db.Exec("select IsPass from BAP_DataCheck_List_R where A00 = @p0 and ErrRecordID = @p1", a00, rec).ToString());
                Assert.Equal(Db.Root, Db.Exec("select NodeID from BAP_DataCheck_List_R where A00 = @p0", a00).ToString());
            }
            finally { Db.Exec("delete from BAP_DataCheck_List_R where A00 = @p0", a00); }
        }

        [Fact]
        public void Import_AFormPersonIsImportedOnceThenReportedAsThere()
        {
            CookieContainer jar = Site.LogOn();
            Site.Send("/gbxxgl/GgxxglGuideAction.do", null, jar);   // enters the cadre system, whose log folder the import writes to
            string name = Name("导入");
            string form = "Index=1&rycount=1&A0101=" + Uri.EscapeDataString(name) + "&fileInfo=" + Uri.EscapeDataString("^" + name + "^,^男^,^1979.10^~^x^")
                + "&AlertMessage=&NotImport=&logFileName=&ryrzzt=1&rygbsf=&rygbcs=";
            try
            {
                Assert.Contains("<span id=\"imported\">" + name + "</span>", Site.Send("/gbxxgl/ImportRMPersonAction.do", form, jar));
                Assert.Contains("<span id=\"notimported\">" + name + "</span>", Site.Send("/gbxxgl/ImportRMPersonAction.do", form, jar));
            }
            finally
            {
                object a00 = Db.Exec("select A00 from A01 where A0101 = @p0", name);
                if (a00 != null) foreach (string t in new[] { "A01", "A01_Node_R", "A01_Function", "BAP_OP_LOG" }) Db.Exec("delete from " + t + " where " + (t == "BAP_OP_LOG" ? "OP_PK_VALUE" : "A00") + " = @p0", a00.ToString());
            }
        }

        [Fact]
        public void Positions_AThreePostConfigurationIsAddedBesideTheOthersAndShownAgain()
        {
            CookieContainer jar = Site.LogOn();
            string b00 = Db.Key(), k = Guid.NewGuid().ToString("N").Substring(0, 3).ToUpper();
            string[] posts = { "X" + k, "Y" + k, "Z" + k };
            try
            {
                Db.Exec("insert into B01 (B00, B0101) values (@p0, @p1)", b00, Name("配置"));
                foreach (string p in posts) Db.Exec("insert into ZB08 (DmCod, DmCpt) values (@p0, @p1)", p, Name("职务"));
                Site.Send("/gbxxgl/configPositionsMainAction.do", "type=save_configrationcontent&B00=" + b00 + "&json="
                    + Uri.EscapeDataString("[{\"Cpt\":\"局长\",\"Cod\":\"" + Name("J") + "\"},{\"Cpt\":\"副局长\",\"Cod\":\"" + Name("F") + "\"}]"), jar);
                string page = Site.Send("/gbxxgl/configPositionsMainAction.do", "type=save_configrationcontent&B00=" + b00 + "&json="
                    + Uri.EscapeDataString("[{\"Cpt\":\"书记\",\"Cod\":\"" + posts[0] + "\"},{\"Cpt\":\"主任\",\"Cod\":\"" + posts[1] + "\"},{\"Cpt\":\"副主任\",\"Cod\":\"" + posts[2] + "\"}]"), jar);
                Assert.Equal(2L, Convert.ToInt64(Db.Exec("select count(*) from B09_PeiZhi where B00 = @p0", b00)));
                string content = page.Substring(page.IndexOf("id=\"content\""));
                foreach (string p in posts) Assert.Contains("<td>" + p + "</td>", content);
            }
            finally
            {
                Db.Exec("delete from B09_PeiZhi where B00 = @p0", b00);
                Db.Exec("delete from B01 where B00 = @p0", b00);
                foreach (string p in posts) Db.Exec("delete from ZB08 where DmCod = @p0", p);
            }
        }
    }
}
