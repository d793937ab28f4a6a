/*
 * Appends text entries to one file under a given directory, each followed by the time and written
 * as GB2312. The string overload of WriteLoge writes only when the logLevel app setting, re-read
 * on every call, resolves to All or Debug, while WriteError ignores the level. Both create the
 * directory and file on demand. Any exception while writing clears writeFlag, which silences all
 * later writes from that instance.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Text;


namespace SolraDex.DXA.Adapter.JalviRex
{
    public class WriteLog
    {
        public string PPath
        {
            set { Path = value; }
            get { return Path; }
        }
        public string FFileName
        {              
            set { FileName = value; }
            get { return FileName; }
        }

        /// <summary>
        /// Joined to the file name by plain concatenation, so it must end with a directory
        /// separator: "logs\" plus "a.txt" gives logs\a.txt, while "logs" gives logsa.txt.
        /// </summary>
        private string Path = null;
        /// <summary>
        /// Public and checked by both write methods; once false, nothing is written until it is set
        /// back to true.
        /// </summary>
        public bool writeFlag = true;
        private string FileName = null;

        /// <summary>
        /// Path and FileName stay null and writing is off, so both write methods do nothing unless
        /// the properties and writeFlag are set later.
        /// </summary>
        public WriteLog()
        {
            writeFlag = false;
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="fullpath">文件存取路径</param>
        /// <param name="strFileName">指定文件名</param>
        public WriteLog(string fullpath,string strFileName)
        {
            try
            {
                writeFlag = true;
                // Colons, both ASCII and full-width, are stripped so a time-based name stays a
                // legal file name; a null name gets a generated one below.
                FileName=(strFileName==null)?null:strFileName.Replace(":","").Replace("：","");
                Path =fullpath;
                if (FileName == null || FileName == "")
                {
                    // The seed is the clock's tick count truncated to int, and the name is Log_
                    // plus a number from 0 to 999999999, such as Log_4711.txt. Two instances
                    // seeded with the same tick value get the same name.
                    Random random = new Random((int)DateTime.Now.Ticks);
                    FileName = "Log_" + random.Next(1000000000) + ".txt";
                }
            }
            catch (Exception)
            {
                writeFlag = false;
            }
        }       
        #region 级别输出日志
        #region 日志级别
        public enum LogLevel
        {
            /// <summary>
            ///  显示所有的日志
            ///
            /// </summary>
            All = 0,/// <summary>
            ///  显示所有的调试信息和以上的
            ///
            /// </summary>
            Debug,/// <summary>
            ///  显示所有的错误信息和以上的
            ///
            /// </summary>
            Error
        }
        #endregion

        #region 级别
        private LogLevel logLevelCurrent = LogLevel.All;
        /// <summary>
        /// Read from the logLevel app setting on every access, which overrides any value set
        /// earlier; the name is matched ignoring case, and a missing or unknown setting means Error.
        /// </summary>
        public WriteLog.LogLevel LogLevelCurrent
        {
            get
            {
                if (System.Configuration.ConfigurationSettings.AppSettings["logLevel"] == null)
                {
                    logLevelCurrent = LogLevel.Error;
                    return logLevelCurrent;
                }
                else
                {
                    try
                    {
                        // The parse ignores case, so "debug" gives Debug. Numeric text also
                        // parses, and an out-of-range number such as "7" is not rejected; because
                        // it is above Error, it suppresses WriteLoge just the same.
                        logLevelCurrent = (WriteLog.LogLevel)Enum.Parse(typeof(LogLevel), System.Configuration.ConfigurationSettings.AppSettings["logLevel"].ToString(), true);
                    }
                    catch (ArgumentException)
                    {
                        logLevelCurrent = LogLevel.Error;
                    }

                    return logLevelCurrent;
                }
            }
            set { logLevelCurrent = value; }
        }
        #endregion

        #region 级别异常处理
        /// <summary>
        /// 异常处理带有级别调试
        /// </summary>
        /// <param name="ex">异常</param>
        /// <param name="strContent">附加信息</param>
        public void WriteLoge(Exception ex, string strContent)
        {

        }
        #endregion

        #region 级别通常调试
        /// <summary>
        /// 通常调试
        /// </summary>
        /// <param name="strContent">条例信息</param>
        public void WriteLoge(string strContent)
        {
            // GetHashCode of this int-based enum is its numeric value, so only All (0) and Debug
            // (1) pass; Error (2) blocks all output.
            if ((((LogLevel)this.LogLevelCurrent).GetHashCode()) < LogLevel.Error.GetHashCode())
            {
                if (writeFlag)
                {
                    try
                    {
                        String path = Path;
                        String fileName = FileName;
                        // An empty or null name set through FFileName makes the call return
                        // quietly, leaving writeFlag as it was.
                        if ((fileName == "") || (fileName == null))
                        {
                            return;
                        }
                        //判断文件夹是否存在，若不存在则新建此文件夹
                        if (!Directory.Exists(path))
                        {
                            Directory.CreateDirectory(path);
                        }
                        // Appends the local time in long format and the current millisecond,
                        // without the date.
                        strContent = strContent + "(时间点：" + System.DateTime.Now.ToLongTimeString() + " " + System.DateTime.Now.Millisecond.ToString() + ")";
                        String addr = fileName;
                        path += addr;
                        // Both opens below are write-only with FileShare.None, so a file already
                        // held open elsewhere makes the open throw, which disables this logger.
                        FileStream fs;
                        //根据是否存在log文件，创建文件流（建立或读取）
                        if (File.Exists(path))
                            fs = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.None);
                        else
                            fs = new FileStream(path, FileMode.CreateNew, FileAccess.Write, FileShare.None);
                        //从文件流创建一个StreamWriter
                        using (StreamWriter sw = new StreamWriter(fs, Encoding.GetEncoding("GB2312")))
                        {
                            // Each entry is preceded by a blank line; disposing the writer also
                            // closes fs.
                            sw.WriteLine("");
                            sw.WriteLine(strContent);
                        }
                    }
                    catch (Exception)
                    {
                        writeFlag = false;
                    }
                }
            }
        }
        #endregion
        #endregion
        /// <summary>
        /// Same file handling as WriteLoge, but without the level check, so errors are written
        /// whenever writeFlag is set and a file name exists.
        /// </summary>
        public void WriteError(string strContent)
        {
            if (writeFlag)
            {
                try
                {
                    String path = Path;
                    String fileName = FileName;
                    if ((fileName == "") || (fileName == null))
                    {
                        return;
                    }
                    //判断文件夹是否存在，若不存在则新建此文件夹
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                    strContent = strContent + "(时间点：" + System.DateTime.Now.ToLongTimeString() + " " + System.DateTime.Now.Millisecond.ToString() + ")";
                    String addr = fileName;
                    path += addr;
                    FileStream fs;
                    //根据是否存在log文件，创建文件流（建立或读取）
                    if (File.Exists(path))
                        fs = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.None);
                    else
                        fs = new FileStream(path, FileMode.CreateNew, FileAccess.Write, FileShare.None);
                    //从文件流创建一个StreamWriter
                    using (StreamWriter sw = new StreamWriter(fs, Encoding.GetEncoding("GB2312")))
                    {
                        sw.WriteLine("");
                        sw.WriteLine(strContent);
                    }
                }
                catch (Exception)
                {
                    writeFlag = false;
                }
            }
        }
    }
}
