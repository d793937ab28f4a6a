/*
 * Division operator node: evaluates left then right and divides them through Variant2.divide,
 * broadcasting a scalar divisor over a list on the left. Exp renders the expression fully
 * parenthesised.
 */
using System;
using System.Collections;
using com.fenterel.bases.util;
using com.fenterel.report.dataset;
namespace com.fenterel.report.engine.operators
{
	public class Divide:Node
	{
		override public bool Operator
		{

			get
			{
				return true;
			}
			
		}
		override public String Exp
		{

			get
			{
				if (left == null)
				{
					throw new ReportError("除操作缺少左操作数");
				}
				if (right == null)
				{
					throw new ReportError("除操作缺少右操作数");
				}
				return "(" + left.Exp + "/" + right.Exp + ")";
			}
			
		}
		
		public Divide():base()
		{
			priority = 11;
		}
		
		public override System.Object calculate()
		{
			if (left == null)
			{
				throw new ReportError("除操作缺少左操作数");
			}
			if (right == null)
			{
				throw new ReportError("除操作缺少右操作数");
			}
			Object obj1 = left.calculate();
			Object obj2 = right.calculate();
			IList list = null;
			Object var = null;
			// Broadcasting applies only to a list divided by a non-list; any other combination,
			// including two lists, goes straight to Variant2.divide.
			if (obj1 is IList && !(obj2 is IList))
			{
				list = (IList) obj1;
				var = obj2;
			}
			if (list != null)
			{
				int count = list.Count;
				IList resultset = new ArrayList(count);
				for (int i = 0; i < count; i++)
				{
					Object elem = list[i];
					// Group and Row elements are updated in place with their quotient, and the
					// same object is placed in the result, so the source list sees the change.
					// Other elements are replaced by the quotient.
					if (elem is Group)
					{
						Group g = (Group) elem;
						g.setValue(Variant2.divide(g, var));
						resultset.Add(elem);
					}
					else if (elem is Row)
					{
						Row r = (Row) elem;
						r.setValue(Variant2.divide(r, var));
						resultset.Add(elem);
					}
					else
					{
						resultset.Add(Variant2.divide(elem, var));
					}
				}
				return resultset;
			}
			else
				return Variant2.divide(obj1, obj2);
		}
	}
}
