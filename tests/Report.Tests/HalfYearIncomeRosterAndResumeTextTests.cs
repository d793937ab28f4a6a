using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace Report.Tests
{
    /// <summary>The half-year income roster (半年收入申报名册表) listing the declarations, and a person's resume as a text file.</summary>
    public class HalfYearIncomeRosterAndResumeTextTests
    {
        const string P = "eeeeeeee-0000-4000-8000-000000000011";

        [Fact]
        public void HalfYearIncomeRosterListsTheDeclarations()
        {
            Db.Exec("DELETE FROM BJJA31 WHERE A00 = @p0", P);
            Db.Exec("DELETE FROM A01 WHERE A00 = @p0", P);
            Db.Exec("INSERT INTO A01 (A00, A0101) VALUES (@p0, '收入甲')", P);
            Db.Exec("INSERT INTO BJJA31 (RecordID, A00, BJJA3101, BJJA3102, BJJA3103, BJJA3107) VALUES (@p1, @p0, '2091', '1', '50000', '60000')", P, Guid.NewGuid().ToString());
            try
            {
                Assert.Contains("半年收入申报名册表", Site.Send("/report/TestOutputAction.do", "year=2091&halfyear=" + Site.Enc("上半年")));
                string file = Path.GetTempFileName();
                File.WriteAllBytes(file, Site.Bytes("/modules/report/doc/" + Site.Enc("半年收入申报名册表") + ".xls"));
                Aspose.Cells.Workbook wb = new Aspose.Cells.Workbook();
                wb.Open(file);
                Aspose.Cells.Cells cells = wb.Worksheets[1].Cells;
                Assert.Equal("2091年上半年收入申报名册", cells[0, 0].StringValue);
                Assert.Equal("收入甲", cells[3, 2].StringValue);
                Assert.Equal("60000", cells[3, 9].StringValue);
            }
            finally { Db.Exec("DELETE FROM BJJA31 WHERE A00 = @p0", P); Db.Exec("DELETE FROM A01 WHERE A00 = @p0", P); }
        }

        [Fact]
        public void ResumeTextFileHoldsThePersonsResume()
        {
            Db.Exec("DELETE FROM A01 WHERE A00 = @p0", P);
            Db.Exec("INSERT INTO A01 (A00, A0101, A1701) VALUES (@p0, '简历甲', '2001.09--2005.07 某大学学习')", P);
            try
            {
                byte[] zip = Site.Bytes("/report/OutPutJianLiToTxt.do?id_person=" + P);
                using (ZipArchive a = new ZipArchive(new MemoryStream(zip)))
                {
                    ZipArchiveEntry e = a.Entries.Single(x => x.FullName.EndsWith(P.ToUpper() + ".txt"));
                    using (StreamReader r = new StreamReader(e.Open()))
                        Assert.Contains("某大学学习", r.ReadToEnd());
                }
            }
            finally { Db.Exec("DELETE FROM A01 WHERE A00 = @p0", P); }
        }
    }
}
