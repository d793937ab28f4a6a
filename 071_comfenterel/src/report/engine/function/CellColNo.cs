/*
 * Function that returns the current cell's column number and takes no parameters. First it calls
 * testValue on every horizontally extensible cell other than the current one, in rows 1 to
 * RowSize-1 and columns 1 to the current column. canOptimized returns false.
 */
using System;
using com.fenterel.bases.util;
using com.fenterel.report.cellset;

namespace com.fenterel.report.engine.function
{
	public class CellColNo:Function
	{
		public override System.String Exp
		{
			get
			{
				return calculate().ToString();
			}
			
		}
		public CellColNo():base()
		{
		}
		
		public override System.Object calculate() //throws ReportError
		{
			if (paramList.Count > 0)
			{
				throw new ReportError("row函数参数太多");
			}
			ExtCell current = cs.Current;
			for (int i = 1,n = cs.RowSize; i < n; i++)
			{
				for (int j = 1,m = current.Col; j <= m; j++)
				{
					ExtCell cell = cs.getCell(i, j);
					if (cell != null && cell != current)
					{
						if (CellPropertyDefine.CEX_HORIZONTAL.Equals(cell.Extensible))
						{
							cell.testValue();
						}
					}
				}
			}
			return (System.Int32) cs.Current.Col;
		}

        protected internal override bool canOptimized()
        {
            return false;
        }
	}
}
