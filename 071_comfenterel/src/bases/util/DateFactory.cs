/*
 * Computes calendar boundaries and fields for a DateTime. The boundary methods use only the Add*
 * methods of DateTime, so every returned value keeps the time of day of its input. Weeks run
 * Sunday to Saturday because DayOfWeek numbers Sunday as 0. The quarter methods move to a
 * quarter's first or last month and then reuse monthBegin or monthEnd.
 */
namespace com.fenterel.bases.util
{
	
	
	public class DateFactory
	{
		//返回一星期的开始时间
		public static System.DateTime weekBegin(System.DateTime dt)
		{
			int dayOfWeek = (int) dt.DayOfWeek;
			// Steps back DayOfWeek days: a Wednesday (3) lands on the previous Sunday, and a
			// Sunday stays where it is.
			return dt.AddDays(dayOfWeek * ( - 1));
		}
		
		//返回一周的截止时间
		public static System.DateTime weekEnd(System.DateTime dt)
		{
			int add = 6 - (int) dt.DayOfWeek;
			return dt.AddDays(add);
		}
		
		//返回一月的开始时间
		public static System.DateTime monthBegin(System.DateTime dt)
		{
			int add = ((System.Int32) dt.Day) - 1;
			return dt.AddDays(add * ( - 1));
		}
		
		//返回一月的截止时间
		public static System.DateTime monthEnd(System.DateTime dt)
		{
			int add = System.DateTime.DaysInMonth(dt.Year, dt.Month) - ((System.Int32) dt.Day);
			return dt.AddDays(add);
		}
		
		//返回一季度的开始时间
		public static System.DateTime quarterBegin(System.DateTime date)
		{
			// Finds the first month of the quarter: August gives (7/3)*3+1 = 7, so add is -1.
			// AddMonths may clamp the day (May 31 becomes April 30), and monthBegin then discards
			// it.
			int add = ((date.Month - 1) / 3 * 3 + 1) - date.Month;
			date = date.AddMonths(add);
			return monthBegin(date);
		}
		
		//返回一季度的截止时间
		public static System.DateTime quarterEnd(System.DateTime date)
		{
			// Finds the last month of the quarter: August gives (7/3)*3+3 = 9, so add is 1 and
			// monthEnd returns September 30.
			int add = ((date.Month - 1) / 3 * 3 + 3) - date.Month;
			date = date.AddMonths(add);
			return monthEnd(date);
		}
		
		//上个月
		public static System.DateTime lastMonth(System.DateTime date)
		{
			return date.AddMonths(- 1);
		}
		
		//去年
		public static System.DateTime lastYear(System.DateTime date)
		{
			return date.AddYears(- 1);
		}
		
		//昨天
		public static System.DateTime lastDay(System.DateTime date)
		{
			return date.AddDays(- 1);
		}
		
		public static int year(System.DateTime date)
		{
			return date.Year;
		}
		
		public static int month(System.DateTime date)
		{
			return date.Month;
		}
		
		public static int day(System.DateTime date)
		{
			return date.Day;
		}
		
		public static int hour(System.DateTime date)
		{
			return date.Hour;
		}
		
		public static int minute(System.DateTime date)
		{
			return date.Minute;
		}
		
		public static int second(System.DateTime date)
		{
			return date.Second;
		}
		
		//返回日期在一周中的位置
		public static int week(System.DateTime date)
		{
			return (int) date.DayOfWeek;
		}
		
		//返回date月份的天数
		public static int daysInMonth(System.DateTime date)
		{
			return System.DateTime.DaysInMonth(date.Year, date.Month);
		}
		
		//返回date年的天数
		public static int daysInYear(System.DateTime date)
		{
			if (System.DateTime.IsLeapYear((int) date.Year))
				return 366;
			else
				return 365;
		}
		
		//返回year年的天数
		public static int daysInYear(int year)
		{
			if (System.DateTime.IsLeapYear(year))
				return 366;
			else
				return 365;
		}
	}
}
