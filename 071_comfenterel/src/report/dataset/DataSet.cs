/*
 * Stores table rows as object arrays in dataList and column names in colNameList, where slot 0 is
 * the reserved name "$$rowno". Every new row is also attached to a root Group. Row and column
 * numbers are 1-based: row n is dataList[n-1], and column c is element c-1 of that row's array.
 * addRow sizes each array to ColumnCount at that moment, so columns should be added before rows.
 * An array never grows, and setData beyond its width throws IndexOutOfRangeException. NullGroup
 * and NullRow are created on first access and then reused.
 */
using System;
using Group = com.fenterel.report.dataset.Group;
using Row = com.fenterel.report.dataset.Row;
namespace com.fenterel.report.dataset
{
	
	public class DataSet
	{
		public virtual NullGroup NullGroup
		{
			get
			{
				if (nullGroup == null)
					nullGroup = new NullGroup(this);
				return nullGroup;
			}
			
		}
		public virtual NullRow NullRow
		{
			get
			{
				if (nullRow == null)
					nullRow = new NullRow(this);
				return nullRow;
			}
			
		}
		public virtual int ColumnCount
		{
			get
			{
				// Minus one for the "$$rowno" entry.
				return colNameList.Count - 1;
			}
			
		}
		public virtual int AllRowCount
		{
			get
			{
				return allRowCount;
			}
			
		}
		public virtual Group RootGroup
		{
			get
			{
				return rootGroup;
			}
			
		}
		public virtual Group CurrentGroup
		{
			get
			{
				return curGroup;
			}
			
			set
			{
				curGroup = value;
			}
			
		}
		public virtual Row CurrentRow
		{
			get
			{
				return curRow;
			}
			
			set
			{
				curRow = value;
			}
			
		}
		
		/// <summary>
		/// Incremented only by addRow. It is also the number of the last row added.
		/// </summary>
		protected internal volatile int allRowCount = 0;
		protected internal System.Collections.ArrayList colNameList; // 列名称列表
		protected internal System.Collections.ArrayList dataList;
		protected internal Group rootGroup; // 根分组节点
		protected internal Group curGroup; // 当前分组节点
		protected internal Row curRow; // 当前行
		
		protected internal NullGroup nullGroup = null;
		protected internal NullRow nullRow = null;
		
		
		//构造函数:
		public DataSet(int initRowCap, int initColCap)
		{
			colNameList = new System.Collections.ArrayList(initColCap);
			// Reserving slot 0 gives the first real column number 1, which matches the colNo - 1
			// used by getData and setData.
			colNameList.Add("$$rowno");
			dataList = new System.Collections.ArrayList(initRowCap);
			rootGroup = new Group(this, initRowCap, true);
			curGroup = rootGroup;
		}
		public DataSet():this(100, 10)
		{
		}
		
		//样本表面方法:
		
		/// <summary> 插入列
		/// </summary>
		public void  insertColumn(int colNo, System.String colName)
		{
			// Inserting does not shift the values already stored in existing row arrays.
			colNameList.Insert(colNo, colName);
		}
		/// <summary> 添加列
		/// </summary>
		public void  addColumn(System.String colName)
		{
			colNameList.Add(colName);
		}
		
		/// <summary> 得到指定列的序号
		/// 
		/// 注：列名大小写无关。
		/// 
		/// 如果样本中不存在这个列，返回-1
		/// </summary>
		public int getColumnNo(System.String colName)
		{
			for (int i = 0; i < colNameList.Count; i++)
			{
				// The comparison ignores case, and "$$rowno" matches at 0. A null colName throws
				// NullReferenceException.
				if (colName.ToUpper().Equals(((System.String) colNameList[i]).ToUpper()))
				{
					return i;
				}
			}
			return - 1;
		}
		
		/// <summary> 得到指定列的列名
		/// 
		/// 如果colNo越界（负数或大于最大列数）则返回null
		/// </summary>
		public System.String getColumnName(int colNo)
		{
			// Index 0 is valid and returns "$$rowno".
			if (colNo < 0 || colNo >= colNameList.Count)
				return null;
			else
				return (System.String) colNameList[colNo];
		}
		
		/// <summary> 判断指定的字符串是否是列名</summary>
		public bool isColumnName(System.String id)
		{
			return getColumnNo(id) >= 0;
		}
		
		/// <summary> 添加行，得到被添加的行对象:
		/// 
		/// 注意！添加的顺序应与组的嵌套顺序关联起来（行按关键字列排列）
		/// 
		/// 如果访问函数是按行序遍历则可以按任意顺序添加，
		/// 
		/// 如果是按分组遍历，则应保证添加的顺序和组嵌套的顺序一致。
		/// </summary>
		public virtual Row addRow()
		{
			// Incrementing first makes row numbers start at 1. For example, the third call creates
			// Row 3, whose data is dataList[2].
			allRowCount++;
			Row rowData = new Row(this, allRowCount);
			
			// The width is fixed now, at the current ColumnCount.
			dataList.Add(new System.Object[ColumnCount]);
			
			// 把此行数据添加到根节点序列：
			rootGroup.addRow(rowData);
			return rowData;
		}
		public Group newRootGroup()
		{
			// Builds a separate root with new Row objects numbered 1 to allRowCount. It does not
			// touch rootGroup.
			Group root = new Group(this, allRowCount, true);
			for (int i = 1; i <= allRowCount; i++)
				root.addRow(new Row(this, i));
			return root;
		}
		
		/// <summary>
		/// 设值:
		/// </summary>
		/// <param name="rowNo">行号</param>
		/// <param name="colNo">列号</param>
		/// <param name="value_Renamed">新值</param>
		/// 
		public virtual void  setData(int rowNo, int colNo, System.Object value_Renamed)
		{
			System.Object[] rowData = getRowData(rowNo);
			// rowNo 0 or colNo 0 gives index -1 and throws.
			rowData[colNo - 1] = value_Renamed;
		}
		
		/// <summary>
		/// 取值：
		/// </summary>
		/// <param name="rowNo">行号</param>
		/// <param name="colNo">列号</param>
		/// 
		public virtual System.Object getData(int rowNo, int colNo)
		{
			System.Object[] rowData = getRowData(rowNo);
			return rowData[colNo - 1];
		}
		
		/// <summary>
		/// 返回指定行的行数据数组，下标为列号
		/// </summary>
		/// <param name="rowNo">行号</param>
		/// 
		public virtual System.Object[] getRowData(int rowNo)
		{
			return (System.Object[]) dataList[rowNo - 1];
		}
		
		/// <summary>
		/// The array is allocated once, with allRowCount+1 slots so indexes 1 to allRowCount fit.
		/// Later calls reuse the same array even if more rows have been added, and reset every slot
		/// to -1.
		/// </summary>
		internal int[] applyEmptyRowsArray()
		{
			if (rowNos == null)
				rowNos = new int[allRowCount + 1];
			for (int i = 0; i < rowNos.Length; i++)
				rowNos[i] = - 1;
			return rowNos;
		}
		
		private int[] rowNos;
	}
}
