using System;
using Xunit;

// The compare module's document-number tree (文号, CompareWHTreeAction): the two libraries under the root, and
// under the live library the year's 京委 appointment/removal numbers, newest year first, then by number.
namespace GBXXGLWeb.Tests
{
    public class CompareDocumentNumberTreeTests
    {
        [Fact]
        public void LiveLibraryListsThisYearsNumbersByYearThenNumber()
        {
            Assert.Contains("/gbxxgl/GBCompare/CompareWHTree.do?nodetype=Root", Site.Get("/gbxxgl/GgxxglGuideAction.do"));
            string root = Site.Get("/gbxxgl/GBCompare/CompareWHTree.do?nodetype=Root");
            Assert.Contains("/gbxxgl/GBCompare/CompareWHTree.do?nodetype=WHType&basetype=ZS\">正式库文号</a>", root);
            Assert.Contains("/gbxxgl/GBCompare/CompareWHTree.do?nodetype=WHType&basetype=BZ\">标准库文号</a>", root);
            string a00 = Db.Key(), year = DateTime.Now.Year.ToString();
            Db.Exec("insert into A01 (A00, A0101, BJXA0110) values (@p0, '文号人', '01')", a00);
            Db.Exec("insert into A02 (A00, A0245, A0243) values (@p0, @p1, getdate()), (@p0, @p2, getdate()), (@p0, @p3, dateadd(year, -2, getdate()))",
                a00, "京委〔" + year + "〕12、13号", "京委〔" + year + "〕9号", "京委〔2001〕7号");
            Db.Exec("insert into A02 (A00, A0267, A0265) values (@p0, @p1, getdate())", a00, "京委[" + (DateTime.Now.Year - 1) + "]30号");
            try
            {
                string page = Site.Get("/gbxxgl/GBCompare/CompareWHTree.do?nodetype=WHType&basetype=ZS");
                int twelve = page.IndexOf(">京委-" + year + "-12、13</a> 京委〔" + year + "〕12、13号"), nine = page.IndexOf(">京委-" + year + "-9</a>");
                int removal = page.IndexOf(">京委-" + (DateTime.Now.Year - 1) + "-30</a>");
                Assert.True(twelve >= 0 && nine > twelve && removal > nine, page);   // 12 before 9: by the number before 、
                Assert.DoesNotContain("京委-2001-7", page);   // older than a year
            }
            finally
            {
                Db.Exec("delete from A02 where A00 = @p0", a00);
                Db.Exec("delete from A01 where A00 = @p0", a00);
            }
        }
    }
}
