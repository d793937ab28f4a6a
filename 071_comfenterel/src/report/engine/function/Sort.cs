/*
 * Implements a report sort function over a list value. calculate evaluates the first parameter to
 * a collection and an optional second parameter to a Boolean direction. It then hands the list to
 * SupportClass.CollectionsSupport.Sort with a MyComparator, which orders elements by
 * Variant2.compare and flips the sign for descending order.
 */
using System;
using com.fenterel.report.engine;
using ReportError = com.fenterel.bases.util.ReportError;
namespace com.fenterel.report.engine.function
{

	/// <summary> Created on 2007-12-1 
	/// 
	/// </summary>
	public class Sort:Function
	{
        /// <summary>
        /// Holds the direction chosen in calculate; Compare does not use the stored enclosing Sort.
        /// </summary>
        internal class MyComparator : System.Collections.IComparer
        {
            private void InitBlock(Sort enclosingInstance)
            {
                this.enclosingInstance = enclosingInstance;
            }
            public Sort Enclosing_Instance
            {
                get
                {
                    return enclosingInstance;
                }
            }
            internal MyComparator(Sort enclosingInstance, bool asc)
            {
                InitBlock(enclosingInstance);
                this.asc = asc;
            }

			public virtual int Compare(System.Object o1, System.Object o2)
			{
                // 单列排序，且没有排序函数，支持多种数据类型的排序
				int comp = Variant2.compare(Variant2.getValue(o1),
                    Variant2.getValue(o2));
				// Negating reverses the order: if 3 compares above 2 with result 1, descending
				// returns -1, so 3 sorts before 2.
				return asc?comp:- comp;
			}

            private Sort enclosingInstance;
            private bool asc;
        }

		protected internal override bool Extended
		{
			get
			{
				return true;
			}
			
		}

		/// <summary> 
		/// </summary>
		/// <exception cref=""> ReportError
		/// </exception>
		public override System.Object calculate()
		{
			int paramSize = paramList.Count;
			if (paramSize < 1)
			{
				throw new ReportError("sort函数参数个数至少有1个");
			}

            Expression arrayParam = (Expression)paramList[0];
			if (arrayParam == null)
			{
				throw new ReportError("sort函数的第1个参数应该为数组");
			}

			System.Object res = arrayParam.calculate();
			// With one parameter, or a null second expression, the list sorts ascending; a second
			// value that is not Boolean throws ReportError.
			bool asc = true; // default is by asc order
			if (paramSize > 1)
			{
				Expression ascOrder = ((Expression) paramList[1]);
				if (ascOrder != null)
				{
					System.Object vAscOrder = Variant2.getValue(ascOrder.calculate());
					if (vAscOrder is System.Boolean)
						asc = (System.Boolean) vAscOrder;
					else
						throw new ReportError("sort函数的第2个参数应为布尔型");
				}
			}
			
			if (res is System.Collections.IList)
			{
				
				System.Collections.IList list = (System.Collections.IList) res;
                // The list object evaluated from the first parameter is the one passed to the sort
                // and returned; any value that is not an IList throws ReportError.
                SupportClass.CollectionsSupport.Sort(list , 
					new Sort.MyComparator(this, asc)  ); // 采用方法参数进行排序
				return list;
			}
			else
			{
				throw new ReportError("sort函数的第1个参数应为数组");
			}
		}
	}
}
