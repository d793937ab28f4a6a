/*
 * Records the module's root folder and its view subfolder in static fields when the framework
 * configures the module; every instance shares them, and a later call overwrites both.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using SolraDex.ezWeb;

namespace SolraDex.Query.Web
{
    class ModuleConfig : IModuleConfig
    {
        public static string ViewPath = "";
        public static string ModulePath = "";

        #region IModuleConfig 成员

        public void ConfigModule(string modulePath)
        {
            ViewPath = modulePath + @"\view";
            ModulePath = modulePath;
        }

        #endregion
    }
}
