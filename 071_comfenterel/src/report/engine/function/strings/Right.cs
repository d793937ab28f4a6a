/*
 * Implements right, which returns the last n characters of a string. A null source returns null. A
 * non-string source, a non-numeric n, or n below zero throws ReportError.
 */
using System;
using com.fenterel.bases.util;
using com.fenterel.report.engine;

namespace com.fenterel.report.engine.function.strings
{
	
	public class Right:Function
	{
		
		public Right()
		{
		}
		
		public override System.Object calculate()
		{
			if (paramList.Count < 2)
			{
				throw new ReportError("right函数参数数目应为2");
			}
			Expression param = (Expression) paramList[0];
			System.Object srcObj = Variant2.getValue(param.calculate());
			if (srcObj == null)
				return srcObj;
			if (!(srcObj is System.String))
			{
				throw new ReportError("right函数参数1应为字符串");
			}
			
			Expression param2 = (Expression) paramList[1];
			System.Object targetLen = Variant2.getValue(param2.calculate());
			if (!Variant2.isNumber(targetLen))
			{
				throw new ReportError("right函数参数2应为数字");
			}
			
			int tLen = Variant2.intValue(targetLen);
			if (tLen < 0)
			{
				throw new ReportError("right函数参数2应大于或等于0");
			}
			System.String srcStr = (System.String) srcObj;
			// An n longer than the string returns the whole string. Otherwise Substring starts at
			// length minus n: "report" with 3 starts at 3 and gives "ort", and 0 gives "".
			if (tLen > srcStr.Length)
			{
				return srcObj;
			}
			else
			{
				return srcStr.Substring(srcStr.Length - tLen);
			}
		}
	}
}
