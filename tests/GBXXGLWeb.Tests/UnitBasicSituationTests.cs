using System;
using System.Net;
using Xunit;

// Cadre web module (061): the basic situation (基本情况) of the node: its remark saved and the change logged.
// Rows a test adds get fresh keys and are removed again.
namespace GBXXGLWeb.Tests
{
    public class UnitBasicSituationTests
    {
        static string Enc(string s) { return Uri.EscapeDataString(s); }

        static string Name(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 6); }

        [Fact]
        public void BasicSituation_TheNodesRemarkIsSavedAndItsChangeLogged()
        {
            // the change log's time is written as DateTime.Now.ToString(): the site runs in zh-CN (Web.config globalization)
            CookieContainer jar = Site.LogOn();
            string key = Db.Key(), text = Name("基本情况");
            try
            {
                Db.Exec("insert into S_BaseStatInfo (RecordID, sType, JB01, NodeID, AValue, CValue) values (@p0, 'QS_BaseInfo', '', @p1, @p2, 'old')", key, Db.Root, text);
                Assert.Contains(text, Site.Send("/gbxxgl/JiBenQingKuang.do?OpType=QuanShi", null, jar));
                Assert.Contains("新说明", Site.Send("/gbxxgl/JiBenQingKuang.do", "OpType=QuanShi&type=Save&fldcodvalue=" + Enc("新说明"), jar));
                Assert.Equal("新说明", Db.Exec("select CValue from S_BaseStatInfo where RecordID = @p0", key));
                Assert.Contains("新说明", Site.Send("/gbxxgl/ShowUpdateLog4S_BaseStatInfoAction.do?tblCod=S_BaseStatInfo&optype=QuanShi", null, jar));
            }
            finally
            {
                Db.Exec("delete from S_BaseStatInfo where RecordID = @p0", key);
                Db.Exec("delete from BAP_OP_LOG where OP_PK_VALUE = @p0", key);
            }
        }

        [Fact]
        public void BasicSituation_TheOfficePageOfAUserWithoutAnOfficeAnswers()
        {
            // the seeded administrator's group names no office (jb01), and the request names none
            Assert.Contains("<table border=\"1\" id=\"list\">", Site.Get("/gbxxgl/JiBenQingKuang.do?OpType=ChuShi"));
        }

        [Fact]
        public void BasicSituation_AUnitShowsTheFieldsRequested()
        {
            string unit = Db.Key(), now = Name("现"), before = Name("原");
            try
            {
                Db.Exec("insert into BJJB60 (B00, BJJB6015, BJJB6029) values (@p0, @p1, @p2)", unit, now, before);
                Assert.Contains("<td>" + before + "</td><td>" + now + "</td>", Site.Get("/gbxxgl/JiBenQingKuang.do?OpType=DanWei&fldcod=BJJB6015&orderDwid=" + unit));
            }
            finally { Db.Exec("delete from BJJB60 where B00 = @p0", unit); }
        }

        [Fact]
        public void BasicSituation_TheChangesOfEachOfTheNodesRecordsAreLogged()
        {
            CookieContainer jar = Site.LogOn();
            string[] keys = { Db.Key(), Db.Key() }, texts = { Name("说明"), Name("说明") };
            try
            {
                for (int i = 0; i < 2; i++)
                {
                    Db.Exec("insert into S_BaseStatInfo (RecordID, sType, JB01, NodeID, CValue) values (@p0, 'QS_BaseInfo', '', @p1, 'old')", keys[i], Db.Root);
                    Db.Exec("insert into BAP_OP_LOG (LOG_ID, LOG_DATE, OP_NAME, OP_TABLE, OP_PK_VALUE, OP_USER_ID, OP_OLD, OP_NEW, OP_DIFF) select @p0, now(), 'update', 'S_BaseStatInfo', @p1, User_ID, 'old', @p2, @p0 from BAP_USER where LOGON_NAME = 'admin'", Db.Key(), keys[i], texts[i]);
                }
                string log = Site.Send("/gbxxgl/ShowUpdateLog4S_BaseStatInfoAction.do?tblCod=S_BaseStatInfo&optype=QuanShi", null, jar);
                Assert.Contains(texts[0], log);
                Assert.Contains(texts[1], log);
            }
            finally
            {
                foreach (string key in keys) { Db.Exec("delete from S_BaseStatInfo where RecordID = @p0", key); Db.Exec("delete from BAP_OP_LOG where OP_PK_VALUE = @p0", key); }
            }
        }
    }
}
