/*
 * Finds one row of the current group by binary search on one or more key columns and evaluates a
 * value expression on that row. The parameters are the value expression followed by triples of key
 * column expression, optional descending flag and target value, so the count must be 4, 7, 10 and
 * so on. Rows must already be sorted on those keys in the given directions, with the first key as
 * the major one.
 */
using System;
using System.Collections;
using com.fenterel.bases.util;
using com.fenterel.report.dataset;

namespace com.fenterel.report.engine.function {
	
	///<summary> 二分法用索引字段方式查找数据集指定的记录
	///</summary>
	public class DSBinarySelectOne:DSFunction {
		
		public DSBinarySelectOne() : base() {
		}
		
		/// <summary> 函数值计算</summary>
    /// <returns> 计算结果</returns>
    public override object calculate() {
			if (paramList.Count < 4) {
        throw new com.fenterel.bases.util.ReportError("bselect函数参数至少为4个");
			}
			Expression param = (Expression)paramList[0];
			
			Group g = ds.CurrentGroup;
			IList data = g.Rows;
			int paramCount = paramList.Count;
			// With 7 parameters, (7 - 1) % 3 is 0 and two key columns follow; 5 parameters fail
			// here.
			if ((paramCount - 1) % 3 != 0) {
        throw new ReportError("bselect函数参数个数错误");
			}
			Row r = null;
			//字段个数
			int columnCount = 0;
			//对应数据集字段数组
			Expression[] column = null;
			//对应数据集字段是否降序
			bool[] desc = null;
			//数据集对应数据集的值
			object[] value = null;
			columnCount = (paramCount - 1) / 3;
			column = new Expression[columnCount];
			desc = new bool[columnCount];
			value = new object[columnCount];
			
			int k = 0;
			for (int i = 0; i < columnCount; i++) {
				Expression left = (Expression)paramList[3 * i + 1];
				Expression desPrm = (Expression)paramList[3 * i + 2];
				Expression right = (Expression)paramList[3 * i + 3];
				if (right == null) {
        // Error numbers are 1-based parameter positions: the target of triple i sits at 3i + 4 and
        // its flag at 3i + 3.
        throw new ReportError("bselect函数第" + (3 * i + 4) + "个参数不能为null");
				}
				bool des = false;
				if (desPrm != null) {
					object ox = Variant2.getValue(desPrm.calculate());
					if (ox is bool) {
						des = (bool)ox;
					}
					else {
        throw new ReportError("bselect函数第" + (3 * i + 3) + "个参数为boolean表达式");
					}
				}
				column[k] = left;
				desc[k] = des;
				// Targets are evaluated before the search, while the original current row is still
				// set.
				value[k] = Variant2.getValue(right.calculate());
				k++;
			}
			
			
			// The search moves the current row, so it is saved here and restored on both outcomes;
			// a matched row is made current only while param is evaluated and stored on it.
			Row cur = ds.CurrentRow;
			
			r = getAccordData(data, ds, column, desc, value, columnCount);
			
			if (r != null) {
				ds.CurrentRow = r;
				r.setValue(param.calculate());
				ds.CurrentRow = cur;
				return r;
			}
			else {
				ds.CurrentRow = cur;
				return ds.NullRow;
			}
		}
		
		/// <summary>
		/// Narrows [low, high] one key at a time. A binary search on key k finds an equal row, the
		/// range is widened to the full run of equal keys, and the next key is searched inside that
		/// run; an empty group or a key with no match gives null. Example, with rows (1,x), (2,a),
		/// (2,b), (2,c), (3,y) sorted ascending and targets (2,c): key A hits row 2 and widens to
		/// rows 1-3. Key B at mid 2 compares c with b, which moves low to 3, and row 3 matches.
		/// Earlier keys re-searched inside their own run match at once.
		/// </summary>
		internal static Row getAccordData(IList data, DataSet ds, Expression[] paramColumn, bool[] paramDesc, object[] paramValue, int paramCount) {
			int low = 0;
			int high = data.Count - 1;
			for (int i = 0; i < paramCount; i++) {
				for (int k = 0; k <= i; k++) {
					while (low <= high) {
						int mid = (low + high) / 2;
						Row r = (Row)data[mid];
						ds.CurrentRow = r;
						object obj = Variant2.getValue(paramColumn[k].calculate());
						int chkRes = Variant2.compare2(paramValue[k], obj);
						// A positive comparison moves up an ascending range and down a descending
						// one; a negative comparison does the opposite.
						if (chkRes > 0) {
							if (paramDesc[k]) {
								high = mid - 1;
							}
							else {
								low = mid + 1;
							}
						}
						else if (chkRes < 0) {
							if (paramDesc[k]) {
								low = mid + 1;
							}
							else {
								high = mid - 1;
							}
						}
						else {
							//和中间记录相同
							if (k + 1 == paramCount) {
								//返回
								return r;
							}
							else {
								int lo = mid;
								// The run of equal keys is found by stepping linearly from mid in
								// both directions, staying inside the current range.
								while (lo > low && equalsAt(data, ds, paramColumn[k], paramValue[k], lo - 1)) {
									lo--;
								}
								int hi = mid;
								while (hi < high && equalsAt(data, ds, paramColumn[k], paramValue[k], hi + 1)) {
									hi++;
								}
								low = lo;
								high = hi;
								break;
							}
						}
					}
					if (low > high) {
						return null;
					}
				}
			}
			return null;
		}
		
		private static bool equalsAt(IList data, DataSet ds, Expression column, object value, int index) {
			ds.CurrentRow = (Row)data[index];
			return Variant2.compare2(value, Variant2.getValue(column.calculate())) == 0;
		}
	}
}
