/*
 * Returns the whole seconds from the first date argument to the second, positive when the second
 * is later. String arguments are parsed into dates first. A null in either argument gives null,
 * and other types throw ReportError.
 */
using System;
using com.fenterel.bases.util;

namespace com.fenterel.report.engine.function.datetime
{
	/// <summary>
	/// SecondsAfter 标记一个日期到另一个日期经历的秒数
	/// seconds_after(string1, string2)
	/// </summary>
	public class SecondsAfter:Function
	{
		public SecondsAfter()
		{
		}
		
		public override System.Object calculate()
		{
			
			// Arguments beyond the second are never read.
			if (paramList.Count < 2)
			{
				throw new ReportError("seconds_after函数参数数目应为2" );
			}
			
			Expression arg1 = (Expression) paramList[0];
			Expression arg2 = (Expression) paramList[1];
			
			System.Object d1 = Variant2.getValue(arg1.calculate());
			System.Object d2 = Variant2.getValue(arg2.calculate());
            if (d1 == null || d2 == null)
                return null;
			
			if (d1 is System.String)
			{
				d1 = Variant2.parseDate((System.String) d1);
				if (!(d1 is System.DateTime))
				{
					throw new ReportError("字符串" + d1 + "不能转换成日期" );
				}
			}
			
			if (d2 is System.String)
			{
				d2 = Variant2.parseDate((System.String) d2);
				if (!(d2 is System.DateTime))
				{
					throw new ReportError("字符串" + d2 + "不能转换成日期" );
				}
			}
			
			if (d1 is System.DateTime && d2 is System.DateTime)
			{
				// Ticks count 100-nanosecond units, so dividing the difference by TicksPerSecond
				// (10,000,000) gives seconds. For 00:00:00 to 00:01:30 the difference is
				// 900,000,000 ticks, giving 90.
				System.Int64 date1 = ((System.DateTime) d1).Ticks;
				System.Int64 date2 = ((System.DateTime) d2).Ticks;
				// Integer division drops partial seconds toward zero. Results beyond the Int32 range
				// (about 68 years) are returned as Int64; e.g. 1.5 s gives 1 and -1.5 s gives -1.
				System.Int64 seconds = (date2 - date1) / TimeSpan.TicksPerSecond;
				// Spans that fit are narrowed to Int32, so callers get an Int32 in the usual case.
				if (seconds < System.Int32.MinValue || seconds > System.Int32.MaxValue)
				{
					return seconds;
				}
				return (System.Int32)seconds;
			}
			else
			{
				throw new ReportError("seconds_after函数参数类型不正确" );
			}
		}
	}
}
