/*
 * Turns the SolradexUnStructured config section into a list of service providers. For each
 * provider element it loads a plugin assembly from disk, creates the named class by reflection,
 * and copies the element's connection and URL settings onto it. The section's path attribute picks
 * the folder that holds plugin assemblies, while each provider's own path attribute sets its index
 * path. A missing section, or one with no provider elements, raises
 * UnStructuredSectionHandlerErrorExecption.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Configuration;
using System.Xml;
using System.Reflection;

namespace SolraDex.UnStructured.Interface
{
    /// <summary>
    ///  配置节点处理器
    /// </summary>
    public class ConfigHandler : IConfigurationSectionHandler
    {
        /// <summary>
        /// 配置节点
        /// </summary>
        public const string SectionName = "SolradexUnStructured";

        #region IConfigurationSectionHandler 成员

        /// <summary>
        /// 创建配置实例
        /// </summary>
        public object Create(object parent, object configContext, XmlNode section)
        {
            if (section == null)
            {
                throw new UnStructuredSectionHandlerErrorExecption();
            }

            List<IServiceProvider> sps = new List<IServiceProvider>();

            // When this stays empty, plugin assemblies are looked up in the application base
            // directory.
            string indexPath = string.Empty;

            if (section.Attributes["path"] != null)
            {
                indexPath = section.Attributes["path"].Value;
            }

            XmlNodeList indexProviders = section.SelectNodes("provider");

            if (indexProviders.Count == 0)
            {
                throw new UnStructuredSectionHandlerErrorExecption();
            }

            // A provider element without a name or type attribute fails with a
            // NullReferenceException, because the attribute indexer returns null.
            foreach (XmlNode provider in indexProviders)
            {
                string name = provider.Attributes["name"].Value;

                string type = provider.Attributes["type"].Value;

                // The type is read as "Class, Assembly", so type="Foo.Search, FooLib" creates
                // Foo.Search from FooLib.dll. A value with no comma skips the element, and any
                // parts after the second are ignored.
                string[] types = type.Split(',');

                if (types.Length == 1)
                {
                    continue;
                }

                string typeValue = types[1].Trim();

                string typeClassValue = types[0].Trim();

                string providerPath;

                // Without its own path, a provider's index path is a folder named after it in the
                // base directory, so name "docs" gives base\docs.
                if (provider.Attributes["path"] == null)
                {
                    providerPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
                }
                else
                {
                    providerPath = provider.Attributes["path"].Value;
                }

                string assemblyPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);

                assemblyPath = Path.Combine(assemblyPath, string.Format("{0}.dll", typeValue));

                // The DLL comes from the section's path folder when one is set, otherwise from the
                // base directory, so every provider loads from the same folder.
                if (string.IsNullOrEmpty(indexPath))
                {
                    assemblyPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, string.Format("{0}.dll", typeValue));
                }
                else
                {
                    assemblyPath = Path.Combine(indexPath, string.Format("{0}.dll", typeValue));
                }


                Assembly assembly = Assembly.LoadFile(assemblyPath);

                Type implType = assembly.GetType(typeClassValue);


                // A class that does not implement IServiceProvider yields null here and is left
                // out without an error.
                IServiceProvider sp = Activator.CreateInstance(implType) as IServiceProvider;               

                if (sp != null)
                {
                    sp.Name = name;
                    sp.Type = typeClassValue;

                    sp.IndexPath = providerPath;

                    //  数据库连接属性
                    XmlNode conn = provider.SelectSingleNode("connection");
                    // Once a connection element exists, all four of its attributes must be
                    // present, or reading Value throws.
                    if (conn != null)
                    {
                        string server = conn.Attributes["server"].Value;
                        string database = conn.Attributes["database"].Value;
                        string pwd = conn.Attributes["pwd"].Value;
                        string uid = conn.Attributes["uid"].Value;

                        Connection connection = new Connection();
                        connection.Database = database;
                        connection.Server = server;
                        connection.Uid = uid;
                        connection.Pwd = pwd;
                        
                        sp.Connction = connection;
                    }

                    XmlNode url = provider.SelectSingleNode("url");
                    if (url != null)
                    {
                        string formate = url.Attributes["formate"].Value;

                        Url urlModule = new Url();
                        urlModule.Formate = formate;

                        XmlNodeList urlParameters = url.SelectNodes("parameter");
                        foreach (XmlNode nodeArg in urlParameters)
                        {
                            urlModule.Parameters.Add(nodeArg.InnerText);
                        }
                        sp.ViewUrl = urlModule;
                    }
                    sps.Add(sp);
                }
            }
            return sps;
        }

        #endregion
    }
}
