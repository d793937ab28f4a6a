/*
 * Base class for functions bound to a data set. The parameter string is kept when it is parsed.
 * Setting DS to a different data set clears the parsed parameters and parses that string again, so
 * the parameters are rebuilt against the new set. These functions also refuse optimisation, and
 * they add their data set to a caller's list only if it is not already there.
 */
using System;
using System.Collections;

using com.fenterel.bases.util;
using com.fenterel.report.dataset;
using com.fenterel.report.cellset;
using com.fenterel.report.usermodel;
using com.fenterel.report.db;
namespace com.fenterel.report.engine
{
	/// <summary>
	/// 数据集函数类。在数据集函数的构造函数中需要指明数据集。
	/// </summary>
	public abstract class DSFunction : Function
	{
		/// <summary>
		/// 设置表达式可以引用的数据集的参数对象
		/// </summary>
		public virtual DataSet DS
		{
			set
			{
				// Assigning the same data set again returns early and skips the re-parse.
				if (ds == value)
				{
					return;
				}
                ds = value;
				
				paramList.Clear();
				setParameter(paramStr);
			}
		}


		/// <summary>数据集函数的计算公式字符串</summary>
		protected internal string paramStr = null;


		/// <summary>构造方法</summary>
		public DSFunction(){}

		/// <summary>设置函数的计算公式</summary>
		/// <param name="paramStr"> 参数字符串 </param>
		public override void setParameter(string paramStr)
		{
			// The string is stored before the base class parses it so that the DS setter can
			// replay it later.
			this.paramStr = paramStr;
			base.setParameter(paramStr);	
		}

		/// <summary> 设置是否可以优化标志，数据集函数不能优化 </summary>
		protected internal override bool canOptimized()
		{
			return false;
		}
		
		/// <summary>
		/// 判断该函数是否为数据集函数
		/// </summary>
		public override bool isDSFunction()
		{
			return true;
		}    
		
		/// <summary>
		/// 把表达式对应的数据集添加进数据集列表
		/// </summary>
		public override void addDataSet1(ArrayList list1)
		{
			if(list1.IndexOf(ds) == -1)
			{
				list1.Add(ds);
			}
		}
	}
}
