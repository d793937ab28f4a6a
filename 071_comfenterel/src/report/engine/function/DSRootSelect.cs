/*
 * Implements select on the data set's root group. It filters the root group with the third
 * parameter, and sorts only when a sort expression or a value expression is given. It then
 * evaluates the select expression for each remaining row and returns the rows. One row is returned
 * on its own, none returns the data set's null row and makes it current, and several are returned
 * as the list.
 */
using com.fenterel.bases.util;
using com.fenterel.report.dataset;
using com.fenterel.report.cellset;
using com.fenterel.report.db;
using com.fenterel.report.usermodel;
using System.Collections;

namespace com.fenterel.report.engine.function
{
	/// <summary> 
	/// 用法：select(选择表达式,[顺序表达式],[过滤表达式],[取值表达式])，
	///  其中选择表达式的结果可以是一个值或者是一个数列，
	/// 过滤表达式只能依赖选择表达式，不能依赖其他；
	///  而排序表达式则可以依赖选择表达式和过滤表达式。
	/// </summary>
	public class DSRootSelect : DSFunction
	{
		/// <summary> 
		/// 是否需要为了计算该节点对左右进行计算
		/// </summary>
		protected internal override bool Extended
		{
			get
			{
				return true;
			}
		}

		/// <summary> 构造函数 </summary>
		public DSRootSelect()
		{
		}

		/// <summary> 计算表达式的值 </summary>
		public override object calculate()
		{
			if (paramList.Count == 0)
			{
				throw new ReportError("select函数参数列表为空");
			}
			 
			Expression select = (Expression)paramList[0];
			Expression sortType = null;
			Expression sortExp = null;
			if (paramList.Count > 1)
			{
				sortExp = (Expression)paramList[1];
				// A constant sort expression that evaluates to null is dropped, so a call such as
				// select(x, null) does no sorting.
				if (sortExp != null && sortExp.ConstantExpression && sortExp.calculate() == null)
					sortExp = null;
			}
			if (paramList.Count > 2)
			{
				sortType = (Expression)paramList[2];
			}
			// 排序字段 默认为选择式，即根节点上的选择式
			Expression sortSelect = null;
			if (paramList.Count > 3)
			{
				sortSelect = (Expression)paramList[3];
			}

			Group group = ds.RootGroup;
			// The variable named sortType holds the third parameter, which is used here as the
			// filter.
			group = group.filter(sortType);
			// 如果有排序或者取值表达式引用了select
			// 将过滤后的当前层次的所有Rows进行排序
			if (sortSelect != null || sortExp != null)
			{
				if (sortSelect == null)
				{
					// When only a sort expression is given, rows are sorted on the select
					// expression itself.
					sortSelect = select;
				}
				group = group.sort(sortSelect, sortExp);
			}

			// 分别计算过滤后的组或者记录的select值
			group.evaluateRows(select);
		
			// 返回过滤后的. 如果只有一个返回其本身
			System.Collections.IList o = group.Rows;
			if (o.Count == 1)
			{
				return o[0];
			}
			else if (o.Count == 0)
			{
				Row nullRow = ds.NullRow;
				ds.CurrentRow = nullRow;
				return nullRow;
			}
			else
				return o;
		}
	}
}
