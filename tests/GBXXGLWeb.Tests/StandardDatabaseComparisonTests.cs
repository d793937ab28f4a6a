using System;
using System.Net;
using Xunit;

// Cadre web module (061): the comparison with the standard database (比对): where a record differs from its
// standard copy, and the standard database's people list. Rows a test adds get fresh keys and are removed
// again.
namespace GBXXGLWeb.Tests
{
    public class StandardDatabaseComparisonTests
    {
        static string Name(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 6); }

        [Fact]
        public void Compare_FindsWhereTheRecordDiffersFromItsStandardCopy()
        {
            CookieContainer jar = Site.LogOn();
            string a = Db.Key(), b = Db.Key(), an = Name("比对"), bn = Name("比对");
            try
            {
                Db.Exec("insert into A01 (A00, A0101, BJXA0118, BJXA0109) values (@p0, @p1, 'U1', '1'), (@p2, @p3, 'U1', '1')", a, an, b, bn);
                Db.Exec("insert into Bap_Compare_A01 (A00, A0101, BJXA0118) values (@p0, @p1, 'U2')", a, an);
                Site.Send("/gbxxgl/GBCompare/Compare.do", "type=Compare&ctype=1&isbz=0&persons=" + a + "," + b, jar);
                string result = Site.Send("/gbxxgl/GBCompare/Compare.do?type=Result", null, jar);
                Assert.Contains(an + "</a></td><td></td><td></td><td>基本信息<br/>所在单位：U2；", result);
                Assert.Contains(bn + "</a></td><td></td><td></td><td>标准库中无此人", result);
                Assert.Contains("成功", Site.Send("/gbxxgl/GBCompare/ComparePersonOption.do", "type=SynPerson&syntype=1&records=&persons=" + a, jar));
                Assert.Equal("U2", Db.Exec("select BJXA0118 from A01 where A00 = @p0", a));
            }
            finally { foreach (string p in new[] { a, b }) foreach (string t in new[] { "A01", "Bap_Compare_A01", "Bap_Compare_Info" }) Db.Exec("delete from " + t + " where A00 = @p0", p); }
        }

        [Fact]
        public void StandardPeople_ListsAVisiblePersonWithUnitAndPost()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key(), unit = Db.Key(), dm = Name("C"), name = Name("标准");
            try
            {
                Db.Exec("insert into JB01 (Dmcod, NodeID, DmCpt) values (@p0, @p1, @p0)", dm, Db.Root);
                Db.Exec("insert into Bap_User_JB01_R (UserID, NodeID, Dmcod, RightValue) values ('33333333-3333-3333-3333-333333333333', @p0, @p1, 1)", Db.Root, dm);
                Db.Exec("insert into B01_JB01_R (RID, B00, Dmcod, NodeID) values (@p0, @p1, @p2, @p3)", Db.Key(), unit, dm, Db.Root);
                Db.Exec("insert into Bap_Compare_A01 (A00, A0101, BJXA0118) values (@p0, @p1, @p2)", a00, name, unit);
                Db.Exec("insert into Bap_Compare_A02 (RecordID, A00, ID, BJXA0201C, A0217, A0255) values (@p0, @p1, 1, '示例局', '局长', '1')", Db.Key(), a00);
                string page = Site.Send("/gbxxgl/GBCompare/CompareQuery_1.do?type=LiuLanPerson&cfrom=biaozhunDB", null, jar);
                Assert.Contains("<td>" + name + "</td><td>示例局局长</td>", page);
            }
            finally
            {
                Db.Exec("delete from Bap_Compare_A02 where A00 = @p0", a00);
                Db.Exec("delete from Bap_Compare_A01 where A00 = @p0", a00);
                Db.Exec("delete from B01_JB01_R where Dmcod = @p0", dm);
                Db.Exec("delete from Bap_User_JB01_R where Dmcod = @p0", dm);
                Db.Exec("delete from JB01 where Dmcod = @p0", dm);
            }
        }
    }
}
