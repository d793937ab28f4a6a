using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace DataMove.Tests
{
    /// <summary>Table XML import, export/import history, the unit and person pickers, the message retry (issue 27).</summary>
    public class Issue27Tests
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

        static byte[] Zip(string name, string text)
        {
            MemoryStream m = new MemoryStream();
            using (ZipArchive a = new ZipArchive(m, ZipArchiveMode.Create, true))
            using (StreamWriter w = new StreamWriter(a.CreateEntry(name).Open(), new UTF8Encoding(false)))
                w.Write(text);
            return m.ToArray();
        }

        static string Training(string recordId, string a00, string name)
        {
            return "<A11><RecordID>" + recordId + "</RecordID><A00>" + a00 + "</A00><A1101>1</A1101><A1102>1</A1102><A1107>2026-03-02</A1107>"
                + "<A1111>2026-03-06</A1111><A1131>" + name + "</A1131><BJXA1103>40</BJXA1103><BJXA1111>5</BJXA1111></A11>";
        }

        [Fact]
        public void TableImport_WritesTheTrainingsOfKnownPersonsAndCountsUnknownOnes()
        {
            string a00 = Id(), known = Id(), unknown = Id(), course = "培训班" + a00.Substring(0, 8);
            Db.Exec("insert into A01 (A00, A0101) values (@p0, '培训人员')", a00);
            Site site = new Site(2000);
            string folder = "t" + a00.Substring(0, 8);
            Assert.Contains("/datamove/GetFileName.do", site.Upload("/datamove/FileUpload.do", folder + ".zip",
                Zip("A11.xml", "<NewDataSet>" + Training(known, a00, course) + Training(unknown, Id(), course) + "</NewDataSet>"), "moshi", ""));
            string tables = site.Send("/datamove/GetFileName.do", "moshi=");
            Assert.Contains("value=\"A11:培训信息\"", tables);

            string done = site.Send("/datamove/ImportSelectData.do", "moshi=&userid=" + Uri.EscapeDataString("A11:培训信息"));
            Assert.Matches("导入成功</th><td>1<", done);
            Assert.Matches("库中无此人员</th><td>1<", done);
            Assert.Equal(1, Db.Count("select count(*) from A11 where RecordID = @p0 and A00 = @p1 and BJXA1120 = @p0", known, a00));
            Assert.Equal(0, Db.Count("select count(*) from A11 where RecordID = @p0", unknown));
            Db.Exec("delete from A11 where A00 = @p0; delete from A01 where A00 = @p0", a00);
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

        [Fact]
        public void Pickers_ListTheUnitsOfAnOrganisationAndFindACadreByName()
        {
            string d00 = Id(), b00 = Id(), a00 = Id(), name = "选取" + a00.Substring(0, 6);
            ImportTests.Organ(d00, "选取党委");
            ImportTests.Unit(b00, name);
            Db.Exec("update B01 set BJXB0198 = 1 where B00 = @p0; insert into D01_B01_R (RID, D00, B00) values (@p1, @p2, @p0)", b00, Id(), d00);
            Db.Exec("insert into A01 (A00, A0101) values (@p0, @p1); insert into A01_Node_R (A00, NodeID) values (@p0, @p2)", a00, name, Db.Root);
            Site site = new Site(2000);
            string tree = Regex.Match(site.Send("/datamove/ExportDataNavigationData.do", null), "href=\"(/datamove/OrganTreeAction.do[^\"]*)\"").Groups[1].Value;
            Assert.Contains("<td>" + d00 + "</td>", site.Send(tree.Replace("&amp;", "&"), null));
            string units = site.Send("/datamove/DanweiListAction.do", "idsThen=&ids=" + d00);
            Assert.Contains("name=\"B01_ids\" value=\"" + b00 + "\"", units);
            Assert.DoesNotContain("System.Collections", units);
            Assert.DoesNotContain("name=\"B01_ids\"", site.Send("/datamove/DanweiListAction.do", "idsThen=&ids=" + Id()));

            Assert.Contains("<td>" + a00 + "</td><td>" + name + "</td>", site.Send("/datamove/zaldetor/MoveQueryPersonAction.do", "department=&pagesize=20&person=" + Uri.EscapeDataString(name)));
            Site cadre = new Site(1011);
            Assert.Contains("<td>" + a00 + "</td><td>" + name + "</td>", cadre.Send("/gbdatamove/MoveQueryPersonAction.do", "department=&pagesize=20&person=" + Uri.EscapeDataString(name)));
            Assert.DoesNotContain("<td>" + a00, cadre.Send("/gbdatamove/MoveQueryPersonAction.do", "department=&pagesize=20&person=" + Uri.EscapeDataString(name + "无")));
            Db.Exec("delete from A01 where A00 = @p0; delete from A01_Node_R where A00 = @p0", a00);
            ImportTests.Drop(d00, b00);
        }

        [Fact]
        public void MessageRetry_AbandonsOnlyTheMessageRetriedTooOften()
        {
            string msgid = Id(), other = Id(), index = Id();
            Db.Exec("insert into Message_Index_R (MsgID, [Index], State) values (@p0, @p2, 1), (@p1, @p2, 1)", msgid, other, index);
            Site site = new Site(2000);
            string page = site.Send("/datamoveobbevik/ImportMessageDivAction.do", "state=continue&retrycount=4&msgid=" + msgid);
            Assert.Contains("开始执行下条数据", page);
            Assert.Equal(3, Db.Count("select State from Message_Index_R where MsgID = @p0", msgid));
            Assert.Equal(1, Db.Count("select State from Message_Index_R where MsgID = @p0", other));
            site.Send("/datamoveobbevik/ImportMessageDivAction.do", "state=continue&retrycount=4&msgid=" + Uri.EscapeDataString("x' or '1'='1"));
            Assert.Equal(1, Db.Count("select State from Message_Index_R where MsgID = @p0", other));
            Db.Exec("delete from Message_Index_R where [Index] = @p0", index);
        }
    }
}
