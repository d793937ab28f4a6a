/*
 * Implements the function that returns a cell's display value. Its single argument must evaluate
 * to a CSVariable, and the cell behind it is asked for getValue(true).
 */
using System;
using com.fenterel.report.engine;
using com.fenterel.bases.util;
namespace com.fenterel.report.engine.function
{
	/// <summary>
	/// getCell(cell) 取单元格显示值
	/// </summary> 
	public class DispValue : Function
	{
		/// <summary> 返回一个表达式的Javascript字符串。</summary>
		public override System.String Exp
		{
			get
			{
				// The function is evaluated now and the result is rendered through
				// Variant2.getExp, so the script text is a constant snapshot of the current value.
				return Variant2.getExp(calculate());
			}
		}
		
		public DispValue()
		{
		}
		//计算
		public override System.Object calculate()
		{
			// Exactly one argument is required. An empty argument slot still counts toward this,
			// but it is rejected as null just below.
			if (!(paramList.Count == 1))
				throw new ReportError("取单元格显示值函数的参数个数应该为1");
			Expression param = (Expression) paramList[0];
			if (param == null)
				throw new ReportError("取单元格显示值函数的第1个参数应该是单元格");
			System.Object paramObj = param.calculate();
			// A null argument value yields an empty string, while a CSVariable with no cell yields
			// null.
			if (paramObj == null)
				return new System.Text.StringBuilder("").ToString();
			if (!(paramObj is CSVariable))
				throw new ReportError("取单元格显示值函数的第1个参数应该是单元格");
			CSVariable csv = (CSVariable) paramObj;
			ExtCell cell = csv.getCell();
			if (cell == null)
				return null;
			
			return cell.getValue(true);
		}
	}
}
