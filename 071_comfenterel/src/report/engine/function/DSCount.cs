/*
 * Counts the rows in the dataset's current group that pass the optional filter given as the first
 * parameter. With no parameter, filter receives null.
 */
using System;
using com.fenterel.report.dataset;

namespace com.fenterel.report.engine.function
{
	
	public class DSCount:DSFunction
	{
		
		public DSCount()
		{
		}
		
		public override System.Object calculate()
		{
			Expression exp = null;
			if (paramList.Count > 0)
			{
				exp = (Expression) paramList[0];
			}
			
			Group cs = ds.CurrentGroup;
			cs = cs.filter(exp);
			
			return cs.RowCount;
		}
	}
}
