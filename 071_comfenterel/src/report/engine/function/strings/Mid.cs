/*
 * Implements mid, which returns the part of a string from a 0-based start index up to, but not
 * including, an end index.
 */
using System;
using com.fenterel.bases.util;
namespace com.fenterel.report.engine.function.strings
{

	/// <summary>
	/// mid函数返回从指定点开始到另一个指定点结束的字符串
	/// 有三个参数
	///  第一个字符串，表示源字符串
	///  第二个参数为大于等于0的整数，表示开始点
	///  第三个参数为大于开始点的整数，表示结束点
	/// 其中第三个参数可以省略，这样返回从指定点开始到字符串结尾的字符串
	/// </summary>
	public class Mid : Function
	{

		public const string NAME = "mid";

		public const string CLASS = "com.fenterel.report.engine.function.string.Mid";

		public override string Exp
		{
			get
			{
				return Variant2.getExp(calculate());
			}
		}

		public Mid():base()
		{
		}

		public override System.Object calculate()
		{
			if (paramList.Count < 2)
			{
				throw new ReportError("mid函数参数数目应大于或等于2");
			}
			Expression exp1 = (Expression)paramList[0];
			System.Object o = Variant2.getValue(exp1.calculate());
			// A null source string is returned as null before the other arguments are checked.
			if (o == null) return o;
			if (!(o is System.String))
			{
				throw new ReportError("mid函数参数1应为字符串");
			}
			Expression exp2 = (Expression)paramList[1];
			System.Object n = Variant2.getValue(exp2.calculate());
			if (!Variant2.isNumber(n))
			{
				throw new ReportError("mid函数参数2应为数字");
			}
			int i = Variant2.intValue(n);
			if (i < 0)
			{
				throw new ReportError("mid函数参数2应大于或等于0");
			}
			Expression exp3 = null;
			System.Object o3 = null;
			if (paramList.Count > 2)
			{
				exp3 = (Expression)paramList[2];
				o3 = Variant2.getValue(exp3.calculate());
				if (!Variant2.isNumber(o3))
				{
					throw new ReportError("mid函数参数2应为数字");
				}
			}
			System.String msg = (System.String)o;
			// j defaults to the string length, so with no third argument the rest of the string is
			// returned.
			int j = msg.Length;
			if (o3 != null)
			{
				j = Variant2.intValue(o3);
			}
			int len = msg.Length;
			// A start at or past the length gives an empty string. An end past the length is
			// clipped to it, so mid("hello", 2, 10) returns "llo".
			if (i >= len)
			{
				return "";
			}
			if (j > len)
			{
				return msg.Substring(i, (len) - (i));
			}
			// An end before the start raises an error. An end equal to the start gives an empty
			// string, and mid("hello", 1, 3) returns "el".
			if (j < i)
			{
				throw new ReportError("mid函数参数不合法");
			}
			return msg.Substring(i, (j) - (i));
		}
	}
}
