/*
 * Implements pi() and pi(n). With no arguments it returns Math.PI; otherwise it returns Math.PI
 * times the numeric first argument, so pi(2) is about 6.283. A null argument is passed through as
 * null, and extra arguments are ignored.
 */
using System;
using com.fenterel.report.engine;
using com.fenterel.bases.util;
namespace com.fenterel.report.engine.function.math
{
	/// <summary>
	/// pi()或pi(n) 圆周率pi或pi的n倍
	/// </summary>
	public class Pi : Function
	{
		internal static double pi = System.Math.PI;
		
		public Pi()
		{
		}
		//计算
		public override System.Object calculate()
		{
			int paramCount = paramList.Count;
			if (paramCount == 0)
			{
				return pi;
			}
			Expression param1 = (Expression) paramList[0];
			System.Object param1Obj = Variant2.getValue(param1.calculate());
			if (param1Obj == null)
				return param1Obj;
			if (!Variant2.isNumber(param1Obj))
			{
				throw new ReportError("pi函数参数1应为数字");
			}
			return pi * Variant2.doubleValue(param1Obj);
		}
	}
}
