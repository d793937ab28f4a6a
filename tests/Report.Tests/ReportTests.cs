using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using SolraDex.Report.Data;
using SolraDex.Report.Web.Controller;
using Xunit;

namespace Report.Tests
{
    /// <summary>The report module's jobs over HTTP, one per job group, on two test persons.</summary>
    public class ReportTests
    {
        const string P1 = "eeeeeeee-0000-4000-8000-000000000001", P2 = "eeeeeeee-0000-4000-8000-000000000002";
        const string Unit = "eeeeeeee-0000-4000-8000-0000000000b1";
        // A display template of name and sex (the columns the roster templates take) of the persons their A01_Order marks, in that order.
        const string RosterDisplay = "eeeeeeee-0000-4000-8000-0000000000d1";

        public ReportTests()
        {
            Db.Exec("DELETE FROM A01 WHERE A00 IN (@p0, @p1)", P1, P2);
            Db.Exec("INSERT INTO A01 (A00, A0101, A0104, A01_Order, BJXA0116, A0184) VALUES (@p0, '报表甲', '1', 990001, @p2, '110101199001010011'), (@p1, '报表乙', '2', 990002, @p2, '')", P1, P2, Unit);
        }

        /// <summary>The sqlid that the roster form of a query result page hands over: the seeded persons-by-name query shown in that display template.</summary>
        static string RosterSqlid()
        {
            Db.Exec("DELETE FROM BAP_QUERY_DISPLAY_TEMPLATE WHERE DisplayTemplateID = @p0", RosterDisplay);
            Db.Exec("INSERT INTO BAP_QUERY_DISPLAY_TEMPLATE (DisplayTemplateID, DisplayTemplateName, SqlSelect, SqlJoin, SqlWhere, SqlOrderBy, GroupId, KeyCount, MainTable) VALUES (@p0, '报表名册', 'select A01.A0101 as 姓名, A01.A0104 as 性别 from A01', '', 'A01.A01_Order >= 990001', 'order by A01.A01_Order', 'A', 0, 'A01')", RosterDisplay);
            try
            {
                string page = Site.Send("/query/GetSqlstrAction.do?forward=success&tempid=0a0e0001-0000-4000-8000-000000000001&displaytempid=" + RosterDisplay + "&para=0a0e0003-0000-4000-8000-000000000001=" + Site.Enc("报表"));
                Match m = Regex.Match(page, "<form method=\"post\" action=\"/report/SQLtoMCAction.do\"><input type=\"hidden\" name=\"sqlid\" value=\"([^\"]+)\"");
                Assert.True(m.Success, page);
                return m.Groups[1].Value;
            }
            finally { Db.Exec("DELETE FROM BAP_QUERY_DISPLAY_TEMPLATE WHERE DisplayTemplateID = @p0", RosterDisplay); }
        }

        internal static string Link(string page, string ext)
        {
            Match m = Regex.Match(page, "href=\"(/modules/report/doc/temp/[^\"]+" + Regex.Escape(ext) + ")\"");
            Assert.True(m.Success, page);
            return m.Groups[1].Value;
        }

        internal static string Cells(string path)
        {
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, Site.Bytes(path));
            Aspose.Cells.Workbook wb = new Aspose.Cells.Workbook();
            wb.Open(file);
            string text = "";
            foreach (Aspose.Cells.Worksheet ws in wb.Worksheets)
                for (int r = 0; r <= ws.Cells.MaxDataRow; r++)
                    for (int c = 0; c <= ws.Cells.MaxDataColumn; c++) text += ws.Cells[r, c].StringValue + "|";
            return text;
        }

        internal static string WordText(byte[] docx)
        {
            using (ZipArchive z = new ZipArchive(new MemoryStream(docx)))
            using (StreamReader r = new StreamReader(z.GetEntry("word/document.xml").Open()))
                return Regex.Replace(Regex.Replace(r.ReadToEnd(), "<[^>]+>", ""), @"\s+", "");
        }

        [Fact]
        public void MainPageLeadsToTheReportJobs()
        {
            Assert.Contains("/report/HomeAction.do", Site.Send("/user/GetUserUrlAction.do"));
            Assert.Contains("action=\"/report/SQLtoMCAction.do\"", Site.Send("/report/HomeAction.do"));
        }

        [Fact]
        public void YearReportSubmitSetsTheUnitState()
        {
            Db.Exec("DELETE FROM RptUnitSubmitY05 WHERE Uid = @p0", "rt-unit");
            string q = "gid=1&tid=7&uid=rt-unit&yidType=Y";
            Assert.Contains("录入", Site.Send("/report/ShowCellDocAction.do?unitType=2&" + q));
            Assert.Equal("0", Site.Send("/report/GetStateAction.do?" + q));
            Site.Send("/report/DealSubmitAction.do?type=2&" + q);
            Assert.Equal("3", Site.Send("/report/GetStateAction.do?" + q));
        }

        [Fact]
        public void BackupListAndNameCheck()
        {
            Db.Exec("DELETE FROM Rap_DBbackup WHERE fileName = 'rt-backup'");
            Db.Exec("INSERT INTO Rap_DBbackup (descript, backTime, Name, fileName, dbName) VALUES ('报表测试', '2024', 'admin', 'rt-backup', @p0)",
                "enterprise");
            Assert.Contains("rt-backup", Site.Send("/report/ShowBackUpAction.do"));
            Assert.Equal("true", Site.Send("/report/BackUpFileNameAction.do?fileName=rt-backup"));
            Assert.Equal("false", Site.Send("/report/BackUpFileNameAction.do?fileName=rt-other"));
        }

        [Fact]
        public void SqlRosterFillsTheOutputSheet()
        {
            string page = Site.Send("/report/SQLtoMCAction.do", "template=PersonList&year=2024&sqlid=" + RosterSqlid());
            string cells = Cells(Link(page, ".xls"));
            Assert.Contains("2024年干部名册", cells);
            Assert.Contains("1|报表甲|1|", cells);
            Assert.Contains("2|报表乙|2|", cells);
        }

        [Fact]
        public void RosterTemplateGetsCountOrderAndColumns()
        {
            string page = Site.Send("/report/GBRMSQLtoMCAction.do", "template=PersonList&sqlid=" + RosterSqlid());
            string cells = Cells(Link(page, ".xls"));
            Assert.Contains("干部名册（共 2 人）", cells);
            Assert.Contains("|1|报表甲|1|", cells);
            Assert.DoesNotContain("$order", cells);
        }

        [Fact]
        public void RosterTemplateOfAnOrganisationIdWithAnApostrophe()
        {
            Db.Exec("UPDATE A01 SET BJXA0112 = @p0 WHERE A00 = @p1", "O'Brien", P1);
            string cells = Cells(Link(Site.Send("/report/GBRMSQLtoMCAction.do", "template=Dyxxhzb&organid=" + Site.Enc("O'Brien")), ".xls"));
            // Dyxxhzb's column row takes this roster only the sex column: 报表甲 (男), not 报表乙 (女)
            Assert.Contains("|男|", cells);
            Assert.DoesNotContain("女", cells);
        }

        [Fact]
        public void FormattedRosterNumbersTheRowsFromTheTemplatesOrderRow()
        {
            // sr's order row is its fourth row (index 3)
            string page = Site.Send("/report/GBRMSQLtoFormatMCAction.do", "template=sr&RowIndex=3&sqlid=" + RosterSqlid());
            string cells = Cells(Link(page, ".xls"));
            Assert.Contains("|1|报表甲|1|", cells);
            Assert.Contains("|2|报表乙|2|", cells);
            Assert.DoesNotContain("$order", cells);
        }

        [Fact]
        public void MultiTemplateRosterOfAnOrganisationIdWithAnApostrophe()
        {
            // Dyxxhzb's binding writes organid inside quotes; the value comes as a cookie, as 019 refuses a quote in this page's form
            Db.Exec("UPDATE A01 SET BJXA0112 = @p0 WHERE A00 = @p1", "O'Brien", P1);
            CookieContainer jar = Site.LogOn();
            jar.Add(new Uri(Site.Url), new Cookie("organid", "O'Brien"));
            string cells = Cells(Link(Site.Send("/report/MoreTemplateToOneExcelMoreSheetToMCAction.do", "template=Dyxxhzb", jar), ".xls"));
            Assert.Contains("|男|", cells);
            Assert.DoesNotContain("女", cells);
        }

        [Fact]
        public void UnitRosterOfAUnitWithoutPeopleIsWritten()
        {
            Link(Site.Send("/report/UnitFormateMCAction.do", "template=PersonList&Units=rt-empty-unit"), ".xls");
        }

        [Fact]
        public void UnitRosterListsThePersonsOfTheUsersNode()
        {
            // the roster is limited to the logged-in user's people (here: those of the admin's node)
            Db.Exec("INSERT INTO A01_Node_R (A00, NodeID) VALUES (@p0, @p1)", P1, Db.Root);
            Db.Exec("UPDATE A01 SET BJXA0198 = '1' WHERE A00 IN (@p0, @p1)", P1, P2);
            Db.Exec("INSERT INTO A01_JB03_R (A00, Dmcod) VALUES (@p0, 'rt'), (@p1, 'rt')", P1, P2);
            try
            {
                string page = Site.Send("/report/UnitFormateMCAction_HBGB.do", "template=UnitPersonList&clicknode=&mctreetype=2&GuiKou=&gbjb03=rt&isMShow=0");
                string cells = Cells(Link(page, ".xls"));
                Assert.Contains("报表甲", cells);
                Assert.DoesNotContain("报表乙", cells);
            }
            finally { Db.Exec("DELETE FROM A01_Node_R WHERE A00 = @p0; DELETE FROM A01_JB03_R WHERE A00 IN (@p0, @p1)", P1, P2); }
        }

        [Fact]
        public void RosterByPersonsListsOnlyThem()
        {
            string page = Site.Send("/report/MingCeShuChuAction.do", "template=PersonList&persons=" + P2);
            string cells = Cells(Link(page, ".xls"));
            Assert.Contains("报表乙", cells);
            Assert.DoesNotContain("报表甲", cells);
        }

        [Fact]
        public void RosterSqlBuilderReadsTemplateSettings()
        {
            out_SQLInfo own = MingCeData.CreateSQL("PersonList");
            Assert.StartsWith("select A01.A0101", own.strSQL);
            Assert.Equal(2, own.OutputColumns);
            // without its own .xls.data.xml a template is looked up in doc/templates.xml
            Assert.Equal("12,20,10,10,10,10,10,10,10,10", MingCeData.CreateSQL("UnitMC").ColumnsWidth);
            Assert.Equal("", MingCeData.CreateSQL("NoSuchTemplate").strSQL);
        }

        [Fact]
        public void SqlDownloadSendsTheRows()
        {
            // the seeded query template (persons by name) with its display template; its result page links the download
            string page = Site.Send("/query/GetSqlstrAction.do?forward=success&tempid=0a0e0001-0000-4000-8000-000000000001&displaytempid=0a0e0002-0000-4000-8000-000000000001&para=0a0e0003-0000-4000-8000-000000000001=" + Site.Enc("报表"));
            string link = Regex.Match(page, "href=\"(/report/SQLtoDownLoadAction.do[^\"]*)\"").Groups[1].Value.Replace("&amp;", "&");
            byte[] xls = Site.Bytes(link);
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, xls);
            Aspose.Cells.Workbook wb = new Aspose.Cells.Workbook();
            wb.Open(file);
            Aspose.Cells.Cells cells = wb.Worksheets[0].Cells;
            Assert.Equal("姓 名", cells[0, 0].StringValue);   // the key column A00 is left out
            string[] names = Enumerable.Range(1, cells.MaxDataRow).Select(r => cells[r, 0].StringValue).ToArray();
            Assert.Contains("报表甲", names);
            Assert.Contains("报表乙", names);
        }

        [Fact]
        public void StandardPersonListInWordNamesThePersons()
        {
            string page = Site.Send("/report/ExportStandardPersonListInWordByA00.do", "A00s=" + P1 + "," + P2);
            string text = WordText(Site.Bytes(Link(page, ".doc")));
            Assert.Contains("报表甲等2名同志_标准名册", page);
            Assert.Contains("报表乙", text);
        }

        [Fact]
        public void WordReportFillsMergeFieldsFromTheBinding()
        {
            string page = Site.Send("/report/ViewWordReportAction.do?template=PersonInfo&isMulti=false&multiField=id&Ismerged=1&hasPhoto=0&id=" + P2);
            Assert.Contains("姓名：报表乙", WordText(Site.Bytes(Link(page, ".doc"))));
        }

        [Fact]
        public void WordReportOfAnIdWithAnApostropheIsWritten()
        {
            // the site's quote check refuses an apostrophe in the query; the action reads the id from the cookies as well
            CookieContainer jar = Site.LogOn();
            jar.Add(new Uri(Site.Url), new Cookie("id", "O'Brien"));
            Assert.Contains("<title>Word 文件</title>", Site.Send("/report/ViewWordReportAction.do?template=PersonInfo&isMulti=false&multiField=id&Ismerged=1&hasPhoto=0", null, jar));
        }

        [Fact]
        public void StoredDocumentBookmarksComeBackAsXml()
        {
            Db.Exec("DELETE FROM s_System_Files WHERE FileName = 'rt-doc'");
            Db.Exec("DELETE FROM s_Output_Bookmarks WHERE TmpName = 'rt-doc'");
            Db.Exec("INSERT INTO s_System_Files (FileName, FileData) VALUES ('rt-doc', @p0)", new byte[] { 1, 2, 3 });
            Db.Exec("INSERT INTO s_Output_Bookmarks VALUES ('rt-doc', 'rt-name', 'x￡A01.A0101￡￡￡￡￡￡0￡0￡')");
            Assert.Contains("/modules/report/doc/rt-doc.doc", Site.Send("/report/ViewWordAction.do?filename=rt-doc&ObjectID=" + P1));
            Assert.Contains("<BindInfo FieldName=\"rt-name\">报表甲", Site.Send("/report/GetXmlAction.do"));
        }

        [Fact]
        public void StoredDocumentBookmarkOverTwoTablesComesBackAsXml()
        {
            Db.Exec("DELETE FROM s_System_Files WHERE FileName = 'rt-doc'");
            Db.Exec("DELETE FROM s_Output_Bookmarks WHERE TmpName = 'rt-doc'");
            Db.Exec("DELETE FROM BJJA31 WHERE A00 = @p0", P1);
            Db.Exec("DELETE FROM BJGZ02 WHERE A00 = @p0", P1);
            Db.Exec("INSERT INTO s_System_Files (FileName, FileData) VALUES ('rt-doc', @p0)", new byte[] { 1, 2, 3 });
            // a multi-value bookmark over two tables whose names don't start with A: each is joined to A01
            Db.Exec("INSERT INTO s_Output_Bookmarks VALUES ('rt-doc', 'rt-multi', 'x￡￡0￡￡￡￡ЖBJJA31.A00￡￡-￡ЖBJGZ02.BatchID￡￡;￡')");
            Db.Exec("INSERT INTO BJGZ02 (A00, BatchID, Status) VALUES (@p0, 'rt-batch2', 0)", P1);
            Site.Send("/report/ViewWordAction.do?filename=rt-doc&ObjectID=" + P1);
            Assert.Contains("<BindInfo FieldName=\"rt-multi\">-rt-batch2;</BindInfo>", Site.Send("/report/GetXmlAction.do"));
        }

        [Fact]
        public void DutySortMovesADutyDown()
        {
            Db.Exec("DELETE FROM A02 WHERE A00 = @p0", P1);
            Db.Exec("INSERT INTO A02 (RecordID, A00, A0201B, A0223, A0255) VALUES ('eeeeeeee-0000-4000-8000-0000000000a1', @p0, @p1, 0, '1'), ('eeeeeeee-0000-4000-8000-0000000000a2', @p0, @p1, 1, '1')", P1, Unit);
            Site.Send("/report/UpDateSortResultAction.do", "PersonName=x&Orient=Down&PersonID=" + P1 + "&RecordID=eeeeeeee-0000-4000-8000-0000000000a1");
            Assert.Equal("1", Db.Scalar("SELECT A0223 FROM A02 WHERE RecordID = 'eeeeeeee-0000-4000-8000-0000000000a1'").ToString());
            Assert.Equal("0", Db.Scalar("SELECT A0223 FROM A02 WHERE RecordID = 'eeeeeeee-0000-4000-8000-0000000000a2'").ToString());
        }

        [Fact]
        public void DutySortMovesTwoAdjacentDutiesUpTogether()
        {
            const string R = "eeeeeeee-0000-4000-8000-0000000000a";
            Db.Exec("DELETE FROM A02 WHERE A00 = @p0", P1);
            Db.Exec("INSERT INTO A02 (RecordID, A00, A0201B, A0223, A0255) VALUES (@p2, @p0, @p1, 0, '1'), (@p3, @p0, @p1, 1, '1'), (@p4, @p0, @p1, 2, '1')", P1, Unit, R + "1", R + "2", R + "3");
            Site.Send("/report/UpDateSortResultAction.do", "PersonName=x&Orient=Up&PersonID=" + P1 + "&RecordID=" + R + "2|" + R + "3");
            Assert.Equal("0", Db.Scalar("SELECT A0223 FROM A02 WHERE RecordID = @p0", R + "2").ToString());
            Assert.Equal("1", Db.Scalar("SELECT A0223 FROM A02 WHERE RecordID = @p0", R + "3").ToString());
            Assert.Equal("2", Db.Scalar("SELECT A0223 FROM A02 WHERE RecordID = @p0", R + "1").ToString());
        }

        [Fact]
        public void IdentitiesAreStoredWithTheClass()
        {
            Db.Exec("DELETE FROM A01_JB03_R WHERE A00 = @p0", P1);
            Site.Send("/report/UpDateOfIdentityAction.do", "ClassId=rt-class&Identity=rt-a,rt-b&PersonID=" + P1);
            Assert.Equal("2", Db.Scalar("SELECT COUNT(*) FROM A01_JB03_R WHERE A00 = @p0", P1).ToString());
            Assert.Equal("rt-class", Db.Scalar("SELECT BJXA0109 FROM A01 WHERE A00 = @p0", P1));
        }

        [Fact]
        public void WorkReportIsWrittenAndStoredForTheBatch()
        {
            Db.Exec("DELETE FROM BJGZ01 WHERE BatchID = 'rt-batch'");
            Db.Exec("INSERT INTO BJGZ01 (BatchID) VALUES ('rt-batch')");
            string page = Site.Send("/report/showGBGZReportAction.do?handlerType=Word&promType=1&batchID=rt-batch&id=" + P1);
            string file = Link(page, ".doc").Substring("/modules/report/doc/temp/".Length);
            Assert.Contains("保存成功", Site.Send("/report/SaveWordAction.do", "A00=&batchID=rt-batch&fileName=" + Site.Enc(file)));
            Assert.Contains("姓名：报表甲", WordText((byte[])Db.Scalar("SELECT UploadFile FROM BJGZ01 WHERE BatchID = 'rt-batch'")));
        }

        [Fact]
        public void ApprovalAfterAnEnterpriseWordReportStillWrites()
        {
            // the enterprise generator empties 067's shared connection string; later writes must still reach the database
            Site.Send("/report/ViewWordReportActionForQY.do?template=PersonInfo&isMulti=false&multiField=id&Ismerged=1&hasPhoto=0&id=" + P1);
            Db.Exec("DELETE FROM BJGZ02 WHERE BatchID = 'rt-batch'");
            Db.Exec("INSERT INTO BJGZ02 (A00, BatchID, Status) VALUES (@p0, 'rt-batch', 0)", P1);
            Assert.Contains("通过审核", Site.Send("/report/approveReportAction.do", "type=GW&approve=true&promType=1&batchID=rt-batch&idea=ok&id=" + P1));
            Assert.Equal("1", Db.Scalar("SELECT Status FROM BJGZ02 WHERE BatchID = 'rt-batch'").ToString());
        }

        [Fact]
        public void ExcelReportStopsAtTheMissingLicence()
        {
            Assert.Contains("License file not found", Site.Send("/report/ExcelReportAction.do?template=PersonReport"));
        }

        [Fact]
        public void HtmlResumeShowsThePerson()
        {
            Assert.Contains("姓名 报表乙", Site.Send("/report/ViewHtmlAction.do?template=Resume&A00=" + P2));
        }
    }
}
