/*
 * Fills the StatWebConstant singleton from an XML file by reflection: each public property is set
 * from the text of the element named after it under the Config root.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
namespace AcceptDb
{
    class ConstantConfig
    {
        private static string IIS = "IIS";
        private static string rootNodeName = "Config";

        /// <summary>
        /// Properties without a matching element keep their current value; element text is trimmed
        /// before parsing.
        /// </summary>
        public static void LoadConfig(string filePath)
        {
            XmlDataDocument xdd = new XmlDataDocument();
            xdd.Load(filePath);
            Type t = typeof(StatWebConstant);
            PropertyInfo[] pis = t.GetProperties();
            foreach (PropertyInfo pi in pis)
            {
                XmlNode nd = xdd.SelectSingleNode(string.Format("/{0}/{1}", rootNodeName, pi.Name));
                if (nd != null)
                {
                    object obj = Parse(nd.InnerText.Trim(), pi);
                    pi.SetValue(StatWebConstant.Instance, obj, null);
                }
            }
        }

        /// <summary>
        /// Converts the text by property type. Invalid int or bool text gives 0 or false, and a
        /// list is split on commas without trimming, e.g. "a, b" gives "a" and " b"; any other type
        /// yields null.
        /// </summary>
        private static object Parse(string s, PropertyInfo pi)
        {
            if (pi.PropertyType == typeof(string))
            {
                return s;
            }
            else if (pi.PropertyType == typeof(int))
            {
                int num = 0;
                int.TryParse(s, out num);
                return num;
            }
            else if (pi.PropertyType == typeof(bool))
            {
                bool b = false;
                bool.TryParse(s, out b);
                return b;
            }
            else if (pi.PropertyType == typeof(List<string>))
            {
                string[] ss = s.Split(',');
                return new List<string>(ss);
            }
            else
            {
                return null;
            }
        }
    }
}
