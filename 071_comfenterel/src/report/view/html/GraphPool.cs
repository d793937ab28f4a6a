/*
 * Keeps graph images as sbyte arrays in one process-wide table keyed by string, and hands out
 * six-digit ids.
 */
using System;

namespace com.fenterel.report.view.html
{
	public class GraphPool
	{
		
		private GraphPool()
		{
		}
		
		/// <summary>
		/// The synchronized wrapper lets several request threads store and remove graphs at once.
		/// </summary>
		private static System.Collections.Hashtable graphs = System.Collections.Hashtable.Synchronized(new System.Collections.Hashtable());
		
		public static sbyte[] get_Renamed(System.String key)
		{
            // A missing key gives null.
            return (sbyte[])graphs[key];
		}
		
		public static void  put(System.String key, sbyte[] b)
		{
			graphs[key] = b;
		}
		
		public static void  remove(System.String key)
		{
			graphs.Remove(key);
		}
		
		private static int sessionId = 100000;
		public static System.String createParamsId()
		{
			// The lock serialises the counter. Ids run from 100001 to 999999, then the counter
			// resets and the next call returns "100000".
			lock(typeof(GraphPool))
			{
				sessionId++;
				if (sessionId>999999)
					sessionId = 100000;
				return Convert.ToString(sessionId);
			}
		}
	}
}
