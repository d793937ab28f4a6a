/*
 * Implements select_one. It picks one row from the dataset's current group with select1, using the
 * optional condition given as the second parameter. That row becomes the current row, the first
 * parameter's value is stored on it, and the row itself is returned.
 */
using System;
using com.fenterel.report.dataset;
using com.fenterel.bases.util;

namespace com.fenterel.report.engine.function
{
	
	public class DSSelectOne:DSFunction
	{
		
		protected internal override bool Extended
		{
			get
			{
				return true;
			}
			
		}
		
		public DSSelectOne()
		{
		}
		
		public override System.Object calculate()
		{
			// Only the first parameter is required; it is the value expression.
			if (paramList.Count == 0)
			{
				throw new ReportError("select_one函数参数列表为空");
			}
			
			Expression vExp = (Expression) paramList[0];
			Expression cExp = null;
			if (paramList.Count > 1)
			{
				cExp = (Expression) paramList[1];
			}
			
			Group curGroup = ds.CurrentGroup;
			Row row = curGroup.select1(cExp);
			// The row is made current before vExp is calculated, so that calculation runs with
			// this row as ds.CurrentRow.
			ds.CurrentRow = row;
			row.setValue(vExp.calculate());
			return row;
		}
		
		public override bool hasSelectOne()
		{
			return true;
		}
	}
}
