using System;
using System.Net;
using Xunit;

// Saving and deleting a record right after entering form design.
namespace FormDesign.Tests
{
    public class FormDesignRecordSaveTests
    {
        [Fact]
        public void RecordIsSavedAndDeletedStraightAfterEnteringFormDesign()
        {
            CookieContainer jar = Site.LogOn();
            Site.Send("/formdesign/BaseAction.do", null, jar);
            string name = "FD" + Guid.NewGuid().ToString("N").Substring(0, 6);
            string page = Site.Send("/formdesign/Save.do", "Table=A01&PK=&PKValue=&FormName=f&A0104=1&A0101=" + Uri.EscapeDataString(name), jar);
            string a00 = Convert.ToString(Site.Exec("SELECT A00 FROM A01 WHERE A0101=@p0", name));
            try
            {
                Assert.Contains("已保存：" + a00, page);
                Site.Send("/formdesign/Delete.do", "Table=A01&PK=A00&FormName=f&PKValue=" + a00, jar);
                Assert.Equal(0L, Site.Exec("SELECT COUNT(*) FROM A01 WHERE A0101=@p0", name));
                // a delete without its key names nothing and leaves the rows alone
                Assert.DoesNotContain("Exception", Site.Send("/formdesign/Delete.do", "Table=A01&FormName=f", jar));
            }
            finally { Site.Exec("DELETE FROM A01 WHERE A0101=@p0", name); }
        }

        [Fact]
        public void UnitUpdatePostingOnlyTheGuideCodeWritesItsRelationRow()
        {
            CookieContainer jar = Site.LogOn();
            Site.Send("/formdesign/BaseAction.do", null, jar);
            string b00 = Guid.NewGuid().ToString();
            Site.Exec("INSERT INTO B01 (B00, B0101) VALUES (@p0, 'FD单位')", b00);
            try
            {
                string page = Site.Send("/formdesign/Save.do", "Table=B01&PK=B00&PKValue=" + b00 + "&FormName=f&B00=" + b00 + "&B0101=FDU&BJXB0115=01", jar);
                Assert.Contains("已保存：" + b00, page);
                Assert.Equal("FDU", Site.Exec("SELECT B0101 FROM B01 WHERE B00=@p0", b00));
                Assert.Equal("01", Site.Exec("SELECT Dmcod FROM B01_JB01_R WHERE B00=@p0", b00));
            }
            finally
            {
                Site.Exec("DELETE FROM B01_JB01_R WHERE B00=@p0", b00);
                Site.Exec("DELETE FROM B01 WHERE B00=@p0", b00);
            }
        }

        [Fact]
        public void UnitAddPostingOnlyThePortalCodeWritesItsRelationRow()
        {
            CookieContainer jar = Site.LogOn();
            Site.Send("/formdesign/BaseAction.do", null, jar);
            string b00 = Guid.NewGuid().ToString();
            try
            {
                string page = Site.Send("/formdesign/Save.do", "Table=B01&PK=&PKValue=&FormName=f&B00=" + b00 + "&B0101=FDA&BJXB0114=02", jar);
                Assert.Contains("已保存：" + b00, page);
                Assert.Equal("02", Site.Exec("SELECT Dmcod FROM B01_JB02_R WHERE B00=@p0", b00));
            }
            finally
            {
                Site.Exec("DELETE FROM B01_JB02_R WHERE B00=@p0", b00);
                Site.Exec("DELETE FROM B01 WHERE B00=@p0", b00);
            }
        }

        [Fact]
        public void RecordPostedWithoutKeyFieldsIsAdded()
        {
            CookieContainer jar = Site.LogOn();
            Site.Send("/formdesign/BaseAction.do", null, jar);
            string name = "FD" + Guid.NewGuid().ToString("N").Substring(0, 6);
            try
            {
                string page = Site.Send("/formdesign/Save.do", "Table=A01&FormName=f&A0104=1&A0101=" + Uri.EscapeDataString(name), jar);
                string a00 = Convert.ToString(Site.Exec("SELECT A00 FROM A01 WHERE A0101=@p0", name));
                Assert.NotEqual("", a00);
                Assert.Contains("已保存：" + a00, page);
            }
            finally { Site.Exec("DELETE FROM A01 WHERE A0101=@p0", name); }
        }
    }
}
