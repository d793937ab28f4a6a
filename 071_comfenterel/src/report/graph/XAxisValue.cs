/*
 * Plain holder for six string settings of a chart's X axis: start and end values bounding the
 * range drawn, a sample value and sample interval, and a mark value and mark interval for the
 * labelled items. Every property is a direct get/set over its private field, with no parsing or
 * checking. All values therefore start as null, and any reading of them as numbers, dates or
 * date-times happens in the code that uses them.
 */
namespace com.fenterel.report.graph
{
	/// <summary> 
	/// 针对X轴的值，用于判定X轴是否为日期/日时间/数值类型及报表输入的起始值/终止值/显示间隔/最小刻度间隔
	/// </summary>
	public class XAxisValue
	{
		/// <summary> 
		/// 报表输入的起始值,影响生成图形数据时取X轴值的初始显示位置
		/// </summary>
		virtual public string StartValue
		{
			get
			{
				return startValue;
			}
			
			set
			{
				this.startValue = value;
			}
			
		}
		/// <summary> 
		/// 报表输入的终止值，影响生成图形数据时取X轴值的最后显示位置,超出范围则无图象
		/// </summary>
		virtual public string EndValue
		{
			get
			{
				return endValue;
			}
			
			set
			{
				this.endValue = value;
			}
			
		}
		/// <summary> 
		/// 用于判定是数值/日期/日时间
		/// </summary>
		virtual public string SampleValue
		{
			get
			{
				return sampleValue;
			}
			
			set
			{
				this.sampleValue = value;
			}
			
		}
		
		/// <summary> 
		/// 用于页面设定两个坐标值和色带间的距离是否合适
		/// </summary>
		virtual public string SampleInterval
		{
			get
			{
				return sampleInterval;
			}
			
			set
			{
				this.sampleInterval = value;
			}
			
		}
		/// <summary> 
		/// 用于生成图形时要显示的X轴数据项
		/// </summary>
		virtual public string MarkValue
		{
			get
			{
				return markValue;
			}
			
			set
			{
				this.markValue = value;
			}
			
		}
		
		/// <summary> 
		/// 用于显示合理的X轴数据项
		/// </summary>
		virtual public string MarkInterval
		{
			get
			{
				return markInterval;
			}
			
			set
			{
				this.markInterval = value;
			}
			
		}
		
		public XAxisValue()
		{
		}
		
		/// <summary>
		/// Backing fields; each stays null until its property is set.
		/// </summary>
		private string startValue;
		private string endValue;
		private string sampleValue;
		private string sampleInterval;
		private string markValue;
		private string markInterval;
	}
}
