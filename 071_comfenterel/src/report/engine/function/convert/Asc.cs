/*
 * Returns the UTF-16 code of one character of a string argument, taken at an optional zero-based
 * index that defaults to 0, or null when the index falls outside the string.
 */
using System;

namespace com.fenterel.report.engine.function.convert
{
	public class Asc:Function
	{
		public Asc() 
		{
		}

		public override object calculate()
		{
			if(paramList.Count==0)
				throw new com.fenterel.bases.util.ReportError("asc函数参数列表为空");
			Expression exp1=(Expression)paramList[0];
			object val =Variant2.getValue(exp1.calculate());
			if (!(val is string))
				throw new com.fenterel.bases.util.ReportError("asc函数参数1应为字符串");
			int k=0;
			if(paramList.Count>1){
				Expression exp2=(Expression)paramList[1];
				object obj=Variant2.getValue(exp2.calculate());
				if (!(obj is ValueType))throw new com.fenterel.bases.util.ReportError("asc函数参数2应为正整数");
				// Convert.ToInt32 rounds fractional numbers, so 1.5 becomes index 2.
				k=Convert.ToInt32((ValueType) obj);
			}
			string z=(string)val;
			// For "AB", k=1 returns 66, while k=2 or k=-1 returns null.
			if (z.Length>k&&k>=0)
				return (int)z[k];
			return null;          
		}
	}
}
