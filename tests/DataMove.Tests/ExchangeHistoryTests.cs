using System;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace DataMove.Tests
{
    /// <summary>The export and import records: what each export and import logs, listed until cleared.</summary>
    public class ExchangeHistoryTests
    {
        static string Id() { return Guid.NewGuid().ToString(); }

        /// <summary>The page an iframe of the page shows (the log calls the result pages make).</summary>
        static string Frame(Site site, string page, string action)
        {
            string src = Regex.Match(page, "<iframe src=\"(" + Regex.Escape(action) + "[^\"]*)\"").Groups[1].Value;
            Assert.False(src == "", page);
            int q = src.IndexOf('?');
            if (q < 0) return site.Send(src, null);
            StringBuilder b = new StringBuilder();
            foreach (string pair in src.Substring(q + 1).Split('&'))
            {
                int e = pair.IndexOf('=');
                b.Append(b.Length > 0 ? "&" : "").Append(pair.Substring(0, e)).Append('=').Append(Uri.EscapeDataString(pair.Substring(e + 1)));
            }
            return site.Send(src.Substring(0, q) + "?" + b, null);
        }

        /// <summary>Exports one organisation and opens the log call its result page makes; the zip's path.</summary>
        static string ExportLogged(Site site, string d00)
        {
            string page = site.Send("/datamove/ExportDown.do", "D01_ids=" + d00 + "&B01_ids=&A01_ids=&A_ids=A01&B_ids=B01&D_ids=D01&exportpic=false");
            Assert.Contains("已记入", Frame(site, page, "/datamove/ExportDownLogAction.do"));
            return Site.Value(page, "path");
        }

        [Fact]
        public void ExportHistory_ListsEachExportUntilItIsCleared()
        {
            string d1 = Id(), d2 = Id();
            ImportTests.Organ(d1, "记录党委一");
            ImportTests.Organ(d2, "记录党委二");
            Site site = new Site(2000);
            string zip1 = ExportLogged(site, d1), zip2 = ExportLogged(site, d2);
            string history = site.Send("/datamove/GetExportHistoryAction.do", null);
            Assert.Contains("/modules/datamove/ZipFolder/DataExport/" + zip1 + "\"", history);
            Assert.Contains("/modules/datamove/ZipFolder/DataExport/" + zip2 + "\"", history);

            string rec = Db.Scalar("select RecordId from ExportDataLog where ExportDataZipPath = @p0", zip1).ToString();
            Assert.Contains("已删除", site.Send("/datamove/ClearExportDownLogAction.do", "recIDs=" + rec));
            history = site.Send("/datamove/GetExportHistoryAction.do", null);
            Assert.DoesNotContain(zip1, history);
            Assert.Contains(zip2, history);
            ImportTests.Drop(d1, null);
            ImportTests.Drop(d2, null);
        }

        [Fact]
        public void ImportHistory_ListsAFinishedImportAndARefusedOne()
        {
            string d00 = Id(), b00 = Id();
            ImportTests.Organ(d00, "导入记录党委");
            ImportTests.Unit(b00, "导入记录单位");
            Site site = new Site(2000);
            string folder = ImportTests.PartyPackageUploaded(site, d00, b00);
            string nav = site.Send("/datamove/ImportDataNavigationAction.do?foldername=" + folder, null);
            string first = site.Send("/datamove/ImportDataAction.do", ImportTests.HiddenFields(nav, "/datamove/ImportDataAction.do")
                + "&A01_ids=&A01_ids_Rule=&B01_ids=&D01_ids=&bjxa0112Str=&B01_ids_Rule=" + b00 + "%3E00000000-0000-0000-0000-000000000000&D01_ids_Rule=" + d00 + "%3E00000000-0000-0000-0000-000000000000");
            string last = ImportTests.RunStages(site, first, "/datamove/ImportShowWindow.do");
            int before = Db.Count("select count(*) from ImportDataLog where ImportDesc like '导入人数%'");
            Assert.Contains("已记入", Frame(site, last, "/datamove/ImportDataLogAction.do"));
            string rec = Db.Scalar("select RecordId from ImportDataLog order by ImportDate desc limit 1").ToString();
            Assert.Equal(before + 1, Db.Count("select count(*) from ImportDataLog where ImportDesc like '导入人数%'"));
            Assert.Contains("value=\"" + rec + "\"", site.Send("/datamove/GetImportHistoryAction.do", null));

            string refused = site.Send("/datamove/ImportDataAction.do", "filePath=../../../bin&foldername=x");
            Assert.Contains("导入失败", refused);
            Frame(site, refused, "/datamove/ImportDataLogAction.do");
            Assert.Contains("导入失败", site.Send("/datamove/GetImportHistoryAction.do", null));
            ImportTests.Drop(d00, b00);
        }

        /// <summary>A plain-form export logs the members and organisations it exported (not those the scope page
        /// reckoned last), and the import of that package logs those it took in and records the organisation.</summary>
        [Fact]
        public void ExportAndImportRecords_CountTheMembersAndOrganisationsMoved()
        {
            string d00 = Id(), b00 = Id(), other = Id();
            ImportTests.Organ(d00, "计数党委");
            ImportTests.Unit(b00, "计数单位");
            ImportTests.Organ(other, "计数另一党委");
            string[] members = { ImportTests.PartyMember(d00, "计数甲"), ImportTests.PartyMember(d00, "计数乙"), ImportTests.PartyMember(d00, "计数丙") };
            string otherMember = ImportTests.PartyMember(other, "计数丁");
            Db.Exec("update A01 set BJXA0111 = 'P2' where A00 = @p0", members[2]);
            Site site = new Site(2000);
            site.Send("/datamove/GetDanweiIdByOganIdAction.do", "idsThen=&ids=" + other);
            string page = site.Send("/datamove/ExportDown.do", "D01_ids=" + d00 + "&D01_idsThenBelow=&B01_ids=" + b00 + "&A01_ids=" + string.Join(",", members)
                + "&A_ids=A01&B_ids=B01&D_ids=D01&exportpic=false");
            Frame(site, page, "/datamove/ExportDownLogAction.do");
            Assert.Equal("导出人数3名，其中党员2名、申请入党1名、减员与调出人员0名、流动党员0名,党组织1个",
                Db.Scalar("select ExportDesc from ExportDataLog where ExportDataZipPath = @p0", Site.Value(page, "path")));

            byte[] zip = site.Download("/modules/datamove/ZipFolder/DataExport/" + Site.Value(page, "path"));
            ImportTests.Drop(d00, b00, members);
            string folder = Regex.Match(site.Upload("/datamove/LoadFileAction.do", "countpkg.zip", zip), "foldername=([^\"]+)").Groups[1].Value;
            string nav = site.Send("/datamove/ImportDataNavigationAction.do?foldername=" + folder, null);
            string last = ImportTests.RunStages(site, site.Send("/datamove/ImportDataAction.do", ImportTests.HiddenFields(nav, "/datamove/ImportDataAction.do")
                + "&A01_ids=&A01_ids_Rule=&B01_ids=&D01_ids=&bjxa0112Str=&B01_ids_Rule=" + b00 + "%3E00000000-0000-0000-0000-000000000000&D01_ids_Rule=" + d00 + "%3E00000000-0000-0000-0000-000000000000"),
                "/datamove/ImportShowWindow.do");
            Frame(site, last, "/datamove/ImportDataLogAction.do");
            string rec = Db.Scalar("select RecordId from ImportDataLog order by ImportDate desc limit 1").ToString();
            Assert.Equal("导入人数3名，其中党员2名、申请入党1名、减员与调出人员0名、流动党员0名。党组织1个",
                Db.Scalar("select ImportDesc from ImportDataLog where RecordId = @p0", rec));
            Assert.Equal(1, Db.Count("select count(*) from ImportOrganID where ImportRecordId = @p0 and OrganID = @p1", rec, d00));
            ImportTests.Drop(d00, b00, members);
            ImportTests.Drop(other, null, otherMember);
        }

        /// <summary>A whole export (整体导出) logs the organisations its package holds and their members, not those the
        /// scope page reckoned last.</summary>
        [Fact]
        public void WholeExportRecord_CountsWhatThePackageHolds()
        {
            string d1 = Id(), d2 = Id();
            ImportTests.Organ(d1, "整体导出党委一");
            ImportTests.Organ(d2, "整体导出党委二");
            string[] members = { ImportTests.PartyMember(d1, "整体甲"), ImportTests.PartyMember(d2, "整体乙"), ImportTests.PartyMember(d2, "整体丙") };
            try
            {
                Site site = new Site(2000);
                site.Send("/datamove/GetDanweiIdByOganIdAction.do", "idsThen=&ids=" + d1);
                string page = site.Send("/datamove/ExportDown.do", "D01_ids=&D01_idsThenBelow=&B01_ids=&A01_ids=&A_ids=A01&B_ids=B01&D_ids=D01&exportpic=false&FlagAll=true");
                Frame(site, page, "/datamove/ExportDownLogAction.do");
                string path = Site.Value(page, "path");
                int organs = Regex.Matches(Site.EntryText(site.Download("/modules/datamove/ZipFolder/DataExport/" + path), "D01.xml"), "<D00>").Count;
                string desc = Db.Scalar("select ExportDesc from ExportDataLog where ExportDataZipPath = @p0", path).ToString();
                Assert.EndsWith(",党组织" + organs + "个", desc);
                Assert.True(int.Parse(Regex.Match(desc, "导出人数(\\d+)名").Groups[1].Value) >= 3, desc);
                Assert.Equal(2, Db.Count("select count(*) from ExportOrganID e inner join ExportDataLog l on l.RecordId = e.ExportRecordId"
                    + " where l.ExportDataZipPath = @p0 and e.OrganID in (@p1, @p2)", path, d1, d2));
            }
            finally
            {
                ImportTests.Drop(d1, null, members[0]);
                ImportTests.Drop(d2, null, members[1], members[2]);
            }
        }
    }
}
