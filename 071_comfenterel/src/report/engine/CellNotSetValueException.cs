/*
 * Exception that carries the ExtCell whose value was never set or failed to compute; its Message
 * is fixed text, the same for every cell.
 */
using System;
using System.Resources;
using com.fenterel.bases.util;

namespace com.fenterel.report.engine
{
	[Serializable]
	internal class CellNotSetValueException:System.SystemException
	{
		virtual public ExtCell Cell
		{
			get
			{
				return cell;
			}
			
		}
		override public System.String Message
		{
			get
			{
				return "单元格没有设置值或者计算错误";
			}
			
		}
		protected internal ExtCell cell;
		public CellNotSetValueException(ExtCell cell)
		{
			this.cell = cell;
		}
	}
}
