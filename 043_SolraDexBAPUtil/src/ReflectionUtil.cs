/*
 * Creates objects by class and assembly name, loading assemblies by file name from the
 * application's bin folder and keeping them in a static table. GetInstance can also keep one
 * shared instance per class and assembly in a second table. The instance methods build objects
 * through matching constructors, read a member by name, and convert between objects and JSON with
 * Json.NET.
 */
using System;
using System.Collections;
using System.Reflection;
using log4net;
using System.IO;
using Newtonsoft.Json;

namespace SolraDex.BAP.Util
{
    /// <summary>
    /// 反射工具类
    /// </summary>
    public class ReflectionUtil
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(ReflectionUtil));

        /// <summary>
        /// Static Hashtables. Writes from several request threads are synchronized by locking
        /// the table being written.
        /// </summary>
        private static Hashtable asms = new Hashtable();
        /// <summary>
        /// Holds shared instances under keys of the form "className,assembly". Only GetInstance
        /// with cnew false adds to it.
        /// </summary>
        private static Hashtable objs = new Hashtable();

        /// <summary>
        /// 清除已加载类库
        /// </summary>
        public static void Reset()
        {
            // After clearing, the next GetInstance calls Assembly.LoadFrom again and creates fresh
            // shared instances.
            asms.Clear();
            objs.Clear();
        }

        public static Object GetInstance(String className, String assembly, bool cnew)
        {
            logger.Debug("createing instance:" + className + "," + assembly);
            // A class name of the form "A.B,Lib" is split at its first comma into "A.B" and the
            // assembly "Lib", which overrides the assembly argument. A comma at index 0 is not
            // split.
            int n = className.IndexOf(",");
            if (n > 0)
            {
                String oo = className;
                className = oo.Substring(0, n);
                assembly = oo.Substring(n + 1);
            }

            Object obj = null;

            Assembly myAsm = asms[assembly] as Assembly;
            if (myAsm == null)
            {
                // The DLL is looked up as BaseDirectory + "bin/" + "\" + name + ".dll" and stored
                // under the name with backslashes removed, so the second lookup uses that key. If
                // the file is missing, nothing is stored, myAsm stays null, and the GetType call
                // below throws.
                String path = AppDomain.CurrentDomain.BaseDirectory + "bin/";
                AddAssembly(assembly, path);
                myAsm = asms[assembly.Replace("\\", "")] as Assembly;
            }

            obj = objs[className + "," + assembly];

            // With cnew false, an existing shared instance is returned. Otherwise a new one is
            // made through the parameterless constructor.
            if ((!cnew) && (obj != null))
            {
                return obj;
            }
            else
            {
                Type type = myAsm.GetType(className);
                if (type == null)
                {
                    throw new Exception("loading " + className + "," + assembly + " error gettype");
                }
                obj = Activator.CreateInstance(type);
                lock (objs)
                {
                    // Only the first instance for a key is stored. If another thread stored one
                    // first, this call still returns its own new object.
                    if ((!cnew) && objs[className + "," + assembly] == null)
                    {
                        objs.Add(className + "," + assembly, obj);
                    }
                }
                return obj;
            }
        }


        /// <summary>
        /// get a special assembly
        /// </summary>
        /// <param name="assembly"></param>
        /// <returns></returns>
        public static Assembly GetAssembly(String assembly)
        {
            // Returns only assemblies that AddAssembly has already loaded, under their
            // backslash-free names; it never loads a file.
            return asms[assembly] as Assembly;
        }
        public static void AddAssembly(String asmName, String path)
        {
            asmName = asmName.Replace("\\", "");
            // The check and the Add share one lock, because Hashtable.Add throws on a key that
            // another thread added in the meantime.
            lock (asms)
            {
            if (asms[asmName] != null)
            {
                logger.Debug("assembly " + asmName + " already loaded");
                return;
            }
            String dllpath = path + "\\" + asmName + ".dll";
            if (File.Exists(dllpath))
            {
                Assembly asm = Assembly.LoadFrom(dllpath);
                logger.Debug("loding assembly:" + dllpath);
                asms.Add(asmName, asm);
            }
            }

        }

        public static Object GetInstance(String className, String assembly)
        {
            return GetInstance(className, assembly, true);
        }

        public Object GetObject(String typeName, IList l)
        {
            return GetObject(Type.GetType(typeName), l);
        }
        public Object GetObject(Type t, IList l)
        {
            Object o;
            Object[] objects = new Object[l.Count];
            for (int i = 0; i < l.Count; i++)
            {
                objects[i] = l[i];
            }
            //调用构造函数 

            try
            {
                // Activator picks the constructor whose parameters fit the runtime types of the
                // list's elements.
                o = Activator.CreateInstance(t, objects);

            }
            catch (Exception e)
            {
                // On any failure, including a type name that Type.GetType could not resolve, the
                // exception message string is returned instead of an object.
                o = e.Message;
            }
            return o;
        }
        public Object GetValue(PropertyInfo pi, Object o)
        {
            if (o == null)
            {
                return "nothing";
            }
            // pi supplies only a name. The field or property is read from o's runtime type, and a
            // null o gives the string "nothing".
            return o.GetType().InvokeMember(pi.Name, BindingFlags.GetField | BindingFlags.GetProperty, null, o, new Object[] { });
        }
        /// <summary>
        /// model 2 json
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public string O2J(object o)
        {
            string s = JsonConvert.SerializeObject(o);
            return s;
        }
        /// <summary>
        /// json 2 model
        /// </summary>
        /// <param name="j"></param>
        /// <param name="typeName"></param>
        /// <returns></returns>
        public object J2O(string j, string typeName)
        {
            Type t = Type.GetType(typeName);
            return J2O(j, t);
        }
        public object J2O(string j, Type t)
        {
            object o = JsonConvert.DeserializeObject(j, t);

            return o;
        }

        /// <summary>
        /// 把DB取出的结果转换成javascript认识的串
        /// </summary>
        /// <param name="j">数据</param>
        /// <returns>json格式串</returns>
        public string ToJsonString(object j)
        {
            if (j == null || 
                j == DBNull.Value) 
            {
                // Both null and DBNull become an empty string, which JsonConvert.ToString writes
                // as the quoted literal "".
                j = string.Empty;
            }
            return JsonConvert.ToString(j);
        }
    }
}
