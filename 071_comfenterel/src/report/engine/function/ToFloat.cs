using System;

namespace com.fenterel.report.engine.function
{
	/// <summary>
	/// 类型转换函数，将参数转化为浮点数
	/// <title>float()</title>
	/// <outline>general</outline>
	/// <syntax>
	/// float(expression)
	/// </syntax>
	/// <para>函数<function-label>float</function-label>把参数<parameter-label>expression</parameter-label>.
	/// 转换成浮点数。比如<function-example>float("123.3")</function-example>把字符串"123.3"转换成123.3。
	/// </para>
	/// </summary>
	public class ToFloat : com.fenterel.report.engine.function.Function
	{
		
		/// <summary>
		/// 构造一个类型转换函数的实例
		/// </summary>
		public ToFloat() : base()
		{
		}
		
		/// <summary>
		/// 计算函数的值
		/// </summary>
		/// <returns>返回函数的值</returns>
		public override object calculate()
		{
			// Exactly one argument is accepted; both zero and two or more raise the same error.
			if (paramList.Count != 1)
			{
				throw new com.fenterel.bases.util.ReportError("float函数参数为空");
			}
			
			com.fenterel.report.engine.Expression exp, exp_Chk;
			exp_Chk = ((com.fenterel.report.engine.Expression) paramList[0]);
			exp = exp_Chk;
			// The argument is unwrapped by getValue before conversion, so the conversion sees a
			// plain value and not a cell or variable wrapper.
			Object value_Renamed = Variant2.getValue(exp.calculate());
			return Variant2.toFloat(value_Renamed);
		}
	} //public class ToFloat
}
