using System;
using System.Text.RegularExpressions;
using Xunit;

namespace DataMove.Tests
{
    public class DataMoveTests
    {
        const string Top = "00000000-0000-0000-0000-000000000000";

        static void Unit(string b00, string name)
        {
            Db.Exec("insert into B01 (B00, B0101, B0104) values (@p0, @p1, @p1)", b00, name);
            Db.Exec("insert into ZB02 (DmCod, DmCpt, DmLevCod) values (@p0, @p1, '')", b00, name);
            Db.Exec("insert into ZB02_Hiber (DmCod, DmParentCod, DmParentLev) values (@p0, @p1, 0)", b00, Top);
        }

        static void DropUnit(string b00)
        {
            Db.Exec("delete from B01 where B00 = @p0; delete from ZB02 where DmCod = @p0; delete from ZB02_Hiber where DmCod = @p0; delete from B01_Node_R where B00 = @p0", b00);
        }

        /// <summary>Exports a cadre package of one person and unit; its zip as the site serves it.</summary>
        static byte[] CadrePackage(Site site, string a00, string b00)
        {
            string page = site.Send("/gbdatamove/ExportDown.do", "A01_ids=" + a00 + "&B01_ids=" + b00 + "&A_ids=A01&B_ids=B01");
            string path = Site.Value(page, "path");
            Assert.False(string.IsNullOrEmpty(path), page);
            return site.Download("/modules/gbxxgl/ZipFolder/DataExport/" + path);
        }

        [Fact]
        public void CadrePackage_ExportThenImport_RestoresTheUnit()
        {
            string a00 = Guid.NewGuid().ToString(), b00 = Guid.NewGuid().ToString();
            Unit(b00, "导出单位" + b00.Substring(0, 4));
            Db.Exec("insert into A01 (A00, A0101) values (@p0, '导出人员')", a00);
            Site site = new Site(1011);
            byte[] zip = CadrePackage(site, a00, b00);
            Assert.Contains(a00, Site.EntryText(zip, "A01.xml"));
            Assert.Contains(b00, Site.EntryText(zip, "B01.xml"));

            DropUnit(b00);
            Assert.Contains("gbpkg", site.Upload("/gbdatamove/LoadFileAction.do", "gbpkg.zip", zip));
            Assert.Contains("增加", site.Send("/gbdatamove/DanweiMatchingAction.do", null));
            string done = site.Send("/gbdatamove/ImportDataAction.do", "A01_ids=&A01_ids_Rule=&B01_ids=&D01_ids=&D01_ids_Rule=&A_ids=A01&B_ids=B01&D_ids="
                + "&B01_ids_Rule=" + b00 + "%3E" + Top + "&datarule=&danweiStr=&bjxa0112Str=&FlagOfLocalSystem=&ishavegk=false&ishaveglcs=false&ishavegbsf=false&B01_ids_status=");
            Assert.Contains("单位导入完成", done);
            Assert.Equal(1, Db.Count("select count(*) from B01 where B00 = @p0", b00));
            Assert.Equal(1, Db.Count("select count(*) from ZB02_Hiber where DmCod = @p0", b00));
            Assert.Contains("dwid=" + b00, site.Send("/gbxxgl/NewOrgTreeAction.do?forward=tree&nodeid=&nodetype=Root", null));
        }

        [Fact]
        public void CadreMatching_MarksAUnitThatIsHereForOverwrite()
        {
            string a00 = Guid.NewGuid().ToString(), b00 = Guid.NewGuid().ToString();
            Unit(b00, "已有单位" + b00.Substring(0, 4));
            Site site = new Site(1011);
            site.Upload("/gbdatamove/LoadFileAction.do", "gbpkg.zip", CadrePackage(site, a00, b00));
            string page = site.Send("/gbdatamove/DanweiMatchingAction.do", null);
            Assert.Contains("覆盖", page);
            Assert.DoesNotContain("增加", page);
        }

        /// <summary>Opened before any upload (no package folder in the session), the cadre import's navigation page says
        /// no package was found, and the unit and person matching pages it links list nothing.</summary>
        [Fact]
        public void CadreImport_BeforeAnUpload_SaysNoPackageAndMatchesNothing()
        {
            Site site = new Site(1011);
            Assert.Contains("没有找到压缩包", site.Send("/gbdatamove/ImportGBDataNavigationAction.do", null));
            Assert.Contains("<h1>DanweiMatchingAction</h1>", site.Send("/gbdatamove/DanweiMatchingAction.do", null));
            Assert.Contains("<h1>PersonMatchingAction</h1>", site.Send("/gbdatamove/PersonMatchingAction.do", null));
        }

        /// <summary>A damaged zip uploaded on the cadre form upload is answered with the unpacking error, not as uploaded.</summary>
        [Fact]
        public void FormUpload_ADamagedZip_IsNotReportedAsUploaded()
        {
            Site site = new Site(1011);
            string page = site.Upload("/gbdatamove/UploadFileAction.do", "rmb.zip", System.Text.Encoding.UTF8.GetBytes("not a zip"), "hidOptType", "rmbeditor");
            Assert.Equal("False", Site.Value(page, "success"));
        }

        [Fact]
        public void PartyPackage_ExportThenUpload_ListsItsInfoSets()
        {
            string d00 = Guid.NewGuid().ToString(), b00 = Guid.NewGuid().ToString(), a00 = Guid.NewGuid().ToString();
            Db.Exec("insert into PartyMana (DmCod, DmCpt, DmLevCod, CanMana) values (@p0, '导出党委', '', 1); insert into PartyMana_Hiber (DmCod, DmParentCod, DmParentLev) values (@p0, @p1, 0)", d00, Top);
            Db.Exec("insert into D01 (D00, D0101, D0121) values (@p0, '导出党委', '611'); insert into D01_Node_R (D00, NodeID) values (@p0, @p1)", d00, Db.Root);
            Unit(b00, "党委单位");
            Db.Exec("insert into D01_B01_R (RID, D00, B00) values (@p0, @p1, @p2)", Guid.NewGuid().ToString(), d00, b00);
            Db.Exec("insert into A01 (A00, A0101, BJXA0111, BJXA0112) values (@p0, '党员', 'P1', @p1)", a00, d00);
            Site site = new Site(2000);
            string page = site.Send("/datamove/ExportDown.do", "D01_ids=" + d00 + "&B01_ids=" + b00 + "&A01_ids=" + a00 + "&A_ids=A01&B_ids=B01&D_ids=D01&exportpic=false");
            byte[] zip = site.Download("/modules/datamove/ZipFolder/DataExport/" + Site.Value(page, "path"));
            Assert.Contains(d00, Site.EntryText(zip, "D01.xml"));
            Assert.Contains("ConfigFile.xml;", Site.Entries(zip));

            string folder = Regex.Match(site.Upload("/datamove/LoadFileAction.do", "partypkg.zip", zip), "foldername=([^\"]+)").Groups[1].Value;
            string nav = site.Send("/datamove/ImportDataNavigationAction.do?foldername=" + folder, null);
            Assert.Equal("D01", Site.Value(nav, "strTblCodd"));
            Assert.Equal("B01", Site.Value(nav, "strTblCodb"));
        }

        [Fact]
        public void MessageBag_Export_PacksTheQueuedMessageAndUploadUnpacksIt()
        {
            string msgid = Guid.NewGuid().ToString();
            Db.Exec("insert into Z_SendQueue (MsgID, MsgType, SourceNodeID, PhysicalNodeID, NodeList, EventType, MsgText, ReceiveTime, MsgState, MsgVersion, PackageID, MsgLevel, SystemID)"
                + " values (@p0, '2', @p1, @p1, '', 'webmsg_party', '<x/>', getdate(), 1, '1', @p2, 1, 2000)", msgid, Db.Root, Guid.NewGuid().ToString());
            Site site = new Site(2000);
            string page = site.Send("/datamoveobbevik/ExportAction.do", "operate=1&SystemType=WW&bagsize=5000");
            string href = Regex.Match(page, "href=\"(/modules/DataMoveObbevik/ExportBag/[^\"]+\\.rar)\"").Groups[1].Value;
            Assert.False(href == "", page);
            byte[] bag = site.Download(href);
            Assert.Contains(msgid, Site.EntryText(bag, "Message.xml"));
            Assert.Contains("MessageSendIndex.xml;", Site.Entries(bag));

            string up = site.Upload("/datamoveobbevik/LoadFileAction.do", "bag.rar", bag, "systemtype", "WW");
            Assert.Contains("name=\"foldername\" value=\"party/", up);
        }

        /// <summary>The cadre data-exchange page, reached from the main page, links no unit-switch backup or restore, and no
        /// link on it leaves the database without the root unit constant RootB00.</summary>
        [Fact]
        public void CadreExchangePage_NoLinkLeavesTheDatabaseWithoutTheRootUnit()
        {
            Site site = new Site(1011);
            string menu = site.Send("/user/GetUserUrlAction.do", null);
            string page = site.Send(Regex.Match(menu, "href=\"(/gbdatamove/Index.do[^\"]*)\"").Groups[1].Value.Replace("&amp;", "&"), null);
            Assert.Contains("/gbdatamove/ExportGBDataNavigationData.do", page);
            Assert.DoesNotContain("DWQH", page);
            foreach (Match m in Regex.Matches(page, "href=\"([^\"]+)\""))
                site.Send(m.Groups[1].Value.Replace("&amp;", "&"), null);
            Assert.Equal(1, Db.Count("select count(*) from s_Constant where CName = 'RootB00'"));
        }
    }
}
