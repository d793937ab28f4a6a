/*
 * Binary "in" operator node that evaluates both operands, unwraps them with Variant2.getValue and
 * tests them with Variant2.equals. The result depends on which sides are lists. List in list means
 * every left element is in the right list, list in scalar means every left element equals the
 * scalar, scalar in list is membership, and scalar in scalar is equality. Exp throws, so this node
 * cannot be written back as expression text.
 */
using System.Collections;
using com.fenterel.bases.util;

namespace com.fenterel.report.engine.operators
{
    /// <summary>
   /// 检测左边的对象是否属于右边的集合中
   /// </summary>
	public class In:Node
	{
		
		public In()
		{
			priority = 7;
		}
		
		protected internal override bool Extended
		{
			get
			{
				return false;
			}
			
		}
		public override bool Operator
		{
			get
			{
                return true;
			}
			
		}
		public override string Exp
		{
			get
			{
				throw new ReportError("非法操作符in");
			}
			
		}
		
		private bool contains(IList list, object o)
		{
			for (int i = 0, size = list.Count; i < size; i ++)
			{
				if (Variant2.equals(list[i], o)) return true;
			}
			return false;
		}
		
		public override object calculate()
		{
			if (left == null)
			{
				throw new ReportError("in操作缺少左操作数");
			}
			object o1 = Variant2.getValue(left.calculate());
			
			if (right == null)
			{
				throw new ReportError("in操作缺少右操作数");
			}
			object o2 = Variant2.getValue(right.calculate());
			
			if (o1 is IList && o2 is IList)
			{
				IList list1 = (IList) o1;
				IList list2 = (IList) o2;
				for (int i = 0, size = list1.Count; i < size; i ++)
				{
					// For example, [1,2] in [2,3,1] is true, while [1,4] stops at 4 and returns
					// false. An empty left list returns true in both list branches.
					if (!contains(list2, list1[i])) return false;
				}
				return true;
			}
			else if (o1 is IList && !(o2 is IList))
			{
				IList list1 = (IList) o1;
				for (int i = 0, size = list1.Count; i < size; i ++)
				{
					if (!Variant2.equals(list1[i], o2)) return false;
				}
				return true;
			}
			
			if (!(o1 is IList) && o2 is IList)
			{
				if (contains((IList) o2, o1)) return true;
			}
			else
			{
				if (Variant2.equals(o1, o2)) return true;
			}
			return false;
		}
	}
}
