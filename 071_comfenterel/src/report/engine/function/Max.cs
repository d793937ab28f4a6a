/*
 * Returns the largest element of a sequence given as the first parameter, or that parameter's
 * value unchanged when it is not a sequence; extra parameters are ignored.
 */
using System;
using com.fenterel.bases.util;

namespace com.fenterel.report.engine.function
{
	/// <summary>
	/// max 答函数
	/// </summary>	
	public class Max : Function
	{
		/// <summary> 构造函数 </summary>
		public Max() {}
			
		/// <summary> 计算表达式的值 </summary>
		public override object calculate()
		{
			int c = paramList.Count;
			if (c == 0)
			{
				throw new ReportError("最大值函数参数列表为空");
			}

			System.Object r = null;
			Expression e = (Expression)paramList[0];
			if (e == null)
			{
				throw new ReportError("最大值函数出现无效参数");
			}

			object obj = Variant2.getValue(e.calculate());
			if (obj is System.Collections.IList)
			{
				System.Collections.IList seq = (System.Collections.IList)obj;
				for (int i = 0, n = seq.Count; i < n; ++i)
				{
					object sv = Variant2.getSingleValue(seq[i]);
					// Null elements are skipped, so a sequence that is all null or empty yields
					// null. For example, [3, null, 7, 5] gives 7.
					if (sv == null)
					{
						continue;
					}
					if (r == null)
					{
						r = sv;
					}
					else
					{
						if (Variant2.compare(r, sv) < 0)
						{
							r = seq[i];
						}
					}
				}
			}
			else
			{
				r = obj;
			}
			return r;
		}
	}
}
