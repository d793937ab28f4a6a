/*
 * Keeps connection configuration strings in a process-wide synchronized table under numeric string
 * keys, so callers can pass a key instead of the full text.
 */
using System;
using System.Collections;
namespace com.fenterel.report.view
{
	
	
	public class ConnectionConfigPool
	{
		public static Hashtable cfgs = Hashtable.Synchronized(new Hashtable());
		
		private static int sessionId = 100000;
		
		private ConnectionConfigPool()
		{
		}
		
		/// <summary> put ConnectionConfig to ConnectionConfig pool 
		/// </summary>
		/// <param name="cfg">
		/// </param>
		/// <returns> ConnectionConfig's id
		/// </returns>
		public static System.String put(System.String cfg)
		{
			
			System.String key;
			// Holding SyncRoot makes lookup and insert one step, so concurrent callers with the
			// same text get one key. Matching ignores case.
			lock (cfgs.SyncRoot)
			{
			//match session store , if exists then return its key.
			System.Collections.IEnumerator enum_Renamed = cfgs.Keys.GetEnumerator();
			while (enum_Renamed.MoveNext())
			{
				key = (System.String) enum_Renamed.Current;
				System.String store = (System.String) cfgs[key];
				if (store.ToUpper().Equals(cfg.ToUpper()))
				{
					return key;
				}
			}
			
			//create frist session store
			key = createConfigsId();
			cfgs[key] = cfg;
			return key;
			}
		}
		
		/// <summary> get ConnectionConfig by key
		/// </summary>
		public static System.String getConnectionConfig(System.String key)
		{
			return (System.String) cfgs[key];
		}
		/// <summary> remove ConnectionConfig by key
		/// </summary>
		public static void remove(System.String key)
		{
			cfgs.Remove(key);
		}
		/// <summary> create connectionConfig Id
		/// 
		/// </summary>
		/// <returns> schema id
		/// </returns>
		public static System.String createConfigsId()
		{
			lock (typeof(ConnectionConfigPool))
			{
				// Ids run from 100001 up to 999999, then wrap to 100000 and continue upward.
				sessionId++;
				if (sessionId > 999999)
				{
					sessionId = 100000;
				}
				return System.Convert.ToString(sessionId);
			}
		}
	}
}
