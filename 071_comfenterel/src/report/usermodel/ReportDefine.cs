using System;
using System.IO;
using com.fenterel.bases.util;
using com.fenterel.bases.util.xml;
using com.fenterel.report.cellset;
using com.fenterel.report.engine;
using com.fenterel.report.graph;
using com.fenterel.report.io;


namespace com.fenterel.report.usermodel
{
	/// <summary> 报表定义接口类，它是运行前供设计器操作的类
	/// 可以处理报表的定义，保存，冻结
	/// </summary>
	[Serializable]
	public class ReportDefine:Report
	{
		/// <summary> 设置数据集</summary>
		/// <param name="dsc">
		/// </param>
		virtual public ReportDataSetConfigs DataSetConfigs
		{
			get
			{
				return dsc;
			}
			
			set
			{
				dsc = value;
				// The data set config is also stored as text in property 1102 of cell (0,0) so it
				// is kept with the cell set.
				cs.setPropertyValue(0, 0, (short) 1102, value.ToString());
			}
			
		}
		/// <summary> 获参数列表
		/// 
		/// </summary>
		/// <returns> 参数列表
		/// </returns>
		virtual public Arguments Arguments
		{
			get
			{
				return args;
			}
			
		}
		/// <summary> 获取子报表列表
		/// 
		/// </summary>
		/// <returns> 子报表列表
		/// </returns>
		virtual public SubRptList SubRptList
		{
			get
			{
				return srl;
			}
			
		}
		/// <summary> 得到报表macro名称
		/// 
		/// </summary>
		/// <returns>macro名称列表
		/// </returns>
		virtual public System.String[] MacroNames
		{
			get
			{
				
				// Macros are stored as one serialized string in property 1107 of cell (0,0); null
				// or blank means none.
				System.String str = (System.String) cs.getPropertyValue(0, 0, (short) 1107);
				if (str == null || str.Trim().Length == 0)
				{
					return null;
				}
				Macros macros = new Macros(str);
				System.Int32 count = macros.size();
				System.String[] names = new System.String[count];
				for (System.Int32 i = 0; i < count; i ++)
				{
					names[i] = macros.getName(i);
				}
				return names;
			}
			
		}
		/// <summary> 得到报表的macro键值对
		/// 
		/// </summary>
		/// <returns>macro名称列表
		/// </returns>
		virtual public NStringMap Macros
		{
			get
			{
				
				// Reparses property 1107 for every name through getMacro, so the cost grows with
				// the square of the macro count.
				System.String[] names = MacroNames;
				if (names == null)
				{
					return null;
				}
				NStringMap map = new NStringMap();
				for (System.Int32 i = 0; i < names.Length; i ++)
				{
					System.String name = names[i];
					map.Add(name, getMacro(name));
				}
				return map;
			}
			
		}
		/// <summary> 判断报表类型是否为分页报表
		/// 
		/// </summary>
		virtual public System.Boolean BigReport
		{
			get
			{
				
				// Throws if property 1218 is missing or is not a Boolean.
				System.Object value_Renamed = getValue(0, 0, (short) 1218);
				return (System.Boolean) value_Renamed;
			}
			
		}
		
		public ReportDefine(CellSet cs):base(cs)
		{
		}
		public ReportDefine(System.String raqFileName):base(raqFileName)
		{
		}
		
		public ReportDefine(Stream raqStream):base(raqStream)
		{
		}
		
		public ReportDefine(FileInfo raqFile):base(raqFile)
		{
		}
		
		public ReportDefine()
		{
		}
		
		/// <summary> 设置报表类型
		/// 
		/// </summary>
		/// <param name="reportType">		CELL_REPORT_TYPE_NORMAL,
		/// CELL_REPORT_TYPE_DB
		/// 
		/// </param>
		public virtual void  setReportType(System.Int32 reportType)
		{
			// The report type is kept in property 1101 of cell (0,0).
			cs.setPropertyValue(0, 0, (short) 1101, reportType);
		}
		
		/// <summary> 得到报表类型
		/// 
		/// </summary>
		/// <returns> 报表类型
		/// 
		/// </returns>
		public virtual System.Int32 getReportType()
		{
			System.Object reportType = cs.getPropertyValue(0, 0, (short) 1101);
			if (reportType == null)
				return 2;
			return (System.Int32) reportType;
		}
		
		/// <summary>
		/// 设置一个macro键，这里的macro实际上也就是
		/// 报表的全局变量，或者报表当前线程运行范围内有效地
		/// 变量通常使用实例变量也可以达到一样的效果
		/// </summary>
		/// <param    name="    macroName "></param>
		/// <param name="macroTitle"></param>
		/// <param    name="    macroValue "></param>
		public virtual void  setMacro(System.String macroName, System.String macroTitle, System.String macroValue)
		{
			// Setting a macro parses the stored string, changes or adds one entry, and writes the
			// whole set back.
			Macros macros = new Macros();
            System.String s = (System.String) cs.getPropertyValue(0, 0, (short) 1107);
			if (s == null || s.Trim().Length == 0)
			{
				macros = new Macros();
			}
			else
			{
				macros = new Macros(s);
			}
			macros.set_Renamed(macroName, macroTitle, macroValue);
			cs.setPropertyValue(0, 0, (short) 1107, macros.ToString());
		}
		
		/// <summary> 得到一个macro的值
		/// 
		/// </summary>
		/// <param name="macroName">
		/// </param>
		public virtual System.String getMacro(System.String macroName)
		{
			
			System.String str = (System.String) cs.getPropertyValue(0, 0, (short) 1107);
			if (str == null || str.Trim().Length == 0)
			{
				return null;
			}
			Macros macros = new Macros(str);
			return macros.getValue(macroName);
		}
		
		/// <summary> 设置一个单元格某个属性值的表达式
		/// 
		/// </summary>
		/// <param name="col">
		/// </param>
		/// <param name="propId">		单元格属性id
		/// </param>
		/// <param name="exp">		属性表达式
		/// 
		/// </param>
		public virtual void  setColExp(System.Int32 col, short propId, System.String exp)
		{
			cs.setPropertyExpression(0, col, propId, exp);
		}
		
		public virtual System.String getColExp(System.Int32 col, short propId)
		{
			return cs.getPropertyExpression(0, col, propId);
		}
		
		/// <summary> 设置一个单元格某个属性值的表达式
		/// 
		/// </summary>
		/// <param name="row">
		/// </param>
		/// <param name="col">		行号列号，从0开始
		/// </param>
		/// <param name="propId">		单元格属性
		/// </param>
		/// <param name="exp">		属性表达式
		/// 
		/// </param>
		public virtual void  setExp(System.Int32 row, System.Int32 col, short propId, System.String exp)
		{
			cs.setPropertyExpression(row, col, propId, exp);
		}
		
		/// <summary> 返回一个单元格某个属性值的表达式
		/// 
		/// </summary>
		/// <param name="row">
		/// </param>
		/// <param name="col">		行号列号，从0开始
		/// </param>
		/// <param name="propId">		单元格属性
		/// 
		/// </param>
		public virtual System.String getExp(System.Int32 row, System.Int32 col, short propId)
		{
			return cs.getPropertyExpression(row, col, propId);
		}
		
		/// <summary> 取得图形属性
		/// 
		/// </summary>
		/// <param name="row">
		/// </param>
		/// <param name="col">		行号列号，从0开始
		/// 
		/// </param>
		public virtual GraphProperty getGraphProperty(System.Int32 row, System.Int32 col)
		{
			// Property 4101 holds the cell data type; a missing or non-int value makes this return
			// null.
			System.Object type = getValue(row, col, (short)4101);
			try
			{
				System.Int32 iType = (System.Int32)type;
				if (iType != CellPropertyDefine.CDT_GRAPH)
					return null;
			}
			catch (System.Exception)
			{
				return null;
			}
			
			type = getExp(row, col, (short)4102);
			if (type == null || type.ToString().Trim().Length == 0)
				return null;
			System.String exp = type.ToString();
			// Takes the text between the first "(" and the last character, so "graph(xyz)" gives
			// "xyz"; this assumes the expression ends with ")".
			exp = exp.Substring(exp.IndexOf("(") + 1, (exp.Length - 1) - (exp.IndexOf("(") + 1));
			exp = Escape.removeEscAndQuote(exp);
			GraphProperty gp = new GraphProperty(exp);
			return gp;
		}
		
		/// <summary> set图形属性
		/// 
		/// </summary>
		/// <param name="row">
		/// </param>
		/// <param name="col">		行号列号，从0开始
		/// 
		/// </param>
		public virtual System.Boolean setGraphProperty(System.Int32 row, System.Int32 col, GraphProperty props)
		{
			System.Object type = getValue(row, col, (short)4101);
			System.Int32 iType;
			try
			{
				iType = (System.Int32)type;
				if (iType != CellPropertyDefine.CDT_GRAPH)
					return false;
			}
			catch (System.Exception)
			{
				return false;
			}
			
			System.String exp = props.ToString();
			// Mirrors getGraphProperty: the props are escaped, quoted and wrapped in graph(...),
			// so the two calls round-trip.
			exp = Escape.addEscAndQuote(exp);
			exp = "graph(" + exp + ")";
			setExp(row, col, (short)4102, exp);
			
			return true;
		}
	}
}
