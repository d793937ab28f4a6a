/*
 * Returns the insertion index of a value in a list: the index of the first element the value falls
 * before, or the list length if there is none. The first parameter is the value, and the second
 * must evaluate to an IList. The optional third parameter chooses whether an equal element also
 * stops the scan. The optional fourth chooses ascending order (the default) or descending order.
 */
using System;
using ReportError = com.fenterel.bases.util.ReportError;
using IDataSet = com.fenterel.report.dataset.IDataSet;
using Variant2 = com.fenterel.report.engine.Variant2;
namespace com.fenterel.report.engine.function
{
	
	
	[Serializable]
	public class Plot:Function
	{
		
		public Plot()
		{
		}
		
		public override System.Object calculate()
		{
			
			int paramSize = paramList.Count;
			if (paramSize < 2)
			{
				throw new ReportError("plot\u51fd\u6570\u53c2\u6570\u81f3\u5c11\u67092\u4e2a");
			}
			
			Expression exp = (Expression) paramList[0];
			System.Object value = Variant2.getValue(exp.calculate());
			
			Expression exp2 = (Expression) paramList[1];
			System.Object obj = Variant2.getValue(exp2.calculate());
			if (!(obj is System.Collections.IList))
			{
				throw new ReportError("plot\u51fd\u6570\u7b2c2\u4e2a\u53c2\u6570\u5e94\u4e3a\u4e00\u4e2a\u6570\u7ec4");
			}
			System.Collections.IList list = (System.Collections.IList) obj;
			
			bool compareEquals = false;
			if (paramSize >= 3)
			{
				Expression exp3 = (Expression) paramList[2];
				if (exp3 != null)
				{
					// A null third or fourth expression keeps the default. A value that is not
					// Boolean throws.
					System.Object tmpObj = Variant2.getValue(exp3.calculate());
					if (tmpObj is System.Boolean)
					{
						compareEquals = (System.Boolean) tmpObj;
					}
					else
					{
						throw new ReportError("plot\u51fd\u6570\u7b2c3\u4e2a\u53c2\u6570\u5e94\u4e3a\u5e03\u5c14\u8868\u8fbe\u5f0f");
					}
				}
			}
			
			bool ascending = true;
			if (paramSize >= 4)
			{
				Expression exp4 = (Expression) paramList[3];
				if (exp4 != null)
				{
					System.Object tmpObj = Variant2.getValue(exp4.calculate());
					if (tmpObj is System.Boolean)
					{
						ascending = (System.Boolean) tmpObj;
					}
					else
					{
						throw new ReportError("plot\u51fd\u6570\u7b2c4\u4e2a\u53c2\u6570\u5e94\u4e3a\u5e03\u5c14\u8868\u8fbe\u5f0f");
					}
				}
			}
			
			int cmpResult;
			if (ascending)
			{
				for (int i = 0, size = list.Count; i < size; i++)
				{
					cmpResult = Variant2.compare(value, list[i]);
					// Ascending example: with list 10,20,30 and value 20, the scan stops at 30 and
					// gives 2. When equality counts, it stops at 20 and gives 1.
					if (!compareEquals && cmpResult < 0 || compareEquals && cmpResult <= 0)
					{
						return (System.Int32) i;
					}
				}
			}
			else
			{
				for (int i = 0, size = list.Count; i < size; i++)
				{
					cmpResult = Variant2.compare(value, list[i]);
					
					// Descending mirrors this: with list 30,20,10 and value 20, the result is 2,
					// or 1 when equality counts.
					if (compareEquals && cmpResult >= 0 || !compareEquals && cmpResult > 0)
					{
						return (System.Int32) i;
					}
				}
			}
			return (System.Int32) list.Count;
		}
	}
}
