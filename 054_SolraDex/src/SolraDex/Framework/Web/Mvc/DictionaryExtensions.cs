/*
 * Helpers for building and rendering HTML attribute dictionaries. The Add overloads take lambdas
 * whose parameter name becomes the key. The converter copies an object's properties into a
 * case-sensitive dictionary, and ToHtmlAttributes renders a dictionary as encoded name="value"
 * pairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Web;

namespace SolraDex.Framework.Web.Mvc
{
	public static class DictionaryExtensions
	{
		/// <summary>
		/// 向字典中添加值.
		/// </summary>
		public static IDictionary<string, T> Add<T>( this IDictionary<string, T> dict, params Func<object, T>[] hash )
		{
			if ( dict == null || hash == null )
				return dict;

			foreach ( var func in hash )
			{
				// Example: dict.Add(id => "label1") adds the key "id" with the value "label1". The
				// lambda is invoked with null, and a key that is already present makes a
				// Dictionary throw.
				dict.Add( func.Method.GetParameters()[0].Name, func.Invoke( null ) );
			}

			return dict;
		}

		/// <summary>
		/// 向字典中添加值.
		/// </summary>
		public static IDictionary Add( this IDictionary dict, params Func<object, object>[] hash )
		{
			if ( dict == null || hash == null )
				return dict;

			foreach ( var func in hash )
			{
				dict.Add( func.Method.GetParameters()[0].Name, func.Invoke( null ) );
			}

			return dict;
		}

		/// <summary>
		/// Anonymous对象(匿名对象)转换为大小写敏感的字典
		/// </summary>
		public static Dictionary<string, object> AnonymousObjectToCaseSensitiveDictionary( object objectToConvert )
		{
			// Ordinal comparison keeps "Id" and "id" as distinct keys; a null object yields an
			// empty dictionary.
			Dictionary<string, object> dictionary = new Dictionary<string, object>( StringComparer.Ordinal );
			if ( objectToConvert != null )
			{
				foreach ( PropertyDescriptor descriptor in TypeDescriptor.GetProperties( objectToConvert ) )
				{
					dictionary[descriptor.Name] = descriptor.GetValue( objectToConvert );
				}
			}
			return dictionary;
		}

		/// <summary>
		/// HTMl属性字典转换为HTML字符串，HTML编码.
		/// </summary>
		public static string ToHtmlAttributes( IDictionary<string, object> attributes )
		{
			if ( attributes == null || attributes.Count == 0 )
				return string.Empty;

			// Values pass through HtmlAttributeEncode, so a double quote becomes &quot;, and a
			// null value prints as empty, e.g. title="".
			var attributeList = from pair in attributes
				let value = pair.Value == null ? null : HttpUtility.HtmlAttributeEncode( pair.Value.ToString() )
				select new { pair, value } into a
				select string.Format( "{0}=\"{1}\"", a.pair.Key, a.value );

			return string.Join( " ", attributeList.ToArray() );
		}
	}
}
