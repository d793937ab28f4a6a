/*
 * A serializable SystemException that carries the ExtCell it concerns, exposed through Cell; its
 * Message property always returns the same fixed text whatever the cell.
 */
using System;
using System.Web;
namespace com.fenterel.report.engine
{
	
	/// <summary> 此异常类主要供界面设计器中<br>
	/// 当出现"图形单元格没有设置值或者计算错误"异常时，<br>
	///  抛出此异常对象。
	/// Created on 2005-1-7
	/// </summary>
	[Serializable]
	public class GraphNotSetValueException:SystemException
	{
		protected internal ExtCell cell;
		
		public virtual ExtCell Cell
		{
			get
			{
				return cell;
			}
			
		}
		public override System.String Message
		{
			get
			{
				return "单元格没有设置值或者计算错误";
			}
			
		}
        public GraphNotSetValueException(ExtCell cell)
		{
			this.cell = cell;
		}
	}
}
