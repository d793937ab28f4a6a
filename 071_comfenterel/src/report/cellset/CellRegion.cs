/*
 * Represents a rectangular block of cells by inclusive top and bottom rows and left and right
 * columns. The block can be built from coordinates, from cell positions, or by parsing a merge
 * string of the form "row,col" or "row1,col1-row2,col2". Every multi-corner path goes through the
 * public set_Renamed, which puts the corners in order. The rest of the class is containment and
 * intersection tests on those four edges. Intersections come back either as a new region or
 * written into a region the caller passes in, so no object is allocated; toMergeString writes the
 * same format the string constructor reads.
 */
using System;
namespace com.fenterel.report.cellset
{
	
	/// <summary>
	/// 单元格范围,只表示一个合并格,被用于CellSet对合并格的维护
	/// </summary>
	[Serializable]
	public class CellRegion
	{
		/// <summary>
		/// Width and Height count both edges, so a single cell has width 1, and left 2 with right 4
		/// gives 3.
		/// </summary>
		virtual public int Width
		{
			get
			{
				return right - left + 1;
			}
			
		}
		virtual public int Height
		{
			get
			{
				return bottom - top + 1;
			}
			
		}
		virtual public int Left
		{
			get
			{
				return this.left;
			}
			
		}
		virtual public int Right
		{
			get
			{
				return this.right;
			}
			
		}
		virtual public int Top
		{
			get
			{
				return this.top;
			}
			
		}
		virtual public int Bottom
		{
			get
			{
				return this.bottom;
			}
			
		}
		
		//右下角列
		public int right = 0;
		
		//右下角行
		public int bottom = 0;
		
		//左上角列
		public int left = 0;
		
		//左上角行
		public int top = 0;
		
		/// <summary>
		/// All edges stay 0, which is the single cell at row 0, column 0.
		/// </summary>
		public CellRegion()
		{
		}
		/// <summary>
		/// Digits are read left to right as unsigned decimals, and an empty number reads as 0. For
		/// example, "3,2-5,4" gives top 3, left 2, bottom 5, right 4, and "5,4-3,2" is put in order
		/// to the same region.
		/// </summary>
		public CellRegion(System.String merge)
		{
			char ch;
			int index = 0;
			int ll = merge.Length;
			int row1 = 0, col1 = 0, row2 = 0, col2 = 0;
			while (index < ll && ((ch = merge[index]) <= '9' && ch >= '0'))
			{
				row1 = row1 * 10 + ch - '0';
				index++;
			}
			// A character other than the expected separator after a number throws SystemException.
			if (merge[index] != ',')
				throw new System.SystemException("非法合并串表示");
			index++;
			while (index < ll && ((ch = merge[index]) <= '9' && ch >= '0'))
			{
				col1 = col1 * 10 + ch - '0';
				index++;
			}
			// Ending right after the first column number means the single-cell form.
			if (index == ll)
			{
				set_Renamed(row1, col1);
			}
			else
			{
				if (merge[index] != '-')
					throw new System.SystemException("非法合并串表示");
				index++;
				while (index < ll && ((ch = merge[index]) <= '9' && ch >= '0'))
				{
					row2 = row2 * 10 + ch - '0';
					index++;
				}
				
				if (merge[index] != ',')
					throw new System.SystemException("非法合并串表示");
				index++;
				
				while (index < ll && ((ch = merge[index]) <= '9' && ch >= '0'))
				{
					col2 = col2 * 10 + ch - '0';
					index++;
				}
				
				// Nothing may follow the second column number.
				if (!(index == ll))
					throw new System.SystemException("非法合并串表示");
				set_Renamed(row1, col1, row2, col2);
			}
		}
		public CellRegion(CellPosition cp1)
		{
			set_Renamed(cp1.row, cp1.col);
		}
		public CellRegion(int row, int col)
		{
			set_Renamed(row, col);
		}
		/// <summary>
		/// No ordering is needed, because both edges of each axis take the same value.
		/// </summary>
		private void  set_Renamed(int row, int col)
		{
			this.top = row;
			this.bottom = row;
			this.left = col;
			this.right = col;
		}
		public CellRegion(CellPosition cp1, CellPosition cp2)
		{
			set_Renamed(cp1.row, cp1.col, cp2.row, cp2.col);
		}
		public CellRegion(int row1, int col1, int row2, int col2)
		{
			set_Renamed(row1, col1, row2, col2);
		}
		
		/// <summary>
		/// Two regions are equal exactly when all four edges match.
		/// </summary>
		public  override bool Equals(System.Object o)
		{
			
			if (o is CellRegion)
			{
				CellRegion c = (CellRegion) o;
				return top == c.top && bottom == c.bottom && left == c.left && right == c.right;
			}
			else
				return false;
		}
		
		/// <summary>
		/// 判断cr是否被当前区域包含
		/// </summary>
		/// <param name="cr">块单元格区域</param>
		/// <returns>true表示包含 </returns>
		public virtual bool contains(CellRegion cr)
		{
			// The test includes the edges on every side, so a region contains itself.
			return top <= cr.top && bottom >= cr.bottom && left <= cr.left && right >= cr.right;
		}
		
		/// <summary>
		/// 判断块作区域是否被当前区域包含
		/// 注意：单元格如果是部分包含，则视同为不包含处理
		/// </summary>
		/// <param name="row1">左上角单元格的行序号</param>
		/// <param name="col1">左上角单元格的列序号</param>
		/// <param name="row2">右下角单元格的行序号</param>
		/// <param name="col2">右下角单元格的列序号</param>
		/// <returns>true表示包含 </returns>
		public virtual bool contains(int row1, int col1, int row2, int col2)
		{
			// The corners are swapped first, so the block may be given by either pair of opposite
			// corners; (5,4,3,2) is tested as rows 3..5, columns 2..4.
			int temp;
			if (row1 > row2)
			{
				temp = row2;
				row2 = row1;
				row1 = temp;
			}
			if (col1 > col2)
			{
				temp = col2;
				col2 = col1;
				col1 = temp;
			}
			return top <= row1 && bottom >= row2 && left <= col1 && right >= col2;
		}
		
		/// <summary>
		/// 判断cp是否被当前区域包含
		/// </summary>
		/// <param name="cp">单元格位置坐标</param>
		/// <returns>true表示包含		 </returns>
		public virtual bool contains(CellPosition cp)
		{
			return top <= cp.row && bottom >= cp.row && left <= cp.col && right >= cp.col;
		}
		
		/// <summary>
		/// 判断单元格位置坐标是否被当前区域包含
		/// </summary>
		/// <param name="row">单元格的行坐标</param>
		/// <param name="col">单元格的列坐标</param>
		/// <returns>true表示包含 </returns>
		public virtual bool contains(int row, int col)
		{
			return top <= row && bottom >= row && left <= col && right >= col;
		}
		
		/// <summary>
		/// 判断cr是否与当前区域在行坐标上有相交
		/// </summary>
		/// <param name="cr">块单元格区域</param>
		/// <returns>true表示在行坐标上相交</returns>
		public virtual bool containsInRow(CellRegion cr)
		{
			// Returns true only when cr's whole row span lies inside this region's rows, and
			// columns are ignored. Against rows 1..5, cr with rows 2..3 gives true, while rows
			// 4..6 gives false.
			return top <= cr.top && bottom >= cr.bottom;
		}
		
		/// <summary>
		/// 判断cr是否与当前区域在列坐标上有相交
		/// </summary>
		/// <param name="cr">块单元格区域</param>
		/// <returns>true表示在列坐标上相交</returns>
		public virtual bool containsInCol(CellRegion cr)
		{
			// Returns true only when cr's whole column span lies inside this region's columns, and
			// rows are ignored.
			return left <= cr.left && right >= cr.right;
		}
		
		/// <summary>
		/// 判断块作区域是否与当前区域相交
		/// 注意：单元格如果是部分相交，则视为相交
		/// </summary>
		/// <param name="cr">块单元格区域</param>
		/// <returns>true表示相交</returns>
		public virtual bool intersects(CellRegion cr)
		{
			// The overlap runs from the larger top to the smaller bottom and from the larger left
			// to the smaller right. With rows 1..5, cols 2..4 against rows 4..8, cols 3..9, we get
			// r1 4, r2 5, c1 3, c2 4, so they intersect. Regions sharing a single edge row also
			// intersect.
			int r1 = top <= cr.top?cr.top:top;
			int r2 = bottom <= cr.bottom?bottom:cr.bottom;
			int c1 = left <= cr.left?cr.left:left;
			int c2 = right <= cr.right?right:cr.right;
			return r1 <= r2 && c1 <= c2;
		}
		
		/// <summary>
		/// 判断某单元格块区域是否与当前指定相交
		/// 注意：单元格如果是部分相交，则视为相交
		/// </summary>
		/// <param name="row1">块区域左上角单元格的行坐标</param>
		/// <param name="col1">块区域左上角单元格的列坐标</param>
		/// <param name="row2">块区域右下角单元格的行坐标</param>
		/// <param name="col2">块区域右下角单元格的列坐标</param>
		/// <returns>true表示相交</returns>
		public virtual bool intersects(int row1, int col1, int row2, int col2)
		{
			int temp;
			if (row1 > row2)
			{
				temp = row2;
				row2 = row1;
				row1 = temp;
			}
			if (col1 > col2)
			{
				temp = col2;
				col2 = col1;
				col1 = temp;
			}
			
			
			// This is the same overlap rule as for a CellRegion argument, applied after the
			// corners are put in order.
			int r1 = top < row1?row1:top;
			int r2 = bottom < row2?bottom:row2;
			int c1 = left < col1?col1:left;
			int c2 = right < col2?right:col2;
			return r1 <= r2 && c1 <= c2;
		}
		
		/// <summary>
		/// 取块单元格区域与当前区域的交集之空间区域
		/// 注意：单元格如果是部分相交，则交集只取相交部分
		/// </summary>
		/// <param name="cr">块单元格区域</param>
		/// <returns>返回空间区域,如果交集为空则返回null</returns>
		public virtual CellRegion intersection(CellRegion cr)
		{
			int r1 = top <= cr.top?cr.top:top;
			int r2 = bottom <= cr.bottom?bottom:cr.bottom;
			int c1 = left <= cr.left?cr.left:left;
			int c2 = right <= cr.right?right:cr.right;
			// The result is empty as soon as either range collapses; rows 1..5 against rows 6..8
			// give r1 6 > r2 5, so null is returned.
			if (r1 > r2 || c1 > c2)
				return null;
			
			return new CellRegion(r1, c1, r2, c2);
		}
		
		/// <summary>
		/// 判断当前对象是否增加intersection(cr),如果它为true,则将结果保存到toCr上
		/// 此方法的作用是避免产生无意义的对象,常用于会反复调用此方法的场景,应用例子参考CellSet
		/// </summary>
		/// <param name="cr">块单元格区域</param>
		/// <param name="toCr">要保存结果的的对象</param>
		/// <returns>true表示结果不为空并保存在toCr</returns>
		public virtual bool intersection(CellRegion cr, CellRegion toCr)
		{
			// toCr is written only on success and keeps its edges when false is returned. The
			// bounds are held in locals before the write, so toCr may be this region or cr itself.
			int r1 = top <= cr.top?cr.top:top;
			int r2 = bottom <= cr.bottom?bottom:cr.bottom;
			int c1 = left <= cr.left?cr.left:left;
			int c2 = right <= cr.right?right:cr.right;
			if (r1 > r2 || c1 > c2)
				return false;
			
			toCr.set_Renamed(r1, c1, r2, c2);
			return true;
		}
		
		/// <summary>
		/// 取某单元格块区域与当前指定的两个单元格块的交集之空间区域
		/// 注意：单元格块区域如果是部分相交，则缺省会相交的区域包含在内(取相交位两单元格块的并)
		/// </summary>
		/// <param name="row1">块区域左上角单元格的行坐标</param>
		/// <param name="col1">块区域左上角单元格的列坐标</param>
		/// <param name="row2">块区域右下角单元格的行坐标</param>
		/// <param name="col2">块区域右下角单元格的列坐标</param>
		/// <returns>返回空间区域,如果交集为空则返回null</returns>
		public virtual CellRegion intersection(int row1, int col1, int row2, int col2)
		{
			int temp;
			if (row1 > row2)
			{
				temp = row2;
				row2 = row1;
				row1 = temp;
			}
			if (col1 > col2)
			{
				temp = col2;
				col2 = col1;
				col1 = temp;
			}
			
			int r1 = top < row1?row1:top;
			int r2 = bottom < row2?bottom:row2;
			int c1 = left < col1?col1:left;
			int c2 = right < col2?right:col2;
			if (r1 > r2 || c1 > c2)
				return null;
			
			return new CellRegion(r1, c1, r2, c2);
		}
		
		/// <summary>
		/// 取某单元格块区域与当前指定的两个单元格块的交集之空间区域
		/// 注意：单元格块区域如果是部分相交，缺省会相交的区域包含在内(取相交位两单元格块的并)
		/// </summary>
		/// <param name="row1">块区域左上角单元格的行坐标</param>
		/// <param name="col1">块区域左上角单元格的列坐标</param>
		/// <param name="row2">块区域右下角单元格的行坐标</param>
		/// <param name="col2">块区域右下角单元格的列坐标</param>
		/// <param name="toCr">要保存结果的的对象</param>
		/// <returns>true表示结果不空且保存到toCr对象</returns>
		public virtual bool intersection(int row1, int col1, int row2, int col2, CellRegion toCr)
		{
			int temp;
			if (row1 > row2)
			{
				temp = row2;
				row2 = row1;
				row1 = temp;
			}
			if (col1 > col2)
			{
				temp = col2;
				col2 = col1;
				col1 = temp;
			}
			int r1 = top < row1?row1:top;
			int r2 = bottom < row2?bottom:row2;
			int c1 = left < col1?col1:left;
			int c2 = right < col2?right:col2;
			if (r1 > r2 || c1 > c2)
				return false;
			
			// toCr is changed only when the overlap is non-empty, and the stored corners are
			// already in order.
			toCr.set_Renamed(r1, c1, r2, c2);
			return true;
		}
		
		/// <summary>
		/// Only the bottom edge moves, so Height changes by exactly rowCount; rows 2..3 after
		/// addRow(2) become rows 2..5.
		/// </summary>
		public virtual void  addRow(int rowCount)
		{
			this.bottom = this.bottom + rowCount;
		}
		
		/// <summary>
		/// Only the right edge moves, so Width changes by exactly colCount.
		/// </summary>
		public virtual void  addCol(int colCount)
		{
			this.right = this.right + colCount;
		}
		
		/// <summary>
		/// Stores the corners in order, so top &lt;= bottom and left &lt;= right after any call;
		/// (5,4,3,2) becomes top 3, left 2, bottom 5, right 4.
		/// </summary>
		public virtual void  set_Renamed(int row1, int col1, int row2, int col2)
		{
			this.top = row1 <= row2?row1:row2;
			this.bottom = row1 <= row2?row2:row1;
			this.left = col1 <= col2?col1:col2;
			this.right = col1 <= col2?col2:col1;
		}
		
		public virtual System.String toMergeString()
		{
			// Always writes both corners, even for a single cell (such as "7,1-7,1"), in the
			// two-corner form the string constructor parses.
			return new System.Text.StringBuilder().Append(top).Append(',').Append(left).Append('-').Append(bottom).Append(',').Append(right).ToString();
		}
		
		public  override System.String ToString()
		{
			return new System.Text.StringBuilder(50).Append("CellRegion[top=").Append(top).Append(", left=").Append(left).Append(", bottom=").Append(bottom).Append(", right=").Append(right).ToString();
		}
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
