/*
 * Appends text entries to a log file in the application's base directory, using GB2312 encoding.
 * The file path is the base directory string plus FileName joined with no separator in between, so
 * it relies on the base directory ending with one. The constructors choose the name, SetFileName
 * can replace it, and WriteLoge appends a blank line followed by the time-stamped message on each
 * call. Every file error is swallowed, so logging never throws into the caller and a failed write
 * is simply lost.
 */
using System;
using System.Text;
using System.IO;
 
namespace DBTool.Common
{
    /// <summary>
    /// **功能描述：写日志 
    /// </summary>
    public class WriteLog
    {
        #region 变量
        string Path;
        string FileName;

        public string PPath
        {
            get { return Path; }
            set { Path = value; }
        }
        public string FFileName
        {
            get { return FileName; }
            set { FileName = value; }
        }
        #endregion
        /// <summary>
        /// Field initialisers run before constructor bodies, so every constructor can copy this
        /// into Path.
        /// </summary>
        string fullpath=AppDomain.CurrentDomain.BaseDirectory;//获取当前文件目录
        #region 写日志文件方法

        /// <summary>
        /// 使用指定的文件名，为空则文件名为 Log_随机数.bdsofttxt
        /// </summary>
        /// <param name="strFileName">日志文件名称</param>
        public WriteLog(string strFileName)
        {
            try
            {
                FileName = strFileName;
                Path = fullpath;


                if ((FileName == null) || (FileName == ""))
                {
                    // The seed is the current tick count truncated to int, and the name gets a
                    // number from 0 to 999999999.
                    Random rn = new Random((int)DateTime.Now.Ticks);
                    FileName = "Log_" + rn.Next(1000000000) + ".bdsofttxt";
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// 直接写入文件 文件不存在就创建
        /// </summary>
        /// <param name="strFileName">日志文件的名称</param>
        /// <param name="strContent">日志的内容</param>
        public WriteLog(string strFileName, string strContent)
        {
            // Writes strContent at once, without the time suffix that WriteLoge adds. The name is
            // used as given and is never replaced by a random one.
            try
            {
                FileName = strFileName;
                Path = fullpath;
                FileStream fs;
                if (File.Exists(fullpath + FileName))
                {
                    // FileShare.None locks the file during the write, so a concurrent write fails
                    // and the catch drops it.
                    fs = new FileStream(fullpath + FileName, FileMode.Append, FileAccess.Write, FileShare.None);
                }
                else
                {
                    fs = new FileStream(fullpath + FileName, FileMode.CreateNew, FileAccess.Write, FileShare.None);
                }
                //创建流对象
                StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.GetEncoding("GB2312"));
                sw.WriteLine("");
                sw.WriteLine(strContent);
                sw.Close();
                fs.Close();
            }
            catch
            {

            }
        }
        /// <summary>
        /// Leaves FileName empty, so WriteLoge writes nothing until SetFileName is called.
        /// </summary>
        public WriteLog()
        {
            FileName = "";
            Path = fullpath;
        }
        /// <summary>
        /// 获取/出始化文件名称
        /// 如果strFileName为空则创建文件名为：Log_随机数.bdsofttxt格式的日志文件
        /// 如果不为空则创建文件名为：strFileName + 当前时间（年_月_日_时_分_秒_）+ 随机数.bdsofttxt格式的日志文件
        /// </summary>
        /// <param name="strFileName">日志文件名称</param>
        public void SetFileName(string strFileName)
        {
            try
            {
                if ((strFileName == null) || (strFileName == ""))
                {
                    Random rn = new Random((int)DateTime.Now.Ticks);
                    FileName = "Log_" + rn.Next(1000000000) + ".bdsofttxt";
                }
                else
                {
                    Random rn = new Random((int)DateTime.Now.Ticks);
                    // Date parts are not zero-padded, e.g. March 7 gives 3_7. Each call yields a
                    // new name, so later entries go to a new file.
                    string shortfilename = DateTime.Now.Year + "_" + DateTime.Now.Month + "_" + DateTime.Now.Day + "_" + DateTime.Now.Hour + "_" + DateTime.Now.Minute + "_" + DateTime.Now.Second + "_";
                    FileName = strFileName + shortfilename + rn.Next(1000000000) + ".bdsofttxt";
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// 写日志方法
        /// </summary>
        /// <param name="strContent">日志的内容</param>
        public void WriteLoge(string strContent)
        {
            try
            {
                string path = Path;
                // An empty or null FileName makes the call do nothing.
                if ((FileName != "") && (FileName != null))
                {
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }

                    strContent = strContent + "(时间点：" + DateTime.Now.ToLongTimeString() + ")";

                    string tempFileName = FileName;

                    path = path + tempFileName;
                    FileStream fs;
                    if (File.Exists(path))
                    {
                        fs = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.None);
                    }
                    else
                    {
                        fs = new FileStream(path, FileMode.CreateNew, FileAccess.Write, FileShare.None);
                    }
                    //创建流对象
                    StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.GetEncoding("GB2312"));
                    sw.WriteLine("");
                    sw.WriteLine(strContent);
                    // Closing the writer also closes fs.
                    sw.Close();
                }
            }
            catch
            {
            }
        }
        #endregion


    }
}
