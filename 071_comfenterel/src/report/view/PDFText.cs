/*
 * Keeps a cell set and one cell's row and column index; the constructor only stores them.
 */
using com.fenterel.report;
using com.fenterel.report.cellset;



namespace com.fenterel.report.view
{
	/* 处理PDF导出中的文字
	*/
	public class PDFText
	{
		private CellSet cs;
		private int row;
		private int col;
		
		
		public PDFText(CellSet cs, int row, int col)
		{
			this.cs = cs;
			this.row = row;
			this.col = col;
		}
	}
}
