/*
 * Static web helpers: they place a relative path under the application root, build the site's URL
 * prefix, and check the user agent for Internet Explorer.
 */
using System;
using System.Configuration;
using System.Web;
using Microsoft.Office.Interop.Excel;
using Font = System.Drawing.Font;
using Image = System.Drawing.Image;
using Rectangle = System.Drawing.Rectangle;

namespace com.fenterel.bases.util
{
	public static class AppUtils {
	  public static String getRealPath( String path){
	    // A ':' after the first character marks an absolute path, which only has its backslashes
	    // turned into slashes. Otherwise leading slashes are dropped and the path is appended to
	    // the app root.
	    if( path.IndexOf(":") > 0) return path.Replace( "\\", "/");
	    String root = HttpRuntime.AppDomainAppPath;
	    while( path.StartsWith( "/") || path.StartsWith( "\\")) path = path.Substring(1);
	    root += path;
	    root = root.Replace( "\\", "/");
	    return root;
	  }

  public static string getUrlPrefix(HttpRequest Request){
    String urlPrefix = ConfigurationManager.AppSettings[ "appUrlPrefix"];
    if( urlPrefix != null && urlPrefix.Trim().Length > 0) return urlPrefix;
    String url = Request.Url.ToString();
    String contextPath = HttpRuntime.AppDomainAppVirtualPath;
    String serverName = Request.ServerVariables[ "SERVER_NAME"];
    String serverPort = Request.ServerVariables[ "SERVER_PORT"];

    int idx = url.IndexOf( serverName);

    url = url.Substring(0,idx) + serverName + ":" + serverPort + contextPath;
    return url;
  }
  
    /**
     * 判断是否是 IE 浏览器
     * @param request
     * @return
     */
  public static bool isIE(HttpRequest request) {
    return request.Headers["user-agent"].ToLower().IndexOf("msie") >= 0;
  }

}
}
