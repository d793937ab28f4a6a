using System;
using System.Net;
using Xunit;

// Cadre web module (061): the standard-database people list, the organisation-work materials and a
// report's description. Rows a test adds get fresh keys and are removed again.
namespace GBXXGLWeb.Tests
{
    public class CrawlFixTests
    {
        static string Name(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 6); }

        [Fact]
        public void StandardPeople_ListsAVisiblePersonWithUnitAndPost()
        {
            CookieContainer jar = Site.LogOn();
            string a00 = Db.Key(), unit = Db.Key(), dm = Name("C"), name = Name("标准");
            try
            {
                Db.Exec("insert into JB01 (Dmcod, NodeID, DmCpt) values (@p0, @p1, @p0)", dm, Db.Root);
                Db.Exec("insert into Bap_User_JB01_R (UserID, NodeID, Dmcod, RightValue) values ('33333333-3333-3333-3333-333333333333', @p0, @p1, 1)", Db.Root, dm);
                Db.Exec("insert into B01_JB01_R (RID, B00, Dmcod, NodeID) values (@p0, @p1, @p2, @p3)", Db.Key(), unit, dm, Db.Root);
                Db.Exec("insert into Bap_Compare_A01 (A00, A0101, BJXA0118) values (@p0, @p1, @p2)", a00, name, unit);
                Db.Exec("insert into Bap_Compare_A02 (RecordID, A00, ID, BJXA0201C, A0217, A0255) values (@p0, @p1, 1, '示例局', '局长', '1')", Db.Key(), a00);
                string page = Site.Send("/gbxxgl/GBCompare/CompareQuery_1.do?type=LiuLanPerson&cfrom=biaozhunDB", null, jar);
                Assert.Contains("<td>" + name + "</td><td>示例局局长</td>", page);
            }
            finally
            {
                Db.Exec("delete from Bap_Compare_A02 where A00 = @p0", a00);
                Db.Exec("delete from Bap_Compare_A01 where A00 = @p0", a00);
                Db.Exec("delete from B01_JB01_R where Dmcod = @p0", dm);
                Db.Exec("delete from Bap_User_JB01_R where Dmcod = @p0", dm);
                Db.Exec("delete from JB01 where Dmcod = @p0", dm);
            }
        }

        [Fact]
        public void Materials_ListTheTitlesAndFindAnItemByItsText()
        {
            CookieContainer jar = Site.LogOn();
            string top = Db.Key(), item = Db.Key(), title = Name("资料"), word = Name("词");
            try
            {
                Db.Exec("insert into IPAD_Material (ID, ParentID, Title, InpFrq) values (@p0, '00000000-0000-0000-0000-000000000000', @p1, 1)", top, title + "目录");
                Db.Exec("insert into IPAD_Material (ID, ParentID, Title, Content, InpFrq) values (@p0, @p1, @p2, @p3, 1)", item, top, title, "内容" + word);
                Assert.Contains(title + "目录", Site.Send("/gbxxgl/ZuGongZiLiao.do?forward=success", null, jar));
                string found = Site.Send("/gbxxgl/ZuGongZiLiao.do?forward=search&txt=" + Uri.EscapeDataString(word), null, jar);
                Assert.Contains("<td>" + title + "</td><td>内容" + word + "</td>", found);
            }
            finally { Db.Exec("delete from IPAD_Material where ID in (@p0, @p1)", top, item); }
        }

        [Fact]
        public void ReportDescription_IsShownByTheProcedureName()
        {
            CookieContainer jar = Site.LogOn();
            string proc = Name("proc_");
            try
            {
                Assert.Contains("没有报表说明!", Site.Send("/gbxxgl/StatBaoBiaoAction.do?name=" + proc, null, jar));
                Db.Exec("insert into s_StatInfo (StatName, StatDesc, StatInfo) values (@p0, '干部年龄结构', '按年龄段统计')", proc);
                Assert.Contains("干部年龄结构 按年龄段统计", Site.Send("/gbxxgl/StatBaoBiaoAction.do?name=" + proc, null, jar));
            }
            finally { Db.Exec("delete from s_StatInfo where StatName = @p0", proc); }
        }
    }
}
