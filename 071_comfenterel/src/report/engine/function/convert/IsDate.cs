/*
 * Implements is_date: it evaluates the first argument and requires a string, then returns true if
 * DateTime.Parse accepts it with the SupportClass format info for the current culture, and false
 * on FormatException.
 */
using System;
using com.fenterel.bases.util;

namespace com.fenterel.report.engine.function.convert
{
	public class IsDate:Function
	{
		public IsDate()
		{
		}
		public override System.Object calculate()
		{
			if (paramList.Count == 0)
			{
				throw new ReportError("is_date函数参数为空");
			}
			Expression obj0 = (Expression) paramList[0];
			System.Object oV = Variant2.getValue(obj0.calculate());
			if (! (oV is System.String))
			{
				throw new ReportError("is_date函数参数1应为字符串");
			}
			System.Globalization.DateTimeFormatInfo tmpIFormat = SupportClass.GetDateTimeFormatInstance(2, -1, System.Globalization.CultureInfo.CurrentCulture);
			try
			{
				System.DateTime date = System.DateTime.Parse((System.String) oV, tmpIFormat);
				return true;
			}
			catch (System.FormatException excep)
			{
				return false;
			}
		}
	}
}
