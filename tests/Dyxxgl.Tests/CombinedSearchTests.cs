using System;
using Xunit;

// The combined party query's search (党内综合查询 → 检索): by default an organisation is found by the pinyin
// initials of its short name (GetPy over the s_hz seed), with 汉字 ticked by the name itself.
namespace Dyxxgl.Tests
{
    public class CombinedSearchTests
    {
        const string Q = "/dyzhcx/Common/Query/";

        static string Form(string page, string name)
        {
            int i = page.IndexOf("name=\"" + name + "\" value=\"") + name.Length + 15;
            return page.Substring(i, page.IndexOf('"', i) - i);
        }

        static string Search(string term, string hanzi, string scope)
        {
            string page = Site.Get(Q + "searchInfoAction.do?searchClass=organ&searchinfo=" + Uri.EscapeDataString(term) + hanzi);
            return Site.Post(Q + "GetSqlStrAction.do", "tempid", Form(page, "tempid"), "displaytempid", Form(page, "displaytempid"),
                "para", Form(page, "para"), "strD00", scope);
        }

        [Fact]
        public void OrganisationIsFoundByThePinyinInitialsOfItsShortName()
        {
            string committee = Db.Organ("检索党委", "611", "973"), branch = Db.Organ("拼音检索支部", "631", "973001", committee);
            try
            {
                Assert.Contains("检索", Site.Get("/dyzhcx/IndexAction.do"));
                Assert.Contains("<option value=\"" + branch + "\">拼音检索支部</option>", Site.Get(Q + "searchInfoAction.do?searchClass=organ&searchinfo=pyjszb"));
                Assert.Contains("<td>拼音检索支部</td>", Search("pyjszb", "", committee));
                Assert.Contains("共 0 条", Search("pyjszb", "&fd_IsHanzi=1", committee));
                Assert.Contains("<td>拼音检索支部</td>", Search("拼音检索", "&fd_IsHanzi=1", committee));
            }
            finally { Db.DropOrgan(branch); Db.DropOrgan(committee); }
        }
    }
}
