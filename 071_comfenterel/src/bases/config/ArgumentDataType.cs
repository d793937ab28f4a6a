/*
 * Defines integer codes for parameter types, a table of their Chinese display names, and
 * conversions between codes, names and typed values. The private arrays types and names are
 * parallel: entry i of one matches entry i of the other, and TotalType is their length.
 * getProperData turns a text value into an int, double, string, date/time value, bool or
 * ArrayList, depending on the code. Each array code is its scalar code plus 256: 17+256=273,
 * 19+256=275 and 6+256=262.
 */
using System;

using ArgumentTokenizer = com.fenterel.bases.util.ArgumentTokenizer;

namespace com.fenterel.bases.config
{
	
	/// <summary> 在报表中，参数对话框（赋值对话框）参数的类型定义</summary>
	public class ArgumentDataType
	{
		public const int INTEGER = 17;
		public const int DOUBLE = 19;
		public const int STRING = 6;
		public const int DATE = 2;
		public const int TIME = 3;
		public const int TIMESTAMP = 4;
		public const int BOOLEAN = 5;
		public const int DEFAULT = 9;
		public const int ARR_INTEGER = 273;
		public const int ARR_DOUBLE = 275;
		public const int ARR_STRING = 262;
		public static int TotalType
		{
			get
			{
				return types.Length;
			}
		}
		/// <summary>
		/// Returns the internal array itself rather than a copy, so writes by a caller change later
		/// lookups.
		/// </summary>
		public static int[] TypeIds
		{
			get
			{
				return types;
			}
		}
		public static System.String[] TypeNames
		{
			get
			{
				return names;
			}
		}
		
		/// <summary>
		/// The order must match names index by index, because getTypeName and getTypeId pair the
		/// two arrays by position.
		/// </summary>
		private static readonly int[] types = new int[]{INTEGER, DOUBLE, STRING, DATE, TIME, TIMESTAMP, BOOLEAN, ARR_INTEGER, ARR_DOUBLE, ARR_STRING, DEFAULT};
		private static readonly System.String[] names = new System.String[]{"整数", "实数", "字符串", "日期", "时间", "日期时间", "布尔", "整数组", "实数组", "字符串组", "默认"};
		
		/// <summary> 获取参数类型的描述名称</summary>
		public static System.String getTypeName(int type)
		{
			// Linear search. An unknown code gives "" rather than null.
			for (int i = 0; i < TotalType; i++)
				if (type == types[i])
					return names[i];
			return "";
		}
		
		/// <summary> 获取类型名称所对应上述类型编码</summary>
		public static int getTypeId(System.String name)
		{
			for (int i = 0; i < TotalType; i++)
			{
				// Compares both sides in upper case. A null name throws NullReferenceException,
				// and an unknown name returns -1.
				if (names[i].ToUpper().Equals(name.ToUpper()))
				{
					return types[i];
				}
			}
			return - 1;
		}
		
		/// <summary> 按类型对私有串值赋值</summary>
		public static System.Object getProperData(int type, System.String val)
		{
			// Null or blank text gives null for every type code, before any parsing is tried.
			if (val == null || val.Trim().Length == 0)
			{
				return null;
			}
			switch (type)
			{
				
				case INTEGER: 
					// Int32.Parse throws FormatException for text such as "12a" and
					// OverflowException for values outside the int range.
					return System.Int32.Parse(val.Trim());
				
				case DOUBLE: 
					return Double.Parse(val.Trim());
				
				case STRING: 
					// Strings are returned untrimmed, unlike every other scalar case.
					return val;
				
				case DATE: 
					return com.fenterel.bases.util.DateTool.parseDate(val.Trim());
				
				case TIME: 
					return com.fenterel.bases.util.DateTool.parseTime(val.Trim());
				
				case TIMESTAMP: 
					return com.fenterel.bases.util.DateTool.parseTimestamp(val.Trim()); // Date
				
				case BOOLEAN: 
					// Boolean.Parse accepts only true or false, ignoring case and surrounding
					// spaces. Any other text throws FormatException.
					return Boolean.Parse(val.Trim());
				
				case ARR_INTEGER: 
                {
                    // getVector turns a blank element into "". Int32.Parse rejects "", so input
                    // such as "1, ,3" throws instead of skipping the middle element.
                    System.Collections.ArrayList vec = getVector(val, ',');
                    System.Collections.IList v = new System.Collections.ArrayList();
                    for (int i = 0; i < vec.Count; i++)
                    {
                        v.Add((System.Int32.Parse((System.String) vec[i])));
                    }
                    return v;
                }
				
				case ARR_DOUBLE: 
                {
                    System.Collections.ArrayList vec = getVector(val, ',');
                    System.Collections.IList v = new System.Collections.ArrayList();
                    for (int i = 0; i < vec.Count; i++)
                    {
                        v.Add((Double.Parse((System.String) vec[i])));
                    }
                    return v;
                }
				
				case ARR_STRING: 
                {
                    System.Collections.ArrayList vec = getVector(val, ',');
                    System.Collections.IList v = new System.Collections.ArrayList();
                    for (int i = 0; i < vec.Count; i++)
                    {
                        // Elements are kept as split, with blank ones already normalised to "".
                        v.Add(vec[i]);
                    }
                    return v;
                }
				
				// DEFAULT (9) and any unlisted code also return null.
				default: 
					return null;
				
			}
		}
		
		/// <summary>
		/// Null input gives an empty list. Whitespace-only tokens become "", and all other tokens
		/// are kept untrimmed.
		/// </summary>
		internal static System.Collections.ArrayList getVector(System.String str, char delim)
		{
			System.Collections.ArrayList v = new System.Collections.ArrayList();
			if (str == null)
			{
				return v;
			}
			ArgumentTokenizer st = new ArgumentTokenizer(str, delim);
			while (st.hasMoreTokens())
			{
				System.String tok = st.nextToken();
				if (tok.Trim().Length == 0)
				{
					v.Add("");
				}
				else
					v.Add(tok);
			}
			return v;
		}
	}
}
