using System;
using System.Net;
using Xunit;

// Cadre web module (061): the trips-abroad pages (GBXXGL_GoAbroad* procedures given T-SQL text): trips
// counted by country and listed for one.
namespace GBXXGLWeb.Tests
{
    public class TripsAbroadByCountryTests
    {
        static string Enc(string s) { return Uri.EscapeDataString(s); }

        [Fact]
        public void TripsAbroadAreCountedByCountryAndListedForOne()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key(), name = "出国" + a00.Substring(0, 6), land = "国" + a00.Substring(0, 6);
            try
            {
                Db.Exec("insert into A01 (A00, A0101, BJXA0109) values (@p0, @p1, '1')", a00, name);
                Db.Exec("insert into A01_Node_R (A00, NodeID) values (@p0, @p1)", a00, Db.Root);
                Db.Exec("insert into A01_JB03_R (RID, A00, Dmcod, NodeID) values (@p0, @p1, '01', @p2)", Db.Key(), a00, Db.Root);
                Db.Exec("insert into A12 (A00, A1201, A1237, BJXA1231) values (@p0, @p1, '2020-05-01', '考察'), (@p0, '另一国', '2021-06-01', '培训')", a00, land);
                Assert.Contains("<td>" + land + "</td><td>1</td>", Site.Send("/gbxxgl/GoAbroadAction.do", null, jar));
                string list = Site.Send("/gbxxgl/GoAbroadAction.do?type=1&country=" + Enc(land), null, jar);
                Assert.Contains("<td>" + name + "</td><td>" + land + "</td><td>2020-05-01</td><td>考察</td>", list);
                Assert.DoesNotContain("培训", list);
                Assert.Contains("<td>" + name + "</td><td>2</td>", Site.Send("/gbxxgl/GoAbroadStatAction.do", "outTime=&backTime=2030-01-01", jar));
            }
            finally
            {
                foreach (string t in new[] { "A01", "A01_Node_R", "A01_JB03_R", "A12" }) Db.Exec("delete from " + t + " where A00 = @p0", a00);
            }
        }

        [Fact]
        public void TripsAbroadStat_ABlankReturnDateLeavesTheTripsUnfiltered()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key(), name = "出国" + a00.Substring(0, 6);
            try
            {
                Db.Exec("insert into A01 (A00, A0101, BJXA0109, BJXA0198) values (@p0, @p1, '1', '1')", a00, name);
                Db.Exec("insert into A01_Node_R (A00, NodeID) values (@p0, @p1)", a00, Db.Root);
                Db.Exec("insert into A01_JB03_R (RID, A00, Dmcod, NodeID) values (@p0, @p1, '01', @p2)", Db.Key(), a00, Db.Root);
                Db.Exec("insert into A12 (A00, A1201, A1237, BJXA1231) values (@p0, '某国', '2020-05-01', '考察')", a00);
                Assert.Contains("<td>" + name + "</td><td>1</td>", Site.Send("/gbxxgl/GoAbroadStatAction.do", "outTime=&backTime=", jar));
            }
            finally
            {
                foreach (string t in new[] { "A01", "A01_Node_R", "A01_JB03_R", "A12" }) Db.Exec("delete from " + t + " where A00 = @p0", a00);
            }
        }
    }
}
