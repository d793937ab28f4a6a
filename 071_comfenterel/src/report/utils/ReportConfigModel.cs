/*
 * Holds the report engine's settings as plain strings, plus a table of database configurations
 * keyed by name. The string settings are simple get/set pairs with no parsing or checks. Each
 * static key constant has the same text as the matching backing field's name. Database configs
 * come in through addDataBaseConfg, which keeps the first config for each name. They are read back
 * with listDbConfigKeys or getDataBaseConfig, or the whole table can be swapped through
 * DataBaseConfigs.
 */
namespace com.fenterel.report.utils
{
	using System;
	using System.Collections;
	
	public class ReportConfigModel
	{
		public System.String ReportFileHome
		{
			get
			{
				return reportFileHome;
			}
			
			set
			{
				reportFileHome = value;
			}
			
		}
		public System.String License
		{
			get
			{
				return license;
			}
			
			set
			{
				license = value;
			}
			
		}
		public System.String CachedReportTimeout
		{
			get
			{
				return cachedReportTimeout;
			}
			
			set
			{
				cachedReportTimeout = value;
			}
			
		}
		public System.String AppUrlPrefix
		{
			get
			{
				return appUrlPrefix;
			}
			
			set
			{
				appUrlPrefix = value;
			}
			
		}
		public System.String MaxWaitForReport
		{
			get
			{
				return maxWaitForReport;
			}
			
			set
			{
				maxWaitForReport = value;
			}
			
		}
		public System.String MaxConcurrentForReport
		{
			get
			{
				return maxConcurrentForReport;
			}
			
			set
			{
				maxConcurrentForReport = value;
			}
			
		}
		public System.String MaxWaitForBigReport
		{
			get
			{
				return maxWaitForBigReport;
			}
			
			set
			{
				maxWaitForBigReport = value;
			}
			
		}
		public System.String MaxConcurrentForBigReport
		{
			get
			{
				return maxConcurrentForBigReport;
			}
			
			set
			{
				maxConcurrentForBigReport = value;
			}
			
		}
		/// <summary>
		/// The property is named CacheToDiskOnly, but its field and key constant are spelled
		/// cachedToDiskOnly.
		/// </summary>
		public System.String CacheToDiskOnly
		{
			get
			{
				return cachedToDiskOnly;
			}
			
			set
			{
				cachedToDiskOnly = value;
			}
			
		}
		public System.String CachedIDPrefix
		{
			get
			{
				return cachedIdPrefix;
			}
			
			set
			{
				cachedIdPrefix = value;
			}
			
		}
		public System.String CachedReportDir
		{
			get
			{
				return cachedReportDir;
			}
			
			set
			{
				cachedReportDir = value;
			}
			
		}
		public System.String CachedParamsTimeout
		{
			get
			{
				return cachedParamsTimeout;
			}
			
			set
			{
				cachedParamsTimeout = value;
			}
			
		}
		/// <summary>
		/// Each constant's value matches the name of its private field; for example, CACHEDIDPREFIX
		/// holds "cachedIdPrefix", the name of the cachedIdPrefix field.
		/// </summary>
		public static System.String REPORTFILEHOME = "reportFileHome";
		public static System.String LICENSE = "license";
		public static System.String CACHEDPARAMSTIMEOUT = "cachedParamsTimeout";
		public static System.String CACHEDREPORTDIR = "cachedReportDir";
		public static System.String CACHEDREPORTTIMEOUT = "cachedReportTimeout";
		public static System.String MAXCONCURRENTFORBIGREPORT = "maxConcurrentForBigReport";
		public static System.String APPURLPREFIX = "appUrlPrefix";
		public static System.String CACHEDIDPREFIX = "cachedIdPrefix";
		public static System.String CACHEDTODISKONLY = "cachedToDiskOnly";
		public static System.String MAXWAITFORBIGREPORT = "maxWaitForBigReport";
		public static System.String MAXCONCURRENTFORREPORT = "maxConcurrentForReport";
		public static System.String MAXWAITFORREPORT = "maxWaitForReport";
		
		/// <summary> 报表文件主目录 </summary>
		private System.String reportFileHome = "c:/";
		
		/// <summary> license文件路径 </summary>
		private System.String license;
		
		/// <summary> 报表参数缓存时间 </summary>
		private System.String cachedParamsTimeout;
		
		/// <summary> 报表缓存目录 </summary>
		private System.String cachedReportDir;
		
		/// <summary> 报表缓存时间 </summary>
		private System.String cachedReportTimeout;
		
		private System.String maxConcurrentForBigReport;
		
		private System.String appUrlPrefix;
		
		private System.String cachedIdPrefix;
		
		private System.String cachedToDiskOnly;
		
		private System.String maxWaitForBigReport;
		
		private System.String maxConcurrentForReport;
		
		private System.String maxWaitForReport;
		
		/// <summary>
		/// Maps a config name to its DataBaseConfig. The Hashtable is untyped, so getDataBaseConfig
		/// has to cast each value it reads.
		/// </summary>
		System.Collections.Hashtable dbConfigs = new System.Collections.Hashtable();
		
		public ReportConfigModel()
		{}
		
		/// <summary>
		/// The setter replaces the whole table, so entries added earlier through addDataBaseConfg
		/// can no longer be reached from this model.
		/// </summary>
		public System.Collections.Hashtable DataBaseConfigs
		{
			get
			{
				return this.dbConfigs;
			}
			
			set
			{
				this.dbConfigs = value;
			}
			
		}
		
		public void  addDataBaseConfg(DataBaseConfig dbc)
		{
			if (dbc == null)
				return ;
			System.String name = dbc.Name;
			// Null and whitespace-only names are dropped without notice. The name is used as the
			// key without trimming, so " db" and "db" are two different keys.
			if (name == null || "".Equals(name.Trim()))
				return ;
			
			// For duplicate names the first config wins: a second config named "db" is ignored
			// rather than replacing the first. The check also stops Hashtable.Add from throwing on
			// an existing key.
			if (!this.dbConfigs.ContainsKey(name))
			{
				this.dbConfigs.Add(name, dbc);
			}
		}
		
		/// <summary>
		/// The array is sized from Count and filled in Hashtable enumeration order, which is
		/// neither sorted nor insertion order. An empty table yields an empty array.
		/// </summary>
		public System.String[] listDbConfigKeys()
		{
			System.String[] names = new System.String[dbConfigs.Count];
			System.Collections.IEnumerator e = dbConfigs.Keys.GetEnumerator();
			int i = 0;
			while (e.MoveNext())
			{
				names[i] = e.Current.ToString();
				i++;
			}
			
			return names;
		}
		
		/// <summary>
		/// For an unknown name the Hashtable indexer returns null. A null name makes the indexer
		/// throw ArgumentNullException.
		/// </summary>
		public DataBaseConfig getDataBaseConfig(System.String name)
		{
			return (DataBaseConfig) dbConfigs[name];
		}
	}
}
