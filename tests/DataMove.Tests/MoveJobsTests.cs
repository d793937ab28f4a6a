using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace DataMove.Tests
{
    /// <summary>The export scope, the import helpers (package and local trees, parent check, info sets, member change,
    /// structure check), the transfer-in import and the cadre "same person" step, each as its page reaches it.</summary>
    public class MoveJobsTests
    {
        const string Top = "00000000-0000-0000-0000-000000000000";

        static string Id() { return Guid.NewGuid().ToString(); }

        [Fact]
        public void ExportScope_CountsTheOrganisationsUnitsAndMembersAndOffersTheirExport()
        {
            string d00 = Id(), b00 = Id();
            ImportTests.Organ(d00, "范围党委");
            ImportTests.Unit(b00, "范围单位");
            Db.Exec("update B01 set BJXB0198 = 1 where B00 = @p0; insert into D01_B01_R (RID, D00, B00) values (@p1, @p2, @p0)", b00, Id(), d00);
            string a00 = ImportTests.PartyMember(d00, "范围党员");
            Site site = new Site(2000);
            Assert.Contains("/datamove/InfosWindowAction.do?grpcod=A", site.Send("/datamove/ExportDataNavigationData.do", null));
            Assert.Contains("<td>A01</td>", site.Send("/datamove/InfosWindowAction.do?grpcod=A", null));

            string scope = site.Send("/datamove/GetDanweiIdByOganIdAction.do", "idsThen=&ids=" + d00);
            Assert.Contains("<th>组织</th><td>1</td>", scope);
            Assert.Contains("name=\"B01_ids\" value=\"" + b00 + "\"", scope);
            Assert.Contains("<th>人员</th><td>1（正式党员 1", scope);
            Assert.Contains("检查通过", site.Send("/datamove/CanExportDataAction.do", "idsThen=&ids=" + d00));
            Assert.Contains("不在本节点或不存在", site.Send("/datamove/GetDanweiIdByOganIdAction.do", "idsThen=&ids=" + Id()));
            ImportTests.Drop(d00, b00, a00);
        }

        [Fact]
        public void ImportHelpers_WalkThePackageTreeCheckAParentAndCountMembersLeftOut()
        {
            string parent = Id(), child = Id(), b00 = Id();
            ImportTests.Organ(parent, "包上级党委");
            ImportTests.Organ(child, "包下级支部");
            Db.Exec("update PartyMana_Hiber set DmParentCod = @p1, DmParentLev = 1 where DmCod = @p0", child, parent);
            ImportTests.Unit(b00, "包单位");
            string a00 = ImportTests.PartyMember(parent, "包内党员");
            Site site = new Site(2000);
            string page = site.Send("/datamove/ExportDown.do", "D01_ids=" + parent + "," + child + "&B01_ids=" + b00 + "&A01_ids=" + a00 + "&A_ids=A01&B_ids=B01&D_ids=D01&exportpic=false");
            byte[] zip = site.Download("/modules/datamove/ZipFolder/DataExport/" + Site.Value(page, "path"));
            string folder = Regex.Match(site.Upload("/datamove/LoadFileAction.do", "treepkg.zip", zip), "foldername=([^\"]+)").Groups[1].Value;

            Assert.Contains("<td>" + child + "</td><td>包下级支部</td>", site.Send("/datamove/OrganTreeFromXML.do?foldername=" + folder + "&parentid=New_" + parent, null));
            string nav = site.Send("/datamove/ImportDataNavigationAction.do?foldername=" + folder, null);
            Assert.Contains("/datamove/CheckRelation.do", nav);
            Assert.Contains("不可以", site.Send("/datamove/CheckRelation.do", "relationType=D&foldername=" + folder + "&LocalItem=New_" + parent + "&ParentItem=Local_" + child));
            Assert.Contains("可以：", site.Send("/datamove/CheckRelation.do", "relationType=D&foldername=" + folder + "&LocalItem=New_" + child + "&ParentItem=Local_" + parent));
            Assert.Contains("D01,", site.Send("/datamove/ShowInformationAction.do?grpcod=D&ids=D01&foldername=" + folder, null));

            string stayed = ImportTests.PartyMember(parent, "包外党员");
            Assert.Contains("人员：1 名", site.Send("/datamove/ImportDataCompareAction.do?filePath=" + folder, null));
            ImportTests.Drop(parent, b00, a00, stayed);
            ImportTests.Drop(child, null);
        }

        /// <summary>A member-change count that stops on a broken unit file leaves nothing behind: counting the whole
        /// package afterwards gives each local member left out of it once.</summary>
        [Fact]
        public void MemberChange_AfterACountThatFailedCountsEachMemberLeftOutOnce()
        {
            string d00 = Id(), b00 = Id();
            ImportTests.Organ(d00, "对比党委");
            ImportTests.Unit(b00, "对比单位");
            string a00 = ImportTests.PartyMember(d00, "对比包内党员");
            Site site = new Site(2000);
            string page = site.Send("/datamove/ExportDown.do", "D01_ids=" + d00 + "&B01_ids=" + b00 + "&A01_ids=" + a00 + "&A_ids=A01&B_ids=B01&D_ids=D01&exportpic=false");
            byte[] exported = site.Download("/modules/datamove/ZipFolder/DataExport/" + Site.Value(page, "path"));
            string folder = Regex.Match(site.Upload("/datamove/LoadFileAction.do", "comparepkg.zip", exported), "foldername=([^\"]+)").Groups[1].Value;
            MemoryStream zip = new MemoryStream();
            zip.Write(exported, 0, exported.Length);
            using (ZipArchive a = new ZipArchive(zip, ZipArchiveMode.Update, true))
            {
                a.GetEntry("B01.xml").Delete();
                using (StreamWriter w = new StreamWriter(a.CreateEntry("B01.xml").Open())) w.Write("<NewDataSet><B01>");
            }
            string broken = Regex.Match(site.Upload("/datamove/LoadFileAction.do", "brokenpkg.zip", zip.ToArray()), "foldername=([^\"]+)").Groups[1].Value;

            string stayed = ImportTests.PartyMember(d00, "对比包外党员");
            Assert.Contains("导入数据对比失败", site.Send("/datamove/ImportDataCompareAction.do?filePath=" + broken, null));
            Assert.Contains("人员：1 名", site.Send("/datamove/ImportDataCompareAction.do?filePath=" + folder, null));
            ImportTests.Drop(d00, b00, a00, stayed);
        }

        /// <summary>A package whose field list differs from here: the structure check lists each field that differs
        /// (a shorter one, one not here, one not in the package); a folder outside the import folder lists none.</summary>
        [Fact]
        public void StructureCheck_ListsTheFieldsThatDifferFromHere()
        {
            string d00 = Id();
            ImportTests.Organ(d00, "结构党委");
            Site site = new Site(2000);
            string page = site.Send("/datamove/ExportDown.do", "D01_ids=" + d00 + "&B01_ids=&A01_ids=&A_ids=A01&B_ids=B01&D_ids=D01&exportpic=false");
            byte[] exported = site.Download("/modules/datamove/ZipFolder/DataExport/" + Site.Value(page, "path"));
            MemoryStream zip = new MemoryStream();
            zip.Write(exported, 0, exported.Length);
            using (ZipArchive a = new ZipArchive(zip, ZipArchiveMode.Update, true))
            {
                ZipArchiveEntry e = a.GetEntry("infoStruct.xml");
                string xml;
                using (StreamReader r = new StreamReader(e.Open())) xml = r.ReadToEnd();
                xml = Regex.Replace(xml, "(<FldCod>A0101</FldCod>.*?<FieldLength>)100<", "${1}50<", RegexOptions.Singleline).Replace("<FldCod>A0187A</FldCod>", "<FldCod>A0199</FldCod>");
                e.Delete();
                using (StreamWriter w = new StreamWriter(a.CreateEntry("infoStruct.xml").Open(), new UTF8Encoding(false))) w.Write(xml);
            }
            string folder = Regex.Match(site.Upload("/datamove/LoadFileAction.do", "structpkg.zip", zip.ToArray()), "foldername=([^\"]+)").Groups[1].Value;
            string check = Regex.Match(site.Send("/datamove/ImportDataNavigationAction.do?foldername=" + folder, null), "href=\"(/datamove/CheckDataAction.do[^\"]*)\"").Groups[1].Value;

            string rows = site.Send(check.Replace("&amp;", "&"), null);
            Assert.Contains("<tr><td>A0101</td><td>A01</td><td>C</td><td>C</td><td>50</td><td>100</td><td>2</td></tr>", rows);
            Assert.Contains("<tr><td>A0199</td><td>A01</td>", rows);
            Assert.Matches("<tr><td>A0187A</td><td>A01</td><td>C</td>.*<td>4</td></tr>", rows);
            Assert.DoesNotContain("System.String", rows);
            Assert.DoesNotContain("<tr><td>A", site.Send("/datamove/CheckDataAction.do?foldername=../../../bin&A_ids=A01&B_ids=B01&D_ids=D01", null));
            ImportTests.Drop(d00, null);
        }

        [Fact]
        public void TransferIn_PlacesThePackagesOrganisationUnderTheChosenLocalOne()
        {
            string local = Id(), moved = Id(), b00 = Id();
            ImportTests.Organ(local, "转入上级");
            ImportTests.Organ(moved, "转入支部");
            ImportTests.Unit(b00, "转入单位");
            Site site = new Site(2000);
            string folder = ImportTests.PartyPackageUploaded(site, moved, b00);
            string nav = site.Send("/datamove/ImportDataZjzNavigationAction.do", "foldername=" + folder + "&toLocalOrgan=转入上级&MoveInDate=2026-12-01&toLocalOrgan_value=" + local);
            Assert.Contains("New_" + moved + "&gt;Local_" + local, nav.Replace(">Local_", "&gt;Local_"));
            string first = site.Send("/datamove/ImportDataAction.do", ImportTests.HiddenFields(nav, "/datamove/ImportDataAction.do")
                + "&B01_ids_Rule=&D01_ids_Rule=" + Uri.EscapeDataString("New_" + moved + ">Local_" + local));
            ImportTests.RunStages(site, first, "/datamove/ImportShowWindow.do");
            Assert.Equal(1, Db.Count("select count(*) from PartyMana_Hiber where DmCod = @p0 and DmParentCod = @p1 and DmParentLev = 1", moved, local));
            Assert.Contains("没有找到数据包", site.Send("/datamove/ImportDataZjzNavigationAction.do", "foldername=../../x&toLocalOrgan=&MoveInDate=&toLocalOrgan_value=" + local));
            ImportTests.Drop(moved, b00);
            ImportTests.Drop(local, null);
        }

        [Fact]
        public void CadreSamePerson_RewritesThePackagesIdToTheLocalOne()
        {
            string a00 = Id(), b00 = Id(), local = Id();
            ImportTests.Unit(b00, "同人单位");
            Db.Exec("insert into A01 (A00, A0101, A0104) values (@p0, '包中干部', '1'), (@p1, '本地同一人', '1')", a00, local);
            Site site = new Site(1011);
            string page = site.Send("/gbdatamove/ExportDown.do", "A01_ids=" + a00 + "&B01_ids=" + b00 + "&A_ids=A01&B_ids=B01");
            byte[] zip = site.Download("/modules/gbxxgl/ZipFolder/DataExport/" + Site.Value(page, "path"));
            ImportTests.Drop(null, null, a00);
            string up = site.Upload("/gbdatamove/LoadFileAction.do", "gbpkg.zip", zip);
            string folder = Regex.Match(up, "foldername=([^\"]+)").Groups[1].Value;
            Assert.Contains("A01,", site.Send("/gbdatamove/GBShowInformationAction.do?grpcod=A&ids=A01&foldername=" + folder, null));
            Assert.Contains("<td>B01</td>", site.Send("/gbdatamove/InfosWindowAction.do?grpcod=B", null));
            Assert.Contains("/gbdatamove/UpdateA00.do", site.Send("/gbdatamove/PersonMatchingAction.do", null));

            string form = Regex.Match(site.Send("/gbdatamove/PersonMatchingAction.do", null), "<form method=\"post\" action=\"/gbdatamove/UpdateA00.do\">.*?</form>").Value;
            string empty = "";
            foreach (Match m in Regex.Matches(form, "name=\"([^\"]+)\"( value=\"([^\"]*)\")?"))
                empty += (empty == "" ? "" : "&") + m.Groups[1].Value + "=" + m.Groups[3].Value;
            Assert.Contains("未作改动", site.Send("/gbdatamove/UpdateA00.do", empty));   // the form left empty
            Assert.Equal(0, Db.Count("select count(*) from A01_ImportRelation where A00 = '' or ImportA00 = ''"));
            site.Send("/gbdatamove/UpdateA00.do", "importa00=" + a00 + ",&a00=" + local + ",");
            Assert.Matches(local + "</td>.*覆盖", site.Send("/gbdatamove/PersonMatchingAction.do", null));
            Assert.DoesNotContain(a00, site.Send("/gbdatamove/PersonMatchingAction.do", null));
            Assert.Equal(1, Db.Count("select count(*) from A01_ImportRelation where A00 = @p0 and ImportA00 = @p1", local, a00));
            ImportTests.Drop(null, b00, local);
        }
    }
}
