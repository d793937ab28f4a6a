/*
 * Turns a number into a one-character string by casting its integer value to char, so 65 gives
 * "A". A null argument gives null, and a non-number raises ReportError.
 */
using System;
using com.fenterel.bases.util;

namespace com.fenterel.report.engine.function.convert
{
	/// <summary>
	/// 求出一个ASCII码的等价的字符
	/// <title>char</title>
	/// <outline>convert</outline>
	/// <syntax>
	/// char(asill)
	/// </syntax>
	/// </summary>
	public class Char : Function
	{
		public const string NAME = "char";
		public const string CLASS = "com.fenterel.report.engine.function.convert.Char";

		public Char()
			: base()
		{
		}

		public override object calculate()
		{
			if (paramList.Count == 0)
			{
				throw new ReportError("char函数参数为空");
			}

			Expression exp = ((Expression)paramList[0]);
			Object value_Renamed = Variant2.getValue(exp.calculate());

			if (value_Renamed == null)
				return value_Renamed;

			if (!Variant2.isNumber(value_Renamed))
			{
				throw new ReportError("char函数参数1应为数字");
			}

			char[] cs = new char[1];
			// The cast keeps only the low 16 bits, so 65601 also gives "A".
			cs[0] = (char)Variant2.intValue(value_Renamed);
			return new string(cs);
		}
	} //public class Char
}
