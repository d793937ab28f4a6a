/*
 * Reports whether a program is running. It first checks for a top-level window whose title exactly
 * equals the given text through the Win32 FindWindow call. It then checks for a process whose name
 * equals that text.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace  SolraDex.Framework.Runtime.InteropServices
{
	/// <summary>
	/// 应用程序接口包装类（win32）
	/// </summary>
	public class User32
	{
		public User32()
		{
		}

		/// <summary>
		/// 寻找程序
		/// </summary>
		/// <param name="lpClassName"></param>
		/// <param name="lpWindowName"></param>
		/// <returns></returns>
		[DllImport("user32")]
		extern private static int FindWindow(string lpClassName,string lpWindowName);
	
		/// <summary>
		/// 检测指定的"应用程序名"或"主窗体标题"的应用程序是否正在运行中
		/// </summary>
		/// <param name="applicationTitleOrProgressName">"应用程序名"或"主窗体标题"</param>
		/// <returns>判断结果</returns>
		public static bool IsRunning(string applicationTitleOrProgressName)
		{
			//存储：Win32API返回的窗体句柄
			int hWnd;
				
			//检测有无与之匹配的"主窗体标题名"的程序在运行
			hWnd=FindWindow(null,applicationTitleOrProgressName);
			//返回：当前打开程序
			if ( hWnd != 0 ) {return true;}
					
			//检测有无与之匹配的"应用程序名"的程序在运行
			//判断：计算机中以运行的所有应用程序
			foreach (Process p in Process.GetProcesses())
			{
				//判断：发现匹配的“应用程序名"程序正在运行
				if (p.ProcessName == applicationTitleOrProgressName)
				{
					// ProcessName carries no ".exe" extension and == is case-sensitive, so
					// "notepad" can match but "notepad.exe" or "Notepad" cannot.
					return true;
				}
			}
				
			//返回：没有发现与指定匹配的应用程序在运行中
			return false;
		}
	}
}
