/*
 * Returns DateFactory.daysInMonth for a date argument, or for a string that Variant2.parseDate
 * turns into a DateTime.
 */
using System;
using com.fenterel.bases.util;


namespace com.fenterel.report.engine.function.datetime  
{
	public class DaysInMonth : Function 
	{
		public DaysInMonth() 
		{
		}

		public override object calculate() 
		{
			if(paramList.Count == 0) {
				throw new ReportError("daysInMonth函数参数列表为空");
			}
			Expression param = (Expression)paramList[0];
			object value = Variant2.getValue(param.calculate()); 	
			// A null argument passes straight through, so an empty input yields null rather than
			// an error.
			if(value == null) return value;
      if(value is string) {
				value = Variant2.parseDate((string)value);
        // 不能转换成日期
        if(!(value is DateTime)) {
				  throw new ReportError("字符串" + value + "不能转换成日期");
        }
      }

			// Any value that is neither a string nor a DateTime, such as a number, reaches the
			// error branch.
			if(value is DateTime) {
				return DateFactory.daysInMonth((DateTime)value);
			} else {
				throw new ReportError("daysInMonth函数参数类型不正确，应为日期型或字符型");
			}
		}
	}
}
