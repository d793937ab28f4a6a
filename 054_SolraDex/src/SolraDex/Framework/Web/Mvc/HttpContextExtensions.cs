/*
 * Stores, reads and clears one error message in the current request's Items collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using String = System.String;

namespace SolraDex.Framework.Web.Mvc
{
	public static class HttpContextExtensions
	{
		/// <summary>
		/// A new GUID is made once per application domain, so the key is unlikely to clash with
		/// string keys that other code puts in Items.
		/// </summary>
		public static String keyOfErrorMessage = Guid.NewGuid().ToString();

		public static void SetErrorMessage( this HttpContext context, String errorMessage )
		{
			context.Items[keyOfErrorMessage] = errorMessage;
		}

		public static String GetErrorMessage( this HttpContext context )
		{
			return context.Items[keyOfErrorMessage] as String;
		}

		public static void ClearErrorMessage( this HttpContext context )
		{
			if ( context.Items.Contains( keyOfErrorMessage ) )
			{
				context.Items.Remove( keyOfErrorMessage );
			}
		}
	}
}
