/*
 * Reads the "SqlInjectSecurityModule" config section once into static "rules" and "levels" tables,
 * then picks the filter string for a URL. GetUrlCheckString first tests the current request's page
 * path against the comma-separated "permit" list and returns "king" on a match; otherwise it maps
 * the URL through rules to a level key, falling back to the "default" level.
 */
using System;
using System.Collections;
using System.Web;
using System.Configuration;

namespace SqlInjectSecurityModule.Config
{
    /// <summary>
    /// 配置节点管理器
    /// </summary>
    internal class SqlInjectConfigManager
    {
        /// <summary>
        /// Keyed by URL; each value is a key into _LevelConfig.
        /// </summary>
        private static System.Collections.Hashtable _RuleConfig = null;
        private static Hashtable _LevelConfig = null;

        static SqlInjectConfigManager()
        {
            if (null == _RuleConfig)
            {
                Hashtable _FristConfig = new System.Collections.Hashtable();
                _FristConfig = (Hashtable)System.Configuration.ConfigurationSettings.GetConfig("SqlInjectSecurityModule");
                _RuleConfig = (System.Collections.Hashtable)(_FristConfig["rules"]);
                _LevelConfig = (System.Collections.Hashtable)(_FristConfig["levels"]);
            }
        }

        public static Hashtable GetRules()
        {
            return _RuleConfig;
        }

        public static Hashtable GetLevels()
        {
            return _LevelConfig;
        }

        /// <summary>
        /// 这个URL是不是包含规则
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static bool IsContainsRules(string url)
        {
            bool returnValue = false;
            // The key must match the URL exactly, because the Hashtable's default comparer is
            // case-sensitive.
            if (_RuleConfig.ContainsKey(url))
            {
                returnValue = true;
            }
            return returnValue;
        }

        /// <summary>
        /// 根据URL来取过滤的字符串
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string GetUrlCheckString(string url)
        {
            Hashtable _FristConfig = new System.Collections.Hashtable();
            // The section is read again on every call because PermitKeys is not held in the static
            // fields.
            _FristConfig = (Hashtable)System.Configuration.ConfigurationManager.GetSection("SqlInjectSecurityModule");

            Hashtable _PermitKeys = (Hashtable)_FristConfig["PermitKeys"];
            string strpermit = _PermitKeys["permit"].ToString();
            string[] strArray;
            strArray = strpermit.Split(new char[] { ',' });

            // the page the request runs, without its query, path info or "..": a permitted key
            // that stands only in those does not permit the page
            string urlPath = HttpContext.Current.Request.FilePath;

            for (int i = 0; i < strArray.Length; i++)
            {
            //判断是否存在允许的链接
                if (strArray[i] == "")
                {
                    // Blank entries, such as the one in "a,,b", are skipped because IndexOf("")
                    // returns 0 and would permit every page.
                    continue;
                }
                // This is a substring test, so the entry "admin" permits "/site/admin/edit.aspx".
                if (urlPath.IndexOf(strArray[i]) > -1)
                {
                    return "king";
                }
            }
            if (_RuleConfig.ContainsKey(url))
            {
                string _tmpRuleKey = _RuleConfig[url].ToString();
                // Appending "" turns a missing level into an empty string instead of null.
                return _LevelConfig[_tmpRuleKey] + "";
            }
            return _LevelConfig["default"] + "";
        }
    }
}
