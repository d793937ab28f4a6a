/*
 * Keeps data-set configurations in three collections: configList holds the DataSetConfig objects,
 * nameList holds each one's name at the same index, and dataSourceList keeps each non-blank
 * data-source name once. The string constructor splits semicolon-separated text into entries. put
 * adds or replaces an entry by name, ignoring case, and get_Renamed finds an entry by the same
 * rule. ToString writes the entries back with the same separator. Index i of nameList must always
 * match index i of configList, because a lookup finds the name's position and then reads the
 * config at that position.
 */
using System;
using System.Collections;

namespace com.fenterel.bases.module
{
	/// <summary>
	/// 对象结构为：
	/// DataSetConfig:name:实例 ; DataSetConfig:name:实例
	/// </summary>
	public class DataSetConfigs
	{
		/// <summary>
		/// Unnamed entries are stored as an empty string so that every position stays aligned with
		/// configList.
		/// </summary>
		private System.Collections.ArrayList nameList;
		/// <summary>
		/// A set, so a data-source name used by several data sets is kept only once.
		/// </summary>
		private SupportClass.SetSupport dataSourceList ;
		private System.Collections.ArrayList configList ;
		
		public virtual String[] DataSetNames
		{
			
			get
			{
				// Returns one name per entry in list order, including empty strings for unnamed
				// entries.
				return (String[]) SupportClass.ICollectionSupport.ToArray(nameList, new String[0]);
			}
			
		}
		
		/// <summary>
		/// 返回一个String数组,里面每一个成员为一个数据源的注册名称.
		/// 作为定义数据源的方法之一,将数据源在创建报表或打开报表的时候
		/// 使用ReportDefine.addDataSource(String name, DataSource ds),
		/// 将数据源对象注册到ReportDefine中,将名称赋值为对应的name值(String
		/// 类型),以便在取数的时候通过name值来确定选择具体哪个数据源(通过
		/// 配置相应数据集的数据源即可),而这个注册到报表中的名称,就是由此方法
		/// 得到的.
		/// @return 一个String数组,为所有在报表定义(ReportDfine)对象的数据源描述(DataSetConfigs)对象中,
		/// 所登记的数据源的注册名称.(如果一个数据源也没注册,则返回一个长度为0的数组)
		/// </summary>
		public virtual String[] DataSourceNames
		{
			
			get
			{
				return (String[]) SupportClass.ICollectionSupport.ToArray(dataSourceList, new String[0]);
			}
			
		}
		
		public virtual int dsnCount
		{
			
			get
			{
				return dsncount;
			}
			
		}
		private int dsncount = 0;

		public DataSetConfigs()
		{
			configList = new System.Collections.ArrayList();
			dataSourceList = new SupportClass.HashSetSupport();
			nameList = new System.Collections.ArrayList();
		}
		
		public DataSetConfigs(System.String cfgStr)
		{
			com.fenterel.bases.util.ArgumentTokenizer fieldTokenizer = 
				new com.fenterel.bases.util.ArgumentTokenizer(cfgStr, ';');
			int DSCount = fieldTokenizer.countTokens();
			if (cfgStr == null || cfgStr.Trim().Length == 0)
			{
				DSCount = 0;
			}
			// This counts raw tokens, including blank ones that are skipped below; null or blank
			// input sets DSCount to 0, so dsncount becomes -1. The default constructor leaves it
			// at 0.
			dsncount = DSCount - 1;
			configList = new System.Collections.ArrayList(DSCount);
			dataSourceList = new SupportClass.HashSetSupport(DSCount);
			nameList = new System.Collections.ArrayList(DSCount);
			if (cfgStr == null || cfgStr.Trim().Length == 0)
			{
				// Null or blank text still leaves all three collections allocated and empty, so
				// later put and get calls work.
				return ;
			}
			while (fieldTokenizer.hasNext())
			{
				System.String oneConfigStr = fieldTokenizer.next();
				if (oneConfigStr == null || oneConfigStr.Trim().Length == 0)
				{
					// Empty segments create no entry.
					continue;
				}
				DataSetConfig oneConfig = 
					new DataSetConfig(oneConfigStr);
				configList.Add(oneConfig);
				System.String name = oneConfig.Name;
				if (name != null && name.Trim().Length > 0)
				{
					nameList.Add(oneConfig.Name);
				}
				else
				{
					// The placeholder keeps nameList the same length as configList.
					nameList.Add("");
				}
				System.String dataSourceName = oneConfig.DataSourceName;
				if (dataSourceName != null && dataSourceName.Trim().Length
					> 0)
				{
					dataSourceList.Add(dataSourceName);
				}
			}
		}
		
		/// <summary>
		/// 清除所有的数据集对象配置
		/// </summary>
		public virtual void  clear()
		{
			configList.Clear();
			dataSourceList.Clear();
			nameList.Clear();
		}
		
		/// <summary>
		/// put报表数据集对象配置
		/// </summary>
		public virtual DataSetConfig put(System.String dsName, DataSetConfig config)
		{
			DataSetConfig res = null;
			int i = 0;
			for (; i < nameList.Count; i++)
			{
				// dsName must be non-null. Names match regardless of case, so putting "Sales"
				// replaces a config stored as "SALES"; the stored name is kept and only the config
				// slot changes.
				if (nameList[i].ToString().ToUpper().Equals(dsName.ToUpper()))
				{
					res = (DataSetConfig) configList[i];
					configList[i] = config;
					break;
				}
			}
			// i reaches Count only when no name matched; only then is the entry appended and its
			// data-source name registered.
			if (i == nameList.Count)
			{
				configList.Add(config);
				nameList.Add(dsName);
				// A null config is accepted on this path and adds no data-source name.
				System.String dataSourceName = config == null ? null : config.DataSourceName;
				if (dataSourceName != null && dataSourceName.Trim().Length > 0)
				{
					dataSourceList.Add(dataSourceName);
				}
			}
			// The previous config when a name was replaced, or null when the entry was appended.
			return res;
		}
		
		/// <summary>
		/// put数据集对象配置，name已经在config中了，不用再传参数。
		/// </summary>
		public virtual DataSetConfig put(DataSetConfig config)
		{
			// config must be non-null, because its Name is read to find the slot.
			return put(config.Name, config);
		}
		
		/// <summary>
		/// 获取数据集对象配置
		/// </summary>
		public virtual DataSetConfig get_Renamed(System.String dsName)
		{
			// Null or blank names never match, so entries stored with an empty name cannot be
			// fetched here.
			if (dsName == null || dsName.Trim().Length == 0)
			{
				return null;
			}
			// The first match in list order wins, so if the string constructor loaded duplicate
			// names, the earlier entry is returned.
			for (int i = 0; i < nameList.Count; i++)
			{
				System.Object tempObj = nameList[i];
				if (tempObj == null)
				{
					continue;
				}
				if (tempObj.ToString().ToUpper().Equals(dsName.ToUpper()))
				{
					return (DataSetConfig) configList[i];
				}
			}
			return null;
		}
		
		/// <summary>
		/// 用于输出对象的值，依序把所有被压栈的对象的字符串组合起来。
		/// </summary>
		public override System.String ToString()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder(configList.Count * 100);
			for (int i = 0; i < configList.Count; i++)
			{
				// Each entry is followed by ';', the separator the string constructor splits on.
				sb.Append(((DataSetConfig) configList[i]).ToString()).Append(";");
			}
			return sb.ToString();
		}
		
		public virtual void  setBeginEndRow(System.String dsName, System.String beginRow, System.String endRow)
		{
			DataSetConfig tmpDsc = get_Renamed(dsName);
			if (tmpDsc == null)
			{
				// An unknown or blank name leaves everything unchanged. Otherwise the returned
				// object is the one held in configList, so the new rows are stored there.
				return ;
			}
			tmpDsc.BeginRow = beginRow;
			tmpDsc.EndRow = endRow;
		}
	}
}
