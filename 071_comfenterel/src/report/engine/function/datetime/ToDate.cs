/*
 * Parses a string argument into a date with DateTool.parseDate; a null argument yields null.
 */
using System;
using com.fenterel.bases.util;


namespace com.fenterel.report.engine.function.datetime  
{
	public class ToDate : Function 
	{
		public ToDate() 
		{
		}

		public override object calculate() 
		{
			if(paramList.Count == 0) {
				throw new ReportError("date函数参数列表为空");
			}
			Expression param = (Expression)paramList[0];
			object value = Variant2.getValue(param.calculate()); 	
			if(value == null) return value;
		  else if(value is string) {
        try {
				  return DateTool.parseDate((string)value);
        }catch(FormatException  ex) {
				  throw new ReportError("date函数执行异常:" + ex.Message,ex);
        }
			} else {
 				throw new ReportError("date函数参数应该为字符串");
			}
		}
	}
}
