using System;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace DataMove.Tests
{
    /// <summary>Each job's export, then the import of that package on this machine, and the matching rules the imports rest on.</summary>
    public class ImportTests
    {
        const string Top = "00000000-0000-0000-0000-000000000000";

        static string Id() { return Guid.NewGuid().ToString(); }

        internal static void Unit(string b00, string name)
        {
            Db.Exec("insert into B01 (B00, B0101, B0104) values (@p0, @p1, @p1); insert into ZB02 (DmCod, DmCpt, DmLevCod) values (@p0, @p1, '');"
                + " insert into ZB02_Hiber (DmCod, DmParentCod, DmParentLev) values (@p0, @p2, 0)", b00, name, Top);
        }

        internal static void Organ(string d00, string name)
        {
            Db.Exec("insert into PartyMana (DmCod, DmCpt, DmLevCod, CanMana) values (@p0, @p1, '', 1); insert into PartyMana_Hiber (DmCod, DmParentCod, DmParentLev) values (@p0, @p2, 0);"
                + " insert into D01 (D00, D0101, D0121) values (@p0, @p1, '611'); insert into D01_Node_R (D00, NodeID) values (@p0, @p3)", d00, name, Top, Db.Root);
        }

        internal static void Drop(string d00, string b00, params string[] a00s)
        {
            Db.Exec("delete from PartyMana where DmCod = @p0; delete from PartyMana_Hiber where DmCod = @p0; delete from D01 where D00 = @p0; delete from D01_Node_R where D00 = @p0;"
                + " delete from D01_B01_R where D00 = @p0 or B00 = @p1; delete from B01 where B00 = @p1; delete from ZB02 where DmCod = @p1; delete from ZB02_Hiber where DmCod = @p1;"
                + " delete from B01_Node_R where B00 = @p1", d00 ?? "", b00 ?? "");
            foreach (string a00 in a00s) Db.Exec("delete from A01 where A00 = @p0; delete from A01_Node_R where A00 = @p0", a00);
        }

        /// <summary>The hidden fields of the page's form posting to action, as a request body.</summary>
        internal static string HiddenFields(string page, string action)
        {
            Match form = Regex.Match(page, "<form method=\"post\" action=\"" + Regex.Escape(action) + "\">(.*?)</form>", RegexOptions.Singleline);
            if (!form.Success) return null;
            StringBuilder sb = new StringBuilder();
            foreach (Match m in Regex.Matches(form.Groups[1].Value, "name=\"([^\"]+)\" value=\"([^\"]*)\""))
                sb.Append(sb.Length > 0 ? "&" : "").Append(m.Groups[1].Value).Append('=').Append(Uri.EscapeDataString(m.Groups[2].Value));
            return sb.ToString();
        }

        /// <summary>Follows the staged import's "continue" form until the last stage; the last page.</summary>
        internal static string RunStages(Site site, string page, string showWindow)
        {
            for (int i = 0; i < 10; i++)
            {
                string next = HiddenFields(page, showWindow);
                if (next == null) break;
                page = site.Send(showWindow, next);
            }
            Assert.Equal("True", Site.Value(page, "FLAGEnd"));
            return page;
        }

        /// <summary>A party package of one organisation, its unit and the given members, uploaded back; its folder.</summary>
        internal static string PartyPackageUploaded(Site site, string d00, string b00, params string[] a00s)
        {
            string page = site.Send("/datamove/ExportDown.do", "D01_ids=" + d00 + "&B01_ids=" + b00 + "&A01_ids=" + string.Join(",", a00s) + "&A_ids=A01&B_ids=B01&D_ids=D01&exportpic=false");
            byte[] zip = site.Download("/modules/datamove/ZipFolder/DataExport/" + Site.Value(page, "path"));
            Drop(d00, b00, a00s);
            return Regex.Match(site.Upload("/datamove/LoadFileAction.do", "partypkg.zip", zip), "foldername=([^\"]+)").Groups[1].Value;
        }

        internal static string PartyMember(string d00, string name)
        {
            string a00 = Id();
            Db.Exec("insert into A01 (A00, A0101, BJXA0111, BJXA0112) values (@p0, @p1, 'P1', @p2)", a00, name, d00);
            return a00;
        }

        [Fact]
        public void PartyPackage_ExportThenImport_RestoresOrganisationUnitAndMember()
        {
            string d00 = Id(), b00 = Id();
            Organ(d00, "导入党委" + d00.Substring(0, 4));
            Unit(b00, "导入单位" + b00.Substring(0, 4));
            Db.Exec("insert into D01_B01_R (RID, D00, B00) values (@p0, @p1, @p2)", Id(), d00, b00);
            string a00 = PartyMember(d00, "导入党员");
            Site site = new Site(2000);
            string folder = PartyPackageUploaded(site, d00, b00, a00);

            string nav = site.Send("/datamove/ImportDataNavigationAction.do?foldername=" + folder, null);
            string first = site.Send("/datamove/ImportDataAction.do", HiddenFields(nav, "/datamove/ImportDataAction.do")
                + "&A01_ids=&A01_ids_Rule=&B01_ids=&D01_ids=&bjxa0112Str=&B01_ids_Rule=" + b00 + "%3E" + Top + "&D01_ids_Rule=" + d00 + "%3E" + Top);
            Assert.Contains("单位导入完成", first);
            string last = RunStages(site, first, "/datamove/ImportShowWindow.do");
            Assert.Contains("全部导入成功", last);
            Assert.Equal(1, Db.Count("select count(*) from B01 where B00 = @p0", b00));
            Assert.Equal(1, Db.Count("select count(*) from D01 d join PartyMana p on p.DmCod = d.D00 where d.D00 = @p0", d00));
            Assert.Equal(1, Db.Count("select count(*) from A01 where A00 = @p0 and BJXA0112 = @p1", a00, d00));
        }

        [Fact]
        public void PartyPersonMatching_AddsAnAbsentMemberAndOverwritesOneThatIsHere()
        {
            string d00 = Id(), b00 = Id();
            Organ(d00, "比对党委");
            Unit(b00, "比对单位");
            string gone = PartyMember(d00, "不在本地"), here = PartyMember(d00, "仍在本地");
            Site site = new Site(2000);
            string page = site.Send("/datamove/ExportDown.do", "D01_ids=" + d00 + "&B01_ids=" + b00 + "&A01_ids=" + gone + "," + here + "&A_ids=A01&B_ids=B01&D_ids=D01&exportpic=false");
            byte[] zip = site.Download("/modules/datamove/ZipFolder/DataExport/" + Site.Value(page, "path"));
            Drop(d00, b00, gone);
            string folder = Regex.Match(site.Upload("/datamove/LoadFileAction.do", "partypkg.zip", zip), "foldername=([^\"]+)").Groups[1].Value;

            string match = site.Send("/datamove/PersonMatchingAction.do?foldername=" + folder + "&organs=&flag=", null);
            Assert.Matches(gone + "</td>.*New_增加", match);
            Assert.Matches(here + "</td>.*Update_覆盖", match);
            Drop(null, null, here);
        }

        /// <summary>A whole export (整体导出) of the node's units, organisations and members, uploaded back: the unit and
        /// organisation matchings list each of them and the import brings them and the members back, the units on the
        /// party unit tree and form and in the next whole export.</summary>
        [Fact]
        public void WholePackage_ExportThenImport_ListsAndRestoresItsUnitsAndOrganisations()
        {
            string d1 = Id(), d2 = Id(), b1 = Id(), b2 = Id();
            Organ(d1, "整体导入党委甲");
            Organ(d2, "整体导入党委乙");
            Unit(b1, "整体导入单位甲");
            Unit(b2, "整体导入单位乙");
            Db.Exec("update ZB02_Hiber set DmParentCod = @p0, DmParentLev = 1 where DmCod = @p1; update B01 set BJXB0198 = 1 where B00 in (@p0, @p1);"
                + " insert into B01_Node_R (B00, NodeID, PK) values (@p0, @p2, 1), (@p1, @p2, 1)", b1, b2, Db.Root);
            string a1 = PartyMember(d1, "整体导入甲"), a2 = PartyMember(d2, "整体导入乙");
            Db.Exec("insert into A01_Node_R (A00, NodeID, pk) values (@p0, @p2, '1'), (@p1, @p2, '1')", a1, a2, Db.Root);
            Site site = new Site(2000);
            string whole = "D01_ids=&D01_idsThenBelow=&B01_ids=&A01_ids=&A_ids=A01&B_ids=B01&D_ids=D01&exportpic=false&FlagAll=true", page = site.Send("/datamove/ExportDown.do", whole);
            byte[] zip = site.Download("/modules/datamove/ZipFolder/DataExport/" + Site.Value(page, "path"));
            Drop(d1, b1, a1);
            Drop(d2, b2, a2);
            string folder = Regex.Match(site.Upload("/datamove/LoadFileAction.do", "wholepkg.zip", zip), "foldername=([^\"]+)").Groups[1].Value;

            string units = site.Send("/datamove/DanweiMatchingAction.do?foldername=" + folder, null);
            Assert.Matches(b1 + "</td><td>整体导入单位甲</td>.*增加", units);
            Assert.Contains(b2 + "</td><td>整体导入单位乙</td>", site.Send("/datamove/UnitTreeFromXML.do?foldername=" + folder + "&parentid=New_" + b1, null));
            string match = site.Send("/datamove/OrganMatchingAction.do", HiddenFields(units, "/datamove/OrganMatchingAction.do"));
            Assert.Matches(d1 + "</td><td>整体导入党委甲</td>.*增加", match);
            Assert.Matches(d2 + "</td><td>整体导入党委乙</td>.*增加", match);
            string nav = site.Send("/datamove/ImportDataNavigationAction.do?foldername=" + folder, null);
            RunStages(site, site.Send("/datamove/ImportDataAction.do", HiddenFields(nav, "/datamove/ImportDataAction.do")
                + "&A01_ids=&A01_ids_Rule=&B01_ids=&B01_ids_Rule=" + b1 + "%3E" + Top + "," + b2 + "%3E" + b1 + "&D01_ids=&bjxa0112Str=&D01_ids_Rule=" + d1 + "%3E" + Top + "," + d2 + "%3E" + Top), "/datamove/ImportShowWindow.do");
            Assert.Equal(2, Db.Count("select count(*) from B01 b join ZB02_Hiber h on h.DmCod = b.B00 join B01_Node_R r on r.B00 = b.B00"
                + " where (b.B00 = @p0 and h.DmParentCod = @p2) or (b.B00 = @p1 and h.DmParentCod = @p0)", b1, b2, Top));
            Assert.Equal(2, Db.Count("select count(*) from D01 d join PartyMana p on p.DmCod = d.D00 join D01_Node_R r on r.D00 = d.D00 where d.D00 in (@p0, @p1)", d1, d2));
            Assert.Equal(2, Db.Count("select count(*) from A01 where (A00 = @p0 and BJXA0112 = @p2) or (A00 = @p1 and BJXA0112 = @p3)", a1, a2, d1, d2));
            Assert.Contains("整体导入单位乙", site.Send("/dyxxgl/Manage/Unit/UnitTree.do?NodeID=" + Db.Root + "&parentid=" + b1, null));
            Assert.Contains("value=\"整体导入单位甲\"", site.Send("/dyxxgl/Manage/Unit/EditUnitInfo.do?nodeid=" + Db.Root + "&unitid=" + b1, null));
            page = site.Send("/datamove/ExportDown.do", whole);
            Assert.Contains(b1, Site.EntryText(site.Download("/modules/datamove/ZipFolder/DataExport/" + Site.Value(page, "path")), "B01.xml"));
            Drop(d1, b1, a1);
            Drop(d2, b2, a2);
        }

        [Fact]
        public void PartyOrganMatching_RefusesAnOrganisationHeldByAnotherNode()
        {
            string d00 = Id(), b00 = Id();
            Organ(d00, "他节点党委");
            Unit(b00, "他节点单位");
            Site site = new Site(2000);
            string page = site.Send("/datamove/ExportDown.do", "D01_ids=" + d00 + "&B01_ids=" + b00 + "&A01_ids=&A_ids=A01&B_ids=B01&D_ids=D01&exportpic=false");
            byte[] zip = site.Download("/modules/datamove/ZipFolder/DataExport/" + Site.Value(page, "path"));
            string folder = Regex.Match(site.Upload("/datamove/LoadFileAction.do", "partypkg.zip", zip), "foldername=([^\"]+)").Groups[1].Value;

            Assert.Contains("覆盖", site.Send("/datamove/OrganMatchingAction.do", "foldername=" + folder + "&units=New_" + b00));
            Db.Exec("update D01_Node_R set NodeID = @p1 where D00 = @p0", d00, Id());
            Assert.Contains("NOTNODE", site.Send("/datamove/OrganMatchingAction.do", "foldername=" + folder + "&units=New_" + b00));
            Drop(d00, b00);
        }

        [Fact]
        public void PartyUnitMatching_ListsOnlyTheChildUnitsThisNodeHolds()
        {
            string top = Id(), mine = Id(), other = Id();
            Unit(top, "本节点上级单位");
            Unit(mine, "本节点下级单位");
            Unit(other, "他节点下级单位");
            Db.Exec("update B01 set BJXB0198 = 1 where B00 in (@p0, @p1, @p2); update ZB02_Hiber set DmParentCod = @p0, DmParentLev = 1 where DmCod in (@p1, @p2);"
                + " insert into B01_Node_R (B00, NodeID) values (@p0, @p3), (@p1, @p3), (@p2, @p4)", top, mine, other, Db.Root, Id());
            string page = new Site(2000).Send("/datamove/DanweiMatchingAction.do", null);
            Drop(null, top);
            Drop(null, mine);
            Drop(null, other);
            Assert.Contains("<td>" + top + "</td>", page);
            Assert.Contains("<td>" + mine + "</td>", page);
            Assert.DoesNotContain(other, page);
        }

        /// <summary>A cadre package of one person and unit, exported, dropped here and uploaded through the module's upload.</summary>
        static void CadrePackageUploaded(Site site, string upload, string a00, string b00)
        {
            Unit(b00, "干部单位" + b00.Substring(0, 4));
            Db.Exec("insert into A01 (A00, A0101, A0104) values (@p0, '导入干部', '1')", a00);
            string page = site.Send("/gbdatamove/ExportDown.do", "A01_ids=" + a00 + "&B01_ids=" + b00 + "&A_ids=A01&B_ids=B01");
            byte[] zip = site.Download("/modules/gbxxgl/ZipFolder/DataExport/" + Site.Value(page, "path"));
            Drop(null, b00, a00);
            Assert.Contains("gbpkg", site.Upload(upload, "gbpkg.zip", zip));
        }

        static string CadreImportForm(string a00, string b00)
        {
            return "A01_ids=&A01_ids_Rule=" + a00 + "&B01_ids=&B01_ids_Rule=" + b00 + "%3E" + Top + "&D01_ids=&D01_ids_Rule=&A_ids=A01&B_ids=B01&D_ids="
                + "&datarule=&danweiStr=&bjxa0112Str=&FlagOfLocalSystem=&ishavegk=false&ishaveglcs=false&ishavegbsf=false&B01_ids_status=";
        }

        [Fact]
        public void CadrePackage_ExportThenImport_MatchesAndRestoresThePerson()
        {
            string a00 = Id(), b00 = Id();
            Site site = new Site(1011);
            CadrePackageUploaded(site, "/gbdatamove/LoadFileAction.do", a00, b00);
            Assert.Matches(a00 + "</td>.*增加", site.Send("/gbdatamove/PersonMatchingAction.do", null));

            string last = RunStages(site, site.Send("/gbdatamove/ImportDataAction.do", CadreImportForm(a00, b00)), "/datamove/zaldetor/ImportShowWindow.do");
            Assert.DoesNotContain("失败", last);
            Assert.Equal(1, Db.Count("select count(*) from A01 where A00 = @p0", a00));
            Assert.Equal(1, Db.Count("select count(*) from B01 where B00 = @p0", b00));
        }

        /// <summary>An import request without the unit and person supplement fields (danweiStr, bjxa0112Str) imports as one
        /// with them left empty.</summary>
        [Fact]
        public void CadrePackage_ImportWithoutTheSupplementFields_RestoresThePerson()
        {
            string a00 = Id(), b00 = Id();
            Site site = new Site(1011);
            CadrePackageUploaded(site, "/gbdatamove/LoadFileAction.do", a00, b00);
            string form = CadreImportForm(a00, b00).Replace("&danweiStr=", "").Replace("&bjxa0112Str=", "");
            string last = RunStages(site, site.Send("/gbdatamove/ImportDataAction.do", form), "/datamove/zaldetor/ImportShowWindow.do");
            Assert.DoesNotContain("失败", last);
            Assert.Equal(1, Db.Count("select count(*) from A01 where A00 = @p0", a00));
        }

        [Fact]
        public void CadrePersonMatching_MarksAPersonThatIsHereForOverwrite()
        {
            string a00 = Id(), b00 = Id();
            Site site = new Site(1011);
            CadrePackageUploaded(site, "/gbdatamove/LoadFileAction.do", a00, b00);
            Db.Exec("insert into A01 (A00, A0101) values (@p0, '本地干部')", a00);
            string page = site.Send("/gbdatamove/PersonMatchingAction.do", null);
            Assert.Matches(a00 + "</td>.*覆盖", page);
            Drop(null, null, a00);
        }

        [Fact]
        public void PartyModuleCadreVariant_UploadMatchAndImport_RestoresThePerson()
        {
            string a00 = Id(), b00 = Id();
            Site site = new Site(2000);
            CadrePackageUploaded(site, "/datamove/zaldetor/LoadFileAction.do", a00, b00);
            Assert.Equal("A01", Site.Value(site.Send("/datamove/zaldetor/ImportGBDataNavigationAction.do", null), "strTblCod"));
            Assert.Matches(b00 + "</td>.*增加", site.Send("/datamove/zaldetor/DanweiMatchingAction.do", null));
            Assert.Matches(a00 + "</td>.*增加", site.Send("/datamove/zaldetor/PersonMatchingAction.do", null));

            string last = RunStages(site, site.Send("/datamove/zaldetor/ImportDataAction.do", CadreImportForm(a00, b00)), "/datamove/zaldetor/ImportShowWindow.do");
            Assert.DoesNotContain("失败", last);
            Assert.Equal(1, Db.Count("select count(*) from A01 where A00 = @p0", a00));
        }

        /// <summary>Opened before any upload (no package folder in the session), the party module's cadre unit and person matching pages list nothing.</summary>
        [Fact]
        public void PartyModuleCadreVariant_BeforeAnUpload_MatchesNothing()
        {
            Site site = new Site(2000);
            Assert.Contains("<h1>DanweiMatchingAction</h1>", site.Send("/datamove/zaldetor/DanweiMatchingAction.do", null));
            Assert.Contains("<h1>PersonMatchingAction</h1>", site.Send("/datamove/zaldetor/PersonMatchingAction.do", null));
        }

        /// <summary>A cadre package whose file name has no dot is uploaded on the party module's cadre upload and its unit matched.</summary>
        [Fact]
        public void PartyModuleCadreVariant_APackageWhoseNameHasNoDot_IsUploaded()
        {
            string a00 = Id(), b00 = Id();
            Site site = new Site(2000);
            Unit(b00, "干部单位" + b00.Substring(0, 4));
            Db.Exec("insert into A01 (A00, A0101, A0104) values (@p0, '导入干部', '1')", a00);
            byte[] zip = site.Download("/modules/gbxxgl/ZipFolder/DataExport/" + Site.Value(site.Send("/gbdatamove/ExportDown.do", "A01_ids=" + a00 + "&B01_ids=" + b00 + "&A_ids=A01&B_ids=B01"), "path"));
            Drop(null, b00, a00);
            Assert.Contains("gbpkg", site.Upload("/datamove/zaldetor/LoadFileAction.do", "gbpkg", zip));
            Assert.Matches(b00 + "</td>.*增加", site.Send("/datamove/zaldetor/DanweiMatchingAction.do", null));
        }

        [Fact]
        public void CadreSubmission_IsServedEncryptedUnderItsTypeExtension()
        {
            string a00 = Id();
            Db.Exec("insert into A01 (A00, A0101, BJXA0109) values (@p0, '上报干部', '1')", a00);
            Site site = new Site(1011);
            string gb = Regex.Match(site.Send("/gbdatamove/ZENVEREXExportDown.do", "type=&a00s=" + a00 + "&a0101s=&title=&SubmittedPerson=p&SubmittedTel=1"), "href=\"([^\"]+)\"").Groups[1].Value;
            string all = Regex.Match(site.Send("/gbdatamove/ZENVEREXExportDown.do", "type=all&a00s=&a0101s=&title=&SubmittedPerson=p&SubmittedTel=1"), "href=\"([^\"]+)\"").Groups[1].Value;
            Drop(null, null, a00);
            Assert.EndsWith(".gb", gb);
            Assert.EndsWith(".ldgb", all);
            byte[] package = site.Download(gb);
            Assert.True(package.Length >= 2048 && package.Length % 2064 == 0, "an AES block per 2048 bytes: " + package.Length);
            Assert.False(package[0] == 'P' && package[1] == 'K', "the zip is not served in the clear");
        }

        [Fact]
        public void MessageBag_ExportThenImport_QueuesTheMessageForReceipt()
        {
            string msgid = Id();
            Db.Exec("insert into Z_SendQueue (MsgID, MsgType, SourceNodeID, PhysicalNodeID, NodeList, EventType, MsgText, ReceiveTime, MsgState, MsgVersion, PackageID, MsgLevel, SystemID)"
                + " values (@p0, '2', @p1, @p1, '', 'webmsg_party', '<x/>', getdate(), 1, '1', @p2, 1, 2000)", msgid, Db.Root, Id());
            Site site = new Site(2000);
            string href = Regex.Match(site.Send("/datamoveobbevik/ExportAction.do", "operate=1&SystemType=WW&bagsize=5000"), "href=\"(/modules/DataMoveObbevik/ExportBag/[^\"]+\\.rar)\"").Groups[1].Value;
            string up = site.Upload("/datamoveobbevik/LoadFileAction.do", "bag.rar", site.Download(href), "systemtype", "WW");
            string page = site.Send("/datamoveobbevik/ImportPanel.do", HiddenFields(up, "/datamoveobbevik/ImportPanel.do"));
            Assert.True(page.Contains("处理消息"), page);
            Assert.Equal(1, Db.Count("select count(*) from Z_ReceiveQueue where MsgID = @p0", msgid));
            Assert.Equal(1, Db.Count("select count(*) from Message_Index_R where MsgID = @p0", msgid));
        }

        [Fact]
        public void MessageBag_Import_SettlesEarlierPendingMessageAndKeepsDealTimeNull()
        {
            string msgid = Id(), pending = Id();
            Db.Exec("insert into Z_SendQueue (MsgID, MsgType, SourceNodeID, PhysicalNodeID, NodeList, EventType, MsgText, ReceiveTime, MsgState, MsgVersion, PackageID, MsgLevel, SystemID)"
                + " values (@p0, '2', @p1, @p1, '', 'webmsg_party', '<x/>', getdate(), 1, '1', @p2, 1, 2000)", msgid, Db.Root, Id());
            Db.Exec("insert into Z_ReceiveQueue (MsgID, MsgType, SourceNodeID, PhysicalNodeID, NodeList, EventType, MsgText, ReceiveTime, MsgState, MsgVersion, PackageID, MsgLevel, SystemID)"
                + " values (@p0, '5', @p1, @p1, '', 'webmsg_party', '<x/>', getdate(), 1, '1', @p2, 1, 2000); insert into Message_Index_R (MsgID, [Index], State) values (@p0, @p2, 1)", pending, Db.Root, Id());
            Site site = new Site(2000);
            string href = Regex.Match(site.Send("/datamoveobbevik/ExportAction.do", "operate=1&SystemType=WW&bagsize=5000"), "href=\"(/modules/DataMoveObbevik/ExportBag/[^\"]+\\.rar)\"").Groups[1].Value;
            string up = site.Upload("/datamoveobbevik/LoadFileAction.do", "bag.rar", site.Download(href), "systemtype", "WW");
            site.Send("/datamoveobbevik/ImportPanel.do", HiddenFields(up, "/datamoveobbevik/ImportPanel.do"));
            Assert.Equal(2, Db.Count("select State from Message_Index_R where MsgID = @p0", pending));
            Assert.Equal(1, Db.Count("select count(*) from Z_ReceiveQueue where MsgID = @p0 and DealTime is null", msgid));
        }
    }
}
