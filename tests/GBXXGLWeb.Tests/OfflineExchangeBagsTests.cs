using System;
using System.Net;
using Xunit;

// Cadre web module (061): the cadre system's offline exchange bags: the export makes a bag, the data report
// shows what it reported.
namespace GBXXGLWeb.Tests
{
    public class OfflineExchangeBagsTests
    {
        [Fact]
        public void Bags_ExportMakesABagOfTheCadreSystem()
        {
            CookieContainer jar = Site.LogOn();
            Site.Send("/gbxxgl/GgxxglGuideAction.do", null, jar);
            int before = Convert.ToInt32(Db.Exec("select count(*) from MessageSendIndex where SystemID = 1011"));
            string page = Site.Send("/gbxxgl/DataMoveObbevik/ExportAction.do", "operate=1&SystemType=WW", jar);
            Assert.Contains("<p id=\"error\"></p>", page);
            Assert.Matches("id=\"bag\">[0-9]+\\\\[0-9a-f-]{36}\\.rar<", page);
            Assert.Equal(before + 1, Convert.ToInt32(Db.Exec("select count(*) from MessageSendIndex where SystemID = 1011")));
        }

        [Fact]
        public void Bags_ABagWhoseNameHasNoDotIsUploaded()
        {
            CookieContainer jar = Site.LogOn();
            string page = Site.Upload("/gbxxgl/DataMoveObbevik/LoadFileAction.do", "file", "bag", new byte[] { 1, 2, 3 }, jar, "systemtype", "WW");
            Assert.Matches("已上传并解开：[0-9]+/bag<", page);
        }

        [Fact]
        public void Bags_TheDataReportShowsWhatItReported()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key();
            Assert.Contains("<p id=\"result\">成功上报人员：" + a00 + "</p>", Site.Send("/gbxxgl/GBDataReportAction.do", "systemid=1011&flaglog=true&stra00s=" + a00 + "&strb00s=&nodetag=1", jar));
            Assert.Matches("<p id=\"result\">数据上报产生消息完成！人员 [0-9]+ 人，单位 [0-9]+ 个</p>", Site.Send("/gbxxgl/GBDataReportAction.do", "systemid=1011&flaglog=true&stra00s=&strb00s=&nodetag=1", jar));
        }
    }
}
