/*
 * Configures log4net from the application configuration and assigns the shared AcceptDb.log
 * logger; configuration errors are discarded.
 */
using System;
using log4net;

namespace AcceptDb
{
    class Common
    {
        internal static void InitConfigInfo()
        {
            try
            {
                log4net.Config.DOMConfigurator.Configure();
                AcceptDb.log = LogManager.GetLogger("接受下发盘日志");
            }
            catch (Exception ex)
            {
                string s = ex.Message.ToString();
            }
        }
    }
}
