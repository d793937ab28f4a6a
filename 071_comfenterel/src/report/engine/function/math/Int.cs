/*
 * Implements int. A null value passes through and non-numbers throw ReportError. Numbers are
 * converted through double to long, so integers beyond 2^53 may lose precision.
 */
using System;
using com.fenterel.bases.util;
using com.fenterel.report.engine;

namespace com.fenterel.report.engine.function.math
{
	
	public class Int:Function
	{
		
		public Int()
		{
		}
		
		public override System.Object calculate()
		{
			int paramSize = paramList.Count;
			if (paramSize == 0)
			{
				throw new ReportError("int函数参数列表为空");
			}
			
			Expression param = (Expression) paramList[0];
			
			System.Object value_Renamed = Variant2.getValue(param.calculate());
			if (value_Renamed == null)
				return null;
			if (!Variant2.isNumber(value_Renamed))
			{
				throw new ReportError("int函数参数1应为数字");
			}
			
			// Returns the integer part of the value, truncated toward zero.
			return (long) Variant2.doubleValue(value_Renamed);
		}
	}
}
