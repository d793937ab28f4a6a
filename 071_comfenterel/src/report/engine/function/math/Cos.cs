/*
 * Computes the cosine of the first argument, taken in radians as System.Math.Cos expects. A null
 * value is returned as null, and a non-number raises ReportError.
 */
using System;
using com.fenterel.bases.util;
namespace com.fenterel.report.engine.function.math {
	public class Cos : Function {
		public Cos() {
		}

		public override object calculate() {
			if(paramList.Count==0) {
				throw new com.fenterel.bases.util.ReportError("cos函数参数为空");
			}
			Expression exp1 = (Expression)paramList[0];
			object obj1 = Variant2.getValue(exp1.calculate());
			if(obj1==null)
				return obj1;
			if(!Variant2.isNumber(obj1)) {
				throw new com.fenterel.bases.util.ReportError("cos函数参数1应为数字");
			}
			double v1 = Variant2.doubleValue(obj1);
			return System.Math.Cos(v1);
		}

	}
}
