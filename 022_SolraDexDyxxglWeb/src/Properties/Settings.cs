/*
 * Exposes application-scoped settings through one shared, synchronized instance. Its one setting
 * is the database connection string, read from configuration under the key
 * zenverex_2007ConnectionString, with a built-in default used when none is configured.
 */
namespace SolraDex.Dyxxgl.Web.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// ApplicationSettingsBase.Synchronized returns a wrapper whose members are synchronized
        /// across threads. Default hands out this single wrapper.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString)]
        [global::System.Configuration.DefaultSettingValueAttribute("Data Source=.;Initial Catalog=zenverex_2007;User ID=sa")]
        public string zenverex_2007ConnectionString {
            get {
                return ((string)(this["zenverex_2007ConnectionString"]));
            }
        }
    }
}
