/*
 * Returns the last day of the quarter that holds the first parameter's date, using
 * DateFactory.quarterEnd. A null value is returned unchanged, and a string is first parsed into a
 * date with Variant2.parseDate.
 */
using System;
using com.fenterel.bases.util;
namespace com.fenterel.report.engine.function.datetime
{
	/// <summary>
	/// QuaterEnd 求指定日期所在季度的最后一天
	/// </summary>
	public class QuaterEnd:Function
	{
		public QuaterEnd()
		{
		}
		public override object calculate()
		{
			if(paramList.Count==0)
			{
				throw new ReportError("quarterend函数参数列表为空");
			}
			Expression param_0=(Expression)paramList[0];
			Object date=Variant2.getValue(param_0.calculate());
			if(date==null)return date;
			
			//确保date为日期型
			if(date is String)
			{
				date=Variant2.parseDate((String)date);
				if(!(date is System.DateTime))
				{
					throw new ReportError("字符串"+date+"不能转换成日期");
				}
			}
			// Any other type, such as a number, ends in the type error below.
			if(date is System.DateTime )
			{
				return DateFactory.quarterEnd((System.DateTime) date);
			}
			else
			{
				throw new
					ReportError("quaterend函数参数类型不正确，应为日期型或字符型");
			}
		}
	}
}
