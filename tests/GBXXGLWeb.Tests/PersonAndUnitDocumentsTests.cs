using System;
using System.Net;
using System.Text;
using Xunit;

// Cadre web module (061): the person and unit documents: a folder is made once under a unit, a file is uploaded. Rows a test
// adds get fresh keys and are removed again.
namespace GBXXGLWeb.Tests
{
    public class PersonAndUnitDocumentsTests
    {
        static string Enc(string s) { return Uri.EscapeDataString(s); }

        static string Name(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 6); }

        [Fact]
        public void Documents_AFolderIsMadeOnceUnderAUnit()
        {
            CookieContainer jar = Site.LogOn();
            Site.Send("/gbxxgl/GgxxglGuideAction.do", null, jar);
            string b00 = Db.Key(), name = Name("文件夹");
            string form = "OperateType=newfolder&orderDwid=" + b00 + "&ParentFRecID=" + b00 + "&IsFolder=1&DataType=&wenjianjiaName=" + Enc(name);
            try
            {
                Assert.Contains("True", Site.Send("/gbxxgl/FileManagerProcessor.do", form, jar));
                Assert.Equal(b00, Db.Exec("select r.ParentFRecID from DeptAndPersonFile f join DeptAndPersonFile_Relation r on r.FRecID = f.RecordID where f.FID = @p0 and f.FName = @p1 and f.IsFolder = 1", b00, name).ToString());
                Assert.Contains("已经存在", Site.Send("/gbxxgl/FileManagerProcessor.do", form, jar));
            }
            finally
            {
                Db.Exec("delete from DeptAndPersonFile_Relation where ParentFRecID = @p0", b00);
                Db.Exec("delete from DeptAndPersonFile where FID = @p0", b00);
            }
        }

        [Fact]
        public void Documents_AFileSentWithItsFolderPathIsUploadedUnderItsName()
        {
            CookieContainer jar = Site.LogOn();
            Site.Send("/gbxxgl/GgxxglGuideAction.do", null, jar);
            string b00 = Db.Key();
            try
            {
                // a browser uploading from a chosen folder sends the file's path within it as the name
                Assert.Contains("True", Site.Upload("/gbxxgl/FileUpAndDown.do?B00=" + b00 + "&PID=" + b00 + "&datatype=", "file", "docs/report.txt", Encoding.UTF8.GetBytes("report"), jar));
                Assert.Equal("report", Db.Exec("select FName from DeptAndPersonFile where FID = @p0", b00));
            }
            finally
            {
                Db.Exec("delete from DeptAndPersonFile_Relation where ParentFRecID = @p0", b00);
                Db.Exec("delete from DeptAndPersonFile where FID = @p0", b00);
            }
        }
    }
}
