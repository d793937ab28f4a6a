using System.Net;
using Xunit;

// The data-move result export (ExportShowResultAction) runs a template through its fixed display template.
namespace Query.Tests
{
    public class DataMoveResultExportTests
    {
        [Fact]
        public void ExportOfATemplateResultShowsItsFixedDisplayTemplate()
        {
            CookieContainer jar = Site.LogOn();
            string page = Site.Send("/query/ExportShowResultAction.do?tempid=0a0e0001-0000-4000-8000-000000000001&paraID=", null, jar);
            Assert.DoesNotContain("Exception", page);
            Assert.Contains("7d4017bd-fdb9-4b5d-bdcb-87890fc4c552", page);
        }
    }
}
