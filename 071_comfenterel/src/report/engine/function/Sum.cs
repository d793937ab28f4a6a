/*
 * Implements sum(expression). calculate adds the items of a list argument and skips nulls; it
 * returns 0.0 for a null argument or an all-null list, and returns a non-list value unchanged. Exp
 * builds the expression text instead of the value, joining each item's expression with "+" inside
 * parentheses.
 */
using System;
using System.Collections;
using System.Text;

namespace com.fenterel.report.engine.function {
	/// <summary>
	/// 返回表达式表值的总和。
	/// sum(expression）
	/// 参数1 : expression 非序列成员(只要）("$a$1" (subject))
	/// (代表数据库中某字段的组序列,允许有null值)
	/// sum(("$b$:$e$" (grep !#("$b$2"))) - ("$c$:$d$" (grep! #("$c$2"))))
	/// </summary>
	public class Sum:Function
	{
		public override System.String Exp
		{
			get
			{
				// 计算paramList中的参数,即为所要加总的序列
				if (paramList.Count == 0)
				{
					throw new com.fenterel.bases.util.ReportError("sum函数参数列表为空");
				}
				Expression arrayExp = (Expression) paramList[0];
				if (arrayExp == null)
				{
					throw new com.fenterel.bases.util.ReportError("sum函数出现无效参数");
				}
				System.Object array;
				array = arrayExp.calculate();
				System.String exp = null;
				// Exp uses the raw calculate result without Variant2.getValue, so it branches on
				// the unwrapped value the way calculate does not.
				if (array is System.Collections.IList)
				{
                    System.Collections.IList col = (System.Collections.IList)array;
					int colSize = col.Count;
					if (colSize > 0)
					{
						// A list of items a, b, c yields "(a+b+c)"; an empty list leaves exp null.
						StringBuilder buf = new StringBuilder(32).Append('(');
						for (int i = 0; i < colSize; i++)
						{
							if (i > 0)
								buf.Append('+');
							System.Object obj = col[i];
							buf.Append(Variant2.getExp(obj));
						}
						exp = buf.Append(')').ToString();
					}
				}
				else
				{
					exp = Variant2.getExp(array);
				}
				return exp;
			}

		}
        public Sum()
        {
        }
        public override System.Object calculate()
		{
			// 计算paramList中的参数,即为所要加总的序列
			if (paramList.Count == 0)
			{
				throw new com.fenterel.bases.util.ReportError("sum函数参数列表为空");
			}
			Expression arrayExp = (Expression) paramList[0];
			if (arrayExp == null)
			{
				throw new com.fenterel.bases.util.ReportError("sum函数出现无效参数");
			}
			System.Object array = Variant2.getValue(arrayExp.calculate());
			// 引用的单元为null
			if (array == null)
				return 0.0D;
		    
            System.Object sum = null;
			// 引用的单元不是序列
			if (!(array is System.Collections.IList))
				return array;
            
            // 将序列加总
            System.Collections.IList list = (System.Collections.IList) array;
			for (int i = 0, len = list.Count; i < len; i++)
			{
				System.Object obj = Variant2.getSingleValue(list[i]);
				if (obj == null)
					continue;
				// The first non-null item seeds the sum so Variant2.add decides the result type;
				// for example, [null, 2, 3] skips null, sets 2, then calls add(2, 3).
				if (sum == null)
					sum = obj;
				else
					sum = Variant2.add(sum, obj);
			}
			if (sum == null)
				return 0.0D;

			// 返回加总结果
			return sum;
		}

	}
}
