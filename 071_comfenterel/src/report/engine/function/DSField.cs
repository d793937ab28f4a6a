/*
 * Implements the field function. It evaluates its first argument and reads that column of the
 * current row through DSVariable, taking either a column number or a column name.
 */
using System;

using com.fenterel.bases.util;
using com.fenterel.report.usermodel;
using com.fenterel.report.usermodel.impl;
using com.fenterel.report.dataset;


namespace com.fenterel.report.engine.function
{

    #region 依据数字或者是名称来获取列
	/// <summary>
	/// 取一行数据，参数中可以是int型，也可以是列名，区分大小写
	/// </summary>
	public class DSField:DSFunction
	{
		public DSField():base()
		{
		}

		public override System.Object calculate()
		{
            if (paramList.Count == 0) throw new ReportError("field函数参数列表为空");
			Expression exp1 = (Expression) paramList[0];
			System.Object o = Variant2.getValue(exp1.calculate());
            int col;
			// Int32 and Int64 values from 0 up to ColumnCount are used as the column. Anything
			// outside that range returns null rather than an error, so 5 with four columns gives
			// null.
			if (o is System.Int32 || o is System.Int64)
			{
                col = System.Convert.ToInt32(o);
                if (col < 0 || col > ds.ColumnCount) return null;
                return new DSVariable(ds,col).calculate();
			}
		    else if (o is System.String)
			{
                // A name is resolved by getColumnNo, and a negative result returns null.
                col = ds.getColumnNo((String)o);
                if (col < 0) return null;
                return new DSVariable(ds,col).calculate();
			}
			else
                throw new ReportError("filed函数的参数只能是整数或字符串");
		}
    }
    #endregion
}
