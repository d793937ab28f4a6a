/*
 * Implements floor, which rounds a number down either to an integer or to a given number of
 * decimal places.
 */
using System;

using com.fenterel.bases.util;
using com.fenterel.report.usermodel;
using com.fenterel.report.usermodel.impl;

namespace com.fenterel.report.engine.function.math
{

	/// <summary>
	/// floor函数返回小于等于指定的参数的最大整数
	/// 有两个参数
	///  第一个为数字，表示指定值
	///  第二个为整数，表示要保留的小数点位数
	/// </summary>
	public class Floor:Function
	{
		public Floor(): base()
		{
		}

        public override System.Object calculate()
		{
			int i = paramList.Count;
			if (i == 0)
			{
				throw new ReportError("floor函数参数列表为空");
			}
			Expression exp1 = (Expression) paramList[0];
			System.Object o = Variant2.getValue(exp1.calculate());
			if (o == null) return null;
            if (!Variant2.isNumber(o))
			{
				throw new ReportError("floor函数参数1应为数字");
			}
			// With only one argument, the result is Math.Floor of the value as a Double.
			if (i == 1) return (System.Double) System.Math.Floor(Variant2.doubleValue(o));

			Expression exp2 = (Expression) paramList[1];
			System.Object o2 = Variant2.getValue(exp2.calculate());
			if(o2 == null) return null;
			if(!(o2 is System.Int32)) throw new ReportError("floor函数参数2应该为整数");

			// k moves the digits to be kept to the left of the decimal point. For 2 places, k =
			// 100, so 3.456 becomes floor(345.6) = 345 and the result is 3.45.
			double k = (double) System.Math.Pow((double) 10, (double) ((System.Int32) o2));

			double v = Variant2.doubleValue(o);
			double f = System.Math.Floor(v * k);
			// Corrects a step lost to binary rounding. For 0.29 with k = 100, v*k is 28.999…,
			// which floors to 28, but 29/100 <= 0.29, so f becomes 29 and 0.29 is returned.
			if ((f + 1) / k <= v) f += 1;
			return (System.Double) (f / k);
		}
	}
}
