using System;
using System.Net;
using Xunit;

// Cadre web module (061): the data checks (体检): a move's check result, and the missing photo the audit of
// people's data finds. Rows a test adds get fresh keys and are removed again.
namespace GBXXGLWeb.Tests
{
    public class DataChecksTests
    {
        static string Name(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 6); }

        [Fact]
        public void DataChecks_AMoveIsCheckedAndAMissingPhotoIsFound()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key(), rec = Db.Key(), name = Name("体检");
            try
            {
                Db.Exec("insert into A01 (A00, A0101, A0104, BJXA0109, A0106) values (@p0, @p1, '1', '1', @p2)", a00, name, "none-" + a00 + ".jpg");
                Db.Exec("insert into BJQE05 (RecordID, A00, BJQE0557) values (@p0, @p1, 'WH-1')", rec, a00);
                Db.Exec("insert into BJQEDutyFlow (RecordID, MType, StartDate) values (@p0, '07', now())", rec);
                string result = Site.Send("/gbxxgl/checkResultAction.do", "personId=" + a00 + "&recordid=" + rec + "&whText=WH-2", jar);
                Assert.Contains(name, result);
                Assert.Contains("WH-2", result);
                Assert.Equal("1", Db.Exec("select IsPass from BAP_DataCheck_List_R where A00 = @p0 and ErrRecordID = @p1", a00, rec).ToString());
                Assert.Contains("<td>" + name + "</td><td></td><td></td><td>照片文件缺失</td>", Site.Send("/gbxxgl/DataAudit.do", null, jar));
            }
            finally
            {
                foreach (string t in new[] { "A01", "BAP_DataCheck_List_R", "A01_DataAudit_BTG" }) Db.Exec("delete from " + t + " where A00 = @p0", a00);
                Db.Exec("delete from BJQE05 where RecordID = @p0", rec);
                Db.Exec("delete from BJQEDutyFlow where RecordID = @p0", rec);
            }
        }

        [Fact]
        public void DataChecks_SeveralMovesAreCheckedWithoutARemark()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key(), rec1 = Db.Key(), rec2 = Db.Key(), name = Name("体检");
            try
            {
                Db.Exec("insert into A01 (A00, A0101, A0104, BJXA0109) values (@p0, @p1, '1', '1')", a00, name);
                foreach (string rec in new[] { rec1, rec2 })
                {
                    Db.Exec("insert into BJQE05 (RecordID, A00, BJQE0557) values (@p0, @p1, 'WH-1')", rec, a00);
                    Db.Exec("insert into BJQEDutyFlow (RecordID, MType, StartDate) values (@p0, '07', now())", rec);
                }
                Assert.Contains(name, Site.Send("/gbxxgl/checkResultAction.do", "personId=" + a00 + "," + a00 + "&recordid=" + rec1 + "," + rec2, jar));
                Assert.Equal(2L, Convert.ToInt64(Db.Exec("select count(*) from BAP_DataCheck_List_R where A00 = @p0", a00)));
            }
            finally
            {
                foreach (string t in new[] { "A01", "BAP_DataCheck_List_R" }) Db.Exec("delete from " + t + " where A00 = @p0", a00);
                foreach (string rec in new[] { rec1, rec2 }) { Db.Exec("delete from BJQE05 where RecordID = @p0", rec); Db.Exec("delete from BJQEDutyFlow where RecordID = @p0", rec); }
            }
        }
    }
}
