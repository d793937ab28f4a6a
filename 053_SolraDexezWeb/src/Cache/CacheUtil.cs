using System.Collections;

namespace SolraDex.ezWeb.Cache
{
    public class CacheUtil
    {

        /// <summary>
        /// Static and shared by the whole application; entries are never removed.
        /// </summary>
        private static Hashtable objs = Hashtable.Synchronized(new Hashtable());

        public CacheUtil()
        { 
        
        }

        /// <summary>
        /// 推送到缓存中
        /// </summary>
        /// <param name="key"></param>
        /// <param name="val"></param>
        public static void Put(string key, object val)
        {
            // Overwrites any earlier value under the same key.
            objs[key] = val;
        }

        /// <summary>
        /// 从缓存中获取数据
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static object Get(string key)
        {
            return objs[key];
        }
    }
}
