/*
 * Serves a report as a downloadable Excel file over HTTP. service builds the report's cell set,
 * either from a cached id or by calculating the template named in the request, and works out the
 * download name and layout options. It then logs on as a configured local account and impersonates
 * it while ExcelReport writes a temporary file. That file is streamed to the response, then
 * deleted, and the impersonation is reverted. GetField and StreamToBytes are standalone helpers.
 */
using System;
using System.Configuration;
using System.Collections.Specialized;
using System.IO;
using System.Security;
using System.Security.Principal;
using System.Text;
using System.Web;
using System.Runtime.InteropServices;
using com.fenterel.report.usermodel;
using com.fenterel.report.view;
using com.fenterel.report.common;
namespace com.fenterel.report.view
{
	/// <summary>
	/// ExcelReport 的摘要说明。
	/// </summary>
	public class ExcelReportClass
	{
		private const int LOGON32_LOGON_INTERACTIVE = 2;
		private const int LOGON32_PROVIDER_DEFAULT = 0;

		[DllImport("Kernel32.dll")]
		private static extern bool CloseHandle(IntPtr handle);
		[DllImport("Advapi32.dll", SetLastError=true, CharSet=CharSet.Unicode)]
		private static extern bool LogonUser(string lpszUsername,
			string lpszDomain,
			string lpszPassword,
			int dwLogonType,
			int dwLogonProvider,
			ref IntPtr phToken);

		public ExcelReportClass()
		{
		}
		public void  service(HttpContext request, HttpResponse response)
		{
			
			//----------------------------------------------------------
			
			ReportCalculator rc = new ReportCalculator(request);
			com.fenterel.report.cellset.CellSet cellSet = null;
			
			// 取得缓存报表的cacheid
			String cachedId = request.Request["cachedId"];
			// A cached report is used when cachedId is given. The file parameter is still required
			// afterwards, since it names the download.
			if (cachedId != null)
			{
				rc.setParameter("cachedId", cachedId);
				cellSet = rc.calc();
			}
			
			// 取得模板文件名
			String fileName = request.Request["file"];
			if (fileName == null)
			{
				throw new Exception("请输入文件名参数!");
			}
			fileName = com.fenterel.bases.util.Native2Ascii.decode(fileName);
			
			// With no cached result, the template is calculated, passing the source type and the
			// optional parameter id and connection through. License failures are rethrown as a
			// plain Exception with the same message.
			if (cellSet == null)
			{
				
				rc = new ReportCalculator(request);
				
				rc.setParameter("fileName", fileName);
				String srcType = request.Request["srcType"];
				rc.setParameter("srcType", srcType);
				
				String reportParamsId = request.Request["reportParamsId"];
				if (reportParamsId != null)
				{
					rc.setParameter("reportParamsId", reportParamsId);
				}
				String connection = request.Request["connection"];
				if (connection != null)
				{
					rc.setParameter("connection", connection);
				}
				try
				{
					cellSet = rc.calc();
				}
				catch (LicenseException le)
				{
					throw new System.Exception(le.Message);
				}
			}
			//--------------------------------------输出excel--------
			
			// 对excel报表另存指定文件名
			System.String saveAsName = request.Request["saveAsName"];
			if (saveAsName == null)
			{
				// The default download name is the template name without its extension and folder
				// path. Example: reports/sales.raq becomes sales, and then sales.xls.
				int i = fileName.LastIndexOf(".");
				if (i > 0)
				{
					fileName = fileName.Substring(0, (i) - (0));
				}
				
				i = fileName.LastIndexOf("/");
				if (i >= 0)
				{
					fileName = fileName.Substring(i + 1);
				}
				saveAsName = fileName;
			}
			else
				saveAsName = com.fenterel.bases.util.Native2Ascii.decode(saveAsName);
			fileName = saveAsName + ".xls";
			response.ContentType = "application/x-msdownload";
				
				int	LogPass = 0;
				int	PanelHeight = 0;
				int	ExcUnitColumn = 0;
				
				//取得报表页面数据输出模式
				string	pageStyle = request.Request[ "pageStyle" ];
				string	formatStyle = request.Request[ "formatStyle" ];
				
				// A pageStyle of 0, or none, sets width and height to -1. Otherwise they come from
				// the width and height parameters and stay 0 if those fail to convert.
				if ( pageStyle == null )
					pageStyle = "0";
				if(pageStyle.Equals("0"))
				{
				LogPass = -1;
				PanelHeight = -1;
				}else
				{
				try
				{
					
					LogPass = System.Convert.ToInt32(request.Request[ "width" ]);
				}
				catch (System.Exception e)
				{
				}
                try
                {
					
					PanelHeight = System.Convert.ToInt32(request.Request[ "height" ]);
					           }
                catch (System.Exception e)
                {
                }
				}
                try
                {
					
					ExcUnitColumn = System.Convert.ToInt32(request.Request[ "columns" ]);
                }
                catch (System.Exception e)
                {
                }

				
				NameValueCollection appSettings = (NameValueCollection)ConfigurationSettings.GetConfig("bonzerConfig");
				string	path = appSettings[ "excelExportConfig" ];
				
				
				string ReportPath = path;
				
				// The excelExportConfig setting holds a user name and a password separated by '|'.
				// That account is logged on to the local machine and impersonated while the file
				// is created.
				string[] Username = ReportPath.Split('|');
				IntPtr Token = System.IntPtr.Zero;
				
				bool Log = LogonUser(Username[0], ".", Username[1],
					LOGON32_LOGON_INTERACTIVE, LOGON32_PROVIDER_DEFAULT,
					ref Token);

				WindowsImpersonationContext WindowsIComtest = WindowsIdentity.Impersonate(Token);
	
				String filePath;
				try
				{
					ExcelReport	er=new ExcelReport(cellSet,LogPass,PanelHeight,ExcUnitColumn,formatStyle);
					filePath=er.strPutOut();
				}
				catch
				{
					// If ExcelReport fails, the impersonation is undone and the token closed
					// before the error propagates.
					WindowsIComtest.Undo();
					CloseHandle(Token);
					throw;
				}

				try
				{
					// strPutOut returns a path without extension. The .xls file is read whole and
					// sent as an attachment under a UTF-8 URL-encoded name, and response.End ends
					// the request.
					System.IO.FileStream fs = new System.IO.FileStream(@filePath+".xls",FileMode.Open);
					Byte[] bdata = new Byte[fs.Length];
					fs.Read(bdata,0,bdata.Length);
					response.BinaryWrite(bdata);
					response.ContentEncoding=System.Text.Encoding.UTF8;
					response.ContentType = "application/x-msdownload";
					response.AppendHeader("Content-Disposition", "attachment;filename=" + System.Web.HttpUtility.UrlEncode(fileName, System.Text.Encoding.UTF8));
					fs.Close();
					response.End();
				}
				catch(Exception e)
				{
				}
				finally
				{
				    // Runs whether or not sending succeeded, including after response.End, so the
				    // temporary file is always removed, the previous identity restored and the
				    // logon token closed.
				    DeleteFolder(@filePath + ".xls"); //删除临时文件
			        WindowsIComtest.Undo();
			        CloseHandle(Token);
				}
		}
		public void DeleteFolder(String dir)
		{
			// Deletes a single file, not a folder.
			File.Delete(dir);                            //删除之前创建的临时文件
		}
		public byte [] StreamToBytes(Stream stream)
		{
			// Reads stream.Length bytes from the current position, then rewinds to the start.
			byte[]  bytes = new byte[stream.Length];
			stream.Read(bytes,0,bytes.Length);
			// 设置当前流的位置为流的开始
			stream.Seek(0, SeekOrigin.Begin);
			return bytes;
		}

		private string GetField(string Url, string fieldName)
		{
			string strReturn ;
			int intField = Url.ToLower().IndexOf(fieldName.ToLower());
			if (intField == -1)
			{
				
				strReturn = null;
			}
			else
			{
				// The value begins one character past the name, skipping the '=', and runs to the
				// next '&' or to the end. Example: in a=1&file=x.raq&b=2, looking up file gives
				// x.raq. The search ignores case, and null is returned when the name is absent.
				int intBegin = intField + fieldName.Length + 1;
				string strTemp = Url.Substring(intBegin);
				int intEnd = strTemp.IndexOf("&");
				if (intEnd > 0)
				{
					strReturn = strTemp.Substring(0, intEnd);
				}
				else
				{
					strReturn = strTemp.Substring(0);
				}
			}
			return strReturn;
		}
	}
}
