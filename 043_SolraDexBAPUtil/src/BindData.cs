using System;
using System.Collections;
using System.Text;

namespace SolraDex.BAP.Util
{
	/// <summary>
	/// BindData 绑定单据 的数据定义
	/// </summary>
	public class BindData
	{
		private ArrayList items = new ArrayList();
		private Hashtable itemMap = new Hashtable();
		private Hashtable dataSource = new Hashtable();
		private string filename;

		/// <summary>
		/// 向BindData注入一个BindItem
		/// </summary>
		/// <param name="item"></param>
		public void AddItem(BindItem item)
		{
			items.Add(item);
			// Every item is kept in the list, but the map keeps only the first item for each Id.
			if (itemMap[item.Id] == null)
				itemMap.Add(item.Id, item);
		}
		/// <summary>
		/// 绑定的记录项
		/// </summary>
		public ArrayList Items
		{
			get
			{
				return items;
			}
		}
		/// <summary>
		/// 数据源 datasource[filename] 传回包含变量名的 filename
		/// </summary>
		public Hashtable DataSource
		{
			get
			{
				return dataSource;
			}
		}

		/// <summary>
		/// 把 DATASOURCE 写回文件
		/// </summary>
		/// <param name="filename">文件名</param>
		public void Save(string filename)
		{
			FileUtil.WriteFile(filename, GetDataSourceString(), true);
		}
		/// <summary>
		/// 把 DATASOURCE 写回文件
		/// </summary>
		public void Save()
		{
			// Uses the Filename property, which has to be set first.
			FileUtil.WriteFile(filename, GetDataSourceString(), true);
		}

		/// <summary>
		/// 带绑定文件名
		/// </summary>
		public string Filename
		{
			get { return filename; }
			set { filename = value; }
		}
		/// <summary>
		/// 取得存储的字符串
		/// </summary>
		/// <returns></returns>
		public string GetDataSourceString()
		{
			StringBuilder sb = new StringBuilder();
			foreach (string k in dataSource.Keys)
			{
				// Each entry is written as two lines: "DATASOURCE=name;" and then
				// "name.sql=value;". LoadFromString reads this same layout back.
				sb.Append(string.Format("{0}{1}{2}\r\n", begin, k, end));
				sb.Append(string.Format("{1}{2}{0}{3}\r\n", dataSource[k], k, asql, end));
			}
			return sb.ToString();
		}
		/// <summary>
		/// 从文件名 datasource 外部转性
		/// </summary>
		/// <param name="filename">文件名</param>
		public void Load(string filename)
		{
			string c = FileUtil.GetFile(filename);
			LoadFromString(c);
		}
		/// <summary>
		/// 从 filename 外部转性
		/// </summary>
		public void Load()
		{
			Load(filename);
		}
		/// <summary>
		/// 从字符串 datasource
		/// </summary>
		/// <param name="data">数据来源串</param>
		public void LoadFromString(string data)
		{
			dataSource.Clear();
			//使用一个词法解析
			int i = data.IndexOf(begin);
			while (i >= 0 && i < data.Length)
			{
				int j = data.IndexOf(end, i);
				if (j > 0)
				{
					string varName = data.Substring(i + begin.Length, j - i - begin.Length);
					// Searches for "name.sql=" after this header, and accepts it only
					// when it comes after this header. Values containing ";" are cut off there.
					int k = data.IndexOf(varName + asql, j);
					int l = k >= 0 ? data.IndexOf(end, k) : -1;
					if (k > j && l > k)
					{
						string val = data.Substring(k + (varName + asql).Length, l - k - (varName + asql).Length);
						// Add throws if the same name appears twice.
						dataSource.Add(varName, val);
					}
				}
				else
				{
					//没有配对的方式
					return;
				}
				//从 i 之后继续找
				i = data.IndexOf(begin, i + 3);
			}
		}

		string begin = "DATASOURCE=";
		string end = ";";
		string asql = ".sql=";
	}
}
