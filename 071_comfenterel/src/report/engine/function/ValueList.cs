/*
 * Report function that evaluates every parameter and gathers the results into one flat ArrayList.
 * A CSVariable result is first replaced by its cells from getCells(null), and nested lists are
 * unrolled recursively. A null parameter or a null result adds a null entry.
 */
namespace com.fenterel.report.engine.function {
	using ExtendedFunction = com.fenterel.report.engine.function.ExtendedFunction;
	using ReportError = com.fenterel.bases.util.ReportError;
	using System;
	using System.Collections;

	public class ValueList : Function {
		protected internal override bool Extended {
			get {
				return true;
			}
			
		}
		public ValueList() {
		}
		
		/// <summary> 将数据或指定集合的成员增加到集合中
		/// 
		/// </summary>
		/// <param name="value">集合成员 或 单值
		/// </param>
		protected internal virtual void  addToList(System.Object value_Renamed, System.Collections.IList list) {
			// Recursion flattens lists to any depth, e.g. values 1 and [2,[3]] give [1,2,3]; an
			// empty list adds nothing.
			if (value_Renamed is System.Collections.IList) {
				System.Collections.IList _l = (System.Collections.IList) value_Renamed;
				int _count = _l.Count;
				for (int i = 0; i < _count; i ++) {
					addToList(_l[i], list);
				}
			}
			else {
				list.Add(value_Renamed);
			}
		}
		public override System.Object calculate() {
			System.Collections.ArrayList list = new System.Collections.ArrayList();
			int size = paramList.Count;
			
			for (int i = 0; i < size; i ++)  {
				Expression expr = (Expression) paramList[i];
				System.Object obj = null;
				if (expr != null) {
					obj = expr.calculate();
					if (obj is CSVariable) {
						obj = ((CSVariable) obj).getCells((System.Collections.IList) null);
					}
				}
				addToList(obj, list);
			}
			return list;
		}
	}
}
