/*
 * Application class that loads the framework configuration at start, exposes a debug flag and a
 * global object table, and runs the registered session handlers when sessions begin and end.
 * ControllerProcessor also calls InitEzWeb lazily when no module config is set yet.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Web.UI;
using System.Web.SessionState;
using System.Collections.Generic;
using log4net.Config;
using SolraDex.ezWeb.Util;

namespace SolraDex.ezWeb.Controller
{
    public class ezWebApplication : System.Web.HttpApplication
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public ezWebApplication()
        {
            // Debug output is on only when the DebugezWeb app setting is exactly "true". It is set
            // per application instance but read statically.
            IsDebug = ConfigurationManager.AppSettings["DebugezWeb"] == "true";
            InitializeComponent();
            // Configures log4net from the application's config file.
            XmlConfigurator.Configure();
        }

        #region Web 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion

        private static log4net.ILog logger = log4net.LogManager.GetLogger(typeof(ezWebApplication));
        public static bool IsDebug = false;

        /// <summary>
        /// Re-running this resets shared state. Registered session handlers and global objects are
        /// cleared, so anything registered earlier is lost, and the newly loaded config replaces
        /// ControllerProcessor.Mc.
        /// </summary>
        public static void InitEzWeb()
        {
            logger.Info("init ez web");
            arrSessionStartHandler.Clear();
            Config.ConfigLoader cl = new Config.ConfigLoader();
            Config.ModuleConfig mc = cl.LoadConfig();
            ControllerProcessor.Mc = mc;
            globalObject.Clear();
            SolraDex.ezWeb.Template.VelocityHelper.ConfigFSW();
        }
        protected void Application_Start(Object sender, EventArgs e)
        {

            InitEzWeb();

        }
        private static Hashtable globalObject = new Hashtable();
        public static Hashtable GlobalObject
        {
            get { return ezWebApplication.globalObject; }
        }
        /// <summary>
        /// A single list serves both Session_Start and Session_End, and each entry must implement
        /// ISessionHandler for the loops' cast.
        /// </summary>
        public static IList arrSessionStartHandler = new ArrayList();
        protected void Session_Start(Object sender, EventArgs e)
        {
            foreach (ISessionHandler sessionHandler in ezWebApplication.arrSessionStartHandler)
            {
                sessionHandler.Start(); ;
            }
        }

        protected void Application_BeginRequest(Object sender, EventArgs e)
        {
            // Mono fills Request.Params lazily and the first foreach over it throws "Collection was
            // modified"; reading Count once fills it before any action loops over it.
            int n = Request.Params.Count;
        }

        protected void Application_EndRequest(Object sender, EventArgs e)
        {

        }

        protected void Application_AuthenticateRequest(Object sender, EventArgs e)
        {

        }

        protected void Application_Error(Object sender, EventArgs e)
        {

        }

        protected void Session_End(Object sender, EventArgs e)
        {
            foreach (ISessionHandler sessionHandler in ezWebApplication.arrSessionStartHandler)
            {
                sessionHandler.End(); ;
            }
        }

        protected void Application_End(Object sender, EventArgs e)
        {

        }

    }
}
