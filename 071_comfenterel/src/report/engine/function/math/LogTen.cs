/*
 * Implements log10 as ln(x)/ln(10). A null value passes through and non-numbers throw ReportError.
 */
using System;
using com.fenterel.bases.util;
using com.fenterel.report.engine;

namespace com.fenterel.report.engine.function.math
{
	
	public class LogTen:Function
	{
		
		public LogTen()
		{
		}
		
		public override System.Object calculate()
		{
			if (paramList.Count == 0)
			{
				throw new ReportError("log10函数参数为空");
			}
			Expression param = (Expression) paramList[0];
			System.Object value_Renamed = Variant2.getValue(param.calculate());
			if (value_Renamed == null)
				return value_Renamed;
			if (!Variant2.isNumber(value_Renamed))
			{
				throw new ReportError("log10函数参数1应为数字");
			}
			
			// For 1000 this gives about 3, give or take floating-point rounding. Zero gives
			// negative infinity and negatives give NaN, with no exception.
			return System.Math.Log(Variant2.doubleValue(value_Renamed)) / System.Math.Log(10);
		}
	}
}
