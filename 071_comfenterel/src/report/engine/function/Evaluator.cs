/*
 * Implements eval, which parses a string computed at run time into a new Expression and calculates
 * it. With one parameter, the string is evaluated against this function's own cellset, dataset and
 * env. With two parameters, the second must yield an ExtCellSet, used with no dataset, or a
 * DataSet, used with the current cellset. Exp calculates the result and returns its expression
 * text.
 */
using System;
using com.fenterel.report.dataset;
using com.fenterel.report.cellset;
using com.fenterel.bases.util;

namespace com.fenterel.report.engine.function
{
	
	public class Evaluator:Function
	{
		
		public override System.String Exp
		{
			get
			{
				System.Object value_Renamed = this.calculate();
				return Variant2.getExp(value_Renamed);
			}
			
		}
		
		public Evaluator()
		{
		}
		
		public override System.Object calculate()
		{
			int psSize = paramList.Count;
			// Zero parameters or more than two throw ReportError.
			if (psSize < 1 || psSize > 2)
				throw new ReportError("eval函数必须有1个或2个参数");
			
			if (psSize == 1)
			{
				Expression exp = (Expression) paramList[0];
				System.Object param = Variant2.getValue(exp.calculate());
				// Only a String result is evaluated; any other value, including null, falls
				// through to the error.
				if (param is System.String)
					return new Expression(cs, ds, env, (System.String) param).calculate();
				
				throw new ReportError("eval函数的第1个参数是字符串");
			}
			
			Expression exp1 = (Expression) paramList[0];
			System.Object param1 = Variant2.getValue(exp1.calculate());
			if (!(param1 is System.String))
				throw new ReportError("eval函数的第1个参数是字符串");
			
			Expression exp2 = (Expression) paramList[1];
			System.Object param2 = Variant2.getValue(exp2.calculate());
			// The ExtCellSet test comes first, so a value that is an ExtCellSet is never treated
			// as a DataSet.
			if (param2 is ExtCellSet)
				return new Expression((ExtCellSet) param2, (DataSet) null, env, (System.String) param1).calculate();
			else if (param2 is DataSet)
				return new Expression(cs, (DataSet) param2, env, (System.String) param1).calculate();
			throw new ReportError("eval函数的第2参数是返回ExtCellSet或DataSet的表达式");
		}
		
		protected internal override bool canOptimized()
		{
			return false;
		}
		
		public override bool isDSFunction()
		{
			return true;
		}
	}
}
