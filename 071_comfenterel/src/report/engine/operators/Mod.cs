/*
 * Remainder operator node. Exp renders both operands as (left%right), and calculate evaluates both
 * sides and takes the remainder through Variant2.mod. When the left side is a sequence and the
 * right side is not, each element is taken modulo the right value and collected into a new list.
 * Group and Row elements get the result set as their value and are added to the list themselves.
 */
using com.fenterel.bases.util;

namespace com.fenterel.report.engine.operators
{
	/// <summary>
	/// mod 表达式
	/// </summary>
	public class Mod : Node
	{
		/// <summary>
		/// 是否为GroupExpression的组成部分
		/// </summary>
		public override bool Operator
		{
			get
			{
				return true;
			}
		}

		/// <summary> 返回节点对应的表达式串 </summary> 
		public override string Exp
		{
			get
			{
				if (left == null)
				{
					throw new ReportError("求余操作缺少左操作数");
				}
				if (right == null)
				{
					throw new ReportError("求余操作缺少右操作数");
				}

				return "(" + left.Exp + "%" + right.Exp + ")";
			}
		}

		/// <summary> 构造求余表达式 </summary> 
		public Mod()
		{
			// The priority sets where this operator ranks against the other operator nodes.
			priority = 11;
		}

		/// <summary> 计算表达式的值 </summary> 
		public override object calculate()
		{
			if (left == null)
			{
				throw new ReportError("求余操作缺少左操作数");
			}
			if (right == null)
			{
				throw new ReportError("求余操作缺少右操作数");
			}

			object l = left.calculate();
			object r = right.calculate();
			// l 为群体类型的需要分别进行求余操作
			System.Collections.IList seq = null;
			object single = null;
			// Only a left-hand list with a single right-hand value is handled element by element.
			// Two lists, or a list on the right only, go to Variant2.mod as whole values.
			if (l is System.Collections.IList && !(r is System.Collections.IList))
			{
				seq = (System.Collections.IList)l;
				single = r;
			}

			if (seq != null)
			{
				int n = seq.Count;
				System.Collections.IList result = new System.Collections.ArrayList(n);
				for (int i = 0; i < n; i++)
				{
					object obj = seq[i];

					if (obj is com.fenterel.report.dataset.Group)
					{
						com.fenterel.report.dataset.Group group = (com.fenterel.report.dataset.Group) obj;
						// The group's value is overwritten in place, so the returned list holds
						// the same group objects carrying their new remainders.
						group.setValue(Variant2.mod(group, single));
						result.Add(obj);
					}
					else if (obj is com.fenterel.report.dataset.Row)
					{
						com.fenterel.report.dataset.Row row = (com.fenterel.report.dataset.Row) obj;
						row.setValue(Variant2.mod(row, single));
						result.Add(obj);
					}
					else
					{
						result.Add(Variant2.mod(obj, single));
					}
				}
				return result;
			}
			else return Variant2.mod(l, r);
		}
	}
}
