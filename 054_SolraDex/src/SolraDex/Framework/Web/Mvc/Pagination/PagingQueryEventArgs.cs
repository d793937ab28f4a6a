/*
 * Carries the page number, page size, extra arguments and total item count of a paged query.
 */
using System;

namespace SolraDex.Framework.Web.Mvc.Pagination
{
	public class PagingQueryEventArgs : EventArgs
	{
		public int PageNumber
		{
			get;
			set;
		}

		public int PageSize
		{
			get;
			set;
		}

		public object AdditionalArgs
		{
			get;
			set;
		}

		public int TotalItems
		{
			get;
			set;
		}
	}
}
