using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Report.Tests
{
    /// <summary>The report module's backups, stat error exports, rosters, forms and Word documents, each through its page.</summary>
    public class BackupsRostersFormsAndDocumentsTests
    {
        const string A1 = "eeeeeeee-0000-4000-8000-00000000a0a1", A2 = "eeeeeeee-0000-4000-8000-00000000a0a2";
        const string U1 = "eeeeeeee-0000-4000-8000-00000000a0b1", U2 = "eeeeeeee-0000-4000-8000-00000000a0b2";

        public BackupsRostersFormsAndDocumentsTests()
        {
            Db.Exec("DELETE FROM A01 WHERE A00 IN (@p0, @p1)", A1, A2);
            Db.Exec("INSERT INTO A01 (A00, A0101, A0104, A0184, P0121) VALUES (@p0, '报表人甲', '1', '110101199202020026', @p2), (@p1, '报表人乙', '2', '110101199303030037', @p2)", A1, A2, U1);
            Db.Exec("DELETE FROM B01 WHERE B00 IN (@p0, @p1)", U1, U2);
            Db.Exec("INSERT INTO B01 (B00, B0101, B0104, B01_Order, BJJXB0101) VALUES (@p0, '报表单位', '报表单位', 1, 'rpt-gk'), (@p1, '报表政府', '报表政府', 2, '')", U1, U2);
            Db.Exec("DELETE FROM ZB02 WHERE DmCod = @p0", U1);
            Db.Exec("INSERT INTO ZB02 (DmCod, DmCpt, DmAbr1, InpFrq) VALUES (@p0, '报表单位', '报表单位', 1)", U1);
        }

        static string Bak(string name) { return "/tmp/enterprise_" + name + ".bak"; }

        // RestoreAction is left out: its KillProcesses ends every session on the database (the site's and other
        // programs'), and the stand-in then drops and reloads all tables.
        [Fact]
        public void BackupIsWrittenAndDeleted()
        {
            Db.Exec("DELETE FROM Rap_DBbackup WHERE fileName = 'rptbackup'");
            Site.Send("/report/BackUpAddAction.do", "Descript=rptbackup&BackTime=2026&Name=admin&fileName=rptbackup");
            string a = Db.Scalar("SELECT MAX(Backid) FROM Rap_DBbackup WHERE fileName = 'rptbackup'") + "";
            try
            {
                Assert.True(File.Exists(Bak("rptbackup")));
                Assert.Equal("enterprise", Db.Scalar("SELECT dbName FROM Rap_DBbackup WHERE Backid = @p0", a) + "");
                Site.Send("/report/BackUpDeleteAction.do", "DelList=x," + a);   // a number-less id is skipped
                Assert.False(File.Exists(Bak("rptbackup")));
                Assert.Equal(0, Db.Query("SELECT 1 FROM Rap_DBbackup WHERE Backid = @p0", a).Rows.Count);
            }
            finally
            {
                File.Delete(Bak("rptbackup"));
            }
        }

        [Fact]
        public void StatErrorExportsReadTheGuidNamedTables()
        {
            const string C = "eeeeeeee-0000-4000-8000-00000000c0c1", T = "eeeeeeee-0000-4000-8000-00000000c0f1", G = "eeeeeeee-0000-4000-8000-00000000c0e1";
            Db.Exec("exec Stat_Create_RptUserDataTbl_CID @p0", C);
            Db.Exec("DELETE FROM [Stat_RptCheckInfo" + C + "]");
            Db.Exec("DELETE FROM [Stat_RptPostil" + C + "]");
            Db.Exec("DELETE FROM Stat_RptUnits WHERE Uid IN (@p0, @p1)", U1, U2);
            Db.Exec("INSERT INTO Stat_RptUnits (Uid, Name) VALUES (@p0, '审核单位甲'), (@p1, '审核单位乙')", U1, U2);
            Db.Exec("DELETE FROM Stat_RptTemplates WHERE Tid = @p0", T);
            Db.Exec("INSERT INTO Stat_RptTemplates (Tid, Gid, Name) VALUES (@p0, @p1, '审核表一')", T, G);
            Db.Exec("DELETE FROM Stat_RptUnitRptRelate WHERE Tid = @p0", T);
            Db.Exec("INSERT INTO Stat_RptUnitRptRelate (Uid, Cid, Gid, Tid) VALUES (@p0, @p2, @p3, @p4), (@p1, @p2, @p3, @p4)", U1, U2, C, G, T);
            Db.Exec("DELETE FROM Stat_RptCheckCdt WHERE Tid = @p0", T);
            Db.Exec("INSERT INTO Stat_RptCheckCdt (Tid, CheckScope, CheckType) VALUES (@p0, '1', '1')", T);
            Db.Exec("INSERT INTO [Stat_RptCheckInfo" + C + "] (ID, UID, TID, CheckScope, CheckDesc, CheckResult) VALUES (@p0, @p1, @p3, '1', '第1行=第2行@第3行>0', '甲错一@甲错二'), (@p2, @p4, @p3, '1', '第4行=0', '乙错')",
                Guid.NewGuid().ToString(), U1, Guid.NewGuid().ToString(), T, U2);
            Db.Exec("INSERT INTO [Stat_RptPostil" + C + "] (Uid, Tid, RelRid, RowId, ColId, Val, ValTitle) VALUES (@p0, @p1, 1, 6, 4, '张三', '姓名')", U1, T);

            string errors = ReportTests.Cells(ReportTests.Link(Site.Send("/report/OutputStatErrorAction.do", "cid=" + C + "&tid=" + T + "&type=M&uid=" + U1 + "," + U2), ".xls"));
            Assert.Contains("审核单位甲|审核表一|行校核|第1行=第2行|甲错一|", errors);
            Assert.Contains("第3行>0|甲错二|", errors);
            Assert.Contains("审核单位乙", errors);
            string reverse = ReportTests.Cells(ReportTests.Link(Site.Send("/report/OutputStatReverseErrorAction.do", "systemid=2015&outputParalist=" + U2 + "," + C + ",x," + T + ",1"), ".xls"));
            Assert.Contains("党组织|", reverse);
            Assert.Contains("审核单位乙|审核表一|行校核|第4行=0|乙错|", reverse);
            Assert.DoesNotContain("甲错一", reverse);
            string notes = ReportTests.Cells(ReportTests.Link(Site.Send("/report/outputStatPZAction.do", "cid=" + C + "&tid=" + T + "&uid=" + U1 + "&relrid=x"), ".xls"));
            Assert.Contains("张三", notes);
        }

        [Fact]
        public void PersonalMattersRosterListsTheYearsReports()
        {
            Db.Exec("DELETE FROM A54 WHERE A00 IN (@p0, @p1)", A1, A2);
            Db.Exec("INSERT INTO A54 (RecordID, A00, A5401, A5407, State, BJJXA5410) VALUES (@p2, @p0, '2093-03-05', '婚姻变化', '1', 2093), (@p3, @p1, '2093-04-06', '出国', '0', 2093)",
                A1, A2, Guid.NewGuid().ToString(), Guid.NewGuid().ToString());
            string cells = ReportTests.Cells(ReportTests.Link(Site.Send("/report/GRSXmcAction.do?year=2093&state=1&roleid=&guikou=rpt-gk"), ".xls"));
            Assert.Contains("报表人甲", cells);
            Assert.Contains("2093-03-05", cells);
            Assert.Contains("婚姻变化", cells);
            Assert.DoesNotContain("报表人乙", cells);   // state 0
            Assert.DoesNotContain("报表人甲", ReportTests.Cells(ReportTests.Link(Site.Send("/report/GRSXmcAction.do?year=abc&state=1&roleid=&guikou=rpt-gk"), ".xls")));
        }

        [Fact]
        public void WorkAssessmentFormPicksTheTemplateByPersonKind()
        {
            Db.Exec("DELETE FROM A32 WHERE A00 = @p0", A1);
            Db.Exec("INSERT INTO A32 (recordid, A00, ID, A3264, BJXA3259) VALUES (@p0, @p1, 1, 1, '1')", Guid.NewGuid().ToString(), A1);
            string page = Site.Send("/report/showGZKPAction.do?promType=1&id=" + A1);
            Match m = Regex.Match(page, "href=\"(/modules/report/doc/temp/[^\"]+\\.doc)\"");
            Assert.True(m.Success, page);
            Assert.Contains("报表人甲", ReportTests.WordText(Site.Bytes(m.Groups[1].Value)));
            Assert.Contains("无人员信息", Site.Send("/report/showGZKPAction.do?promType=&id=" + A1));
        }

        [Fact]
        public void OrganisationDepartmentXmlListsTheUnits()
        {
            foreach (string path in new[] { "/report/OutPutZZBXMLAction.do?ids=" + U1, "/report/OutPutZENVEREXUnit.do" })
            {
                using (var zip = new System.IO.Compression.ZipArchive(new MemoryStream(Site.Bytes(path))))
                using (var r = new StreamReader(zip.Entries[0].Open(), System.Text.Encoding.GetEncoding("gb2312"), true))
                {
                    string xml = r.ReadToEnd();
                    Assert.Contains("B0100=\"" + U1 + "\"", xml);
                    Assert.Contains("B0101=\"报表政府\"", xml);
                }
            }
        }

        [Fact]
        public void OrganisationDepartmentXmlReadsWithItsDeclaredEncoding()
        {
            using (var zip = new System.IO.Compression.ZipArchive(new MemoryStream(Site.Bytes("/report/OutPutZZBXMLAction.do?ids=" + U1))))
            {
                var doc = new System.Xml.XmlDocument();
                doc.Load(zip.Entries[0].Open());
                Assert.Contains("B0101=\"报表政府\"", doc.OuterXml);
            }
        }

        [Fact]
        public void RostersInWordByUnitAndOfYoungCadres()
        {
            Db.Exec("DELETE FROM A02_Function WHERE A00 IN (@p0, @p1)", A1, A2);
            Db.Exec("INSERT INTO A02_Function (RecordID, A00, A0201B, A02_Order) VALUES (@p2, @p0, @p4, '2'), (@p3, @p1, @p4, '1')", A1, A2, Guid.NewGuid().ToString(), Guid.NewGuid().ToString(), U1);
            // the rows 061 prepared for the user's group, ordered by the posts' order (A02_Function.A02_Order)
            Db.Exec("DELETE FROM BAP_PersonListData_Standard WHERE B00 = @p0", U1);
            Db.Exec("INSERT INTO BAP_PersonListData_Standard (RecordID, GroupID, B00, A00, A0101) SELECT @p2, GroupID, @p0, @p1, '报表人甲' FROM BAP_USER WHERE LOGON_NAME = 'admin'", U1, A1, Guid.NewGuid().ToString());
            Db.Exec("INSERT INTO BAP_PersonListData_Standard (RecordID, GroupID, B00, A00, A0101) SELECT @p2, GroupID, @p0, @p1, '报表人乙' FROM BAP_USER WHERE LOGON_NAME = 'admin'", U1, A2, Guid.NewGuid().ToString());
            string text = ReportTests.WordText(Site.Bytes(ReportTests.Link(Site.Send("/report/ExportStandardPersonListInWord.do", "plType=0&RecordID=&gkType=&isContent=0&B00s=" + U1), ".doc")));
            Assert.True(text.IndexOf("报表人乙") >= 0 && text.IndexOf("报表人乙") < text.IndexOf("报表人甲"), text);

            Db.Exec("DELETE FROM A02 WHERE A00 IN (@p0, @p1)", A1, A2);
            Db.Exec("INSERT INTO A02 (RecordID, A00, A0201B, A0255, A0243) VALUES (@p2, @p0, @p4, '1', '2020.01'), (@p3, @p1, @p4, '1', '2021.01')", A1, A2, Guid.NewGuid().ToString(), Guid.NewGuid().ToString(), U1);
            Db.Exec("DELETE FROM BJJA25 WHERE A00 IN (@p0, @p1)", A1, A2);
            Db.Exec("INSERT INTO BJJA25 (RecordID, A00, BJJA2501, BJJA2599) VALUES (@p2, @p0, '2093', '1'), (@p3, @p1, '2094', '1')", A1, A2, Guid.NewGuid().ToString(), Guid.NewGuid().ToString());
            // no statistics page opened first (Session System_ID unset); the year picks one of the two; the unit page hands over the user's person right by its key
            string page = Site.Send("/report/ExportNQGBPersonListInWord.do", "plType=0&templateName=NQGBMC&BJJA2501=2093&sqlid=" + RightKey(U1) + "&B00s=" + U1);
            Assert.Contains("报表单位优秀年轻干部标准名册", page);
            text = ReportTests.WordText(Site.Bytes(ReportTests.Link(page, ".doc")));
            Assert.Contains("报表人甲", text);
            Assert.DoesNotContain("报表人乙", text);
        }

        // the key of the person-right SQL the unit page keeps in the session for its young-cadre roster form
        static string RightKey(string unit)
        {
            string form = Site.Send("/gbxxgl/DanWeiMCAction.do?dmcod=" + unit);
            Assert.Contains("<form method=\"post\" action=\"/report/ExportNQGBPersonListInWord.do\"><input type=\"hidden\" name=\"B00s\" value=\"" + unit + "\">", form);
            return Regex.Match(form, "name=\"sqlid\" value=\"([^\"]+)\"").Groups[1].Value;
        }

        [Fact]
        public void RosterInWordExportedTwiceGetsTwoFiles()
        {
            Db.Exec("DELETE FROM BAP_PersonListData_Standard WHERE B00 = @p0", U1);
            Db.Exec("INSERT INTO BAP_PersonListData_Standard (RecordID, GroupID, B00, A00, A0101) SELECT @p2, GroupID, @p0, @p1, '报表人甲' FROM BAP_USER WHERE LOGON_NAME = 'admin'", U1, A1, Guid.NewGuid().ToString());
            string form = "plType=0&RecordID=&gkType=&isContent=0&B00s=" + U1;
            string first = ReportTests.Link(Site.Send("/report/ExportStandardPersonListInWord.do", form), ".doc");
            Assert.NotEqual(first, ReportTests.Link(Site.Send("/report/ExportStandardPersonListInWord.do", form), ".doc"));
        }

        [Fact]
        public void PartyDelegateRosterListsAUnitWithALongName()
        {
            const string A3 = "ffffffff-0000-4000-8000-00000000a0a3";   // after every other person: the last sheet
            Db.Exec("DELETE FROM ZB02 WHERE DmCod = 'rpt-long'");
            // 35 characters: longer than a sheet name may be
            Db.Exec("INSERT INTO ZB02 (DmCod, DmCpt, DmAbr1, InpFrq) VALUES ('rpt-long', '报表长名称单位报表长名称单位报表长名称单位报表长名称单位报表长名称单位', '', 1)");
            Db.Exec("DELETE FROM A01 WHERE A00 = @p0", A3);
            Db.Exec("INSERT INTO A01 (A00, A0101, A0104, BJXA0116) VALUES (@p0, '报表人丙', '1', 'rpt-long')", A3);
            try
            {
                Assert.Contains("报表人丙", ReportTests.Cells(ReportTests.Link(Site.Send("/report/DDBFormateMCAction.do", "template=UnitPersonList&NodeID=&JB009DmCod="), ".xls")));
            }
            finally
            {
                Db.Exec("DELETE FROM A01 WHERE A00 = @p0", A3);
            }
        }

        [Fact]
        public void YoungCadreRosterInWordWithNoYearListsTheCadresOfEveryYear()
        {
            Db.Exec("DELETE FROM A02 WHERE A00 IN (@p0, @p1)", A1, A2);
            Db.Exec("INSERT INTO A02 (RecordID, A00, A0201B, A0255, A0243) VALUES (@p2, @p0, @p4, '1', '2020.01'), (@p3, @p1, @p4, '1', '2021.01')", A1, A2, Guid.NewGuid().ToString(), Guid.NewGuid().ToString(), U1);
            Db.Exec("DELETE FROM BJJA25 WHERE A00 IN (@p0, @p1)", A1, A2);
            Db.Exec("INSERT INTO BJJA25 (RecordID, A00, BJJA2501, BJJA2599) VALUES (@p2, @p0, '2093', '1'), (@p3, @p1, '2094', '1')", A1, A2, Guid.NewGuid().ToString(), Guid.NewGuid().ToString());
            string page = Site.Send("/report/ExportNQGBPersonListInWord.do", "plType=0&templateName=NQGBMC&BJJA2501=&sqlid=" + RightKey(U1) + "&B00s=" + U1);
            string text = ReportTests.WordText(Site.Bytes(ReportTests.Link(page, ".doc")));
            Assert.Contains("报表人甲", text);
            Assert.Contains("报表人乙", text);
        }

        [Fact]
        public void TeamAnalysisTableFillsTheTemplate()
        {
            Db.Exec("DELETE FROM B09_PeiZhi WHERE B00 = @p0", U1);
            Db.Exec("INSERT INTO B09_PeiZhi (RecordID, B00, Template, CombinebB00) VALUES (@p0, @p1, 'QW', @p2)", Guid.NewGuid().ToString(), U1, U2);
            Db.Exec("DELETE FROM BJJB64_Unit WHERE B00 IN (@p0, @p1)", U1, U2);
            Db.Exec("INSERT INTO BJJB64_Unit (B00, BJJB640602, tableTitle) VALUES (@p0, '9', '2093年1月'), (@p1, '5', '')", U1, U2);
            Db.Exec("DELETE FROM BJJB64_Person WHERE B00 IN (@p0, @p1)", U1, U2);
            Db.Exec("INSERT INTO BJJB64_Person (B00, P_Order, BJJB640102, BJJB640202) VALUES (@p0, 2, '班子乙', '副书记'), (@p0, 1, '班子甲', '书记'), (@p1, 1, '政府甲', '主任')", U1, U2);
            string page = Site.Send("/report/TeamAnalysisTableAction.do", "template=TeamAnalysis&dotype=print&history=&B00=" + U1);
            string text = ReportTests.WordText(Site.Bytes(Regex.Match(page, "href=\"(/modules/report/doc/temp/[^\"]+\\.doc)\"").Groups[1].Value));
            Assert.Contains("2093年1月", text);
            Assert.True(text.IndexOf("班子甲") >= 0 && text.IndexOf("班子甲") < text.IndexOf("班子乙"), text);
            Assert.Contains("政府甲", text);
            Assert.Contains("Invalid template name.", Site.Send("/report/TeamAnalysisTableAction.do", "template=&dotype=print&B00=" + U1));
        }

        [Fact]
        public void WordReportWithoutPhotoGetsThePlaceholder()
        {
            Db.Exec("UPDATE A01 SET BJXA0106 = NULL WHERE A00 = @p0", A1);
            string page = Site.Send("/report/ZALDETORViewWordReportAction.do?template=PersonInfo&isMulti=false&multiField=id&Ismerged=1&hasPhoto=1&id=" + A1);
            Assert.DoesNotContain("错误", page);
            Assert.Contains("报表人甲", ReportTests.WordText(Site.Bytes(Regex.Match(page, "href=\"(/modules/report/doc/temp/[^\"]+\\.doc)\"").Groups[1].Value)));
        }

        [Fact]
        public void AppointmentDocumentLinksItsFile()
        {
            string page = Site.Send("/report/GBRMFWAction.do?template=PersonInfo&batchid=&isMulti=&mainkey=&id=" + A1);
            Match m = Regex.Match(page, "href=\"(/modules/report/doc/temp/[^\"]+\\.doc)\"");
            Assert.True(m.Success, page);
            Assert.Contains("报表人甲", ReportTests.WordText(Site.Bytes(m.Groups[1].Value)));
            Assert.Contains("NoSuchTemplate.doc", Site.Send("/report/GBRMFWAction.do?template=NoSuchTemplate&batchid=&isMulti=&mainkey=&id=" + A1));
        }

        [Fact]
        public void DutySortMovesARecordUp()
        {
            const string P = "60EE6CF1-47F7-8EC3-F038-81BE4052D021";   // the person GBdutySortAction sorts
            const string R1 = "eeeeeeee-0000-4000-8000-00000000a0d1", R2 = "eeeeeeee-0000-4000-8000-00000000a0d2";
            Db.Exec("DELETE FROM A02 WHERE A00 = @p0", P);
            Db.Exec("INSERT INTO A02 (RecordID, A00, A0201B, A0255, A0223) VALUES (@p1, @p0, @p3, 1, 5), (@p2, @p0, @p4, 1, 7)", P, R1, R2, U1, U2);
            try
            {
                Assert.Contains("/report/GBdutySort.do", Site.Send("/report/ShowUnitsAction.do?type=duty"));
                string page = Site.Send("/report/GBdutySort.do", "PersonName=&PersonID=" + P);
                string id = Regex.Match(page, "name=\"PersonID\" value=\"([^\"]*)\"").Groups[1].Value;
                Assert.Equal(P, id);
                Site.Send("/report/UpDateSortResultAction.do", "PersonName=&Orient=Up&RecordID=" + R1 + "&PersonID=" + id);   // already first: stays
                Assert.Equal("0", Db.Scalar("SELECT A0223 FROM A02 WHERE RecordID = @p0", R1) + "");
                page = Site.Send("/report/UpDateSortResultAction.do", "PersonName=&Orient=Up&RecordID=" + R2 + "&PersonID=" + id);
                Assert.Contains("name=\"PersonID\" value=\"" + P + "\"", page);
                Assert.Equal("0", Db.Scalar("SELECT A0223 FROM A02 WHERE RecordID = @p0", R2) + "");
                Assert.Equal("1", Db.Scalar("SELECT A0223 FROM A02 WHERE RecordID = @p0", R1) + "");
            }
            finally
            {
                Db.Exec("DELETE FROM A02 WHERE A00 = @p0", P);
            }
        }
        [Fact]
        public void CellDataFormSavesTheSheetValues()
        {
            Db.Exec("DELETE FROM RptDataY05 WHERE Uid = 'rpt-unit'");
            string page = Site.Send("/report/ShowCellDocAction.do?unitType=2&gid=1&tid=7&uid=rpt-unit&yidType=Y");
            string action = Regex.Match(page, "action=\"(/report/DealCellAction.do[^\"]*)\"").Groups[1].Value.Replace("&amp;", "&");
            // what the page's text/plain form sends: the control's XML; a row outside the input area is left out
            string xml = "<Workbook v=\"1\"><Worksheet Name=\"统计表\"><Table><Row Index=\"6\"><Cell Index=\"4\"><Data>12</Data></Cell><Cell Index=\"5\"><Data>3.5</Data></Cell></Row>"
                + "<Row Index=\"99\"><Cell Index=\"4\"><Data>8</Data></Cell></Row></Table></Worksheet></Workbook>\r\n";
            Assert.Contains("已处理", Site.Text(Site.Open(action, System.Text.Encoding.UTF8.GetBytes(xml), "text/plain", Site.LogOn())));
            var rows = Db.Query("SELECT RowId, ColId, Val, v_Type FROM RptDataY05 WHERE Uid = 'rpt-unit' ORDER BY ColId");
            Assert.Equal(2, rows.Rows.Count);
            Assert.Equal("6|4|12|0", string.Join("|", rows.Rows[0].ItemArray));
            Assert.Equal("6|5|35|1", string.Join("|", rows.Rows[1].ItemArray));
        }

        [Fact]
        public void CellDataFormKeepsTheSavedValuesWhenASaveFails()
        {
            Db.Exec("DELETE FROM RptDataY05 WHERE Uid = 'rpt-unit'");
            string page = Site.Send("/report/ShowCellDocAction.do?unitType=2&gid=1&tid=7&uid=rpt-unit&yidType=Y");
            string action = Regex.Match(page, "action=\"(/report/DealCellAction.do[^\"]*)\"").Groups[1].Value.Replace("&amp;", "&");
            Func<string, string> save = v => Site.Text(Site.Open(action, System.Text.Encoding.UTF8.GetBytes(
                "<Workbook v=\"1\"><Worksheet Name=\"统计表\"><Table><Row Index=\"6\"><Cell Index=\"4\"><Data>" + v + "</Data></Cell></Row></Table></Worksheet></Workbook>\r\n"), "text/plain", Site.LogOn()));
            Assert.Contains("已处理", save("2.01"));   // a decimal that binary floating point holds only nearly
            Assert.DoesNotContain("已处理", save("无"));   // not a number: the save fails and the stored value stays
            var rows = Db.Query("SELECT RowId, ColId, Val, v_Type FROM RptDataY05 WHERE Uid = 'rpt-unit'");
            Assert.Equal(1, rows.Rows.Count);
            Assert.Equal("6|4|201|2", string.Join("|", rows.Rows[0].ItemArray));
        }
    }
}
