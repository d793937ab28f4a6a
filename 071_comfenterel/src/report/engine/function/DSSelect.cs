/*
 * Implements the select function. It takes the data set's current group, filters it, optionally
 * sorts it, and evaluates the first argument on every remaining row. It returns a single row, the
 * NullRow, or a list, depending on how many rows are left.
 */
using System;
using com.fenterel.bases.util;
using com.fenterel.report.usermodel;
using com.fenterel.report.usermodel.impl;

using com.fenterel.report.dataset;
using com.fenterel.report.dataset.sort;
namespace com.fenterel.report.engine.function
{

	/// <summary>
	/// 取数据集的子集的函数,其中参数有
	///       第一个必选项，表达式参数，表示要取的列
	///       第二个可选项，可多个，逗号分割，为排序列，为空表示这一列不用来排序，如果有多个只取第一个不为空的数据
	///       第三个可选项，过滤条件
	///       第四个可选项,表达式参数，表示排序列，为空表示按选择列排序，如果不排序，则置为null
	/// </summary>
	public class DSSelect:DSFunction
	{
        ///<summary>标识false时为简单函数。为true时，为扩展函数</summary>
        protected internal override bool Extended { get {return true;}}
	
        public DSSelect():base()
		{
		}

		public override System.Object calculate()
		{
			if (paramList.Count == 0)
			{
				throw new ReportError("select函数参数列表为空");
			}
			Expression exp1 = (Expression) paramList[0];
			Expression exp2 = null;
			Expression exp4 = null;
            // The second argument becomes exp4. It is dropped when it is a constant that
            // calculates to null, so a literal null does not trigger a sort by itself.
            if (paramList.Count > 1)
        	{
				exp4 = (Expression) paramList[1];
				if (exp4 != null && exp4.ConstantExpression && exp4.calculate() == null) exp4 = null;
			}
			if (paramList.Count > 2)
			{
				exp2 = (Expression) paramList[2];
			}
			Expression exp3 = null;
			if (paramList.Count > 3)
			{
				exp3 = (Expression) paramList[3];
			}
			// Filtering runs before sorting, so only the kept rows are sorted. filter receives
			// exp2 even when no third argument was given.
			Group group = ds.CurrentGroup;
			group = group.filter(exp2);
			// A sort happens when either a fourth argument or exp4 is present. With no fourth
			// argument, the selected expression exp1 is the sort key.
			if (exp3 != null || exp4!= null)
			{
				if (exp3 == null)
				{
					exp3 = exp1;
				}
				group = group.sort(exp3,exp4);
			}
			
			group.evaluateRows(exp1);
			System.Collections.IList rowList = group.Rows;
			// One row is returned on its own, zero rows give the data set's NullRow so later reads
			// yield null, and two or more rows return the whole list.
			if (rowList.Count == 1)
			{
				return rowList[0];
			}
			else if (rowList.Count== 0)
			{
				Row nullRow = ds.NullRow;
				return nullRow;
			}
			return rowList;
		}
	}
}
