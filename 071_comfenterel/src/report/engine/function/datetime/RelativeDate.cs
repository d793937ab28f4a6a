/*
 * Moves the date in the first parameter by the whole number of days given in the second parameter
 * and returns the new DateTime. Null in either parameter gives null, and a string date is parsed
 * first.
 */
using System;
using com.fenterel.bases.util;
namespace com.fenterel.report.engine.function.datetime
{
	/// <summary>
	/// RelativeDate 求指定日期加上若干天后的日期
	/// </summary>
	public class RelativeDate:Function
	{
		public RelativeDate()
		{
		}
		public override object calculate()
		{
			if(paramList.Count<2)
			{
				throw new ReportError("relative_date函数参数数目应为2");
			}
			Expression param_0=(Expression)paramList[0];
			Expression param_1=(Expression)paramList[1];
			
			Object date=Variant2.getValue(param_0.calculate());
			Object increment=Variant2.getValue(param_1.calculate());
			if(date==null||increment==null)return null;
			
			//确保date为日期型
			if(date is String)
			{
				date=Variant2.parseDate((String)date);
				if(!(date is System.DateTime))
				{
					throw new ReportError("字符串"+date+"不能转换成日期");
				}
			}
			// Both checks must pass, so a numeric increment with an unparsable date, or a
			// non-numeric increment, ends in the error below.
			if(date is System.DateTime && Variant2.isNumber(increment) )
			{
				//Ticks单位 1 tick=100纳秒 等于10-7秒,一秒=10000000ticks=10,000,000
				//一天=24*3600*1000*10000
				long dateTicks=((System.DateTime)date).Ticks;
				// One day is 24*3600*1000*10000 = 864,000,000,000 ticks, so an increment of 2 adds
				// 1,728,000,000,000 ticks and a negative increment moves the date backward.
				long incrementTicks=Variant2.longValue(increment)*24*3600*1000*10000;
				System.DateTime rd=new System.DateTime(dateTicks+incrementTicks);
				return rd;
			}
			else
			{
				throw new
					ReportError("relative_date函数参数类型不正确");
			}
		}
	}
}
