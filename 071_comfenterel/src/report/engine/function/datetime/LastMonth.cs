/*
 * Report function lastmonth(date) with the same argument handling as day_name. Null returns null,
 * and a string must parse to a DateTime through Variant2.parseDate. The date is then passed to
 * DateFactory.lastMonth and its value returned; other types raise ReportError.
 */
namespace com.fenterel.report.engine.function.datetime {
	using DateFactory = com.fenterel.bases.util.DateFactory;
	using Expression = com.fenterel.report.engine.function.Expression;
	using Function = com.fenterel.report.engine.function.Function;
	using ReportError = com.fenterel.bases.util.ReportError;
	using Variant2 = com.fenterel.bases.util.Variant2;
	using System;

	/// <summary> 计算某个日期的上一月
	/// lastmonth( <日期> )
	/// 日期类型的数值
	/// </summary>
	public class LastMonth : Function {
		public LastMonth() {
		}
		public override System.Object calculate() {
			if (paramList.Count == 0) {
				throw new com.fenterel.bases.util.ReportError("lastmonth函数参数列表为空");
			}
			Expression param = (Expression) paramList[0];
			System.Object value_Renamed = Variant2.getValue(param.calculate());
			// 如果结果为null，则不进行后续计算，直接返回
			if (value_Renamed == null)
				return value_Renamed;
			
			if (value_Renamed is System.String) {
				value_Renamed = Variant2.parseDate((System.String) value_Renamed);
				// The check follows parseDate because it can yield a non-date for a string it
				// cannot read.
				if (!(value_Renamed is System.DateTime)) {
					throw new com.fenterel.bases.util.ReportError("字符串" + value_Renamed + "不能转换成日期");
				}
			}
			if (value_Renamed is System.DateTime) {
				return com.fenterel.bases.util.DateFactory.lastMonth((System.DateTime) value_Renamed);
			}
			else {
				throw new com.fenterel.bases.util.ReportError("lastmonth函数参数类型不正确，应为日期型或字符型");
			}
		}
	}
}
