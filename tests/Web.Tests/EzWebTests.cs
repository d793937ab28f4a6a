using System;
using System.Data;
using System.IO;
using NVelocity;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Config;
using SolraDex.ezWeb.Template;
using Xunit;

namespace Web.Tests
{
    public class EzWebTests
    {
        [Fact]
        public void VersionPageShowsReadMeFirstLineAsVersion()
        {
            string[] lines = File.ReadAllLines(Path.Combine(Site.Root, "web/ReadMe.txt"));
            string page = Site.Get("/portal/Versionhelp.do");
            Assert.Contains("<p id=\"version\">" + lines[0].Replace("*", "") + "</p>", page);
            Assert.Contains(lines[1] + "<br/>", page);
        }

        [Fact]
        public void PagesNeedALoginAndUnmappedPathsAnswerEmpty()
        {
            Assert.StartsWith("redirect:/logon.do?ret=", Site.Get("/portal/NoSuchAction.do"));
            Assert.Equal("", Site.Get("/portal/NoSuchAction.do", Site.LogOn()));
        }

        static void Write(string rel, string text)
        {
            string f = Path.Combine(Constant.AppPath, rel);
            Directory.CreateDirectory(Path.GetDirectoryName(f));
            File.WriteAllText(f, text);
        }

        const string Form = "form=\"SolraDex.ezWeb.Action.ActionForm,SolraDex.ezWeb\" type=\"SolraDex.ezWeb.Action.SuccessAction\"";

        static ModuleConfig Load(string module)
        {
            if (Directory.Exists(Constant.ModulesPath)) Directory.Delete(Constant.ModulesPath, true);
            Write("bin/action-mapping.xml", "<?xml version=\"1.0\"?><m default-assembly=\"SolraDex.ezWeb\"><action path=\"/Root.do\" " + Form + "/></m>");
            Write("modules/t/bin/action-mapping.xml", "<?xml version=\"1.0\"?><m default-assembly=\"SolraDex.ezWeb\" name=\"tee\">" + module + "</m>");
            return new ConfigLoader().LoadConfig();
        }

        [Fact]
        public void MappingsAndForwardRules()
        {
            ModuleConfig mc = Load("<action path=\"/t/List.do\" " + Form + ">"
                + "<forward name=\"next\" path=\"/t/next.do?id=$id\"/>"
                + "<forward name=\"view\" path=\"~list.htm\"/>"
                + "<forward name=\"stay\" path=\"/t/x.do\" redirect=\"false\"/>"
                + "<forward name=\"odd\" path=\"x.htm\" redirect=\"TRUE\"/></action>");
            Assert.NotNull(mc.GetActionConfig("/root.do"));
            var a = mc.GetActionConfig("/T/LIST.DO");
            Assert.Equal("tee", a.Module.Name);
            Assert.Equal("t", a.Module.RelativePath);
            Assert.True(a.FindForward("next").Redirect);       // a .do path redirects by default
            Assert.False(a.FindForward("view").Redirect);      // a view does not
            Assert.False(a.FindForward("stay").Redirect);
            Assert.False(a.FindForward("odd").Redirect);       // only the exact "true" turns it on
            Assert.Null(a.FindForward("missing"));
        }

        [Fact]
        public void BadMappingsStopTheLoad()
        {
            Assert.Throws<ApplicationException>(() => Load("<action path=\"/Root.do\" " + Form + "/>"));
            Assert.Throws<NullReferenceException>(() => Load("<action path=\"/t/a.do\" form=\"x\"/>"));
            Assert.Throws<ArgumentException>(() => Load("<action path=\"/t/a.do\" " + Form
                + "><forward name=\"s\" path=\"a\"/><forward name=\"s\" path=\"b\"/></action>"));
        }

        [Fact]
        public void TemplatesRenderTheVtlViewsUse()
        {
            DataTable t = new DataTable();
            t.Columns.Add("NAME");
            t.Rows.Add("a");
            t.Rows.Add("b");
            VelocityContext ctx = new VelocityContext();
            ctx.Put("rows", t);
            ctx.Put("vh", new SolraDex.ezWeb.Util.ViewHelper());
            string vtl = "#foreach($r in $rows.Rows)$velocityCount:$r.NAME #end"
                + "#set($n = $rows.Rows.Count)#if($n > 1)many#else one#end"
                + "|$!missing|$missing|${n}|$vh.Concat(\"x\", $rows.TableName)";
            Assert.Equal("1:a 2:b many||$missing|2|x", VelocityHelper.EvaluateString(ctx, vtl));
        }
    }
}
