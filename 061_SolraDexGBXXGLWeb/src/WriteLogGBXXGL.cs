/*
 * Appends text entries to log files under the application path in GB2312 encoding, with a blank
 * line before each entry. The folder is modules\datamove\MoveLog\ unless the session SYSTEM_ID is
 * 1011, 1012 or 1014, which switches it to modules\gbxxgl\MoveLog\. The two-argument constructor
 * writes at once. Otherwise a file name comes from a constructor or SetFileName, and WriteLoge
 * appends timestamped entries. Every constructor except the parameterless one, and both methods,
 * catch and discard exceptions, so a failure there returns normally.
 */
using System;
using System.Text;
using System.IO;
using System.Web;

namespace SolraDex.GBXXGL.Web
{
	/// <summary>
	/// 用途：写操作日志
	/// </summary>
	public class WriteLogGBXXGL
	{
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

		private string Path = null;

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

		private string FileName = null;


        /// <summary>
        /// Field initializers run before any constructor body, so Path starts from this folder
        /// unless a constructor replaces it.
        /// </summary>
        string fullpath = ezWeb.Constant.AppPath + @"modules\datamove\MoveLog\";
		
		public WriteLogGBXXGL(string strFileName)
		{
			
			try
			{
                FileName = strFileName;

                // A missing SYSTEM_ID throws here and is swallowed before Path is assigned,
                // leaving Path null, so later writes fail silently.
                if (HttpContext.Current.Session["SYSTEM_ID"].ToString() == "1011" || HttpContext.Current.Session["SYSTEM_ID"].ToString() == "1014" || HttpContext.Current.Session["SYSTEM_ID"].ToString() == "1012")
                {
                    fullpath = ezWeb.Constant.AppPath + @"modules\gbxxgl\MoveLog\";
                }

				Path = fullpath;

				if (FileName == null || FileName == "")
				{
					// An empty name is replaced by a random one of the form
					// Log_<0..999999999>.bdsofttxt.
					Random rdm = new Random((int)DateTime.Now.Ticks);
					FileName = "Log_" + rdm.Next(1000000000) + ".bdsofttxt";
				}
			}
			catch
			{
			}
		}

        public WriteLogGBXXGL(string strFileName, string strContent)
		{
			try
			{
				FileName = strFileName;

                if (HttpContext.Current.Session["SYSTEM_ID"].ToString() == "1011" || HttpContext.Current.Session["SYSTEM_ID"].ToString() == "1014" || HttpContext.Current.Session["SYSTEM_ID"].ToString() == "1012")
                {
                    fullpath = ezWeb.Constant.AppPath + @"modules\gbxxgl\MoveLog\";
                }

				Path = fullpath;

				FileStream fs;
				// Unlike WriteLoge, this write neither creates the folder nor adds a time, so the
				// folder must already exist.
				if (File.Exists(fullpath + FileName))
				{
					fs = new FileStream(fullpath + FileName, FileMode.Append, FileAccess.Write, FileShare.None);
				}
				else
				{
					fs =  new FileStream(fullpath + FileName,FileMode.CreateNew, FileAccess.Write, FileShare.None);				
				}

				// Disposing the writer also closes fs.
				using(StreamWriter sr = new StreamWriter(fs, Encoding.GetEncoding("GB2312")))
				{
					sr.WriteLine("");
					sr.WriteLine(strContent);
				}
				
				
			}
			catch 
			{
			}

		}

		public WriteLogGBXXGL() 
		{
			// With an empty FileName, WriteLoge writes nothing until SetFileName supplies a name.
			FileName = "";
			Path = fullpath;
		}

		// 设置文件名
        public void SetFileName(string strFileName)
        {
            try
            {
                if (strFileName == null || strFileName == "")
                {
                    Random rdm = new Random((int)DateTime.Now.Ticks);
                    FileName = "Log_" + rdm.Next(1000000000) + ".bdsofttxt";
                }
                else
                {
                    Random rdm = new Random((int)DateTime.Now.Ticks);
                    // Date parts are not zero-padded. A name "imp" becomes imp followed by
                    // year_month_day_hour_minute_second_, a random number and .bdsofttxt.
                    string xx = DateTime.Now.Year + "_" + DateTime.Now.Month + "_" + DateTime.Now.Day + "_" + DateTime.Now.Hour + "_" + DateTime.Now.Minute + "_" + DateTime.Now.Second + "_";
                    FileName = strFileName + xx + rdm.Next(1000000000) + ".bdsofttxt";
                }

            }
            catch
            {
            }

        }

		// 写日志
		public void WriteLoge(string strContent)
		{
			try
			{
				string strPath = Path;

				if (FileName == "" || FileName == null)
				{
					// Returns without writing when no file name has been set.
					return;
				}

				if (!Directory.Exists(strPath))
				{
					Directory.CreateDirectory(strPath);

				}

				// The current local time is appended to each entry.
				strContent = strContent +"(时间点："+DateTime.Now.ToLongTimeString()+")";

				string strFileName = FileName;

				strPath += strFileName;

				FileStream fs;
				if (File.Exists(strPath))
				{
					fs = new FileStream(strPath, FileMode.Append, FileAccess.Write, FileShare.None);
				}
				else
				{
					fs =  new FileStream(strPath,FileMode.CreateNew, FileAccess.Write, FileShare.None);				
				}

				using(StreamWriter sr = new StreamWriter(fs, Encoding.GetEncoding("GB2312")))
				{
					sr.WriteLine("");
					sr.WriteLine(strContent);
				}
			}
			catch
			{
			}
		}

    }
}
