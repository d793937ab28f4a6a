/*
 * Rounds the first parameter, which must be a number, either to a whole number or to the number of
 * decimal places given by an integer second parameter. A null operand or a null scale yields null.
 */
using System;
using com.fenterel.bases.util;


namespace com.fenterel.report.engine.function.math
{
	/// <summary>
	/// round 答函数
	/// </summary>	
	public class Round : Function
	{
		/// <summary> 构造函数 </summary>
		public Round() {}
			
		/// <summary> 计算表达式的值 </summary>
		public override object calculate()
		{
			int c = paramList.Count;
			if(c == 0)
			{
				throw new ReportError("round函数参数为空");
			}
			
			Expression e = (Expression)paramList[0];
			object operand = Variant2.getValue(e.calculate());
			if(operand == null) return null;
			if(!Variant2.isNumber(operand) )
			{
				throw new ReportError("round函数参数1应为数字");
      		}
			if(c == 1)
			{				
				return (double)Variant2.Round(Variant2.doubleValue(operand));
			}
			else 
			{
				Expression fExp = (Expression)paramList[1];
				object scale= Variant2.getValue(fExp.calculate());
				if (scale == null) return null;
				if (!(scale is int)) throw new ReportError("round函数参数2应该为整数");
				// For example, 3.14159 with a scale of 2 gives 314.159, rounded to 314, divided by
				// 100 to give 3.14. A scale of -1 rounds 1234 to 1230.
				double iExp=Math.Pow(10,(int) scale);
				return (double)((long)Variant2.Round(Variant2.doubleValue(operand)*iExp)/iExp);
			} 
		}
	}
}
