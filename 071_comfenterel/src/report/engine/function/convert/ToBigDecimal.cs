/*
 * Converts the first argument to a decimal. A null argument yields null, and strings are parsed.
 * Numbers pass through, and any other type raises an error.
 */
using System;
using com.fenterel.bases.util;


namespace com.fenterel.report.engine.function.convert  
{
	public class ToBigDecimal : Function 
	{
		public ToBigDecimal() 
		{
		}

		public override object calculate() 
		{
			if(paramList.Count == 0) {
				throw new ReportError("decimal函数参数为空");
			}
			Expression param = (Expression)paramList[0];
			object value = Variant2.getValue(param.calculate());
			
			if(value == null)
				return null;
		  else if(value is System.String) {
        try {
			    // NumberStyles.Any allows signs, currency symbols, thousands separators and
			    // exponents under the current culture. For example, "1,234.5" gives 1234.5 in an
			    // en-US culture. A value too large for decimal raises OverflowException, which
			    // this method does not catch.
			    return System.Decimal.Parse((string)value,System.Globalization.NumberStyles.Any);      
        } catch(FormatException) {
    		  // The error is thrown, not returned as the function's value.
    		  throw new ReportError("decimal函数不能将非法字符串转换成大浮点数");          
        }
		  }	else if(NumberUtils.isNumber(value))	{
        // The number is returned unchanged with its own type, so a double stays a double.
        return value;
		  }	else
        throw new ReportError("decimal函数参数1应为合法字符串或数字"); 
		}
	}
}
