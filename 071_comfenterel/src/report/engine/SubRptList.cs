/*
 * Keeps a list of sub-report entries and opens a report definition from an entry on demand. Each
 * entry is a name, an address type and an address, held at the same index in three parallel lists.
 * Entries come either from a config string of ';'-separated items, whose ','-separated segments
 * give name, type and address, or from addRpt directly. Lookups by name find the first equal name
 * and then use the index-based accessors. ToString writes the entries back in the same
 * name=,type=,address=; layout, with each address escaped and quoted.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Net;

using ArgumentTokenizer = com.fenterel.bases.util.ArgumentTokenizer;
using Escape = com.fenterel.bases.util.Escape;
using ReportError = com.fenterel.bases.util.ReportError;
using SegmentSet = com.fenterel.bases.util.SegmentSet;
using ReportDefine = com.fenterel.report.usermodel.ReportDefine;

namespace com.fenterel.report.engine
{
	/// <summary> 子报表列表，可以在报表计算、导出、预览时用来取得子报表定义。
	/// </summary>
	public class SubRptList
	{
		public SubRptList()
		{
			rptList = new ArrayList();
			rptName = new ArrayList();
			rptType = new ArrayList();
		}
		
		
		public virtual string[] RptNames
		{
			get
			{
				// Returns the names in insertion order, duplicates included.
				return (string[]) SupportClass.ICollectionSupport.ToArray(rptName, new string[0]);
			}
			
		}
		/// <summary>
		/// The lists are used as given. They must stay the same length and aligned by index, since
		/// every accessor reads the same position from each.
		/// </summary>
		public SubRptList(System.Collections.ArrayList rptName, System.Collections.ArrayList rptType, System.Collections.ArrayList rptList)
		{
			this.rptName = rptName;
			this.rptType = rptType;
			this.rptList = rptList;
		}
		
		public SubRptList(System.String cfgStr)
		{
			ArgumentTokenizer tokenizer = new ArgumentTokenizer(cfgStr, ';');
			int cnt = tokenizer.countTokens();
			rptList = new System.Collections.ArrayList(cnt);
			rptName = new System.Collections.ArrayList(cnt);
			rptType = new System.Collections.ArrayList(cnt);
			
			while (tokenizer.hasNext())
			{
				System.String rptAdd = (System.String) tokenizer.next();
				// Blank items are skipped, so an empty segment between or after separators adds
				// nothing.
				if ((System.Object) rptAdd == null || rptAdd.Trim().Length == 0)
					continue;
				
				SegmentSet segs = new SegmentSet(rptAdd, ',');
				addRpt((System.String) segs.get_Renamed("name"), (System.String) segs.get_Renamed("type"), getRealString((String) segs.get_Renamed("address")));
			}
		}
		private static System.String getRealString(System.String str)
		{
			if ((System.Object) str != null)
			{
				str = str.Trim();
			}
			// An address is unquoted only when, after trimming, it starts with a double quote and
			// has at least two characters. Any other address is returned trimmed but otherwise
			// unchanged.
			if ((System.Object) str != null && str.Length >= 2 && str[0] == '"')
			{
				//删除引号
				str = Escape.removeEscAndQuote(str);
				str = str.Trim();
			}
			return str;
		}
		//如果存在该计算报表内部引用的报表名称，则加入到列表中。
		public virtual void  addRpt(System.String name, System.String type, System.String add)
		{
			// An entry missing any of the three values (null or whitespace only) is dropped
			// without error, which keeps the three lists the same length.
			if ((System.Object) name == null || name.Trim().Length == 0)
			{
				return ;
			}
			if ((System.Object) type == null || type.Trim().Length == 0)
			{
				return ;
			}
			if ((System.Object) add == null || add.Trim().Length == 0)
			{
				return ;
			}
			rptName.Add(name);
			rptType.Add(type);
			rptList.Add(add);
		}
		//根据报表名称，创建一个新的ReportDefine对象
		public virtual ReportDefine getReportDefine(System.String name)
		{
			int size = rptName.Count;
			int i;
			// The scan is linear and the first match wins, so a duplicate name hides later
			// entries. An unknown name yields null instead of an exception.
			for (i = 0; i < size; i++)
			{
				System.String n = (System.String) rptName[i];
				if (n.Equals(name))
					break;
			}
			if (i >= rptName.Count)
				return null;
			return getReportDefine(i);
		}
		
		public virtual ReportDefine getReportDefine(int index)
		{
			System.String add = (System.String) rptList[index];
			System.String type = (System.String) rptType[index];
			System.IO.Stream stream = null;
			
			// URL entries are read from the web response stream. RELATIVE_ADD entries are joined
			// after a backslash onto a directory prefix. Any other type, including ABSOLUTE_ADD,
			// opens the address directly as a file path.
			if (type.Equals(URL))
			{
				System.Uri url = new System.Uri(add);
				stream = System.Net.WebRequest.Create(url).GetResponse().GetResponseStream();
			}
			else if (type.Equals(RELATIVE_ADD))
			{
				System.String defDir = "";
				System.IO.FileInfo file = new System.IO.FileInfo(defDir + "\\" + add);
				stream = new System.IO.FileStream(file.FullName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			}
			else
			{
				stream = new System.IO.FileStream(add, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			}
			// ReportDefine builds the definition from the opened stream.
			return new ReportDefine(stream);
		}
		
		public virtual System.String getType(int index)
		{
			return (System.String) rptType[index];
		}
		
		public virtual System.String getAddress(int index)
		{
			return (System.String) rptList[index];
		}
		
		public virtual System.String getType(System.String name)
		{
			int size = rptName.Count;
			int i;
			for (i = 0; i < size; i++)
			{
				System.String n = (System.String) rptName[i];
				if (n.Equals(name))
					break;
			}
			if (i >= rptName.Count)
				return null;
			return getType(i);
		}
		
		public virtual System.String getAddress(System.String name)
		{
			int size = rptName.Count;
			int i;
			for (i = 0; i < size; i++)
			{
				System.String n = (System.String) rptName[i];
				if (n.Equals(name))
					break;
			}
			if (i >= rptName.Count)
				return null;
			return getAddress(i);
		}
		
		public  override System.String ToString()
		{
			System.Text.StringBuilder buf = new System.Text.StringBuilder(rptName.Count * 50);
			for (int i = 0, n = rptName.Count; i < n; i++)
			{
				buf.Append("name=").Append((System.String) rptName[i]).Append(",");
				buf.Append("type=").Append((System.String) rptType[i]).Append(",");
				buf.Append("address=").Append(Escape.addEscAndQuote((System.String) rptList[i])).Append(";");
			}
			return buf.ToString();
		}
		
		
		private System.Collections.ArrayList rptList; // 地址
		private System.Collections.ArrayList rptName; //名称
		private System.Collections.ArrayList rptType; //类型
		
		//地址类型
		public const System.String URL = "url";
		public const System.String ABSOLUTE_ADD = "\u7edd\u5bf9\u8def\u5f84";
		public const System.String RELATIVE_ADD = "\u76f8\u5bf9\u8def\u5f84";
	}
}
