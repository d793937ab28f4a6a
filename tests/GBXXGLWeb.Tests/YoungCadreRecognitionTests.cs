using System;
using System.Net;
using Xunit;

// Cadre web module (061): young-cadre recognition (NianQingGanBuAction): made, exited and deleted; the
// latest one is the current one; the recognition from the full staff database (认定类别 1000, 来源 2) syncs the
// person through 063 MessageEntity (NQGB_Exclude, NQGB_GETQYDATASET, GBXXGL_A01_JB01_R, SYNA02_Function,
// NQGB_UpdateA14Z3). Rows a test adds get fresh keys and are removed again.
namespace GBXXGLWeb.Tests
{
    public class YoungCadreRecognitionTests
    {
        static string Name(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 6); }

        [Fact]
        public void YoungCadres_ARecognitionIsMadeExitedAndDeleted()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key();
            try
            {
                Db.Exec("insert into A01 (A00, A0101, BJXA0109, BJXA0198) values (@p0, @p1, '1', '1')", a00, Name("年轻"));
                Assert.Contains("成功", Site.Send("/gbxxgl/NianQingGanBuAction.do", "Op_Type=rending&A00s=" + a00 + "&LaiYuans=1&RenDingLeiBies=300&RenDingShiJian=2020.05", jar));
                Assert.Equal("1", Db.Exec("select BJJA2599 from BJJA25 where A00 = @p0", a00));
                Assert.Equal("1", Db.Exec("select LaiYuan from NQGB_LinXuan where A00 = @p0", a00));
                Assert.Equal("61", Db.Exec("select Dmcod from A01_JB03_R where A00 = @p0", a00));
                Assert.Contains("成功", Site.Send("/gbxxgl/NianQingGanBuAction.do", "Op_Type=chuku&A00s=" + a00 + "&ChuKuShiJian=2024.01&ChuKuYuanYin=1", jar));
                Assert.Equal("1", Db.Exec("select BJJA2511 from NQGB_LinXuan where A00 = @p0", a00));
                Assert.Contains("成功", Site.Send("/gbxxgl/NianQingGanBuAction.do", "Op_Type=delete&A00s=" + a00 + "&LaiYuans=1&RenDingLeiBies=300", jar));
                Assert.Null(Db.Exec("select RecordID from BJJA25 where A00 = @p0", a00));
                Assert.Null(Db.Exec("select Dmcod from A01_JB03_R where A00 = @p0", a00));
                Assert.Equal("1", Db.Exec("select IsDelete from NQGB_LinXuan where A00 = @p0", a00));
            }
            finally
            {
                foreach (string t in new[] { "A01", "BJJA25", "NQGB_LinXuan", "A01_JB03_R" }) Db.Exec("delete from " + t + " where A00 = @p0", a00);
            }
        }

        [Fact]
        public void YoungCadres_TheLatestRecognitionTakesTheNextNumberAndIsTheCurrentOneThatExitTouches()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key();
            try
            {
                Db.Exec("insert into A01 (A00, A0101, BJXA0109, BJXA0198) values (@p0, @p1, '1', '1')", a00, Name("年轻"));
                Site.Send("/gbxxgl/NianQingGanBuAction.do", "Op_Type=rending&A00s=" + a00 + "&LaiYuans=1&RenDingLeiBies=100&RenDingShiJian=2018.01", jar);
                Site.Send("/gbxxgl/NianQingGanBuAction.do", "Op_Type=rending&A00s=" + a00 + "&LaiYuans=1&RenDingLeiBies=200&RenDingShiJian=2021.01", jar);
                Assert.Equal("200", Db.Exec("select BJJA2501 from BJJA25 where A00 = @p0 and BJJA2599 = '1'", a00));
                Assert.Equal("100", Db.Exec("select BJJA2501 from BJJA25 where A00 = @p0 and BJJA2599 = '0'", a00));
                Assert.Equal("2", Db.Exec("select ID from BJJA25 where A00 = @p0 and BJJA2501 = '200'", a00).ToString());
                Site.Send("/gbxxgl/NianQingGanBuAction.do", "Op_Type=chuku&A00s=" + a00 + "&ChuKuShiJian=2024.01&ChuKuYuanYin=1", jar);
                Assert.Equal("200", Db.Exec("select BJJA2501 from BJJA25 where A00 = @p0 and BJJA2511 = '1'", a00));
                Assert.Equal("1", Db.Exec("select count(*) from BJJA25 where A00 = @p0 and BJJA2511 = '1'", a00).ToString());
            }
            finally
            {
                foreach (string t in new[] { "A01", "BJJA25", "NQGB_LinXuan" }) Db.Exec("delete from " + t + " where A00 = @p0", a00);
            }
        }

        [Fact]
        public void RecognitionFromTheStaffDatabaseSyncsThePerson()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key(), name = "同步" + a00.Substring(0, 6);
            try
            {
                Db.Exec("insert into A01 (A00, A0101, A0184, BJXA0109, A1401) values (@p0, @p1, @p2, '1', '记三等功')", a00, name, "ID" + a00.Substring(0, 8));
                Db.Exec("insert into A01_JB01_R (RID, A00, Dmcod, NodeID) values (@p0, @p1, 'J9', @p2)", Db.Key(), a00, Db.Root);
                Assert.Contains("成功", Site.Send("/gbxxgl/NianQingGanBuAction.do", "Op_Type=rending&A00s=" + a00 + "&LaiYuans=2&RenDingLeiBies=1000&RenDingShiJian=2020.05", jar));
                Assert.Equal("1", Db.Exec("select IsSuccess from LOG_DataMove where A00_SG = @p0 and Type = '1000'", a00));
                Assert.Equal("记三等功", Db.Exec("select a14_a14z2_a14z3 from A01_Function where A00 = @p0", a00));
                Assert.Equal("1000", Db.Exec("select BJJA2501 from BJJA25 where A00 = @p0 and BJJA2599 = '1'", a00));
                // the person's office gets a row on the synced-to node; the row on the person's own node stays
                Assert.Equal(2L, Convert.ToInt64(Db.Exec("select count(*) from A01_JB01_R where A00 = @p0 and Dmcod = 'J9'", a00)));
                Assert.Equal(1L, Convert.ToInt64(Db.Exec("select count(*) from A01_JB01_R where A00 = @p0 and NodeID = @p1", a00, Db.Root)));
            }
            finally
            {
                foreach (string t in new[] { "A01", "A01_Function", "A01_Node_R", "A01_JB03_R", "A01_JB01_R", "A02_Function", "BJJA25", "NQGB_LinXuan" }) Db.Exec("delete from " + t + " where A00 = @p0", a00);
                Db.Exec("delete from LOG_DataMove where A00_SG = @p0", a00);
            }
        }
    }
}
