/*
 * Appends timestamped lines to a file given by a directory and a file name. WriteLoge writes only
 * when the configured level is All or Debug, while WriteError ignores the level. Both go silent
 * for good once writeFlag is false, which the default constructor sets and any write failure also
 * sets.
 */
using System;
using System.IO;

namespace SolraDex.DXA.Adapter.GWYDataManage
{
	/// <summary>
	/// WriteLog 的摘要说明。
	/// </summary>
	public class WriteLog
	{
		/// <summary>
		/// WriteLoge compares levels by their order: All &lt; Debug &lt; Error.
		/// </summary>
		public enum LogLevel
		{
			All,
			Debug,
			Error
		}
		public string PPath
		{
			get
			{
				return this.Path;
			}
			set
			{
				this.Path = value;
			}
		}
		public string FFileName
		{
			get
			{
				return this.FileName;
			}
			set
			{
				this.FileName = value;
			}
		}

		#region Fields
		private string Path = null;
		public bool writeFlag = true;
		private string FileName = null;
		private LogLevel logLevelCurrent = LogLevel.All;
		#endregion Fields


		#region Constructors
		/// <summary>
		/// Writes nothing until writeFlag is set true and PPath and FFileName are assigned.
		/// </summary>
		public WriteLog()
		{
			this.writeFlag = false;
		}

		/// <summary>
		/// 实例化WriteLog，规定输出到指定文件
		/// </summary>
		/// <param name="fullpath">文件所在目录，必须以"\\"结尾</param>
		/// <param name="strFileName">文件名，如果为空，则自动以生成的时间为文件名称</param>
		public WriteLog(string fullpath, string strFileName)
		{
			try
			{
				writeFlag = true;
				// ASCII and full-width colons are stripped from the name. The path is used as
				// given and must end with a separator because the name is appended directly.
				FileName = (strFileName == null) ? null : strFileName.Replace(":", "").Replace("：", "");
				Path = fullpath;
				if ((FileName == null) || (FileName == ""))
				{
					Random rd = new Random(unchecked((int)DateTime.Now.Ticks));
					// An empty name becomes Log_ plus a clock-seeded random number from 0 to
					// 999999999, e.g. Log_123456789.txt.
					FileName = "Log_" + rd.Next(1000000000) + ".txt";
				}
			}
			catch (Exception ex)
			{
				writeFlag = false;
			}
		}

		#endregion Constructors


		#region Methods
		#region Public Methods
		/// <summary>
		/// 用于记录异常日志
		/// </summary>
		/// <param name="ex"></param>
		/// <param name="strContent"></param>
		public void WriteLoge(Exception ex, string strContent)
		{
		}

		public void WriteLoge(string strContent)
		{
			// Writes for level All or Debug. When logLevel is Error, or when no logLevel is
			// configured, these lines are skipped.
			if (((!(LogLevelCurrent > LogLevel.Debug)) && writeFlag))
			{
				try
				{
					String tempPath = Path;

					string tempName = FileName;

					if ((tempName == "") || (tempName == null))
					{
						return;
					}
					if (!Directory.Exists(tempPath))
					{
						Directory.CreateDirectory(tempPath);
					}
					strContent = strContent + "(时间点：" + DateTime.Now.ToLongTimeString() + " " + DateTime.Now.Millisecond + ")";
					tempPath = tempPath + tempName;
					FileStream fs;
					if (File.Exists(tempPath))
					{
						fs = new FileStream(tempPath, FileMode.Append, FileAccess.Write, FileShare.None);
					}
					else
					{
						fs = new FileStream(tempPath, FileMode.CreateNew, FileAccess.Write, FileShare.None);
					}
					using (StreamWriter m_streamWriter = new StreamWriter(fs, System.Text.Encoding.GetEncoding("GB2312")))
					{
						m_streamWriter.WriteLine("");
						m_streamWriter.WriteLine(strContent);
					}
				}
				catch (Exception ex)
				{
					writeFlag = false;
				}
			}
		}

		/// <summary>
		/// 用于记录异常日志
		/// </summary>
		/// <param name="strContent"></param>
		public void WriteError(string strContent)
		{
			// No level check here: errors are written whenever writeFlag is true.
			if (this.writeFlag)
			{
				try
				{

					String tempPath = Path;

					string tempName = FileName;

					if ((tempName == "") || (tempName == null))
					{
						return;
					}
					if (!Directory.Exists(tempPath))
					{
						Directory.CreateDirectory(tempPath);
					}

					strContent = strContent + "(时间点：" + DateTime.Now.ToLongTimeString() + " " + DateTime.Now.Millisecond + ")";

					tempPath = tempPath + tempName;

					FileStream fs;
					if (File.Exists(tempPath))
					{
						fs = new FileStream(tempPath, FileMode.Append, FileAccess.Write, FileShare.None);
					}
					else
					{
						fs = new FileStream(tempPath, FileMode.CreateNew, FileAccess.Write, FileShare.None);
					}
					using (StreamWriter m_streamWriter = new StreamWriter(fs, System.Text.Encoding.GetEncoding("GB2312")))
					{
						m_streamWriter.WriteLine("");
						m_streamWriter.WriteLine(strContent);
					}
				}
				catch (Exception ex)
				{
					writeFlag = false;
				}

			}
		}

		#endregion Public Methods

		#endregion Methods

		/// <summary>
		/// Re-read case-insensitively from the logLevel app setting on every access, and a missing
		/// or unparseable value yields Error. A value assigned through the setter is therefore
		/// replaced on the next read. For example, "debug" gives Debug and enables WriteLoge.
		/// </summary>
		public LogLevel LogLevelCurrent
		{
			get
			{
				if (System.Configuration.ConfigurationSettings.AppSettings["logLevel"] == null)
				{
					logLevelCurrent = LogLevel.Error;
					return logLevelCurrent;
				}

				try
				{
					logLevelCurrent = (LogLevel)Enum.Parse(typeof(LogLevel), System.Configuration.ConfigurationSettings.AppSettings["logLevel"].ToString(), true);
				}
				catch (ArgumentException)
				{
					logLevelCurrent = LogLevel.Error;
				}
				return logLevelCurrent;
			}
			set
			{

				logLevelCurrent = value;
			}
		}
	}

}
