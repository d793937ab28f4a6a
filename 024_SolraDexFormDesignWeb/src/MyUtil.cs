/*
 * Creates an instance from a type name via its parameterless constructor, for NVelocity templates.
 */
using System;

namespace SolraDex.FormDesign.Web
{
	/// <summary>
	/// 使得NVelocity能调用到（其中构造函数中的参数不起作用）
	/// </summary>
	public class MyUtil
	{		
		public static object GetType(string typeName)
		{
			Type t = Type.GetType(typeName);
			object ret = Activator.CreateInstance(t);
			return ret;
		}
	}
}
