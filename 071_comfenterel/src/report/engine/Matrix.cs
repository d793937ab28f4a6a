/*
 * A resizable grid of objects kept as an outer array of row arrays. Every row has the same length,
 * and rowSize and colSize mirror the outer length and the row length. Row operations build a new
 * outer array, while column operations replace each row array in place. A row array obtained from
 * getRow therefore no longer belongs to the matrix after any column change. Several members read
 * the width from row 0, so the grid needs at least one row.
 */
using System;
namespace com.fenterel.report.engine
{
	public class Matrix:System.ICloneable
	{
		virtual public int RowSize
		{
			//*调整数组大小
			
			get
			{
				return rowSize;
			}
			
			set
			{
				// Zero or negative sizes are rejected; an equal size leaves the data as it is.
				if (!(value > 0))
					throw new System.SystemException();
				Object[] old_data = data;
				int old_rowSize = old_data.Length;
				Object[] new_Data;
				if (old_rowSize > value)
				{
					// Shrinking keeps the first value rows and drops the rest.
					new_Data = new Object[value];
					System.Array.Copy((System.Array) old_data, 0, (System.Array) new_Data, 0, value);
					data = new_Data;
				}
				else if (old_rowSize < value)
				{
					new_Data = new Object[value];
					// Growing keeps the existing row arrays and appends empty rows as wide as row
					// 0.
					int old_colSize = ((Object[]) old_data[0]).Length;
					System.Array.Copy((System.Array) old_data, 0, (System.Array) new_Data, 0, old_rowSize);
					for (int i = old_rowSize; i < value; i++)
						new_Data[i] = new Object[old_colSize];
					data = new_Data;
				}
				
				rowSize = value;
			}
			
		}
		virtual public int ColSize
		{
			
			get
			{
				return colSize;
			}
			
			set
			{
				if (!(value > 0))
					throw new System.SystemException();
				Object[] old_data = data;
				int old_colSize = ((Object[]) old_data[0]).Length;
				if (old_colSize != value)
				{
					// Each row is rebuilt at the new width, copying the first min(old, new) cells.
					// Shrinking drops cells on the right, and growing leaves nulls there.
					int resColSize = (old_colSize > value)?value:old_colSize;
					int old_rowSize = old_data.Length;
					for (int i = 0; i < old_rowSize; i++)
					{
						Object[] new_Rowdata = new Object[value];
						System.Array.Copy((System.Array) ((Object[]) old_data[i]), 0, (System.Array) new_Rowdata, 0, resColSize);
						old_data[i] = new_Rowdata;
					}
				}
				colSize = value;
			}
			
		}
		private Object[] data;
		private int rowSize;
		private int colSize;
		
		public Matrix(int rowSize, int colSize)
		{
			if (rowSize <= 0 || colSize <= 0)
				throw new System.SystemException();
			this.rowSize = rowSize;
			this.colSize = colSize;
			// The outer array is typed Object[] and holds Object[] rows, hence the casts
			// throughout.
			data = new Object[rowSize][];
			for (int i = 0; i < rowSize; i++)
			{
				data[i] = new Object[colSize];
			}
		}
		
		/// <summary>
		/// Default grid of 20 rows and 10 columns.
		/// </summary>
		public Matrix():this(20, 10)
		{
		}
		
		public virtual void  setSize(int rowSize, int colSize)
		{
			// Rows are resized first. Rows added here take the old width and are then widened
			// along with all the others by ColSize.
			RowSize = rowSize;
			ColSize = colSize;
		}
		
		
		public virtual void set_Renamed(int row, int col, Object obj)
		{
			// There is no bounds check here; an out-of-range row or col throws from the array
			// access.
			Object[] obj1 = (Object[]) data[row];
			
			obj1[col] = obj;
		}
		
		public virtual Object get_Renamed(int row, int col)
		{
			Object[] obj = (Object[]) data[row];
			return obj[col];
		}
		
		public virtual Object[] getRow(int row)
		{
			return (Object[]) data[row];
		}
		
		/// <summary>
		/// Inserts one empty row before index, which may range from 0 to the row count. For 3 rows,
		/// addRow(1) keeps row 0, moves rows 1 and 2 to 2 and 3, and puts the new row at 1.
		/// </summary>
		public virtual void  addRow(int index)
		{
			Object[] old_data = data;
			int old_rowSize = old_data.Length;
			int old_colSize = ((Object[]) old_data[0]).Length;
			Object[] new_Data = new Object[old_rowSize + 1];
			System.Array.Copy((System.Array) old_data, 0, (System.Array) new_Data, 0, index);
			int m = old_rowSize - index;
			if (m > 0)
				System.Array.Copy((System.Array) old_data, index, (System.Array) new_Data, index + 1, m);
			new_Data[index] = new Object[old_colSize];
			data = new_Data;
			rowSize++;
		}
		
		/// <summary>
		/// Inserts one null cell into every row before column index; addCol() passes ColSize to
		/// append at the right.
		/// </summary>
		public virtual void  addCol(int index)
		{
			Object[] old_data = data;
			int old_rowSize = old_data.Length;
			int old_colSize = ((Object[]) old_data[0]).Length;
			int m = old_colSize - index;
			for (int i = 0; i < old_rowSize; i++)
			{
				Object[] new_Rowdata = new Object[old_colSize + 1];
				System.Array.Copy((System.Array) ((Object[]) old_data[i]), 0, (System.Array) new_Rowdata, 0, index);
				if (m > 0)
					System.Array.Copy((System.Array) ((Object[]) old_data[i]), index, (System.Array) new_Rowdata, index + 1, m);
				old_data[i] = new_Rowdata;
			}
			colSize++;
		}
		
		public virtual void  addRow()
		{
			addRow(RowSize);
		}
		
		public virtual void  addCol()
		{
			addCol(ColSize);
		}
		
		/// <summary>
		/// Works like addRow but inserts count empty rows starting at index; a count of 0 returns
		/// without copying.
		/// </summary>
		public virtual void  addRows(int index, int count)
		{
			if (count == 0)
				return ;
			Object[] old_data = data;
			int old_rowSize = old_data.Length;
			int old_colSize = ((Object[]) old_data[0]).Length;
			Object[] new_Data = new Object[old_rowSize + count];
			System.Array.Copy((System.Array) old_data, 0, (System.Array) new_Data, 0, index);
			int m = old_rowSize - index;
			if (m > 0)
				System.Array.Copy((System.Array) old_data, index, (System.Array) new_Data, index + count, m);
			for (int i = index; i < index + count; i++)
				new_Data[i] = new Object[old_colSize];
			
			data = new_Data;
			rowSize += count;
		}
		
		public virtual void  addCols(int index, int count)
		{
			if (count == 0)
				return ;
			Object[] old_data = data;
			int old_rowSize = old_data.Length;
			int old_colSize = ((Object[]) old_data[0]).Length;
			int m = old_colSize - index;
			for (int i = 0; i < old_rowSize; i++)
			{
				Object[] new_Rowdata = new Object[old_colSize + count];
				System.Array.Copy((System.Array) ((Object[]) old_data[i]), 0, (System.Array) new_Rowdata, 0, index);
				if (m > 0)
					System.Array.Copy((System.Array) ((Object[]) old_data[i]), index, (System.Array) new_Rowdata, index + count, m);
				old_data[i] = new_Rowdata;
			}
			colSize += count;
		}
		public virtual void  addCols(int index, int count, int beginRow, int endRow)
		{
			this.addCols(index, count, beginRow, endRow, true);
		}
		
		/// <summary>
		/// Only rows beginRow..endRow get count nulls inserted at index. All other rows keep their
		/// cells in place and get the nulls appended at the end, so the grid stays rectangular. Row
		/// 0 outside the range is the exception when alignColHead is true: it gets the same
		/// insertion as the range. Example with 3 columns, index 1, count 2: a row in range becomes
		/// [a,null,null,b,c], and a row outside becomes [a,b,c,null,null].
		/// </summary>
		public virtual void  addCols(int index, int count, int beginRow, int endRow, bool alignColHead)
		{
			if (count == 0)
				return ;
			Object[] old_data = data;
			int old_rowSize = old_data.Length;
			int old_colSize = ((Object[]) old_data[0]).Length;
			int m = old_colSize - index;
			for (int i = 0; i < old_rowSize; i++)
			{
				Object[] new_Rowdata = new Object[old_colSize + count];
				if (i >= beginRow && i <= endRow)
				{
					System.Array.Copy((System.Array) ((Object[]) old_data[i]), 0, (System.Array) new_Rowdata, 0, index);
					if (m > 0)
						System.Array.Copy((System.Array) ((Object[]) old_data[i]), index, (System.Array) new_Rowdata, index + count, m);
				}
				else if (i == 0)
				{
					if (alignColHead)
					{
						System.Array.Copy((System.Array) ((Object[]) old_data[0]), 0, (System.Array) new_Rowdata, 0, index);
						if (m > 0)
							System.Array.Copy((System.Array) ((Object[]) old_data[i]), index, (System.Array) new_Rowdata, index + count, m);
					}
					else
					{
						System.Array.Copy((System.Array) ((Object[]) old_data[0]), 0, (System.Array) new_Rowdata, 0, old_colSize);
					}
				}
				else
				{
					System.Array.Copy((System.Array) ((Object[]) old_data[i]), 0, (System.Array) new_Rowdata, 0, old_colSize);
				}
				old_data[i] = new_Rowdata;
			}
			colSize += count;
		}
		
		/// <summary>
		/// Removes the row at index by copying the rows before and after it into an outer array one
		/// shorter.
		/// </summary>
		public virtual void  deleteRow(int index)
		{
			Object[] old_data = data;
			int old_rowSize = old_data.Length;
			Object[] new_Data = new Object[old_rowSize - 1];
			System.Array.Copy((System.Array) old_data, 0, (System.Array) new_Data, 0, index);
			int m = old_rowSize - index - 1;
			if (m > 0)
				System.Array.Copy((System.Array) old_data, index + 1, (System.Array) new_Data, index, m);
			
			data = new_Data;
			rowSize--;
		}
		
		public virtual void  deleteCol(int index)
		{
			Object[] old_data = data;
			int old_rowSize = old_data.Length;
			int old_colSize = ((Object[]) old_data[0]).Length;
			// m counts the cells to the right of the deleted column, which shift one place left.
			int m = old_colSize - index - 1;
			for (int i = 0; i < old_rowSize; i++)
			{
				Object[] new_Rowdata = new Object[old_colSize - 1];
				System.Array.Copy((System.Array) ((Object[]) old_data[i]), 0, (System.Array) new_Rowdata, 0, index);
				if (m > 0)
					System.Array.Copy((System.Array) ((Object[]) old_data[i]), index + 1, (System.Array) new_Rowdata, index, m);
				old_data[i] = new_Rowdata;
			}
			colSize--;
		}
		
		public virtual Object Clone()
		{
			try
			{
				// MemberwiseClone copies the size fields. The outer array and every row array are
				// then copied, so the two matrices can be resized and edited independently,
				// although the cell objects themselves are shared.
				Matrix matrix = (Matrix) this.MemberwiseClone();
				matrix.data = new Object[data.Length];
				data.CopyTo((System.Array) matrix.data, 0);
				for (int i = 0; i < data.Length; i++)
				{
					matrix.data[i] = new Object[((Object[]) data[i]).Length];
					((Object[]) data[i]).CopyTo((System.Array) ((Object[]) matrix.data[i]), 0);
				}
				return matrix;
			}
			catch (System.Exception e)
			{
				// Any failure during copying is rethrown as ReportError carrying the original
				// exception.
				throw new com.fenterel.bases.util.ReportError(e.Message, e);
			}
		}
	}
}
