/*
 * Doubles single quotes for quoted SQL or HQL literals; null stays null.
 */
using System;
namespace SolraDex.GBXXGL.Data 
{
	internal static class SqlLiteral
	{
		//
		// 转义字符串常量中的单引号
		//
		public static string Escape(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}
	}
}
