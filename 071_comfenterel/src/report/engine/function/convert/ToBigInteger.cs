/*
 * Converts its parameter to a number. Null stays null, strings are parsed as decimal, and the
 * types NumberUtils counts as numbers are returned unchanged, so a double such as 2.5 keeps its
 * fraction.
 */
using System;
using System.Globalization;
using com.fenterel.bases.util;

namespace com.fenterel.report.engine.function.convert {
	///<summary> 把数字或字符串转换成BigInteger对象
	///</summary>
	public class ToBigInteger:Function {
	
		public ToBigInteger() : base() {
		}
    
		/// <summary> 函数值计算
		/// </summary>
    /// <returns> 计算结果
    /// </returns>
    public override object calculate() {
			if (paramList.Count == 0) {
        throw new ReportError("bigint函数参数为空");
			}
			Expression param = (Expression)paramList[0];
			
			object obj = Variant2.getValue(param.calculate());
			
			if (obj == null) return null;
			
			if (obj is string) {
				try {
					// NumberStyles.Any accepts signs, thousands separators, currency symbols and
					// exponents in the current culture. Text beyond the decimal range throws
					// OverflowException, which does not become a ReportError.
					return decimal.Parse((string)obj, NumberStyles.Any);
				}
				catch (FormatException) {
        throw new ReportError("bigint函数不能将非法字符串转换成大整数");
				}
			}
			else if (NumberUtils.isNumber(obj)) {
				return obj;
			}
			else
        throw new ReportError("bigint函数参数1应为合法字符串或数字");
		}
	}
}
