/*
 * Reads connection strings from the web configuration. One static method exposes the whole
 * collection, one returns the first entry's name as the default, and one looks up a connection
 * string by name. A missing name or missing entry gives null.
 */
using System.Collections;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Web;
using System.Security.Cryptography;
using System.Configuration;
using System.Web.Configuration;

namespace com.fenterel.report.utils
{
    public class OleConnectionStrings
    {
        private Hashtable connectionConfigs = new Hashtable();//连接配置信息
        public static ConnectionStringSettingsCollection getConnectionStringKeys()
        {
            //配置文件中配置的连接字符串信息
            ConnectionStringSettingsCollection connCollection = WebConfigurationManager.ConnectionStrings;
            return connCollection;
        }

        /// <summary>
        /// 获得默认连接字符串的名称
        /// </summary>
        /// <returns>默认连接字符串名称</returns>
        public static string getDefaultConnectionStringName()
        {
            ConnectionStringSettingsCollection col = getConnectionStringKeys();
            if (col != null)
            {
                if (col.Count > 0)
                {
                    // The first entry in the collection is treated as the default, and an empty
                    // collection returns null.
                    return col[0].Name;
                }
            }
            return null;
        }

        /// <summary>
        /// 从web.config中获取指定的连接串
        /// </summary>
        /// <param name="name">连接串名称</param>
        /// <returns>连接串字符</returns>
        public static string getConnectionString(string name)
        {
            // A null or empty name returns null before the configuration is read.
            if (string.IsNullOrEmpty(name)) return null;

            ConnectionStringSettingsCollection col = getConnectionStringKeys();

            // The name indexer returns null for a missing entry, which is checked before
            // ConnectionString is read.
            if (col != null && col[name] != null)
                return col[name].ConnectionString;
            else
                return null;
        }
    }
}
