/*
 * Report function that returns the sign of a numeric argument by comparing it with Int32 zero
 * through Variant2.compare. A null value passes through as null, and a non-number raises a
 * ReportError.
 */
using System;
using com.fenterel.bases.util;

namespace com.fenterel.report.engine.function.math
{
	/// <summary>
    /// 返回参数的符号
	/// </summary>
	public class Sign:Function
	{	
		public Sign()
		{
		}
		
		public override object calculate()
		{
			if (paramList.Count == 0)
			{
				throw new ReportError("sign函数参数为空");
			}
			Expression param = (Expression) paramList[0];
			object p = Variant2.getValue(param.calculate());
			if (p == null) return p;
			
			if (!Variant2.isNumber(p))
			{
				throw new ReportError("sign函数参数1应为数字");
			}
			return Variant2.compare(p, (System.Int32)0);
		}
	}
}
