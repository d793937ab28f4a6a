/*
 * Appends text to a log file in the application's MoveLog folder, or in the gbxxgl module's
 * MoveLog folder when the session SYSTEM_ID is 1011 or 1014. A constructor or SetFileName sets
 * Path and FileName. Each WriteLoge call then opens the file, appends an empty line and the
 * stamped text in GB2312, and closes it, so nothing stays open between writes. Every member
 * catches its own exceptions, so a failed write never reaches the caller.
 */
using System;
using System.Linq;
using System.Text;

//引用相应的命名空间
using System.IO;
using System.Web;

namespace SolraDex.DataMove.Data
{
    public  class WriteLog
    {
        /// <summary>
        /// 文件保存的物理路径
        /// </summary>
        public string PPath
        {
            get
            {
                return Path;
            }
            set
            {
                Path = value;
            }
        }

        /// <summary>
        /// 文件名
        /// </summary>
        public string FFileName
        {
            get
            {
                return FileName;
            }
            set
            {
                FileName = value;
            }
        }

        /// <summary>
        /// 文件保存的物理路径
        /// </summary>
        string Path = null;

      /// <summary>
      /// 文件名
      /// </summary>
        string FileName = null;
        /// <summary>
        /// Default folder; the session-aware constructors may replace it before it is copied into
        /// Path.
        /// </summary>
        string fullpath = SolraDex.ezWeb.Constant.AppPath + "modules\\datamove\\MoveLog\\";
        /// <summary>
        /// 创建日志文件构造函数
        /// </summary>
        /// <param name="strFileName"></param>
        public WriteLog(string strFileName)
        {
            try
            {
                this.FileName = strFileName;
                // Throws without an HttpContext or without SYSTEM_ID in the session; the empty
                // catch swallows it and leaves Path null, so later WriteLoge calls fail without
                // notice.
                if (HttpContext.Current.Session["SYSTEM_ID"].ToString() == "1011" || HttpContext.Current.Session["SYSTEM_ID"].ToString() == "1014")
                {
                    fullpath = SolraDex.ezWeb.Constant.AppPath + "modules\\gbxxgl\\MoveLog\\";
                }
                  this.Path =fullpath ;
                  // An empty name gets a random name Log_<number>.bdsofttxt, with the number below
                  // 1,000,000,000.
                  if (FileName == null || FileName == "")  //如果文件名为空的话，为其取一个随机名称
                  {
                      Random rd = new Random((int)DateTime.Now.Ticks);
                      FileName = "Log_" + rd.Next(1000000000).ToString() + ".bdsofttxt";
                  }
            }
            catch{}
        }

        /// <summary>
        /// 兼容环境的构造函数
        /// </summary>
        public WriteLog()
        {
            // With an empty FileName, every WriteLoge call does nothing until SetFileName is
            // called.
            FileName = "";
            Path = fullpath;
        }
        /// <summary>
        /// 设定文件名
        /// </summary>
        public void SetFileName(string strFileName)
        {
            try
            {
                if (strFileName == null || strFileName == "")  //如果文件名为空的话，为其取一个随机名称
                {
                    Random rd = new Random((int)DateTime.Now.Ticks);
                    FileName = "Log_" + rd.Next(1000000000).ToString() + ".bdsofttxt";
                }
                else
                {
                    Random rd = new Random((int)DateTime.Now.Ticks);
                    // A given name is followed by year_month_day_hour_minute_second_ with no zero
                    // padding, so five minutes appears as 5, then a random number and .bdsofttxt.
                    string DateNow = DateTime.Now.Year + "_" + DateTime.Now.Month + "_" + DateTime.Now.Day + "_" + DateTime.Now.Hour
                      + "_" + DateTime.Now.Minute + "_" + DateTime.Now.Second + "_";
                    FileName = strFileName + DateNow +rd.Next(1000000000).ToString() + ".bdsofttxt";
                }
            }
            catch{}
      

        }

    /// <summary>
    /// 创建日志文件构造函数
    /// </summary>
    /// <param name="strFileName"></param>
    /// <param name="strContent"></param>
        public WriteLog(string strFileName, string strContent)
        {
            try
            {
                // Writes strContent once at construction with the same append-or-create steps as
                // WriteLoge, but without creating the folder, adding the time or defaulting an
                // empty name.
                this.FileName = strFileName;
                if (HttpContext.Current.Session["SYSTEM_ID"].ToString() == "1011" || HttpContext.Current.Session["SYSTEM_ID"].ToString() == "1014")
                {
                    fullpath = SolraDex.ezWeb.Constant.AppPath + "modules\\gbxxgl\\MoveLog\\";
                }
                  this.Path = fullpath;
                  
                    // 创建FileStream对象,a+ Open file if exists else create it
                    FileStream fs;
                    // Opens an existing file in append mode and creates it otherwise;
                    // FileShare.None makes a second writer on the same file throw, and the catch
                    // drops that text.
                    if (File.Exists(fullpath + FileName))
                    {
                        fs = new FileStream(fullpath + FileName, FileMode.Append, FileAccess.Write, FileShare.None);
                    }
                    else
                    {
                        fs = new FileStream(fullpath + FileName, FileMode.CreateNew, FileAccess.Write, FileShare.None);
                    }
                    // 使用FileStream对象实例化StreamWriter
                    using (StreamWriter sw = new StreamWriter(fs, Encoding.GetEncoding("GB2312")))
                    {
                        // 向队列尾部添加日志信息
                        sw.WriteLine("");
                        sw.WriteLine(strContent);
                    } 
            }
            catch{}
        }
        /// <summary>
        /// 写入指定文本
        /// </summary>
        /// <param name="strContent"></param>
        public void WriteLoge(string strContent)
        {
            try
            {
                    string tempPath = Path;

                    //文件名为空的话直接退出
                    if (FileName == "" || FileName == null)
                    {
                        // Without a file name, logging is off and the text is dropped.
                        return;
                    }

                    //判断文件路径是否存在，不存在则创建
                    if (!Directory.Exists(tempPath))
                    {
                        // The folder is created on demand, so the first write succeeds even when
                        // MoveLog does not yet exist.
                        Directory.CreateDirectory(tempPath);
                    }
                    // Adds the time of day in the server's long time format.
                    strContent = strContent +"(时间点："+DateTime.Now.ToLongTimeString()+")";
                    string pass = FileName;
                    // The name is joined directly, so Path must end with a separator; both default
                    // folders do.
                    tempPath = tempPath + pass;
              
                    // 创建FileStream对象,a+ Open file if exists else create it
                    FileStream fs;
                    if (File.Exists(tempPath))
                    {
                        fs = new FileStream(tempPath, FileMode.Append, FileAccess.Write, FileShare.None);
                    }
                    else
                    {
                        fs = new FileStream(tempPath, FileMode.CreateNew, FileAccess.Write, FileShare.None);
                    }
                    // 使用FileStream对象实例化StreamWriter
                    using (StreamWriter sw = new StreamWriter(fs, Encoding.GetEncoding("GB2312")))
                    {
                        // 向队列尾部添加日志信息
                        sw.WriteLine("");
                        // Disposing the writer also closes fs, which frees the file for the next
                        // write.
                        sw.WriteLine(strContent);
                    }
                
                
            }
            catch{}

        }
    }
}
