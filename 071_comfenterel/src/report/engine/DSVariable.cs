/*
 * Evaluates a reference to one column of a data set. calculate reads that column from the data
 * set's current row, and Exp renders the computed value through Variant2 rather than the reference
 * itself. The column is fixed in one of two ways: by number at construction, or by name, which is
 * turned into a number only when DS is assigned while no number is set.
 */
using System;
using DataSet = com.fenterel.report.dataset.DataSet;
using Row = com.fenterel.report.dataset.Row;
using ReportError = com.fenterel.bases.util.ReportError;
namespace com.fenterel.report.engine
{
	
	/// <summary> 表示记录集引用（ext cell引用参数数据集栏目）的参数/o
	/// </summary>
	[Serializable]
	public class DSVariable:Node
	{
		public virtual com.fenterel.report.dataset.DataSet DS
		{
			get
			{
				return ds;
			}
			set
			{
				this.ds = value;
				// Only a column still at -1 is resolved here. A variable built with the name
				// constructor therefore needs DS assigned before calculate, so that colNo holds a
				// real column number.
				if (colNo == - 1)
				{
					colNo = value.getColumnNo(colName);
				}
			}
			
		}
		public virtual int ColNo
		{
			get
			{
				return colNo;
			}
			
		}
		override protected internal bool Extended
		{
			get
			{
				return false;
			}
			
		}
		public override System.String Exp
		{
			get
			{
				return Variant2.getExp(calculate());
			}
			
		}
		
		/// <summary> 数据集列号/o</summary>
		protected internal int colNo = - 1;
		protected internal System.String colName = null;
		// 数据集计算专用变量
		protected internal DataSet ds;
		
		/// <summary> 构造函数/o
		/// </summary>
		public DSVariable(DataSet ds, int colNo)
		{
			this.ds = ds;
			this.colNo = colNo;
		}
		/// <summary> 构造函数/o
		/// </summary>
		public DSVariable(DataSet ds, System.String colName)
		{
			this.ds = ds;
			this.colName = colName;
		}

        /// <summary> 取当前对象计算
        /// </summary>
        public override System.Object calculate()
        {
            Row row = ds.CurrentRow;
            // With no current row the result is null rather than an error.
            if (row != null)
            {
                return row.getData(colNo);
            }
            return null;
        }
		/// <summary> 单元格计算优化时，数据集引用参数当成常量对待。
		/// 因为在计算时会在build方法中被替换，而不应在计量优化时被优化。
		/// </summary>
		protected internal override bool canOptimized()
		{
			return false;
		}

        public override bool isDSFunction()
        {
            return true;
        }
	}
}
