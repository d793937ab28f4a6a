/*
 * Returns DateFactory.monthBegin of the first parameter, after parsing a string into a DateTime
 * with Variant2.parseDate; null passes through as null, and any other type, or a string that does
 * not parse, raises ReportError.
 */
using System;
using com.fenterel.report.engine;
using DateFactory = com.fenterel.bases.util.DateFactory;
using ReportError = com.fenterel.bases.util.ReportError;
namespace com.fenterel.report.engine.function.datetime
{
	
	/// <summary> 
	/// Created on 2007-12-1 17:53
	/// </summary>
	public class MonthBegin:Function
	{
		
		public MonthBegin()
		{
		}
		
		/// <summary> 
		/// </summary>
		/// <exception cref=""> Exception
		/// </exception>
		public override System.Object calculate()
		{
			// Only the first parameter is read; an empty list throws before any evaluation.
			if (paramList.Count == 0)
			{
				throw new ReportError("monthbegin函数参数列表为空");
			}
			
			Expression exp = (Expression) paramList[0];
			System.Object p0 = Variant2.getValue(exp.calculate());
			if (p0 == null)
				return p0;
			
			if (p0 is System.String)
			{
				p0 = Variant2.parseDate(((System.String) p0));
				if (!(p0 is System.DateTime))
				{
					throw new ReportError("字符串" + p0 + "不能转换成日期");
				}
			}
			
			if (p0 is System.DateTime)
			{
                return DateFactory.monthBegin((System.DateTime)p0);
			}
			else
			{
				throw new ReportError("monthbegin函数参数类型不正确，应为日期型或字符型");
			}
		}
	}
}
