/*
 * Shared constants naming the XML files found in a data package, plus two picture field names.
 */
namespace SolraDex.DataMove.Data
{
    public class constFieldsName
    {
        public const string infoStruct = "infoStruct.xml";
        public const string B01_Agent = "B01_Agent.xml";
        public const string D01_Agent = "D01_Agent.xml";
        public const string A01_Agent = "A01_Agent.xml";
        public const string A01Info_Agent = "A01Info_Agent.xml";
        public const string B01Info_Agent = "B01Info_Agent.xml";
        public const string D01Info_Agent = "D01Info_Agent.xml";
        public const string ZB02_Agent = "ZB02_Agent.xml";
        public const string PARTYMANA_Agent = "PARTYMANA_Agent.xml";
        /// <summary>
        /// These two are field names, not file names.
        /// </summary>
        public const string PicFldCod = "BJXA0106";
        public const string PicFldCod4Excel = "picPath";
        public const string ConfigFile = "ConfigFile.xml";
        /// <summary>
        /// RymdXML has the same value as A01_Agent, so both refer to one file.
        /// </summary>
        public const string RymdXML = "A01_Agent.xml";
        public const string DwxxXML = "DwxxXML.xml";
        public const string HbinfoXML = "BJJA23.xml";
        public const string A31 = "A31.xml";
        
        public const string InforSet = "InforSet.xml";
        public const string InforItem = "InforItem.xml";
    }    
}
