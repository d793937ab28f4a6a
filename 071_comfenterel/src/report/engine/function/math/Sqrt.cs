/*
 * Report function sqrt(N) that returns the square root of its first parameter as a Double. Null
 * returns null and a non-number raises ReportError.
 */
namespace com.fenterel.report.engine.function.math {
	using Expression = com.fenterel.report.engine.function.Expression;
	using Function = com.fenterel.report.engine.function.Function;
	using ReportError = com.fenterel.bases.util.ReportError;
	using Variant2 = com.fenterel.bases.util.Variant2;
	using System;

	/// <summary> 计算N的平方根
	/// sqrt(N)  
	/// </summary>
	public class Sqrt : Function {
		public Sqrt() {
		}
		
		public override System.Object calculate() {
			if (paramList.Count == 0) {
				throw new com.fenterel.bases.util.ReportError("sqrt函数参数为空");
			}
			Expression param = (Expression) paramList[0];
			System.Object value_Renamed = Variant2.getValue(param.calculate());
			// 如果结果为null，则不进行后续计算，直接返回
			if (value_Renamed == null)
				return value_Renamed;
			
			if (! Variant2.isNumber(value_Renamed)) {
				throw new com.fenterel.bases.util.ReportError("sqrt函数参数1应为数字");
			}
			// Variant2.doubleValue widens the number first, e.g. 9 gives 3.0. Math.Sqrt returns
			// NaN for a negative input rather than throwing.
			return (System.Double) System.Math.Sqrt(Variant2.doubleValue(value_Renamed));
		}
	}
}
