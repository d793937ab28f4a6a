/*
 * Turns the SqlInjectSecurityModule config section into a Hashtable holding three inner tables:
 * "rules", "levels" and "PermitKeys". Each inner table maps every child element's key attribute to
 * its value attribute. The groups are taken by position, as the section's first, second and third
 * child nodes, whatever their names.
 */
using System.Configuration;
using System.Xml;
using System.Collections;

namespace SqlInjectSecurityModule.Config
{
    /// <summary>
    /// 配置节点处理器
    /// </summary>
    internal class SqlInjectionConfigHandler : IConfigurationSectionHandler
    {
        /// <summary>
        /// 解析配置节点
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="configContext"></param>
        /// <param name="section"></param>
        /// <returns></returns>
        public object Create(object parent, object configContext, XmlNode section)
        {
            Hashtable _fristConfig = new Hashtable();
            Hashtable _RuleConfig = new Hashtable();
            // Inside each group only element nodes are read, but other child nodes such as
            // comments still count toward the three positions.
            foreach (XmlNode node in section.ChildNodes[0].ChildNodes)
            {
                if (XmlNodeType.Element == node.NodeType)
                {
                    // Hashtable.Add throws on a repeated key, so a duplicate key within one group
                    // fails the whole section; a missing key or value attribute throws as well.
                    _RuleConfig.Add(node.Attributes["key"].Value, node.Attributes["value"].Value);
                }
            }
            _fristConfig.Add("rules", _RuleConfig);

            Hashtable _LevelConfig = new Hashtable();
            foreach (XmlNode node in section.ChildNodes[1].ChildNodes)
            {
                if (XmlNodeType.Element == node.NodeType)
                {
                    _LevelConfig.Add(node.Attributes["key"].Value, node.Attributes["value"].Value);
                }
            }
            _fristConfig.Add("levels", _LevelConfig);

            Hashtable _PermitKeys = new Hashtable();
            foreach (XmlNode node in section.ChildNodes[2].ChildNodes)
            {
                if (XmlNodeType.Element == node.NodeType)
                {
                    _PermitKeys.Add(node.Attributes["key"].Value, node.Attributes["value"].Value);
                }
            }
            _fristConfig.Add("PermitKeys", _PermitKeys);

            return _fristConfig;
        }
    }
}
