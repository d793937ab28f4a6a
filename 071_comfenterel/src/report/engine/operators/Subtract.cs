/*
 * Minus operator node serving both binary subtraction and unary negation. With no left operand it
 * negates the right value and renders as "(-x)". Otherwise it subtracts through Variant2.subtract,
 * broadcasting a scalar over a list on the left.
 */
using System;
using System.Collections;
using com.fenterel.bases.util;
using com.fenterel.report.dataset;
namespace com.fenterel.report.engine.operators
{
	
	public class Subtract:Node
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
				if (right == null)
				{
					throw new ReportError("减操作或求负操作缺少右操作数");
				}
				
				return "(" + (left == null?"":left.Exp) + "-" + right.Exp + ")";
			}
			
		}
		
		public Subtract():base()
		{
			priority = 10;
		}
		
		public override System.Object calculate()
		{
			if (right == null)
			{
				throw new ReportError("减操作或求负操作缺少右操作数");
			}
			if (left == null)
			{
				return Variant2.negate(right.calculate());
			}
			else
			{
				Object obj1 = left.calculate();
				Object obj2 = right.calculate();
				IList list = null;
				Object var = null;
				// Only a list minus a non-list is broadcast; other combinations go directly to
				// Variant2.subtract.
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
						// Group and Row elements take the difference through setValue and are
						// returned themselves, so the source list changes too. Other elements are
						// replaced by the difference.
						if (elem is Group)
						{
							Group g = (Group) elem;
							g.setValue(Variant2.subtract(g, var));
							resultset.Add(elem);
						}
						else if (elem is Row)
						{
							Row r = (Row) elem;
							r.setValue(Variant2.subtract(r, var));
							resultset.Add(elem);
						}
						else
						{
							resultset.Add(Variant2.subtract(elem, var));
						}
					}
					return resultset;
				}
				else
					return Variant2.subtract(obj1, obj2);
			}
		}
	}
}
