/*
 * Evaluates the indexing function: the first parameter gives a 1-based position, and the left
 * operand must yield a list, from which that element is returned.
 */
using System;
using System.Collections;
using com.fenterel.bases.util;
using com.fenterel.report.dataset;
namespace com.fenterel.report.engine.function
{
	
	public class Offset:Function
	{
		public Offset():base()
		{
			priority = 14;
		}
		
		/// <returns> the value of this node.
		/// </returns>
		/// <exception cref="ReportError">if an evaluation error.
		/// </exception>
		public override System.Object calculate()
		{
			if (paramList.Count == 0)
			{
				throw new com.fenterel.bases.util.ReportError("偏移函数参数列表为空");
			}
			Expression node = (Expression) paramList[0];
			if (node == null)
			{
				throw new com.fenterel.bases.util.ReportError("偏移函数出现无效参数");
			}
			Object value = Variant2.getValue(node.calculate());
			// Only an Int32 is accepted once Variant2.getValue unwraps the result; other numeric
			// types are rejected.
			if (!(value is System.Int32))
				throw new com.fenterel.bases.util.ReportError("偏移函数参数应为正整数");
			int offset = (int) value;
			
			if (left == null)
			{
				throw new ReportError("偏移函数[]左操作数为空");
			}
			Object obj = left.calculate();
			if (!(Variant2.getValue(obj) is IList))
				throw new com.fenterel.bases.util.ReportError("偏移函数[]左操作数应为数组");
			IList list = (IList) Variant2.getValue(obj);
			// Positions outside 1..Count yield null rather than an error; offset 1 returns
			// list[0].
			if (offset < 1 || offset > list.Count)
				return null;
			else
				return list[offset - 1];
		}
	}
}
