/*
 * Report function that returns the start of the quarter containing a date. A string argument is
 * parsed with Variant2.parseDate first. A null value passes through as null, and any other type
 * raises a ReportError.
 */
using System;
using com.fenterel.bases.util;

namespace com.fenterel.report.engine.function.datetime
{
	/// <summary>
     /// 返回所在时间的季度开始时间
	/// </summary>
	public class QuaterBegin:Function
	{	
		public QuaterBegin()
		{
		}
		
		public override object calculate()
		{
			if (paramList.Count == 0)
			{
				throw new ReportError("quaterbegin函数参数列表为空");
			}
			// Only the first argument is read, and any extra ones are ignored.
			Expression param = (Expression) paramList[0];
			object p = Variant2.getValue(param.calculate());
			if (p == null) return p;
			
			if (p is System.String)
			{
				p = Variant2.parseDate((System.String) p);
				if (!(p is System.DateTime))
				{
					throw new ReportError("字符串" + p + "不能转换成日期");
				}
			}
			if (p is System.DateTime)
			{
				return DateFactory.quarterBegin((System.DateTime) p);
			}
			else
			{
				throw new ReportError("quaterbegin函数参数类型不正确，应为日期型或字符型");
			}
		}
	}
}
