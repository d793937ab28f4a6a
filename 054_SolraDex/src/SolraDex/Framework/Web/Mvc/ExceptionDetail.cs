/*
 * Copies an exception's message, stack trace, help link and type name into a plain object,
 * recursing through the inner-exception chain.
 */
using System;
using System.ComponentModel.DataAnnotations;
using String = System.String;

namespace SolraDex.Framework.Web.Mvc
{
	/// <summary>
	/// 封装详细错误信息对象
	/// </summary>
	public class ExceptionDetail
	{
		public ExceptionDetail( Exception exception, string errorMessage = null )
		{
			HelpLink = exception.HelpLink;
			// A non-empty errorMessage replaces only the outermost message; inner details always
			// keep their own.
			Message = String.IsNullOrEmpty( errorMessage ) ? exception.Message : errorMessage;
			StackTrace = exception.StackTrace;
			ExceptionType = exception.GetType().ToString();

			if ( exception.InnerException != null )
			{
				InnerException = new ExceptionDetail( exception.InnerException );
			}
		}

		public string HelpLink { get; set; }

		public ExceptionDetail InnerException { get; set; }

		public string Message { get; set; }

		public string StackTrace { get; set; }

		public string ExceptionType { get; set; }
	}
}
