/*
 * Appends timestamped text entries to a log file whose location is made from a folder path and a
 * file name. Either constructor fixes the folder and the name, and SetFileName can replace the
 * name later. WriteLoge opens, appends to and closes the file on every call. Any exception in
 * these steps clears writeFlag, after which every later call on the instance does nothing.
 */
using System;
using System.IO;
using System.Data.SqlClient;
using System.Text;

namespace SolraDex.DataMoveObbevik.Data
{
    /// <summary>
    /// 写日志的类
    /// </summary>
    public class WriteLog
    {
        /// <summary>
        /// Returns and sets Path directly, without any of the handling the constructors apply.
        /// </summary>
        public string PPath
        {
            get { return Path; }
            set { Path = value; }
        }
        /// <summary>
        /// Assigning through this property skips the colon stripping and the empty-name fallback
        /// that the constructors perform.
        /// </summary>
        public string FFileName
        {
            get { return FileName; }
            set { FileName = value; }
        }
        private string Path = null;
        /// <summary>
        /// The flag is public, so callers can switch logging off or back on; once an error sets it
        /// false, nothing in this class sets it true again.
        /// </summary>
        public bool writeFlag = true;
        private string FileName = null;
        public WriteLog()
        {
            try
            {
                // The path ends in a backslash because WriteLoge joins Path and FileName with no
                // separator.
                string filePath = SolraDex.ezWeb.Constant.AppPath + "\\MessageLog\\";
                string sFileName = "数据批量上报（Message物理传输).txt";
                writeFlag = true;
                // Both ASCII and full-width colons are removed because a colon is not allowed in a
                // Windows file name.
                FileName = sFileName.Replace(":", "").Replace("：", "");
                Path = filePath;
                if (FileName == null || FileName == "")
                {
                    // The seed is the tick count truncated to int, giving a name such as
                    // Log_123456789.txt; two logs created in the same tick get the same number.
                    Random rand = new Random((int)DateTime.Now.Ticks);
                    FileName = "Log_" + rand.Next(1000000000) + ".txt";
                }
            }
            catch
            {
                writeFlag = false;
            }
        }
        /// <summary>
        /// fullpath must end in a path separator, since WriteLoge appends the file name to it
        /// directly.
        /// </summary>
        public WriteLog(string fullpath, string strFileName)
        {
            try
            {
                writeFlag = true;
                FileName = (strFileName == null) ? null : strFileName.Replace(":", "").Replace("：", "");
                Path = fullpath;
                if (FileName == null || FileName == "")
                {
                    Random rand = new Random((int)DateTime.Now.Ticks);
                    FileName = "Log_" + rand.Next(1000000000) + ".txt";
                }
            }
            catch
            {
                writeFlag = false;
            }
        }
        /// <summary>
        /// 设置日志文件名
        /// </summary>
        /// <param name="strFileName">日志文件名前缀</param>
        public void SetFileName(string strFileName)
        {
            if (writeFlag)
            {
                try
                {
                    if (strFileName == null || strFileName == "")
                    {
                        Random rand = new Random((int)DateTime.Now.Ticks);
                        // This empty-prefix fallback uses the .bdsofttxt extension, unlike the
                        // .txt fallback in the constructors.
                        FileName = "Log_" + rand.Next(1000000000) + ".bdsofttxt";
                    }
                    else
                    {
                        Random rand = new Random((int)DateTime.Now.Ticks);

                        // Each part is unpadded and followed by an underscore, so the name reads
                        // prefix, then Year_Month_Day_Hour_Minute_Second_, then a random number
                        // below 1000000000, then .bdsofttxt.
                        string str = System.DateTime.Now.Year + "_" + System.DateTime.Now.Month + "_" +
                           System.DateTime.Now.Day + "_" +
                           System.DateTime.Now.Hour + "_" +
                           System.DateTime.Now.Minute + "_" +
                           System.DateTime.Now.Second + "_";
                        // Unlike the constructors, this path does not strip colons from the
                        // prefix.
                        this.FileName = strFileName + str + rand.Next(1000000000) + ".bdsofttxt";

                    }

                }
                catch
                {
                    writeFlag = false;
                }
            }
        }
        /// <summary>
        /// 写日志文件
        /// </summary>
        /// <param name="strContent">日志内容</param>
        public void WriteLoge(string strContent)
        {
            if (this.writeFlag)
            {
                try
                {
                    string filePath = this.Path;
                    if (FileName == "" || FileName == null)
                    {
                        return;
                    }
                    // The folder is created on the first write, so a missing log directory does
                    // not cause an error.
                    if (!Directory.Exists(filePath))
                    {
                        Directory.CreateDirectory(filePath);
                    }
                    // Each entry ends with the long time and the millisecond count, which tells
                    // apart entries written within the same second.
                    strContent = strContent + "(时间点：" + System.DateTime.Now.ToLongTimeString() + " " + System.DateTime.Now.Millisecond.ToString() + ")";
                    string sFileName = FileName;
                    filePath = filePath + sFileName;

                    FileStream myFileStream = null;
                    // An existing file is opened to append and a missing one with CreateNew; if
                    // another writer creates the file between the check and the open, CreateNew
                    // throws and logging turns off.
                    if (File.Exists(filePath))
                    {
                        // FileShare.None locks the file while it is written, so a concurrent write
                        // to the same file fails and disables this instance's logging.
                        myFileStream = new FileStream(filePath, FileMode.Append, FileAccess.Write, FileShare.None);
                    }
                    else
                    {
                        myFileStream = new FileStream(filePath, FileMode.CreateNew, FileAccess.Write, FileShare.None);
                    }
                    // GB2312 is used so the Chinese text in the entries is stored in that code
                    // page.
                    StreamWriter myStreamWriter = new StreamWriter(myFileStream, Encoding.GetEncoding("GB2312"));
                    try
                    {
                        // An empty line before each entry separates it from the previous one.
                        myStreamWriter.WriteLine("");
                        myStreamWriter.WriteLine(strContent);
                    }
                    finally
                    {
                        // Disposing the writer also closes the underlying FileStream, which
                        // releases the lock before the next call.
                        if (myStreamWriter != null) myStreamWriter.Dispose();
                    }
                }
                catch
                {
                    // Any failure, such as a locked file or missing rights, turns logging off for
                    // the rest of this instance's life without telling the caller.
                    writeFlag = false;
                    return;
                }
            }
            return;
        }
    }
}
