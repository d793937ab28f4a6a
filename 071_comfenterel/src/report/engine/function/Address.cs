/*
 * Report-expression function that gives the 1-based position of the current cell among the
 * expanded copies of a head cell named by its right operand. calculate rejects a left operand and
 * requires a right one. The operand may be a CSVariable or a list whose first item is an ExtCell,
 * and cal1 receives that cell. cal1 tests whether the cell's source is the left head, then the top
 * head, of the current cell's source. It then scans that head's expanded copies for the one
 * heading the current cell.
 */
using System;
using System.Collections;
using com.fenterel.bases.util;
using com.fenterel.report.engine;

namespace com.fenterel.report.engine.function
{
	
	/// <summary> 引用单元格位置,例如: <calTable>.address($A1)
	/// </summary>
	/// <seealso cref="">
	/// com.fenterel.report.engine.function.Function
	/// </seealso>
	public class Address:Function
	{
		public override System.String Exp
		{
			get
			{
				// Gives the computed position as text, or null when there is none.
				System.Object obj = calculate();
				if (obj == null) return null;
				return obj.ToString();
			}
			
		}
		public Address():base()
		{
			priority = 13;
		}
		
		private System.Object cal1(ExtCell cellc)
		{
			ExtCell current = cs.Current;
			ExtCell thisSource = cellc.Source;
			ExtCell curSource = current.Source;
			// 自定义报表的${}在计算时已经转化过，<@></@>中的使用坐标表示，运行时读入的自定
			// 义报表xml转换过，因此可以使用getTopHead和getLeftHead函数
			if (thisSource.isLeftHeadOf(curSource))
			{
				// Left heads are checked before top heads. If the third copy heads the current
				// cell, the result is 3; if no copy matches, execution falls through to the error.
				ExtCell cell = current.getLeftHead(thisSource);
				ExtCell[] cells = cell.ExtCells;
				if (cells == null) return null;
				for (int i = 0; i < cells.Length; i++)
				{
					if (cells[i].isLeftHeadOf(current))
					{
						return i + 1;
					}
				}
			}
			else if (thisSource.isTopHeadOf(curSource))
			{
				ExtCell cell = current.getTopHead(thisSource);
				ExtCell[] cells = cell.ExtCells;
				if (cells == null) return null;
				for (int i = 0; i < cells.Length; i++)
				{
					if (cells[i].isTopHeadOf(current))
					{
						return i + 1;
					}
				}
			}
			throw new ReportError(thisSource.SourceId + "不是" + current.SourceId + "的主格");
		}
		
		public override System.Object calculate() //throws ReportError
		{
			if (left != null)
				throw new ReportError("位置操作不能有左操作数");
			if (right == null)
				throw new ReportError("位置操作缺少右操作数");
			System.Object rt = right.calculate();
			if (rt is CSVariable)
			{
				return cal1(((CSVariable) rt).Source);
			}
			else if (rt is IList)
			{
				IList varray = (IList) rt;
				// An empty list gives null rather than an error.
				if (varray.Count > 0)
				{
					System.Object obj = varray[0];
					if (!(obj is ExtCell))
						throw new ReportError("位置操作的右操作数应为单元格");
					return cal1((ExtCell) obj);
				}
				return null;
			}
			else
				throw new ReportError("位置操作的右操作数应为单元格");
		}
	}
}
