/*
 * Implements word_cap(str), which upper-cases the first letter of each whitespace-separated word
 * and leaves every other character as it is. Null input returns null.
 */
using System;
using System.Text;
using com.fenterel.report.engine;
using com.fenterel.bases.util;
namespace com.fenterel.report.engine.function.strings
{
	/// <summary>
	/// word_cap(str) 将各单词的首字母大写
	/// </summary>
	public class WordCap : Function
	{
		public WordCap()
		{
		}
		
		//计算
		public override System.Object calculate()
		{
			if (paramList.Count == 0)
			{
				throw new ReportError("word_cap函数参数为空");
			}
			Expression param1 = (Expression) paramList[0];
			System.Object param1Obj = Variant2.getValue(param1.calculate());
			if (param1Obj == null)
				return param1Obj;
			if (!(param1Obj is System.String))
			{
				throw new ReportError("word_cap函数参数1应为字符串");
			}
			System.String str = (System.String) param1Obj;
			// isUp is set by whitespace and cleared only by the first letter after it, so digits
			// and punctuation do not clear it. For example, "hello 3rd x" becomes "Hello 3Rd X".
			// Letters after the first are never lowered.
			bool isUp = true;
			int len = str.Length;
			System.Text.StringBuilder sb = new System.Text.StringBuilder(len);
			for (int i = 0; i < len; i++)
			{
				char c = str[i];
				if (Char.IsWhiteSpace(c))
				{
					isUp = true;
				}
				else if (Char.IsLetter(c))
				{
					if (isUp)
					{
						c = Char.ToUpper(c);
						isUp = false;
					}
				}
				sb.Append(c);
			}
			return sb.ToString();
		}
	}
}
