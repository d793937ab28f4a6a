/*
 * Counts the values produced by the first parameter expression. A null value counts as 0, an IList
 * counts as its number of elements, and any other single value counts as 1.
 */
using System;
using System.Collections;
using com.fenterel.report.dataset;
using com.fenterel.bases.util;

namespace com.fenterel.report.engine.function
{
	public class Count : Function
	{
		/// <summary>
		/// Runs calculate on every read and renders the count as text, so an empty or invalid
		/// parameter list throws here as well.
		/// </summary>
		public override string Exp
		{
			get
			{
				return calculate().ToString();
			}
		}
		public Count()
		{
		}
		public override Object calculate()
		{
			if(paramList.Count==0)
			{
				throw new ReportError("count函数参数列表为空");
			}
			Expression param_0=(Expression)paramList[0];
			if(param_0==null)
			{
				throw new ReportError("count函数出现无效参数");
			}
			Object obj=Variant2.getValue(param_0.calculate());
			if(obj==null)return 0;
			else
			{
				if(obj is IList)
				{
					IList list=(IList)obj;
					return list.Count;
				}
				else return 1;
			}
		}
	}
}
