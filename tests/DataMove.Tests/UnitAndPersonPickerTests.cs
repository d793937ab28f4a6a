using System;
using System.Text.RegularExpressions;
using Xunit;

namespace DataMove.Tests
{
    /// <summary>The export page's unit and person pickers.</summary>
    public class UnitAndPersonPickerTests
    {
        static string Id() { return Guid.NewGuid().ToString(); }

        [Fact]
        public void Pickers_ListTheUnitsOfAnOrganisationAndFindACadreByName()
        {
            string d00 = Id(), b00 = Id(), a00 = Id(), name = "选取" + a00.Substring(0, 6);
            ImportTests.Organ(d00, "选取党委");
            ImportTests.Unit(b00, name);
            Db.Exec("update B01 set BJXB0198 = 1 where B00 = @p0; insert into D01_B01_R (RID, D00, B00) values (@p1, @p2, @p0)", b00, Id(), d00);
            Db.Exec("insert into A01 (A00, A0101) values (@p0, @p1); insert into A01_Node_R (A00, NodeID) values (@p0, @p2)", a00, name, Db.Root);
            Site site = new Site(2000);
            string tree = Regex.Match(site.Send("/datamove/ExportDataNavigationData.do", null), "href=\"(/datamove/OrganTreeAction.do[^\"]*)\"").Groups[1].Value;
            Assert.Contains("<td>" + d00 + "</td>", site.Send(tree.Replace("&amp;", "&"), null));
            string units = site.Send("/datamove/DanweiListAction.do", "idsThen=&ids=" + d00);
            Assert.Contains("name=\"B01_ids\" value=\"" + b00 + "\"", units);
            Assert.DoesNotContain("System.Collections", units);
            Assert.DoesNotContain("name=\"B01_ids\"", site.Send("/datamove/DanweiListAction.do", "idsThen=&ids=" + Id()));

            Assert.Contains("<td>" + a00 + "</td><td>" + name + "</td>", site.Send("/datamove/zaldetor/MoveQueryPersonAction.do", "department=&pagesize=20&person=" + Uri.EscapeDataString(name)));
            Site cadre = new Site(1011);
            Assert.Contains("<td>" + a00 + "</td><td>" + name + "</td>", cadre.Send("/gbdatamove/MoveQueryPersonAction.do", "department=&pagesize=20&person=" + Uri.EscapeDataString(name)));
            Assert.DoesNotContain("<td>" + a00, cadre.Send("/gbdatamove/MoveQueryPersonAction.do", "department=&pagesize=20&person=" + Uri.EscapeDataString(name + "无")));
            Db.Exec("delete from A01 where A00 = @p0; delete from A01_Node_R where A00 = @p0", a00);
            ImportTests.Drop(d00, b00);
        }

        [Fact]
        public void CadrePersonList_LeavesOutPeopleStillServingInTheChosenUnits()
        {
            string b00 = Id(), former = Id(), serving = Id();
            ImportTests.Unit(b00, "列表单位");
            Db.Exec("update B01 set BJXB0199 = '1' where B00 = @p0; insert into B01_Node_R (B00, NodeID) values (@p0, @p3);"
                + " insert into A01 (A00, A0101, BJXA0109, BJXA0118, BJXA0198) values (@p1, '离任人员', '2', null, '1'), (@p2, '在任人员', '2', @p0, '1');"
                + " insert into A01_Node_R (A00, NodeID) values (@p1, @p3), (@p2, @p3);"
                + " insert into A01_function (A00, a02_a0215_all) values (@p1, '列表单位'), (@p2, '列表单位');"
                + " insert into A02 (A00, A0201B, A0255) values (@p1, @p0, '0'), (@p2, @p0, '1')", b00, former, serving, Db.Root);
            string page = new Site(1011).Send("/gbdatamove/PersonListAction.do", "TreeType=2&bjxa0109=2");
            Db.Exec("delete from A01_function where A00 in (@p0, @p1); delete from A02 where A00 in (@p0, @p1)", former, serving);
            ImportTests.Drop(null, b00, former, serving);
            Assert.Contains("<td>" + former + "</td>", page);
            Assert.DoesNotContain("<td>" + serving + "</td>", page);
        }
    }
}
