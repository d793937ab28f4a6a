using System;
using com.fenterel.bases.util;

namespace com.fenterel.report.engine.function.math
{
	/// <summary>
	/// Exp函数。
	/// <title>exp()</title>
	/// <outline>math</outline>
	/// <syntax>
	/// exp(expression)
	/// </syntax>
	/// <para>求出当前expression的值的指数。比如：exp(2)返回
	/// 7.38905609893065。
	/// </para>
	/// </summary>
	public class Exp : Function
	{

		/// <summary>
		/// 构造一个Exp函数的实例
		/// </summary>
		public Exp()
			: base()
		{

		}

		/// <summary>
		/// 计算函数的值
		/// </summary>
		/// <returns>返回函数的值</returns>
		public override object calculate()
		{
			if (paramList.Count == 0)
			{
				throw new ReportError("exp函数参数为空");
			}

			Expression exp = ((Expression)paramList[0]);
			Object obj = Variant2.getValue(exp.calculate());

			// A null argument gives null back; only numbers reach Math.Exp.
			if (obj == null)
				return obj;

			if (!Variant2.isNumber(obj))
			{
				throw new ReportError("exp函数参数1应为数字");
			}

			// A large input such as exp(1000) gives double infinity, not an error.
			return System.Math.Exp(Variant2.doubleValue(obj));
		}
	} //public class Exp
}
