/*
 * Loads an assembly into whichever application domain this object lives in and calls a named
 * public method there. Because it derives from MarshalByRefObject, a caller in another domain
 * holds a proxy and every call runs in the owning domain. LoadAssembly must come first. Until then
 * both Invoke overloads return a boxed false, as they also do when the type or method is not
 * found.
 */
using System;
using System.Reflection;

namespace  SolraDex.Framework.Reflection 
{
	/// <summary>
	/// 在独立应用域中加载程序集并调用其方法的代理对象。
	/// </summary>
	public class ProxyObject:MarshalByRefObject
	{
		/// <summary>
		/// Set only by LoadAssembly; the null check in Invoke depends on it starting as null.
		/// </summary>
		private Assembly assembly = null;

		public ProxyObject()
		{
		}

		/// <summary>
		/// 加载程序集至本应用域
		/// </summary>
		/// <param name="assemblyFile">程序集文件名(全路径)</param>
		public void LoadAssembly(string assemblyFile)
		{
			assembly = Assembly.LoadFrom(assemblyFile);
		}

		/// <summary>
		/// 调用类方法
		/// </summary>
		/// <param name="fullClassName">类全名(含命名空间)</param>
		/// <param name="methodName">方法名称</param>
		/// <param name="args">参数序列</param>
        public object Invoke(string fullClassName, string methodName, params object[] args)
		{ 
			// Lookup failures return boolean false instead of throwing, which is the same value a
			// target method returning false would produce.
			if (assembly==null)
                return false;
			Type t = assembly.GetType(fullClassName);
			if (t==null) 
                return false;

			// GetMethod by name alone throws AmbiguousMatchException when the name is overloaded;
			// the overload taking parameter types picks one explicitly.
			MethodInfo mi = t.GetMethod(methodName);
            if (mi == null) 
                return false;
			// Instance methods get a new object from the public parameterless constructor on every
			// call, so no state carries between calls.
			object obj = mi.IsStatic ? null : Activator.CreateInstance(t);
			return mi.Invoke(obj, args);
        }

        /// <summary>
        /// 调用类方法
        /// </summary>
        /// <param name="fullClassName">类全名(含命名空间)</param>
        /// <param name="methodName">方法名称</param>
        /// <param name="types">参数类型</param>
        /// <param name="args">参数序列</param>
        public object Invoke(string fullClassName, string methodName,Type[] types ,params object[] args)
        {
            if (assembly == null)
                return false;
            Type t = assembly.GetType(fullClassName);
            if (t == null)
                return false;

            MethodInfo mi = t.GetMethod(methodName,types);
            if (mi == null)
                return false;
            object obj = mi.IsStatic ? null : Activator.CreateInstance(t);
            return mi.Invoke(obj, args);
        }
    }
}
