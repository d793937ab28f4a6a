using System;
using System.Net;
using Xunit;

// Cadre web module (061): forms reached from the main page, sent with what a user enters.
// Rows a test adds get fresh keys and are removed again.
namespace GBXXGLWeb.Tests
{
    public class FormFixTests
    {
        static string Name(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 6); }

        [Fact]
        public void Roster_WithSubUnitsListsAPersonOfAUnitBelow()
        {
            CookieContainer jar = Site.LogOn();
            string top = Db.Key(), sub = Db.Key(), a00 = Db.Key(), name = Name("下级");
            try
            {
                Db.Exec("insert into B01 (B00, B0101) values (@p0, '上级单位')", top);
                Db.Exec("insert into B01 (B00, B0101, B0144B) values (@p0, '下级单位', @p1)", sub, top);
                Db.Exec("insert into A01 (A00, A0101, BJXA0109) values (@p0, @p1, '1')", a00, name);
                Db.Exec("insert into A02 (RecordID, A00, A0201B, A0255) values (@p0, @p1, @p2, '1')", Db.Key(), a00, sub);
                Assert.DoesNotContain(name, Site.Send("/gbxxgl/ZZBLDGB/showPersonList.do?B00=" + top, null, jar));
                Assert.Contains("<td>" + name + "</td>", Site.Send("/gbxxgl/ZZBLDGB/showPersonList.do?B00=" + top + "&showXiaJi=1", null, jar));
            }
            finally
            {
                Db.Exec("delete from A02 where A00 = @p0", a00);
                Db.Exec("delete from A01 where A00 = @p0", a00);
                Db.Exec("delete from B01 where B00 in (@p0, @p1)", top, sub);
            }
        }

        [Fact]
        public void CadreCategory_EditSavesTheNameAndKeepsTheOrder()
        {
            CookieContainer jar = Site.LogOn();
            string code = new Random().Next(900, 999).ToString();
            try
            {
                Db.Exec("delete from BJ015 where Dmcod = @p0", code);
                Db.Exec("insert into BJ015 (Dmcod, DmGrp, DmCpt, DmLevCod, DmAbr1, InpFrq, YesPrv, Attribute, IsCanUse) values (@p0, 'BJ015', '旧类别', @p0, '旧', 5, 1, 7, 1)", code);
                string page = Site.Send("/gbxxgl/UpdateBJ015Action.do?bap_sys_id=" + code, null, jar);
                Assert.Contains("name=\"InpFrq\" value=\"5\"", page);
                Site.Send("/gbxxgl/UpdateBJ015Action.do", "actionUpdate=1&bap_sys_id=" + code + "&Dmcod=" + code + "&DmGrp=BJ015&DmLevCod=" + code
                    + "&InpFrq=5&Attribute=7&IsCanUse=True&DmCpt=" + Uri.EscapeDataString("新类别") + "&DmAbr1=" + Uri.EscapeDataString("新"), jar);
                Assert.Equal("新类别", Db.Exec("select DmCpt from BJ015 where Dmcod = @p0", code));
                Assert.Equal(5, Convert.ToInt32(Db.Exec("select InpFrq from BJ015 where Dmcod = @p0", code)));
            }
            finally { Db.Exec("delete from BJ015 where Dmcod = @p0", code); }
        }

        [Fact]
        public void Statistic_RunsItsProcedureAndKeepsTheResultForTheNextVisit()
        {
            CookieContainer jar = Site.LogOn();
            string proc = Name("stat_"), a00 = Db.Key(), name = Name("统");
            try
            {
                Db.Exec("insert into A01 (A00, A0101) values (@p0, @p1)", a00, name);
                Db.Exec("CREATE PROCEDURE " + proc + " (@NodeID varchar(36), @userID varchar(36)) AS SELECT '" + name + "' AS [sql], COUNT(*) AS val, '' AS con, 1 AS rowNum FROM A01 WHERE A0101 = '" + name + "'");
                Assert.Contains("结果 1#", Site.Send("/gbxxgl/StatAction.do?name=" + proc + "&procpara=" + Uri.EscapeDataString("@NodeID|@userID"), null, jar));
                Assert.Contains("条件 " + name + "#", Site.Send("/gbxxgl/StatAction.do?isLoad=1&name=" + proc, null, jar));
            }
            finally
            {
                Db.Exec("delete from StatValue where statname = @p0", proc);
                Db.Exec("drop procedure " + proc);
                Db.Exec("delete from A01 where A00 = @p0", a00);
            }
        }
    }
}
