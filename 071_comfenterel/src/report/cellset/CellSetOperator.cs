using System;

using com.fenterel.bases.util;

using com.fenterel.report.engine;
namespace com.fenterel.report.cellset
{
	/// <summary>网格数据及一些相关操作.
	/// </summary>
	public class CellSetOperator
	{
		/// <summary>合并公式属性的键.
		/// </summary>
		private const short MERGED_EXP = 4103;

		/// <summary>构造CellSetOperator.
		/// </summary>
		/// <param name="cellset">属性值所对应的网格数据集.
		/// </param>
        public CellSetOperator(CellSet cellset)
        {
            this.cellset = cellset;
        }

		/// <summary>从当前cellset复制单元格内容到target指定位置.
		/// </summary>
		/// <param name="srcRow">源cellset被复制的单元格行号.
		/// </param>
		/// <param name="srcCol">源cellset被复制的单元格列号.
		/// </param>
		/// <param name="target">复制到的目的cellset.
		/// </param>
		/// <param name="targetRow">目的cellset被复制的单元格行号.
		/// </param>
		/// <param name="targetCol">目的cellset被复制的单元格列号.
		/// </param>
		/// <param name="needClone">是否需要拷贝(扩展列/行表头单元格/合并单元格等需要克隆,
		/// 否则两个单元格共用setting).
		/// </param>
		public virtual void  copyCellTo(int srcRow, int srcCol, CellSet target, int targetRow, int targetCol, bool needClone)
		{
			// The target grows up to the target index before the write, so copying to a far
			// position also adds the rows and columns in between.
			for (int i = target.Column; i <= targetCol; i++)
			{
				target.insertColumn(i);
			}

			for (int i = target.Row; i <= targetRow; i++)
			{
				target.insertRow(i);
			}
			Cell srcCell = cellset.getCell(srcRow, srcCol);
			Cell targetCell = null;
			if (srcCell != null)
			{
				// Cells in row 0 or column 0 are header cells and are always cloned, so the two
				// cell sets never share them.
				if (srcRow == 0 || srcCol == 0) needClone = true;
				// Merged cells are also cloned. Any other cell is shared by reference unless
				// needClone is set, so edits to one show in the other.
				if (needClone || cellset.isMerge(srcRow, srcCol)) targetCell = (Cell)srcCell.Clone();
				else targetCell = srcCell;
			}
			// An empty source cell writes null, which clears the target cell.
			target.setCell(targetRow, targetCol, targetCell);
		}

		/// <summary>从当前cellset复制一整行到target指定位置.
		/// </summary>
		/// <param name="srcRow">源cellset被复制的单元格行号.
		/// </param>
		/// <param name="target">复制到的目的cellset.
		/// </param>
		/// <param name="targetRow">目的cellset被复制的单元格行号.
		/// </param>
		/// <param name="needClone">是否需要拷贝(扩展列/行表头单元格/合并单元格等需要克隆,
		/// 否则两个单元格共用setting).
		/// </param>
		public virtual void  copyRowTo(int srcRow, CellSet target, int targetRow, bool needClone)
		{
			// The width comes from the source cell set, so target columns past that width are left
			// as they are.
			for (int i = 0; i < cellset.Column; i++)
			{
				copyCellTo(srcRow, i, target, targetRow, i, needClone);
			}
		}

		/// <summary>从当前cellset复制一整列到target指定位置.
		/// </summary>
		/// <param name="srcCol">源cellset被复制的单元格列号.
		/// </param>
		/// <param name="target">复制到的目的cellset.</param>
		/// <param name="targetCol">目的cellset被复制的单元格列号.
		/// </param>
		/// <param name="needClone">是否需要拷贝(扩展列/行表头单元格/合并单元格等需要克隆,
		/// 否则两个单元格共用setting).
		/// </param>
		public virtual void  copyColumnTo(int srcCol, CellSet target, int targetCol, bool needClone)
		{
			for (int i = 0; i < cellset.Row; i++)
			{
				copyCellTo(i, srcCol, target, i, targetCol, needClone);
			}
		}
		
		/// <summary>
		/// 对单元格设置公式
		/// <example title="设置公式">setMergedExp(row, col, exp);</example>
		/// </summary>
		/// <param name="row">单元格行号</param>
		/// <param name="col">单元格列号</param>
		/// <param name="exp">公式</param>
		public virtual void setMergedExp(int row, int col, string exp)
		{
			cellset.setPropertyValue(row, col, MERGED_EXP, exp);
		}

		/// <summary>
		/// 对单元格设置属性
		/// <example title="设置属性">setPropertyValue(row, col, key, value);</example>
		/// </summary>
		/// <param name="row">单元格行号</param>
		/// <param name="col">单元格列号</param>
		/// <param name="key">属性键</param>
		/// <param name="value">属性值</param>
		public virtual void  setPropertyValue(int row, int col, short key, Object value)
		{
			cellset.setPropertyValue(row, col, key, value);
		}
		
		private CellSet cellset;
	}
}
