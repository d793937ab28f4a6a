/*
 * Finds one row among the root group's rows that matches per-column criteria, then evaluates the
 * first argument with that row as the current row and stores the result on it. The arguments after
 * the first come in triples of column expression, exact-match flag and value. The data source's
 * current row is saved before the search and put back on both the found and not-found paths.
 */
using System;
using System.Collections;

using com.fenterel.bases.util;
using com.fenterel.report.dataset;
using com.fenterel.report.unitdesc;
using com.fenterel.report.utils;
namespace com.fenterel.report.engine.function {

	public class DSRootBinarySelectOne : DSFunction {
		public DSRootBinarySelectOne() {
		}
		public override object calculate() {
			if (paramList.Count < 4 )
				throw new ReportError("rbselect函数参数至少为4个");
			Expression dataExp = (Expression)paramList[0];
			Group rootGroup = ds.RootGroup;
			IList rows = rootGroup.Rows;
			int size = paramList.Count;
			// Apart from the data expression, the arguments must form whole triples: 4 or 7
			// arguments pass, while 5 gives (5-1)%3=1 and fails.
			if ((size - 1) % 3 != 0)
				throw new ReportError("bselect函数参数个数错误");
			Row rs = null;
			int tmpSize=0;
			Expression[] colExps = null;
			bool[] isAcurates = null;
			object[] values = null;
			// For example, 7 arguments give 2 triples, read from indexes 1-3 and 4-6.
			tmpSize = (size - 1) / 3;
			colExps = new Expression[tmpSize];
			isAcurates = new bool[tmpSize];
			values = new object[tmpSize];
			int count = 0;
			for (int i = 0; i < tmpSize; i++) {
				Expression colExp = (Expression)paramList[3 * i+1];
				Expression isAcurateExp = (Expression)paramList[3 * i + 2];
				Expression valueExp = (Expression)paramList[3 * i + 3];
				if (valueExp == null)
					throw new ReportError("bselect函数第" + (3 * i + 4) + "个参数不能为null");
			
			// A null flag expression leaves matching non-exact, and a non-bool flag value is an
			// error.
			bool isAcurate = false; // 是否精确匹配
				if (isAcurateExp != null) {
					object isAcurateValue = Variant2.getValue(isAcurateExp.calculate());
					if (isAcurateValue is bool) {
						isAcurate = (bool)isAcurateValue;
					} else
						throw new ReportError("bselect函数第" + (3 * i + 3) + "个参数为boolean表达式");
				}
				colExps[count] = colExp;
				isAcurates[count] = isAcurate;
				// Each value is evaluated once here, before the search, and not once per row.
				values[count] = Variant2.getValue(valueExp.calculate());
				count++;
			}
			// 保存当前记录,查找结束后赋为当前记录
			Row currentRow=ds.CurrentRow; 
			// The search itself is done by DSBinarySelectOne.getAccordData over the root rows; a
			// null result means no row matched.
			rs = DSBinarySelectOne.getAccordData(rows, ds,  colExps, isAcurates, values, tmpSize);
			if (rs != null) {
				// The data expression reads fields from the current row, so the matched row must
				// be current before it is evaluated.
				ds.CurrentRow = rs;
				rs.setValue(dataExp.calculate());
				ds.CurrentRow=currentRow; //设置为当前记录
				return rs;
			} else {
				ds.CurrentRow=currentRow; //设置为当前记录
				// When nothing matches, ds.NullRow is returned instead of null, and the data
				// expression is never evaluated.
				return ds.NullRow;
			}
		}
	}
}
