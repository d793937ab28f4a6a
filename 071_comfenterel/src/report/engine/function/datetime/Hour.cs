/*
 * Returns the hour (0 to 23) of its first parameter, which may be a DateTime or a string that
 * Variant2.parseDate turns into one. A null argument yields null, and any other type raises
 * ReportError.
 */
using System;
using com.fenterel.bases.util;
namespace com.fenterel.report.engine.function.datetime
{
	public class Hour:Function
	{
		
		public Hour():base()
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
				throw new com.fenterel.bases.util.ReportError("hour函数参数列表为空");
			}
			Expression node = (Expression) paramList[0];
			Object obj = com.fenterel.report.dataset.Variant2.getValue(node.calculate());
			
			// Null passes through unchanged, so empty values propagate.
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
			if (obj is System.DateTime)
			{
				return DateFactory.hour((DateTime) obj);
			}
			else
			{
				throw new com.fenterel.bases.util.ReportError("hour函数参数类型不正确，应为日期型或字符型");
			}
		}
	}
}
