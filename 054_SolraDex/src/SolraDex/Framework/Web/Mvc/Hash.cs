using System;
using System.Collections.Generic;
using System.Dynamic;

namespace SolraDex.Framework.Web.Mvc
{
	/// <summary>
	/// HTML 属性的字典.
	/// </summary>
	public class Hash<TValue> : Dictionary<string, TValue>
	{
		/// <summary>
		/// 使用特定的hash codes创建HTML属性字典.
		/// <example>var attributes = new Hash<object>( id => "label1", @class => "red", data_someinfo => "someinfo" );</example>
		/// </summary>
		/// <param name="hash"></param>
		public Hash( params Func<object, TValue>[] hash )
			: base( hash == null ? 0 : hash.Length, StringComparer.OrdinalIgnoreCase )
		{
			if ( null != hash )
			{
				foreach ( var func in hash )
				{
					Add( func.Method.GetParameters()[0].Name, func.Invoke( null ) );
				}
			}
		}

		/// <summary>
		/// 返回一个空的、不区分大小写的字典.
		/// </summary>
		public static Dictionary<string, TValue> Empty
		{
			get
			{
				return new Dictionary<string, TValue>( 0, StringComparer.OrdinalIgnoreCase );
			}
		}
	}

	/// <summary>
	/// HTML 属性的字典.
	/// </summary>
	public class Hash : Hash<object>
	{
		public Hash( params Func<object, object>[] hash )
			: base( hash )
		{
		}
	}
}
