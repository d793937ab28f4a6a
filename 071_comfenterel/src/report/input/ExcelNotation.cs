using System;
using CellPosition = com.fenterel.report.cellset.CellPosition;

namespace com.fenterel.report.input
{

	/// <summary> <table height="135"><tr><td>
	/// <p>
	/// Excel风格的坐标表示的工具类。<br>
	/// 提供互相转换Excel风格坐标和行列坐标方法。
	/// </p>
	/// <p>
	/// 程序提供<code>toExcelNotation</code>方法，转换成的Excel风格坐标满足
	/// 实际Excel软件的要求。
	/// </p>
	/// </td></tr></table>
	/// 
	/// </summary>
	
	public class ExcelNotation
	{
		/// <summary> 将行列坐标转换成Excel风格的坐标。<br>
		/// 列坐标以A-Z(26进制算式)的方式表示。<br>
		/// (1,2)→"B1"<br>
		/// (12,27)→"AA12"<br>
		/// (7,28)→"AB7"
		/// </summary>
		/// <param name="row">行坐标
		/// </param>
		/// <param name="col">列坐标
		/// </param>
		/// <returns> 字符串表达式
		/// </returns>
		public static System.String toExcelNotation(int row, int col)
		{
			// Columns are 1-based, so 1 gives A, 26 gives Z and 27 gives AA. Each step shifts the
			// column to 0-based before taking the remainder.
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			
			do 
			{
				--col;
				char c = (char) (col % 26 + 'A');
				sb.Insert(0, c);
				col = col/26;
			}
			while (col > 0);
			
			sb.Append(row);
			
			return sb.ToString();
		}
		
		/// <summary> 将Excel风格的坐标转换成CellPosition实例对象。
		/// 参见<code>CellPosition</code>
		/// </summary>
		/// <param name="notation">
		/// </param>
		/// <returns>
		/// </returns>
		public static CellPosition toCellPosition(System.String notation)
		{
			return new CellPosition(notation);
		}
		
		
		/// <summary> 判断字符串是否是有效的Excel风格的坐标表达式。必须非空，必须以A-Za-z
		/// 开头，并且必须以数字结尾。
		/// </summary>
		/// <param name="s">
		/// </param>
		/// <returns> 字符串长度为0返回false。
		/// </returns>
		public static bool isValidExcelNotation(System.String s)
		{
			if (s == null || s.Length == 0)
				return false;
			
			return isValidExcelNotation(s, 0, s.Length);
		}
		
		/// <summary> 判断参数中的子串是否是有效的Excel风格的坐标表达式。
		/// 必须非空，必须以A-Za-z开头，并且必须以数字结尾。
		/// </summary>
		/// <param name="s">   字符串
		/// </param>
		/// <param name="i">
		/// </param>
		/// <param name="j">   从i到j-1为判断的字符串范围
		/// </param>
		/// <returns> 字符串长度为0返回false。
		/// </returns>
		public static bool isValidExcelNotation(System.String s, int i, int j)
		{
			// The string must contain the whole range i..j-1, otherwise the result is false.
			if (s == null || s.Length < j)
			{
				return false;
			}
			
			s = s.ToUpper();
			
			int k = i;
			while (k < j && s[k] >= 'A' && s[k] <= 'Z')
			{
				k++;
			}
			// The range needs at least one letter and at least one character after the letters.
			if (k == i || k == j)
			{
				return false;
			}
			
			while (k < j && System.Char.IsDigit(s[k]))
			{
				k++;
			}
			// Everything after the letters must be digits right up to j.
			if (k != j)
			{
				return false;
			}
			
			return true;
		}
	}
}
