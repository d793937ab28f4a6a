/*
 * Runs one request through the configured action pipeline. The request path is resolved to an
 * ActionMapping from the shared module config, the mapping's form and action are created by
 * reflection, the optional pre-actions run, the action executes, and the ActionForward it returns
 * is rendered. Module config, pre-actions and view helper are static and shared by all instances;
 * the config is loaded lazily through ezWebApplication.InitEzWeb while still unset. Calls without
 * a path write to the response, while calls with a path are internal and mostly get the rendered
 * HTML back. JSON forwards and master pages end the flow early.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Web;
using System.Reflection;
using SolraDex.BAP.Util;
using System.Runtime.Remoting.Contexts;
using SolraDex.ezWeb.Config;
using SolraDex.ezWeb.Template;
using SolraDex.ezWeb.Action;
using System.IO;
using NVelocity.Context;
using SolraDex.ezWeb.Util;
using NVelocity;
using SolraDex.ezWeb.Log;
namespace SolraDex.ezWeb.Controller
{
    public class ControllerProcessor
    {
        /// <summary>
        /// Each construction reassigns the shared static pre-action from the type named in
        /// Constant.PreAction. If that name yields no Action instance, construction throws.
        /// </summary>
        public ControllerProcessor()
        {
            if (Constant.PreAction != null && Constant.PreAction != "")
            {

                preAction = ReflectionUtil.GetInstance(Constant.PreAction, null, false) as Action;
                if (preAction == null)
                {
                    throw new Exception("init preAction error:" + Constant.PreAction);

                }
            }
        }
        private static log4net.ILog logger = log4net.LogManager.GetLogger(typeof(ControllerProcessor));
        private static ViewHelper viewHelper = new ViewHelper();
        private static Action preAction = null;
        /// <summary>
        /// Extra pre-actions that other code can add. They run after the single configured
        /// pre-action, in list order, on every request that gets as far as creating an action.
        /// </summary>
        private static IList<Action> _preActions = new List<Action>();
        public static IList<Action> PreActions
        {
            get { return _preActions; }
        }
         /// <summary>
         /// Shared module configuration. It stays null until InitEzWeb stores it through Mc, and
         /// every mapping lookup here reads it.
         /// </summary>
         static ModuleConfig mc = null;

        public static ModuleConfig Mc
        {
            get { return ControllerProcessor.mc; }
            set { ControllerProcessor.mc = value; }
        }


        /// <summary>
        /// Separate logger used for the security access record of external requests.
        /// </summary>
        static SolraDex.ezWeb.Log.IevLog ezlogger = SolraDex.ezWeb.Log.LogManage.getLogger(typeof(ControllerProcessor));
        /// <summary>
        /// Lookup depends on the path alone; request and response are unused, and a null result
        /// means no action is mapped.
        /// </summary>
        public ActionMapping ProcessMapping(HttpRequest request, HttpResponse response, string path)
        {
            return mc.GetActionConfig(path);
        }
        public string ProcessPath(HttpRequest request)
        {
            return request.Path;
        }
        public void ProcessRequest(HttpContext ctx)
        {
            ProcessRequest(ctx, null, null);
        }


        public string ProcessRequest(HttpContext ctx, string path, VelocityContext vctx)
        {
            return ProcessRequest(ctx, path, vctx, false);
        }
        /// <summary>
        /// When onlyProcessAction is true, processing stops after the action, JSON and master-page
        /// handling and returns null instead of rendering the normal view.
        /// </summary>
        public string ProcessRequest(HttpContext ctx, string path, VelocityContext vctx, bool onlyProcessAction)
        {
            logger.Info("begin processing Request:" + path + DateTime.Now.ToLongTimeString());
            #region 安全监控
            // A null path marks a request arriving from outside rather than an internal call, so
            // its raw URL is logged as an access event.
            if (path == null)
            {
                ezlogger.Security(HttpContext.Current.Request.RawUrl, SecurityType.ACCESS);
            }
            #endregion

            string retHtml = "";
            if (mc == null)
            {
                ezWebApplication.InitEzWeb();
            }
            if (vctx == null)
            {
                vctx = new VelocityContext();
            }
            HttpRequest request = ctx.Request;
            HttpResponse response = ctx.Response;
            // True for internal calls that supply a path; these calls get their view back as a
            // string instead of having it written to the response.
            bool isForeachView = false;

            //处理入口调用
            if (path != null)
            {
                //内部请求
                isForeachView = true;
            }
            else
            {
                path = ProcessPath(request);
            }

            // Anything after the page suffix is trimmed before lookup so the key matches the
            // configured action path.
            path = GetMappingPath(path);
            logger.Debug("processing " + path);
            ActionMapping mapping = ProcessMapping(request, response, path);

            // An unmapped path ends with an empty result. A message and the config's debug info
            // are written out only in debug mode.
            if (mapping == null)
            {

                if (ezWebApplication.IsDebug)
                {
                    response.Write("mapping for " + path + " not found ,mc=<br>");

                    response.Write(mc.GetDebugInfo());
                }
                return "";
            }


            //创建ActionForm对象实例
            ActionForm form = ProcessActionForm(request, response, mapping);

            // Replaces the fresh context from ProcessActionForm with the caller's context or the
            // newly made one, so form, pre-actions, action and view all share one VelocityContext.
            if (vctx != null)
                form.Ctx = vctx;

            //如果form不能正常创建
            if (form == null)
                throw new ApplicationException("form is null :");

            //塞入一些全局对象
            PutDefaultObject(form.Ctx, request, response, form);

            //创建Action实例
            Action action = ProcessActionCreate(request, response, mapping);
            //添加pre处理
            if (action == null)
            {
                logger.Debug("return null action");
                return "";
            }
            // Pre-actions get the same form and mapping and run before the action, so they can
            // prepare the form or context first.
            if (preAction != null)
            {
                preAction.Execute(request, response, form, mapping);
            }
            if (PreActions != null && PreActions.Count > 0)
                foreach (var a in PreActions)
                {
                    a.Execute(request, response, form, mapping);
                }
            //执行Action实例, 返回一个视图地址

            ActionForward forward = ProcessActionPerform(request, response, action, form, mapping);
            // A JSON result is written and also returned. It skips master pages, view rendering
            // and the onlyProcessAction check.
            if (forward is JsonForward)
            {
                var f = forward as JsonForward;
                response.Write(f.ToString());
                return f.ToString();
            }

            if (vctx != null&&forward!=null)
                vctx.Put("ActionForward", forward);
            if (forward != null)
            {
                ModuleConfig module = forward.Action.Module;
                // When a master page is named, the forward's view path is stored as "main" for the
                // master template to include. The master's output then replaces normal rendering.
                if (!string.IsNullOrEmpty(forward.MasterPage))//自动加载母版页
                {
                    // A leading "~" means a path relative to the module's view folder: with
                    // RelativePath "user", "~list.vm" becomes "/modules/user/view/list.vm".
                    if (forward.Path.StartsWith("~"))
                    {
                        forward.Path = "/modules/" + forward.Action.Module.RelativePath + "/view/" + forward.Path.Substring(1);
                    }
                    vctx.Put("main", forward.Path);

                    MasterPage mp = null;
                    // Module master pages take precedence over the global ones in mc. If neither
                    // defines the name, processing falls through to ordinary view handling below.
                    if (module.MasterPages.ContainsKey(forward.MasterPage))
                    {
                        mp = module.MasterPages[forward.MasterPage];
                    }
                    else if (mc.MasterPages.ContainsKey(forward.MasterPage))
                    {
                        mp = mc.MasterPages[forward.MasterPage];
                    }
                    if (mp != null)
                    {
                        string htmlRet = viewHelper.IncludeMasterPage(vctx, mp.TemplatePath);
                        response.Write(htmlRet);
                        return htmlRet;
                    }
                }



            }
            if (onlyProcessAction)
            {
                return null;
            }
            if (forward == null)
            {
                logger.Debug("return null forward");
                return "";
            }


            string forwardPath = forward.Path;
            // Same "~" expansion as for master pages; a path already expanded there no longer
            // starts with "~" and is left unchanged.
            if (forwardPath.StartsWith("~"))
            {
                forward.Path = "/modules/" + forward.Action.Module.RelativePath + "/view/" + forwardPath.Substring(1);
                forwardPath = forward.Path;
            }
            // The suffix test runs on the unevaluated path. IndexOf > 0 means a suffix at position
            // 0 does not count.
            bool forwardPathEndIsPage = forward.Path.IndexOf(Constant.PAGE_END) > 0;

            // The forward path is itself evaluated as a Velocity template, so it can contain
            // context variables that are resolved here.
            forwardPath = VelocityHelper.EvaluateString(form.Ctx, forward.Path);
            logger.Debug("redirect to " + forwardPath);

            ViewHelper vh = new ViewHelper();
            // Branch order matters. An internal call to a non-page view is evaluated and returned
            // even if the forward asks for a redirect. Otherwise a redirect wins next. Page views
            // are then executed, returned for internal calls and written for external ones.
            // Anything else is displayed through ProcessForwardConfig.
            if (isForeachView && forwardPathEndIsPage == false)
            {
                if (forward.Path != forwardPath)
                    retHtml = VelocityHelper.Evaluate(form.Ctx, forwardPath);
                else
                    retHtml = VelocityHelper.Evaluate(form.Ctx, forward.Path);

            }
            else if (forward.Redirect == true)
            {
                // Passing true ends the response, so the logging and return below are not reached
                // for redirects.
                HttpContext.Current.Response.Redirect(forwardPath, true);
            }
            else if (isForeachView == true && forwardPathEndIsPage == true && !forward.Redirect)
            {
                retHtml = vh.Execute(form.Ctx, forwardPath);
            }
            else if (forwardPathEndIsPage == true && !forward.Redirect)
            {
                // vctx is the same object as form.Ctx by this point.
                response.Write(vh.Execute(vctx, forwardPath));
            }
            else
            {
                ProcessForwardConfig(request, response, forward, form, forwardPath);
            }

            logger.Info("end processing Request:" + path + DateTime.Now.ToLongTimeString());
            return retHtml;
        }
        public string ProcessRequest(HttpContext ctx, string path)
        {
            return ProcessRequest(ctx, path, null);
        }

        /// <summary>
        /// Keeps the path up to and including the first Constant.PAGE_END and drops whatever
        /// follows. A path without the suffix, or one that starts with it, comes back unchanged.
        /// </summary>
        private string GetMappingPath(string path)
        {
            int endIndex = path.IndexOf(Constant.PAGE_END);
            if (endIndex > 0)
            {
                return path.Substring(0, endIndex + Constant.PAGE_END.Length);
            }
            return path;
        }

        private void ProcessForwardConfig(HttpRequest request, HttpResponse response, ActionForward forward, ActionForm form,
            string fp)//元path可能被自动处理
        {
            // Both branches display the evaluated path, since forward.Path equals fp in the second
            // one. The first branch only adds a debug log showing how evaluation changed it.
            if (fp != forward.Path)
            {
                logger.Debug("fp != forward.path :\r\n" + fp + " != " + forward.Path + "");
                VelocityHelper.Display(request, response, fp, form);
            }
            else
                VelocityHelper.Display(request, response, forward.Path, form);
        }
        private ActionForward ProcessActionPerform(HttpRequest request, HttpResponse response, Action action, ActionForm form,
            ActionMapping mapping)
        {
            ActionForward forward = action.Execute(request, response, form, mapping);
            return forward;
        }
        private Action ProcessActionCreate(HttpRequest request, HttpResponse response, ActionMapping mapping)
        {

            string actionType = mapping.Type;
            logger.Debug("creating action type:" + actionType);
            // A null instance becomes an ApplicationException naming the type and assembly. An
            // object that is not an Action fails at the cast instead.
            object action = ReflectionUtil.GetInstance(actionType, mapping.Asm);
            if (action != null)
            {
                return (Action)action;
            }
            else
            {
                throw new ApplicationException("error loading Action :" + mapping.Type + "," + mapping.Asm);
            }
        }

        /// <summary>
        /// 默认塞入到velocity上下文中的变量
        /// </summary>
        /// <param name="vctx"></param>
        /// <param name="request"></param>
        /// <param name="response"></param>
        /// <param name="form"></param>
        private void PutDefaultObject(VelocityContext vctx, HttpRequest request, HttpResponse response, ActionForm form)
        {
            // These keys are the names templates use. "ctx" points back to the context itself, and
            // "Constant" holds the type for static access while "constant" is an instance. The
            // values are read from HttpContext.Current, so a live request is required.
            vctx.Put("vh", viewHelper);
            vctx.Put("request", request);
            vctx.Put("response", response);
            vctx.Put("session", HttpContext.Current.Session);
            vctx.Put("context", HttpContext.Current);
            vctx.Put("form", form);
            vctx.Put("params", request.Params);
            vctx.Put("attribute", new GetSetAttribute());
            vctx.Put("VirtualDir", Constant.VirtualDir);
            vctx.Put("ctx", vctx);
            vctx.Put("Constant", typeof(Constant));
            vctx.Put("constant", new Constant());
            vctx.Put("mvp", Constant.ModulesPath);
            vctx.Put("VelocityHelper", new VelocityHelper());
            vctx.Put("theme", HttpContext.Current.Session["theme"]);
            vctx.Put("newLine", Environment.NewLine);
            vctx.Put("reflector", new ReflectionUtil());
            vctx.Put("nowTime", DateTime.Now);
        }
        private ActionForm ProcessActionForm(HttpRequest request, HttpResponse response, ActionMapping mapping)
        {
            string formType = mapping.Form;
            logger.Debug("creating action form:" + formType);
            object form = null;
            // Any exception from creating the form is rewrapped with the form type, the default
            // assembly and the mapping, and a null instance also throws.
            try
            {
                form = ReflectionUtil.GetInstance(formType, mapping.Asm);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(ex + " .. " + formType + ", asm:" + mc.DefaultAssembly + ", " + mapping);
            }
            ActionForm actionForm = null;
            if (form != null)
            {
                actionForm = (ActionForm)form;
            }
            else
            {
                throw new ApplicationException(" .. cast to ActionForm error .. " + formType + " asm " + mc.DefaultAssembly);
            }

            // ProcessRequest replaces this fresh context right after the form is returned.
            VelocityContext vctx = new VelocityContext();
            actionForm.Ctx = vctx;

            return actionForm;
        }
        /// <summary>
        /// FrontController reports this value as its own reusability.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return true;
            }
        }
    }
}
