using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Text.RegularExpressions;
using Xunit;

namespace FormDesign.Tests
{
    /// <summary>Form design (024/037) over HTTP: forms, records, templates, photos.</summary>
    public class FormDesignTests
    {
        /// <summary>An info set XF_TEST (A00 + RecordID keys, a text and a number field) in s_FieldsDefine.</summary>
        static void InfoSet()
        {
            Site.Exec("CREATE TABLE IF NOT EXISTS XF_TEST (RecordID CHAR(36) NOT NULL PRIMARY KEY, A00 CHAR(36), XF01 VARCHAR(50), XF02 INT)");
            Site.Exec("DELETE FROM s_FieldsDefine WHERE TblCod='XF_TEST'");
            Site.Exec("INSERT INTO s_FieldsDefine (ID, TblCod, FldCod, FldCpt, FldTyp, IsPrim) VALUES (UUID(),'XF_TEST','A00','人员','C',1),"
                + "(UUID(),'XF_TEST','RecordID','记录','C',1),(UUID(),'XF_TEST','XF01','名称','G',0),(UUID(),'XF_TEST','XF02','数量','R',0)");
        }

        static byte[] Jpeg(int width, int height)
        {
            using (var b = new Bitmap(width, height))
            using (var ms = new MemoryStream())
            {
                b.Save(ms, ImageFormat.Jpeg);
                return ms.ToArray();
            }
        }

        [Fact]
        public void XFormIsGeneratedFromDesignerFileThenFilledFromTheQuery()
        {
            InfoSet();
            string dir = Path.Combine(Site.Web, "Resource", "fdtest");
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "emp.xfrm"), "<Form><Object><Controls>"
                + "<System.Windows.Forms.Label><Text value=\"职工\"/><Location value=\"10,5\"/></System.Windows.Forms.Label>"
                + "<SolraDex.MIS.Control.MISTextBox><Location value=\"80,60\"/><Table value=\"XF/XF_TEST\"/><Field value=\"XF/XF01\"/></SolraDex.MIS.Control.MISTextBox>"
                + "<SolraDex.MIS.Control.MISTextBox><Location value=\"80,30\"/><Table value=\"XF/XF_TEST\"/><Field value=\"XF/A00\"/></SolraDex.MIS.Control.MISTextBox>"
                + "</Controls></Object></Form>");
            File.Delete(Path.Combine(dir, "emp.xfrm.htm"));
            try
            {
                Site.Get("/formdesign/XFormAction.do?XFormName=fdtest/emp.xfrm");
                string page = Site.Get("/formdesign/XFormAction.do?XFormName=fdtest/emp.xfrm&XF01=abc");
                Assert.Contains("id=\"Table\" name=\"Table\" value=\"XF_TEST\"", page);
                Assert.Contains("<input type=\"hidden\" name=\"FormName\" value=\"fdtest/emp.xfrm\">", page);
                Assert.Contains("<input name=\"XF01\" value=\"abc\">", page);
                // controls come in designer order (top, then left): A00 above XF01
                Assert.True(page.IndexOf("人员") < page.IndexOf("名称"));
            }
            finally { Directory.Delete(dir, true); }
        }

        [Fact]
        public void SaveAddsTheRecordAndDeleteRemovesIt()
        {
            InfoSet();
            string a00 = Guid.NewGuid().ToString();
            string page = Site.Post("/formdesign/Save.do", "Table", "XF_TEST", "PK", "", "PKValue", "", "FormName", "fdtest",
                "A00", a00, "XF01", "甲", "XF02", "");
            Assert.Contains("已保存：" + a00, page);
            string rid = Convert.ToString(Site.Exec("SELECT RecordID FROM XF_TEST WHERE A00=@p0", a00));
            Assert.Equal("甲", Site.Exec("SELECT XF01 FROM XF_TEST WHERE A00=@p0", a00));
            Assert.Equal(DBNull.Value, Site.Exec("SELECT XF02 FROM XF_TEST WHERE A00=@p0", a00));   // empty number -> null

            Site.Post("/formdesign/Delete.do", "Table", "XF_TEST", "PK", "A00,RecordID", "PKValue", a00 + "," + rid, "FormName", "fdtest");
            Assert.Equal(0L, Site.Exec("SELECT COUNT(*) FROM XF_TEST WHERE A00=@p0", a00));
        }

        [Fact]
        public void SaveFormWritesTheTemplateWithoutTheMoveCursor()
        {
            string name = "fd" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string page = Site.Post("/formdesign/SaveForm.do", "FormName", name, "FormContent", "<div style=\"LEFT: 1px; CURSOR: move\">x</div>");
            string file = Path.Combine(Site.Web, "modules", "formdesign", "Template", name + ".htm");
            try
            {
                Assert.Contains("表单模板已保存", page);
                Assert.Equal("<div style=\"LEFT: 1px;\">x</div>", File.ReadAllText(file));
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void PhotoOutsideTheAspectRatioIsRefused()
        {
            string page = Site.Upload("/formdesign/UploadPicAction.do", "Photo", "p.jpg", Jpeg(100, 100), "FileName", "{" + Guid.NewGuid() + "}");
            Assert.Contains("error1", page);
        }

        [Fact]
        public void PhotoIsSavedUnderThePersonsKey()
        {
            string name = "{" + Guid.NewGuid().ToString().ToUpper() + "}";
            string page = Site.Upload("/formdesign/UploadPicAction.do", "Photo", "p.jpg", Jpeg(80, 100), "FileName", name);
            string file = Path.Combine(Site.Web, "照片", name + ".jpg");
            try
            {
                Assert.Contains("success", page);
                Assert.True(File.Exists(file));
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void MakeOverPersonInfoListsTheInputTemplates()
        {
            string page = Site.Get("/formdesign/MakeOverPersonInfo.do?personid=" + Guid.NewGuid() + "&param=t1,t2&systemid=1011");
            Assert.Contains("录入模板：'40EDD6D9-07F4-4DE9-B5AF-A4CA17930D2D','t1','t2'", page);
        }
    }

    /// <summary>System customisation (014/026) over HTTP: output conditions, daily-report customisation, constants.</summary>
    public class XtdzTests
    {
        [Fact]
        public void OutputConditionsAreSavedAndSplitIntoViewAndConditionItems()
        {
            string name = "fd" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string file = Path.Combine(Site.Web, "modules", "report", "doc", name + ".data.definition.xml");
            try
            {
                Site.Post("/xtdz/SaveOutPutSQLDefinition.do", "filename", name, "filedatasource", "ds",
                    "jsdata", "[{\"FldCod\":\"A0101\",\"FldCpt\":\"姓名\",\"flagView\":\"1\"},{\"FldCod\":\"A0104\",\"Value1_value\":\"1\",\"flagView\":\"0\"}]");
                string page = Site.Get("/xtdz/TemplateTypeListAction.do?filename=" + name + "&filedatasource=ds");
                string view = Regex.Match(page, "id=\"view\">(.*?)</table>", RegexOptions.Singleline).Groups[1].Value;
                string handle = Regex.Match(page, "id=\"handle\">(.*?)</table>", RegexOptions.Singleline).Groups[1].Value;
                Assert.Contains("A0101", view);
                Assert.DoesNotContain("A0104", view);
                Assert.Contains("A0104", handle);
            }
            finally { File.Delete(file); }
        }

        static string Export(string tid)
        {
            string page = Site.Post("/xtdz/OutDingZhiInfo.do", "arrTid", tid, "arrGid", "");
            return Regex.Match(page, "<span id=\"zip\">(.*?)</span>").Groups[1].Value.Replace('\\', '/');
        }

        [Fact]
        public void ExportZipsTheChosenTemplates()
        {
            string tid = Guid.NewGuid().ToString();
            Site.Exec("INSERT INTO Daily_RptTemplates (Tid, Name) VALUES (@p0, '导出测试')", tid);
            try
            {
                using (ZipArchive zip = ZipFile.OpenRead(Export(tid)))
                {
                    ZipArchiveEntry e = null;
                    foreach (ZipArchiveEntry x in zip.Entries) if (x.FullName.EndsWith("Daily_RptTemplates.xml")) e = x;
                    using (var r = new StreamReader(e.Open())) Assert.Contains("导出测试", r.ReadToEnd());
                }
            }
            finally { Site.Exec("DELETE FROM Daily_RptTemplates WHERE Tid=@p0", tid); }
        }

        [Fact]
        public void ImportRestoresAnExportedTemplate()
        {
            string tid = Guid.NewGuid().ToString();
            Site.Exec("INSERT INTO Daily_RptTemplates (Tid, Name, SqlView) VALUES (@p0, '导入测试', '')", tid);
            byte[] zip = File.ReadAllBytes(Export(tid));
            Site.Exec("DELETE FROM Daily_RptTemplates WHERE Tid=@p0", tid);
            try
            {
                Assert.Contains("成功", Site.Upload("/xtdz/inputDingZhiInfo.do", "ZipFile", "dz.zip", zip));
                Assert.Equal("导入测试", Site.Exec("SELECT Name FROM Daily_RptTemplates WHERE Tid=@p0", tid));
                Site.Exec("DROP TABLE `Daily_RptData" + tid + "`");   // made by the import for the template
            }
            finally { Site.Exec("DELETE FROM Daily_RptTemplates WHERE Tid=@p0", tid); }
        }

        [Fact]
        public void ZipUploadedAgainUnderTheSameNameImportsOnlyTheTablesItHolds()
        {
            string tid = Guid.NewGuid().ToString(), name = "fd" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".zip";
            Site.Exec("INSERT INTO Daily_RptTemplates (Tid, Name, SqlView) VALUES (@p0, '导入测试', '')", tid);
            byte[] zip = File.ReadAllBytes(Export(tid));
            MemoryStream rest = new MemoryStream();   // the same package without the template table
            using (ZipArchive from = new ZipArchive(new MemoryStream(zip)), to = new ZipArchive(rest, ZipArchiveMode.Create, true))
                foreach (ZipArchiveEntry e in from.Entries)
                    if (!e.FullName.EndsWith("Daily_RptTemplates.xml"))
                        using (Stream r = e.Open(), w = to.CreateEntry(e.FullName).Open()) r.CopyTo(w);
            try
            {
                Site.Upload("/xtdz/inputDingZhiInfo.do", "ZipFile", name, zip);
                Site.Exec("DELETE FROM Daily_RptTemplates WHERE Tid=@p0", tid);
                Assert.Contains("成功", Site.Upload("/xtdz/inputDingZhiInfo.do", "ZipFile", name, rest.ToArray()));
                Assert.Equal(0L, Site.Exec("SELECT COUNT(*) FROM Daily_RptTemplates WHERE Tid=@p0", tid));
            }
            finally
            {
                Site.Exec("DELETE FROM Daily_RptTemplates WHERE Tid=@p0", tid);
                Site.Exec("DROP TABLE IF EXISTS `Daily_RptData" + tid + "`");
            }
        }

        [Fact]
        public void AutoTitleDataCountsThePersonsOfEachTitleRow()
        {
            string tid = Guid.NewGuid().ToString(), rid = Guid.NewGuid().ToString(), tag = "FD" + Guid.NewGuid().ToString("N").Substring(0, 6);
            foreach (string[] p in new[] { new[] { "张三", "1" }, new[] { "李四", "1" }, new[] { "张五", "2" } })
                Site.Exec("INSERT INTO A01 (A00, A0101, A0104) VALUES (UUID(), @p0, @p1)", tag + p[0], p[1]);
            Site.Exec("INSERT INTO Daily_RptAutoTitleDfn (QID, Tid, CdtFld, TitleFld, PramList, QSql, AutoCdtSql, AutoCdtTbl, AutoCdtFld) VALUES (UUID(), @p0, 'code', 'name', '@p', "
                + "@p1, 'A0104=@code', 'A01', 'A0104')", tid, "select distinct A0104 as code, A0104 as name from A01 where A0101 like '" + tag + "%' and @p=@p order by A0104");
            Site.Exec("INSERT INTO Daily_RptAreaDfn (Tid, RelRid, RID, ColNum) VALUES (@p0, 1, @p1, 3)", tid, rid);
            Site.Exec("INSERT INTO Daily_RptRecordSet (ID, Tid, `SQL`, `Type`) VALUES (@p0, @p1, @p2, 'A01')", rid, tid, "select * from A01 where A0101 like '" + tag + "%'");
            Site.Exec("INSERT INTO Daily_RptRCDfn (ConditionID, Tid, RelRid, RowID, ColID, TblCod, FldCod, CdtStr, FldTjFnt, SqlTyp) VALUES (UUID(), @p0, 1, 0, 3, 'A01', 'A0101', @p1, '', 0)",
                tid, "A0101 like '" + tag + "张%'");
            Site.Exec("CALL Daily_Create_RptUserDataTbl_TID(@p0)", tid);
            try
            {
                Site.Post("/xtdz/genAutoData.do", "Tid", tid, "UserID", "u1");
                Func<int, int, object> val = (row, col) => Site.Exec("SELECT Val FROM `Daily_RptData" + tid + "` WHERE RowID=@p0 AND ColID=@p1", row, col);
                Assert.Equal(2m, val(1, 2));   // A0104 '1': both persons
                Assert.Equal(1m, val(1, 3));   // of whom one is 张…
                Assert.Equal(1m, val(2, 2));
                Assert.Equal("2", Site.Exec("SELECT Title FROM Daily_RptAutoTitle WHERE Tid=@p0 AND RowOrColID=2", tid));
            }
            finally
            {
                Site.Exec("DROP TABLE IF EXISTS `Daily_RptData" + tid + "`");
                Site.Exec("DELETE FROM A01 WHERE A0101 LIKE @p0", tag + "%");
                foreach (string t in new[] { "Daily_RptAutoTitleDfn", "Daily_RptAreaDfn", "Daily_RptRecordSet", "Daily_RptRCDfn", "Daily_RptAutoTitle" })
                    Site.Exec("DELETE FROM " + t + " WHERE Tid=@p0", tid);
            }
        }

        [Fact]
        public void ConstantEditorListsTheConstants()
        {
            string name = "FD" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Site.Exec("INSERT INTO s_Constant (CName, CValue, CDscp) VALUES (@p0, 'v1', '测试常量')", name);
            try { Assert.Contains("<td>" + name + "</td><td>v1</td><td>测试常量</td>", Site.Get("/xtdz/ConstantEditorAction.do")); }
            finally { Site.Exec("DELETE FROM s_Constant WHERE CName=@p0", name); }
        }
    }
}
