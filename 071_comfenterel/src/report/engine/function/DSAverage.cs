/*
 * Averages an expression over the rows of the data set's current group, optionally narrowed first
 * by a filter expression given as the second argument.
 */
using com.fenterel.report.dataset;
using com.fenterel.report.engine;
using com.fenterel.bases.util;

namespace com.fenterel.report.engine.function
{
	/// <summary>
	/// 计算数据集中表达式字段值的平均值。
	/// <title>avg(select,filter)</title>
	/// <outline>dataset</outline>
	/// <syntax>avg (expressionOrField, filter)</syntax>
	/// <para>
	/// <function-label>avg</function-label>函数计算数据集中所给出的字段的平均值。
	/// <function-parameter>filter</function-parameter>用来筛选数据集中的记录。
	/// <function-parameter>expressionOrField</function-parameter>可以是字段名，
	/// 也可以是表达式。如果给出的是字段名，计算指定字段的平均值，如果指定的是表
	/// 达式，计算表达式的平均值。<function-parameter>filter</function-parameter>
	/// 可以没有。比如：<function-example>avg(data(rs,grade),data(rs,name)=="张三")</function-example>计算
	/// 数据集中grade字段是张三的所有记录，grade平均值。
	/// </para>
	/// </summary>
	public class DSAverage : DSFunction
	{
		public DSAverage() : base()
		{
		}
		
		public override object calculate()
		{
			if (paramList.Count == 0)
			{
				throw new ReportError("avg函数参数列表为空");
			}
			
			com.fenterel.report.engine.Expression val_exp, bool_exp;
			com.fenterel.report.engine.Expression val_exp_Chk;
			val_exp_Chk = ((com.fenterel.report.engine.Expression) paramList[0]);
			val_exp = val_exp_Chk;
			bool_exp = null;
			if (paramList.Count > 1)
			{
				bool_exp = ((com.fenterel.report.engine.Expression) paramList[1]);
			}
			
			Group group = ds.CurrentGroup;
			
			// bool_exp stays null when there is no second argument and is passed to Group.filter
			// as is.
			group = group.filter(bool_exp);
			int size = group.RowCount;
			if (size == 0)
			{
				return null;
			}
			object result = null, obj;
			for (int i = 0; i < size; i++)
			{
				Row row = group.getRow(i);
				obj = row.evaluate(val_exp);
				
				// Null values are left out of both the sum and the count. For example, values 10,
				// null and 20 give size 2 and sum 30, so the result is 15.
				if (obj == null)
				{
					size--;
				}
				else if (result == null)
				{
					result = obj;
				}
				else
				{
					result = Variant2.add(result, obj);
				}
			}
			// A group whose values are all null yields null instead of dividing, just as an empty
			// group does.
			if (result == null)
			{
				return null;
			}
			return  Variant2.divide(result, size);
		}
	} //public class DSAverage
}
