/*
 * Holds an ordered list of rows from one DataSet, along with a key value and a root flag, and
 * builds new groups from it. filter and sort return a changed clone, or this same instance when
 * their expression is null or a constant that changes nothing. group runs filter, then sort, then
 * a split of adjacent equal keys, and the extents overload buckets rows by boundary values.
 * evaluateRows, sort and both group methods save ds.CurrentRow before evaluating expressions over
 * the rows and restore it afterwards.
 */
using System;
using System.Collections;
using com.fenterel.bases.util;
using com.fenterel.report.engine;
using com.fenterel.report.query;

namespace com.fenterel.report.dataset
{

	/// <summary>
	/// 定义按条件聚合后结果集的一个组
	/// </summary>
	public class Group:Variable, ICloneable
	{
	    private bool isRootGroup_Renamed_Field = false;
		/// <summary>
		/// 属于的结果集
		/// </summary>
		protected internal DataSet ds;

        private ArrayList rowList;

        /// <summary>
        /// Group key written by setValue: groupByOrder stores the shared expression value here, and
        /// the extents overload stores the bucket index as an Int32.
        /// </summary>
        private object value_Renamed;

        public virtual DataSet DataSet
		{
			get
			{
				return ds;
			}
		}
		/// <summary>
		/// 根组：按行号顺序，不需要dataset中的其它分组结果
		/// </summary>
		public virtual bool RootGroup
		{
			get
			{
			    return isRootGroup_Renamed_Field;
			}
		}
		/// <summary>
		/// 组中行数
		/// </summary>
		public virtual int RowCount
		{
			get
			{
                return rowList.Count;
			}
		}
		/// <summary>
		/// 组内的某行
		/// </summary>
		public virtual System.Collections.IList Rows
		{
			get
			{
				// Returns a shallow copy, so adding or removing entries in the result leaves this
				// group unchanged, though the Row objects themselves are shared.
				return (IList) rowList.Clone();
			}
		}
	    
		/// <summary>
		/// 组的容量，在空间和速度的优化折衷
		/// </summary>
		/// <param name="ds">属于的数据集
		/// </param>
		/// <param name="initCap">初始容量
		/// </param>
		public Group(DataSet ds, int initCap, bool isRootGroup)
		{
			this.ds = ds;
            rowList = new ArrayList(initCap); 
			this.isRootGroup_Renamed_Field = isRootGroup;
		}

		/// <summary>
		/// 组的容量，在空间和速度的优化折衷，以20为默认值
		/// </summary>
		/// <param name="ds">属于的数据集
		/// </param>
		public Group(DataSet ds, bool isRootGroup):this(ds, 20, isRootGroup)
		{
		}
		
        /// <summary>
        /// 构造一个空组
        /// </summary>
        /// <param name="ds">属于的数据集</param>
		public Group(DataSet ds):this(ds, 20, false)
		{
		}
		
		/// <summary>
		/// 实现复制，rows会被克隆,因为数据集可能改变组中的记录数
		/// </summary>
		public virtual System.Object Clone()
		{
			try
			{
				// MemberwiseClone copies the rowList reference, so the next line gives the clone
				// its own list. Without it, filterWithoutIndex or onlySort on the clone would also
				// reorder or shrink this group. Rows and ds stay shared.
				Group theClone = (Group) this.MemberwiseClone();
                theClone.rowList = (ArrayList)this.rowList.Clone();
				return theClone;
			}
			catch (System.Exception e)
			{
				throw new System.SystemException(e.Message);
			}
		}
		
		
		/// <summary>
		/// 添加一个行，按行号大小的升序添加
		/// </summary>
        /// <param name="row">待添加的行</param>
		public  void  addRow(Row row)
		{
			// Appends at the end with no ordering or duplicate check; keeping ascending row order
			// is up to the caller.
			rowList.Add(row);
		}
		
        /// <summary>
        /// 添加行集，按行号大小的升序添加 
        /// </summary>
        /// <param name="rows">待添加的行集</param>
		public  void  addRows(IList rows)
		{
			rowList.AddRange(rows);
		}
		
		//获取组中的某个行
		public virtual Row getRow(int index)
		{
			return (Row) rowList[index];
		}
		
		//设置组的关键字
		public virtual void  setValue(System.Object theValue)
		{
			value_Renamed = theValue;
		}
		
		//得到组的关键字
		public virtual System.Object getValue(bool dispValue)
		{
			return value_Renamed;
		}

        public virtual void trimToSize()
		{
            rowList.TrimToSize();
		}
		
        /// <summary>
        /// 对组重新定位，求exp值
        /// </summary>
        /// <param name="exp">表达式</param>
		public void  evaluateRows(Expression exp)
		{
			Row curr = ds.CurrentRow;
			for ( int i=0; i<rowList.Count; i++ )
			{
				Row row = (Row) rowList[i];
				row.setValue(row.evaluate1(exp));
			}
            ds.CurrentRow = curr;
        }
		
		/// <summary>
		/// 选一个满足条件的记录
		/// </summary>
		/// <param name="filterExp">条件
		/// </param>
        /// <returns>满足条件的第一个，如果没有，则为null</returns>
		public Row select1(Expression filterExp)
		{
			if (filterExp == null)
			{
				// A null filter means any row matches, so the result is the first row, or
				// ds.NullRow when the group is empty.
				if (rowList.Count == 0) return ds.NullRow;
                return (Row)rowList[0];
			}
			for (int i = 0; i < rowList.Count; i++)
			{
				Row row = (Row) rowList[i];
				if (row.test(filterExp)) return row;
			}
			return ds.NullRow;
		}
		
		private  void  filterWithoutIndex(Expression exp)
		{
            int size = rowList.Count;
			// The starting capacity assumes few rows pass: 5000 rows start at 50 slots and 800
			// rows at 10. The list grows as needed and is trimmed afterwards.
			ArrayList list = new ArrayList(size > 1000?size / 100:10);
			for (int i = 0; i < size; i++)
			{
				Row row = (Row) rowList[i];
				if (row.test(exp)) list.Add(row);
			}
			list.TrimToSize();
			// Replaces the list in place; filter only calls this on a clone, so the original group
			// keeps its rows.
			rowList = list;
		}
		
		public Group filter(Expression exp)
		{
			// A null filter returns this same instance, not a copy, so later changes to the result
			// affect this group.
			if (exp == null) return this;
			
			if (exp.ConstantExpression)
			{
				object exp_val = exp.calculate();
				// A constant true keeps every row without copying; a constant false or a
				// non-Boolean constant still goes through the per-row test below.
				if ((exp_val is Boolean) && (((bool) exp_val) == true)) return this;
			}
			
			Group theClone = (Group) Clone();
			theClone.isRootGroup_Renamed_Field = false;
			theClone.filterWithoutIndex(exp);
			
			return theClone;
		}
		
        private void onlySort(Expression sort, bool dsc)
		{
			SupportClass.CollectionsSupport.Sort(rowList, new RowComparator(sort, ref dsc));
		}
		
		public Group sort(Expression sort, Expression desc)
		{
			// With nothing to sort by, the same instance comes back with its order unchanged.
			if (sort == null || sort.ConstantExpression) return this;
			
			bool dsc = false;
			if (desc != null)
			{
				// desc is evaluated once for the whole sort. Null means ascending, and any value
				// other than a Boolean raises ReportError.
				object dsc_val = Variant2.getValue(desc.calculate());
				if (dsc_val is Boolean)dsc = (bool) dsc_val;
				else throw new ReportError("group进行排序时第2个参数(升序/降序)应该为空或null或布尔型值");
			}
			
			Group theClone = (Group) Clone();

            Row curr = ds.CurrentRow;
            theClone.onlySort(sort, dsc);
            ds.CurrentRow = curr;
            
			return theClone;
		}
		
		/// <summary>
		/// select: 最后的分组的关键字
		/// desc: 进行分组的顺序，如果不指定，则和select的相同
		/// filter: 在group之前不参与分组的过滤条件 
		/// sort: 组内的排序条件 
		/// </summary>
		private IList groupWithoutIndex(Expression select, Expression desc, Expression filter, Expression sort)
		{
			Group theGroup = this;
			// 分组之前过滤
			if (filter != null)
			{
				theGroup = theGroup.filter(filter);
			}
			
			// Sorting only happens when sort or desc is given; when only desc is given, rows are
			// sorted by the grouping key itself.
			if (sort != null || desc != null)
			{
			    // 首先排序，但不影响当前结果集的当前行
				if (sort == null)
					sort = select;
				theGroup = theGroup.sort(sort, desc);
			}

            // Without a prior sort, equal keys that are not adjacent land in separate groups: keys
            // A, A, B, A yield three groups, A(2), B(1) and A(1).
            return theGroup.groupByOrder(select);
		}
		
		public IList group(Expression select, Expression desc, Expression filter, Expression sort)
		{
			if (filter != null && filter.ConstantExpression)
			{
				object filter_val = filter.calculate();
				if ((filter_val is Boolean) && (((bool) filter_val) == true))
					filter = null;
			}

            IList dsGroups = null;
            
            Row curr = ds.CurrentRow;
            dsGroups = groupWithoutIndex(select, desc, filter, sort);
            ds.CurrentRow = curr;
            
			return dsGroups;
		}
		
        /// <summary>
        /// 按行的顺序把相邻且exp值相等的行归入同一个组
        /// </summary>
        /// <param name="exp">分组表达式</param>
        /// <returns>组集合，ArrayList</returns>
		private System.Collections.IList groupByOrder(Expression exp)
		{
			ArrayList dsGroups = new ArrayList();
			Row curr;
			
			Group group = null;
			object groupValue = null;
			object prevGroupValue = null;
			
			for (int i = 0; i < rowList.Count; i++)
			{
                curr = (Row) rowList[i];

                groupValue = curr.evaluate1(exp);

                if (i == 0)
                {
                    group = new Group(ds, false);
                    group.setValue(groupValue);
                    dsGroups.Add(group);
                }
                else
                {
                    // A key that differs from the previous row's key, as judged by
                    // Variant2.equals, closes and trims the current group and opens a new one. The
                    // last group is never trimmed.
                    if (!Variant2.equals(groupValue, prevGroupValue))
                    {
                        group.trimToSize();
                        group = new Group(ds, false);
                        group.setValue(groupValue);
                        dsGroups.Add(group);
                    }
                }
                group.addRow(curr);
                prevGroupValue = groupValue;
            }
            return dsGroups;
		}

        /// <summary>
        /// 把结果集按exp的值进行分组,extents是一个连续的有序序列，为每个exp值依次指定一个分组，
        /// 顺序指定，先是extents对应的组，然后是默认组。
        /// <p>
        /// 如果某个组的记录数为0，组也包括在组集合中。
        /// </summary>
        /// <param name="exp">分组表达式</param>
        /// <param name="extents">分组界限</param>
        /// <param name="eq">exp值是否可以和extents中的某个值相等，决定归入哪个组</param>
        /// <param name="asc">extents中数据升序还是降序</param>
        /// <returns>组集合，ArrayList</returns>
        public System.Collections.IList group(Expression exp, System.Collections.IList extents, bool eq, bool asc)
		{
			ArrayList dsGroups = new ArrayList();
			
			// 先初始化分组
			int extent_size = extents.Count;
			// Creates extents.Count + 1 groups keyed 0 to n, with the last as the default group.
			// Every group is added even if it ends up empty.
			for (int i = 0; i <= extent_size; i++)
			{
				Group group = new Group(ds, false);
				group.setValue(((System.Int32) i));
				dsGroups.Add(group);
			}
			
			Row curr = ds.CurrentRow;
			
			Row row;
			object obj;
			int r, i2;

			if (asc)
			{
				for (i2 = 0; i2 < rowList.Count; i2++)
				{
					row = (Row) rowList[i2];
					obj = row.evaluate1(exp);
					
					// A row goes to the first extent it is below, or equal to when eq is true. If
					// none matches, r ends at extent_size, the default group. With extents 10, 20
					// and eq false: 5 goes to 0, 10 to 1, 25 to 2; with eq true, 10 goes to 0.
					for (r = 0; r < extent_size; r++)
					{
						int c = Variant2.compare(obj, extents[r]);
						if ((eq && c <= 0) || ((!eq) && c < 0))
						{
							break;
						}
					}
					
					Group group = (Group) dsGroups[r];
					group.addRow(row);
				} // for
			}
			else
			{
				for (i2 = 0; i2 < rowList.Count; i2++)
				{
					row = (Row) rowList[i2];
					obj = row.evaluate1(exp);
					
					// Descending mirror: a row goes to the first extent it is above, or equal to
					// when eq is true. With extents 20, 10 and eq false: 25 goes to 0, 15 to 1, 5
					// to 2.
					for (r = 0; r < extent_size; r++)
					{
						int c = Variant2.compare(obj, extents[r]);
						if ((eq && c >= 0) || ((!eq) && c > 0))
						{
							break;
						}
					}
					
					Group group = (Group) dsGroups[r];
					group.addRow(row);
				} //for
			}
			ds.CurrentRow = curr;
			return dsGroups;
		}

		protected internal virtual bool contains(Group other)
		{
			// True when every row of other is found in this group by ArrayList.Contains; an empty
			// other gives true. Cost grows with the product of both sizes.
			for (int i = 0; i < other.rowList.Count; i++)
			{
				if (!rowList.Contains(other.rowList[i]))
				{
					return false;
				}
			}
			return true;
		}
		
        /// <summary>
        /// 把两个组合并
        /// </summary>
        /// <param name="other">另一个组</param>
        /// <returns>交集</returns>
		public Group cross(Group other)
		{
			// Intersection by row number: rows of this group are marked in an array indexed by
			// RowNo, then rows of other with a positive mark are kept in other's order. The result
			// is a new non-root group.
			int[] bits = ds.applyEmptyRowsArray();
            
            Row r=null;
            for (int i = 0; i < rowList.Count; i++)
            {
                r = (Row) rowList[i];
                bits[r.RowNo] = r.RowNo;
            }
            Group result = new Group(ds, false);
            for (int i = 0; i < other.rowList.Count; i++)
            {
                r = (Row) other.rowList[i];
                if (bits[r.RowNo] > 0) result.addRow(r);
            }
            result.trimToSize();
			return result;
		}
	}
}
