/*
 * Returns the first parameter's value unless it is null; only then is the second parameter
 * evaluated and its value returned.
 */
using System;
using com.fenterel.bases.util;

namespace com.fenterel.report.engine.function {
	public class Nvl:Function {
    
		public Nvl() : base() {
		}
    
		/// <summary> 函数值计算</summary>
    /// <returns> 计算结果</returns>
    public override object calculate() {
			if (paramList.Count < 2) {
        throw new ReportError("条件函数参数数目应为2");
			}
			Expression lxPrm = (Expression)paramList[0];
			if (lxPrm == null) {
        throw new ReportError("条件函数出现无效参数");
			}
			
			object obj = Variant2.getValue(lxPrm.calculate());
			
			if (obj != null) return obj;
			
			Expression rxPrm = (Expression)paramList[1];
			// An empty second slot yields null.
			if (rxPrm == null) return null;
			
			return Variant2.getValue(rxPrm.calculate());
		}
	}
}
