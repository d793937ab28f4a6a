/*
 * Converts its parameter to int. Null passes through, strings go through int.Parse, ints are
 * returned as they are, and other types that NumberUtils counts as numbers go through
 * Convert.ToInt32.
 */
using System;
using com.fenterel.bases.util;

namespace com.fenterel.report.engine.function.convert {
	public class ToInteger:Function {
	
		public ToInteger() : base() {
		}
    
		/// <summary> 函数值计算</summary>
    /// <returns> 计算结果</returns>
    public override object calculate() {
			if (paramList.Count == 0) {
        throw new ReportError("toint函数参数为空");
			}
			Expression param = (Expression)paramList[0];
			
			object obj = Variant2.getValue(param.calculate());
			
			if (obj == null) return obj;
			
			if (obj is string) {
				try {
					// Only whole-number text parses, so "12.5" leads to the ReportError below,
					// while out-of-range text throws an OverflowException that is not caught here.
					return int.Parse((string)obj);
				}
				catch (FormatException) {
        throw new ReportError("toint函数不能将非法字符串转换成整数");
				}
			}
			else if (obj is int) {
				return obj;
			}
			else if (NumberUtils.isNumber(obj)) {
				// Fractions round to the nearest even integer, so 2.5 gives 2 and 3.5 gives 4;
				// values beyond the int range throw OverflowException.
				return Convert.ToInt32(obj);
			}
			else
        throw new ReportError("toint函数参数应为合法字符串或数字");
		}
	}
}
