/*
 * Orders dataset Row objects by evaluating one Expression on each row and comparing the two
 * results with Variant2.compare. In descending mode the sign is flipped, so a result of 3 becomes
 * -3.
 */
using System;

namespace com.fenterel.report.engine
{
	public class RowComparator:System.Collections.IComparer
	{
		protected internal Expression exp;
		protected internal System.Boolean desc;
		
		
		/// <summary>
		/// desc is passed by reference but only read; its value is copied into the field.
		/// </summary>
		public RowComparator(Expression exp, ref bool desc)
		{
			this.exp = exp;
			this.desc = desc;
		}
		
		public RowComparator(Expression exp)
		{
			this.exp = exp;
			this.desc = false;
		}

		public virtual int Compare(Object o1, Object o2)
		{
			com.fenterel.report.dataset.Row row1 = (com.fenterel.report.dataset.Row) o1;
			com.fenterel.report.dataset.Row row2 = (com.fenterel.report.dataset.Row) o2;
			int comp = Variant2.compare(row1.evaluate(exp), row2.evaluate(exp));
			if (desc)
			{
				comp = - comp;
			}
			return comp;
		}
	}
}
