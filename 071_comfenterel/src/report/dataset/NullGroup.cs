/*
 * A Group that reports no rows: RowCount is 0, getRow and getValue return null, setValue and
 * trimToSize do nothing, and contains is false for any argument. DataSet still returns the dataset
 * passed to the constructor.
 */
using System;
using com.fenterel.report.engine;

namespace com.fenterel.report.dataset
{
	public class NullGroup:Group
	{
		public override DataSet DataSet
		{
			get
			{
				return ds;
			}
			
		}
		/// <summary> 组中个数
		/// </summary>
		public override int RowCount
		{
			get
			{
				return 0;
			}
			
		}
		/// <summary> 构造一个空的结果集
		/// </summary>
		public NullGroup(DataSet ds):base(ds)
		{
		}
		
		/// <summary> 获取组中的某个行
		/// </summary>
		public override Row getRow(int index)
		{
			return null;
		}
		
		/// <summary> 设置组的关键字
		/// </summary>
		public override void  setValue(System.Object value_Renamed)
		{
		}
		
		/// <summary> 得到组关键字
		/// </summary>
		public override System.Object getValue(bool dispValue)
		{
			return null;
		}
		
        public override void trimToSize()
		{
		}
		
		protected internal override bool contains(Group other)
		{
			return false;
		}
	}
}
