/*
 * Implements the string function. It formats the first parameter's value with Variant2.format when
 * a second parameter yields a non-null format. Otherwise it converts the value with
 * Variant2.toString.
 */
using System;
using com.fenterel.bases.util;

namespace com.fenterel.report.engine.function
{
	
	public class ToString:Function
	{
		
		public ToString()
		{
		}
		
		public override System.Object calculate()
		{
			if (paramList.Count == 0)
			{
				throw new ReportError("string函数参数为空");
			}
			Expression param = (Expression) paramList[0];
			System.Object value_Renamed = Variant2.getValue(param.calculate());
			
			if (paramList.Count > 1)
			{
				Expression formParam = (Expression) paramList[1];
				if (formParam != null)
				{
					System.Object format = Variant2.getValue(formParam.calculate());
					if (format != null)
					{
						// The format value is cast to String, so a non-string format throws
						// InvalidCastException.
						return Variant2.format(value_Renamed, (System.String) format);
					}
				}
			}
			
			return Variant2.toString(value_Renamed);
		}
	}
}
