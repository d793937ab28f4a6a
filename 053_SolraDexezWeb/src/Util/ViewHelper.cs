/*
 * Exposes helpers that templates call to run actions, include other templates and manage the
 * shared VelocityContext. Execute and ExecuteAction copy the path's query string into the context
 * and then hand the path to ControllerProcessor. Include and IncludeFromSite resolve a template
 * path and render it with VelocityHelper.Evaluate. Because actions and included templates share
 * one context, several methods save and restore ActionForward, and ClearContext, SaveContext and
 * RestoreContext let a caller isolate context values or recover them.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

namespace SolraDex.ezWeb.Util
{
    /// <summary>
    /// View view页面的工具类，在页面位置用这个类中的方法调用
    /// </summary>
    public class ViewHelper
    {
        /// <summary>
        /// 执行action
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="file"></param>

        public void Execute(NVelocity.VelocityContext ctx, string file,string outfile,bool overwrite)
        {
            // Renders the path the same way as the two-argument Execute, then writes the text to
            // outfile, passing overwrite on to FileUtil.WriteFile.
            string rets = Execute(ctx, file);
            SolraDex.BAP.Util.FileUtil.WriteFile(outfile, rets, overwrite);
        }

        public string Execute(NVelocity.VelocityContext ctx, string file)
        {
            if (ctx == null)
            {
                // A null context is replaced by a new empty one, so the action or template runs
                // without the caller's values.
                ctx = new NVelocity.VelocityContext();
            }

            // A path whose Constant.PAGE_END marker is missing or sits at position 0 is treated as
            // a plain template and included instead of being run as an action.
            if (file.IndexOf(Constant.PAGE_END) <= 0)
                return Include(ctx, file);

            ControllerProcessor cp = new ControllerProcessor();
            SetQueryString2Context(file, HttpContext.Current.Request, ctx);
            return cp.ProcessRequest(HttpContext.Current, file, ctx);
        }

        public void ExecuteAction(NVelocity.VelocityContext ctx, string file)
        {
            ExecuteAction(ctx, file, true);
        }

        public void ExecuteAction(NVelocity.VelocityContext ctx, string file, bool clear)
        {
            // ActionForward is read before clearing and put back after the action runs, so the
            // calling template still sees its own forward.
            Object forward = ctx.Get("ActionForward");
            if (clear) ClearContext(ctx);
            ControllerProcessor cp = new ControllerProcessor();
            SetQueryString2Context(file, HttpContext.Current.Request, ctx);
            cp.ProcessRequest(HttpContext.Current, file, ctx,true);
            ctx.Put("ActionForward", forward);
        }


        public object SaveContext(NVelocity.VelocityContext ctx)
        {
            GetSetAttribute blank = new GetSetAttribute();
            // Copies every current key and value into a GetSetAttribute that RestoreContext can
            // later put back.
            foreach (String key in ctx.Context.Keys)
            {
                blank.SetAttribute(key, ctx.Get(key));
            }
            return blank;
        }

        public void RestoreContext(NVelocity.VelocityContext ctx, GetSetAttribute att)
        {
            RestoreContext(ctx, att, true);
        }

        public void RestoreContext(NVelocity.VelocityContext ctx, GetSetAttribute att, bool clear)
        {
            // With clear set, keys added since the save are removed first, except the ones
            // ClearContext always keeps.
            if (clear) ClearContext(ctx);
            System.Collections.ICollection c = att.Attributes.Keys;
            foreach (String key in att.Attributes.Keys)
            {
                ctx.Put(key, att.GetAttribute(key));
            }
        }

        public void ClearContext(NVelocity.VelocityContext ctx)
        {
            // The keys are copied into a new list first, because removing entries while
            // enumerating the context's live key collection would fail.
            System.Collections.IList c = new System.Collections.ArrayList(ctx.Context.Keys);
            foreach (String key in c)
            {
                // The keys kept here survive every clear, including the clears done inside
                // ExecuteAction and RestoreContext.
                if (key != "attribute" && key != "lh" && key != "th" && key != "static" && key != "StaticSite" & key != "ActionForward")
                    ctx.Remove(key);
            }
        }

        /// <summary>
        /// 将Querystring中的变量设置到context中。
        /// 类似于login/up.action?us=1
        /// </summary>
        /// <param name="path"></param>
        /// <param name="request"></param>
        /// <param name="ctx"></param>
        public void SetQueryString2Context(string path, HttpRequest request, NVelocity.VelocityContext ctx)
        {
            // For login/up.action?us=1&x it puts us as 1 and x as an empty string. A part with
            // more than one = is logged and skipped, and values are not URL-decoded.
            int index = path.IndexOf("?");
            if (index < 0) return;
            String qs = path.Substring(index + 1);
            string[] paras = qs.Split('&');
            foreach (String para in paras)
            {
                System.Collections.IList values = para.Split('=');
                if (values.Count == 1)
                {
                    ctx.Put(values[0] + "", "");
                }
                else if (values.Count == 2)
                {
                    ctx.Put(values[0] + "", values[1] + "");
                }
                else
                {
                    logger.Error("SetQueryString2Request error ," + qs);
                }
            }
        }

        /// <summary>
        /// 在页面中使用
        /// </summary>
        /// <param name="file"></param>
        public string Include(NVelocity.VelocityContext ctx, string file)
        {
            ActionForward forward = ctx.Get("ActionForward") as ActionForward;
            //相对路径而言的
            if (forward != null)
            {
                // With a current forward, a relative name such as list.htm becomes ~list.htm and
                // then /modules/<RelativePath>/view/list.htm. Every ~ in the path is replaced, not
                // just the leading one.
                if (!file.ToLower().StartsWith("/modules") && !file.ToLower().StartsWith("\\modules") && !file.StartsWith("~"))
                {
                    file = "~" + file;
                }
                if (file.StartsWith("~"))
                {
                    file = file.Replace("~", "/modules/" + forward.Action.Module.RelativePath + "/view/");
                }
            }
            string str = Template.VelocityHelper.Evaluate(ctx, file);
            // Put back after rendering because the included template shares the context and may
            // have changed or removed ActionForward.
            ctx.Put("ActionForward", forward);
            return str;
        }

        /// <summary>
        /// 引用母版页
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="template">指定模板地址</param>
        public string IncludeMasterPage(NVelocity.VelocityContext ctx, string template)
        {
            return IncludeFromSite(ctx, template);
        }

        public String IncludeFromSite(NVelocity.VelocityContext ctx, string template){
            // Leading slashes are trimmed so that Path.Combine keeps AppPath, since a rooted
            // second argument would replace it. The path is also lowercased, so /Master/Main.htm
            // becomes master/main.htm.
            string file = template.ToLower().TrimStart( '/').TrimStart('\\');
            template = System.IO.Path.Combine(Constant.AppPath ,file);
            string str = Template.VelocityHelper.Evaluate(ctx, template);
            return str;
        }

        public object GetSessionData(string name)
        {
            return System.Web.HttpContext.Current.Session[name];
        }

        public string Concat(string a, string b)
        {
            return a + b;
        }

        static log4net.ILog logger = log4net.LogManager.GetLogger(typeof(ViewHelper));

        public System.Collections.ICollection GetLoadedAssemblies()
        {
            // Returns the modules loaded into the current process as a ProcessModuleCollection,
            // which implements ICollection.
            return System.Diagnostics.Process.GetCurrentProcess().Modules;
        }

        public string UrlDecode(string s)
        {
            return System.Web.HttpUtility.UrlDecode(s);
        }
    }
}
