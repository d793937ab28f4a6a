/*
 * Serves a report as a downloadable PDF. A cached cell set is used when cachedId resolves;
 * otherwise the report named by the file parameter is calculated with the optional srcType,
 * reportParamsId and connection parameters. The download name comes from saveAsName or from the
 * file name. PDFReport1 renders the cell set into a MemoryStream, whose used bytes are sent as an
 * attachment.
 */
using System;
using System.IO;
using System.Web;

using com.fenterel.report.view;
using com.fenterel.report.cellset;
using com.fenterel.bases.util;

namespace com.fenterel.report.view
{
	/// <summary>
	/// Summary description for PDFReportClass.
	/// </summary>
	public class PDFReportClass
	{
		public PDFReportClass()
		{
		}
		public  void service( HttpContext request,HttpResponse response) 
		{
			ReportCalculator calculator = new ReportCalculator(request);
			CellSet cs = null;
			string cachedId = request.Request["cachedId"];
			//有缓存的报表
			if (cachedId!=null )
			{
				calculator.setParameter("cachedId",cachedId);
				cs= calculator.calc();
			}
			String file = request.Request["file"];
			// The file parameter is required even when the cache was hit, because it is used to
			// derive the download name.
			if(file==null)
			{
				throw new Exception("请输入文件名参数!");
			}
			file = Native2Ascii.decode(file);
			//无缓存
			if(cs==null)
			{
				// A fresh calculator is built so the cachedId parameter set above does not carry
				// into the full calculation.
				calculator = new ReportCalculator(request);
				calculator.setParameter("fileName",file);
				string srcType = request.Request["srcType"];
				calculator.setParameter("srcType",srcType);

				string reportParamsId = request.Request["reportParamsId"];
				if(reportParamsId!=null)
				{
					calculator.setParameter("reportParamsId",reportParamsId);
				}
				
				String connection = request.Request["connection"];
				if(connection!=null)
				{
					calculator.setParameter("connection", connection);
				}
				try
				{
					cs = calculator.calc();
				}
				catch(LicenseException e)
				{
					throw new Exception(e.Message);
				}
			}

			string saveAsName =request.Request["saveAsName"];
			if(saveAsName==null)
			{
				// Drops the extension and directory. Example: "dir/sales.xml" becomes "sales", and
				// later "sales.pdf". The test i > 0 keeps a leading dot.
				int i=file.LastIndexOf(".");
				if(i>0)
				{
					file = file.Substring(0,i);
				}
				i = file.LastIndexOf("/");
				if(i >=0)
				{
					file=file.Substring(i+1);
				}
				saveAsName=file;
			}
			else
			{
				saveAsName=Native2Ascii.decode(saveAsName);
			}
			file = saveAsName + ".pdf";
			int x=0; 
			int y=0;
			
			//columns per page
			int columns = 0;

			try
			{
				// A missing value gives 0 from Convert.ToInt32(null); an unparsable value throws,
				// the error is swallowed, and columns stays 0.
				columns=Convert.ToInt32(request.Request["columns"]);
			}catch(Exception){}

			PDFReport1 pdfReport = new PDFReport1( cs , x, y, columns);
			MemoryStream ms = (MemoryStream)pdfReport.PutOut();
			  
				
			response.ContentType = "application/octet-stream";
			response.AppendHeader("Content-Disposition","attachment;filename="+HttpUtility.UrlEncode(file,System.Text.Encoding.UTF8)); 
			// GetBuffer can be larger than the data, so only ms.Length bytes are written.
			response.OutputStream.Write(ms.GetBuffer(),0,(int)ms.Length);
			//缓冲流
			response.OutputStream.Flush();
			//关闭流
			response.OutputStream.Close();
			response.Flush();
		    response.End();
		}
		private string GetField( string Url, string fieldName )
		{
			// Case-insensitive search for fieldName; the value starts one character after the
			// name, past the '=', and runs to the next '&' or the end. Example: "a=1&b=2" with "b"
			// returns "2".
			int start = Url.ToLower().IndexOf( fieldName.ToLower() );
			if (start == -1)
				return null;
			else
			{
				int startPos = start + fieldName.Length + 1;
				string temp = Url.Substring( startPos );
				int endPos = temp.IndexOf( "&" );
				if ( endPos > 0 )
				{
					return temp.Substring( 0, endPos );
				}
				else
					return temp.Substring( 0 ) ;
			}
		}
	}
}
