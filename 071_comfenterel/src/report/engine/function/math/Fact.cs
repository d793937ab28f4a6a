using System;
using com.fenterel.bases.util;

namespace com.fenterel.report.engine.function.math
{
	/// <summary>
	/// 阶乘函数。
	/// <title>fact()</title>
	/// <outline>math</outline>
	/// <syntax>
	/// fact(expression)
	/// </syntax>
	/// <para>求出当前expression的值的阶乘。比如：fact(5)返回120，fact(1)返回1。
	/// </para>
	/// </summary>
	public class Fact : Function
	{

		/// <summary>
		/// 构造一个阶乘函数的实例
		/// </summary>
		public Fact()
			: base()
		{
		}

		private static long fact(int n)
		{
			// Zero and negative inputs both give 1.
			if (n <= 1)
			{
				return 1;
			}
			// The product is a long, so it overflows without an error once n is above 20. The
			// recursion depth equals n.
			return n * fact(n - 1);
		}

		/// <summary>
		/// 计算函数的值
		/// </summary>
		/// <returns>返回函数的值</returns>
		public override object calculate()
		{
			if (paramList.Count == 0)
			{
				throw new ReportError("fact函数参数为空");
			}

			Expression exp = ((Expression)paramList[0]);
			Object obj = Variant2.getValue(exp.calculate());

			if (obj == null)
				return obj;

			if (!Variant2.isNumber(obj))
			{
				throw new ReportError("fact函数参数1应为数字");
			}

			// intValue gives a whole number, so any fraction is dropped before the factorial is
			// taken.
			return fact(Variant2.intValue(obj));
		}
	} //public class Fact
}
