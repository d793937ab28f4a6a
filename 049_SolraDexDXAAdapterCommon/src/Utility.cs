// Utility.AppTools / Utility.DataSource: the adapter's own helpers, called in this folder by
// InitCommon, OprMessage.ReadMsg and MessageMapConfig. GetConnectString reads appSettings DBConStr of
// the named config file (relative to the current directory, as InitCommon scans it); DataSource runs
// SQL on ConfigInfo.strConn through the static SqlHelper (043).
using System.Configuration;
using System.Data;
using SolraDex.BAP.Util;
using SolraDex.DXA.Adapter.Common;

namespace Utility
{
    public static class AppTools
    {
        public static string GetConnectString(string configFile)
        {
            ExeConfigurationFileMap map = new ExeConfigurationFileMap();
            map.ExeConfigFilename = System.IO.Path.GetFullPath(configFile);
            return ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None).AppSettings.Settings["DBConStr"].Value;
        }
    }

    public static class DataSource
    {
        public static DataSet ExecuteDataset(string sql)
        {
            return SqlHelper.ExecuteDataset(ConfigInfo.strConn, CommandType.Text, sql);
        }

        public static object ExecuteScalar(string sql)
        {
            return SqlHelper.ExecuteScalar(ConfigInfo.strConn, CommandType.Text, sql);
        }
    }
}
