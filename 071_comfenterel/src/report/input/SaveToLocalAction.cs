/*
 * Declares a static entry point that receives the current request's HttpContext; the body as shown
 * takes no action before returning.
 */
using System.Data.OleDb;
using System.Web;
using com.fenterel.bases.util;
using com.fenterel.report.cellset;
using com.fenterel.report.engine;
using com.fenterel.report.usermodel;
using com.fenterel.report.view;


using com.fenterel.report.utils;

namespace com.fenterel.report.input
{
	public class SaveToLocalAction
	{		
		public static void  execute(HttpContext httpContext)
		{
			
		}
	}
}
