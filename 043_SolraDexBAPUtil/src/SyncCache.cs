using System;
using System.Collections.Specialized;

namespace SolraDex.BAP.Util
{
	/// <summary>
	/// A thread safe cache,support values can be expired when using.
	/// </summary>
	public class SyncCache
	{
		//maintaince cache item.
		private System.Collections.Specialized.HybridDictionary  cacheStorage = new System.Collections.Specialized.HybridDictionary();
		//default one year.
		System.TimeSpan defaultTimeExpired = new System.TimeSpan(365,0,0,0);

		/// <summary>
		/// There is one shared cache per AppDomain, and it is reached only through GetInstance.
		/// </summary>
		private static SyncCache localInstance=new SyncCache();

		private SyncCache()
		{}
		/// <summary>
		/// get SyncCache instance
		/// </summary>
		/// <returns></returns>
		public static SyncCache GetInstance()
		{
			return localInstance;
		}

		/// <summary>
		/// delete target cache value.
		/// </summary>
		/// <param name="key"></param>
		public void Remove(string key)
		{
			// Locks on the instance. GetData calls Remove while holding this lock, which works
			// because Monitor is re-entrant.
			lock(this)
			{
				try
				{
					cacheStorage.Remove(key);
				}
				catch(Exception e)
				{
					throw e;
				}
			}
		}

		/// <summary>
		/// add a cache item,new cache item will override the original one.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="data"></param>
		/// <param name="tsExpired"></param>
		public void Add(string key,object data,System.TimeSpan tsExpired)
		{
			lock(this)
			{
				cacheStorage[key]=new CacheItem(data,tsExpired);
			}
		}
		/// <summary>
		/// add a cache item,new cache item will override the original one.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="data"></param>
		public void Add(string key,object data)
		{
			lock(this)
			{
				// Uses the default that is current at insert time, so later changes to
				// DefaultTimeExpired do not affect existing items.
				cacheStorage[key]=new CacheItem(data,defaultTimeExpired);
			}
		}
        //Timespan default value 365 days. So set DefaultTimeExpired property
		public System.TimeSpan DefaultTimeExpired
		{
			get
			{
				return defaultTimeExpired;
			}
			set
			{
				defaultTimeExpired=value;
			}
		}
		/// <summary>
		/// clean all cache items.
		/// </summary>
		public void Flush()
		{
			lock(this)
			{
				cacheStorage.Clear();
			}
		}
		/// <summary>
		/// get cache value by key
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public object GetData(string key)
		{
			lock(this)
			{
				try
				{
					object objRet = null;
					CacheItem item =(CacheItem) cacheStorage[key];
					if(item!=null)
					{
						// Expired items are removed only when they are read, so they stay in
						// storage until a GetData call.
						if(item.HasExpired())
							this.Remove(key);
						else objRet= item.Value;
					}
					return objRet;
				}
				catch(Exception e)
				{
					throw e;
				}

			}
		}

		/// <summary>
		/// check if contains the key.
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public bool Contains(string key)
		{
			// Runs without the lock and ignores expiry, so it can be true for a key that GetData
			// returns as null.
			return cacheStorage.Contains(key);
		}

		/// <summary>
		/// get all cache array of dictionary entry.
		/// </summary>
		/// <returns></returns>
		public System.Collections.DictionaryEntry [] CacheArray()
		{
			// Runs without the lock. An Add between Count and CopyTo can make the array too small
			// and throw.
			System.Collections.DictionaryEntry [] cacheArray =new System.Collections.DictionaryEntry[cacheStorage.Count];
			cacheStorage.CopyTo(cacheArray,0);
			return cacheArray;
		}
	}
}
