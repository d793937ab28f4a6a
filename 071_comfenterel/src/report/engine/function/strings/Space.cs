/*
 * Implements space, which builds a string made of the requested number of space characters.
 */
using System;
using com.fenterel.bases.util;
namespace com.fenterel.report.engine.function.strings
{

	/// <summary>
	/// space函数返回由空格组成的指定长度的字符串
	/// 有一个参数
	///  第一个参数为大于等于0的整数，表示要返回的字符串长度
	/// </summary>
	public class Space : Function
	{

		public Space():base()
		{
		}

		public override System.Object calculate()
		{
			if (paramList.Count == 0)
			{
				throw new ReportError("space函数参数列表为空");
			}
			Expression exp1 = (Expression)paramList[0];
			System.Object n = Variant2.getValue(exp1.calculate());
			if (!Variant2.isNumber(n))
			{
				throw new ReportError("space函数参数1应为数字");
			}
			// The number is converted with Variant2.intValue. A negative count raises an error,
			// and 0 returns an empty string.
			int x = Variant2.intValue(n);
            if (x < 0)
            {
                throw new ReportError("space函数参数1应大于或等于0");
            }
			// The builder is sized to x up front, so an argument of 3 yields three spaces.
			System.Text.StringBuilder buf = new System.Text.StringBuilder(x);
			for (int i = 0; i < x; i++)
			{
				buf.Append(' ');
			}
			return buf.ToString();
		}
	}
}
