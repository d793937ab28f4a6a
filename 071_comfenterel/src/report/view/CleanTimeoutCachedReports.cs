/*
 * Background sweep of CachedReportPool. Every five minutes it collects the keys that have no
 * access time, or whose last access is older than timeOut minutes, and removes them. Keys are
 * gathered first and removed afterwards, so the key collection is not changed while it is being
 * enumerated. The loop stops once shutDown is set.
 */
using System;
using System.Collections;

namespace com.fenterel.report.view
{
	/// <summary>
	/// Summary description for CleanTimeoutCachedReports.
	/// </summary>
	public class CleanTimeoutCachedReports 
	{
		public static bool shutDown = false;
		public CleanTimeoutCachedReports()
		{
		}
		public void Run()
		{
			while(!shutDown)
			{
				try
				{
					System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(5 * 60 * 1000));
				}
				catch(Exception){}

				ArrayList al= new ArrayList();
				IEnumerator ite = CachedReportPool.reports.Keys.GetEnumerator();
				while(ite.MoveNext())
				{
					String key = (String)ite.Current;
					Object obj = CachedReportPool.accessTime[key];
					if(obj==null)
					{
						al.Add(key);	
					}
					else
					{
						DateTime dt = (DateTime)obj;
						// Elapsed milliseconds since last access. Example: a timeOut of 30 expires
						// entries idle for more than 1,800,000 ms.
						long l = (DateTime.Now.Ticks-dt.Ticks) / TimeSpan.TicksPerMillisecond;
						if(l>CachedReportPool.timeOut*60*1000)
						{
							al.Add(key);	
						}
					}
				}

				int len = al.Count;
				for(int j=0; j<len; j++)
				{
					String key = (String)al[j];
					CachedReportPool.remove(key);
				}
			}
		}
	}
}
