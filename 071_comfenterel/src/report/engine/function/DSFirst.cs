/*
 * Returns the first row of the current group after optional filtering and sorting, with the value
 * expression evaluated on that row and stored on it. The parameters are value, order flag, filter
 * and sort key; an empty result gives null.
 */
using com.fenterel.bases.util;
using com.fenterel.report.dataset;

namespace com.fenterel.report.engine.function {
	///<summary> 求数据集行函数first
	///</summary>
	public class DSFirst:DSFunction {
		
		public DSFirst() : base() {
		}
		
		/// <summary> 函数值计算</summary>
    /// <returns> 计算结果</returns>
    public override object calculate() {
			if (paramList.Count == 0) {
        throw new com.fenterel.bases.util.ReportError("first函数参数列表为空");
			}
			Expression param = (Expression)paramList[0];
			Expression orderPrm = null;
			if (paramList.Count > 1) {
				orderPrm = (Expression) paramList[1];
			}
			Expression filterPrm = null;
			if (paramList.Count > 2) {
				filterPrm = (Expression) paramList[2];
			}
			Expression sortPrm = null;
			if (paramList.Count > 3) {
				sortPrm = (Expression) paramList[3];
			}
			Group g = ds.CurrentGroup;
			
			// filterPrm is passed to filter even when it is null.
			g = g.filter(filterPrm);
			if (sortPrm != null || orderPrm != null) {
				// An order flag given without a sort key sorts by the value expression itself.
				if (sortPrm == null) sortPrm = param;
				g = g.sort(sortPrm, orderPrm);
			}
			
			if (g.RowCount > 0) {
				Row r = g.getRow(0);
				// The current row is left on the returned row.
				ds.CurrentRow = r;
				r.setValue(param.calculate());
				return r;
			}
			else {
				return null;
			}
		}
	}
}
