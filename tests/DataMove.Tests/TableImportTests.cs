using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Xunit;

namespace DataMove.Tests
{
    /// <summary>The table XML import (信息表导入): upload a zip of table files, pick the tables, import.</summary>
    public class TableImportTests
    {
        static string Id() { return Guid.NewGuid().ToString(); }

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

        /// <summary>The menu's link opens the upload form; a post that carries no file is not taken as an upload.</summary>
        [Fact]
        public void TableImportMenu_OpensTheUploadFormAndAPostWithoutFileUploadsNothing()
        {
            Site site = new Site(2000);
            Assert.Contains("href=\"/datamove/FileUpload.do\"", site.Send("/datamove/Index.do?SystemId=2000", null));
            string form = site.Send("/datamove/FileUpload.do", null);
            Assert.Contains("<input type=\"file\" name=\"file\">", form);
            Assert.DoesNotContain("/datamove/GetFileName.do", form);
            Assert.DoesNotContain("/datamove/GetFileName.do", site.Upload("/datamove/FileUpload.do", "", new byte[0], "moshi", ""));
        }
    }
}
