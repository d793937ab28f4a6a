/*
 * Appends GB2312-encoded text to log files in a MoveLog folder under the application path. Session
 * SYSTEM_ID chooses between the datamove and gbxxgl folders. The one-argument constructor only
 * fixes the folder and file name for later WriteLoge calls, while the two-argument constructor
 * writes its text at once. SetFileName swaps in a new time-stamped name, and every member swallows
 * its exceptions, so a failed write is silent.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.IO;
using SolraDex.ezWeb;

namespace SolraDex.GBXXGL.Web
{
    public class WriteMyLog
    {
        /// <summary>
        /// 文件目录
        /// </summary>
        public string PPath
        {
            // WriteLoge appends the file name directly to this value, so a folder set here needs a
            // trailing backslash.
            set
            {
                Path = value;
            }
            get
            {
                return Path;
            }
        }

        /// <summary>
        /// 文件名
        /// </summary>
        public string FFileName
        {
            set
            {
                FileName = value;
            }
            get
            {
                return FileName;
            }
        }

        /// <summary>
        /// Inside this class the name Path refers to this field, not to System.IO.Path.
        /// </summary>
        private string Path = null;
        private string FileName = null;
        private string fullpath = Constant.AppPath + "modules\\datamove\\MoveLog\\";

        /// <summary>
        /// 方法构造函数
        /// </summary>
        /// <param name="strFileName"></param>
        public WriteMyLog(string strFileName)
        {
            try
            {
                FileName = strFileName;

                // If the session or SYSTEM_ID is missing, the exception is caught after FileName
                // is set but before Path is. Path then stays null, and later WriteLoge calls fail
                // inside their own catch, writing nothing.
                if (HttpContext.Current.Session["SYSTEM_ID"].ToString() == "1011" || HttpContext.Current.Session["SYSTEM_ID"].ToString() == "1014")
                {
                    fullpath = Constant.AppPath + "modules\\gbxxgl\\MoveLog\\";
                }

                Path = fullpath;

                // A missing name becomes "Log_" plus a random number below 1000000000 plus
                // ".bdsofttxt", with Random seeded from the clock ticks.
                if (FileName == null || FileName == "")
                {
                    Random rdm = new Random(unchecked((int)DateTime.Now.Ticks));
                    FileName = "Log_" + rdm.Next(1000000000) + ".bdsofttxt";
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// 方法构造函数
        /// </summary>
        /// <param name="strFileName"></param>
        /// <param name="strContent"></param>
        public WriteMyLog(string strFileName, string strContent)
        {
            try
            {
                FileName = strFileName;

                if (HttpContext.Current.Session["SYSTEM_ID"].ToString() == "1011" || HttpContext.Current.Session["SYSTEM_ID"].ToString() == "1014")
                {
                    fullpath = Constant.AppPath + "modules\\gbxxgl\\MoveLog\\";
                }

                Path = fullpath;

                FileStream fs;
                // Unlike WriteLoge, this path never creates the folder; if it does not exist,
                // opening the stream throws and the text is silently dropped.
                if (File.Exists(fullpath + FileName))
                {
                    // FileShare.None means a second writer on the same file at the same moment
                    // fails, and that failure is swallowed.
                    fs = new FileStream(fullpath + FileName, FileMode.Append, FileAccess.Write, FileShare.None);
                }
                else
                {
                    fs = new FileStream(fullpath + FileName, FileMode.CreateNew, FileAccess.Write, FileShare.None);
                }

                // Disposing the writer also closes fs. Each entry is a blank line followed by the
                // content.
                using (StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.GetEncoding("GB2312")))
                {
                    //开始写入                        
                    sw.WriteLine("");
                    sw.WriteLine(strContent);
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// 重设文件名
        /// </summary>
        /// <param name="strFileName"></param>
        public void SetFileName(string strFileName)
        {
            try
            {
                if (strFileName == null || strFileName == "")
                {
                    Random rdm = new Random(unchecked((int)DateTime.Now.Ticks));
                    FileName = "Log_" + rdm.Next(1000000000) + ".bdsofttxt";
                }
                else
                {
                    // The timestamp parts are not zero-padded: "imp" at 9:05:07 gives
                    // "imp<year>_<month>_<day>_9_5_7_<random>.bdsofttxt". An empty name falls back
                    // to the plain "Log_" form.
                    Random rdm = new Random(unchecked((int)DateTime.Now.Ticks));
                    string timeStr = DateTime.Now.Year + "_" + DateTime.Now.Month + "_" + DateTime.Now.Day + "_" + DateTime.Now.Hour + "_" + DateTime.Now.Minute + "_" + DateTime.Now.Second + "_";
                    FileName = strFileName + timeStr + rdm.Next(1000000000) + ".bdsofttxt";
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// 写文本文件
        /// </summary>
        /// <param name="strContent"></param>
        public void WriteLoge(string strContent)
        {
            try
            {
                string path = Path;
                // With no file name set, nothing is written and no error is raised.
                if (FileName == "" || FileName == null) return;

                //如果文件夹不存在
                if (!Directory.Exists(path))
                {
                    // Creates the whole folder chain on first write, so a new MoveLog folder needs
                    // no setup.
                    Directory.CreateDirectory(path);
                }

                // Each entry ends with the time of day in the current culture's long time format.
                strContent = strContent + "(时间点：" + System.DateTime.Now.ToLongTimeString() + ")";
                string strFile = FileName;
                path += strFile;

                FileStream fs;
                if (File.Exists(path))
                {
                    fs = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.None);
                }
                else
                {
                    fs = new FileStream(path, FileMode.CreateNew, FileAccess.Write, FileShare.None);
                }

                using (StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.GetEncoding("GB2312")))
                {
                    //开始写入                        
                    sw.WriteLine("");
                    sw.WriteLine(strContent);
                }
            }
            catch (Exception e)
            {
            }
        }
    }
}
