/*
 * Report function day_name(date) that returns the Chinese weekday name of a date. A null argument
 * returns null, and a string is first converted by Variant2.parseDate. A DateTime is mapped
 * through DateFactory.week and then getDayName. Other types, and strings that do not parse to a
 * DateTime, raise ReportError.
 */
namespace com.fenterel.report.engine.function.datetime {
	using DateFactory = com.fenterel.bases.util.DateFactory;
	using Expression = com.fenterel.report.engine.function.Expression;
	using Function = com.fenterel.report.engine.function.Function;
	using ReportError = com.fenterel.bases.util.ReportError;
	using Variant2 = com.fenterel.bases.util.Variant2;
	using System;

	/// <summary> 取指定日期的星期名
	/// day_name( <日期> )
	/// </summary>
	public class DayName : Function {
		public const System.String SUNDAY = "星期日";
		public const System.String MONDAY = "星期一";
		public const System.String TUESDAY = "星期二";
		public const System.String WEDNESDAY = "星期三";
		public const System.String THURSDAY = "星期四";
		public const System.String FRIDAY = "星期五";
		public const System.String SATURDAY = "星期六";

		public DayName() {
		}
		/// <summary>
		/// Index 0 is Sunday and 6 is Saturday, e.g. 3 gives WEDNESDAY. Any other number throws
		/// SystemException, so DateFactory.week must yield a value from 0 to 6 for calculate to
		/// succeed.
		/// </summary>
		public static System.String getDayName(int weekDay) { // 0 ~ 6
			switch (weekDay)
			{
			
				case 0:  return SUNDAY;
			
				case 1:  return MONDAY;
			
				case 2:  return TUESDAY;
			
				case 3:  return WEDNESDAY;
			
				case 4:  return THURSDAY;
			
				case 5:  return FRIDAY;
			
				case 6:  return SATURDAY;
			
				default:  throw new System.SystemException();
				
			}
		}
		public override System.Object calculate() {
			if (paramList.Count == 0) {
				throw new com.fenterel.bases.util.ReportError("day_name函数参数列表为空");
			}
			Expression param = (Expression) paramList[0];
			System.Object value_Renamed = Variant2.getValue(param.calculate());
			// 如果结果为null，则不进行后续计算，直接返回
			if (value_Renamed == null)
				return value_Renamed;
			
			if (value_Renamed is System.String) {
				value_Renamed = Variant2.parseDate((System.String) value_Renamed);
				// parseDate can return something other than a DateTime, so its result is checked
				// before use.
				if (!(value_Renamed is System.DateTime)) {
					throw new com.fenterel.bases.util.ReportError("字符串" + value_Renamed + "不能转换成日期");
				}
			}
			if (value_Renamed is System.DateTime) {
				int weekDay = com.fenterel.bases.util.DateFactory.week((System.DateTime) value_Renamed);
				return (System.String) getDayName(weekDay);
			}
			else {
				throw new com.fenterel.bases.util.ReportError("day_name函数参数类型不正确，应为日期型或字符型");
			}
		}
	}
}
