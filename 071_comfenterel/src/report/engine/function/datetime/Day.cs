/*
 * Evaluates the first parameter and returns DateFactory.day of it, parsing a string with
 * Variant2.parseDate first; a null value comes back as null, and other types or unparseable
 * strings raise ReportError.
 */
using System;
using com.fenterel.report.engine;
using DateFactory = com.fenterel.bases.util.DateFactory;
using ReportError = com.fenterel.bases.util.ReportError;
namespace com.fenterel.report.engine.function.datetime
{
	
	/// <summary> 
	/// Created on 2007-12-1 16:21
	/// </summary>
	public class Day:Function
	{
		
		public Day()
		{
		}
		
		/// <summary> 
		/// </summary>
		/// <exception cref=""> Exception
		/// </exception>
		public override System.Object calculate()
		{
			// Parameters after the first are ignored; an empty list throws before anything is
			// evaluated.
			if (paramList.Count == 0)
			{
				throw new ReportError("day函数参数列表为空");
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
				return DateFactory.day((System.DateTime) p0);
			}
			else
			{
				throw new ReportError("day函数参数类型不正确，应为日期型或字符型");
			}
		}
	}
}
