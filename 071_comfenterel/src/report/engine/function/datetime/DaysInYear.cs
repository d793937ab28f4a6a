/*
 * Evaluates one date-like parameter and passes it to DateFactory.daysInYear. Null passes through,
 * strings are converted first with Variant2.parseDate, and DateTime values use the DateTime
 * overload. Numbers are converted to int for the int overload, and anything else raises a
 * ReportError.
 */
using System;
using com.fenterel.bases.util;

namespace com.fenterel.report.engine.function.datetime {
	
	///<summary> 求当前是一年中的第几天
	///</summary>
	public class DaysInYear:Function {
		
		public DaysInYear() : base() {
		}
		
		/// <summary> 函数值计算</summary>
    /// <returns> 计算结果</returns>
    public override object calculate() {
			if (paramList.Count == 0) {
        throw new ReportError("daysInYear函数参数列表为空");
			}
			Expression param = (Expression) paramList[0];
			
			object obj = Variant2.getValue(param.calculate());
			
			if (obj == null) return obj;
			
			if (obj is string) {
				obj = Variant2.parseDate((string)obj);
				// A string that parseDate cannot turn into a DateTime is rejected here.
				if (!(obj is DateTime)) {
        throw new ReportError("字符串" + obj + "不能转换成日期");
				}
			}
			if (obj is DateTime) {
				
				return DateFactory.daysInYear((DateTime) obj);
			}
			else if (NumberUtils.isNumber(obj)) {
				// Convert.ToInt32 rounds fractions to the nearest even integer before the call, so
				// 2.5 becomes 2.
				return DateFactory.daysInYear(Convert.ToInt32(obj));
			}
			else {
        throw new ReportError("daysInYear函数参数类型不正确，应为日期型或字符型");
			}
		}
	}
}
