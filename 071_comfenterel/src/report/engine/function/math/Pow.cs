/*
 * Raises the first argument to the power of the second with System.Math.Pow, after converting both
 * to double.
 */
using System;
using com.fenterel.bases.util;
namespace com.fenterel.report.engine.function.math {
	public class Pow : Function {
		public Pow() {
		}

		public override object calculate() {
			// Arguments beyond the second are ignored.
			if(paramList.Count<2) {
				throw new com.fenterel.bases.util.ReportError("pow函数参数数目应为2");
			}
			Expression exp1 = (Expression)paramList[0];
			object obj1 = Variant2.getValue(exp1.calculate());
			if(obj1==null)
				return obj1;
			Expression exp2 = (Expression)paramList[1];
			object obj2 = Variant2.getValue(exp2.calculate());
			// A null in either argument returns null before any type check, so a null first
			// argument with a string second gives null rather than an error.
			if(obj2==null)
				return obj2;
			if(!Variant2.isNumber(obj1)) {
				throw new com.fenterel.bases.util.ReportError("pow函数参数1应为数字");
			}
			if(!Variant2.isNumber(obj2)) {
				throw new com.fenterel.bases.util.ReportError("pow函数参数2应为数字");
			}
			double v1 = Variant2.doubleValue(obj1);
			double v2 = Variant2.doubleValue(obj2);
			return System.Math.Pow(v1,v2);
		}

	}
}
