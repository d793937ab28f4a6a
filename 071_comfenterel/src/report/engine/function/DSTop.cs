/*
 * Evaluates a conversion expression over the rows of the data set's current group, after optional
 * filtering and sorting. It returns one of three things: a single row, the data set's null row, or
 * a list of the first rows. Parameters by position are the conversion, row count, sort, filter and
 * index expressions, and only the first is required. An empty result also makes the null row the
 * data set's current row.
 */
using System;
using ReportError = com.fenterel.bases.util.ReportError;
using DataSet = com.fenterel.report.dataset.DataSet;
using Group = com.fenterel.report.dataset.Group;
using Row = com.fenterel.report.dataset.Row;
namespace com.fenterel.report.engine.function
{
	
	/// <summary> 表示top函数//
	/// </summary>
	[Serializable]
	public class DSTop:DSFunction
	{
		protected internal override bool Extended
		{
			get
			{
				return true;
			}
			
		}
		
		/// <summary> 构造函数/o
		/// </summary>
		public DSTop()
		{
		}
		/// <summary> 计算对象计算，针对当前Group所属的记录生成以convertExp为代表的记录集/o
        /// </summary>
		public override System.Object calculate()
		{
			if (paramList.Count == 0)
			{
				throw new ReportError("top函数参数列表为空");
			}
			Expression convertExp = (Expression) paramList[0];//记录结构转换表达式
			Expression filterExp = null; //过滤条件表达式
			Expression sortExp = null; //排序表达式.空时分组结构转换表达式一样
			Expression numExp = null; //显示行数表达式
			int num = - 1;
			System.Object tmpObj;
			if (paramList.Count > 1)
			{
				numExp = (Expression) paramList[1];
				tmpObj = numExp.calculate();
				// The count must evaluate to Int32 or Int64. An Int64 is narrowed by a cast; any
				// other type, null included, throws.
				if (tmpObj is System.Int32)
				{
					num = (System.Int32)tmpObj;
				}
				else if (tmpObj is System.Int64)
				{
					num = (System.Int32) ((System.Int64)(System.Int64) tmpObj);
				}
				else
				{
					throw new ReportError("top函数参数numExp为空");
				}
			}
			if (paramList.Count > 2)
			{
				sortExp = (Expression) paramList[2];
				//Null Expression
				if (sortExp != null && sortExp.ConstantExpression && sortExp.calculate() == null)
					sortExp = null;
			}
			if (paramList.Count > 3)
			{
				filterExp = (Expression) paramList[3];
			}
			Expression indexExp = null;
			if (paramList.Count > 4)
			{
				indexExp = (Expression) paramList[4];
			}
			
			Group group = ds.CurrentGroup;
			group = group.filter(filterExp);
			// A sort happens when either the index or the sort expression is present. A missing
			// index falls back to the conversion expression, so top(x,n,s) sorts by x using s.
			if (indexExp != null || sortExp != null)
			{
				if (indexExp == null)
				{
					indexExp = convertExp;
				}
				group = group.sort(indexExp, sortExp);
			}
			group.evaluateRows(convertExp);
			System.Collections.IList list = group.Rows;
			// A single row is returned as the row itself, not as a list, whatever the count.
			if (list.Count == 1)
			{
				return (System.Object) list[0];
			}
			else if (list.Count == 0)
			{
				Row row = ds.NullRow;
				//这一句是为了防止返回后取当前行时出现异常。
				ds.CurrentRow = row;
				return row;
			}
			else
			{
				// A negative count, or one larger than the row count, means all rows. With 5 rows,
				// a count of 3 gives 3 rows, and a count of -1 or 9 gives 5. A count of 0 gives an
				// empty list.
				num = (num < 0 || num > list.Count)?list.Count:num;
				System.Collections.ArrayList obj = new System.Collections.ArrayList(num);
				for (int i = 0; i < num; i++)
				{
					obj.Add(list[i]);
				}
				return obj;
			}
		}
	}
}
