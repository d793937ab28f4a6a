/*
 * Scans text for ${name} markers, skipping any that lie inside single or double quotes, and lets
 * the caller substitute each one. The calls go in a loop: hasNext moves to the next marker, next
 * returns its name, and setting Value appends the replacement. ResolvedStr then gives the result.
 * The output builder is created only when the first marker is found, so text without markers comes
 * back as the original string instance. A marker left without a Value is dropped from the output,
 * and setting Value before any marker is found throws NullReferenceException.
 */
using System;
using System.Text;
using System.Collections;

using SystemException = System.SystemException;

namespace com.fenterel.bases.util
{
	/// <summary>
	/// 宏定义置换器类
	/// 
	/// 文本中的所有${macro}都用被置换成新的字符串。
	/// 
	/// 在"a",'a'中的${}将不被解释。
	/// </summary>
	public sealed class MacroResolver
	{
		/// <summary>
		/// Appends at the current output position, so it must be set after hasNext returns true and
		/// before hasNext is called again. A null value appends nothing.
		/// </summary>
		public string Value
		{
			set
			{
				if (value != null)
					newStr.Append(value);
			}
		}

        public string ResolvedStr
        {
            get
            {
                // A null builder means no marker was ever found.
                return newStr == null?str:newStr.ToString();
            }
        }
		private string str; // 待处理的文本，（没有使用的宏定义）
		private string token;
		private StringBuilder newStr;
		
	    private int len = 0;
        private int idx = 0;
	    public MacroResolver(string str)
		{
			this.str = str;
			// Null text gets a length of -1, so the loop in hasNext never runs.
			len = (str == null)?-1:str.Length;
		}
		
		public bool hasNext()
		{
			while (idx < len)
			{
				char ch = str[idx];
				int i; // 临时值
				// A quoted span is copied whole up to its closing quote. An unmatched quote copies
				// the rest of the text and ends the scan.
				if (ch == '\'' || ch == '"')
				{
					i = Sentence.scanQuotation(str, idx);
					if (i < 0)
					{
						// 不是匹配的标志
						if (newStr != null) newStr.Append(str.Substring(idx));
						idx = len;
						token = null;
						return false;
					}
					if (newStr != null) newStr.Append(str.Substring(idx, (i + 1) - (idx)));
					idx = i+1;
				}
				else if (ch == '$' )
				{
					// A '$' not followed by '{', as in "$abc", is copied as an ordinary character.
					if (idx + 1 < len && str[idx + 1] == '{')
					{
						// 扫描宏，得到标志名
						i = Sentence.scanBrace(str, idx + 1);
						if (i < 0)
						{
							// 不是匹配的标志
							if (newStr != null) newStr.Append(str.Substring(idx));
							idx = len;
							token = null;
							return false; // end Of String.
						}
						// Characters before the first marker were never recorded, so that prefix
						// is copied in one step here.
						if (newStr == null)
						{
							newStr = new StringBuilder(str.Length + 80);
							newStr.Append(str.Substring(0, (idx) - (0)));
						}
						// The name lies between "${" and the closing brace. For "${a}" at index 0,
						// i is 3, giving Substring(2, 1) = "a".
						token = str.Substring(idx + 2, i - (idx + 2));
						idx = i+1;
						return true;
					}
					else
					{
						idx ++;
						if (newStr != null) newStr.Append(ch);
					}
				}
				else
				{
					idx ++;
					if (newStr != null) newStr.Append(ch);
				}
			}
			token = null;
			return false;
		}
		
		/// <summary>
		/// 只能在hasNext()调用一次之后调用。
		/// </summary>
		/// <returns>
		/// 下一个宏名称
		/// </returns>
		public string next()
		{
			// Returns null once hasNext has returned false.
			return token;
		}
		
		/// <summary> 
		/// 置换函数
		/// </summary>
		/// <param name="text">待处理的文本</param>
		/// <param name="macros">
		///	被处理的宏集，将替换text中出现的所有宏。
		///	</param>
		/// <returns> 处理后的字符串
		/// </returns>
		public static string replaceMacros(string text, IDictionary macros)
		{
			MacroResolver smr = new MacroResolver(text);
			while (smr.hasNext())
			{
				// The name is trimmed, so "${ a }" looks up "a". A missing key yields null, and
				// the marker is then removed.
				string macroName = smr.next().Trim();
				smr.Value = (string) macros[macroName];
			}
			return smr.ResolvedStr;
		}
		
		/// <summary>
		/// 将宏标记转换为原标记。
		/// 
		/// 例如，  ${name}替换为name，
		/// 		${ }替换为空格。
		///	</summary>
        public static string onlyRemoveBrace(string text)
        {
            MacroResolver smr = new MacroResolver(text);
            while (smr.hasNext())
            {
                // The name is not trimmed, so "${ }" becomes a single space.
                string macroName = smr.next();
                smr.Value = macroName;
            }
            return smr.ResolvedStr;
        }
		
		/// <summary>
		/// 除了宏定义标记，其他部分按GB2312编码的字节长度
		///	</summary>
		public static int getLengthExceptMacros(string text)
		{
			MacroResolver smr = new MacroResolver(text);
			while (smr.hasNext())
			{
				string macroName = smr.next();
				// Markers count as zero bytes. Any encoding failure is rethrown as
				// SystemException.
				smr.Value = "";
			}
			try
			{
				return System.Text.Encoding.GetEncoding("GB2312").GetBytes(smr.ResolvedStr).Length;
			}
			catch (Exception ex)
			{
				throw new SystemException("取GB2312字符串中的字节码长度时错");
			}
		}
		/// <summary>
		/// 测试main
		///	</summary>
		[STAThread]
		public static void  Main(string[] args)
		{
			// The sample holds "$abc" without a brace, which stays as written, and '${1}' inside
			// quotes, which is not treated as a marker.
			string str = "${a} select $abc + 1} from tab where $abc='${1}'";
			MacroResolver smr = new MacroResolver(str);
			Console.Out.WriteLine(str);
			string aName;
			while (smr.hasNext())
			{
				aName = smr.next();
				Console.Out.WriteLine(aName);
				if (aName.Equals("a"))
					smr.Value = "A";
			}
			string s = smr.ResolvedStr;
			Console.Out.WriteLine(s);
			// Prints False here because ${a} created a new builder.
			Console.Out.WriteLine(Object.ReferenceEquals(str, s));
			str = "abc${" + '\u001b' + '\u0001' + "}efg";
			Console.Out.WriteLine(onlyRemoveBrace(str));
			Console.Out.WriteLine(getLengthExceptMacros(str));
		}
	}
}
