using System;
using System.Data;
using System.Text;
using Xunit;

namespace DataMove.Tests
{
    /// <summary>The trips-abroad (A12) import: upload, check, import, from the party data-move page.</summary>
    public class A12ImportTests
    {
        static string Trip(string a00, string country, string day)
        {
            return "<A12><A00>" + a00 + "</A00><A1201>" + country + "</A1201><A1237>2026-03-" + day + "</A1237><A1217>考察</A1217><BJXA1212>" + country + "</BJXA1212></A12>";
        }

        [Fact]
        public void TripImport_WritesTheTripsOfKnownPersonsWithTheirCountryCodes()
        {
            string a = Guid.NewGuid().ToString(), b = Guid.NewGuid().ToString(), stranger = Guid.NewGuid().ToString();
            string tag = a.Substring(0, 8), c1 = "甲国" + tag, c2 = "乙国" + tag;
            Db.Exec("insert into A01 (A00, A0101) values (@p0, '出国甲'), (@p1, '出国乙'); insert into ZB01 (DmCod, DmCpt) values (@p2, @p3), (@p4, @p5)",
                a, b, "A" + tag, c1, "B" + tag, c2);
            try
            {
                Site site = new Site(2000);
                Assert.Contains("/datamove/zaldetor/LoadFileAction2.do", site.Send("/datamove/Index.do", null));
                string xml = "<NewDataSet>" + Trip(a, c1, "05") + Trip(b, c2, "09") + Trip(stranger, c1, "09") + "</NewDataSet>";
                Assert.Contains("ImportDataNavigationAction2.do", site.Upload("/datamove/zaldetor/LoadFileAction2.do", "trips.xml", Encoding.UTF8.GetBytes(xml)));

                string check = site.Send("/datamove/zaldetor/ImportDataNavigationAction2.do", null);
                Assert.DoesNotContain(stranger, check);
                string page = site.Send("/datamove/zaldetor/ImportDataAction2.do", ImportTests.HiddenFields(check, "/datamove/zaldetor/ImportDataAction2.do"));
                ImportTests.RunStages(site, page, "/datamove/zaldetor/ImportShowWindow2.do");

                DataTable rows = Db.Query("select A00, A1201, BJXA1201 from A12 where A00 in (@p0, @p1, @p2) order by BJXA1201", a, b, stranger);
                Assert.Equal(2, rows.Rows.Count);
                Assert.Equal(a + "|" + c1 + "|A" + tag, rows.Rows[0][0] + "|" + rows.Rows[0][1] + "|" + rows.Rows[0][2]);
                Assert.Equal(b + "|" + c2 + "|B" + tag, rows.Rows[1][0] + "|" + rows.Rows[1][1] + "|" + rows.Rows[1][2]);
            }
            finally
            {
                Db.Exec("delete from A12 where A00 in (@p0, @p1); delete from A01 where A00 in (@p0, @p1); delete from A01_Node_R where A00 in (@p0, @p1); delete from ZB01 where DmCod in (@p2, @p3)",
                    a, b, "A" + tag, "B" + tag);
            }
        }
    }
}
