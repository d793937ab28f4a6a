using System;
namespace com.fenterel.report.engine
{
	/// <summary>
	/// 当计算区域中的条码未设置时抛出的异常类。
	/// <title>条码单元格尚未设置值或者计算有错误</title>
	/// <para>此异常类是一个报表处理的偶然错误异常类，
	/// 当报表中的条码未设置值或者计算有错误
	/// 时候抛出此异常。</para>
	/// </summary>
	[Serializable]
	public class BarcodeNotSetValueException : System.SystemException
	{
		/// <summary>
		/// 取得条码代表的计算区域块
		/// </summary>
		virtual public ExtCell Cell
		{
			get
			{
				return cell;
			}
			
		}
		/// <summary>
		/// The message is fixed and does not name the cell; read it from Cell.
		/// </summary>
		override public System.String Message
		{
			get
			{
				return "单元格没有设置值或者计算错误";
			}
			
		}

		/// <summary>
		/// 该条码所在的区域
		/// </summary>
        protected internal ExtCell cell;

		/// <summary>
		/// 构造一个当单元格中条码没有设置值所产生的异常实例。
		/// </summary>
		/// <param name="cell">条码所在的单元格</param>
		public BarcodeNotSetValueException(ExtCell cell)
		{
			this.cell = cell;
		}
	}
}
