/*
 * Loads a static table from an XML file that maps each UpdateWebService element's EventType
 * attribute to its method attribute. Init builds the table only on the first call; later calls
 * leave it unchanged.
 */
using System;
using System.Xml;
using System.Collections;
using System.Data.SqlClient;


namespace SolraDex.DXA.Adapter.Common
{
    public  class MessageWebMapConfig
    {

        public static Hashtable MessageWebMapconfig = new Hashtable();

        private  static MessageWebMapConfig instance = null;
        private static string classFullName = "";
        /// <summary>
        /// Reads UpdateWebService elements under the document's root element.
        /// </summary>
        private MessageWebMapConfig(string filePath)
        {
            try {
                XmlDocument m_Doc =new XmlDocument();
                // With no resolver, the load does not fetch external resources that the file
                // refers to.
                m_Doc.XmlResolver = null;
                m_Doc.Load(filePath);
                XmlNodeList nodes = m_Doc.DocumentElement.SelectNodes("UpdateWebService");
                foreach (XmlNode xmlNode in nodes)
                {
                    // A repeated EventType keeps its first method. An element missing either
                    // attribute throws, and the catch keeps only the entries added before it.
                    if (!(MessageWebMapconfig.ContainsKey(xmlNode.Attributes["EventType"].Value)))
                    {
                        MessageWebMapconfig.Add(xmlNode.Attributes["EventType"].Value, xmlNode.Attributes["method"].Value);
                    }
                }
            }catch(Exception ea){
                Agent.LOGManager.LogManager.logger.Error(classFullName+"MessageWebMapConfig"+ea.Message);
            
            }
        }

        public static void Init(string filePath)
        {
            if (instance == null)
            {
                instance = new MessageWebMapConfig(filePath);
            }
        }
    }
}
