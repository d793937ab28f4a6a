/*
 * Records the module root, and its "\view" subfolder, in static fields that every instance shares
 * once ConfigModule runs.
 */
using SolraDex.ezWeb;

namespace SolraDex.Dyzhcx.Web.Common.Query
{
    class ModuleConfig:IModuleConfig
    {  
        public static string ViewPath = "";
        public static string ModulePath = "";
        public void ConfigModule(string modulePath)
        {
            ViewPath = modulePath + "\\view";
            ModulePath = modulePath;
        }
    }
}
