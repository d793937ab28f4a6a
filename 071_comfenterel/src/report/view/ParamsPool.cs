/*
 * Process-wide store of parameter tables keyed by id, with a last-access time per key. Every
 * operation locks on the ParamsPool type, so the two tables change together. createParamsId hands
 * out ids that cycle through 100001 to 999999 and then wrap.
 */
using System;
using System.Collections;

using com.fenterel.report.cellset;
using com.fenterel.report.dataset;
namespace com.fenterel.report.view
{
	/// <summary>
	/// Summary description for ParamsPool.
	/// </summary>
	public class ParamsPool
	{
		public static Hashtable paramsHash = new Hashtable();
		public static Hashtable paramsAccessTime = new Hashtable();
		public static int timeOut=120;
		private ParamsPool() 
		{
		}
		public static void put(string key,Hashtable param) 
		{
			lock(typeof(ParamsPool))
			{
				paramsHash[key] = param;
				paramsAccessTime[key] = System.DateTime.Now;
			}
		}
		public static Hashtable getParams(string key) 
		{
			lock(typeof(ParamsPool))
			{
				// Refreshes the access time even when the key is missing, which leaves an access
				// entry with no parameters.
				paramsAccessTime[key] = System.DateTime.Now;

				return (Hashtable)paramsHash[key];
			}
		}
		public static void remove(string key)
		{
			lock(typeof(ParamsPool))
			{
				paramsHash.Remove(key);	
				paramsAccessTime.Remove(key);	
			}
		}
		private static int sessionId=100000;
		public static string createParamsId()
		{
			lock(typeof(ParamsPool))
			{
				sessionId++;
				// Example: 999999 increments to 1000000 and resets, so the next id returned is
				// "100000".
				if(sessionId>999999)
				{
					sessionId=100000;
				}

				return Convert.ToString(sessionId);
			}
		}
	}
}
