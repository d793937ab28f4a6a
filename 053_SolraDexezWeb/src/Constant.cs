// Constant: ezWeb's site settings, called as SolraDex.ezWeb.Constant about 900 times in 25 folders.
// Static members only; the class is also instantiable because ControllerProcessor puts `new Constant()`
// into every view context. Settings come from Web.config appSettings: PreProcessRequest, PreAction
// ("Type,Assembly" or empty), TemplateBase, DEBUG_ACTION_MAPPING_TEMPLATE (both "" when absent),
// DBConStr (for s_Constant).
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.IO;
using System.Web;
using SolraDex.BAP.Util;

namespace SolraDex.ezWeb
{
    public class Constant
    {
        /// <summary>URL suffix of mapped actions ("/module/x.do").</summary>
        public const string PAGE_END = ".do";

        /// <summary>Physical web root, ending in a directory separator: callers append "modules\\…", "bin\\…".</summary>
        public static string AppPath
        {
            get
            {
                string path = AppDomain.CurrentDomain.BaseDirectory;
                return path.EndsWith(Path.DirectorySeparatorChar.ToString()) ? path : path + Path.DirectorySeparatorChar;
            }
        }

        /// <summary>Folder holding one sub-folder per module; an exact prefix of each module folder's FullName.</summary>
        public static string ModulesPath
        {
            get { return Path.Combine(AppPath, "modules") + Path.DirectorySeparatorChar; }
        }

        /// <summary>URL of the application's virtual directory, ending in "/".</summary>
        public static string VirtualDir
        {
            get
            {
                string dir = HttpRuntime.AppDomainAppVirtualPath ?? "/";
                return dir.EndsWith("/") ? dir : dir + "/";
            }
        }

        /// <summary>IHttpHandler ("Type,Assembly") FrontController runs before every request; null or "" for none.</summary>
        public static string PreProcessRequest
        {
            get { return ConfigurationManager.AppSettings["PreProcessRequest"]; }
        }

        /// <summary>Action ("Type,Assembly") ControllerProcessor runs before every mapped action; null or "" for none.</summary>
        public static string PreAction
        {
            get { return ConfigurationManager.AppSettings["PreAction"]; }
        }

        /// <summary>Folder between AppPath and a template path that is not under /modules/.</summary>
        public static string TemplateBase
        {
            get { return ConfigurationManager.AppSettings["TemplateBase"] ?? ""; }
        }

        /// <summary>Template for the debug list of mappings; "" gives the plain list.</summary>
        public static string DEBUG_ACTION_MAPPING_TEMPLATE
        {
            get { return ConfigurationManager.AppSettings["DEBUG_ACTION_MAPPING_TEMPLATE"] ?? ""; }
        }

        private static Hashtable constants;

        /// <summary>
        /// Table s_Constant (CName → CValue) on DBConStr, read on first use. Names match without
        /// regard to case, as they do in the database (callers write both DBConStrGZW and DBCONSTRGZW).
        /// </summary>
        public static Hashtable s_ConstantHashtable
        {
            get
            {
                if (constants == null)
                {
                    Hashtable table = new Hashtable(StringComparer.OrdinalIgnoreCase);
                    DataTable rows = SqlHelper.ExecuteDataset(ConfigurationManager.AppSettings["DBConStr"], CommandType.Text,
                        "SELECT CName, CValue FROM s_Constant").Tables[0];
                    foreach (DataRow row in rows.Rows)
                        table[Convert.ToString(row["CName"]).Trim()] = Convert.ToString(row["CValue"]);
                    constants = table;
                }
                return constants;
            }
        }

        /// <summary>Called once the configuration has loaded: configures log4net from Web.config unless already done.</summary>
        public static void InitLog()
        {
            if (!log4net.LogManager.GetRepository().Configured)
                log4net.Config.XmlConfigurator.Configure();
        }
    }
}
