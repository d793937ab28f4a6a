/*
 * Keeps a report's cells in a matrix and keeps merged regions and cell references consistent when
 * rows or columns are inserted or removed. Each insert or remove first edits the matrix. It then
 * rewrites the region text of merged blocks through mergeRegion, using a CellSetParser built on
 * the new layout, and re-stores the border properties next to the change. Last, it shifts
 * references through relativeRegulate; for inserts this happens only when needAdjust is set. That
 * pass walks every cell's value and expression maps and moves row numbers and letter-digit
 * references at or beyond the changed line by the increment. References into a removed row or
 * column get a "#REF!" prefix and are recorded in vectFreeze, and relativeRelease can undo that
 * one property at a time.
 */
using System;
using System.Collections;
using com.fenterel.bases.util;

namespace com.fenterel.report.cellset
{
	
	/// <summary> Class CellSet holds the cells of a report in a matrix and supports
	/// inserting and removing rows and columns.
	/// </summary>
	/// <seealso cref="Cell">
	/// </seealso>
	[Serializable]
	public class CellSet:CellSet1, System.ICloneable
	{
		/// <summary>
		/// Write-only; when false, inserted rows and columns skip copying the neighbour's property
		/// and skip reference shifting.
		/// </summary>
		virtual public bool NeedAdjust
		{
			set
			{
				needAdjust = value;
			}
			
		}
		/// <summary>
		/// Reflects only the latest insert or remove, and is null when that pass froze nothing.
		/// </summary>
		virtual public System.Collections.ArrayList RelativeFreeze
		{
			get
			{
				return vectFreeze;
			}
			
		}
		/// <summary>
		/// Read from property 1216 of cell (0,0); false when that property is absent.
		/// </summary>
		virtual public bool NewInputVersion
		{
			get
			{
				object ob = this.getPropertyValue(0, 0, 1216);
				if (ob == null)
					return false;
				return ((System.Boolean) ob);
			}
			
		}
		public static int InstanceCount
		{
			get
			{
				return count;
			}
			
		}
		/// <summary>
		/// Cells whose references were frozen during the latest relativeRegulate pass; it is
		/// created lazily on the first freeze of that pass.
		/// </summary>
		private System.Collections.ArrayList vectFreeze;
		/// <summary>
		/// Side selectors passed to resetBorderCell.
		/// </summary>
		private const int LEFT = 1;
		private const int RIGHT = 2;
		private const int TOP = 3;
		private const int BOTTOM = 4;
		//　当增加行列时是否要取前一个单元格的属性
		private bool needAdjust = true;
		
		private static int count = 0;
		
		/// <param name="nRow">int
		/// </param>
		/// <param name="nColumn">int
		/// </param>
		public CellSet(int nRow, int nColumn)
		{
			// The matrix starts fully populated with new Cell objects.
			matrix = new com.fenterel.bases.util.Matrix(nRow, nColumn);
			for (int i = 0; i < nRow; i++)
			{
				for (int j = 0; j < nColumn; j++)
				{
					matrix.set_Renamed(i, j, new Cell());
					count++;
				}
			}
		}
		
		~CellSet()
		{
			count--;
		}
		
		/// <summary> Insert a row betwee currentRow-1 and currentRow
		/// 
		/// </summary>
		/// <param name="row">int
		/// </param>
		public virtual void  insertRow(int row)
		{
			// A negative row or one beyond Row is redirected to an append at position Row; with 6
			// rows, insertRow(9) becomes insertRow(6).
			if (row > this.Row || row < 0)
				insertRow(this.Row);
			else
			{
				// The new row is filled with fresh Cell objects across every column, so later
				// property reads on it find a cell.
				matrix.insertRow(row);
				for (int i = 0, len = matrix.Column; i < len; i++)
				{
					matrix.set_Renamed(row, i, new Cell());
				}
				// The parser and counts are taken after the insertion, so nRow already includes
				// the new row.
				CellSetParser parser = new CellSetParser(this);
				int nRow = this.Row;
				int nColumn = this.Column;
				int bRow = row - 1;
				// Merged blocks need repair only when rows follow the inserted one; bRow is then
				// the row just below, which holds what used to sit at index row.
				if (row != nRow - 1)
				{
					bRow = row + 1;
					for (int j = 1; j < nColumn; j++)
					{
						// A block found in bRow that starts above the inserted row straddles it,
						// so its end is pushed down by one. Setting j = endCol makes the scan
						// resume after the block's last column. Column 0 is never scanned.
						if (parser.isMerged(bRow, j))
						{
							int startRow = parser.getMergedStartRow(bRow, j);
							int endRow = parser.getMergedEndRow(bRow, j);
							int startCol = parser.getMergedStartCol(bRow, j);
							int endCol = parser.getMergedEndCol(bRow, j);
							if (startRow < row)
							{
								mergeRegion(startRow, endRow + 1, startCol, endCol);
							}
							j = endCol;
						}
					}
					// Every block whose first cell lies at or below bRow moves down one row as a
					// whole; a region recorded as 4..5 becomes 5..6. A straddling block has its
					// first cell above bRow, so it is not shifted twice.
					for (int k = bRow; k < nRow; k++)
					{
						for (int j = 1; j < nColumn; j++)
						{
							if (parser.isMergedFirstCell(k, j))
							{
								int startRow = parser.getMergedStartRow(k, j);
								int endRow = parser.getMergedEndRow(k, j);
								int startCol = parser.getMergedStartCol(k, j);
								int endCol = parser.getMergedEndCol(k, j);
								this.mergeRegion(startRow + 1, endRow + 1, startCol, endCol);
							}
						}
					}
				}
				// The rows on either side of the new one get their bottom or top border properties
				// re-stored; the bounds keep index 0 and the last row out.
				if (row > 1)
				{
					for (int j = 1; j < nColumn; j++)
					{
						resetBorderCell(row - 1, j, BOTTOM);
					}
				}
				if (row < nRow - 1)
				{
					for (int j = 1; j < nColumn; j++)
					{
						resetBorderCell(row + 1, j, TOP);
					}
				}
				// The new row copies property 3103 of column 0 from the row below it, or from the
				// row above when it was appended last; then references in every cell are shifted
				// down by one.
				if (needAdjust)
				{
					int i = row + 1;
					if (row == nRow - 1)
					{
						i = row - 1;
					}
					this.setPropertyValue(row, 0, 3103, this.getPropertyValue(i, 0, 3103));
					insertRowRegulate(row);
				}
			}
		}
		
		/// <summary> Remove the specified row.
		/// 
		/// </summary>
		/// <param name="row">int
		/// The row number
		/// </param>
		public virtual void  removeRow(int row)
		{
			// Out-of-range requests, including row 0, remove the last row instead, and nothing
			// happens when only one row exists; with 5 rows, removeRow(9) becomes removeRow(4).
			if (row < 1 || row > this.Row - 1)
			{
				if (this.Row > 1)
					removeRow(this.Row - 1);
			}
			else
			{
				// References are regulated before the row leaves the matrix, so the row count used
				// by the bounds checks in isValidExcelNotation and changeCellExpRef still includes
				// it.
				removeRowRegulate(row);
				matrix.removeRow(row);
				int nRow = this.Row;
				int nColumn = this.Column;
                CellSetParser parser = new CellSetParser(this);
                int startRow, endRow, startCol, endCol;
				// A block covering the row just above the removed one that reached down into it
				// (endRow >= row) loses one row at its end; i then skips to the block's last
				// column.
				if (row > 1)
				{
					for (int i = 1; i < nColumn; i++)
					{
						if (parser.isMerged(row - 1, i))
						{
							startRow = parser.getMergedStartRow(row - 1, i);
							endRow = parser.getMergedEndRow(row - 1, i);
							startCol = parser.getMergedStartCol(row - 1, i);
							endCol = parser.getMergedEndCol(row - 1, i);
							if (endRow >= row)
							{
								mergeRegion(startRow, endRow - 1, startCol, endCol);
							}
							i = endCol;
						}
					}
				}
				// Rows from the removed index on hold what used to sit one row lower, so the first
				// cell of each block found there is moved up.
				if (row < nRow)
				{
					for (int j = row; j < nRow; j++)
					{
						for (int i = 1; i < nColumn; i++)
						{
							if (parser.isMergedFirstCell(j, i))
							{
								startRow = parser.getMergedStartRow(j, i);
								endRow = parser.getMergedEndRow(j, i);
								startCol = parser.getMergedStartCol(j, i);
								endCol = parser.getMergedEndCol(j, i);
								// A block that started on the removed row keeps its start and
								// loses one row from its end; any other block moves up one at both
								// ends, so 5..7 becomes 4..6 after removing row 3.
								if (row == startRow)
								{
									mergeRegion(startRow, endRow - 1, startCol, endCol);
								}
								else
								{
									mergeRegion(startRow - 1, endRow - 1, startCol, endCol);
								}
							}
						}
					}
				}
				// Only the row above the gap has its bottom border re-stored.
				if (row > 1)
				{
					for (int i = 1; i < nColumn; i++)
					{
						resetBorderCell(row - 1, i, BOTTOM);
					}
				}
			}
		}
		
		/// <summary> Insert a column between currentColumn-1 and currentColumn.
		/// 
		/// </summary>
		/// <param name="column">int
		/// The column number.
		/// </param>
		public virtual void  insertColumn(int column)
		{
			// Column counterpart of insertRow: an out-of-range column becomes an append at Column,
			// and each step below mirrors the row case with rows and columns swapped.
			if (column > this.Column || column < 0)
				insertColumn(this.Column);
			else
			{
				matrix.insertColumn(column);
				for (int i = 0, len = matrix.Row; i < len; i++)
				{
					matrix.set_Renamed(i, column, new Cell());
				}
				CellSetParser parser = new CellSetParser(this);
				int nRow = this.Row;
				int nColumn = this.Column;
				int bCol = column - 1;
				// bCol is the column just right of the new one; blocks that start left of the new
				// column are widened, and blocks from bCol rightwards move right by one.
				if (column != nColumn - 1)
				{
					bCol = column + 1;
					for (int j = 1; j < nRow; j++)
					{
						if (parser.isMerged(j, bCol))
						{
							int startRow = parser.getMergedStartRow(j, bCol);
							int endRow = parser.getMergedEndRow(j, bCol);
							int startCol = parser.getMergedStartCol(j, bCol);
							int endCol = parser.getMergedEndCol(j, bCol);
							if (startCol < column)
							{
								mergeRegion(startRow, endRow, startCol, endCol + 1);
							}
							j = endRow;
						}
					}
					for (int k = bCol; k < nColumn; k++)
					{
						for (int j = 1; j < nRow; j++)
						{
							if (parser.isMergedFirstCell(j, k))
							{
								int startRow = parser.getMergedStartRow(j, k);
								int endRow = parser.getMergedEndRow(j, k);
								int startCol = parser.getMergedStartCol(j, k);
								int endCol = parser.getMergedEndCol(j, k);
								this.mergeRegion(startRow, endRow, startCol + 1, endCol + 1);
							}
						}
					}
	
				}
				// The columns on either side of the new one get their right or left border
				// properties re-stored.
				if (column > 1)
				{
					for (int j = 1; j < nRow; j++)
					{
						resetBorderCell(j, column - 1, RIGHT);
					}
				}
				if (column < nColumn - 1)
				{
					for (int j = 1; j < nRow; j++)
					{
						resetBorderCell(j, column + 1, LEFT);
					}
				}
				// With needAdjust, property 2102 in row 0 is copied from the right-hand neighbour,
				// or from the left one when the column was appended last.
				if (needAdjust)
				{
					int i = column + 1;
					if (column == nColumn - 1)
					{
						i = column - 1;
					}
					this.setPropertyValue(0, column, 2102, this.getPropertyValue(0, i, 2102));
					insertColumnRegulate(column);
				}
			}
		}
		
		/// <summary> Remove the specified column.
		/// 
		/// </summary>
		/// <param name="column">int
		/// The column number.
		/// </param>
		public virtual void  removeColumn(int column)
		{
			// Out-of-range columns, including 0, remove the last column instead, provided more
			// than one exists.
			if (column < 1 || column > this.Column - 1)
			{
				if (this.Column > 1)
					removeColumn(this.Column - 1);
			}
			else
			{
				// As in removeRow, regulation runs while the column still exists.
				removeColumnRegulate(column);
				matrix.removeColumn(column);
				int nRow = this.Row, nColumn = this.Column;
				CellSetParser parser = new CellSetParser(this);
				int startRow, endRow, startCol, endCol;
				// A block straddling in from the left loses one column from its end.
				if (column > 1)
				{
					for (int i = 1; i < nRow; i++)
					{
						if (parser.isMerged(i, column - 1))
						{
							startRow = parser.getMergedStartRow(i, column - 1);
							endRow = parser.getMergedEndRow(i, column - 1);
							startCol = parser.getMergedStartCol(i, column - 1);
							endCol = parser.getMergedEndCol(i, column - 1);
							if (endCol >= column)
							{
								mergeRegion(startRow, endRow, startCol, endCol - 1);
							}
							i = endRow;
						}
					}
				}
				if (column < nColumn)
				{
					for (int j = column; j < nColumn; j++)
					{
						for (int i = 1; i < nRow; i++)
						{
							if (parser.isMergedFirstCell(i, j))
							{
								startRow = parser.getMergedStartRow(i, j);
								endRow = parser.getMergedEndRow(i, j);
								startCol = parser.getMergedStartCol(i, j);
								endCol = parser.getMergedEndCol(i, j);
								// A block that started on the removed column shrinks at its end;
								// any other block moves left by one at both ends.
								if (j == startCol)
								{
									mergeRegion(startRow, endRow, startCol, endCol - 1);
								}
								else
								{
									mergeRegion(startRow, endRow, startCol - 1, endCol - 1);
								}
							}
						}
					}
				}
				if (column > 1)
				{
					for (int i = 1; i < nRow; i++)
					{
						resetBorderCell(i, column - 1, RIGHT);
					}
				}
			}
		}
		
		/// <summary> Regulat all reference relatively after a new row inserted.
		/// 
		/// </summary>
		/// <param name="nRow">int
		/// The row number.
		/// </param>
		private void  insertRowRegulate(int nRow)
		{
			// Rows at or after nRow shift by +1; a column base of -1 leaves columns alone.
			int nRowIncrement = 1, nColumnIncrement = 0;
			relativeRegulate(nRow, - 1, nRowIncrement, nColumnIncrement);
		}
		
		/// <summary> Adjust the reference to the remove row relatively.
		/// 
		/// </summary>
		/// <param name="nRow">int
		/// The row number.
		/// </param>
		private void  removeRowRegulate(int nRow)
		{
			// On removal, references to nRow itself are frozen rather than shifted.
			int nRowIncrement = - 1, nColumnIncrement = 0;
			relativeRegulate(nRow, - 1, nRowIncrement, nColumnIncrement);
		}
		
		private void  insertColumnRegulate(int nColumn)
		{
			// With a row base of -1, integer row values in relativeRegulateMap are skipped.
			int nRowIncrement = 0, nColumnIncrement = 1;
			relativeRegulate(- 1, nColumn, nRowIncrement, nColumnIncrement);
		}
		
		private void  removeColumnRegulate(int nColumn)
		{
			int nRowIncrement = 0, nColumnIncrement = - 1;
			relativeRegulate(- 1, nColumn, nRowIncrement, nColumnIncrement);
		}
		
		private void  relativeRegulate(int nRowBase, int nColumnBase, int nRowIncrement, int nColumnIncrement)
		{
			// vectFreeze is cleared on every pass. Every cell, including row 0 and column 0, is
			// visited.
			vectFreeze = null;
			for (int i = 0, len = matrix.Row; i < len; i++)
			{
				for (int j = 0, col = matrix.Column; j < col; j++)
				{
					relativeRegulateCell(i, j, nRowBase, nColumnBase, nRowIncrement, nColumnIncrement);
				}
			}
		}
		
		/// <param name="s">String
		/// </param>
		/// <param name="i">int
		/// </param>
		/// <param name="j">int
		/// </param>
		/// <returns>boolean
		/// </returns>
		private bool isValidExcelNotation(System.String s, int i, int j)
		{
			// Accepts s[i..j) only as letters followed by digits, with the column below Column and
			// the row below Row. For Column 10 and Row 20, "B7" gives c 2 and r 7 and passes,
			// while "K7" fails because c reaches 11.
			int l = i; // Index of next character in string
			int c = 0; // Column value in reference
			char x;
			while (l < j)
			{
				x = s[l];
				if (x >= 'A' && x <= 'Z')
				{
					// Letters accumulate in base 26 with A counted as 1, in either case: "AB"
					// gives 1*26+2 = 28.
					c = c * 26 + x - 65 + 1;
					++ l;
				}
				else if (x >= 'a' && x <= 'z')
				{
					c = c * 26 + x - 97 + 1;
					++ l;
				}
				else
					break;
				if (c >= this.Column)
					return false;
			}
			
			//  We must get at least 1 character in the number, can't be past end of
			// sequence and column must be valid
			if (l == i || l == j || c >= this.Column)
				return false;
			
			// Now get the ROW
			int r = 0; // Row value in reference
			while (l < j)
			{
				x = s[l];
				if (!System.Char.IsDigit(x))
					break;
				// The bound is checked after each digit, so a long digit run stops as soon as r
				// reaches Row.
				r = r * 10 + x - 48;
				if (r >= this.Row)
					return false;
				++ l;
			}
			
			// Row number must be followed by a . or the end of the string
			if (l != j || r >= this.Row)
				return false;
			
			// We must be at the end of the string or the character immediately
			// following the exelcell reference must not be a '.'.
			while (l < s.Length)
			{
				// Whitespace after the reference is skipped and a following '.' rejects it, so
				// neither "A1.x" nor "A1 .x" is treated as a reference.
				x = s[l];
				if (System.Char.IsWhiteSpace(x))
					++ l;
				else if (x == '.')
					return false;
				else
					break;
			}
			
			// It seems to be valid
			return true;
		}
		
		/// <summary> Check whether the character is a symbol
		/// 
		/// </summary>
		/// <param name="c">char
		/// the charactor which to be checked
		/// </param>
		/// <returns>boolean
		/// </returns>
		private bool isSymbol(char c)
		{
			// '.', quotes, letters and digits are not symbols, so a word such as "A1.x" scans as
			// one identifier.
			return System.Char.IsWhiteSpace(c) || c == '+' || c == '-' || c == '*' || c == '/' || c == '=' || c == '&' || c == '|' || c == '!' || c == ':' || c == '>' || c == '<' || c == '(' || c == ')' || c == '[' || c == ']' || c == '{' || c == '}' || c == ',' || c == ';';
		}
		
		/// <summary> Scan a IDentityer in the specified.
		/// 
		/// </summary>
		/// <param name="expStr">String
		/// The string
		/// </param>
		/// <param name="start">int
		/// start position which scanning started
		/// </param>
		/// <returns>int
		/// the end postion of the IDentificaion.
		/// </returns>
		private int scanId(System.String expStr, int start)
		{
			// Returns the index of the first symbol at or after start, or the string length if
			// there is none; it returns start itself when that character is already a symbol.
			int length = expStr.Length;
			while (start < length)
			{
				char ch = expStr[start];
				if (isSymbol(ch))
					break;
				start++;
			}
			return start;
		}
		
		private void  relativeRegulateCell(int nRow, int nColumn, int nRowBase, int nColumnBase, int nRowIncrement, int nColumnIncrement)
		{
			// Both the value map and the expression map are regulated; a missing cell is skipped.
			Cell cell = (Cell) matrix.get_Renamed(nRow, nColumn);
			if (cell == null)
				return ;
			com.fenterel.bases.util.ShortMap sm = cell.getValuesMap();
			relativeRegulateMap(sm, nRow, nColumn, nRowBase, nColumnBase, nRowIncrement, nColumnIncrement);
			sm = cell.getExpressionsMap();
			relativeRegulateMap(sm, nRow, nColumn, nRowBase, nColumnBase, nRowIncrement, nColumnIncrement);
		}
		
		private void  relativeRegulateMap(com.fenterel.bases.util.ShortMap map, int nRow, int nColumn, int nRowBase, int nColumnBase, int nRowIncrement, int nColumnIncrement)
		{
			if (map == null)
				return ;
			for (int j = 0, count = map.size(); j < count; j++)
			{
				short nCellID = map.getKey(j);
				// These three keys may hold a bare integer, treated as a row number. When removing
				// row 4, "6" becomes "5", "4" freezes, and "2" is rewritten unchanged. On a column
				// operation such integers are skipped. Any integer handled here also skips the
				// string pass below.
				if (nCellID == 4802 || nCellID == 4808 || nCellID == 4809)
				{
					System.String strText = (System.String) map.getValue(j);
					if (strText == null || strText.Trim().Length == 0)
						continue;
					strText = strText.Trim();
					if (strText.StartsWith("#REF!"))
						continue;
					bool f_nFreeze = false;
					try
					{
						int n = System.Int32.Parse(strText);
						if (nRowBase < 0)
							continue;
						if (nRowBase < n)
							n = n + nRowIncrement;
						else if (nRowBase == n)
						{
							if (nRowIncrement > 0)
								n = n + nRowIncrement;
							else
								f_nFreeze = true;
						}
						// Freezing records the cell and keeps the old text behind a "#REF!"
						// prefix, which relativeRelease can strip.
						if (f_nFreeze)
						{
							if (vectFreeze == null)
							{
								this.vectFreeze = System.Collections.ArrayList.Synchronized(new System.Collections.ArrayList(10));
							}
							vectFreeze.Add(new RelativeFreeze(nRow, nColumn, nCellID));
							resetRefExp(nRow, nColumn, nCellID, "#REF!" + strText);
						}
						else
						{
							resetRefExp(nRow, nColumn, nCellID, System.Convert.ToString(n));
						}
						continue;
					}
					catch (System.Exception)
					{
						// A non-integer made only of letters gets "0" appended during column
						// operations, so the string pass can match it as a letter-digit reference;
						// in row operations it is skipped. Other non-integers fall through.
						if (isAllLetter(strText))
						{
							if (nColumnBase < 0)
								continue;
							setPropertyValue(nRow, nColumn, nCellID, strText + System.Convert.ToString(0));
						}
					}
				}
				
				// Read back through getRefExp, so any rewrite just made above is the text scanned
				// here.
				System.String s = (System.String) getRefExp(nRow, nColumn, nCellID);
				if (s == null || s.Trim().Length == 0)
					continue;
				if (s.StartsWith("#REF!") || s.StartsWith("#ERR!"))
					continue;
				relativeRegulateString(s, nCellID, nRow, nColumn, nRowBase, nColumnBase, nRowIncrement, nColumnIncrement);
			}
		}
		
		/// <param name="str">StringBuffer
		/// </param>
		/// <param name="nCellID">short
		/// </param>
		/// <param name="nRow">int
		/// </param>
		/// <param name="nColumn">int
		/// </param>
		/// <param name="nRowBase">int
		/// </param>
		/// <param name="nColumnBase">int
		/// </param>
		/// <param name="nRowIncrement">int
		/// </param>
		/// <param name="nColumnIncrement">int
		/// </param>
		/// <returns>boolean
		/// </returns>
		private bool relativeRegulateString(System.String str, short nCellID, int nRow, int nColumn, int nRowBase, int nColumnBase, int nRowIncrement, int nColumnIncrement)
		{
			//处理graph()
			int left = str.IndexOf('(');
			// For text like graph(...) or barcode(...), the part between the first '(' and the
			// last ')' goes to relative first. The scan below copies quoted text untouched, so
			// references inside quotes are reached only through that call.
			if (left > 0)
			{
				int right = str.LastIndexOf(')');
				if (right > 0)
				{
					System.String strFun = str.Substring(0, (left) - (0)).Trim();
					relative(strFun, str.Substring(left + 1, (right) - (left + 1)), nCellID, nRow, nColumn, nRowBase, nColumnBase, nRowIncrement, nColumnIncrement);
				}
			}
			
			// newExpr stays null until the first valid reference and then starts with everything
			// before it; if no reference is found, nothing is written and false is returned.
			System.Text.StringBuilder newExpr = null;
			int strLen = str.Length;
			bool refError = false;
			// 分析公式，并修改每个完整的单元格地址，当修改时被忽略的属性则总是把表达式改为被无法修改的表达式
			for (int i = 0; i < strLen; )
			{
				char ch = str[i];
				int n;
				if (ch == '\'' || ch == '"')
				{
					// scanQuotation gives the index of the closing quote, honouring backslash
					// escapes; a negative result marks the whole property "#ERR!" and stops the
					// scan.
					n = com.fenterel.bases.util.Sentence.scanQuotation(str, i, '\\');
					if (n < 0)
					{
						resetRefExp(nRow, nColumn, nCellID, "#ERR!" + str);
						refError = true;
						break;
					}
					if (newExpr != null)
						newExpr.Append(str.Substring(i, (n + 1) - (i)));
					i = n + 1;
				}
				else if (isSymbol(ch))
				{
					if (newExpr != null)
						newExpr.Append(ch);
					i++;
				}
				else
				{
					// word
					n = scanId(str, i);

					// index stops at the first '.' inside the word, so only the part before it is
					// tested as a reference; the rest of the word is appended as is.
					int index = i;
					while (index < n && str[index] != '.')
					{
						++ index;
					}
					
					if (isValidExcelNotation(str, i, index))
					{
						if (newExpr == null)
						{
							newExpr = new System.Text.StringBuilder(64);
							newExpr.Append(str.Substring(0, (i) - (0)));
						}
						// A reference into a removed row or column freezes the whole property:
						// with row 3 removed, a reference on row 5 now names row 4, one on row 2
						// is kept, and one on row 3 triggers the freeze.
						if (! changeCellExpRef(str, i, index, nRowBase, nColumnBase, nColumnIncrement, nRowIncrement, newExpr))
						{
							if (vectFreeze == null)
							{
								this.vectFreeze = System.Collections.ArrayList.Synchronized(new System.Collections.ArrayList(10));
							}
							vectFreeze.Add(new RelativeFreeze(nRow, nColumn, nCellID));
							resetRefExp(nRow, nColumn, nCellID, "#REF!" + str);
							refError = true;
							break;
						}
					}
					else
					{
						if (newExpr != null)
							newExpr.Append(str.Substring(i, (index) - (i)));
					}
					if (index < n && newExpr != null)
						newExpr.Append(str.Substring(index, (n) - (index)));

					i = n;
				}
			}
			// true means a rewritten expression was stored; repalceExpression relies on this to
			// read it back.
			if (! refError)
				if (newExpr != null)
				{
					resetRefExp(nRow, nColumn, nCellID, newExpr.ToString());
					return true;
				}
			return false;
		}

		private void relative( System.String fun, System.String value_Renamed, short nCellID, int nRow, int nColumn, int nRowBase, int nColumnBase, int nRowIncrement, int nColumnIncrem)
		{
			com.fenterel.bases.util.SegmentSet ss;
			// graph arguments are split on ',' and rejoined with ","; barcode arguments use ';'
			// and SegmentSet.ToString().
			if (fun.ToLower().Equals("graph"))//处理graph()函数
			{
				ss = new com.fenterel.bases.util.SegmentSet(com.fenterel.bases.util.Escape.removeEscAndQuote(value_Renamed), true, ',');
				
				if (ss != null)
				{
					// repalceExpression leaves each segment's rewrite in the cell property, so the
					// full wrapped expression has to be written after it.
					repalceExpression(ss, nCellID, nRow, nColumn, nRowBase, nColumnBase, nRowIncrement, nColumnIncrem);					
					this.setPropertyExpression(nRow, nColumn, nCellID, "graph(" + com.fenterel.bases.util.Escape.addEscAndQuote(ss.toString(","), true, '\\') + ")");
				}
			}
			else if (fun.ToLower().Equals("barcode"))//处理barcode()函数
			{
				ss = new com.fenterel.bases.util.SegmentSet(com.fenterel.bases.util.Escape.removeEscAndQuote(value_Renamed), true, ';');
				if (ss != null)
				{
					repalceExpression(ss, nCellID, nRow, nColumn, nRowBase, nColumnBase, nRowIncrement, nColumnIncrem);
					this.setPropertyExpression(nRow, nColumn, nCellID, "barcode(" + com.fenterel.bases.util.Escape.addEscAndQuote(ss.ToString(), true, '\\') + ")");
				}
			}
		}
		
		private void repalceExpression(com.fenterel.bases.util.SegmentSet st, short nCellID, int nRow, int nColumn, int nRowBase, int nColumnBase, int nRowIncrement, int nColumnIncrem)
		{
			System.Object[] key = SupportClass.ICollectionSupport.ToArray(st.keySet());
			for (int k = 0; k < key.Length; k++)
			{
				System.String skey = (System.String) key[k];
				System.String _exp = ((System.String) st.get_Renamed(skey)).Trim();
				// Only segments longer than two characters are processed; their quotes are removed
				// before regulating and added back around the rewritten text read from the
				// property.
				if (_exp != null && _exp.Length > 2)
				{
					System.String expr = com.fenterel.bases.util.Escape.removeEscAndQuote(_exp, '"');
					bool flag = relativeRegulateString(expr, nCellID, nRow, nColumn, nRowBase, nColumnBase, nRowIncrement, nColumnIncrem);
					
					if (flag)
					{
						System.String _newExp = getPropertyExpression(nRow, nColumn, nCellID);
						st.put(skey, "\"" + _newExp + "\"");
					}
				}
			}
		}
		
		/// <param name="strExpression">String
		/// </param>
		/// <param name="nStart">int
		/// </param>
		/// <param name="nEnd">int
		/// </param>
		/// <param name="nRowBase">int
		/// </param>
		/// <param name="nColumnBase">int
		/// </param>
		/// <param name="nColumnIncrement">int
		/// </param>
		/// <param name="nRowIncrement">int
		/// </param>
		/// <param name="strNewExpression">StringBuffer
		/// </param>
		/// <returns>boolean
		/// </returns>
		private bool changeCellExpRef(System.String strExpression, int nStart, int nEnd, int nRowBase, int nColumnBase, int nColumnIncrement, int nRowIncrement, System.Text.StringBuilder strNewExpression)
		{
			// The column increment comes before the row increment here, matching the call in
			// relativeRegulateString.
			System.String strJustify = strExpression.Substring(nStart, (nEnd) - (nStart));
			
			CellPosition m = new CellPosition(strJustify);
		
			// With a column base set, deleting that column freezes the reference; otherwise
			// positions at or right of the base shift, so column 3 with base 2 and +1 becomes 4.
			// The row block works the same way.
			if (nColumnBase != - 1)
			{
				// 当删除时列相等则被冻结
				if (nColumnIncrement == - 1 && m.Column == nColumnBase)
				{
					return false;
				}
				if (m.Column >= nColumnBase)
					m.addColumn(nColumnIncrement);
			}
			if (nRowBase != - 1)
			{
				// 当删除时行相等则被冻结
				if (nRowIncrement == - 1 && m.Row == nRowBase)
				{
					return false;
				}
				if (m.Row >= nRowBase)
					m.addRow(nRowIncrement);
			}
			// With neither base set, both increments apply unconditionally.
			if (nRowBase == - 1 && nColumnBase == - 1)
			{
				m.addCol(nColumnIncrement);
				m.addRow(nRowIncrement);
			}
			// A shifted position outside the current grid keeps its original text; every case that
			// does not freeze returns true.
			if (m.Row < Row && m.Column < Column)
			{
				System.String newCellExp = m.toExcelNotation();
				strNewExpression.Append(newCellExp);
			}
			// 超过边界
			else
			{
				strNewExpression.Append(strJustify);
			}
			return true;
		}
		
		public virtual void  relativeRelease(int nRow, int nColumn, short nCellID)
		{
			// Strips the five-character "#REF!" prefix added when the reference was frozen,
			// restoring the earlier text; any other text is left as is.
			System.String strExp = (System.String) getRefExp(nRow, nColumn, nCellID);
			if (strExp != null && strExp.StartsWith("#REF!"))
			{
				strExp = strExp.Substring(5);
				resetRefExp(nRow, nColumn, nCellID, strExp);
			}
		}
		
		/// <seealso cref="Object.clone">
		/// </seealso>
		public virtual System.Object Clone()
		{
			// The new set starts with fresh cells, each replaced by a Clone of the source cell; a
			// null source cell leaves the fresh one in place. needAdjust and vectFreeze are not
			// copied.
			int nRow = matrix.Row;
			int nColumn = matrix.Column;
			CellSet cellSet = new CellSet(nRow, nColumn);
			for (int i = 0; i < nRow; i++)
			{
				for (int j = 0; j < nColumn; j++)
				{
					Cell c = this.getCell(i, j);
					if (c != null)
					{
						Cell cc = (Cell) c.Clone();
						cellSet.matrix.set_Renamed(i, j, cc);
					}
				}
			}
			return cellSet;
		}
		
		public virtual void  mergeRegion(int startRow, int endRow, int startCol, int endCol)
		{
			// 合并单元格必须用string而不能使用int，因为会影响公式的引用
			System.String region = System.Convert.ToString(startRow) + "," + System.Convert.ToString(startCol) + "-" + System.Convert.ToString(endRow) + "," + System.Convert.ToString(endCol);
			// Every cell of the inclusive rectangle gets the same region text in property 4103:
			// mergeRegion(2, 3, 1, 4) writes "2,1-3,4" into 8 cells.
			for (int i = startRow; i <= endRow; i++)
			{
				for (int j = startCol; j <= endCol; j++)
				{
					this.setPropertyValue(i, j, 4103, region);
				}
			}
		}
		
		private System.Object getRefExp(int nRow, int nColumn, short nCellID)
		{
			// Keys in changeValueKeys are kept in the value map and all others in the expression
			// map; resetRefExp writes to the same side.
			if (isChangeValueKey(nCellID))
				return this.getPropertyValue(nRow, nColumn, nCellID);
			else
				return this.getPropertyExpression(nRow, nColumn, nCellID);
		}
		
		private void  resetRefExp(int nRow, int nColumn, short nCellID, System.String strNewExpression)
		{
			if (isChangeValueKey(nCellID))
				this.setPropertyValue(nRow, nColumn, nCellID, strNewExpression);
			else
				this.setPropertyExpression(nRow, nColumn, nCellID, strNewExpression);
		}
		
		public virtual void  reCalcMergedExp()
		{
			CellSetParser parser = new CellSetParser(this);
			CellSetOperator operator_Renamed = new CellSetOperator(this);
			// Rebuilds the region text from each first cell's spans, starting at (1,1): a first
			// cell at (2,3) spanning 2 rows and 3 columns gives "2,3-3,5" on all six covered
			// cells.
			for (int i = 1, len = parser.RowCount; i < len; i++)
			{
				for (int j = 1, col = parser.ColCount; j < col; j++)
				{
					if (parser.isMergedFirstCell(i, j))
					{
						int colSpan = parser.getColSpan(i, j, true);
						int rowSpan = parser.getRowSpan(i, j, true);
						System.String region = System.Convert.ToString(i) + "," + System.Convert.ToString(j) + "-" + System.Convert.ToString((i + rowSpan - 1)) + "," + System.Convert.ToString((j + colSpan - 1));
						for (int k = i; k < (i + rowSpan); k++)
						{
							for (int l = j; l < (j + colSpan); l++)
							{
								operator_Renamed.setMergedExp(k, l, region);
							}
						}
					}
				}
			}
		}
		
		/// <param name="row">int
		/// </param>
		/// <param name="col">int
		/// </param>
		/// <returns>Cell
		/// </returns>
		public virtual Cell cloneCell(int row, int col)
		{
			// Returns null when there is no cell at that position.
			Cell cell = getCell(row, col);
			Cell result = null;
			if (cell != null)
			{
				result = (Cell) cell.Clone();
			}
			return result;
		}
		
		/// <returns>Cell
		/// </returns>
		public static Cell createDefaultCell()
		{
			return null;
		}
		
		/// <param name="row">int
		/// </param>
		/// <param name="col">int
		/// </param>
		private void  resetBorderCell(int row, int col, int location)
		{
			short cellID;
			System.Object va;
			// For the given side, three border properties are read and written back unchanged, so
			// the only effect is whatever setPropertyValue does when storing them.
			switch (location)
			{
				
				case LEFT: 
					cellID = 4401;
					va = getPropertyValue(row, col, cellID);
					setPropertyValue(row, col, cellID, va);
					cellID = 4402;
					va = getPropertyValue(row, col, cellID);
					setPropertyValue(row, col, cellID, va);
					cellID = 4403;
					va = getPropertyValue(row, col, cellID);
					setPropertyValue(row, col, cellID, va);
					break;
				
				
				case RIGHT: 
					cellID = 4404;
					va = getPropertyValue(row, col, cellID);
					setPropertyValue(row, col, cellID, va);
					cellID = 4405;
					va = getPropertyValue(row, col, cellID);
					setPropertyValue(row, col, cellID, va);
					cellID = 4406;
					va = getPropertyValue(row, col, cellID);
					setPropertyValue(row, col, cellID, va);
					break;
				
				
				case TOP: 
					cellID = 4407;
					va = getPropertyValue(row, col, cellID);
					setPropertyValue(row, col, cellID, va);
					cellID = 4408;
					va = getPropertyValue(row, col, cellID);
					setPropertyValue(row, col, cellID, va);
					cellID = 4409;
					va = getPropertyValue(row, col, cellID);
					setPropertyValue(row, col, cellID, va);
					break;
				
				
				case BOTTOM: 
					cellID = 4410;
					va = getPropertyValue(row, col, cellID);
					setPropertyValue(row, col, cellID, va);
					cellID = 4411;
					va = getPropertyValue(row, col, cellID);
					setPropertyValue(row, col, cellID, va);
					cellID = 4412;
					va = getPropertyValue(row, col, cellID);
					setPropertyValue(row, col, cellID, va);
					break;
				}
		}
		
		static CellSet()
		{
			// Includes 4802, 4808 and 4809, so the integer row values handled in
			// relativeRegulateMap are read and written as values.
			changeValueKeys = new short[]{4503, 4502, 4801, 4803, 4807, 4802, 4808, 4809};
		}

        private static short [] changeValueKeys;
		
		
		/// <param name="propertyId">int
		/// </param>
		/// <returns>boolean
		/// </returns>
		private bool isChangeValueKey(int propertyId)
		{
			// A linear scan over the eight keys.
			for (int i = 0, count = changeValueKeys.Length; i < count; i++)
			{
				if (propertyId == changeValueKeys[i])
					return true;
			}
			
			return false;
		}
		
		/// <summary> Check whetherif a std is all letter
		/// 
		/// </summary>
		/// <param name="s">std
		/// The string which is checked.
		/// </param>
		/// <returns>True if the string is all letter</returns>
		private bool isAllLetter(System.String s)
		{
			// Uses Char.IsLetter, so non-ASCII letters also count, and an empty string returns
			// true.
			for (int i = 0, len = s.Length; i < len; i++)
			{
				char c = s[i];
				if (!System.Char.IsLetter(c))
					return false;
			}
			return true;
		}
	}
}
