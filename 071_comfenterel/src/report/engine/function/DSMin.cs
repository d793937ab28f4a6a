/*
 * Finds the smallest non-null value of the first argument over the rows of the dataset's current
 * group, filtered by the optional second argument, and returns the row holding it with that value
 * set; it returns null when all values are null or no rows remain.
 */
using System;
using com.fenterel.bases.util;
using com.fenterel.report.dataset;

namespace com.fenterel.report.engine.function {
	
	public class DSMin : DSFunction
	{
		public DSMin(){
		}
		
		public override System.Object calculate()
		{
			if (paramList.Count == 0)
			{
				throw new ReportError("min函数参数列表为空");
			}
			Expression obj0 = (Expression) paramList[0];
			Expression obj1 = null;
			if (paramList.Count > 1)
			{
				obj1 = (Expression) paramList[1];
			}
			Group grp = ds.CurrentGroup;
			Row row = null;
			System.Object min = null;
			grp = grp.filter(obj1);
			int n = grp.RowCount;
			for (int i = 0; i < n; i++)
			{
				Row r = grp.getRow(i);
				System.Object o = Variant2.getSingleValue(r.evaluate(obj0));
				if (o == null)
				{
					if (row == null)
						row = r;
					continue;
				}
				if (min == null)
				{
					min = o;
					row = r;
				}
				else
				{
					// A compare2 result above 0 means the stored minimum is larger; ties keep the
					// earlier row.
					if (Variant2.compare2(min, o) > 0)
					{
						min = o;
						row = r;
					}
				}
			}
			if (min != null)
			{
				row.setValue(min);
				return row;
			}
			else
			{
				return null;
			}
		}
	}
}
