/*
 * Static helpers that format DateTime values as date, time or timestamp strings and parse such
 * strings back. The three parse methods behave the same: each calls DateTime.Parse with the
 * current culture. The is-checks classify a value by whether its date part or its time part equals
 * the DateTime.MinValue default.
 */
namespace com.fenterel.bases.util
{
	using System;
	public sealed class DateTool
	{
		
		public static System.String formatDate(System.DateTime date)
		{
			return date.ToString("yyyy-MM-dd");
		}

		public static String formatTime(DateTime date)
		{
			return date.ToString("HH:mm:ss");
		}

		public static String formatTimestamp(DateTime date)
		{
			return date.ToString("yyyy-MM-dd HH:mm:ss");
		}

		public static System.DateTime parseDate(System.String data)
		{
			return System.DateTime.Parse(data);
		}

		public static System.DateTime parseTime(System.String data)
		{
			return System.DateTime.Parse(data);
		}

		public static System.DateTime parseTimestamp(System.String data)
		{
			return System.DateTime.Parse(data);
		}

        /// <summary>
        /// 实际是否为日期
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
		public static bool isDate(DateTime dt)
		{
            // Any time of day other than midnight rules out a pure date; a midnight value on
            // DateTime.MinValue's day is rejected as well.
            if (dt.TimeOfDay != DateTime.MinValue.TimeOfDay) return false;
            if (dt.Date == DateTime.MinValue.Date) return false;
            return true;
		}

        /// <summary>
        /// 实际是否为时间
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
		public static bool isTime(DateTime dt)
		{
            // A pure time must lie on DateTime.MinValue's day and have a time of day other than
            // midnight.
            if (dt.Date != DateTime.MinValue.Date) return false;
            if (dt.TimeOfDay == DateTime.MinValue.TimeOfDay) return false;
            return true;
		}

        /// <summary>
        /// 实际是否为时间戳
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static bool isDateTime(DateTime dt)
		{
			// A midnight value on DateTime.MinValue's day is rejected by both checks, so it counts
			// as a timestamp here.
			return !isDate(dt) && !isTime(dt);
		}
	}
}
