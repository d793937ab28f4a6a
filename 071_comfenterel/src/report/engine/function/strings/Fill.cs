/*
 * Implements fill(str,n), which returns str repeated n times. A null str returns null, a
 * non-string str or a non-numeric n throws, and n below zero is an error.
 */
using System;
using System.Text;
using com.fenterel.report.engine;
using com.fenterel.bases.util;
namespace com.fenterel.report.engine.function.strings
{
	
	/// <summary>
	/// fill(str,n) 将串str重复n次
	/// </summary>
	public class Fill : Function
	{
		public Fill()
		{
		}
		//计算
		public override System.Object calculate()
		{
			if (paramList.Count < 2)
			{
				throw new ReportError("fill函数参数数目应为2");
			}
			Expression param1 = (Expression) paramList[0];
			System.Object param1Obj = Variant2.getValue(param1.calculate());
			if (param1Obj == null)
				return param1Obj;
			if (!(param1Obj is System.String))
			{
				throw new ReportError("fill函数参数1应为字符串");
			}
			Expression param2 = (Expression) paramList[1];
			System.Object param2Obj = Variant2.getValue(param2.calculate());
			if (!Variant2.isNumber(param2Obj))
			{
				throw new ReportError("fill函数参数2应为数字");
			}
			// The count is converted by Variant2.intValue, so any numeric value is accepted and
			// turned into an int by that helper before the sign check.
			int n = Variant2.intValue(param2Obj);
			if (n < 0)
			{
				throw new ReportError("fill函数参数2应大于或等于0");
			}
			System.String str = (System.String) param1Obj;
			int len = str.Length;
			// The capacity n × len is exact. For example, fill("ab",3) reserves 6 characters and
			// returns "ababab", and n = 0 returns an empty string.
			System.Text.StringBuilder s = new System.Text.StringBuilder(n * len);
			for (int i = 0; i < n; i++)
			{
				s.Append(str);
			}
			return s.ToString();
		}
	}
}
