/*
 * Turns any sequence into an IPagination by wrapping it as a queryable and handing it to
 * LazyPagination together with a page number and a page size.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace SolraDex.Framework.Web.Mvc.Pagination
{
	public static class PaginationHelper
	{
		/// <summary>
		/// 转换为分页查询结果集，默认为每页20条记录.
		/// </summary>
		public static IPagination<T> AsPagination<T>( this IEnumerable<T> source, int pageNumber )
		{
			return source.AsPagination<T>( pageNumber, 20 );
		}

		/// <summary>
		/// 转换为分页查询结果集.
		/// </summary>
		public static IPagination<T> AsPagination<T>( this IEnumerable<T> source, int pageNumber, int pageSize )
		{
			// Page numbers start at 1, so zero or a negative number throws before any paging
			// object is built.
			if ( pageNumber < 1 )
			{
				throw new ArgumentOutOfRangeException( "pageNumber", "The page number should be greater than or equal to 1." );
			}

			return new LazyPagination<T>( source.AsQueryable(), pageNumber, pageSize );
		}
	}
}
