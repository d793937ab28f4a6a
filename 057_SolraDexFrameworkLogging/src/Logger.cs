/*
 * Wraps a single log4net logger behind a process-wide singleton and produces the log4net XML
 * configuration that drives it. A caller gets the instance via Instance, then calls Config with a
 * level and a set of LogAppender flags. Config has ConfigCreator write log.config into the
 * application base directory if that file is missing, and then hands the file to log4net to load
 * and watch. An existing log.config is reused unchanged, so later Config arguments have no effect.
 * After that, Fatal through Debug forward each message to log4net, which filters and routes it as
 * the file specifies.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using SolraDex.Framework.IO;

namespace SolraDex.Framework.Logging
{
    /// <summary>
    /// 实现日志功能的类，支持追加到Log文件、事件查看器和控制台上
    /// </summary>
    public class Logger
    {
        /// <summary>
        /// Shared by every level method, so all messages go out under one logger name.
        /// </summary>
        private log4net.ILog _log4;
        /// <summary>
        /// Created lazily by Instance and kept for the rest of the AppDomain.
        /// </summary>
        private static Logger _logger = null;
        /// <summary>
        /// Lock target for Instance, so two threads racing on the first call cannot each build a
        /// Logger.
        /// </summary>
        private static Object _obj = new Object();

        private Logger()
        {
            // GetCurrentMethod here is this constructor, so DeclaringType is Logger. Every entry
            // is therefore logged as Logger, not as the calling class.
            _log4 = log4net.LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        }
        /// <summary>
        ///  设置追加到某个输出端
        /// </summary>
        /// <param name="logLevel">日志级别，建议使用Debug级别</param>
        /// <param name="logAppender">日志的输出端，可以把日志追加到控制台（Console），事件查看器（EventLog）和文件（Log）中</param>
        public void Config(LogLevel logLevel, LogAppender logAppender)
        {
            // A new ConfigCreator on each call keeps its appender dictionary empty before
            // InitAppenders fills it.
            FileInfo logConfigFile = new FileInfo(new ConfigCreator().GetConfigFile(logLevel, logAppender));
            // ConfigureAndWatch also reloads the configuration when log.config is edited on disk,
            // so hand edits take effect without calling Config again.
            log4net.Config.XmlConfigurator.ConfigureAndWatch(logConfigFile);
        }

        /// <summary>
        /// 获取单实例的Logger对象
        /// </summary>
        /// <returns>返回当前AppDomain中的Logger实例</returns>
        public static Logger Instance()
        {
            // Taken on every call, not only the first, so each call pays for the lock.
            lock (_obj)
            {
                if (_logger == null)
                {
                    _logger = new Logger();
                }
            }
            return _logger;
        }    

        /// <summary>
        /// 写Fatal日志信息的方法
        /// </summary>
        /// <param name="msg">需要记录的信息</param>
        public void Fatal(string msg)
        {
            _log4.Fatal(msg);
        }

        /// <summary>
        /// 写Error日志信息的方法
        /// </summary>
        /// <param name="msg">需要记录的信息</param>
        public void Error(string msg)
        {
            _log4.Error(msg);
        }

        /// <summary>
        /// 写Warn日志信息的方法
        /// </summary>
        /// <param name="msg">需要记录的信息</param>
        public void Warn(string msg)
        {
            _log4.Warn(msg);
        }

        /// <summary>
        /// 写Info日志信息的方法
        /// </summary>
        /// <param name="msg">需要记录的信息</param>
        public void Info(string msg)
        {
            _log4.Info(msg);
        }

        /// <summary>
        /// 写Debug日志信息的方法
        /// </summary>
        /// <param name="msg">需要记录的信息</param>
        public void Debug(string msg)
        {
            _log4.Debug(msg);
        }
    }    

    /// <summary>
    /// 产生一个log4net的配置文件
    /// </summary>
    internal class ConfigCreator
    {
        /// <summary>
        /// Resolved against AppDomain.CurrentDomain.BaseDirectory in GetConfigFile.
        /// </summary>
        private const string _fileName = "log.config";
        /// <summary>
        /// Each appender builder takes no arguments and returns one XML appender element as a
        /// string.
        /// </summary>
        private delegate string Func();
        /// <summary>
        /// Maps a LogAppender member name to its XML builder. Only the three names added in
        /// InitAppenders produce appender elements.
        /// </summary>
        private Dictionary<string, Func> _appenderString = new Dictionary<string, Func>();        

        internal string GetConfigFile(LogLevel logLevel, LogAppender logAppender)
        {
            // Must run once per instance, because Dictionary.Add throws on a key that is already
            // present.
            InitAppenders();
            // Plain concatenation relies on BaseDirectory ending in a directory separator.
            string logFilePath = AppDomain.CurrentDomain.BaseDirectory + _fileName;
            FileInfo logFileInfo = new FileInfo(logFilePath);

            // The file is generated only when absent, so an existing or hand-edited log.config is
            // never overwritten.
            if (!logFileInfo.Exists)
            {
                CreateConfigFile(logFileInfo, logLevel, logAppender);
            }

            // Returns the full path whether the file was just written or already there.
            return logFileInfo.FullName;
        }       

        private void CreateConfigFile(FileInfo fileInfo, LogLevel logLevel, LogAppender logAppender)
        {
            // File.CreateText creates the file or truncates it. The using block closes it before
            // ConfigureAndWatch reads it.
            using (StreamWriter sw = File.CreateText(fileInfo.FullName))
            {
                // A combined flags value prints as comma-separated names. For example,
                // ConsoleAppender | FileAppender is 512 + 2048 = 2560, which prints as
                // "ConsoleAppender, FileAppender". Splitting on ',' leaves a leading space, which
                // the Trim calls below remove.
                string[] logAppenders = logAppender.ToString().Trim().Split(',');
                StringBuilder sb = new StringBuilder(GetHeader());
                foreach (string item in logAppenders)
                {
                    // Names without a builder, such as SmtpAppender, add no appender element here.
                    if (_appenderString.ContainsKey(item.Trim()))
                    {
                        Func func = _appenderString[item.Trim()];
                        sb.Append(func());
                    }
                }
                // The parts must be appended in this order. GetRoot leaves <root> open, and
                // GetFooter closes it along with <log4net> and <configuration>.
                sb.Append(GetRoot(logLevel, logAppender));
                sb.Append(GetFooter());                
                // The markup is built as one unbroken string and passed through XML.XmlFormate
                // before being written.
                sw.WriteLine(XML.XmlFormate(sb.ToString()));
            }
        }

        /// <summary>
        /// Each key is the exact text that LogAppender.ToString yields for that member, so the
        /// lookup in CreateConfigFile matches it.
        /// </summary>
        private void InitAppenders()
        {
            _appenderString.Add("ConsoleAppender", GetConsoleAppender);
            _appenderString.Add("EventLogAppender", GetEventLogAppender);
            _appenderString.Add("FileAppender", GetFileAppender);                        
        }

        #region
        /// <summary>
        /// 首段的叙述
        /// </summary>
        /// <returns>首段叙述字符串</returns>
        private string GetHeader()
        {
            // Opens the log4net section that GetFooter closes. The configSections element is
            // written empty.
            StringBuilder sb = new StringBuilder("<?xml version=\"1.0\"?>");
            sb.Append("<configuration>");
            sb.Append("<configSections>");
            sb.Append("</configSections>");
            sb.Append("<log4net>");
            return sb.ToString();
        }

        /// <summary>
        /// 获取追加到Log文件的配置信息
        /// </summary>
        /// <returns>追加到log文件的字符串</returns>
        private string GetFileAppender()
        {            
            // The name attribute must equal the appender-ref text that GetRoot writes, which is
            // the flag name FileAppender.
            StringBuilder sb = new StringBuilder("<appender name=\"FileAppender\" type=\"log4net.Appender.FileAppender\">");
            sb.Append("<file value=\"log\\app_log.txt\" />");
            sb.Append("<sppendToFile value=\"true\" />");
            // &#13;&#10; in the footer value below is an escaped CR LF, so the footer ends its own
            // line.
            sb.Append("<encoding value=\"unicodeFFFE\" />");
            sb.Append("<layout type=\"log4net.Layout.PatternLayout\">");
            sb.Append("<footer value=\"© 1998 - 2011 Example Studio Inc. All Rights Reserved &#13;&#10;\" />");
            // &lt; and &gt; are escaped so the pattern keeps literal angle brackets around the
            // auth property.
            sb.Append("<conversionPattern value=\"%date [%thread] %-5level %logger [%ndc] &lt;%property{auth}&gt; - %message%newline\" />");
            sb.Append("</layout>");
            sb.Append("</appender>");
            return sb.ToString();
        }

        /// <summary>
        /// 获取追加到控制台的配置信息
        /// </summary>
        /// <returns>追加到控制台的字符串</returns>
        private string GetConsoleAppender()
        {
            StringBuilder sb = new StringBuilder("<appender name=\"ConsoleAppender\" type=\"log4net.Appender.ConsoleAppender\">");
            sb.Append("<layout type=\"log4net.Layout.PatternLayout\">");
            sb.Append("<conversionPattern value=\"%date [%thread] %-5level %logger [%property{NDC}] - %message%newline\" />");
            sb.Append("</layout>");
            sb.Append("</appender>");
            return sb.ToString();
        }

        /// <summary>
        /// 获取追加到事件查看器的配置信息
        /// </summary>
        /// <returns>追加到事件查看器的字符串</returns>
        private string GetEventLogAppender()
        {
            StringBuilder sb = new StringBuilder("<appender name=\"EventLogAppender\" type=\"log4net.Appender.EventLogAppender\">");
            sb.Append("<layout type=\"log4net.Layout.PatternLayout\">");
            sb.Append("<conversionPattern value=\"%date [%thread] %-5level %logger [%property{NDC}] - %message%newline\" />");
            sb.Append("</layout>");
            sb.Append("</appender>");
            return sb.ToString();
        }        

        /// <summary>
        /// 获取root部分的设置信息
        /// </summary>
        /// <param name="logLevel">结果集中的日志级别</param>
        /// <param name="logAppender">目的地</param>
        /// <returns>字符串</returns>
        private string GetRoot(LogLevel logLevel, LogAppender logAppender)
        {
            // The level value is the LogLevel member name, for example "Debug". Root receives an
            // appender-ref for each name in the flags value.
            StringBuilder sb = new StringBuilder("<root>");
            sb.Append("<level value=\"");
            sb.Append(logLevel.ToString());
            sb.Append("\" />");
            // Splits the same way as CreateConfigFile, so refs follow the same order as the flag
            // names.
            string[] logAppenders = logAppender.ToString().Trim().Split(',');
            foreach (string item in logAppenders)
            {
                sb.Append("<appender-ref ref=\"");
                sb.Append(item.Trim());
                sb.Append("\" />");
            }
            return sb.ToString();
        }

        /// <summary>
        /// 末段的叙述
        /// </summary>
        /// <returns>末段的叙述</returns>
        private string GetFooter()
        {
            // Closes the <root> element that GetRoot opened.
            StringBuilder sb = new StringBuilder("</root>");
            sb.Append("</log4net>");
            sb.Append("</configuration>");
            return sb.ToString();
        }
        #endregion
    }

    /// <summary>
    /// 日志追加设置
    /// </summary>
    [Flags]
    public enum LogAppender
    {
        /// <summary>
        ///  追加到Sql Server的数据库
        /// </summary>
        MSSQLServerAppender = 1,
        /// <summary>
        /// 追加到MSAccess的数据库
        /// </summary>
        MSAccessAppender = 2,
        /// <summary>
        /// 追加到Oracle9I的数据库
        /// </summary>
        Oracle9iAppender = 4,
        /// <summary>
        /// 追加到Oracle8I的数据库
        /// </summary>
        Oracle8iAppender = 8,
        /// <summary>
        /// 追加到IBMDB2的数据库
        /// </summary>
        IBMDB2Appender = 16,
        /// <summary>
        /// 追加到Sql Lite的数据库
        /// </summary>
        SQLLiteAppender = 32,
        /// <summary>
        /// 追加到TraceAppender
        /// </summary>
        AspNetTraceAppender = 64,   // 2^6
        /// <summary>
        /// Each member is a distinct power of two, so members combine with | without overlap and
        /// print as a comma list.
        /// </summary>
        BufferingForwardingAppender = 128,  // 2^7
        /// <summary>
        /// 追加到控制台
        /// </summary>
        ColoredConsoleAppender = 256,   // 2^8
        /// <summary>
        /// 追加到控制台
        /// </summary>
        ConsoleAppender = 512,  // 2^9
        /// <summary>
        /// 追加到Windows的事件查看器上
        /// </summary>
        EventLogAppender = 1024,    // 2^10
        /// <summary>
        /// 追加到文本文件上
        /// </summary>
        FileAppender = 2048,    // 2^11
        ForwardingAppender = 4096, // 2^12
        MemoryAppender = 8192,   // 2^13
        NetSendAppender = 16384, // 2^14
        OutputDebugStringAppender = 32768, // 2^15
        RemotingAppender = 65536, // 2^16
        RollingFileAppender = 131072, // 2^17
        /// <summary>
        /// The doubling continues from 2^18 here up to 2^21 at UdpAppender.
        /// </summary>
        SmtpAppender = 262144,
        SmtpPickupDirAppender = 524288,
        TraceAppender = 1048576,
        UdpAppender = 2097152
    }    

    /// <summary>
    /// 日志信息的级别
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// 所有级别
        /// </summary>
        All = 1,
        /// <summary>
        /// 严重错误
        /// </summary>
        Fatal = 2,
        /// <summary>
        /// 错误
        /// </summary>
        Error = 4,
        /// <summary>
        /// 警告
        /// </summary>
        Warn = 8,
        /// <summary>
        /// 信息
        /// </summary>
        Info = 16,
        /// <summary>
        /// 调试
        /// </summary>
        Debug = 32,
        /// <summary>
        /// 关闭日志
        /// </summary>
        Off = 64
    }
}
