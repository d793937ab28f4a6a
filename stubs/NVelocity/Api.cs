// Stand-in for NVelocity (the template engine, not served on NuGet), covering what the project's callers
// use: only the context members and entry points the code calls. The VTL interpreter is in Vtl.cs.
using System.Collections;
using System.IO;

namespace NVelocity.Context
{
    /// <summary>What a template reads and writes: name → value.</summary>
    public interface IContext
    {
        void Put(string key, object value);
        object Get(string key);
        bool ContainsKey(string key);
        object Remove(string key);
    }

    /// <summary>Context kept in a case-sensitive Hashtable ("Constant" and "constant" are different keys).</summary>
    public abstract class AbstractContext : IContext
    {
        internal readonly Hashtable map = new Hashtable();

        public void Put(string key, object value) { if (key != null) map[key] = value; }
        public object Get(string key) { return key == null ? null : map[key]; }
        public bool ContainsKey(string key) { return key != null && map.ContainsKey(key); }
        public object Remove(string key)
        {
            if (key == null) return null;
            object old = map[key];
            map.Remove(key);
            return old;
        }
    }
}

namespace NVelocity
{
    public class VelocityContext : NVelocity.Context.AbstractContext
    {
        /// <summary>The underlying name → value table (ViewHelper reads its Keys).</summary>
        public IDictionary Context { get { return map; } }
    }
}

namespace NVelocity.App
{
    using NVelocity.Context;

    /// <summary>The shared engine. Templates are always strings, so there is nothing to configure.</summary>
    public static class Velocity
    {
        public static void Init(string propertiesFile) { }

        public static bool Evaluate(IContext context, TextWriter writer, string logTag, string template)
        {
            NVelocity.Vtl.Evaluate(context, writer, logTag, template);
            return true;
        }
    }

    public class VelocityEngine
    {
        public void Init() { }

        public bool Evaluate(IContext context, TextWriter writer, string logTag, string template)
        {
            NVelocity.Vtl.Evaluate(context, writer, logTag, template);
            return true;
        }
    }
}

// Namespaces the code imports without using anything from them.
namespace NVelocity.Runtime { internal static class Unused { } }
namespace NVelocity.Exception { internal static class Unused { } }
namespace NVelocity.Util.Introspection { internal static class Unused { } }
namespace NVelocity.Texen { internal static class Unused { } }
