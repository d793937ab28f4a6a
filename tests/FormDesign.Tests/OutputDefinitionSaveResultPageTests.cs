using System;
using System.IO;
using Xunit;

namespace FormDesign.Tests
{
    /// <summary>System customisation (026): the result page of saving output conditions says what was stored:
    /// an empty list removes the data source's definition and is said to, a list is said to be saved.</summary>
    public class OutputDefinitionSaveResultPageTests
    {
        [Fact]
        public void OutputConditionsPageSaysWhenAnEmptyListRemovedTheDefinition()
        {
            string name = "fd" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string file = Path.Combine(Site.Web, "modules", "report", "doc", name + ".data.definition.xml");
            try
            {
                Assert.Contains("已保存 " + name + " 中数据源 ds 的定义。", Site.Post("/xtdz/SaveOutPutSQLDefinition.do", "filename", name, "filedatasource", "ds",
                    "jsdata", "[{\"FldCod\":\"A0101\",\"FldCpt\":\"姓名\",\"flagView\":\"1\"}]"));
                Assert.Contains("A0101", File.ReadAllText(file));
                string empty = Site.Post("/xtdz/SaveOutPutSQLDefinition.do", "filename", name, "filedatasource", "ds", "jsdata", "[]");
                Assert.Contains("没有条件项：" + name + " 中数据源 ds 原有的定义已删除。", empty);
                Assert.DoesNotContain("已保存", empty);
                Assert.DoesNotContain("A0101", File.ReadAllText(file));
            }
            finally { File.Delete(file); }
        }
    }
}
