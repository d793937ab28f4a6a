/*
 * Creates objects and calls public methods by name through reflection, either on an assembly
 * loaded once by the instance constructors or on assemblies loaded per call by the static
 * overloads. The instance API needs a constructor that loads the assembly and a FullClassName
 * before GetInstance, Invoke or GetMethodParameterTypes are used. InvokeInAppDomain runs the call
 * inside a temporary application domain via ProxyObject, so the target assembly is unloaded with
 * that domain. GetProperties reads every public property value of an object into a dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using SolraDex.Framework;
using SolraDex.Framework.IO;

namespace SolraDex.Framework.Reflection
{
    /// <summary>
    /// 反射相关的操作类。
    /// </summary>
    public class Reflector
    {
        /// <summary>
        /// 用于生成类实例的程序集。
        /// </summary>
        private System.Reflection.Assembly assembly;
        /// <summary>
        /// 初始化 Reflector 类的新实例。
        /// </summary>
        public Reflector()
        { }
        /// <summary>
        /// 初始化 Reflector 类的新实例。
        /// </summary>
        /// <param name="assemblyName">用于生成对象的程序集名称，程序集必须在当前的调用程序（exe）的 bin 目录或者应用域目录</param>
        /// <param name="fullClassName">程序集上的命名空间+类名</param>
        public Reflector(string assemblyName, string fullClassName)
        {
            this.AssemblyName = assemblyName;
            this.FullClassName = fullClassName;

            try
            {
                // Assembly.Load takes an assembly name resolved by the runtime's probing, not a
                // file path; the static overloads use LoadFrom for paths.
                assembly = Assembly.Load(AssemblyName);
            }
            catch (Exception ax)
            {
                // Only the loader's message is kept, appended after a newline; the original
                // exception object is not attached as InnerException.
                throw new Exception("没有找到对应的程序集，请确保对应的程序集是存在的！" + Environment.NewLine + ax.Message);
            }
        }

        /// <summary>
        /// 初始化 Reflector 类的新实例。
        /// </summary>
        /// <param name="assemblyName">程序集名称</param>
        public Reflector(string assemblyName)
        {
            // This constructor leaves FullClassName unset, so it must be assigned through the
            // property before any instance member that looks up the class is used.
            this.AssemblyName = assemblyName;
            try
            {
                assembly = Assembly.Load(AssemblyName);
            }
            catch (Exception ax)
            {
                throw new Exception("没有找到对应的程序集，请确保对应的程序集是存在的！" + Environment.NewLine + ax.Message);
            }
        }

        /// <summary>
        /// 获得或设置用于生成类实例的程序集的名称。
        /// </summary>
        public string AssemblyName
        {
            get
            {
                return this.m_strAssemblyName;
            }

            set
            {
                // Changing the name after construction does not reload anything; the assembly
                // field keeps what the constructor loaded.
                this.m_strAssemblyName = value;
            }
        }

        /// <summary>
        /// 程序集的用于生成类实例的类的命名空间+类名
        /// </summary>
        public string FullClassName
        {
            get
            {
                return this.m_strFullClassName;
            }

            set
            {
                // FullClassName is read on every call, so changing it redirects later instance
                // calls to another type within the same loaded assembly.
                this.m_strFullClassName = value;
            }
        }

        /// <summary>
        /// 用于生成类实体的程序集名称。
        /// </summary>
        private string m_strAssemblyName;
        /// <summary>
        /// 程序集的用于生成类实例的类的命名空间+类名。
        /// </summary>
        private string m_strFullClassName;


        /// <summary>
        /// 获取命名空间上的类的实例
        /// </summary>
        /// <returns></returns>
        public object GetInstance()
        {
            // Uses the public parameterless constructor with a case-sensitive name match;
            // Assembly.CreateInstance returns null when the type is not found.
            object obj = assembly.CreateInstance(FullClassName);
            return obj;
        }

        /// <summary>
        /// 创建类实例
        /// </summary>
        /// <param name="args">参数对象数组</param>
        /// <returns>类实例</returns>
        public object GetInstance(params object[] args)
        {
            // The type name is matched ignoring case (the true argument), and the constructor is
            // chosen by the runtime types of args.
            object obj = assembly.CreateInstance(FullClassName, true, BindingFlags.Default, null, args, null, null);
            return obj;
        }



        /// <summary>
        /// 以指定命名空间开始的类的指定方法
        /// </summary>
        /// <param name="methodName">方法名</param>
        /// <param name="parameters">方法参数</param>
        public void Invoke(string methodName, params object[] parameters)
        {
            // Only public methods are found, and a name shared by several overloads throws
            // AmbiguousMatchException.
            Type type = assembly.GetType(FullClassName);
            MethodInfo mi = type.GetMethod(methodName);
            if (mi == null)
            {
                throw new ApplicationException("方法调用失败，请确保对象中存在对应的项！");
            }
            // A fresh instance is created for each call, and the method's return value is
            // discarded; for a static method the instance is ignored.
            mi.Invoke(assembly.CreateInstance(FullClassName), parameters);
        }

        /// <summary>
        /// 以指定命名空间开始的类的指定方法
        /// </summary>
        /// <param name="methodName">方法名</param>
        public Type[] GetMethodParameterTypes(string methodName)
        {
            // Returns parameter types in declaration order; for Foo(int, string) this gives
            // [typeof(int), typeof(string)], suitable as the types argument of the overloads that
            // select by signature.
            Type type = assembly.GetType(FullClassName);
            MethodInfo method = type.GetMethod(methodName);
            ParameterInfo[] parameters = method.GetParameters();
            Type[] parameterTypes = new Type[parameters.Length];
            for (byte i = 0; i < parameterTypes.Length; i++)
            {
                parameterTypes[i] = parameters[i].ParameterType;
            }
            return parameterTypes;
        }
        #region 静态函数

        /// <summary>
        ///  GetInstance a instance object (获取类实例)
        /// </summary>
        /// <param name="assembly">程序集</param>
        /// <param name="typeName">命名空间.类型名</param>
        /// <returns>类实例</returns>
        public static object GetInstance(Assembly assembly, string typeName)
        {
            // Static counterpart that takes an already loaded assembly; returns null when the type
            // name is not found.
            object obj = assembly.CreateInstance(typeName);
            return obj;
        }

        /// <summary>
        /// 获取类实例
        /// </summary>
        /// <param name="assembly">程序集</param>
        /// <param name="typeName">命名空间.类型名</param>
        /// <param name="args">参数列表</param>
        /// <returns>类实例</returns>
        public static object GetInstance(Assembly assembly, string typeName, params object[] args)
        {
            object obj = assembly.CreateInstance(typeName, true, BindingFlags.Default, null, args, null, null);
            return obj;
        }

        /// <summary>
        /// 获取类实例
        /// </summary>
        /// <param name="assemblyFile">程序集(全路径)</param>
        /// <param name="typeName">命名空间.类型名</param>
        /// <returns>类实例</returns>
        public static object GetInstance(string assemblyFile, string typeName)
        {
            // Each call loads from the given file path, then creates the instance with the
            // parameterless constructor.
            Assembly assembly = Assembly.LoadFrom(assemblyFile);
            object obj = assembly.CreateInstance(typeName);
            return obj;
        }

        /// <summary>
        /// 获取类实例
        /// </summary>
        /// <param name="assemblyFile">程序集(全路径)</param>
        /// <param name="typeName">命名空间.类型名</param>
        /// <param name="args">参数列表</param>
        /// <returns>类实例</returns>
        public static object GetInstance(string assemblyFile, string typeName, params object[] args)
        {
            Assembly assembly = Assembly.LoadFrom(assemblyFile);
            object obj = assembly.CreateInstance(typeName, true, BindingFlags.Default, null, args, null, null);
            return obj;
        }

        /// <summary>
        /// 以指定命名空间开始的类的指定方法
        /// </summary>
        /// <param name="obj">类实例</param>
        /// <param name="methodName">方法名称</param>
        public static Type[] GetMethodParameterTypes(object obj, string methodName)
        {
            // Uses the runtime type of obj, so public methods declared on a derived type are found
            // too.
            Type type = obj.GetType();
            MethodInfo method = type.GetMethod(methodName);
            ParameterInfo[] parameters = method.GetParameters();
            Type[] parameterTypes = new Type[parameters.Length];
            for (byte i = 0; i < parameterTypes.Length; i++)
            {
                parameterTypes[i] = parameters[i].ParameterType;
            }
            return parameterTypes;
        }

        /// <summary>
        /// 调用类的方法
        /// </summary>
        /// <param name="obj">类实例</param>
        /// <param name="methodName">方法名称</param>
        /// <param name="parameters">参数列表</param>
        /// <returns></returns>
        public static object Invoke(object obj, string methodName, params object[] parameters)
        {
            Type type = obj.GetType();
            // Lookup by name only, so an overloaded method name throws AmbiguousMatchException;
            // the overload with types avoids that.
            MethodInfo mi = type.GetMethod(methodName);
            if (mi == null)
            {
                throw new ApplicationException("方法调用失败，请确保对象中存在对应的项！");
            }
            return mi.Invoke(obj, parameters);
        }

        /// <summary>
        /// 调用类的方法
        /// </summary>
        /// <param name="obj">类实例</param>
        /// <param name="methodName">方法名称</param>
        /// <param name="types">参数类型（只支持带参数的方法）</param>
        /// <param name="parameters">参数列表</param>
        /// <returns></returns>
        public static object Invoke(object obj, string methodName, System.Type[] types, params object[] parameters)
        {
            Type type = obj.GetType();
            // types selects the overload whose parameter list matches exactly; passing
            // Type.EmptyTypes selects a parameterless method.
            MethodInfo mi = type.GetMethod(methodName, types);
            if (mi == null)
            {
                throw new ApplicationException("方法调用失败，请确保对象中存在对应的项！");
            }
            return mi.Invoke(obj, parameters);
        }

        /// <summary>
        /// 调用类的方法
        /// </summary>
        /// <param name="assemblyFile">程序集</param>
        /// <param name="typeName">命名空间.类型名</param>
        /// <param name="methodName">方法名称</param>
        /// <param name="parameters">参数列表</param>
        /// <returns></returns>
        public static object Invoke(string assemblyFile, string typeName, string methodName, params object[] parameters)
        {
            Assembly ab = Assembly.LoadFrom(assemblyFile);
            Type type = ab.GetType(typeName);
            MethodInfo mi = type.GetMethod(methodName);
            if (mi == null)
            {
                throw new ApplicationException("方法调用失败，请确保对象中存在对应的项！");
            }
            // An instance is created through GetInstance even when the method is static, in which
            // case the runtime ignores it.
            return mi.Invoke(GetInstance(ab, typeName), parameters);
        }

        /// <summary>
        /// 调用类的方法
        /// </summary>
        /// <param name="assemblyFile">程序集</param>
        /// <param name="typeName">命名空间.类型名</param>
        /// <param name="methodName">方法名称</param>
        /// <param name="types">参数类型（只支持带参数的方法）</param>
        /// <param name="parameters">参数列表</param>
        /// <returns></returns>
        public static object Invoke(string assemblyFile, string typeName, string methodName, System.Type[] types, params object[] parameters)
        {
            Assembly ab = Assembly.LoadFrom(assemblyFile);
            Type type = ab.GetType(typeName);
            MethodInfo mi = type.GetMethod(methodName, types);
            if (mi == null)
            {
                throw new ApplicationException("方法调用失败，请确保对象中存在对应的项！");
            }
            return mi.Invoke(GetInstance(ab, typeName), parameters);
        }

        /// <summary>
        /// 在应用域描述类中调用其方法
        /// </summary>
        /// <param name="assemblyFile">程序集</param>
        /// <param name="typeName">命名空间.类型名</param>
        /// <param name="methodName">方法名称</param>
        /// <param name="parameters">参数列表</param>
        /// <returns></returns>
        public static object InvokeInAppDomain(string assemblyFile, string typeName, string methodName, params object[] parameters)
        {
            // Creates a throwaway domain and instantiates ProxyObject there from the framework
            // assembly found under Path.ApplicationBase; the unwrapped result is a proxy, so
            // LoadAssembly and Invoke execute inside the new domain and the target assembly never
            // loads into this one.
            AppDomain domain = AppDomain.CreateDomain("SolraDex.Framework.Reflection.Reflector.InvokeInAppDomain");
            string dllFile = Path.Combine(Path.ApplicationBase, "SolraDex.Framework.dll");
            ProxyObject proxy = (ProxyObject)domain.CreateInstanceFromAndUnwrap(dllFile, "SolraDex.Framework.Reflection.ProxyObject");
            proxy.LoadAssembly(assemblyFile);

            // Arguments and the return value cross the domain boundary, so they must be
            // serializable or MarshalByRefObject; a serializable result arrives here as a copy.
            object o = proxy.Invoke(typeName, methodName, parameters);
            // Unloading the domain also unloads the target assembly loaded inside it; the result
            // was already marshaled into this domain before this point.
            AppDomain.Unload(domain);
            proxy = null;
            return o;
        }

        /// <summary>
        /// 在应用域描述类中调用其方法
        /// </summary>
        /// <param name="assemblyFile">程序集</param>
        /// <param name="typeName">命名空间.类型名</param>
        /// <param name="methodName">方法名称</param>
        /// <param name="types">参数类型（只支持带参数的方法）</param>
        /// <param name="parameters">参数列表</param>
        /// <returns></returns>
        public static object InvokeInAppDomain(string assemblyFile, string typeName, string methodName, System.Type[] types, params object[] parameters)
        {
            AppDomain domain = AppDomain.CreateDomain("SolraDex.Framework.Reflection.Reflector.InvokeInAppDomain");
            string dllFile = Path.Combine(Path.ApplicationBase, "SolraDex.Framework.dll");
            ProxyObject proxy = (ProxyObject)domain.CreateInstanceFromAndUnwrap(dllFile, "SolraDex.Framework.Reflection.ProxyObject");
            proxy.LoadAssembly(assemblyFile);

            object o = proxy.Invoke(typeName, methodName, types, parameters);
            AppDomain.Unload(domain);
            proxy = null;
            return o;
        }
        #endregion

        /// <summary>
        /// 将反射的对象全部属性及值添加到字典中并返回
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static Dictionary<string, object> GetProperties(object obj)
        {
            // GetProperties returns public instance and static properties; an indexed property
            // makes GetValue with a null index array throw.
            Dictionary<string, object> dicProperties = new Dictionary<string, object>();
            PropertyInfo[] properties = obj.GetType().GetProperties();


            properties.ToList().ForEach(p =>
            {
                // The name lookup returns the first property with p's name, which is p itself
                // unless two properties share a name, in which case Add throws ArgumentException
                // on the second.
                dicProperties.Add(p.Name, properties.Where(x => x.Name == p.Name).First().GetValue(obj, null));
            });

            return dicProperties;
        }

    }
}
