/*
 * Evaluates a multiplication node. Two scalars, or two lists, go to Variant2.multiply. When
 * exactly one operand is a list, the other operand is applied to each of its elements.
 */
using System;
using System.util;
using System.Collections;
using com.fenterel.bases.util;
using com.fenterel.report.dataset;

namespace com.fenterel.report.engine.operators
{
	public class Multiply : Node
	{
		public override bool Operator { 
			get {
				return true;
			}
		}

		/// <summary>
		/// 返回用到的计算公式表达式
		/// </summary>
		public override string Exp{
			get
			{
				if (left == null){
					throw new com.fenterel.bases.util.ReportError("乘操作缺少左操作数");
				}
				if (right == null){
					throw new com.fenterel.bases.util.ReportError("乘操作缺少右操作数");
				}

				return "("+left.Exp+"*"+right.Exp+")";
			}
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		public Multiply(){
			// Priority 11, higher than And's 3.
			priority = 11;
		}

		/// <summary>
		/// 求表达式值
		/// </summary>
		/// <returns>表达式的值</returns>
		public override object calculate(){
			if (left==null){
				throw new ReportError("乘操作缺少左操作数");
			}
			if (right==null){
				throw new ReportError("乘操作缺少右操作数");
			}

			object lv = left.calculate();
			object rv = right.calculate();
			
			//检查操作数中是不是有序列，如果有，就对其中的所有数据乘另一个操作数
			IList rs = null;
			Object leftOperand = null;
			// leftOperand holds the non-list operand, whichever side it came from, and is always
			// passed second: for 2*[a,b] each element is multiplied as elem*2, in list order.
			if(lv is IList && !(rv is IList)) {				
				rs = (IList)lv;
				leftOperand = rv;
			}else if(! (lv is IList) && rv is IList) {
				rs = (IList)rv;
				leftOperand = lv;
			}

			if (rs != null) {
				int count = rs.Count;
				IList cal = new ArrayList(count);
				for (int i = 0; i < count; i++) {
					Object elem = rs[i];
					// Group and Row elements are changed in place by setValue, and the same
					// objects are added to the result, so the source list sees the new values.
					// Other elements are replaced by new product values.
					if (elem is Group) {
						Group row = (Group) elem;
						row.setValue(Variant2.multiply(row, leftOperand));
						cal.Add(elem);
					} else if(elem is Row) {
						Row row = (Row) elem;
						row.setValue(Variant2.multiply(row, leftOperand));
						cal.Add(elem);
					} else {
						cal.Add(Variant2.multiply(elem, leftOperand));					
					}
				}
				return cal;
			} else return Variant2.multiply(lv, rv);
		}

	}
}
