using System;
using System.Net;
using Xunit;

// Cadre jobs that rest on procedures written from their callers: the young-cadre recognition from the
// full staff database (认定类别 1000, 来源 2), which syncs the person through 063 MessageEntity
// (NQGB_Exclude, NQGB_GETQYDATASET, GBXXGL_A01_JB01_R, SYNA02_Function, NQGB_UpdateA14Z3).
namespace GBXXGLWeb.Tests
{
    public class ProcedureJobsTests
    {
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
