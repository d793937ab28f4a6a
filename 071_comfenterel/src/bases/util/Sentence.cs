/*
 * Scans and rewrites expression text while treating quoted literals, and in most searches
 * parenthesized groups, as opaque spans. The static scan methods start at an opening quote or
 * bracket and return the index of its matching closer, or -1. trim, phraseAt, indexOf and replace
 * walk the text and call those scans to jump over each span whole. The flag constants are bit
 * masks combined with |, and the escape character, backslash unless given, makes the scanners step
 * over the character after it. An instance holds one string and its escape character; its trim and
 * replace overwrite that string, which ToString and getSentence return.
 */
namespace com.fenterel.bases.util
{
	using System;
	using System.Text;
	
	public sealed class Sentence
	{
		/// <summary>
		/// 忽略大小写 
		/// </summary>
		public const int IGNORE_CASE = 1;
		/// <summary>
		/// 忽略圆括号 
		/// </summary>
		public const int IGNORE_PARS = 2;
		/// <summary>
		/// 只替换第1个找到的子串
		/// </summary> 
		public const int ONLY_FIRST = 4;
		/// <summary>
		/// 子串替换只限于单词 
		/// </summary>
		public const int ONLY_PHRASE = 8;
		/// <summary>
		/// 忽略引号
		/// </summary>
		public const int IGNORE_QUOTE = 16;
		/// <summary>
		/// 迁换之前把所有引号外的小写字母改为大写
		/// </summary>
		public const int UPPER_WHEN_TRIM = 16;
		/// <summary>
		/// 迁换之前把所有引号外的大写字母改为小写
		/// </summary>
		public const int LOWER_WHEN_TRIM = 32;
		
		/// <summary>
		/// The held text; trim(int) and the instance replace assign a new string to it.
		/// </summary>
		private string str;
		private char escapeChar = '\\';
		
		
		public Sentence(string str)
		{
			this.str = str;
		}
		
		/// <summary>
		/// The escape character given here is passed to every static helper the instance methods
		/// call.
		/// </summary>
		public Sentence(string str, char escapeChar)
		{
			this.str = str;
			this.escapeChar = escapeChar;
		}
		
		/// <summary>
		/// 扫描标识符 
		/// </summary>
		/// <param name="str">原字符串 </param>
		/// <param name="start">开始扫描的位置 </param>
		/// <returns>扫描的最后1个位置,如果没有则返回-1</returns>
		public static int  scanIdentifier(System.String str, int start)
		{
			int len = str.Length;
			char curChar = str[start];
			
			if (!(System.Char.IsLetter(curChar)) && (curChar.CompareTo('$') != 0) && (curChar.CompareTo('_') != 0))
				return - 1;
			
			int index = start + 1;
			while (index < len)
			{
				if (str[index] == '\0')
					break;
				
				if (str[index] == '\u0001')
					break;
				
				if (!Character.isJavaIdentifierPart(str[index]))
					break;
				++index;
			}
            return index - 1;
        }
		
		
		/// <summary>
		/// 用给定的引号作为转义字符扫描引号内的串
		/// </summary>
		/// <param name="str">原字符串 </param>
		/// <param name="start">开始扫描的位置 </param>
		/// <param name="escapeChar">转义字符 </param>
		/// <returns>扫描的最后1个位置,如果没有则返回-1</returns>
		public static int scanQuotation(System.String str, int start, char escapeChar)
		{
			char quotChar = str[start];
			
			if (quotChar != '\"' && quotChar != '\'')
				return - 1;
			
			int index = start + 1;
			int len = str.Length;
			while (index < len)
			{
				char curChar = str[index];
				if (curChar == escapeChar)
					index += 2;
				else if (curChar == quotChar)
					return index;
				else
					index += 1;
			}
			return - 1;
		}
		
		/// <summary>
		/// 扫描引号内的串,以反斜杠作为转义字符 
		/// </summary>
		/// <param name="str">原字符串 </param>
		/// <param name="start">开始扫描的位置 </param>
		/// <returns>扫描的最后1个位置,如果没有则返回-1</returns>
		public static int scanQuotation(System.String str, int start)
		{
			return Sentence.scanQuotation(str, start, '\\');
		}
		
		
		/// <summary>
		/// 用给定的转义字符扫描圆括号内的串 
		/// </summary>
		/// <param name="str">原字符串 </param>
		/// <param name="start">开始扫描的位置(开括号位置), 如果不是开括号则函数返回-1</param>
		/// <param name="escapeChar">转移字符 </param>
		/// <returns>扫描的最后1个位置,即括号配对的右括号的位置,如果没有则返回-1</returns>
		public static int scanParenthesis(System.String str, int start, char escapeChar)
		{
			if (str[start] != '(')
				return - 1;
			
			int len = str.Length;
			int index = start + 1;
			while (index < len)
			{
				char curChar = str[index];
				
				switch (curChar)
				{
					
					case '(':  
						index = Sentence.scanParenthesis(str, index, escapeChar);
						if (index < 0)
							return - 1;
						++index;
						break;
					
					case '\"':  
					case '\'': 
						index = Sentence.scanQuotation(str, index, escapeChar);
						if (index < 0)
							return - 1;
						++index;
						break;
					
					case ')':  
						return index;
					
					default: 
						if (curChar == escapeChar)
							++index;
						++index;
						break;
					
				}
			}
			
			return - 1;
		}
		
		/// <summary>
		/// 用反斜杠 ("\\")作为转义字符扫描圆括号内的串 
		/// </summary>
		/// <param name="str">原字符串 </param>
		/// <param name="start">开始扫描的位置(开括号位置), 如果不是开括号则函数返回-1</param>
		/// <returns>扫描的最后1个位置,即括号配对的右括号的位置,如果没有则返回-1</returns>
		public static int scanParenthesis(System.String str, int start)
		{
			return Sentence.scanParenthesis(str, start, '\\');
		}
		
		
		/// <summary>
		/// 用给定的转义字符扫描方括号(='[ ]')内的串 
		/// </summary>
		/// <param name="str">原字符串 </param>
		/// <param name="start">开始扫描的位置(开方括号位置), 如果不是开方括号则函数返回-1</param>
		/// <param name="escapeChar">转移字符,转义字符只对引号内的字符对起作用 </param>
		/// <returns>扫描的最后1个位置,即方括号配对的右方括号的位置,如果没有则返回-1</returns>
		public static int scanBracket(System.String str, int start, char escapeChar)
		{
			
			if (str[start] != '[')
				return - 1;
			
			int len = str.Length;
			int index = start + 1;
			while (index < len)
			{
				char curChar = str[index];
				
				switch (curChar)
				{
					
					case '[':  
						index = Sentence.scanBracket(str, index, escapeChar);
						if (index < 0)
							return - 1;
						++index;
						break;
					
					case '\"':  
					case '\'': 
						index = Sentence.scanQuotation(str, index, escapeChar);
						if (index < 0)
							return - 1;
						++index;
						break;
					
					case ']':  
						return index;
					
					default: 
						if (curChar == escapeChar)
							++index;
						++index;
						break;
					
				}
			}
			
			return - 1;
		}
		
		/// <summary>
		/// 用反斜杠 ("\\")作为转义字符扫描方括号(=[])内的串 
		/// </summary>
		/// <param name="str">原字符串 </param>
		/// <param name="start">开始扫描的位置(开方括号位置), 如果不是开方括号则函数返回-1</param>
		/// <returns>扫描的最后1个位置,即括号配对的右方括号的位置,如果没有则返回-1</returns>
		public static int scanBracket(System.String str, int start)
		{
			return Sentence.scanBracket(str, start, '\\');
		}
		
		
		/// <summary>
		/// 用给定的转义字符扫描方括号(={})内的串 
		/// </summary>
		/// <param name="str">原字符串 </param>
		/// <param name="start">开始扫描的位置(开花括号位置), 如果不是开花括号则函数返回-1</param>
		/// <param name="escapeChar">转移字符,转义字符只对引号内的字符对起作用 </param>
		/// <returns>扫描的最后1个位置,即花括号配对的右花括号的位置,如果没有则返回-1</returns>
		public static int scanBrace(System.String str, int start, char escapeChar)
		{
			
			if (str[start] != '{')
				return - 1;
			
			int len = str.Length;
			int index = start + 1;
			while (index < len)
			{
				char curChar = str[index];
				
				switch (curChar)
				{
					
					case '{':  
						index = Sentence.scanBrace(str, index, escapeChar);
						if (index < 0)
							return - 1;
						++index;
						break;
					
					case '\"':  
					case '\'': 
						index = Sentence.scanQuotation(str, index, escapeChar);
						if (index < 0)
							return - 1;
						++index;
						break;
					
					case '}':  
						return index;
					
					default: 
						if (curChar == escapeChar)
							++index;
						++index;
						break;
					
				}
			}
			
			return - 1;
		}
		
		/// <summary>
		/// 用反斜杠 ("\\")作为转义字符扫描花括号(={})内的串 
		/// </summary>
		/// <param name="str">原字符串 </param>
		/// <param name="start">开始扫描的位置(开花括号位置), 如果不是开花括号则函数返回-1</param>
		/// <returns>扫描的最后1个位置,即花括号配对的右花括号的位置,如果没有则返回-1</returns>
		public static int scanBrace(System.String str, int start)
		{
			return Sentence.scanBrace(str, start, '\\');
		}
		
		
		/// <summary>
		/// 把只将引号外的连续的空格替换成浓聚1个
		/// </summary>
		/// <param name="str">原字符串 </param>
		/// <param name="ifcase">=UPPER_WHEN_TRIM 转换时把小写字母变成大写<br>
		/// =LOWER_WHEN_TRIM 转换时把大写字母变成小写</param>
		/// <param name="escapeChar">转义字符 </param>
		/// <returns>返回处理后的串 </returns>
		public static System.String trim(System.String str, int ifcase, char escapeChar)
		{
			int start = 0;
			int len = str.Length;
			
			int flag = 0;
			System.Text.StringBuilder bffTrimed = new System.Text.StringBuilder(len);
			while (start < len)
			{
				char curChar = str[start];
				// A quote preceded by the escape character is not treated as opening a span and
				// falls through to the plain-character branch.
				if ((curChar == '"' || curChar == '\'') && ((start > 0 && str[start - 1] != escapeChar) || start == 0))
				{
					
					if (flag == 2)
						bffTrimed.Append(' ');
					int tail = scanQuotation(str, start, escapeChar);
					// An unclosed quote throws SystemException rather than returning partial text.
					if (tail < 0)
						throw new System.SystemException("未找到位置" + start + "处对应的引号");
					
					tail++;
					// Quoted spans are copied verbatim, so they keep their inner spacing and are
					// never case-converted.
					for (int i = start; i < tail; i++)
						bffTrimed.Append(str[i]);
					start = tail;
					flag = 1;
				}
				else if (System.Char.IsWhiteSpace(curChar))
				{
					// The whole whitespace run is consumed without writing anything; any space is
					// written later, before the next word character or quote.
					do
					{
						++start;
					}
					while (start < len && System.Char.IsWhiteSpace(str[start]));
					
					if (flag > 0)
						flag = 2;
				}
				else
				{
					if (isWordChar(curChar))
					{
						if (flag == 2)
							bffTrimed.Append(' ');
						flag = 1;
					}
					else
					{
						flag = 0;
					}
					
					switch (ifcase)
					{
						
						case UPPER_WHEN_TRIM:  
							bffTrimed.Append(System.Char.ToUpper(curChar));
							break;
						
						case LOWER_WHEN_TRIM:  
							bffTrimed.Append(System.Char.ToLower(curChar));
							break;
						
						default: 
							bffTrimed.Append(curChar);
							break;
						
					}
					++start;
				}
			}
			return bffTrimed.ToString();
		}
		
		/// <summary>
		/// 把只将引号外的连续的空格替换成浓聚1个
		/// </summary>
		/// <param name="str">原字符串 </param>
		/// <param name="ifcase">=UPPER_WHEN_TRIM 转换时把小写字母变成大写<br>
		/// =LOWER_WHEN_TRIM 转换时把大写字母变成小写<br>
		/// 引号内出现反斜杠以后的字符会被忽略掉 </param>
		/// <returns>返回处理后的串 </returns>
		public static System.String trim(System.String str, int ifcase)
		{
			return Sentence.trim(str, ifcase, '\\');
		}
		
		/// <summary>
		/// 判断某个位置是否是指定的串<br>
		/// 用给定的转移字符
		/// </summary>
		/// <param name="str">原字符串 </param>
		/// <param name="phrase">要查找的字符串 </param>
		/// <param name="start">开始查找的位置 </param>
		/// <param name="flag">查找类型 
		/// IGNORE_CASE 不区分大小写<br>
		/// IGNORE_PARS 不忽略圆括号<br>
		/// IGNORE_QUOTE 对被包括在单引号或双引号内的看做与不包括其中的一样
		/// </param>
		/// <param name="escapeChar">转义字符 </param>
		/// <returns>返回找到的起始位置,否则返回-1</returns>
		public static int phraseAt(System.String str, System.String phrase, int start, int flag, char escapeChar)
		{
			int len = str.Length;
			int len2 = phrase.Length;
			bool latterIsWord = false;
			int index = start;
			while (index < len)
			{
				char curChar = str[index];
				if ((curChar == '"' || curChar == '\'') && ((index > 0 && str[index - 1] != '\\') || index == 0))
				{
					index = Sentence.scanQuotation(str, index, escapeChar);
					if (index < 0)
						return - 1;
					index++;
					// After a skipped span the next position counts as a word start, whatever the
					// span ended with.
					latterIsWord = false;
				}
				else if ((flag & IGNORE_PARS) == 0 && curChar == '(')
				{
					index = Sentence.scanParenthesis(str, index, escapeChar);
					if (index < 0)
						return - 1;
					++index;
					latterIsWord = false;
				}
				else
				{
					if (!(latterIsWord))
					{
						if (System.String.Compare(phrase, 0, str, index, len2, ((flag & IGNORE_CASE) > 0)) == 0)
						{
							// A match ending at the end of the text needs no following check.
							if (index + len2 >= len || !isWordChar(str[index + len2]))
								return index;
						}
					}
					latterIsWord = isWordChar(curChar);
					++index;
				}
			}
			return - 1;
		}
		
		/// <summary>
		/// 判断某个位置是否是指定的串
		/// </summary>
		/// <param name="str">原字符串 </param>
		/// <param name="phrase">要查找的字符串 </param>
		/// <param name="start">开始查找的位置 </param>
		/// <param name="flag">查找类型 
		/// IGNORE_CASE 不区分大小写<br>
		/// IGNORE_PARS 不忽略圆括号<br>
		/// IGNORE_QUOTE 对被包括在单引号或双引号内的看做与不包括其中的一样</param>
		/// <returns>返回找到的起始位置,否则返回-1</returns>
		public static int phraseAt(System.String str, System.String phrase, int start, int flag)
		{
			return Sentence.phraseAt(str, phrase, start, flag, '\\');
		}
		
		/// <summary>
		/// 替换字符串中指定的子串<br>
		/// 用给定的转义字符
		/// </summary>
		/// <param name="str">原字符串 </param>
		/// <param name="start">替换范围的起始位置 </param>
		/// <param name="sold">被替换掉的字符 </param>
		/// <param name="snew">替换内容 </param>
		/// <param name="flag">替换的类型 
		/// IGNORE_CASE 不区分大小写<br>
		/// IGNORE_PARS 不忽略圆括号<br>
		/// IGNORE_QUOTE 对被包括在单引号或双引号内的看做与不包括其中的一样<br>
		/// STRING_CONST 右字符串常量则不替换 
		/// </param>
		/// <param name="escapeChar">转义字符 </param>
		/// <returns>返回替换后的串 </returns>
		public static System.String replace(System.String str, int start, System.String sold, System.String snew, int flag, char escapeChar)
		{
			int len = str.Length;
			int len2 = sold.Length;
			System.Text.StringBuilder bff = null;
			// Holds the character before the current position, reset to '*' at the start and after
			// each skipped span, so a match there is judged against '*' rather than the span's
			// last character.
			char wordCharBefore = '*';
			int index = start;
			while (index < len)
			{
				char curChar = str[index];
				if ((curChar == '\'' || curChar == '\"') && (flag & IGNORE_QUOTE) == 0 && ((index > 0 && str[index - 1] != escapeChar) || index == 0))
				{
					int tail = Sentence.scanQuotation(str, index, escapeChar);
					if (tail < 0)
						throw new System.SystemException("未找到位置" + index + "处对应的引号");
					
					++tail;
					if (bff != null)
					{
						for (int i = index; i < tail; i++)
							bff.Append(str[i]);
					}
					index = tail;
					wordCharBefore = '*';
				}
				else if ((flag & IGNORE_PARS) == 0 && curChar == '(')
				{
					int tail = Sentence.scanParenthesis(str, index, escapeChar);
					if (tail < 0)
						throw new System.SystemException("未找到位置" + index + "处对应的圆括号");
					
					++tail;
					if (bff != null)
					{
						for (int i = index; i < tail; i++)
							bff.Append(str[i]);
					}
					index = tail;
					wordCharBefore = '*';
				}
				else
				{
					bool replaceable = System.String.Compare(sold, 0, str, index, len2, ((flag & IGNORE_CASE) > 0)) == 0;
					if (replaceable && (flag & ONLY_PHRASE) > 0)
					{
						// With ONLY_PHRASE, each boundary is checked only when the matching end of
						// sold is itself a word character. For example, a sold that begins with a
						// word character cannot follow a word character. The right-hand check is
						// skipped when the match reaches the end of the text.
						replaceable = !isWordChar(sold[0]) || !isWordChar(wordCharBefore);
						if (index + len2 < len)
							replaceable = replaceable && (!isWordChar(sold[len2 - 1]) || !isWordChar(str[index + len2]));
					}
					
					if (replaceable)
					{
						if (bff == null)
						{
							// The capacity is only an initial size; the builder grows if the
							// output is longer.
							bff = new System.Text.StringBuilder(len << 2);
							for (int i = 0; i < index; i++)
								bff.Append(str[i]);
						}
						bff.Append(snew);
						index += len2;
						// The boundary test for the next match uses the last replaced source
						// character, not the last character of snew.
						wordCharBefore = str[index - 1];
						if ((flag & ONLY_FIRST) > 0)
						{
							// With ONLY_FIRST the remainder is copied raw, without scanning quotes
							// or parentheses.
							while (index < len)
								bff.Append(str[index++]);
							break;
						}
					}
					else
					{
						if (bff != null)
							bff.Append(curChar);
						wordCharBefore = curChar;
						index++;
					}
				}
			}
			// Returning the original instance when nothing changed lets callers detect "no
			// replacement" by reference comparison, as Main does.
			return (bff == null)?str:bff.ToString();
		}
		
		/// <summary>
		/// 替换字符串中指定的子串 
		/// </summary>
		/// <param name="str">原字符串 </param>
		/// <param name="start">替换范围的起始位置 </param>
		/// <param name="sold">被替换掉的字符 </param>
		/// <param name="snew">替换内容 </param>
		/// <param name="flag">替换的类型 
		/// IGNORE_CASE 不区分大小写<br>
		/// IGNORE_PARS 不忽略圆括号<br>
		/// IGNORE_QUOTE 对被包括在单引号或双引号内的看做与不包括其中的一样<br>
		/// STRING_CONST 右字符串常量则不替换 
		/// </param>
		/// <returns>返回替换后的串 </returns>
		public static System.String replace(System.String str, int start, System.String sold, System.String snew, int flag)
		{
			return Sentence.replace(str, start, sold, snew, flag, '\\');
		}
		
		/// <summary>
		/// 替换字符串中指定的子串 
		/// </summary>
		/// <param name="str">原字符串 </param>
		/// <param name="sold">被替换掉的字符 </param>
		/// <param name="snew">替换内容 </param>
		/// <param name="flag">替换的类型 
		/// IGNORE_CASE 不区分大小写<br>
		/// IGNORE_PARS 不忽略圆括号<br>
		/// IGNORE_QUOTE 对被包括在单引号或双引号内的看做与不包括其中的一样<br>
		/// STRING_CONST 右字符串常量则不替换 
		/// </param>
		/// <returns>返回替换后的串 </returns>
		public static System.String replace(System.String str, System.String sold, System.String snew, int flag)
		{
			return Sentence.replace(str, 0, sold, snew, flag, '\\');
		}
		
		/// <summary>
		/// 用当前转义字符扫描引号内的串 
		/// </summary>
		/// <param name="start">开始扫描的位置 </param>
		/// <returns>扫描的最后1个位置,如果没有则返回-1</returns>
		public int scanQuotation(int start)
		{
			return Sentence.scanQuotation(str, start, escapeChar);
		}
		
		/// <summary>
		/// 把只将引号外的连续的空格替换成浓聚1个
		/// </summary>
		/// <param name="ifcase">=UPPER_WHEN_TRIM 转换时把小写字母变成大写<br>
		/// =LOWER_WHEN_TRIM 转换时把大写字母变成小写</param>
		public void trim(int ifcase)
		{
			str = Sentence.trim(str, ifcase, escapeChar);
		}
		
		/// <summary>
		/// 判断某个位置是否是指定的串 
		/// </summary>
		/// <param name="phrase">要查找的字符串 </param>
		/// <param name="start">开始查找的位置 </param>
		/// <param name="flag">查找类型 
		/// IGNORE_CASE 不区分大小写<br>
		/// IGNORE_PARS 不忽略圆括号<br>
		/// IGNORE_QUOTE 对被包括在单引号或双引号内的看做与不包括其中的一样
		/// </param>
		/// <returns>返回找到的起始位置,否则返回-1</returns>
		public int phraseAt(System.String phrase, int start, int flag)
		{
			return Sentence.phraseAt(str, phrase, start, flag, escapeChar);
		}
		
		/// <summary>
		/// 替换字符串中指定的子串 
		/// </summary>
		/// <param name="start">替换范围的起始位置 </param>
		/// <param name="sold">被替换掉的字符 </param>
		/// <param name="snew">替换内容 </param>
		/// <param name="flag">替换的类型 
		/// IGNORE_CASE 不区分大小写<br>
		/// IGNORE_PARS 不忽略圆括号<br>
		/// IGNORE_QUOTE 对被包括在单引号或双引号内的看做与不包括其中的一样<br>
		/// STRING_CONST 右字符串常量则不替换 
		/// </param>
		/// <returns> 返回替换次数</returns>
		public int replace(int start, System.String sold, System.String snew, int flag)
		{
			int len = str.Length;
			int len2 = sold.Length;
			int counter = 0;
			System.Text.StringBuilder bff = null;
			char wordCharBefore = '*';
			int index = start;
			while (index < len)
			{
				char curChar = str[index];
				if ((curChar == '"' || curChar == '\'') && (flag & IGNORE_QUOTE) == 0 && ((index > 0 && str[index - 1] != escapeChar) || index == 0))
				{
					int tail = scanQuotation(str, index, escapeChar);
					if (tail < 0)
						return 0;
					++tail;
					if (bff != null)
					{
						for (int i = index; i < tail; i++)
							bff.Append(str[i]);
					}
					index = tail;
					wordCharBefore = '*';
				}
				else if ((flag & IGNORE_PARS) == 0 && curChar == '(')
				{
					int tail = scanParenthesis(str, index, escapeChar);
					if (tail < 0)
						return 0;
					++tail;
					if (bff != null)
					{
						for (int i = index; i < tail; i++)
							bff.Append(str[i]);
					}
					index = tail;
					wordCharBefore = '*';
				}
				else
				{
					bool replaceable = System.String.Compare(sold, 0, str, index, len2, ((flag & IGNORE_CASE) > 0)) == 0;
					if (replaceable && (flag & ONLY_PHRASE) > 0)
					{
						replaceable = !isWordChar(sold[0]) || !isWordChar(wordCharBefore);
						if (index + len2 < len)
							replaceable = replaceable && (!isWordChar(sold[len2 - 1]) || !isWordChar(str[index + len2]));
					}
					
					if (replaceable)
					{
						if (bff == null)
						{
							bff = new System.Text.StringBuilder(len << 2);
							for (int i = 0; i < index; i++)
								bff.Append(str[i]);
						}
						bff.Append(snew);
						index += len2;
						wordCharBefore = str[index - 1];
						counter++;
						if ((flag & ONLY_FIRST) > 0)
						{
							while (index < len)
								bff.Append(str[index++]);
							break;
						}
					}
					else
					{
						if (bff != null)
							bff.Append(curChar);
						wordCharBefore = curChar;
						index++;
					}
				}
			}
			// str is only reassigned when at least one substitution happened.
			if (bff != null)
				str = bff.ToString();
			return counter;
		}
		
		public override System.String ToString()
		{
			return str;
		}
		
		public System.String getSentence()
		{
			return str;
		}
		
		/// <summary>
		/// 用给定的转义字符查找子串,不能忽略大小写
		/// </summary>
		/// <param name="str">原字符串 </param>
		/// <param name="find">要查找的子串 </param>
		/// <param name="start">开始查找的起始位置 </param>
		/// <param name="flag">标记,如IGNORE_PARS等
		/// </param>
		/// <param name="escapeChar">转义字符 </param>
		/// <returns>返回子字符串的起始位置,-1表示没找到</returns>
		public static int indexOf(System.String str, System.String find, int start, int flag, char escapeChar)
		{
			int len = str.Length, len2 = find.Length;
			int index = start;
			while (index < len)
			{
				char curChar = str[index];
				if ((curChar == '"' || curChar == '\'') && ((index > 0 && str[index - 1] != '\\') || index == 0))
				{
					index = Sentence.scanQuotation(str, index, escapeChar);
					if (index < 0)
						return - 1;
					++index;
				}
				else if ((flag & IGNORE_PARS) == 0 && curChar == '(')
				{
					index = Sentence.scanParenthesis(str, index, escapeChar);
					if (index < 0)
						return - 1;
					++index;
				}
				else
				{
					if (String.Compare(find, 0, str, index, len2, ((flag & IGNORE_CASE) > 0)) == 0)
					{
						return index;
					}
					++index;
				}
			}
			
			return - 1;
		
		}
		
		/// <summary>
		/// 查找子串 
		/// </summary>
		/// <param name="find">要查找的子串 </param>
		/// <param name="start">开始查找的起始位置 </param>
		/// <param name="flag">标记 ,共有四值,例如IGNORE_CASE 表示忽略大小写等
		/// </param>
		/// <returns>返回子字符串的起始位置,-1表示没找到</returns>
		public int indexOf(System.String find, int start, int flag)
		{
			return Sentence.indexOf(str, find, start, flag, escapeChar);
		}
		
		/// <summary>
		/// 不忽略大小写查找子串<br>
		/// 引号内出现反斜杠('\\')以后的字符会被忽略掉
		/// </summary>
		/// <param name="str">原字符串 </param>
		/// <param name="find">要查找的子串 </param>
		/// <param name="start">开始查找的起始位置 </param>
		/// <param name="flag">标记 
		/// IGNORE_CASE 不区分大小写<br>
		/// IGNORE_PARS 不忽略圆括号<br>
		/// IGNORE_QUOTE 对被包括在单引号或双引号内的看做与不包括其中的一样 
		/// </param>
		/// <returns>返回子字符串的起始位置,-1表示没找到</returns>
		public static int indexOf(System.String str, System.String find, int start, int flag)
		{
			return Sentence.indexOf(str, find, start, flag, '\\');
		}
		
		/// <summary>
		/// 判断字符是否在合法单词里面
		/// </summary>
		/// <param name="ch">char </param>
		/// <returns>是合法单词里面的字符就真,否则假</returns>
		public static bool isWordChar(char ch)
		{
			if (System.Char.IsLetter(ch) || (ch.CompareTo('$') == 0) || (ch.CompareTo('_') == 0))
				return true;
			return Character.isJavaIdentifierPart(ch);
		}

        /// <summary>
        /// A console demonstration that prints the results of the static helpers on sample strings;
        /// the two DateTime.Now lines bracket one replace call to show its elapsed time.
        /// </summary>
        [STAThread]
        public static void Main(String[] args)
        {
            String str = "aa select * from aa where @aa.aaa=1";
            String newStr = Sentence.replace(str, 0, "@aa", "bbbbb", Sentence.ONLY_PHRASE | Sentence.ONLY_FIRST);
            System.Console.Out.WriteLine(newStr);
            newStr = Sentence.replace(str, 0, "cc", "bbbbb", Sentence.ONLY_PHRASE);
            System.Console.Out.WriteLine((((System.Object)str == (System.Object)newStr)) ? "equals" : "not equals");

            str = "this is an example.";
            System.Console.Out.WriteLine(Sentence.indexOf(str, "is", 0, 0));
            System.Console.Out.WriteLine(Sentence.phraseAt(str, "is", 0, 0));

            str = "(sdfsfs\\)f(dsfsdf))";
            System.Console.Out.WriteLine(str + " -- first ( : " + Sentence.scanParenthesis(str, 0));

            str = "this < iS \\\" is < \\\"  \tan  'sdf is sdf'";
            System.Console.Out.WriteLine(Sentence.trim(str, 0));
            System.Console.Out.WriteLine(Sentence.replace(str, 0, "<", "&lt;", Sentence.IGNORE_QUOTE | Sentence.ONLY_PHRASE | Sentence.IGNORE_CASE));
            System.Console.Out.WriteLine(Sentence.replace(str, 0, "is", "***", Sentence.IGNORE_QUOTE | Sentence.ONLY_PHRASE | Sentence.IGNORE_CASE));
            System.Console.Out.WriteLine(System.DateTime.Now);
            Sentence.replace(str, 0, "is", "***", Sentence.IGNORE_QUOTE | Sentence.ONLY_PHRASE | Sentence.IGNORE_CASE);
            System.Console.Out.WriteLine(System.DateTime.Now);

            str = "ab cd";
            System.Console.Out.WriteLine(str + "===" + Sentence.scanIdentifier(str, 0));

            str = "'sfsd''sdfsd'sdfsdf";
            System.Console.Out.WriteLine(Sentence.scanQuotation(str, 0, '\''));

            str = "1";
            System.Console.Out.WriteLine(str);
            newStr = Sentence.replace(str, 0, "\\u", "@#x", Sentence.IGNORE_QUOTE | Sentence.ONLY_PHRASE | Sentence.IGNORE_CASE);
            System.Console.Out.WriteLine(newStr);
        }
	}
}
