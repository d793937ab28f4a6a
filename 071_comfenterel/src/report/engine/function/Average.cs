/*
 * Implements the average report function over the first parameter's value. calculate sums the
 * non-null entries of a list with Variant2.add and divides by how many were non-null. A non-list
 * value is returned as is. Exp instead builds expression text that divides the sum by the full
 * list size.
 */
using System;
using com.fenterel.bases.util;

namespace com.fenterel.report.engine.function
{
	
	public class Average:Function
	{
		
		public override System.String Exp
		{
			get
			{
				// An empty parameter list or a null first parameter throws ReportError.
				if (paramList.Count == 0)
				{
					throw new ReportError("sum函数参数列表为空");
				}
				Expression exp = (Expression) paramList[0];
				if (exp == null)
				{
					throw new ReportError("sum函数出现无效参数");
				}
				
				System.Object value_Renamed = exp.calculate();
				
				System.String ret = null;
				
				if (value_Renamed is System.Collections.IList)
				{
					System.Collections.IList list = (System.Collections.IList) value_Renamed;
					int size = list.Count;
					if (size > 0)
					{
						System.Text.StringBuilder buf = new System.Text.StringBuilder(20).Append('(');
						for (int i = 0; i < size; i++)
						{
							if (i > 0)
							{
								buf.Append('+');
							}
							System.Object value_Renamed_Src = list[i];
							buf.Append(Variant2.getExp(value_Renamed_Src));
						}
						// For the values 1, 2 and 3 this yields "(1+2+3)/3". An empty list leaves
						// ret null.
						ret = buf.Append(")/").Append(size).ToString();
					}
				}
				else
				{
					ret = Variant2.getExp(value_Renamed);
				}
				return ret;
			}
			
		}
		
		public Average()
		{
		}
		
		public override System.Object calculate()
		{
			if (paramList.Count == 0)
			{
				throw new ReportError("平均值函数参数列表为空");
			}
			Expression exp = (Expression) paramList[0];
			if (exp == null)
			{
				throw new ReportError("平均值函数出现无效参数");
			}
			
			// Unlike Exp, calculate unwraps the result with Variant2.getValue before checking for
			// a list.
			System.Object value_Renamed = Variant2.getValue(exp.calculate());
			
			System.Object result = (System.Object)null;
			int cnt = 0;
			
			if (value_Renamed is System.Collections.IList)
			{
				System.Collections.IList list = (System.Collections.IList) value_Renamed;
				cnt = list.Count;
				if (cnt == 0)
				{
					return null;
				}
				for (int i = 0, size = list.Count; i < size; i++)
				{
					System.Object value_Renamed_Src = list[i];
					System.Object v = Variant2.getSingleValue(value_Renamed_Src);
					if (v == null)
					{
						// Null entries reduce the divisor. For example, [2, null, 4] gives a sum
						// of 6 divided by 2, which is 3.
						--cnt;
					}
					else if (result == null)
					{
						result = v;
					}
					else
					{
						result = Variant2.add(result, v);
					}
				}
			}
			else
			{
				// A non-list value, including null, is its own average.
				return value_Renamed;
			}
			// If every entry was null, result stays null and the division by a zero count is never
			// reached.
			if (result == null)
			{
				return null;
			}
			return Variant2.divide(result, cnt);
		}
	}
}
