/*
 * Implements group over the data set's root group. The first four parameters (group type, sort
 * type, sort expression and filter) are passed unchanged to the root group's group call. Optional
 * fifth and sixth parameters then re-order the resulting subgroups. Results collapse like the
 * other data set functions: one subgroup is returned on its own, none returns the null group and
 * makes it current, and several are returned as the list.
 */
using System.Collections;
using com.fenterel.bases.util;
using com.fenterel.report.dataset;
using com.fenterel.report.cellset;
using com.fenterel.report.db;
using com.fenterel.report.usermodel;

namespace com.fenterel.report.engine.function
{
	/// <summary>
	/// group函数 用法group(groupType,[sortType],[filter],[sortExp])，
	/// 其中groupType依赖于数据集的结果列，
	/// filter只能依赖groupType，而sortExp只能依赖allFilter，filter则可以依赖groupType和allFilter
	/// </summary>
	public class DSRootGroup : DSFunction
	{
		/// <summary>获得函数指向的根Group对象</summary>
		internal virtual Group Group
		{
			get
			{
				return ds.RootGroup;
			}
		}

		/// <summary> 是否需要为了计算该节点对左右进行计算 </summary>
		protected internal override bool Extended
		{
			get
			{
				return true;
			}
		}

		/// <summary> 构造函数 </summary>
		public DSRootGroup()
		{
		}

		/// <summary>  计算表达式的值 </summary>
		public override object calculate()
		{
			if (paramList.Count == 0)
			{
				throw new ReportError("group函数参数列表为空");
			}
			 
			Expression groupType = (Expression)paramList[0];
			Expression sortType = null;
			Expression sortExp = null;
			if (paramList.Count > 1)
			{
				sortType = (Expression)paramList[1];
			}
			if (paramList.Count > 2)
			{
				sortExp = (Expression)paramList[2];
			}
			Expression filter = null;
			if (paramList.Count > 3)
			{
				filter = (Expression)paramList[3];
			}

			Group group = this.Group;
			System.Collections.IList rows = group.group(groupType, sortType, sortExp, filter);
			int n = rows.Count;

			// 排序cell
			if (n != 0)
			{
				Expression st = null;
				Expression s = null;
				if (paramList.Count > 4)
				{
					// The fifth parameter is a sort key evaluated once per subgroup, and the
					// optional sixth is a boolean passed as the descend flag, which defaults to
					// false.
					st = (Expression)paramList[4];
				}
				if (paramList.Count > 5)
				{
					s = (Expression)paramList[5];
				}

				if (st != null)
				{
					// Each entry pairs a key with its subgroup so that sorting by the key carries
					// the subgroup along.
					object[] sorts = new object[n];
					for (int i = 0; i < n; i++)
					{
						Group sub = (Group)rows[i];
						// Each subgroup is made current so the key expression evaluates against
						// it; after the loop the last subgroup stays current.
						ds.CurrentGroup = sub;
						object[] os = new object[2];
						os[0] = Variant2.getValue(st.calculate());
						os[1] = sub;
						sorts[i] = os;
					}
					bool descend = false;
					if (s != null)
					{
						object cs = Variant2.getValue(s.calculate());
						if (!(cs is bool)) throw new ReportError("group函数第5个参数为布尔类型");
						descend = (bool)cs;
					}
					DSGroup.binaryInsertSort(sorts, descend);

					// The sorted subgroups overwrite the rows list in place, in the new order.
					for (int i = 0; i < n; i++)
					{
						object[] os = (object[])sorts[i];
						rows[i] = os[1];
					}
				}
			}

			if (rows.Count == 1)
			{
				return rows[0];
			}
			else if (rows.Count == 0)
			{
				Group nullGroup = ds.NullGroup;
				ds.CurrentGroup = nullGroup;
				return nullGroup;
			}
			else
				return rows;
		}
	}
}
