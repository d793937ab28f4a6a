/*
 * Returns how many whole days the second date lies after the first. It accepts DateTime values or
 * strings parsed by Variant2.parseDate; either operand being null yields null, and any other type
 * raises ReportError.
 */
using System;
using com.fenterel.report.engine;
using ReportError = com.fenterel.bases.util.ReportError;
namespace com.fenterel.report.engine.function.datetime
{
	
	/// <summary> 
	/// Created on 2007-12-1 16:52
	/// </summary>
	public class DaysAfter:Function
	{
		
		public DaysAfter()
		{
		}
		
		/// <summary> 
		/// </summary>
		/// <exception cref=""> Exception
		/// </exception>
		public override System.Object calculate()
		{
			// Fewer than two parameters throws; any beyond the second are ignored.
			if (paramList.Count < 2)
			{
				throw new ReportError("days_after函数参数数目应为2");
			}
			
			Expression exp1 = (Expression) paramList[0];
			Expression exp2 = (Expression) paramList[1];
			System.Object p0 = Variant2.getValue(exp1.calculate());
			System.Object p1 = Variant2.getValue(exp2.calculate());
			if (p0 == null || p1 == null)
				return null;
			
			if (p0 is System.String)
			{
				p0 = Variant2.parseDate(((System.String) p0));
				if (!(p0 is System.DateTime))
				{
					throw new ReportError("字符串" + p0 + "不能转换成日期");
				}
			}
			if (p1 is System.String)
			{
				p1 = Variant2.parseDate(((System.String) p1));
				if (!(p1 is System.DateTime))
				{
					throw new ReportError("字符串" + p1 + "不能转换成日期");
				}
			}
			
			if (p0 is System.DateTime && p1 is System.DateTime)
			{
                long time1 = ((System.DateTime)p0).Ticks;
                long tickCounts = TimeSpan.TicksPerDay;
                long time2 = ((System.DateTime)p1).Ticks;
                // The tick difference divided by TicksPerDay truncates toward zero: 1 Jan 00:00 to
                // 3 Jan 12:00 gives 2, and swapping the arguments gives -2.
                return (int)((time2 - time1) / tickCounts);
			}
			else
			{
				throw new ReportError("days_after函数参数类型不正确");
			}
		}
	}
}
