/*
 * Report function datetime(N) that turns its first parameter into a System.DateTime. Null passes
 * through and a string goes to DateTool.parseTimestamp. Any other non-DateTime value type is read
 * as milliseconds since the Unix epoch, a DateTime is returned unchanged, and anything else raises
 * ReportError.
 */
namespace com.fenterel.report.engine.function.datetime {
	using DateFactory = com.fenterel.bases.util.DateFactory;
	using DateTool = com.fenterel.bases.util.DateTool;
	using Expression = com.fenterel.report.engine.function.Expression;
	using Function = com.fenterel.report.engine.function.Function;
	using ReportError = com.fenterel.bases.util.ReportError;
	using Variant2 = com.fenterel.bases.util.Variant2;
	using System;

	/// <summary> 将字符串表达的时刻（从1970年1月1日0时起到与自己等价的时刻之间的毫秒数））恢复成日期类型
	/// datetime(N)  N为不带单位（即毫秒数）的字符串
	/// 对应的数据库类型为timestamp,Datetime
	/// </summary>
	public class DateTime : Function {
		public DateTime() {
		}

		public override System.Object calculate() {
			if (paramList.Count == 0) {
				throw new com.fenterel.bases.util.ReportError("datetime函数参数列表为空");
			}
			Expression param = (Expression) paramList[0];
			System.Object value_Renamed = Variant2.getValue(param.calculate());
			if (value_Renamed == null) {
				return value_Renamed;
			}
			else if (value_Renamed is System.String) // 通常是期望转换成毫秒数的字符串
				{
				try {
					return com.fenterel.bases.util.DateTool.parseTimestamp((System.String) value_Renamed);
				}
				catch (System.FormatException fe) {
					throw new com.fenterel.bases.util.ReportError("datetime函数执行异常:" + fe.Message);
				}
			}
			else if (value_Renamed is System.ValueType && !(value_Renamed is System.DateTime)) {
				// Milliseconds times 10000 gives ticks, and 621355968000000000 is the tick count
				// of the Unix epoch; e.g. 1000 yields one second after it.
				return new System.DateTime(System.Convert.ToInt64(value_Renamed) * 10000L + 621355968000000000L);
			}
			else if (value_Renamed is System.DateTime) {
				return value_Renamed;
			}
			else {
				throw new com.fenterel.bases.util.ReportError("datetime函数参数应该为字符串");
			}
		}
	}
}
