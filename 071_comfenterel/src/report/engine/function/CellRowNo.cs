/*
 * Returns the row number of the cell being calculated, as an Int32, after first value-testing the
 * vertically extensible cells in the rows up to and including that row.
 */
using System;
using ReportError = com.fenterel.bases.util.ReportError;
using CellPropertyDefine = com.fenterel.report.cellset.CellPropertyDefine;
namespace com.fenterel.report.engine.function
{
	
	/// <summary> "@p"表示计算单元格所在的序号//
	/// </summary>
	[Serializable]
	public class CellRowNo:Function
	{
		public override System.String Exp
		{
			get
			{
				return calculate().ToString();
			}
			
		}
		
		/// <summary> 构造函数/o
		/// </summary>
		public CellRowNo()
		{
            
		}

        /// <summary> 计算函数
        /// </summary>
        public override Object calculate()
        {
			//无参数
			if (paramList.Count > 0)
			{
				throw new ReportError("row函数参数太多");
			}
			//对当前单元格之前各行中纵向扩展的单元格先进行取值
			ExtCell cell = cs.Current;
			// Rows start at 1 and include the current row. The column scan starts at 1, stops one
			// short of ColSize, and skips the current cell, so only other vertical cells are
			// tested.
			for (int r = 1;r <= cell.Row;r ++)
			{
				for (int c = 1, colSize = cs.ColSize;c < colSize;c ++)
				{
					ExtCell tmpCell = cs.getCell(r, c);
					if (tmpCell != null && tmpCell != cell && 
						CellPropertyDefine.CEX_VERTICAL.Equals(tmpCell.Extensible))
					{
						tmpCell.testValue();
					}
				}
			}
			return (System.Int32) cs.Current.Row;
        }
		
		/// <summary> 计算行号的函数不能进行计算优化。
		/// </summary>
		/// <returns>
		/// </returns>
		protected internal override bool canOptimized()
		{
            return false;
		}
	}
}
