/*
 * Serves a page that first checks whether the server account can do Excel export, then asks the
 * user for paging and format options and forwards to an export url. It reads "user|password" from
 * the excelExportConfig key of the bonzerConfig section and logs that account on. While
 * impersonating it, it creates the cached-report directory if missing, then saves and deletes a
 * throwaway workbook through Excel automation to prove the account can write there. Impersonation
 * is undone and the token closed on every path after it starts. Only after the probe succeeds does
 * it check the url parameter and write the script and option controls.
 */
using System;
using System.IO;
using System.Web;
using System.Configuration;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Excel = Microsoft.Office.Interop.Excel;
using System.Reflection;
using com.fenterel.bases.module;
using com.fenterel.report.usermodel;

namespace com.fenterel.report.view
{
	public class  ConfigExcelClass
	{
		/// <summary>
		/// Releases the logon token that LogonUser returns.
		/// </summary>
		[ DllImport ( "Kernel32.dll", CallingConvention = CallingConvention.StdCall )]
		private extern static bool CloseHandle(IntPtr handle);
		
		[ DllImport ( "Advapi32.dll", SetLastError = true , CharSet = CharSet.Unicode )]
		private extern static bool LogonUser( String lpszUsername , String lpszDomain , String lpszPassword , int dwLogonType , int dwLogonProvider , ref IntPtr phToken );
		
		/// <summary>
		/// Standard Win32 values passed to LogonUser for an interactive logon with the default
		/// provider.
		/// </summary>
		private const int LOGON32_LOGON_INTERACTIVE = 2 ;
		private const int LOGON32_PROVIDER_DEFAULT = 0 ;
		
		/// <summary>
		/// Maps the Excel main window handle to its process id, so that only that process is killed
		/// later.
		/// </summary>
		[ DllImport ( "User32.dll" )]
		private extern static int GetWindowThreadProcessId( IntPtr hWnd , out int lpdwProcessId );
		
		// A url on the request's host or on the host of the report url prefix (which the tags
		// write into their links and result pages) is local.
		internal static bool IsLocalUrl( String url , HttpContext context )
		{
			Uri target , prefix;
			// A relative url is resolved against the request url, so "export.aspx?x=1" gets the
			// request's host and passes; "//other.host/x" resolves to that other host.
			if ( !Uri.TryCreate( context.Request.Url , url , out target ) ) return false;
			// Only http and https are accepted. Because && binds tighter than ||, a host that
			// differs from the request's host still passes when it equals the host of an absolute
			// url prefix.
			return ( target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps )
				&& ( String.Equals( target.Host , context.Request.Url.Host , StringComparison.OrdinalIgnoreCase )
				|| Uri.TryCreate( ReportHandler.getUrlPrefix( context ) , UriKind.Absolute , out prefix )
				&& String.Equals( target.Host , prefix.Host , StringComparison.OrdinalIgnoreCase ) );
		}
		
		public void  service(HttpContext context)
		{
			HttpResponse response = context.Response;
			IntPtr zero = IntPtr.Zero;
			NameValueCollection appSettings;
			String execlOut;
			String[] configInfo;
			
			try
			{
				// A missing section, a missing key (Split on null throws) or fewer than two '|'
				// parts all fall to the catch and show the same configuration error.
				appSettings = ( NameValueCollection ) ConfigurationSettings.GetConfig( "bonzerConfig");
				execlOut = appSettings["excelExportConfig"] ;
				configInfo = execlOut.Split( new char[]{'|'} );
				
				zero = IntPtr.Zero;
				// "." as the domain logs on a local account; on success zero holds the token.
				bool returnValue = LogonUser( configInfo[0] , "." , configInfo[1], LOGON32_LOGON_INTERACTIVE , LOGON32_PROVIDER_DEFAULT , ref zero ) ;
				if( !returnValue ) 
				{
					response.Write("<DIV style='FONT-SIZE: 13px; COLOR: red; FONT-FAMILY: 宋体'>Web.Config中的excelExportConfig自定义节点配置不正确，请参照说明正确配置该节点</DIV><br>");
					response.Write("<INPUT onclick='window.close();'  type=button value=关闭 style='border:none; WIDTH: 45px; COLOR: fuchsia; HEIGHT: 20px; BACKGROUND-COLOR: gold'> ");
					return;
				}
			}
			catch
			{
				response.Write("<DIV style='FONT-SIZE: 13px; COLOR: red; FONT-FAMILY: 宋体'>Web.Config中的excelExportConfig自定义节点配置不正确，请参照说明正确配置该节点</DIV><br>");
				response.Write("<INPUT onclick='window.close();'  type=button value=关闭 style='border:none; WIDTH: 45px; COLOR: fuchsia; HEIGHT: 20px; BACKGROUND-COLOR: gold'> ");
				return;
			}
			
			// From here, file and Excel work runs as the logged-on account, and the impersonation
			// must be undone before the method returns.
			WindowsImpersonationContext impolentUserContent = WindowsIdentity.Impersonate( zero );
			
			String cachedReportDir = Context.ReportConfig.CachedReportDir;  //转换后excel存放路径
			// A blank directory writes an error and ends the request without showing the options
			// page.
			if(cachedReportDir == string.Empty || cachedReportDir == null)
			{
				response.Write("reportConfig.xml中的cachedReportDir节点不能为空");
				impolentUserContent.Undo();
				CloseHandle( zero ) ;
			}
			else
			{
				try
				{
					if (!Directory.Exists(cachedReportDir))
					{
						Directory.CreateDirectory( cachedReportDir);
					}

					Random suijishu = new Random();
					// A random six-digit name such as 123456 gives "<dir>123456.xls". The
					// directory is joined with no separator, so it needs a trailing one for the
					// file to land inside it.
					int suijishu1 = suijishu.Next(100000,999999);  //切碎EXCEL保存文件名使用
					cachedReportDir =  cachedReportDir + suijishu1.ToString() + ".xls";

					Excel.Application excelTemp = new Excel.ApplicationClass();
					((Excel._Application)(((Excel._Application)excelTemp).Application)).DisplayAlerts = false;
					Excel.Workbooks objBooks = ((Excel._Application)excelTemp).Workbooks;
					Excel.Workbook objBook = objBooks.Add(Missing.Value);
					((Excel._Workbook)objBook).SaveAs( cachedReportDir,Excel.XlFileFormat.xlWorkbookNormal,Missing.Value,Missing.Value,Missing.Value,Missing.Value,Excel.XlSaveAsAccessMode.xlNoChange,
						Missing.Value,Missing.Value,Missing.Value,Missing.Value,Missing.Value);
					int excelPid;
					// The id is read before Quit, while the window handle is still valid.
					GetWindowThreadProcessId( new IntPtr( ((Excel._Application)excelTemp).Hwnd ) , out excelPid );
					objBooks.Close();
					((Excel._Application)excelTemp).Quit();

					// The probe file is only needed to show that the save and the delete succeed.
					System.IO.File.Delete( cachedReportDir);
					// Only an EXCEL process with the recorded id is killed; other Excel instances
					// keep running.
					System.Diagnostics.Process[] killProcess = System.Diagnostics.Process.GetProcessesByName("EXCEL");
					foreach (System.Diagnostics.Process kill in killProcess){
						if ( kill.Id == excelPid ) kill.Kill();
					}
				}
				catch
				{
					// Any failure in the probe is reported as a permission or directory problem;
					// the finally block still undoes the impersonation.
					response.Write("Web.Config中的excelExportConfig自定义节点配置的用户没有写权限或者reportConfig.xml中的cachedReportDir节点配置不正确" );
					return;
				}
				finally{ 
					impolentUserContent.Undo();
					CloseHandle( zero ) ;  }
				
				
				String url = context.Request["url"] ;
				// url is optional; when it is given, it must point to a local host as defined by
				// IsLocalUrl.
				if ( url != null && !IsLocalUrl( url , context ) )
				{
					response.Write( "url参数不正确" );
					return;
				}
				String frame = context.Request["frame"] ;
				response.Write( " <script language=javascript>  var pageStyle = 0,formatStyle = 0; function myOk(){ " ); 
				if ( frame != null )
				{
					// frame is a dotted path walked from opener: "parent.main" reaches
					// opener.parent.main, whose location is set before this popup closes. Both
					// values are JavaScript-string-encoded so they stay inside their quotes.
					response.Write( "\t\tvar target = opener, names = \"" + HttpUtility.JavaScriptStringEncode( frame ) + "\".split( \".\" );" ); 
					response.Write( "\t\tfor ( var i = 0; i < names.length; i++ ) target = target[ names[ i ] ];" ); 
					// pageStyle and formatStyle are appended with '&', so url is expected to carry
					// a query string already.
					response.Write( "\t\ttarget.location = \"" + HttpUtility.JavaScriptStringEncode( url ) + "&pageStyle=\" + pageStyle + \"&formatStyle=\" + formatStyle;" ); 
					response.Write( "\t\twindow.close();" ); 
				}
				else response.Write( "\t\tdocument.location = \"" + HttpUtility.JavaScriptStringEncode( url ) + "&pageStyle=\" + pageStyle + \"&formatStyle=\" + formatStyle;" ); 
				response.Write( "\t}" ); 
				
				String pageStyleVal = context.Request["pageStyle"] ;
				int pageStyleNum;
				// When pageStyle arrives as an integer, the script sets it and calls myOk at once,
				// skipping the user's choice; formatStyle stays 0. The parsed number is written,
				// not the raw text.
				if ( pageStyleVal != null && Int32.TryParse( pageStyleVal.Trim(), out pageStyleNum ) )
				{
					response.Write( "\tpageStyle = " + pageStyleNum.ToString() + ";" ); 
					response.Write( "\tmyOk();" ); 
				}
				response.Write( "</script>" ); 
				// The radio buttons set the two script variables on click, and the confirm button
				// calls myOk with the chosen values.
				response.Write( "<DIV style='FONT-SIZE: 15px; COLOR: royalblue; FONT-FAMILY: 宋体'>请选择分页方式：</DIV>"); 
				response.Write( "<DIV style='FONT-SIZE: 13px; COLOR: forestgreen; FONT-FAMILY: 宋体'>"); 
				response.Write( "<INPUT onclick='pageStyle=0' value=0 type=radio CHECKED name=pageStyle>&nbsp;不分页");
				response.Write( "<INPUT onclick='pageStyle=1' value=1 type=radio name=pageStyle>&nbsp;分页" );
				response.Write( "</DIV><br>");
				response.Write( "<DIV style='FONT-SIZE: 15px; COLOR: royalblue; FONT-FAMILY: 宋体'>请选择导出方式：</DIV>"); 
				response.Write( "<DIV style='FONT-SIZE: 13px; COLOR: forestgreen; FONT-FAMILY: 宋体'>"); 
				response.Write( "<INPUT onclick='formatStyle=0' value=0 type=radio CHECKED name=formatStyle>&nbsp;完全格式");
				response.Write( "<INPUT onclick='formatStyle=1' value=1 type=radio   name=formatStyle>&nbsp;只保留文字格式");
				response.Write( "<INPUT onclick='formatStyle=2' value=2 type=radio   name=formatStyle>&nbsp;简化格式" );
				response.Write( "</DIV>");
				
				response.Write( "<DIV style='FONT-SIZE: 13px; COLOR: forestgreen; FONT-FAMILY: 宋体'>"); 
				response.Write( "<P><INPUT onclick='myOk()'  type=button value=确定 style='border:none; WIDTH: 45px; COLOR: fuchsia; HEIGHT: 20px; BACKGROUND-COLOR: gold'> </DIV>");
			}
		}
	}
}
