/*
 * Reads key/value pairs from config\config.xml under the module path into the static table ConStr,
 * which other code can read once ConfigModule has run.
 */
using SolraDex.ezWeb;
using System.Collections;
using System.IO;
using System.Xml;
using System.Data.SqlClient;

namespace SolraDex.Report.Web
{
    class ModuleConfig : IModuleConfig
    {
        /// <summary>
        /// Null until ConfigModule runs; each call replaces the whole table rather than merging
        /// into it.
        /// </summary>
        public static Hashtable ConStr=null;

        public void ConfigModule(string modulePath)
        {
            Hashtable ht = new Hashtable();
            string configFilePath = modulePath + @"\config\config.xml";
            ///加载模块的配置文件－－－config.xml
           
            if (System.IO.File.Exists(configFilePath))
            {
                XmlDocument configDoc = new XmlDocument();
                XmlElement xe;
                try
                {
                    configDoc.Load(configFilePath);
                    
                }
                catch (XmlException e)
                {
                    throw e;
                    
                }
                // The document element must be named root; otherwise xe is null and the loop below
                // throws.
                xe = configDoc["root"];
                

                for (int i = 0; i < xe.ChildNodes.Count; i++)
                {
                    XmlAttribute xa1 = xe.ChildNodes[i].Attributes["key"];
                    XmlAttribute xa2 = xe.ChildNodes[i].Attributes["value"];
                    if (xa1 != null && xa2!=null)
                    {
                        // Children lacking either attribute are skipped, and a repeated key keeps
                        // the value of its last occurrence.
                        ht[xa1.Value] = xa2.Value;
                        
                    }
                }
            }
            // When the file does not exist, ConStr becomes an empty table, not null.
            ConStr = ht;

           
        }
    }
}
