/*
 * Thin static wrapper over the ASP.NET application cache. Entries can be stored with no expiry,
 * with an absolute expiry time, or with a sliding window renewed on each access, and can then be
 * read back or tested for presence.
 */
using System;
using System.Web;
using System.Web.Caching;

namespace SolraDex.Framework.Util.Cache
{
    public class Store
    {
        public static void Insert(string p_strKey, object p_strValue)
        {
            HttpRuntime.Cache.Insert(p_strKey, p_strValue);
        }

        public static void Insert(string p_strKey, object p_strValue, DateTime p_dtAbsoluteTime)
        {
            HttpRuntime.Cache.Insert(p_strKey, p_strValue, null, p_dtAbsoluteTime, System.Web.Caching.Cache.NoSlidingExpiration);
        }

        public static void Insert(string p_strKey, object p_strValue, TimeSpan p_tsSlidingTime)
        {
            HttpRuntime.Cache.Insert(p_strKey, p_strValue, null, System.Web.Caching.Cache.NoAbsoluteExpiration, p_tsSlidingTime);
        }

        public static object Get(string p_strKey)
        {
            return HttpRuntime.Cache.Get(p_strKey);
        }

        public static bool Exists(string p_strKey)
        {
            // True only when a non-null entry is stored under the key; an expired or removed key
            // reads as null.
            return !(Get(p_strKey) == null);
        }
    }
}
