/*
 * Renders NVelocity templates for the framework and offers small session and cookie helpers. The
 * static constructor initialises the Velocity engine once, from nvelocity.properties under the
 * application bin folder, before any member runs. Display calls Evaluate, which resolves the
 * template path, reads the file, renders it with EvaluateString against the form's context and
 * logs the read and render times. ConfigFSW replaces the watcher so that entries in htFiles are
 * dropped when .htm files change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using log4net;
using NVelocity;
using NVelocity.Runtime;
using NVelocity.App;
using NVelocity.Context;
using NVelocity.Util;

using System.Web;
using SolraDex.ezWeb.Action;

namespace SolraDex.ezWeb.Template {
    public class VelocityHelper {
        static ILog logger = LogManager.GetLogger(typeof(VelocityHelper));
        /// <summary>
        /// Keyed by full file path; fsw_Changed removes the entry for a file when that file
        /// changes.
        /// </summary>
        static Hashtable htFiles = new Hashtable();

        static FileSystemWatcher fsw = new FileSystemWatcher();
        static VelocityHelper() {
            logger.Debug("initing VelocityHelper");
            Velocity.Init(Constant.AppPath + "/bin/nvelocity.properties");
        }


        public static void AddSessionData(string name, string value) {
            HttpContext.Current.Session[name] = value;
        }

        /// <summary>
        /// Returns an empty string when the key is missing, because null plus an empty string gives
        /// an empty string.
        /// </summary>
        public static string GetSessionData(string name) {
            return HttpContext.Current.Session[name] + "";
        }

        public static void SetCookie(string name, string value) {
            HttpCookie objCookie = new HttpCookie(name, value);
            HttpContext.Current.Response.Cookies.Add(objCookie);
        }

        public static string GetCookie(string name) {
            HttpCookie objCookie = HttpContext.Current.Request.Cookies[name];
            return objCookie == null ? "" : objCookie.Value + "";
        }


        /// <summary>
        /// Rendering errors are written into the response as text together with the template path
        /// instead of being thrown.
        /// </summary>
        public static void Display(HttpRequest request, HttpResponse response, string path, ActionForm form) {
            string msg = "";
            try {
                msg = Evaluate(form.Ctx, path);
            } catch (Exception ex) {
                msg = "error:Display()" + path + "<br/>" + ex.Message;
            }
            response.Write(msg);
        }


        /// <summary>
        /// A path that contains a colon or names an existing file is used as given. One starting
        /// with /modules/ goes under AppPath, and anything else goes under AppPath plus
        /// Constant.TemplateBase.
        /// </summary>
        public static string Evaluate(VelocityContext ctx, string file) {
        	string path = "";
            string tfile = file;
            if (tfile.Contains(":") || File.Exists(file)) {
                path = file;
            } else {
                if (file.StartsWith("/modules/")) {
                    path = Constant.AppPath + "/" + file;
                } else {
                    path = Constant.AppPath + Constant.TemplateBase + "/" + file;
                }
            }
            // Lets templates refer to the application base directory as $base.
            ctx.Put("base", Constant.AppPath);
            // Normalises the joined path, for example collapsing the doubled separator produced
            // when AppPath already ends with one.
            path = Path.GetFullPath(path);
            DateTime n = DateTime.Now;
            string str = SolraDex.BAP.Util.FileUtil.GetFile(path);
            TimeSpan m = DateTime.Now - n;
            string msg = string.Format("读取文件 {0} 的时间为 {1}", file, m.TotalMilliseconds.ToString());
            logger.Info(msg);
            n = DateTime.Now;
            string retstr = EvaluateString(ctx, str);
            m = DateTime.Now - n;
            msg = string.Format("解析文件 {0} 的时间为 {1}", file, m.TotalMilliseconds.ToString());
            logger.Info(msg);
            return retstr;
        }

        public static string EvaluateString(VelocityContext ctx, string str) {
            StringWriter sw = new StringWriter();
            // log is the template name that Velocity uses in its own messages about this
            // evaluation.
            Velocity.Evaluate(ctx, sw, "log", str);
            sw.Close();
            return sw.ToString();
        }

        public static void ConfigFSW() {
            htFiles = new Hashtable();
            fsw = new FileSystemWatcher();
            fsw.Path = Constant.AppPath;
            fsw.Filter = "*.htm";
            fsw.IncludeSubdirectories = true;
            // Only size changes raise Changed, so an edit that keeps the file's length does not
            // trigger fsw_Changed.
            fsw.NotifyFilter = NotifyFilters.Size;
            fsw.Changed += new FileSystemEventHandler(fsw_Changed);
            fsw.EnableRaisingEvents = true;
        }

        static void fsw_Changed(object sender, FileSystemEventArgs e) {
            if (htFiles[e.FullPath] != null) {
                htFiles.Remove(e.FullPath);
            }
        }
    }
}
