/*
 * Holds the action-mapping configuration file name as an instance field.
 */
using SolraDex.ezWeb;
using SolraDex.BAP.Util;
namespace SolraDex.ezWeb {
    internal class SR {
        public string ConfigFileName = "action-mapping.xml";
    }
}
