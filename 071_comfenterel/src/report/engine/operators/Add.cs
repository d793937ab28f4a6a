using System.Collections;
using com.fenterel.bases.util;
using com.fenterel.report.dataset;
namespace com.fenterel.report.engine.operators {
	/*
	* The plus added two operands
	*/
	public class Add : Node {
		// add operator
		public override bool Operator {
			get {
				return true;
			}
		}
		public override string Exp {
			get {
				if(right==null)
					throw new com.fenterel.bases.util.ReportError("加操作缺少右操作数");
				if(left==null)
					return right.Exp;
				else
					return "("+left.Exp+"+"+right.Exp+")";
			}
		}
		public Add() {
			priority = 10;
		}

		/*
		 * 1.left null return right value
		 * 2.not empty sum two operand
		 * 3.only one operand is list,the other is added to each element
		 */
		public override object calculate() {
			// Unary plus: with no left operand the right value is returned as it is.
			if(right==null)
				throw new com.fenterel.bases.util.ReportError("加操作缺少右操作数");
			if(left==null)
				return right.calculate();
			object leftObj = left.calculate();
			object rightObj = right.calculate();
			IList target = null;
			object targetValue = null;
			bool isLeftTarget = true;
			// The element-wise path is used only when exactly one side is a list; two lists or two
			// scalars go to Variant2.add.
			if(leftObj is IList&&!(rightObj is IList)) {
				target = (IList)leftObj;
				targetValue = rightObj;
				isLeftTarget = true;
			} else if(!(leftObj is IList)&&rightObj is IList) {
				target = (IList)rightObj;
				targetValue = leftObj;
				isLeftTarget = false;
			}
			if(target!=null) {
				int len = target.Count;
				IList result = new ArrayList(len);
				for(int i =0;i<len;i++) { //carefull:can not invoke tmp.setValue(lst.value)
					object tmp = target[i];//iteration of all elements in the list
					// Group and Row elements are changed in place and the same object goes into
					// the result, so the source list is changed as well.
					if(tmp is Group) {
						Group tmpGroup = (Group)tmp;
						// The operand order is kept, so for strings "a"+list gives "a" in front of
						// each element.
						tmpGroup.setValue(isLeftTarget?Variant2.add(tmpGroup,targetValue):Variant2.add(targetValue,tmpGroup));
						result.Add(tmp);
					} else if(tmp is Row) {
						Row row = (Row)tmp;
						row.setValue(isLeftTarget?Variant2.add(row,targetValue):Variant2.add(targetValue,row));
						result.Add(tmp);
					} else {
						result.Add(isLeftTarget?Variant2.add(tmp,targetValue):Variant2.add(targetValue,tmp));
					}
				}
				return result;
			}
			return Variant2.add(leftObj,rightObj);
		}

	}
}
