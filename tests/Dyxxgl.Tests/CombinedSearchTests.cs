using System;
using Xunit;

// The combined party query (党内综合查询): its search (检索) finds an organisation by default by the pinyin
// initials of its short name (GetPy over the s_hz seed), through the search templates the page reads; its
// template query and its statistic groups' pages list the node's organisations and each type's templates.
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
            string committee = Db.Organ("拼音党委", "611", "973"), branch = Db.Organ("拼音检索支部", "631", "973001", committee);
            try
            {
                Assert.Contains("检索", Site.Get("/dyzhcx/IndexAction.do"));
                Assert.Contains("<option value=\"" + branch + "\">拼音检索支部</option>", Site.Get(Q + "searchInfoAction.do?searchClass=organ&searchinfo=pyjszb"));
                Assert.Contains("<td>拼音检索支部</td>", Search("pyjszb", "", committee));
                Assert.Contains("共 0 条", Search("pyjszb", "&fd_IsHanzi=1", committee));
            }
            finally { Db.DropOrgan(branch); Db.DropOrgan(committee); }
        }

        [Fact]
        public void TemplateQueryListsTheNodesOrganisationsAndEachTypesTemplates()
        {
            string branch = Db.Organ("模板查询支部", "631", "974");
            try
            {
                string page = Site.Get(Q + "InfoQueryAction.do?strD00=" + branch);
                Assert.Contains("<option value=\"" + branch + "\">模板查询支部 " + branch + "</option>", page);
                int type = page.IndexOf("<h2>党内综合查询名单</h2>"), next = page.IndexOf("<h2>", type + 1);
                string list = next < 0 ? page.Substring(type) : page.Substring(type, next - type);
                Assert.Contains("tempid=d2c00000-0000-4000-8000-0000000000a2&displaytempid=d2c00000-0000-4000-8000-0000000000b1&strD00=" + branch + "\">党支部名单</a>", list);
                Assert.DoesNotContain("按拼音检索党组织", list);
                // its statistic group's page lists the organisations and that group's templates too
                Assert.Contains("InfoQueryListAction.do?QueryGroupID=d2c00000-0000-4000-8000-000000000001&amp;strD00=" + branch, page);
                string group = Site.Get(Q + "InfoQueryListAction.do?QueryGroupID=d2c00000-0000-4000-8000-000000000001&strD00=" + branch);
                Assert.Contains("<option value=\"" + branch + "\">模板查询支部 " + branch + "</option>", group);
                Assert.Contains("tempid=d2c00000-0000-4000-8000-0000000000a2&displaytempid=d2c00000-0000-4000-8000-0000000000b1&strD00=" + branch + "\">党支部名单</a>", group);
            }
            finally { Db.DropOrgan(branch); }
        }
    }
}
