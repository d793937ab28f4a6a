/*
 * Scans the rows of the dataset's current group, after applying the optional second parameter as a
 * filter, for the row whose first-parameter value is largest. It returns that row with the maximum
 * stored in it through setValue, or null when every value is null.
 */
using System;
using com.fenterel.report.dataset;
using com.fenterel.bases.util;

namespace com.fenterel.report.engine.function
{
	public class DSMax : DSFunction
	{
		public DSMax()
		{
		}
		public override Object calculate()
		{

			if(paramList.Count==0)
			{
				throw new ReportError("max函数参数列表为空");
			}
			Expression param_0=(Expression)paramList[0];
			Expression param_Filter=null;
			if(paramList.Count>1)
			{
				param_Filter=(Expression)paramList[1];
			}

			Group group=ds.CurrentGroup;
			Row result=null;
			Object m=null;
			group=group.filter(param_Filter);
			int len=group.RowCount;
			for(int i=0;i<len;i++)
			{
				Row row=group.getRow(i);
				Object obj=Variant2.getSingleValue(row.evaluate(param_0));
				if(obj==null)
				{
					// A null value is skipped, though the first such row is held as the result
					// until a real value arrives.
					if(result==null)result=row;
					continue;
				}
				else
				{
					if(m==null)
					{
						//没有找到最大值时直接记录该数值
						m=obj;
						result=row;
					}
					else
					if(Variant2.compare2(m,obj)<0)
					{
						m=obj;
						result=row;
					}
				}
			}
			if(m!=null)
			{
				result.setValue(m);
				return result;
			}
			else
			{
				return null;
			}
		}

	}
}
