/*
 * Holds settings for one alarm line on a graph: a name, the alarm value kept as text, a line type
 * string, and a colour stored as an ARGB integer that starts as red. No field is validated.
 */
using System;
namespace com.fenterel.report.graph
{

		
	public class AlarmLine
	{
		private int color = System.Drawing.Color.Red.ToArgb();
		virtual public String Name
		{
			get
			{
				return name;
			}
			
			set
			{
				name = value;
			}
			
		}
		virtual public String AlarmValue
		{
			get
			{
				return alarmValue;
			}
			
			set
			{
				alarmValue = value;
			}
			
		}
		virtual public String LineType
		{
			get
			{
				return lineType;
			}
			
			set
			{
				lineType = value;
			}
			
		}
		virtual public int Color
		{
			get
			{
				return color;
			}
			
			set
			{
				color = value;
			}
			
		}
		public AlarmLine()
		{
		}
		
		
		private String name;
		private String alarmValue;
		private String lineType;
	}
}
