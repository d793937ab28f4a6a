using System;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

// A unit's own package from its report page; receiving a lower node's package from the receive page, one at a time
// or several at once; and printing:
// a template from the page that shows it, and the reports and descriptions of several units.
namespace Stat.Tests
{
    public class ReceiveAndPrintTests
    {
        [Fact]
        public void LowerNodesSinglePackageIsReceivedFromItsPage()
        {
            string tid = Db.Template("单包表");
            string[] lower = Db.LowerNode("单包节点", tid);
            try
            {
                string form = Site.Get("/stat/AcceptDataAction.do");
                Assert.Contains("action=\"/stat/AcceptDataAction.do\"", form);
                // the format the form offers first is the one this system's packages are in
                string format = Regex.Match(form, "<select name=\"isOld\"><option value=\"([^\"]*)\"").Groups[1].Value;
                CookieContainer jar = Site.LogOn(lower[1]);
                Site.PostXml("/stat/SaveAction.do?uid=" + lower[3] + "&cid=" + Db.Cid + "&gid=" + Db.Gid + "&tid=" + tid,
                    "<Workbook><Styles/><Worksheet><Table><Row Index=\"4\"><Cell Index=\"3\"><Data>8</Data></Cell></Row></Table></Worksheet></Workbook>");
                string path = Regex.Match(Site.Get("/stat/DownloadSDAction.do?uid=" + lower[3] + "&cid=" + Db.Cid, jar), "(/modules/stat/doc/[^<]+?\\.zip)").Groups[1].Value;
                byte[] zip;
                using (WebClient web = new WebClient()) zip = web.DownloadData(Site.Url + Uri.EscapeUriString(path));
                Db.Exec("delete from [Stat_RptData" + Db.Cid + "] where Uid = @p0", lower[3]);

                Assert.Contains("请选择后缀名为zip的文件", Site.Upload("/stat/AcceptDataAction.do", "file", "单包.txt", zip, "Cid", Db.Cid, "isOld", format));
                Assert.Contains("数据接收成功", Site.Upload("/stat/AcceptDataAction.do", "file", "单包" + lower[3].Substring(0, 8) + ".zip", zip, "Cid", Db.Cid, "isOld", format));
                Assert.Equal("2,2=8/0", Db.Cells(lower[3], tid));
            }
            finally
            {
                Db.Exec("delete from [Stat_RptCheckState" + Db.Cid + "] where Uid = @p0", lower[3]);
                Db.Drop(tid, lower[3]);
                Db.DropNode(lower);
            }
        }

        [Fact]
        public void ReportPagesUnitDownloadPacksThatUnitAlone()
        {
            string tid = Db.Template("本单位包表"), uid = Db.Unit("本单位包单位", Db.Top, tid), lower = Db.Unit("本单位包下级", uid, tid);
            try
            {
                string link = Regex.Match(Site.Get("/stat/ShowPageAction.do?UID=" + uid + "&CID=" + Db.Cid + "&gid=" + Db.Gid + "&tid=" + tid), "href=\"(/stat/DownloadSDAction.do[^\"]+)\">下载本单位数据<").Groups[1].Value;
                string path = Regex.Match(Site.Get(WebUtility.HtmlDecode(link)), "(/modules/stat/doc/[^<]+?\\.zip)").Groups[1].Value;
                using (WebClient web = new WebClient())
                using (var zip = new System.IO.Compression.ZipArchive(new System.IO.MemoryStream(web.DownloadData(Site.Url + Uri.EscapeUriString(path)))))
                    foreach (string table in new[] { "Stat_RptUnits.xml", "Stat_RptUnits_Hiber.xml" })
                    {
                        string xml = new System.IO.StreamReader(zip.Entries.First(e => e.FullName.EndsWith("/" + table)).Open()).ReadToEnd();
                        Assert.Contains(uid, xml);
                        Assert.DoesNotContain(lower, xml);
                        Assert.DoesNotContain(Db.Top + "</DmCod>", xml);
                    }
            }
            finally { Db.Drop(tid, uid, lower); }
        }

        [Fact]
        public void TemplateIsPrintedFromThePageThatShowsItWithTheUnitsCover()
        {
            string tid = Db.Template("打印表"), uid = Db.Unit("打印单位", Db.Top, tid), pos = Guid.NewGuid().ToString();
            Db.Exec("insert into Stat_RptCoverPos (ID, Cid, Dsc, TblName, FldName, PosSheet, PosRow, PosCol) values (@p0, @p1, '单位', 'Stat_RptUnits', 'Name', 0, 5, 3)", pos, Db.Cid);
            try
            {
                string link = Regex.Match(Site.Get("/stat/ShowPageAction.do?UID=" + uid + "&CID=" + Db.Cid + "&gid=" + Db.Gid + "&tid=" + tid), "href=\"(/stat/PrintOutGT.do[^\"]+)\"").Groups[1].Value;
                string page = Site.Get(WebUtility.HtmlDecode(link));
                Assert.DoesNotContain("Exception", page);
                Assert.Contains("id=\"pathsStr\">" + tid + "<", page);
                Assert.Contains("<td>0</td><td>5</td><td>3</td><td>Stat_RptUnits表Name字段</td><td>打印单位</td>", page);
            }
            finally
            {
                Db.Exec("delete from Stat_RptCoverPos where ID = @p0", pos);
                Db.Drop(tid, uid);
            }
        }

        [Fact]
        public void ReportsAndDescriptionsOfSeveralUnitsAreListedForPrinting()
        {
            string tid = Db.Template("打印表"), uid = Db.Unit("打印单位", Db.Top, tid);
            try
            {
                Assert.Contains("action=\"/stat/PrintMany.do\"", Site.Get("/stat/RptTreeAction.do?type=G&uid=" + uid + "&cid=" + Db.Cid + "&gid=" + Db.Gid + "&level=2"));
                string page = Site.Post("/stat/PrintMany.do", "Uids", Db.Top + "|" + uid, "Tids", Db.Tid + "|" + tid);
                Assert.Contains("<td>" + uid + "</td><td>" + Db.Cid + "</td><td>" + tid + "</td>", page);
                Assert.Contains("<td>" + Db.Top + "</td><td>" + Db.Cid + "</td><td>" + Db.Tid + "</td>", page);
                Assert.Contains("没有所选的报表", Site.Post("/stat/PrintMany.do", "Uids", uid, "Tids", Db.Tid));

                Db.Exec("insert into Stat_RptTemplatesExpDfn (Tid, OrderId, Name, StyleFile, StartRow, TotalRowId, TotalColId, CountCol, Flag) values (@p0, 1, '说明甲', 'a.cll', 2, 0, 0, 3, 0), (@p0, 2, '说明乙', 'b.cll', 2, 0, 0, 3, 0)", tid);
                Assert.Contains("action=\"/stat/PrintPostil.do\"", Site.Get("/stat/ExportPositil.do?Cid=" + Db.Cid + "&Tid=" + tid + "&Uid=" + uid));
                Assert.Contains("<td>说明乙</td><td>b.cll</td>", Site.Post("/stat/PrintPostil.do", "Uids", uid, "Fileids", "a.cll|b.cll"));

                Assert.Contains("UnitPrintOut.do?", Site.Get("/stat/ShowPageAction.do?UID=" + uid + "&CID=" + Db.Cid + "&gid=" + Db.Gid + "&tid=" + tid));
                Db.Exec("insert into Stat_RptData_Files (Uid, Tid, FileCellData) values (@p0, @p1, 'CELL')", uid, tid);
                string file = Regex.Match(Site.Get("/stat/UnitPrintOut.do?uid=" + uid + "&cid=" + Db.Cid + "&gid=&tid=" + tid), "href=\"(/modules/stat/file/[^\"]+)\"").Groups[1].Value;
                using (WebClient web = new WebClient()) Assert.Equal("CELL", web.DownloadString(Site.Url + file));
            }
            finally
            {
                Db.Exec("delete from Stat_RptTemplatesExpDfn where Tid = @p0", tid);
                Db.Exec("delete from Stat_RptData_Files where Tid = @p0", tid);
                Db.Drop(tid, uid);
            }
        }

        [Fact]
        public void PrintingDescriptionsAddsTheDescriptionCoverOfEachGroupThatLacksOne()
        {
            string cid = Guid.NewGuid().ToString(), a = Guid.NewGuid().ToString(), b = Guid.NewGuid().ToString();
            try
            {
                Db.Exec("insert into Stat_RptCoverDfn (Cid, Gid, Title1) values (@p0, @p1, '甲封面'), (@p0, @p2, '乙封面')", cid, a, b);
                Db.Exec("insert into Stat_RptDscCoverDfn (Cid, Gid, Title1) values (@p0, @p1, '甲封面说明')", cid, a);
                Site.Post("/stat/PrintPostil.do", "Uids", Db.Top, "Fileids", "a.cll");
                Assert.Equal("乙封面说明", Db.Scalar("select Title1 from Stat_RptDscCoverDfn where Gid = @p0", b));
            }
            finally
            {
                Db.Exec("delete from Stat_RptCoverDfn where Cid = @p0", cid);
                Db.Exec("delete from Stat_RptDscCoverDfn where Cid = @p0", cid);
            }
        }

        [Fact]
        public void UnitPrintLeavesAnAddressPartTheUnitsAddressLacksBlank()
        {
            string tid = Db.Template("地址表"), uid = Db.Unit("地址单位", Db.Top, tid), cid = Guid.NewGuid().ToString(), cover = "ff494372-27e0-445e-bb80-9df887b7ff41";
            try
            {
                Db.Exec("update Stat_RptUnits set Address = '甲路' where Uid = @p0", uid);
                Db.Exec("insert into Stat_RptDataDefine (Cid, Tid, FldName, FldAddrRow, FldAddrCol, FldSheet) values (@p0, @p1, 'Address2', 1, 1, 0)", cid, cover);
                Assert.Contains("本单位没有已存的报表文件", Site.Get("/stat/UnitPrintOut.do?uid=" + uid + "&cid=" + cid + "&gid=&tid=" + cover));
            }
            finally
            {
                Db.Exec("delete from Stat_RptDataDefine where Cid = @p0", cid);
                Db.Drop(tid, uid);
            }
        }

        [Fact]
        public void LowerNodesPackageIsReceivedThroughTheMultiplePackageForm()
        {
            string tid = Db.Template("多包表");
            string[] lower = Db.LowerNode("多包节点", tid);
            try
            {
                Assert.Contains("action=\"/stat/AcceptDataMultiAction.do\"", Site.Get("/stat/AcceptDataAction.do"));
                CookieContainer jar = Site.LogOn(lower[1]);
                Site.PostXml("/stat/SaveAction.do?uid=" + lower[3] + "&cid=" + Db.Cid + "&gid=" + Db.Gid + "&tid=" + tid,
                    "<Workbook><Styles/><Worksheet><Table><Row Index=\"3\"><Cell Index=\"2\"><Data>6</Data></Cell></Row></Table></Worksheet></Workbook>");
                string path = Regex.Match(Site.Get("/stat/DownloadSDAction.do?uid=" + lower[3] + "&cid=" + Db.Cid, jar), "(/modules/stat/doc/[^<]+?\\.zip)").Groups[1].Value;
                byte[] zip;
                using (WebClient web = new WebClient()) zip = web.DownloadData(Site.Url + Uri.EscapeUriString(path));
                Db.Exec("delete from [Stat_RptData" + Db.Cid + "] where Uid = @p0", lower[3]);

                Assert.Contains("请选择后缀名为zip的文件", Site.Upload("/stat/AcceptDataMultiAction.do", "file", "多包.txt", zip, "Cid", Db.Cid, "Index", "0", "Total", "1"));
                Assert.Contains("数据接收成功", Site.Upload("/stat/AcceptDataMultiAction.do", "file", "多包" + lower[3].Substring(0, 8) + ".zip", zip, "Cid", Db.Cid, "Index", "0", "Total", "1"));
                Assert.Equal("1,1=6/0", Db.Cells(lower[3], tid));
                Assert.Equal(Db.Top, Db.Scalar("select cast(DmParentCod as char) from Stat_RptUnits_Hiber where DmCod = @p0 and DmParentLev = 1", lower[3]));
            }
            finally
            {
                Db.Exec("delete from [Stat_RptCheckState" + Db.Cid + "] where Uid = @p0", lower[3]);
                Db.Drop(tid, lower[3]);
                Db.DropNode(lower);
            }
        }

        [Fact]
        public void GroupExportListsTheTemplatesOfTheUnitsGroup()
        {
            string tid = Db.Template("套表导出表"), uid = Db.Unit("套表导出单位", Db.Top, tid);
            try
            {
                string page = Site.Get("/stat/PrintOutNew.do?theType=G&theUid=" + uid + "&theCid=" + Db.Cid + "&theGid=" + Db.Gid + "&theTid=&theKong=noKong&theCover=noCover&theZhiBiao=noZhiBiao&flag=0");
                Assert.Contains("id=\"pathsStr\">" + tid + "<", page);
            }
            finally { Db.Drop(tid, uid); }
        }

        [Fact]
        public void ChildPackageHoldsAUnitThatSubmitsToTheParentFromOutsideItsTree()
        {
            string tid = Db.Template("报送包表"), uid = Db.Unit("报送包上级", Db.Top, tid), other = Db.Unit("报送包外单位", Db.Top, tid);
            Db.Exec("insert into Stat_RptUnitSubmit (Uid, SubmitUid, Cid, Gid, Tid, State) values (@p0, @p1, @p2, @p3, @p4, '4')", other, uid, Db.Cid, Db.Gid, tid);
            try
            {
                string path = Regex.Match(Site.Get("/stat/DownloadSDAction.do?ischild=true&uid=" + uid + "&cid=" + Db.Cid), "(/modules/stat/doc/[^<]+?\\.zip)").Groups[1].Value;
                using (WebClient web = new WebClient())
                using (var zip = new System.IO.Compression.ZipArchive(new System.IO.MemoryStream(web.DownloadData(Site.Url + Uri.EscapeUriString(path)))))
                    Assert.Contains(other, new System.IO.StreamReader(zip.Entries.First(e => e.FullName.EndsWith("/Stat_RptUnits.xml")).Open()).ReadToEnd());
            }
            finally { Db.Drop(tid, uid, other); }
        }

        [Fact]
        public void ReceivePageOfAPeriodWithoutUnitsSaysSo()
        {
            string tid = Db.Template("空期次表");
            string[] lower = Db.LowerNode("空期次节点", tid);
            try
            {
                Db.Exec("delete from Stat_RptUnits_Periods_R where Uid = @p0", lower[3]);
                Assert.Contains("当前期次没有报送单位", Site.Upload("/stat/AcceptDataAction.do", "file", "空期次.zip", new byte[1], Site.LogOn(lower[1]), "Cid", Db.Cid, "isOld", "New"));
            }
            finally
            {
                Db.Drop(tid, lower[3]);
                Db.DropNode(lower);
            }
        }
    }
}
