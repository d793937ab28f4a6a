using System;
using Xunit;

// Cadre web module (061/060): the order of the units in a category (归口): listed in their order, an order checked.
namespace GBXXGLWeb.Tests
{
    public class UnitOrderInCategoryTests
    {
        static string Name(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 6); }

        [Fact]
        public void UnitOrderInACategory_ListsTheUnitsInTheirOrder_AndChecksAnOrder()
        {
            string u1 = Db.Key(), u2 = Db.Key(), gk = Name("K");
            try
            {
                Db.Unit(u1, Name("甲"), null, null);
                Db.Unit(u2, Name("乙"), null, null);
                Db.Exec("update B01 set BJXB0121 = @p0, BJXB0123 = @p1 where B00 = @p2", gk, "2", u1);
                Db.Exec("update B01 set BJXB0121 = @p0, BJXB0123 = @p1 where B00 = @p2", gk, "1", u2);
                string page = Site.Get("/gbxxgl/DanweiPaixuByGuikouAction.do?doType=list&GKCode=JB04&GuiKou=" + gk);
                Assert.Contains("name=\"arrb00\" size=\"60\" value=\"" + u2 + "," + u1 + "\"", page);
                Assert.Contains("name=\"newfrq\" value=\",0,1\"", page);
                Assert.StartsWith(";B00," + u2 + "|porder,1", Site.Post("/gbxxgl/GetGuikouInfoAction.do", "guikouid", gk, "GKCode", "JB04", "newfrq", ",0,1"));
                Assert.StartsWith("false", Site.Post("/gbxxgl/GetGuikouInfoAction.do", "guikouid", gk, "GKCode", "JB04", "newfrq", ",1,2"));
            }
            finally { Db.DropUnit(u1); Db.DropUnit(u2); }
        }

        [Fact]
        public void UnitOrderInACategory_ShowsTheCategoryNameOfTheUnits()
        {
            string u = Db.Key(), gk = Name("K"), gn = Name("窗口");
            try
            {
                Db.Unit(u, Name("丙"), null, null);
                Db.Exec("insert into JB04 (Dmcod, DmCpt) values (@p0, @p1)", gk, gn);
                Db.Exec("update B01 set BJXB0121 = @p0, BJXB0123 = '1' where B00 = @p1", gk, u);
                Assert.Contains("<td>" + gn + "</td><td>" + u + "</td>", Site.Get("/gbxxgl/DanweiPaixuByGuikouAction.do?doType=list&GKCode=JB04&GuiKou=" + gk));
            }
            finally { Db.DropUnit(u); Db.Exec("delete from JB04 where Dmcod = @p0", gk); }
        }
    }
}
