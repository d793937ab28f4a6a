using System;
using System.Collections;
using System.Threading;
using System.IO;

using com.fenterel.report.dataset;
using com.fenterel.report.cellset;

namespace com.fenterel.report.view
{
	/// <summary> file cached report obejcts in temp directory
	/// 
	/// </summary>
	public class CachedReportPool
	{
		//report objects
		internal static Hashtable reports = Hashtable.Synchronized(new Hashtable());
		//report access time
		public static Hashtable accessTime = Hashtable.Synchronized(new Hashtable());
		/// <summary>
		/// Seconds after the last put or reload before an entry counts as timed out; nothing shown
		/// here checks it.
		/// </summary>
		public static int timeOut = 120;
		
		/// <summary>
		/// Shared counter behind createKey; only changed under the type lock.
		/// </summary>
		private static int sessionId = 0;
		public static String tempDir = Path.GetTempPath();
		//all the cached report objects are cached in disk only
		//and will not be clear in a while
		//you should clear them yourself
		public static bool cachedToDiskOnly = false;
		
		public static String prefix = "A";
		
		/// <summary> cannot new a instance</summary>
		private CachedReportPool()
		{
		}
		
		/// <summary> cache report to disk</summary>
		/// <param name="report">report object</param>
		/// <returns>cached key</returns>
		public static String put(System.Object report)
		{
			String key = createKey();
			put(key, report);
			return key;
		}
		
		/// <summary>cache report to disk</summary>
		/// <param name="key">cached key</param>
		/// <param name="report">object to be cached</param>
		public static void  put(String key, System.Object report)
		{
			// Disk-only mode keeps an empty-string placeholder and no in-memory object, so
			// getReport always rereads the file.
			if (cachedToDiskOnly)
			{
				// Building the CachedReport writes the report to the file for this key; the
				// instance itself is dropped.
				new CachedReport(report, getFileName(key));
				reports[key] = "";
			}
			else
				reports[key] = new System.WeakReference(new CachedReport(report, getFileName(key)));
			// Every put refreshes the access time, including the re-put done after a reload.
			accessTime[key] = System.DateTime.Now; //remove timeout cached report objects
		}
		
		/// <summary> return an report in cache or null if not to be found</summary>
		/// <param name="key">cached key
		/// </param>
        public static object getReport(String key)
        {
            // In disk-only mode the entry is an empty string, so the cast to WeakReference is
            // skipped.
            if (!cachedToDiskOnly)
            {
                System.WeakReference swr = (System.WeakReference)reports[key];
                if (swr == null)
                {
                    // No entry means the key was never put or has been removed, so the disk is not
                    // tried.
                    return null;
                }
                // IsAlive can change before Target is read, so Target is null-checked too.
                if (swr.IsAlive)
                {
                    CachedReport o = (CachedReport)swr.Target;
                    if (o != null)
                    {
                        return o.Report;
                    }
                }
            }

            //may be released by GC
            //try to load from disk
            System.Object report = null;
            int retryTimes = 0;
            // Reload failures all come back as null, so a missing or unreadable file is retried up
            // to 100000 times before null is returned.
            while (report == null)
            {
                report = reloadReport(key);
                retryTimes++;
                if (retryTimes > 99999) break;
            }

            if (report != null)
            {
                // Re-putting after a reload also rewrites the file and hands back a fresh weak
                // reference.
                put(key, report); //re-assign
            }

            return report;
        }
		
		/// <summary>
		/// Returns null when the file is missing or any read step throws, one CellSet for a single
		/// block, or a CellSet array for several blocks.
		/// </summary>
		private static System.Object reloadReport(String key)
		{
			String file = getFileName(key);
			
			if (!System.IO.File.Exists(file))
			{
				return null;
			}
			
			StreamReader reader = null;
            System.IO.FileStream fs = null;
            try
            {
                fs = new FileStream(file, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                reader = new System.IO.StreamReader(fs);

                String s = null;
                //for sub reports
                ArrayList list = new ArrayList();
                // The file is a run of blocks, each a "<cs>" line, the cell set text, then
                // "</cs>"; reading stops at the first line that is not "<cs>".
                while ((s = reader.ReadLine()) != null && s.Equals("<cs>"))
                {
                    System.Text.StringBuilder aLine = new System.Text.StringBuilder();
                    while (true)
                    {
                        s = reader.ReadLine();
                        // A file that ends inside a block makes s null here; the exception is
                        // caught and null is returned.
                        if (s.Equals("</cs>"))
                        {
                            break;
                        }
                        aLine.Append(s + "\n");
                    }
                    StringReader sin = new StringReader(aLine.ToString());
                    CellSetReader reader1 = new CellSetReader(sin);
                    reader1.setReadingCached();
                    CellSet aCs = reader1.read();
                    list.Add(aCs);
                }

                if (list.Count == 0)
                {
                    return null;
                }
                //for report
                else if (list.Count == 1)
                {
                    return (CellSet)list[0];
                }
                else
                {
                    CellSet[] result = new CellSet[list.Count];
                    for (int i = 0; i < result.Length; i++)
                    {
                        result[i] = (CellSet)list[i];
                    }
                    return result;
                }
            }
            catch (System.Exception)
            {
                return null;
            }
            finally
            {
                try
                {
                    if (fs != null)
                    {
                        // The stream is closed before the reader that wraps it; errors from either
                        // close are swallowed.
                        fs.Close();
                    }
                }
                catch (System.Exception)
                {
                }

                try
                {
                    if (reader != null)
                    {
                        reader.Close();
                    }
                }
                catch (System.Exception)
                {
                }
            }
        }
		
		/// <summary>remove a report in cache</summary>
		/// <param name="key">cached report key
		/// </param>
		public static void  remove(String key)
		{
			// The file is deleted even if the key is not in the tables; a failed delete is
			// ignored.
			reports.Remove(key);
			accessTime.Remove(key);
			try
			{
				System.IO.File.Delete(getFileName(key));
			}
			catch (System.Exception)
			{
			}
		}
		
		/// <summary> create a cached report key
		/// 
		/// </summary>
		public static String createKey()
		{
			System.Type type;
			// Locks on the type object so keys stay unique across threads.
			System.Threading.Monitor.Enter(type = typeof(CachedReportPool));
			try
			{
				sessionId ++;
				// An int can never exceed Int32.MaxValue, so this reset never runs; the increment
				// after MaxValue wraps to a negative number.
				if (sessionId > System.Int32.MaxValue)
				{
					sessionId = 1;
				}
				// With the default prefix the keys run "A1", "A2", and so on.
				return prefix + sessionId;
			}
			finally
			{
				System.Threading.Monitor.Exit(type);
			}
		}
		
		public static String getFileName(String key)
		{
			// GetTempPath already ends in a separator, so the path holds a doubled separator.
			return tempDir + System.IO.Path.DirectorySeparatorChar + "cachedRaq_" + key + ".craq";
		}
		
		~CachedReportPool()
		{
			// The constructor is private and nothing here creates an instance, so this finalizer
			// only runs if one is made some other way.
			removeCachedFiles();
		}
		
		/// <summary> remove all cached files whose file name starts with
		/// 'cachedRaq_' followed by prefix
		/// </summary>
		internal static void  removeCachedFiles()
		{
			// Deletes only files whose names begin with "cachedRaq_" plus the current prefix, so
			// pools with other prefixes keep their files.
			String[] files = Directory.GetFiles(tempDir);
			if (files == null)
			{
				return ;
			}
			for (int i = 0; i < files.Length; i++)
			{
				String fileName = files[i];
				if (System.IO.Path.GetFileName(fileName).StartsWith("cachedRaq_" + prefix))
				{
					// A file locked by another process makes Delete throw, which stops the loop.
					System.IO.File.Delete(fileName);
				}
			}
		}
	}
}
