using System;
using Xunit;

// Searching the help page opened from the commons page.
namespace Commons.Tests
{
    public class HelpSearchTests
    {
        [Fact]
        public void HelpSearchFindsTheWordInTheOpenedFile()
        {
            Assert.Contains("/commons/help.do?url=modules/commons/help/index.htm", Site.Get("/commons/BaseAction.do"));
            string help = Site.Get("/commons/help.do?url=modules/commons/help/index.htm");
            Assert.Contains("name=\"url\" value=\"modules/commons/help/index.htm\"", help);
            string found = Site.Post("/commons/search.do", "url", "modules/commons/help/index.htm", "value", "日志");
            Assert.Contains("id=spanMethod1>日志</a>", found);
            Assert.DoesNotContain("没有这个帮助文件", found);
            Assert.Contains("没有这个帮助文件", Site.Post("/commons/search.do", "url", "modules/commons/help/none.htm", "value", "日志"));
        }

        [Fact]
        public void HelpSearchForAWordNotInTheFileKeepsThePage()
        {
            string found = Site.Post("/commons/search.do", "url", "modules/commons/help/index.htm", "value", "工资");
            Assert.Contains("找到 0 处", found);
            Assert.Contains("系统日志帮助", found);
        }
    }
}
