/*
 * An expression node for the value of the cell set's current cell, which createNode builds for the
 * word value. Exp gives the current cell's Id, or null when there is none, and calculate reads
 * that cell's value with getValue(false). It reports itself as neither extended nor optimizable.
 */
using System;
using com.fenterel.bases.util;
using com.fenterel.report.exp2;
using com.fenterel.report.query;
using com.fenterel.report.query.function;

namespace com.fenterel.report.engine
{
	/// <summary>  报表格子集的当前格值
	/// </summary>
	public class CSCurrent : Node
	{
		protected internal override bool Extended
		{
			get
			{
				return false;
			}
			
		}
		public override string Exp
		{
			get
			{
				ExtCell curr = cs.Current;
				return (curr == null)?null:curr.Id;
			}
			
		}
		/// <summary> 一个格子集当前位置的格子的值
		/// </summary>
		protected internal ExtCellSet cs;
		

		public CSCurrent(ExtCellSet cs)
		{
			this.cs = cs;
		}
		/// <summary>得到现时位置的格子
		/// </summary>
		/// <returns>
		/// </returns>
		public override System.Object calculate()
		{
            return cs.Current.getValue(false);
        }

        protected internal override bool canOptimized()
        {
            return false;
        }
	}
}
