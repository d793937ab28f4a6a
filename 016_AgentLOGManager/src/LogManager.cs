/*
 * Hands out named log4net loggers, applying XML configuration on each request, and holds a static
 * shared logger created when the class loads; ErrorCount carries retry and delay settings.
 */
using System.Security;
using log4net ;
using log4net.Config;
using log4net.Appender;
using log4net.Layout;
using log4net.Repository.Hierarchy;

namespace Agent.LOGManager
{
    public class LogManager
    {
        public LogManager() {}
        // The shared logger the DXA adapter (049) writes to.
        public static ILog logger = GetLogger("Agent.LOGManager");
        public static ILog GetLogger(string strType)
        {
            ILog logger = global::log4net.LogManager.GetLogger(strType) ;
            // Configure runs on every GetLogger call, after the logger is fetched.
            XmlConfigurator.Configure();
            return logger;
        }
    }
 
    public class ErrorCount
    {
        public int iRepeatCount ;
        public int iDelayTime ;
        public int MaxRetryCount ;
        public bool bShowMsg ;

        /// <summary>
        /// iRepeatCount starts at 0 and bShowMsg at false.
        /// </summary>
        public ErrorCount(int retryCount, int delayTime)  
        {
            iDelayTime = delayTime; 
            MaxRetryCount = retryCount;
        }
    }
}
