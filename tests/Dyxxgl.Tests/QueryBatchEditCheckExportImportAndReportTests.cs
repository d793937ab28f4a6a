using System;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

// Party-member management: template query, batch edit, checks, export, import, report upward.
namespace Dyxxgl.Tests
{
    public class QueryBatchEditCheckExportImportAndReportTests
    {
        const string M = "/dyxxgl/Manage/";

        [Fact]
        public void TemplateQueryListedUnderItsTypeFindsTheMembers()
        {
            string branch = Db.Organ("查询支部", "631", "931"), a = Db.Person("查询党员甲", branch);
            try
            {
                string link = Regex.Match(Site.Get(M + "Query/GudingQuery.do"), "href=\"([^\"]*GetSqlstr.do[^\"]*)\">全部党员").Groups[1].Value;
                Assert.Contains("查询党员甲", Site.Get(link.Replace("&amp;", "&")));
            }
            finally { Db.DropPerson(a); Db.DropOrgan(branch); }
        }

        [Fact]
        public void DataListOfATemplateListsItsMembersWithinTheLimit()
        {
            string branch = Db.Organ("列表支部", "631", "944"), a = Db.Person("0DataListMember", branch);
            try
            {
                string page = Site.Get(M + "Controller/QueryDataList.do?tempid=d7000000-0000-4000-8000-000000000011&displaytempid=d7000000-0000-4000-8000-000000000021");
                Assert.Contains("<td>" + a + "</td><td>0DataListMember</td>", page);
                Assert.Contains("and ( A01.A00 in (select A01.A00 from A01) )", page);
            }
            finally { Db.DropPerson(a); Db.DropOrgan(branch); }
        }

        [Fact]
        public void DataListKeepsTheFilterOfItsListTemplate()
        {
            string branch = Db.Organ("筛选支部", "631", "945"), a = Db.Person("0KeptByListFilter", branch), b = Db.Person("0DroppedByListFilter", branch);
            string list = Guid.NewGuid().ToString();
            try
            {
                Db.Exec("insert into BAP_QUERY_DISPLAY_TEMPLATE (DisplayTemplateID, DisplayTemplateName, SqlSelect, SqlJoin, SqlWhere, SqlOrderBy, KeyCount, GroupId) " +
                    "select @p0, '筛选名单', SqlSelect, SqlJoin, @p1, SqlOrderBy, KeyCount, GroupId from BAP_QUERY_DISPLAY_TEMPLATE where DisplayTemplateID = 'd7000000-0000-4000-8000-000000000021'",
                    list, "A01.A00 in (select A00 from A01 where A0101 = '0KeptByListFilter')");
                Db.Exec("insert into BAP_QUERY_DISPLAY_COLUMNS (ColumnId, DisplayTemplateId, ColumnName, DataType, TblCod, FldCod, ColumnSource, PIndex, IsVisible, IsFilter) " +
                    "select uuid(), @p0, ColumnName, DataType, TblCod, FldCod, ColumnSource, PIndex, IsVisible, IsFilter from BAP_QUERY_DISPLAY_COLUMNS where DisplayTemplateId = 'd7000000-0000-4000-8000-000000000021'", list);
                string page = Site.Get(M + "Controller/QueryDataList.do?tempid=d7000000-0000-4000-8000-000000000011&displaytempid=" + list);
                Assert.Contains("<td>0KeptByListFilter</td>", page);
                Assert.DoesNotContain("0DroppedByListFilter", page);
            }
            finally
            {
                Db.Exec("delete from BAP_QUERY_DISPLAY_COLUMNS where DisplayTemplateId = @p0", list);
                Db.Exec("delete from BAP_QUERY_DISPLAY_TEMPLATE where DisplayTemplateID = @p0", list);
                Db.DropPerson(a); Db.DropPerson(b); Db.DropOrgan(branch);
            }
        }

        [Fact]
        public void BatchEditSetsTheFieldForEverySelectedMember()
        {
            string branch = Db.Organ("批量支部", "631", "932"), a = Db.Person("批量甲", branch), b = Db.Person("批量乙", branch);
            try
            {
                Assert.Contains("<option value=\"A0104\">", Site.Get(M + "PLWH/ToPLWH.do?plwhtype=A&selectedid=" + a + "," + b));
                Site.Post(M + "PLWH/MutliMod.do", "selectedmodid", a + "," + b, "keyid", "A00", "xxj", "A01", "xxx", "A0104", "modvalue", "2");
                Assert.Equal(2, Db.Query("select A00 from A01 where A0104 = '2' and A00 in (@p0, @p1)", a, b).Rows.Count);
            }
            finally { Db.DropPerson(a); Db.DropPerson(b); Db.DropOrgan(branch); }
        }

        [Fact]
        public void BatchEditOfASetWithoutFollowUpProcedureSetsEveryMember()
        {
            string branch = Db.Organ("批量通讯支部", "631", "947"), a = Db.Person("批量通讯甲", branch), b = Db.Person("批量通讯乙", branch);
            string field = Guid.NewGuid().ToString();
            try
            {
                Db.Exec("insert into s_fieldsdefine (ID, TblCod, FldCod, FldCpt, FldTyp) values (@p0, 'A37', 'A3707A', '办公电话', 'C')", field);
                Db.Exec("insert into s_fielddefine_sysid (S_FieldDefineID, SystemID, IsBatchEdit) values (@p0, 2000, 1)", field);
                Site.Post(M + "PLWH/MutliMod.do", "selectedmodid", a + "," + b, "keyid", "A00", "xxj", "A37", "xxx", "A3707A", "modvalue", "6601");
                Assert.Equal(2, Db.Query("select A00 from A37 where A3707A = '6601' and A3799 = '1' and A00 in (@p0, @p1)", a, b).Rows.Count);
            }
            finally
            {
                Db.Exec("delete from s_fielddefine_sysid where S_FieldDefineID = @p0", field);
                Db.Exec("delete from s_fieldsdefine where ID = @p0", field);
                Db.DropPerson(a); Db.DropPerson(b); Db.DropOrgan(branch);
            }
        }

        [Fact]
        public void BatchEditListShowsTwoFieldsOfOneCodeTable()
        {
            string branch = Db.Organ("批量代码支部", "631", "948"), a = Db.Person("批量代码甲", branch);
            string f1 = Guid.NewGuid().ToString(), f2 = Guid.NewGuid().ToString();
            try
            {
                foreach (string[] f in new[] { new[] { f1, "A3707A" }, new[] { f2, "A3707B" } })
                {
                    Db.Exec("insert into s_fieldsdefine (ID, TblCod, FldCod, FldCpt, FldTyp, DmGrp) values (@p0, 'A37', @p1, @p1, 'C', 'GB22611')", f[0], f[1]);
                    Db.Exec("insert into s_fielddefine_sysid (S_FieldDefineID, SystemID, IsBatchEdit) values (@p0, 2000, 1)", f[0]);
                }
                Site.Get(M + "PLWH/ToPLWH.do?plwhtype=A&selectedid=" + a);
                Assert.Contains("<td>批量代码甲</td>", Site.Get(M + "PLWH/ChangeList.do?plwhtype=A&xxjname=A37"));
            }
            finally
            {
                Db.Exec("delete from s_fielddefine_sysid where S_FieldDefineID in (@p0, @p1)", f1, f2);
                Db.Exec("delete from s_fieldsdefine where ID in (@p0, @p1)", f1, f2);
                Db.DropPerson(a); Db.DropOrgan(branch);
            }
        }

        [Fact]
        public void BatchEntryPageWithoutAChoiceNamesNoMembers()
        {
            string page = Site.Get(M + "Controller/ListForConvene.do", Site.LogOn());
            Assert.Contains("personId: <", page);
            Assert.DoesNotContain("5CB7C3DA-A9A6-4AEC-A29D-00029412EAE0", page);
        }

        [Fact]
        public void ReviewListsOnlyTheMembersThatBreakItsRule()
        {
            string branch = Db.Organ("校核支部", "631", "933"), a = Db.Person("校核缺性别", branch), b = Db.Person("校核有性别", branch);
            string name = "校核" + Guid.NewGuid().ToString("N").Substring(0, 8);
            try
            {
                Db.Exec("update A01 set A0104 = null where A00 = @p0", a);
                Site.Post(M + "Ywcheck/ywCheck.do", "option", "add", "name", name,
                    "templateid", "d7000000-0000-4000-8000-000000000011", "xhtemplateid", "d7000000-0000-4000-8000-000000000012");
                string review = Db.Scalar("select Reviewid from s_review where Name = @p0", name).ToString();
                Assert.Contains("CheckAllTemplate.do?reviewid=" + review, Site.Get(M + "Ywcheck/ywCheck.do"));
                string page = Site.Get(M + "Ywcheck/CheckAllTemplate.do?reviewid=" + review + "&tsql=1&showType=showall");
                Assert.Contains("校核缺性别", page);
                Assert.Contains("·性别未填写", page);
                Assert.DoesNotContain("校核有性别", page);
            }
            finally
            {
                Db.Exec("delete from s_Review_Template_R where Reviewid in (select Reviewid from s_review where Name = @p0)", name);
                Db.Exec("delete from s_review where Name = @p0", name);
                Db.DropPerson(a); Db.DropPerson(b); Db.DropOrgan(branch);
            }
        }

        [Fact]
        public void RecheckListsTheMembersWhenTheInputFormAddressHasSeveralFields()
        {
            string branch = Db.Organ("复核支部", "631", "935"), a = Db.Person("复核缺性别", branch);
            string name = "复核" + Guid.NewGuid().ToString("N").Substring(0, 8), form = "d7000000-0000-4000-8000-000000000051";
            string url = Db.Scalar("select URL from s_Input_Template where InputTemplateID = @p0", form).ToString();
            try
            {
                Db.Exec("update A01 set A0104 = null where A00 = @p0", a);
                Db.Exec("update s_Input_Template set URL = @p1 where InputTemplateID = @p0", form, url + "?type=1&part=2");
                Site.Post(M + "Ywcheck/ywCheck.do", "option", "add", "name", name,
                    "templateid", "d7000000-0000-4000-8000-000000000011", "xhtemplateid", "d7000000-0000-4000-8000-000000000012");
                string review = Db.Scalar("select Reviewid from s_review where Name = @p0", name).ToString();
                Assert.Contains("复核缺性别", Site.Get(M + "Ywcheck/CallBackCheckTemplate.do?reviewid=" + review + "&tsql=1&showType=showall"));
            }
            finally
            {
                Db.Exec("update s_Input_Template set URL = @p1 where InputTemplateID = @p0", form, url);
                Db.Exec("delete from s_Review_Template_R where Reviewid in (select Reviewid from s_review where Name = @p0)", name);
                Db.Exec("delete from s_review where Name = @p0", name);
                Db.DropPerson(a); Db.DropOrgan(branch);
            }
        }

        [Fact]
        public void DataCheckOfChosenMembersNamesTheRuleTheyBreak()
        {
            string branch = Db.Organ("检查支部", "631", "934"), a = Db.Person("检查缺性别", branch), b = Db.Person("检查有性别", branch);
            try
            {
                Db.Exec("update A01 set A0104 = '' where A00 = @p0", a);
                Assert.Contains("CheckDataListDyxxgl.do", Site.Get(M + "CheckDate/CheckDataDyxxgl.do?persons=" + a));
                string page = Site.Post(M + "CheckDate/CheckDataListDyxxgl.do", "CodeType", "dyxxgl_RenYuanXinXiJiaoHe_A", "persons", a + "," + b);
                Assert.Contains("<td>检查缺性别</td><td>检查支部</td><td>性别未填写</td>", page);
                Assert.DoesNotContain("检查有性别", page);
            }
            finally { Db.DropPerson(a); Db.DropPerson(b); Db.DropOrgan(branch); }
        }

        [Fact]
        public void DataCheckOfChosenOrganisationsWithoutACheckTypeChecksOrganisations()
        {
            string branch = Db.Organ("检查组织支部", "631", "946");
            try
            {
                Assert.Contains("CodeValue: dyxxgl_ZuZhiXinXiJiaoHe", Site.Get(M + "CheckDate/CheckDataListDyxxgl.do?organs=" + branch));
            }
            finally { Db.DropOrgan(branch); }
        }

        [Fact]
        public void SummaryExportIsAnExcelFileWithTheMembersOfTheOrganisation()
        {
            string branch = Db.Organ("汇总支部", "631", "935"), other = Db.Organ("汇总他支部", "631", "937");
            string a = Db.Person("HzbMemberA", branch), b = Db.Person("HzbOther", other);
            try
            {
                Assert.Contains("ExportDyxxhzbExcel.do", Site.Get(M + "report/dyReportBrowse.do"));
                string xls = Site.Post(M + "report/ExportDyxxhzbExcel.do", "template", "Dyxxhzb", "ColumnCount", "4", "excelName", "hzb",
                    "jcdwName", "x", "organid", branch);
                Assert.Contains("HzbMemberA", xls);
                Assert.DoesNotContain("HzbOther", xls);
            }
            finally { Db.DropPerson(a); Db.DropPerson(b); Db.DropOrgan(branch); Db.DropOrgan(other); }
        }

        [Fact]
        public void ListExportCountsTheChosenPersonsAndWritesThem()
        {
            string branch = Db.Organ("名单支部", "631", "936"), a = Db.Person("ListMemberA", branch);
            try
            {
                Db.Exec("insert into tempTableA00 (A00) values (@p0)", a);
                string link = Regex.Match(Site.Get(M + "Query/GudingQuery.do"), "href=\"([^\"]*GetSqlstr.do[^\"]*)\">全部党员").Groups[1].Value;
                string sqlid = Regex.Match(Site.Get(link.Replace("&amp;", "&")), "A00Report.do\\?sqlid=([^&\"]+)").Groups[1].Value;
                string xls = Site.Post(M + "report/A00Report.do", "keycount", "0", "sqlid", sqlid);
                Assert.Contains("ListMemberA", xls);
            }
            finally { Db.Exec("delete from tempTableA00 where A00 = @p0", a); Db.DropPerson(a); Db.DropOrgan(branch); }
        }

        /// <summary>A one-sheet workbook (.xlsx content) holding the rows as text.</summary>
        static byte[] Workbook(params string[][] rows)
        {
            StringBuilder data = new StringBuilder();
            for (int r = 0; r < rows.Length; r++)
            {
                data.Append("<row r=\"").Append(r + 1).Append("\">");
                for (int c = 0; c < rows[r].Length; c++)
                    if (rows[r][c] != "") data.Append("<c r=\"").Append((char)('A' + c)).Append(r + 1).Append("\" t=\"inlineStr\"><is><t>").Append(SecurityElement.Escape(rows[r][c])).Append("</t></is></c>");
                data.Append("</row>");
            }
            const string rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
            string[,] parts = {
                { "[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>" },
                { "_rels/.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"" + rel + "/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>" },
                { "xl/workbook.xml", "<workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"" + rel + "\"><sheets><sheet name=\"Sheet1\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>" },
                { "xl/_rels/workbook.xml.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"" + rel + "/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>" },
                { "xl/worksheets/sheet1.xml", "<worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>" + data + "</sheetData></worksheet>" } };
            MemoryStream ms = new MemoryStream();
            using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                for (int i = 0; i < parts.GetLength(0); i++)
                    using (StreamWriter w = new StreamWriter(zip.CreateEntry(parts[i, 0]).Open(), new UTF8Encoding(false))) w.Write(parts[i, 1]);
            return ms.ToArray();
        }

        /// <summary>A request in a session of its own (the seeded admin): a form post, or a GET when form is null.</summary>
        static string Send(CookieContainer jar, string path, string form)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(Site.Url + path);
            req.CookieContainer = jar; req.AllowAutoRedirect = false;
            if (form != null)
            {
                req.Method = "POST"; req.ContentType = "application/x-www-form-urlencoded";
                byte[] body = Encoding.UTF8.GetBytes(form);
                using (Stream s = req.GetRequestStream()) s.Write(body, 0, body.Length);
            }
            using (WebResponse res = req.GetResponse())
            using (StreamReader r = new StreamReader(res.GetResponseStream())) return r.ReadToEnd();
        }

        static CookieContainer LogOn()
        {
            CookieContainer jar = new CookieContainer();
            Send(jar, "/logon.do", "actionLogon=1&UserName=admin&Password=admin123");
            return jar;
        }

        /// <summary>Uploads the workbook (or another file) to the import page, logged in as the seeded admin.</summary>
        static string Upload(byte[] book, string page = "InfoCollect/LoadFile.do")
        {
            CookieContainer jar = LogOn();
            string boundary = "----" + Guid.NewGuid().ToString("N");
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(Site.Url + M + page);
            req.CookieContainer = jar; req.Method = "POST";
            req.ContentType = "multipart/form-data; boundary=" + boundary;
            byte[] head = Encoding.UTF8.GetBytes("--" + boundary + "\r\nContent-Disposition: form-data; name=\"file\"; filename=\"hz.xls\"\r\nContent-Type: application/vnd.ms-excel\r\n\r\n");
            byte[] tail = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");
            using (Stream s = req.GetRequestStream()) { s.Write(head, 0, head.Length); s.Write(book, 0, book.Length); s.Write(tail, 0, tail.Length); }
            using (WebResponse res = req.GetResponse())
            using (StreamReader r = new StreamReader(res.GetResponseStream())) return r.ReadToEnd();
        }

        [Fact]
        public void SummarySheetsBringInTheBranchesUnderTheCommitteeThenTheirMembers()
        {
            string k = Guid.NewGuid().ToString("N").Substring(0, 6), top = Db.Organ("导入党委" + k, "611", "939"), branch = null, person = null;
            try
            {
                Assert.Contains("导入成功", Upload(Workbook(new[] { "党组织和所在单位基本信息汇总表" }, new[] { "基层党委", "导入党委" + k }, new string[0], new string[0],
                    new[] { "1", "导入支部" + k, "631", "与上级党组织相同", "", "", "", "导入单位" + k, "", "", "939001" })));
                branch = Db.Scalar("select d.D00 from D01 d join PartyMana_Hiber h on h.DmCod = d.D00 where h.DmParentCod = @p0 and d.D0101 = @p1", top, "导入支部" + k).ToString();
                Assert.Equal("01", Db.Scalar("select D0123 from D01 where D00 = @p0", branch));
                Assert.Contains("导入成功", Upload(Workbook(new[] { "党员基本信息汇总表" }, new[] { "基层党委", "导入党委" + k }, new string[0], new string[0],
                    new[] { "1", "导入党员" + k, "导入支部" + k, "11010119800102" + k.Substring(0, 4), "男", "", "1980-01-02", "", "正式党员", "", "", "", "", "", "", "正常", "否", "", "否", "" })));
                DataTable a = Db.Query("select A00, BJXA0111, A0104, A0141 from A01 where BJXA0112 = @p0", branch);
                person = a.Rows[0]["A00"].ToString();
                Assert.Equal("P1|1|01", a.Rows[0]["BJXA0111"] + "|" + a.Rows[0]["A0104"] + "|" + a.Rows[0]["A0141"]);
            }
            finally
            {
                if (person != null) Db.DropPerson(person);
                Db.Exec("delete from ZB02 where DmCod in (select B00 from B01 where B0101 = @p0)", "导入单位" + k);
                foreach (string t in new[] { "B99", "B01_Node_R", "D01_B01_R", "B01_D01_R", "B01" }) Db.Exec("delete from " + t + " where B00 in (select B00 from B01 where B0101 = @p0)", "导入单位" + k);
                if (branch != null) Db.DropOrgan(branch);
                Db.DropOrgan(top);
            }
        }

        [Fact]
        public void TransferPackageBringsTheMemberInWithTheBirthDate()
        {
            string branch = Db.Organ("转入支部", "631", "943"), a = Db.Person("TransferMember", branch);
            try
            {
                CookieContainer jar = LogOn();
                Send(jar, M + "Organ/ToOrganBrowse.do", null);
                string path = Regex.Match(Send(jar, "/datamove/ExportDown.do", "PartyPersonBrowse=true&PersonSingle=true&A01_ids=" + a + "&A_ids=A01&exportpic=false"),
                    "<b>path</b> ([^<]+)<").Groups[1].Value;
                byte[] zip;
                using (WebClient web = new WebClient()) zip = web.DownloadData(Site.Url + "/modules/datamove/ZipFolder/DataExport/" + string.Join("/", Array.ConvertAll(path.Split('/'), Uri.EscapeDataString)));
                Db.DropPerson(a);
                string file = Regex.Match(Upload(zip, "TransferDataMove/UpFile.do"), "Page_FileName: ([^<]+)<").Groups[1].Value;
                Assert.Contains("result: True", Send(jar, M + "TransferDataMove/ImportPerson.do", "filename=" + Uri.EscapeDataString(file) + "&bjxa0112=" + a + "=" + branch + "=TRUE"));
                Assert.StartsWith("1980-01-02", Db.Scalar("select A0107 from A01 where A00 = @p0 and BJXA0112 = @p1", a, branch).ToString());
            }
            finally { Db.DropPerson(a); Db.DropOrgan(branch); }
        }

        [Fact]
        public void WorkbookOfAnotherTitleIsRefused()
        {
            Assert.Contains("ErrorFile: True", Upload(Workbook(new[] { "其他表" }, new[] { "基层党委", "无" })));
        }

        [Fact]
        public void SyncSettingsPageWalksTheNodeTreeDownToTheChildNodes()
        {
            string child = Guid.NewGuid().ToString();
            try
            {
                Db.Exec("insert into Z_NodeTree (NodeID, ParentID, Name, FullName) values (@p0, @p1, '同步子节点', '同步子节点')", child, Db.Node);
                string menu = Site.Get(M + "Organ/ToOrganBrowse.do");
                string link = Regex.Match(menu, "href=\"([^\"]*ObbevikNodeConfigNodeTree.do[^\"]*)\"").Groups[1].Value.Replace("&amp;", "&");
                string root = Site.Get(link);
                Assert.Contains("value=\"" + Db.Node + "\"", root);
                Assert.Contains("ObbevikNodeConfigNodeTree.do?parentNodeID=" + Db.Node, root);
                Assert.Contains("value=\"" + child + "\"> 同步子节点", Site.Get(M + "ObbevikNodeConfig/ObbevikNodeConfigNodeTree.do?parentNodeID=" + Db.Node));
            }
            finally { Db.Exec("delete from Z_NodeTree where NodeID = @p0", child); }
        }

        [Fact]
        public void ReportUpwardCountsTheOrganisationsAndUnitsOfTheNode()
        {
            string top = Db.Organ("上报党委", "611", "940");
            int last = Convert.ToInt32(Db.Scalar("select isnull(max(ID), 0) from Z_InfoReportLog"));
            try
            {
                Assert.Contains("DataReport.do", Site.Get(M + "DataReport/DataReportConfig.do"));
                Site.Post(M + "DataReport/DataReport.do", "D", "1", "B", "1", "A", "0", "nodetag", "1");
                DataTable log = Db.Query("select OrgCount, NodeID from Z_InfoReportLog where ID > @p0", last);
                Assert.Equal(1, log.Rows.Count);
                Assert.True(Convert.ToInt32(log.Rows[0]["OrgCount"]) >= 1);
                Assert.Equal(Db.Node, log.Rows[0]["NodeID"].ToString());
            }
            finally { Db.Exec("delete from Z_InfoReportLog where ID > @p0", last); Db.DropOrgan(top); }
        }

        [Fact]
        public void BatchEntryAddsTheRecordToEveryChosenMemberInThePartySystem()
        {
            string branch = Db.Organ("录入支部", "631", "942"), a = Db.Person("录入甲", branch), b = Db.Person("录入乙", branch);
            try
            {
                CookieContainer jar = LogOn();
                Send(jar, M + "Organ/ToOrganBrowse.do", null);
                string page = Send(jar, M + "Controller/insertValue.do", "tableId=C04&type=&p_id=" + a + "," + b + "&personId=" + a + "|" + b + "|&insertValue=" +
                    WebUtility.UrlEncode("C0401|12.5||:C0407|2020-01-01||"));
                Assert.Contains("录入乙", page);
                DataTable c04 = Db.Query("select A00 from C04 where C0401 = '12.5' and C0407 = '2020-01-01' and C0499 = '1' and A00 in (@p0, @p1)", a, b);
                Assert.Equal(2, c04.Rows.Count);
            }
            finally { Db.DropPerson(a); Db.DropPerson(b); Db.DropOrgan(branch); }
        }

        [Fact]
        public void ReorderedReviewsAreStoredInTheOrderGiven()
        {
            string k = Guid.NewGuid().ToString("N").Substring(0, 8);
            string[] ids = new string[3];
            try
            {
                for (int i = 0; i < 3; i++)
                {
                    Site.Post(M + "Ywcheck/ywCheck.do", "option", "add", "name", "排序" + k + i,
                        "templateid", "d7000000-0000-4000-8000-000000000011", "xhtemplateid", "d7000000-0000-4000-8000-000000000012");
                    ids[i] = Db.Scalar("select Reviewid from s_review where Name = @p0", "排序" + k + i).ToString();
                    Db.Exec("update s_review set Pindex = @p0 where Reviewid = @p1", i - 3, ids[i]);
                }
                Site.Post(M + "Ywcheck/ywCheck.do", "option", "order", "ids", ids[2] + "," + ids[1] + "," + ids[0]);
                DataTable order = Db.Query("select Reviewid from s_review where Reviewid in (@p0, @p1, @p2) order by Pindex", ids[0], ids[1], ids[2]);
                Assert.Equal(ids[2] + ids[1] + ids[0], "" + order.Rows[0][0] + order.Rows[1][0] + order.Rows[2][0]);
            }
            finally
            {
                Db.Exec("delete from s_Review_Template_R where Reviewid in (select Reviewid from s_review where Name like @p0)", "排序" + k + "%");
                Db.Exec("delete from s_review where Name like @p0", "排序" + k + "%");
            }
        }

        [Fact]
        public void ListExportOfRowsSentAsXmlWritesThem()
        {
            string branch = Db.Organ("表格支部", "631", "973"), a = Db.Person("XmlListMember", branch);
            try
            {
                Db.Exec("insert into tempTableA00 (A00) values (@p0)", a);
                string xls = Site.Post(M + "report/A00Report.do", "keycount", "0",
                    "excelxml", "<NewDataSet><Table><name>XmlListMember</name></Table></NewDataSet>");
                Assert.Contains("XmlListMember", xls);
            }
            finally { Db.Exec("delete from tempTableA00 where A00 = @p0", a); Db.DropPerson(a); Db.DropOrgan(branch); }
        }

        [Fact]
        public void InformationFormsOfTwoMembersAreLinkedAsOneZip()
        {
            string branch = Db.Organ("采集支部", "631", "974"), a = Db.Person("采集甲", branch), b = Db.Person("采集乙", branch);
            try
            {
                string page = Site.Post(M + "report/ExportXxcjInfo2Excel.do", "template", "Dyxxcjb", "pclass", "P1", "selectedId", a + b);
                string file = Regex.Match(page, @"fileName: ([^<]+)<").Groups[1].Value.Trim();
                Assert.EndsWith(".zip", file);
                Site.Get("/" + string.Join("/", Array.ConvertAll(file.Split('\\'), Uri.EscapeDataString)));
                Assert.Equal("PK", Encoding.ASCII.GetString(Site.LastBytes, 0, 2));
            }
            finally { Db.DropPerson(a); Db.DropPerson(b); Db.DropOrgan(branch); }
        }
    }
}
