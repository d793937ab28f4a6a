/*
 * Keeps an ordered list of string items and can build it from a list, a set, an array or a
 * delimited string. Text input is split by ArgumentTokenizer, and each token has its escapes
 * removed before it goes to addSection. addSection drops strings that Tools.isValidString rejects
 * and, unless allowSame is set, duplicates. Items from a list, set or array go straight into the
 * list, with no validity or duplicate check. toSectionString joins the items with ',' after
 * escaping and quoting each one, while ToString and toString(delim) join them unchanged. The list
 * is created through ArrayList.Synchronized.
 */
using System;
using Escape = com.fenterel.bases.util.Escape;
using ArgumentTokenizer = com.fenterel.bases.util.ArgumentTokenizer;

namespace com.fenterel.bases.tool
{
	
	/// <summary> 顺序的选条件集合
	/// 
	/// 可由带分隔符的字符串构造
	/// </summary>
	public class Section
	{
		/// <summary>
		/// Position commands for the posCMD argument of rePositionSection.
		/// </summary>
		public const short POS_UP = 1;
		public const short POS_DOWN = 2;
		public const short POS_TOP = 3;
		public const short POS_BOTTOM = 4;
		public virtual bool AllowSameSection
		{
			get
			{
				return allowSame;
			}
		}
		
		// 顺序的选条件集合
		public System.Collections.ArrayList sections = System.Collections.ArrayList.Synchronized(new System.Collections.ArrayList(10));
		
		/// <summary>
		/// Duplicates are rejected by default.
		/// </summary>
		public Section():this(false)
		{
		}
		/// <summary>
		/// Field initialisers run before the chained constructor body, which then overwrites this
		/// value.
		/// </summary>
		private bool allowSame = false;
		
		// 是否允许相同的选条件
		
		
		public Section(bool allowSameSection)
		{
			allowSame = allowSameSection;
		}
		public Section(System.Collections.ArrayList items):this(items, false)
		{
		}
		
		/// <summary>
		/// The shallow copy replaces the initial list, so later changes to the caller's list do not
		/// reach this Section.
		/// </summary>
		public Section(System.Collections.ArrayList items, bool allowSameSection):this(allowSameSection)
		{
			if (items == null)
			{
			}
			else
				sections = (System.Collections.ArrayList) items.Clone();
		}
		
		public Section(SupportClass.SetSupport items):this(items, false)
		{
		}
		public Section(SupportClass.SetSupport items, bool allowSameSection):this(allowSameSection)
		{
			if (items == null)
			{
			}
			else
			{
				// Set members are added as they are, with no duplicate or validity check.
				System.Collections.IEnumerator itr = items.GetEnumerator();
				while (itr.MoveNext())
				{
					sections.Add(itr.Current);
				}
			}
		}
		public Section(System.Object[] items):this(items, false)
		{
		}
		public Section(System.Object[] items, bool allowSameSection):this(allowSameSection)
		{
			if (items == null)
			{
			}
			else
			{
				for (int i = 0; i < items.Length; i++)
				{
					sections.Add(items[i]);
				}
			}
		}

	    public Section(System.String items):this(items, false)
	    {
	    }
	    /// <summary>
	    /// Text goes through unionSection with ',' as the delimiter, so tokens are unescaped and
	    /// filtered.
	    /// </summary>
	    public Section(System.String items, bool allowSameSection):this(allowSameSection)
	    {
	        if (items == null)
	        {
	        }
	        else
	            unionSection(items);
	    }
	    public Section(System.String items, char delim):this(items, delim, false)
	    {
	    }
	    public Section(System.String items, char delim, bool allowSameSection):this(allowSameSection)
	    {
	        if (items == null)
	        {
	        }
	        else
	            unionSection(items, delim);
	    }


        /// <summary>
        /// 默认用,作分割符
        /// </summary>
        public virtual void unionSection(System.String items)
        {
            unionSection(items, ',');
        }
	    /// <summary>
	    /// A null string is ignored. Every token passes through addSection, so the current
	    /// allowSame rule applies.
	    /// </summary>
	    public virtual void  unionSection(System.String items, char delim)
		{
			if (items == null)
			{
			}
			else
			{
				ArgumentTokenizer st = new ArgumentTokenizer(items, delim);
				while (st.hasMoreTokens())
				{
					System.String tok = com.fenterel.bases.util.Escape.removeEscAndQuote(st.nextToken());
					addSection(tok);
				}
			}
		}
		
		
		
		public virtual void  addSection(System.String item)
		{
			// Invalid strings are dropped silently. Contains uses Equals, so the duplicate test is
			// case-sensitive.
			if (!Tools.isValidString(item))
			{
			}
			else if (allowSame || !sections.Contains(item))
			{
				sections.Add(item);
			}
		}
		
		/// <summary>
		/// Always splits on ',' and does not remove escapes from the tokens, unlike unionSection.
		/// ArrayList.Remove deletes only the first equal item.
		/// </summary>
		public virtual void  removeSection(System.String items)
		{
			if (items == null)
			{
			}
			else
			{
				ArgumentTokenizer st = new ArgumentTokenizer(items, ',');
				while (st.hasMoreTokens())
				{
					sections.Remove(st.nextToken());
				}
			}
		}
		
		
		
		/// <summary>
		/// The other Section's items are re-parsed from its ToString text, then filtered by this
		/// Section's rules. A null argument throws NullReferenceException.
		/// </summary>
		public virtual void  unionSection(Section items)
		{
			unionSection(items.ToString());
		}
		
		// 不含[]，没有截断长度
		public virtual System.String toSectionString()
		{
			// Each item is written after a leading ',', and the first character is then cut off.
			// For example, items a and b build ",a,b" and return "a,b". A non-string item makes
			// the cast throw InvalidCastException.
			System.Text.StringBuilder buf = new System.Text.StringBuilder(1024);
			for (int i = 0; i < sections.Count; i++)
			{
				buf.Append(',');
				buf.Append(com.fenterel.bases.util.Escape.addEscAndQuote((System.String) sections[i]));
			}
			if (buf.Length == 0)
			{
				return "";
			}
			else
			{
				return buf.ToString(1, buf.Length - 1);
			}
		}
		
		// 用delim分隔各section，没有截断长度
		public override System.String ToString()
		{
			return toString(',');
		}
		
		/// <summary>
		/// Append(object) uses each item's own ToString, so non-string items work here. A null item
		/// adds nothing between its delimiters.
		/// </summary>
		public virtual System.String toString(char delim)
		{
			System.Text.StringBuilder buf = new System.Text.StringBuilder(1024);
			for (int i = 0; i < sections.Count; i++)
			{
				buf.Append(delim);
				buf.Append(sections[i]);
			}
			if (buf.Length == 0)
			{
				return "";
			}
			else
			{
				return buf.ToString(1, buf.Length - 1);
			}
		}
		
		/// <summary>
		/// An index outside the list gives "" instead of throwing.
		/// </summary>
		public virtual System.String getSection(int i)
		{
			if (sections.Count == 0)
			{
				return "";
			}
			else if (i < 0 || i >= sections.Count)
			{
				return "";
			}
			
			return sections[i].ToString();
		}
		
		public virtual System.String get_Renamed(int i)
		{
			return getSection(i);
		}
		
		public virtual int indexOf(System.String section)
		{
			return sections.IndexOf(section);
		}
		/// <summary>
		/// Indexes equal to or past Count are skipped, but a negative index makes the list access
		/// throw. Each chosen item is re-added through unionSection, so it is split, unescaped
		/// again and de-duplicated in the new Section.
		/// </summary>
		public virtual Section extractSubSection(int[] indexes)
		{
			Section sub = new Section();
			for (int i = 0; i < indexes.Length; i++)
			{
				if (indexes[i] < sections.Count)
				{
					sub.unionSection((System.String) sections[indexes[i]]);
				}
			}
			return sub;
		}
		
		public virtual void  replaceSection(int index, System.String newItem)
		{
		}

		public virtual int rePositionSection(int index, short posCMD)
		{
			return 1;
		}

	    public virtual bool containsSection(System.String item)
		{
			return sections.Contains(item);
		}

	    public virtual int countSection()
		{
			return sections.Count;
		}

	    public virtual int size()
		{
			return sections.Count;
		}

	    /// <summary>
	    /// Always returns 1.
	    /// </summary>
	    public virtual int clear()
		{
			sections.Clear();
			return 1;
		}

	    /// <summary>
	    /// Returns the live list, so changes made by the caller alter this Section.
	    /// </summary>
	    public virtual System.Collections.ArrayList toVector()
		{
			return sections;
		}

	    /// <summary>
	    /// Throws InvalidCastException if any item is not a string.
	    /// </summary>
	    public virtual System.String[] toStringArray()
		{
			System.Object[] objArray = sections.ToArray();
			System.String[] arr = new System.String[objArray.Length];
			for (int i = 0; i < objArray.Length; i++)
			{
				arr[i] = (System.String) objArray[i];
			}
			return arr;
		}
	}
}
