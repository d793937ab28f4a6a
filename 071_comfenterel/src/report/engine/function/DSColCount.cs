/*
 * Report function that returns the column count of the data set in the inherited ds field. It
 * takes no parameters and answers true to canOptimized.
 */
namespace com.fenterel.report.engine.function {
	using DataSet = com.fenterel.report.dataset.DataSet;
	using DSFunction = com.fenterel.report.engine.function.DSFunction;
	using Expression = com.fenterel.report.engine.function.Expression;
	using ReportError = com.fenterel.bases.util.ReportError;
	using Variant2 = com.fenterel.bases.util.Variant2;
	using System;

	/// <summary> 取得数据集的列数
	/// DSColCount   
	/// </summary>
	public class DSColCount : DSFunction {
		public DSColCount() {
		}
		
		public override System.Object calculate() {
			return ds.ColumnCount;
		}

		protected internal override bool canOptimized() {
			return true;
		}
	}
}
