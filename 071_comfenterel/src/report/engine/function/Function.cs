/*
 * Two report functions. Min reduces its first argument, either a list or a single value, to the
 * smallest non-null element according to Variant2.compare. MaxWidth returns the widest string in
 * the current cell's column.
 */
using System.Collections;
using com.fenterel.bases.util;
namespace com.fenterel.report.engine.function {			
	public class Min : Function {
		public Min() {
		}
		public override object calculate() {
			if(paramList.Count==0) {
				throw new com.fenterel.bases.util.ReportError("最小值函数参数列表为空");
			}
			Expression exp = (Expression)paramList[0];
			if(exp==null) {
				throw new com.fenterel.bases.util.ReportError("最小值函数出现无效参数");
			}
			object obj = Variant2.getValue(exp.calculate());
			object min = null;
			// A non-list value is returned as it is. An empty list, or one holding only nulls,
			// yields null.
			if(obj is IList) {
				IList lst = (IList)obj;
				for(int i=0,len=lst.Count;i<len;i++) {
					object each = Variant2.getSingleValue(lst[i]);
					if(each==null)
						continue; //ignore,null value
					else if(min==null)
						min = each; //assign
					else {
						if(Variant2.compare(min,each)>0) {
							min = lst[i];
						}
					}
				}
			} else {
				min = obj;
			}
			return min;
		}


	}
	public class MaxWidth : Function {
		public MaxWidth() {
		}
		public override object calculate() {
			ExtCell current = cs.Current;
			int col = current.Col;
			int maxWidth = 0;
			// Rows run from 1 to RowSize-1. Null cells, merged cells and cells holding non-string
			// values are skipped, so a column with no strings gives 0.
			for(int i=1,len = cs.RowSize;i<len;i++) {
				ExtCell c = cs.getCell(i,col);
				if(c!=null&&!c.MergeCell) {
					object obj = c.getValue(true);
					if(obj is string) {
						int cellWidth = width((string)obj);
						if(cellWidth>maxWidth)
							maxWidth = cellWidth;
					}
				}
			}
			return maxWidth;
		}
		private int width(string s) {
			int w = 0;
			for(int i=0,len=s.Length;i<len;i++) {
				char c = s[i];
				// Characters above 255 count as two units and all others as one, so "ab" plus one
				// CJK character gives 1+1+2 = 4.
				w += c>255?2:1;
			}
			return w;
		}
		protected internal override bool canOptimized() {
			return false;
		}
	}
}
