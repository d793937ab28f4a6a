/*
 * Converts the first argument to a number. A null passes through, and a string is returned only if
 * Variant2.parse yields a number; any value type, including booleans and dates, is returned as is,
 * and anything else raises ReportError.
 */
using System;
using com.fenterel.bases.util;

namespace com.fenterel.report.engine.function.convert
{
	public class ToNumber:Function{
		public ToNumber()
		{
		}
		public override System.Object calculate()
		{
			if (paramList.Count == 0)
			{
				throw new ReportError("number函数参数为空");
			}
			Expression obj0 = (Expression) paramList[0];
			System.Object oV = Variant2.getValue(obj0.calculate());
			if (oV == null)
				return oV;
			else if (oV is System.String)
			{
				System.Object nv = Variant2.parse((System.String) oV);
				if (Variant2.isNumber(nv))
				{
					return nv;
				}
			}
			else if (oV is ValueType)
			{
				return oV;
			}
			throw new ReportError("number函数参数1应为合法字符串或数字");
		}
	}
}
