using System;
using System.Net;
using Xunit;

// Cadre web module (061): the PDA/iPad offline package of the chosen people, zipped. Rows a test adds get
// fresh keys and are removed again.
namespace GBXXGLWeb.Tests
{
    public class PdaPackageTests
    {
        static string Enc(string s) { return Uri.EscapeDataString(s); }

        static string Name(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 6); }

        [Fact]
        public void Pda_APackageOfTheChosenPeopleIsZipped()
        {
            CookieContainer jar = Site.LogOn();
            string gk = "G" + Guid.NewGuid().ToString("N").Substring(0, 8), unit = Db.Key(), a00 = Db.Key(), name = Name("掌上");
            try
            {
                Db.Exec("insert into JB02 (Dmcod, NodeID, DmCpt, DmGrp, DmLevCod, InpFrq) values (@p0, @p1, @p0, 'JB02', @p0, 99)", gk, Db.Root);
                Db.Unit(unit, Name("单位"), null, gk);
                Db.Exec("insert into A01 (A00, A0101, A0104, A0107, BJXA0109) values (@p0, @p1, '1', '1970-05-06', '1')", a00, name);
                Db.Exec("insert into A01_Node_R (A00, NodeID, pk) values (@p0, @p1, '1')", a00, Db.Root);
                Db.Exec("insert into A01_Function (A00) values (@p0)", a00);
                Db.Exec("insert into A02_Function (RecordID, A00, A0201B, A02_Order) values (@p0, @p1, @p2, '1')", Db.Key(), a00, unit);
                Assert.Contains("name=\"infoset\" value=\"A06\"", Site.Send("/gbxxgl/OutputPDAMainAction.do", null, jar));
                string pick = Site.Send("/gbxxgl/getPerson4PDAAction.do", "infoset=A06,&nodeType=&templateType=&unitId=" + unit + ",&gkId=" + gk + ",", jar);
                Assert.Contains("name=\"personid\" value=\"" + a00 + ":" + unit + ",\"", pick);
                Assert.Contains("name=\"gkid\" value=\"'" + gk + "'\"", pick);
                string sqlid = System.Text.RegularExpressions.Regex.Match(pick, "name=\"sqlid\" value=\"([^\"]*)\"").Groups[1].Value;
                Assert.Contains("id=\"downpath\">/modules/gbxxgl/doc/pda.zip<", Site.Send("/gbxxgl/PDAFileDownloadAction.do", "infoset=A06,&nodeType=&templateType=&gkid="
                    + Enc("'" + gk + "'") + "&unitid=" + unit + ",&unitvid=&sqlid=" + sqlid + "&personid=" + a00 + ":" + unit + ",", jar));
            }
            finally
            {
                Db.DropUnit(unit);
                Db.Exec("delete from JB02 where Dmcod = @p0", gk);
                foreach (string t in new[] { "A01", "A01_Node_R", "A01_Function", "A02_Function" }) Db.Exec("delete from " + t + " where A00 = @p0", a00);
            }
        }
    }
}
