/*
 * Returns the month of the first argument through DateFactory.month. A null passes through, a
 * string must convert to a DateTime through Variant2.parseDate, and other non-date types raise
 * ReportError.
 */
using System;

using com.fenterel.bases.util;
namespace com.fenterel.report.engine.function.datetime {
	public class Month : Function {
		public Month()
		{
		}
		public override System.Object calculate()
		{
			if (paramList.Count == 0)
			{
                throw new ReportError("month函数参数列表为空");
			}
			Expression a = (Expression) paramList[0];
			System.Object o = Variant2.getValue(a.calculate());
			if (o == null)
				return o;
			if (o is System.String)
			{
				o = Variant2.parseDate((System.String) o);
				if (! (o is DateTime))
				{
					throw new ReportError("字符串" + o + "不能转换成日期");
				}
			}
			if (o is DateTime)
			{
				return DateFactory.month((System.DateTime)o);
			}
			else
			{
				// 函数参数类型不正确
				throw new ReportError("month函数参数类型不正确，应为日期型或字符型");
			}
		}
	}
}
