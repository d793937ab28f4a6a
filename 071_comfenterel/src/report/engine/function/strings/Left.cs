/*
 * Returns the first n characters of a string argument for the left report function.
 */
using System;
using com.fenterel.bases.util;
namespace com.fenterel.report.engine.function.strings
{
	
	/// <summary>取指定字符串左边的方法.
	/// <title>left(string,index)</title>
	/// <outline>general</outline>
	/// <syntax>
	///  left(text,number) - text:指定取值的字符串 - number：指定字符串左
	///  边起的长度。 取出从字符串左边第一个字符起所指定个数的字符
	/// </syntax>
	/// <example>
	/// left("fenterel",5) 返回 "runqi"
	/// </example>
	/// <note>
	/// 解析公式时大括号属于公式！
	/// 在使用该函数时如果指定“字符串”的参数中含有“大括号”{}
	/// 请把公式改成拼方式如：
	///  on_1506!=left(CF3,len(CF3)-1) + “{” //遇到CF3列为空时报错！
	///  on_1506!=“{” + left(CF3,len(CF3)-1)  //从大括号开始进行连接所以空单元格也不会报错！
	/// </note>
	/// </summary>
	public class Left:Function
	{
		public Left():base()
		{
		}
		
		public override object calculate()
		{
			// At least two arguments are needed; any after the second are ignored.
			if (paramList.Count < 2)
			{
				throw new ReportError("left函数参数数目应为2");
			}
			com.fenterel.report.engine.Expression exp = ((com.fenterel.report.engine.Expression) this.paramList[0]);
			Object obj = Variant2.getValue(exp.calculate());
			// A null string yields null before the length argument is calculated at all.
			if (obj == null)
				return obj;
			if (!(obj is String))
			{
				throw new ReportError("left函数参数1应为字符串");
			}
			com.fenterel.report.engine.Expression exp2 = ((com.fenterel.report.engine.Expression) this.paramList[1]);
			Object obj2 = Variant2.getValue(exp2.calculate());
			if (!Variant2.isNumber(obj2))
			{
				throw new ReportError("left函数参数2应为数字");
			}
			int len = Variant2.intValue(obj2);
			if (len < 0)
			{
				throw new ReportError("left函数参数2应大于或等于0");
			}
			string str = (System.String) obj;
			// A length past the end returns the string unchanged: left of ab with 5 gives ab,
			// while left of abcdef with 3 gives abc. A length of 0 gives an empty string.
			if (len > str.Length)
			{
				return obj;
			}
			return str.Substring(0, len);
		}

	}
}
