/*
 * Loads settings from an XML file under the application path into this object's public properties
 * by reflection. The constructor builds the path, and LoadConfig looks up an element named after
 * each property under the root node. Parse then turns the element's trimmed text into the
 * property's type.
 */
using System;
using SolraDex.ezWeb;
using System.IO;
using System.Xml;
using System.Reflection;

namespace SolraDex.Daily.Data
{
    public class Constant
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this root name is already set
        /// when LoadConfig builds its XPath queries.
        /// </summary>
        private string rootNodeName = "Config";
        public Constant()
        {
            string configFilePath = Path.Combine(SolraDex.ezWeb.Constant.AppPath, @"modules\daily\config\constant.cfg.xml");
            LoadConfig(configFilePath);
        }

        private void LoadConfig(string filePath)
        {
            XmlDataDocument doc = new XmlDataDocument();
            doc.Load(filePath);
            Type t = typeof(Constant);
            System.Reflection.PropertyInfo[] pis = t.GetProperties();
            for (int i = 0; i < pis.Length; i++)
            {
                PropertyInfo pi = pis[i];
                // For StatGrop the query is /Config/StatGrop; a property with no matching element
                // keeps its current value.
                XmlNode n = doc.SelectSingleNode(string.Format("/{0}/{1}", rootNodeName, pi.Name));
                if (n != null)
                {
                    string value = n.InnerText.Trim();
                    object v = Parse(value, pi);
                    pi.SetValue(this, v,null);
                }
            }
        }

        private object Parse(string s, PropertyInfo pi)
        {
            if (pi.PropertyType == typeof(string))
            {
                return s;
            }
            else if (pi.PropertyType == typeof(int))
            {
                int iv = 0;
                // Unparsable text yields 0, and false in the bool branch, because a failed
                // TryParse is ignored.
                int.TryParse(s, out iv);
                return iv;
            }
            else if (pi.PropertyType == typeof(bool))
            {
                bool b = false;
                bool.TryParse(s, out b);
                return b;
            }
            else if (pi.PropertyType == typeof(Array))
            {
                string[] strs = s.Split(',');
                return strs;
            }
            return null;
        }

        private string statGrop;

        public string StatGrop
        {
            get { return statGrop; }
            set { statGrop = value; }
        }
    }
}
