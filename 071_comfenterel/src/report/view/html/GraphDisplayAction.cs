/*
 * Sends a pooled chart image to the browser as JPEG, found by the graphId parameter and removed
 * from GraphPool so it is served once. Exceptions are written to standard error.
 */
using System;
using System.Web;
	namespace com.fenterel.report.view.html
{
	
	
	using com.fenterel.report.view;
	public class GraphDisplayAction
	{
		public static void  execute(HttpContext httpContext)
		{
			try
			{
				String id = httpContext.Request["graphId"];
				sbyte[] bout = null;
				if (id != null)
				{
					bout = (sbyte[]) GraphPool.get_Renamed(id);
					GraphPool.remove(id);
				}
				httpContext.Response.ContentType = "image/jpeg";
				
				httpContext.Response.OutputStream.Write(SupportClass.ToByteArray(bout), 0, bout.Length);
				httpContext.Response.OutputStream.Flush();
			}
			catch (System.Exception exc)
			{
				SupportClass.WriteStackTrace(exc, Console.Error);
			}
		}
	}
}
