/*
 * Implements relative_time. It adds a whole number of seconds to a base date, which may be given
 * as a DateTime or as a date string.
 */
using System;
using com.fenterel.bases.util;

namespace com.fenterel.report.engine.function.datetime
{

	/// <summary>
	/// relative_time函数返回日期参数加上指定偏移量(单位为秒)的日期:参数1:基础时间参数2:偏移秒
	/// </summary>
	public class RelativeTime : Function
	{
		public RelativeTime():base()
		{
		}

		public override System.Object calculate()
		{
			if (paramList.Count < 2)
			{
				throw new ReportError("relative_time函数参数数目应为2");
			}
			Expression exp1 = (Expression)paramList[0];
			Expression exp2 = (Expression)paramList[1];

			System.Object o1 = Variant2.getValue(exp1.calculate());
			System.Object o2 = Variant2.getValue(exp2.calculate());
			// A null in either argument returns null instead of an error.
			if (o1 == null || o2 == null) return null;
			if (o1 is System.String)
			{
				// A string is parsed as a date, and if the result is not a DateTime a ReportError
				// is raised.
				o1 = Variant2.parseDate((System.String) o1);
				if (!(o1 is System.DateTime))
				{
                    throw new ReportError("字符串" + o1 + "不能转换成日期");
				}
			}
			
			if (o1 is System.DateTime && Variant2.isNumber(o2))
			{
				long  ticks = ((System.DateTime)o1).Ticks;
				// Converts seconds to DateTime ticks of 100 ns each: 1000 × 10000 = 10,000,000
				// ticks per second, so an offset of 60 adds 600,000,000 ticks, which is one
				// minute.
				long seconds = Variant2.longValue(o2) * 1000L * 10000L;
				return new System.DateTime(ticks + seconds);
			}
			throw new ReportError("relative_time函数参数类型不正确");
		}
	}
}
