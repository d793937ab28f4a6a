/*
 * Returns the Sunday that starts the week of its first parameter, via DateFactory.weekBegin,
 * keeping its time of day. Strings are parsed with Variant2.parseDate, null is returned as is, and
 * other types raise ReportError.
 */
using System;
using com.fenterel.bases.util;
namespace com.fenterel.report.engine.function.datetime
{
	public class WeekBegin:Function
	{
		
		public WeekBegin():base()
		{
		}
		
		/// <returns> the value of this node.
		/// </returns>
		/// <exception cref="ReportError">if an evaluation error.
		/// </exception>
		public override System.Object calculate()
		{
			if (paramList.Count == 0)
			{
				throw new com.fenterel.bases.util.ReportError("weekbegin函数参数列表为空");
			}
			Expression node = (Expression) paramList[0];
			Object obj = com.fenterel.report.dataset.Variant2.getValue(node.calculate());
			
			if (obj == null)
				return obj;
			
			if (obj is System.String)
			{
				obj = com.fenterel.report.dataset.Variant2.parseDate((String) obj);
				if (!(obj is System.DateTime))
				{
					throw new com.fenterel.bases.util.ReportError("字符串" + obj + "不能转换成日期");
				}
			}
			
			// A string that parsed successfully also reaches this branch.
			if (obj is System.DateTime)
			{
				return DateFactory.weekBegin((DateTime) obj);
			}
			else
			{
				throw new com.fenterel.bases.util.ReportError("weekbegin函数参数类型不正确，应为日期型或字符型");
			}
		}
	}
}
