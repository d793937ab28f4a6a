/*
 * Loads Config.xml into StatWebConstant.Instance by reflection. Each public property of
 * StatWebConstant is matched with the node of the same name directly under the Config root; the
 * node's trimmed text is converted to the property type and assigned. For a property whose name
 * contains IIS, the paired physical-path node is found by removing IIS from the name, and that
 * directory is created when missing. Properties without a node keep their current values.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Reflection;
using System.Web;
using System.IO;
using SolraDex.BAP.Util;

namespace SolraDex.Stat.Web
{
    class ConstantConfig
    {
        static String rootNodeName = "Config";

        static string IIS = "IIS";
        /// <summary>
        /// 载入配置文件
        /// </summary>
        /// <param name="filePath"></param>
        public static void LoadConfig(string filePath)
        {
            XmlDataDocument xmlDoc = new XmlDataDocument();
            xmlDoc.Load(filePath);

            Type myType = typeof(StatWebConstant);

            PropertyInfo[] properties = myType.GetProperties();

            for (Int32 i = 0; i < properties.Length; i++)
            {
                PropertyInfo sp = properties[i];
                // For example, property TemplateZIPPath is read from /Config/TemplateZIPPath.
                XmlNode xmlNode = xmlDoc.SelectSingleNode(String.Format("/{0}/{1}", rootNodeName, sp.Name));
                if (xmlNode != null)
                {
                    string path = xmlNode.InnerText.Trim();
                    object o = Parse(path, sp);
                    sp.SetValue(StatWebConstant.Instance, o, null);

                    if (sp.Name.Contains(IIS))//虚拟路径存在，创建实际路径名称
                    {
                        // TemplateTLJCIISPath pairs with TemplateTLJCPath. The IIS value is passed
                        // as the virtual name, and the paired node's untrimmed text is passed as
                        // the directory to create.
                        XmlNode xmlNode1 = xmlDoc.SelectSingleNode(String.Format("/{0}/{1}", rootNodeName, sp.Name.Replace(IIS,string.Empty)));
                        if (xmlNode1 != null)
                        {
                            CreateVirtualDir(path, xmlNode1.InnerText);
                        }
                    }
                } 
            }
        }

        private static object Parse(string s, PropertyInfo pi)
        {
            if (pi.PropertyType == typeof(String))
            {
                return s;
            }
            if (pi.PropertyType == typeof(Int32))
            {
                Int32 k = 0;
                // Unparsable text leaves 0, which for MaxNumber means no limit.
                Int32.TryParse(s, out k);
                return k;
            }
            if (pi.PropertyType == typeof(Boolean))
            {
                bool b = false;
                bool.TryParse(s, out b);
                return b;
            }

            if (pi.PropertyType == typeof(List<String>))
            {
                // The comma list becomes the list items without trimming, so "a, b" yields "a" and
                // " b".
                string[] arry = s.Split(',');
                return new List<String>(arry);
            }

            // Any other property type yields null, which SetValue then assigns.
            return null;
        }

        private static void CreateVirtualDir(string virtualDirName, string virtualDirPath)
        {
            if (!System.IO.Directory.Exists(virtualDirPath))
            {
                FileUtil.RecursiveCreateDirectory(virtualDirPath);
            }

            string vdName = System.Web.VirtualPathUtility.GetDirectory(virtualDirName);
            
            
        }
    }
}
