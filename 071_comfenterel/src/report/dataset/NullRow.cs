/*
 * Implements a Row whose writes are all ignored and whose reads all return null. It is built with
 * row number -1, so it points at no real row of the data set, and DSSelect returns it when a
 * selection leaves no rows.
 */
using System;

using com.fenterel.bases.util;
using com.fenterel.report.engine;


namespace com.fenterel.report.dataset
{
	
	public  class NullRow:Row
	{
		private object[] RowData
		{
			get
			{
				return null;
			}
			
		}
		public NullRow(DataSet ds):base(ds, - 1)
		{
		}
		
		public override void  setData(int col, object data)
		{
			
		}
		
		public override void  setData(string colName, object data)
		{
		}
		
		public override object getData(int col)
		{
			return null;
		}
		
		
		public override object getData(string colName)
		{
			return null;
		}
		
		public override void  setValue(object value)
		{
		}
		
		public override System.Object getValue(bool dispValue)
		{
			return null;
		}
	}
	
}
