/*
 * Reads text and images from the report's embedded resource set; readJs writes the text resource
 * named by the request's "file" parameter straight into the response.
 */
using System;
using System.Drawing.Imaging;
using System.Web;
using report;
using com.fenterel.bases.util;

namespace com.fenterel.report.resources
{
	
	public class ResReader
	{
		public virtual System.String readText(System.String resName)
		{
			// Returns the resource as a string; a resource of another type makes the cast throw.
			System.Object obj = ReportResource.ResourceManager.GetObject(resName);
			return (System.String) obj;
		}

		public virtual byte[] readImage(System.String resName, ImageFormat format)
		{
			// Converts the stored image into bytes in the requested format, as used for the
			// default picture in pagination.
			System.Object obj = ReportResource.ResourceManager.GetObject(resName);
			System.Drawing.Image img = (System.Drawing.Image) obj;
			return ImageUtils.imageToBytes(img, format);
		}

		/// <summary>
		/// 直接输出js
		/// </summary>
		/// <param name="httpContext"></param>
		public static void readJs(HttpContext httpContext)
		{
			String resName = httpContext.Request["file"];
			httpContext.Response.Write(new ResReader().readText(resName));
		}
	}
}
