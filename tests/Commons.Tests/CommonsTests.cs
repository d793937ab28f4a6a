using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Xml;
using NPOI.HSSF.UserModel;
using SolraDex.DBLog.Web;
using SolraDex.UnStructured.Interface;
using Xunit;
using static Site;

namespace Commons.Tests
{
    // 048 log sink, in-process: the row CommonLog writes for a query. (DataModify and Security read
    // HttpContext.Current.Session; setting HttpContext.Current in a test process makes Mono read
    // configuration from a web host that is not there, so those run only in the site.)
    public class LogSinkTests
    {
        [Fact]
        public void QueryLogKeepsQuotesOfTheSql()
        {
            string uid = Guid.NewGuid().ToString();
            const string sql = "select * from A01 where A0101 = 'O''Brien'";
            try
            {
                new CommonLog().SecurityForQueryLog("query", uid, "it's me", sql, "1", "10.0.0.2", "n1", "name='x'");
                Assert.Equal(sql, Scalar("select OP_SQL from BAP_QUERY_LOG where OP_USER_ID=@p0", uid));
                Assert.Equal("it's me", Scalar("select OP_USER_NAME from BAP_QUERY_LOG where OP_USER_ID=@p0", uid));
            }
            finally { Exec("delete from BAP_QUERY_LOG where OP_USER_ID=@p0", uid); }
        }
    }

    // 048 log browser and maintenance, through the site.
    public class LogPagesTests
    {
        [Fact]
        public void ListFindsRowAndViewShowsIt()
        {
            string user = User(), id = LogRow(user, opNew: "shown-by-view");
            try
            {
                Assert.Contains("bap_sys_id=" + id, Get("/dblog/QueryDataListAction.do?input_user_name=" + user));
                Assert.Contains("shown-by-view", Get("/dblog/ViewBAP_OP_LOGAction.do?bap_sys_id=" + id));
                Assert.Contains("bap_sys_id", Get("/dblog/ViewBAP_OP_LOGAction.do"));   // the error forward
            }
            finally { DropLogs(user); }
        }

        [Fact]
        public void FilterNarrowsToTheUser()
        {
            string user = User();
            LogRow(user);
            try
            {
                string page = Get("/dblog/FilterLog.do?TableName=BAP_OP_LOG&OP_USER_NAME=" + user);
                Assert.Contains("共 1 条", page);
                Assert.Contains(user, page);
            }
            finally { DropLogs(user); }
        }

        [Fact]
        public void ErrorLogShowsWhatLog4netWrote()
        {
            string mark = User();
            Get("/dblog/Paste.do?x='" + mark);                 // refused and logged at ERROR by the injection module
            string page = Get("/dblog/GetErrorLog.do");
            Assert.Contains(mark, page);
            Assert.Contains("SqlInjectSecurityModule.Check", page);
        }

        [Fact]
        public void BackupReadBackAndClear()
        {
            string user = User();
            LogRow(user);
            try
            {
                Post("/dblog/LogOpt.do", "OptType", "BACKUP", "TableName", "BAP_OP_LOG", "OP_USER_NAME", user);
                Get("/" + Uri.EscapeDataString("日志文件.zip"));
                byte[] zip = LastBytes;
                string read = Upload("/dblog/LogOpt.do", "back.zip", zip, "OptType", "READLOG", "Path", "back.zip");
                int at = read.IndexOf("/dblog/ReadLog.do?");
                Assert.True(at > 0, read);
                string link = System.Net.WebUtility.HtmlDecode(read.Substring(at, read.IndexOf('"', at) - at));
                Assert.Contains(user, Get(link.Replace(" ", "%20")));

                Post("/dblog/LogOpt.do", "OptType", "CLEARLOG", "TableName", "BAP_OP_LOG", "OP_USER_NAME", user);
                Assert.Equal(0L, Convert.ToInt64(Scalar("select count(*) from BAP_OP_LOG where OP_USER_NAME=@p0", user)));
            }
            finally { DropLogs(user); }
        }
    }

    // 044 commons web, through the site.
    public class CommonsPagesTests
    {
        [Fact]
        public void SqlFileQueryPagesTheRows()
        {
            string user = User();
            LogRow(user); LogRow(user);
            try
            {
                string page = Get("/commons/QueryBase4User.do?sqlFile=modules/commons/sql/OpLog.vm&start=0&limit=1&sort=LOG_DATE&dir=desc&username=" + user);
                Assert.Contains("共 2 条", page);
                Assert.Equal(2, page.Split(new[] { "<td>" + user + "</td>" }, StringSplitOptions.None).Length);   // one row on a page of one
            }
            finally { DropLogs(user); }
        }

        [Fact]
        public void TemplateQueryUsesDefaultDisplayTemplate()
        {
            string user = User(), t = Guid.NewGuid().ToString(), d = Guid.NewGuid().ToString();
            LogRow(user);
            Exec("insert into BAP_QUERY_TEMPLATE(TemplateID,MainTable,MainField,WhereSQL,JoinSQL) values(@p0,'BAP_OP_LOG','LOG_ID','where OP_USER_NAME is not null','')", t);
            Exec("insert into BAP_QUERY_DISPLAY_TEMPLATE(DisplayTemplateID,SqlSelect,SqlJoin,KeyCount) values(@p0,'select BAP_OP_LOG.LOG_ID as [编号], BAP_OP_LOG.OP_USER_NAME as [用户]','from BAP_OP_LOG',1)", d);
            Exec("insert into BAP_QUERY_TEMPLATE_RELATION(RelationID,TemplateID,DisplayTemplateID,IsDefault) values(uuid(),@p0,@p1,1)", t, d);
            try
            {
                string page = Post("/commons/QueryTemplate.do", "templateid", t, "subsql", "OP_USER_NAME='" + user + "'", "start", "0", "limit", "20");
                Assert.Contains("共 1 条", page);
                Assert.Contains(user, page);
            }
            finally
            {
                DropLogs(user);
                Exec("delete from BAP_QUERY_TEMPLATE_RELATION where TemplateID=@p0", t);
                Exec("delete from BAP_QUERY_TEMPLATE where TemplateID=@p0", t);
                Exec("delete from BAP_QUERY_DISPLAY_TEMPLATE where DisplayTemplateID=@p0", d);
            }
        }

        [Fact]
        public void ExportSendsWorkbookWithoutKeyColumn()
        {
            string user = User();
            LogRow(user);
            try
            {
                string page = Get("/commons/QueryBase4User.do?sqlFile=modules/commons/sql/OpLog.vm&start=0&limit=20&sort=LOG_DATE&dir=desc&username=" + user);
                string sqlid = System.Text.RegularExpressions.Regex.Match(page, "name=\"sqlid\" value=\"([^\"]*)\"").Groups[1].Value;
                Post("/commons/Export.do", "sqlid", sqlid, "keyCount", "1", "orderField", "OP_USER_NAME", "orderDir", "asc");
                Assert.Equal("application/vnd.ms-excel", LastHeaders["Content-Type"]);
                var sheet = new HSSFWorkbook(new MemoryStream(LastBytes)).GetSheetAt(0);
                Assert.Equal("LOG_DATE", sheet.GetRow(0).GetCell(0).StringCellValue);
                int last = sheet.GetRow(0).LastCellNum - 1;
                Assert.Equal("OP_USER_NAME", sheet.GetRow(0).GetCell(last).StringCellValue);
                Assert.Equal(user, sheet.GetRow(1).GetCell(last).StringCellValue);
            }
            finally { DropLogs(user); }
        }

        [Fact]
        public void UploadIsSavedAndRecorded()
        {
            string person = User(), cid = Guid.NewGuid().ToString(), type = person.Substring(0, 8);
            Exec("insert into s_attachment_catalog(CID,CATALOGNAME,ctype) values(@p0,@p1,@p2)", cid, "cat" + person, type);
            try
            {
                Assert.Contains(person, Upload("/commons/FileSave.do", "a.txt", Encoding.UTF8.GetBytes("attached"), "personid", person, "typeid", type, "upfiledivid", "d1"));
                string rel = (string)Scalar("select f.RelativePath from s_attachment_file f join S_Attachment_File_XID x on x.FID=f.FID where x.XID=@p0 and f.CID=@p1", person, cid);
                Assert.StartsWith("../Resource/AttachMent/附件/cat" + person + "/" + person + "[", rel);
                Assert.Equal("attached", Get(Uri.EscapeUriString(rel.Substring(2)).Replace("[", "%5B").Replace("]", "%5D")));
            }
            finally
            {
                Exec("delete from s_attachment_file where CID=@p0", cid);
                Exec("delete from S_Attachment_File_XID where XID=@p0", person);
                Exec("delete from s_attachment_catalog where CID=@p0", cid);
                string dir = Path.Combine(Web, "Resource/AttachMent/附件/cat" + person);
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ChartTakesItsDataFromTheChartdataSql()
        {
            string user = User();
            LogRow(user, opName: "op" + user); LogRow(user, opName: "op" + user);
            try
            {
                string page = Get("/commons/HighchartAction.do?templatename=OpLog&chartType=line&width=321px");
                Assert.Contains("width:321px", page);
                Assert.Contains("<td>op" + user + "</td><td>2</td>", page);
            }
            finally { DropLogs(user); }
        }

        [Fact]
        public void HelpPageAndSearchHighlight()
        {
            Assert.Contains("系统日志帮助", Get("/commons/help.do?url=modules/commons/help/index.htm"));
            Assert.Contains("没有这个帮助文件", Get("/commons/help.do?url=../../etc/passwd"));
            Assert.Contains("找到 4 处", Get("/commons/search.do?url=modules/commons/help/index.htm&value=" + Uri.EscapeDataString("日志")));
        }
    }

    // 042 Default.aspx: the SSO hand-off page.
    public class DefaultPageTests
    {
        [Fact]
        public void FriendLogonHandsCredentialsToLogon()
        {
            // the page goes on only while some user is bound (UserKey 333): the seeded administrator, his key put back after
            object key = Scalar("select UserKey from BAP_USER where LOGON_NAME='admin'");
            Exec("update BAP_USER set UserKey='333' where LOGON_NAME='admin'");
            try
            {
                Assert.Equal("redirect:/logon.do", Get("/Default.aspx?friend=1&user=alice&password=pw"));
                Assert.Contains("user=alice", LastHeaders["Set-Cookie"]);
            }
            finally { Exec("update BAP_USER set UserKey=@p0 where LOGON_NAME='admin'", key); }
            Assert.StartsWith("redirect:/logon.do?error=", Get("/Default.aspx?friend=1&user=alice&password=pw"));
        }
    }

    // 019 SqlInjectSecurityModule as registered in Web.config: levels by rule, permits.
    public class InjectionTests
    {
        const string Refused = "不被信任的请求！";

        [Fact]
        public void DefaultLevelRefusesQuoteButNotOr()
        {
            Assert.StartsWith(Refused, Get("/dblog/Paste.do?x=a'b"));
            Assert.DoesNotContain(Refused, Post("/dblog/Paste.do", "x", "a or b"));
        }

        [Fact]
        public void LogonRuleUsesStrictLevel()
        {
            Assert.StartsWith(Refused, Post("/logon.do", "UserName", "a or b"));
        }

        [Fact]
        public void PermittedPathIsNotChecked()
        {
            Assert.DoesNotContain(Refused, Post("/commons/Export.do", "sql4Excel", "select 'x' as v", "keyCount", "0", "orderField", "v", "orderDir", "asc"));
        }
    }

    // 004 provider configuration: ConfigHandler loads provider classes from their assembly.
    public class UnStructuredConfigTests
    {
        public class LogProvider : AbstractServiceProvider
        {
            public override void BuildeIndex() { }
            public override List<Entity> Search(string a) { return new List<Entity>(); }
            public override List<Entity> Search(string a, int start, int limit, out int count) { count = 0; return new List<Entity>(); }
        }

        static XmlNode Section(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.DocumentElement;
        }

        [Fact]
        public void ProviderIsLoadedWithConnectionAndUrl()
        {
            string bin = Path.GetDirectoryName(typeof(LogProvider).Assembly.Location);
            var list = (List<SolraDex.UnStructured.Interface.IServiceProvider>)new ConfigHandler().Create(null, null, Section(
                "<SolradexUnStructured path='" + bin + "'><provider name='logs' type='Commons.Tests.UnStructuredConfigTests+LogProvider, Commons.Tests' path='/idx'>"
                + "<connection server='s' database='d' uid='u' pwd='p'/><url formate='/v.do?id={0}'><parameter>id</parameter></url></provider>"
                + "<provider name='skipped' type='NoComma'/></SolradexUnStructured>"));
            Assert.Single(list);
            Assert.Equal("logs", list[0].Name);
            Assert.Equal("/idx", list[0].IndexPath);
            Assert.Equal("d", list[0].Connction.Database);
            Assert.Equal("/v.do?id=7", list[0].ViewUrl.GetViewUrl(new[] { "7" }));
        }

        [Fact]
        public void SectionWithoutProviderShowsSampleConfig()
        {
            var e = Assert.ThrowsAny<Exception>(() => new ConfigHandler().Create(null, null, Section("<SolradexUnStructured/>")));
            Assert.Contains("<provider name=", e.Message);
        }
    }
}
