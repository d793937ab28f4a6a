/*
 * Report calculation error that carries an optional cell id, its own message and an optional inner
 * exception, and builds all of its text in ToString. Message returns ToString, so callers see the
 * cell and cause parts as well as the message passed to the constructor.
 */
using System;
using System.IO;

namespace com.fenterel.bases.util
{

	/// <summary>计算公式时出现的错误异常，该异常将被送入到Cell.setObjValue()方法中的异常链中。可以通过cell.getCause()方法得到该异常对象。</summary>

	[Serializable]
	public class ReportError : System.SystemException
	{

		/// <summary>设置异常所在单元格,不推荐使用.</summary>
		virtual public string CellId
		{
			set
			{
                cell = value;
			} 
			
		}
		
		override public System.String Message
		{
			get
			{
				return ToString();
			}
			
		}

		/// <summary>异常所在单元格的ID.
		/// </summary>
        private string cell = null;

		/// <summary>存放单个异常的错误信息.
		/// </summary>
		virtual public string ErrorMsg
		{
			get
			{
				// An unset message reads here as an empty string, while ToString leaves the
				// message part out altogether when it is null.
				return (errorMsg == null) ? "" : errorMsg;
			}
			
			set
			{
				errorMsg = value;
			}
			
		}
		/// <summary>存放单个异常的错误信息
		/// </summary>
		private String errorMsg = null;

		/// <summary>取得导致该异常的异常。
		/// </summary>
		virtual public System.Exception Cause
		{
			get
			{
				// A cause that is this exception itself is reported as null.
				return (cause == this) ? null : cause;
			}
			
		}
		
		/// <summary>导致该异常的异常, 如果单元格计算时出现的错误.
		/// </summary>
		private System.Exception cause = null;

		/// <summary>构造一个报表异常对象.
		/// </summary>
		public ReportError():base("report error")
		{
		}

		/// <summary>构造一个报表异常对象.
		/// </summary>
		public ReportError(string errorMsg):base(errorMsg)
		{
            this.errorMsg = errorMsg;
         }

		/// <summary>构造一个报表异常对象.
		/// </summary>
		public ReportError(string errorMsg, System.Exception cause):base(errorMsg)
		{
            this.errorMsg = errorMsg;
            this.cause = cause;
		}

	    
		/// <summary>取得异常出错的地方.
		/// </summary>
		public override System.String ToString()
		{
			// Parts are joined in order: the cell sentence when a cell is set, then ': ' and the
			// message, then a newline and the cause's Message, or its type name when Message is
			// null. Without a cell the text begins with ': '.
			System.Text.StringBuilder sb = new System.Text.StringBuilder(128);
			if (cell != null)
			{
				sb.Append("单元格").Append(cell).Append("中有错误");
			}
			if (errorMsg != null) sb.Append(": ").Append(errorMsg);
			if (cause != null)
			{
				if (sb.Length > 0) sb.Append("\n");
				sb.Append("错误来源: ");
				if (cause.Message != null)
				{
					sb.Append(cause.Message);
				}
				else
				{
					sb.Append(cause.GetType().FullName);
				}
			}
			return sb.ToString();
		}

		/// <summary>打印错误堆栈
		/// </summary>
		public  void  printStackTrace()
		{
			// Writes to standard error with AutoFlush on, so the trace appears without an explicit
			// Flush.
			StreamWriter printStream = new StreamWriter(Console.OpenStandardError(), Console.Error.Encoding);
			printStream.AutoFlush = true;
			printStackTrace(printStream);
		}
		
		/// <summary>打印高层异常的错误堆栈.
		/// </summary>
		/// <param name="ps">打印设备.
		/// </param>
		public  void  printStackTrace(StreamWriter ps)
		{
			// Holds the writer's lock while SupportClass.WriteStackTrace writes, so two calls here
			// with the same writer run one after the other.
			lock (ps)
			{
				SupportClass.WriteStackTrace(this, ps);
			}
		}
	}
}
