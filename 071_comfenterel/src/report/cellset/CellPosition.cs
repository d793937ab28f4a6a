/*
 * Mutable row and column pair for a report cell grid, convertible to and from Excel-style names
 * such as "AB12". Col and Column are two names over the same field. Equals, GetHashCode and
 * CompareTo use only row and col, with CompareTo ordering by row first. The distance helpers treat
 * positions as points on the integer grid.
 */
using System;

namespace com.fenterel.report.cellset
{
	[Serializable]
	public class CellPosition : ICloneable, IComparable
	{
		virtual public int Row
		{
			set
			{
				row = value;
			}
			
			get
			{
				return row;
			}
			
		}
		virtual public int Col
		{
			set
			{
				col = value;
			}
			
			get
			{
				return col;
			}
			
		}
		/// <summary>
		/// Alias of Col; both read and write the same field.
		/// </summary>
		virtual public int Column
		{
			set
			{
				col = value;
			}
			
			get
			{
				return col;
			}
			
		}
		/// <summary>
		/// Set-only; copies another position's row and column, and a null value throws
		/// NullReferenceException.
		/// </summary>
		virtual public CellPosition Locatoin
		{
			set
			{
				row = value.row;
				col = value.col;
			}

		}
        /// <summary>
        /// Both start at 0 and are internal, so other classes in the assembly read them directly.
        /// </summary>
        internal int row = 0, col = 0;

        public CellPosition() { }

        public CellPosition(int row, int col)
        {
            this.row = row; this.col = col;
        }

        /// <summary>通过Excel表示法创建坐标
        /// 
        /// </summary>
        public CellPosition(String excelNotation)
        {
            // Reads letters as a base-26 column with A = 1, then digits as the row. Example:
            // "AB12" gives col 1*26+2 = 28 and row 12, and lowercase letters work the same. A null
            // string throws at Length.
            int n = excelNotation.Length;
            int p = 0;
            char c;
            while (p < n)
            {
                c = excelNotation[p];
                if ((c >= 'A') && (c <= 'Z')) col = col * 26 + c - 'A' + 1;
                else if ((c >= 'a') && (c <= 'z')) col = col * 26 + c - 'a' + 1;
                else break;
                p++;
            }
            // No leading letter at all is rejected.
            if (p == 0) throw new System.ArgumentException(excelNotation + " 不是合法的Excel表示法");
            while (p < n)
            {
                c = excelNotation[p];
                if ((c >= '0') && (c <= '9')) row = row * 10 + c - '0';
                else break;
                p++;
            }
            // Any character left after the digits is rejected; a name with no digits, such as "C",
            // gives row 0.
            if (p < n) throw new System.ArgumentException(excelNotation + " 不是合法的Excel表示法");
        }

        public virtual void addRow(int rowIncrement)
        {
            row += rowIncrement;
        }

        public virtual void addCol(int colIncrement)
        {
            col += colIncrement;
        }

        public virtual void addColumn(int colIncrement)
        {
            col += colIncrement;
        }

        public virtual void setLocation(int row, int col)
        {
            this.row = row; this.col = col;
        }

        public virtual void moveTo(int row, int col)
        {
            this.row = row; this.col = col;
        }

        /// <summary>
        /// Shifts both coordinates by the given offsets, which may be negative.
        /// </summary>
        public virtual void translate(int dr, int dc)
        {
            row += dr; col += dc;
        }

        /// <summary>
        /// 返回絶对坐标两点之间距离的平方（仅仅和网格有关）
        /// </summary>
        public static int distanceSq(int row1, int col1, int row2, int col2)
        {
            // Squared grid distance without a square root; (1,1) to (4,5) gives 9 + 16 = 25.
            row1 -= row2; col1 -= col2;
            return (row1 * row1 + col1 * col1);
        }

        /// <summary>
        /// 返回绝对坐标两点之间的距离的平方（仅仅和网格有关）
        /// </summary>
        public static int distanceSq(CellPosition cp1, CellPosition cp2)
        {
            int row1 = cp1.row - cp2.row, col1 = cp1.col - cp2.col;
            return (row1 * row1 + col1 * col1);
        }

        /// <summary>
        /// 返回绝对坐标两点之间的距离
        /// </summary>
        public static double distance(int row1, int col1, int row2, int col2)
        {
            row1 -= row2; col1 -= col2;
            return (System.Math.Sqrt(col1 * col1 + row1 * row1));
        }

        public static double distance(CellPosition cp1, CellPosition cp2)
        {
            int row1 = cp1.row - cp2.row, col1 = cp1.col - cp2.col;
            return (System.Math.Sqrt(row1 * row1 + col1 * col1));
        }

        /// <summary>
        /// Measures from this position to (pr, pc).
        /// </summary>
        public virtual int distanceSq(int pr, int pc)
        {
            pr -= row; pc -= col;
            return (pr * pr + pc * pc);
        }

        public virtual double distance(int pr, int pc)
        {
            pr -= row; pc -= col;
            return (System.Math.Sqrt(pr * pr + pc * pc));
        }

        public virtual System.Object Clone()
        {
            try
            {
                // A shallow copy is complete here because both fields are ints.
                return MemberwiseClone();
            }
            catch (System.Exception)
            {
                throw new ApplicationException();
            }
        }

        /// <summary>
        /// Object.equals(null) == false恒成立
        /// </summary>
        public override bool Equals(System.Object obj)
        {
            // Positions are equal by value; null and other types give false.
            if (obj is CellPosition)
            {
                CellPosition cp = (CellPosition)obj;
                return (col == cp.col && row == cp.row);
            }
            return false;
        }

        internal virtual int compareTo(CellPosition cp)
        {
            // row优先
            if (row > cp.row) return 1;
            if (row < cp.row) return -1;
            // Rows decide first. On the same row the column difference gives the sign: (2,5)
            // against (2,3) returns 2.
            return col - cp.col;
        }

        public virtual int CompareTo(System.Object o)
        {
            // Casts without checking, so a non-CellPosition argument throws InvalidCastException.
            return compareTo((CellPosition)o);
        }

        public virtual String toExcelNotation()
        {
            return toExcelNotation(row, col);
        }

        /// <summary>
        /// Column letters are written backwards from buf[8] and row digits backwards from buf[16];
        /// the digits are then slid to start at buf[8] so they sit right after the letters. Example
        /// col 28, row 12: (27)%26 = 1 gives 'B' and col becomes 1, then 'A' and col 0 stops the
        /// loop; the digits give "12", and the result is "AB12".
        /// </summary>
        public static String toExcelNotation(int row, int col)
        {
            // 将col转换为字母表示
            char[] buf = new char[16];
            int fp = 8; // col表示法字符的开始下标
            int ep = 16; // row 表示法字符的开始下标
            while (col >= 0)
            {
                buf[--fp] = (char)('A' + (col - 1) % 26);
                col = (col - 1) / 26;
                if (col == 0) break;
            }
            while (row >= 0)
            {
                buf[--ep] = (char)('0' + row % 10);
                row /= 10;
                if (row == 0) break;
            }
            System.Array.Copy(buf, ep, buf, 8, 16 - ep);
            return new String(buf, fp, 8 - fp + 16 - ep);
        }

        override public String ToString()
        {
            return "CellPosition[col=" + col + ", row=" + row + "]";
        }

        /// <summary>
        /// This hash is derived from row and col, so equal positions hash the same and hashed
        /// lookups match by value.
        /// </summary>
        public override int GetHashCode()
        {
            // Example: row 2, col 3 hashes to 65.
            return row * 31 + col;
        }
	}
}
