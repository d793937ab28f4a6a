/*
 * Report function group(...) that asks the data set's current Group to split itself by the given
 * expressions and returns the groups it produces. calculate reads up to six entries of paramList
 * and passes the first four to Group.group. When a display expression is given, it evaluates that
 * expression once per group with the group made current, then reorders the groups by those values
 * with binaryInsertSort. The result is one Group, a list of groups, or the data set's NullGroup,
 * which is also made current when nothing was produced.
 */
namespace com.fenterel.report.engine.function {
	using DataSet = com.fenterel.report.dataset.DataSet;
	using ExtendedFunction = com.fenterel.report.engine.function.ExtendedFunction;
	using Group = com.fenterel.report.dataset.Group;
	using ReportError = com.fenterel.bases.util.ReportError;
	using Variant2 = com.fenterel.bases.util.Variant2;
	using System;
	using System.Collections;
	using DSFunction = com.fenterel.report.engine.function.DSFunction;

	/// <summary> 数据集函数 group( <分组表达式><分组条件><排序表达式><显示表达式><是否逆序>)
	/// 根据数据集的分组定义建立数据集分组，并返回当前组
	/// 如果有显示表达式就返回显示表达式的值数组，每个数组元素的0项目是显示表达式的值，1项是对应于该值的组对象
	/// 
	/// </summary>
	public class DSGroup : DSFunction {
		/// <summary>
		/// The group that group() subdivides is whichever group the data set has current when
		/// calculate runs.
		/// </summary>
		internal virtual com.fenterel.report.dataset.Group Group {
			get {
				return ds.CurrentGroup;
			}
			
		}
		protected internal override bool Extended {
			get {
				return true;
			}
			
		}
		public DSGroup() {
		}
		public override System.Object calculate() {
			if (paramList.Count == 0) {
				throw new com.fenterel.bases.util.ReportError("group函数参数列表为空");
			}
			Expression exp1 = (Expression) paramList[0];
			Expression exp2 = null;
			Expression exp3 = null;
			if (paramList.Count > 1) {
				exp2 = (Expression) paramList[1];
				// A constant condition that evaluates to null counts as no condition, so
				// Group.group receives null for it.
				if (exp2 != null && exp2.ConstantExpression && exp2.calculate() == null)
					exp2 = null;
			}
			if (paramList.Count > 2) {
				exp3 = (Expression) paramList[2];
			}
			Expression exp4 = null;
			if (paramList.Count > 3) {
				exp4 = (Expression) paramList[3];
			}

			Group thisGroup = Group;
			System.Collections.IList resultList = thisGroup.group (exp1, exp2, exp3, exp4);

			// 只分组的情况就是returnList.size()==0
			if (resultList.Count != 0) {
				Expression displayExp = null;
				Expression isDescNumExp = null; //是否逆序
				int rSize = resultList.Count;
				if (paramList.Count > 4) {
					displayExp = (Expression) paramList[4];
				}
				if (paramList.Count > 5) {
					isDescNumExp = (Expression) paramList[5];
				}
				if (displayExp != null) { // 带有显示表达式的

					// 根据组的顺序建显示表达式的值列表
					System.Object temp = null;
					System.Object[] valueAndGNos = new System.Object[rSize];
					for (int i = 0; i < rSize; i ++) {
						Group tg = (Group) resultList[i];
						// Each group is made current before displayExp is evaluated so the
						// expression sees that group's rows. After the loop the data set is left
						// on the last group of the list.
						ds.CurrentGroup = tg;
						// 记录值和组对象对，是显示表达式的当前值和组对象的对应关系
						temp = new System.Object[]{(System.Object)Variant2.getValue(displayExp.calculate()), tg};
						valueAndGNos[i] = temp;
					}

					// 对组排序，根据组的排序值顺序重构resultList
					bool isDescNumber = false;
					if (isDescNumExp != null) {
						System.Object flag = Variant2.getValue(isDescNumExp.calculate());
						if (!(flag is System.Boolean))
							throw new com.fenterel.bases.util.ReportError("group函数第5个参数为布尔类型");
						isDescNumber = (System.Boolean) flag;
					}
					binaryInsertSort(valueAndGNos, isDescNumber);
					// 取组，组员是数组{值，组}
					for (int i = 0; i < rSize; i ++) {
						temp = valueAndGNos[i];
						// The list returned by Group.group is rewritten in place, so the caller
						// receives that same list object in sorted order.
						resultList[i] = ((System.Object[]) temp)[1];
					}
				}
			}
			// 返回的数据结果要求按顺序编号，所以不能用hashtable存.如果将组按照序列存在arraylist里，
			//那么这个序列号应该是自动产生的，而不是数据结果集的序列号
			if (resultList.Count == 1) {
				return resultList[0];
			}
			else if (resultList.Count == 0) {
				Group array1 = ds.NullGroup;
				ds.CurrentGroup = array1;
				return array1;
			}
			else
				return resultList;
		}
		
		/// <summary>
		/// Stable binary insertion sort of {value, group} pairs by element 0 using
		/// Variant2.compare2; an equal value is placed after the existing ones, so ties keep their
		/// original order. Example, ascending, values 3,1,3: 1 is inserted at position 0 giving
		/// 1,3,3, and the second 3 stays after the first.
		/// </summary>
		internal static void  binaryInsertSort(System.Object[] l, bool desc) {
			int _count = l.Length;
			
			for (int i = 1; i < _count; ++ i) {
				// insert a[i]
				int low = 0, high = i - 1;
				System.Object[] ai = (System.Object[]) l[i];
				System.Object v = ai[0];
				while (low <= high) {
					int middle = (low + high) >> 1;
					System.Object[] vi = (System.Object[]) l[middle];
					int cmp = com.fenterel.bases.util.Variant2.compare2(v, vi[0]);
					// Descending mode mirrors the test, so a larger value moves left while an
					// equal one still goes right.
					if (desc) {
						if (cmp > 0)
							high = middle - 1;
						else
							low = middle + 1;
					}
					else {
						if (cmp < 0)
							high = middle - 1;
						else
							low = middle + 1;
					}
				}
				// insert
				System.Object ins = l[i];
				for (int j = i; j > low; -- j) {
					l[j] = l[j - 1];
				}
				l[low] = ins;
			}
		}
	}
}
