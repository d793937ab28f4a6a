/*
 * Holds shared default labels and styling strings for the report tags as public static fields, so
 * every tag on every page reads the same values. resolve() replaces the {appmap} placeholder in
 * the label fields with the application path. The fields are rewritten in place, so resolve() is
 * meant to run once per process, guarded by the resolved flag that its caller sets.
 */
using System;
using System.Web.Caching;
using com.fenterel.bases.util;

namespace com.fenterel.report.tag
{
	public class DefaultTagProps
	{
	    private DefaultTagProps()
	    {
	    }
	    
		/// <summary>
		/// Only the label fields are rewritten; separator, displayNoLinkPageMark and the function
		/// bar font fields are left as they are. The resolved flag is not set here.
		/// </summary>
		public static void resolve( String appmap )
		{
			pageMarkLabel = resolve( pageMarkLabel, appmap );
			firstPageLabel = resolve( firstPageLabel, appmap );
			prevPageLabel = resolve( prevPageLabel, appmap );
			nextPageLabel = resolve( nextPageLabel, appmap );
			lastPageLabel = resolve( lastPageLabel, appmap );
			printLabel = resolve( printLabel, appmap );
			excelLabel = resolve( excelLabel, appmap );
			pdfLabel = resolve( pdfLabel, appmap );
			wordLabel = resolve( wordLabel, appmap );
			submit = resolve( submit, appmap );
			offline = resolve( offline, appmap );
			importExcelLabel = resolve( importExcelLabel, appmap );
		}
		
		/// <summary>
		/// If the replacement throws, the message and stack trace are written out and the label is
		/// returned unchanged, so one bad label never stops the others from resolving.
		/// </summary>
		private static String resolve( String s, String appmap )
		{
			try
			{
				s = Sentence.replace( s, "{appmap}", appmap, 19 );
			}
			catch( Exception e )
			{
				Console.Out.WriteLine( "在" + s + "中：" + e.Message );
				SupportClass.WriteStackTrace( e, Console.Error );
			}
			return s;
		}
        
		/// <summary>
		/// SheetsTag checks this before calling resolve() and sets it afterwards.
		/// </summary>
		public static bool resolved = false;
		
        public static String funcBarFontFace = "宋体";
        public static String funcBarFontSize = "13px";
        public static String funcBarFontColor = "";
        public static String functionBarColor = "";

		public static string separator = "&nbsp;";
		public static string pageMarkLabel = "第{currPage}页&nbsp;共{totalPage}页";
		public static string firstPageLabel = "最前页";
		public static string prevPageLabel = "上一页";
		public static string nextPageLabel = "下一页";
		public static string lastPageLabel = "最后页";
		public static string printLabel = "打印";
		public static string excelLabel = "存为Excel";
		public static string pdfLabel = "存为PDF";
		public static string wordLabel = "存为Word";
		public static string displayNoLinkPageMark = "no";
		public static string submit = "提交";
		public static string offline = "在本机保存";
		public static string importExcelLabel = "从Excel导入";
	}
}
