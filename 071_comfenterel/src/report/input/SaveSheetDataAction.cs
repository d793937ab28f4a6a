/*
 * Saves posted report-sheet edits, then writes a script that may alert the user and redirect the
 * browser. The request gives parallel lists of files, table ids and cached ids, and one
 * WebDataSaver per table saves that table's current and original data. An optional InputProcessor
 * named in the request is shared by all saves. On failure it throws an HttpException, or it
 * transfers to inputExceptionPage with the exception in the context items.
 */
using System;
using System.Web;
using System.Web.SessionState;

using com.fenterel;
using com.fenterel.bases.util;
using com.fenterel.report.view;

namespace com.fenterel.report.input
{
	public class SaveSheetDataAction   {
		public static void execute( HttpContext httpContext )    {
			HttpSessionState session = httpContext.Session;
			HttpRequest request = httpContext.Request;
			HttpResponse response = httpContext.Response;

			try{
				response.ContentType = "text/html;charset=GBK";
				string files = request["files"];
				string tables = request["tables"];
				string cachedIds = request["cachedIds"];
				string processor = request["processor"];
				string promptAfterSave = request["promptAfterSave"];
				InputProcessor sp = null;
				if( processor!=null ){
					try{
						Type processorType = Type.GetType(processor);
						// The named type must resolve and implement InputProcessor. Any failure,
						// including a throwing constructor, is rethrown with the type name.
						if( processorType==null || !typeof(InputProcessor).IsAssignableFrom(processorType) ){
							throw new InvalidCastException(processor);
						}
						sp = (InputProcessor)Activator.CreateInstance(processorType);
					}catch( Exception e ){
						throw new Exception("填报预处理类"+processor+"不是从com.fenterel.report.input.AbstractProcessor类继承或不存在！",e);
					}
				}
				// The three lists are read in step, so the i-th file pairs with the i-th table id
				// and cached id.
				ArgumentTokenizer filest = new ArgumentTokenizer(files);
				ArgumentTokenizer tablest = new ArgumentTokenizer(tables);
				ArgumentTokenizer idst = new ArgumentTokenizer(cachedIds);
				while ( filest.hasMoreTokens() ){
					string file = filest.nextToken();
					string tableId = tablest.nextToken();
					string id = idst.nextToken();
					string data = request[tableId+"_data"];

					string originData = request[tableId+"_originData"];
					// One processor instance serves every table, so its TableId is reset before
					// each save.
					if( sp!=null )sp.TableId = tableId;
					WebDataSaver sv = new WebDataSaver(id,file,"file",request["params"],sp,httpContext);
					sv.Data = data;
					sv.OriginData = originData;
					sv.save();
				}


				string pageUrl = request["pageUrl"];
				string backAndRefresh = request["backAndRefresh"];
				response.Write("<script language=javascript>");
				if( promptAfterSave.ToUpper().Equals("yes".ToUpper() ) ) response.Write("alert( '数据已保存！' );");
				if( backAndRefresh.ToUpper().Equals("yes".ToUpper())){
					// A tick-count parameter makes each reload URL unique. For example, page.aspx
					// becomes page.aspx?t_i_m_e=ticks, and page.aspx?a=1 gets &t_i_m_e= instead.
					if( pageUrl.IndexOf("?")>0 )pageUrl+="&";else pageUrl+="?";
					pageUrl += "t_i_m_e="+DateTime.Now.Ticks;
					response.Write("document.location='"+jsString(checkUrl(pageUrl))+"';");
				}else if( !backAndRefresh.ToUpper().Equals("no".ToUpper())){
					// Any value other than yes or no is a target URL. Without a colon it is made
					// absolute with the site prefix and a leading slash.
					if( backAndRefresh.IndexOf(":")<0 ){
						string prefix = ReportHandler.getUrlPrefix(httpContext);
						if(!backAndRefresh.StartsWith("/"))backAndRefresh="/"+backAndRefresh;
						backAndRefresh=prefix+backAndRefresh;
					}
					response.Write("document.location='"+jsString(checkUrl(backAndRefresh))+"';");
				}

				response.Write("</script>");


			}catch( Exception ex ){
				string errorPage=request["inputExceptionPage"];
				if( errorPage==null ||  errorPage.Trim().Length==0 ){
					throw new HttpException(ex.Message,ex);
				}else{
					if( !errorPage.StartsWith("/") )errorPage = "/" + errorPage;
					httpContext.Items.Add("exception", ex);
					try{
						httpContext.Server.Transfer(errorPage);
					}catch( Exception ex1){
						throw new HttpException(ex1.Message,ex1);}

				}
			}finally{
			}
		}

		/// <summary>
		/// Text before the first colon with no '/', '?' or '#' is treated as a scheme and must be
		/// http or https. URLs without such a scheme pass unchanged.
		/// </summary>
		private static string checkUrl( string url ){
			int colon = url.IndexOf(':');
			if( colon>=0 ){
				string scheme = url.Substring(0, colon);
				if( scheme.IndexOfAny(new char[]{'/','?','#'})<0 ){
					scheme = scheme.Trim().ToLower();
					if( scheme!=Uri.UriSchemeHttp && scheme!=Uri.UriSchemeHttps ){
						throw new ArgumentException(url);
					}
				}
			}
			return url;
		}

		private static string jsString( string s ){
			System.Text.StringBuilder sb = new System.Text.StringBuilder(s.Length);
			foreach( char ch in s ){
				if( ch=='\\' || ch=='\'' || ch=='"' || ch=='<' || ch=='>' || ch=='&' || ch<0x20 || ch=='\u2028' || ch=='\u2029' ){
					sb.AppendFormat("\\u{0:x4}", (int)ch);
				}else{
					sb.Append(ch);
				}
			}
			return sb.ToString();
		}
	}
}
