/*
 * Upper-cases the string value of its first parameter; null is returned unchanged and a value that
 * is not a string raises ReportError.
 */
using System;
namespace com.fenterel.report.engine.function.strings
{
	
	/// <summary> 
	/// Created on 2007-12-1 15:45
	/// </summary>
	public class Upper:Function
	{
		//返回字符产的大写形式 
		public Upper()
		{
		}
		
		/// <summary> 
		/// </summary>
		/// <exception cref=""> Exception
		/// </exception>
		public override System.Object calculate()
		{
			// Parameters after the first are ignored.
			if (paramList.Count == 0)
			{
				throw new com.fenterel.bases.util.ReportError("upper函数参数为空");
			}
			Expression exp = (Expression) paramList[0];
			System.Object value_Renamed = Variant2.getValue(exp.calculate());
			if (value_Renamed == null)
				return value_Renamed;

			if (!(value_Renamed is System.String))
			{
				throw new com.fenterel.bases.util.ReportError("upper函数参数1应为字符串");
			}
			System.String str = ((System.String) value_Renamed);
            // ToUpper without arguments applies the current culture's casing rules.
            return str.ToUpper();
		}
	}
}
