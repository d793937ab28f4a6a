/*
 * Implements ceiling(n) and ceiling(n,m). It rounds n up to an integer, or up to m decimal places
 * when a second argument is given. A null in either argument gives null, and arguments beyond the
 * second are ignored.
 */
using System;
using com.fenterel.report.engine;
using com.fenterel.bases.util;
namespace com.fenterel.report.engine.function.math
{
	
	/// <summary>
	/// ceiling(n)或ceiling(n,m) 取大于等于n的最小整数或将数n向上取整到小数点后m位
	/// </summary>
	public class Ceiling : Function
	{
		public Ceiling()
		{
		}
		//计算
		public override System.Object calculate()
		{
			int paramCount = paramList.Count;
			if (paramCount == 0)
			{
				throw new ReportError("ceil函数参数为空");
			}
			Expression param1 = (Expression) paramList[0];
			System.Object param1Obj = Variant2.getValue(param1.calculate());
			if (param1Obj == null)
				return null;
			if (!Variant2.isNumber(param1Obj))
			{
				throw new ReportError("ceil函数参数1应为数字");
			}
			if (paramCount == 1)
			{
				return (double) System.Math.Ceiling(Variant2.doubleValue(param1Obj));
			}
			else
			{
				Expression param2 = (Expression) paramList[1];
				System.Object param2Obj = Variant2.getValue(param2.calculate());
				if (param2Obj == null)
					return null;
				// The second argument must itself be an Int32; a value of any other numeric type
				// is rejected.
				if (!(param2Obj is Int32))
					throw new ReportError("ceil函数参数2应该为整数");
				double ret;
				// Example: n=1.231 and m=2 give rate 100, so 123.1 rounds up to 124, and 124 / 100
				// gives 1.24. A negative m such as -1 gives rate 0.1, so 1234 becomes 1240.
				// Decimal arithmetic is tried first. If converting to decimal overflows, the
				// OverflowException (an ArithmeticException) switches the calculation to plain
				// double arithmetic.
				double rate = System.Math.Pow(10, (int) param2Obj);
				double value = Variant2.doubleValue(param1Obj);
				try
				{
					ret = (double) (System.Math.Ceiling((decimal) value * (decimal) rate) / (decimal) rate);
				}
				catch (ArithmeticException)
				{
					ret = System.Math.Ceiling(value * rate) / rate;
				}
				return (double) ret;
			}
		}
	}
}
