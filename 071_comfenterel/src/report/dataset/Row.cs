/*
 * Gives access to one row of a DataSet by its row number. Reads and writes go straight to the
 * DataSet, which holds the column values. The row also keeps a separate value of its own.
 * Expressions are evaluated against the row by pointing the data set's CurrentRow at it before
 * calculating.
 */
using System;

using com.fenterel.bases.util;
using com.fenterel.report.engine;


namespace com.fenterel.report.dataset
{

	public  class Row:Variable
	{
		virtual public DataSet DataSet
		{
			get
			{
				return ds;
			}
			
		}
		virtual public int RowNo
		{
			get
			{
				return rowNo;
			}
			
		}
		private object[] RowData
		{
			get
			{
				return ds.getRowData(rowNo);
			}
			
		}
		protected internal DataSet ds;
		/// <summary>
		/// Held apart from the column data; only setValue and getValue touch it.
		/// </summary>
		protected internal object value_Renamed;
		protected internal int rowNo;
		public Row(DataSet ds, int rowNo)
		{
			this.ds = ds;
			this.rowNo = rowNo;
		}
		
		public virtual void  setData(int col, object data)
		{
			ds.setData(rowNo, col, data);
		}
		
		public virtual void  setDataInt(int col, int data)
		{
			ds.setData(rowNo, col, data);
		}
		
		public virtual void  setDataDouble(int col, double data)
		{
			ds.setData(rowNo, col, data);
		}
		
		public virtual void  setData(string colName, object data)
		{
			setData(ds.getColumnNo(colName), data);
		}
		
		public virtual void  setDataInt(string colName, int data)
		{
			setData(ds.getColumnNo(colName), data);
		}
		
		public virtual void  setDataDouble(string colName, double data)
		{
			setData(ds.getColumnNo(colName), data);
		}
		
		/// <summary>
		/// Column 0 gives the row number itself, and column n reads RowData index n-1, so column 1
		/// is index 0.
		/// </summary>
		public virtual object getData(int col)
		{
			if (col == 0)
				return this.rowNo;
			else
				return RowData[col - 1];
		}
		
		public virtual object getData(string colName)
		{
			// The data set turns the name into a column number, which is shifted by one as in
			// getData(int), so a name reads the same slot as its column number.
			return RowData[ds.getColumnNo(colName) - 1];
		}
		
		public virtual void  setValue(object theValue)
		{
			value_Renamed = theValue;
		}
	

		public virtual object getValue(bool dispValue)
		{
			return value_Renamed;
		}

		/// <summary>
		/// CurrentRow is left pointing at this row afterwards. Any result that is not a Boolean
		/// raises a ReportError.
		/// </summary>
		public virtual bool test(Expression exp)
		{
			ds.CurrentRow = this;
			object res = com.fenterel.report.engine.Variant2.getValue(exp.calculate());
			if (res is System.Boolean)
			{
				return((System.Boolean) res);
			}
			else
			{
				throw new ReportError("行过滤条件应返回布尔值");
			}
		}
		
		/// <summary>
		/// Saves and restores CurrentRow around the calculation, so the caller's current row is
		/// unchanged. If calculate throws, the restore does not run.
		/// </summary>
		public virtual object evaluate(Expression exp)
		{
			Row one = ds.CurrentRow;
			ds.CurrentRow = this;
			object res = exp.calculate();
			ds.CurrentRow = one;
			return res;
		}
	
		/// <summary>
		/// Unlike evaluate, CurrentRow is not restored, so this row stays current after the call.
		/// </summary>
		internal virtual object evaluate1(Expression exp)
		{
			ds.CurrentRow = this;
			object res = exp.calculate();
			return res;
		}
	}
	
	
}
