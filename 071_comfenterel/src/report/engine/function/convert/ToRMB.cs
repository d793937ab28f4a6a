/*
 * Passes a value-type argument to StringUtils.toRMB as a double and returns its result; a null
 * argument gives null.
 */
using System;
using com.fenterel.bases.util;
namespace com.fenterel.report.engine.function.convert
{

	/// <summary>小写数字变大写中文.
	/// <title>工具计算，工具函数</title>
	/// <outline>convert</outline>
	/// <syntax>
	/// 	 rmb(numbers)
	/// </syntax>
	/// </summary>
	public class ToRMB:Function
	{
		public ToRMB():base()
		{
		}
		
		public override object calculate()
		{
			if (paramList.Count == 0)
			{
				throw new ReportError("rmb函数参数列表为空");
			}
			com.fenterel.report.engine.Expression exp = ((com.fenterel.report.engine.Expression) paramList[0]);
			Object value_Renamed = Variant2.getValue(exp.calculate());
			if (value_Renamed == null)
				return null;
			if (!(value_Renamed is ValueType))
			{
				throw new ReportError("rmb函数参数1应为数字");
			}
			double db_value = System.Convert.ToDouble((ValueType) value_Renamed);
			return StringUtils.toRMB(db_value);
		}
	}
}
