/*
 * Writes log messages to the console at every level. Only the single-argument debug also appends a
 * line to Logger.txt in the report cache directory taken from Context.ReportConfig, and any
 * failure while opening or writing that file is swallowed, so file errors never reach the caller.
 * The overloads that take an exception print its stack trace after the message, so t must be
 * non-null.
 */
namespace com.fenterel.bases.util
{
	using System;
	
	public class Logger
	{
		public static void  debug(System.Object msg)
		{
			System.Console.WriteLine(msg);
			System.String debugDir;
			try
			{
				System.String tmpFilePath;
				debugDir = com.fenterel.report.usermodel.Context.ReportConfig.CachedReportDir;
				tmpFilePath = debugDir + "//Logger.txt";
				System.IO.FileStream tmpFile = new System.IO.FileStream(tmpFilePath, System.IO.FileMode.Append, System.IO.FileAccess.Write);
				System.IO.StreamWriter w = new System.IO.StreamWriter(tmpFile);
				// Each entry is the local time in brackets, then the message, then "...".
				w.WriteLine("[" + System.DateTime.Now.ToString() + "]" + msg + "...");
				w.Flush();
				w.Close();
				tmpFile.Close();
			}
			catch (System.Exception ex)
			{
			}
		}
		public static void  debug(System.Object msg, System.Exception t)
		{
			System.Console.WriteLine(msg);
			System.Console.WriteLine(t.StackTrace);
		}
		public static void  info(System.Object msg)
		{
			System.Console.WriteLine(msg);
		}
		public static void  info(System.Object msg, System.Exception t)
		{
			System.Console.WriteLine(msg);
			System.Console.WriteLine(t.StackTrace);
		}
		public static void  warn(System.Object msg)
		{
			System.Console.WriteLine(msg);
		}
		public static void  warn(System.Object msg, System.Exception t)
		{
			System.Console.WriteLine(msg);
			System.Console.WriteLine(t.StackTrace);
		}
		public static void  error(System.Object msg)
		{
			System.Console.WriteLine(msg);
		}
		public static void  error(System.Object msg, System.Exception t)
		{
			System.Console.WriteLine(msg);
			System.Console.WriteLine(t.StackTrace);
		}
	}
}
