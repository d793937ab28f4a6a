/*
 * Returns true only when the first argument evaluates to a list with no elements. A null
 * expression, a non-list value or a non-empty list all give false.
 */
using System.Collections;
using com.fenterel.bases.util;
namespace com.fenterel.report.engine.function {
	public class IsEmpty : Function {
		public IsEmpty() {
		}
		public override object calculate() {
			if(paramList.Count==0) {
				throw new com.fenterel.bases.util.ReportError("函数is_empty参数列表为空");
			}
			Expression exp = (Expression)paramList[0];
			if(exp!=null) {
				object obj = exp.calculate();
				if(obj is IList) {
					IList lst = (IList)obj;
					if(lst.Count==0) {
						return true;
					}
				}
			}
			return false;
		}


	}
}
