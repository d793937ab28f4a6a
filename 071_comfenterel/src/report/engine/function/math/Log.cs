/*
 * Returns the natural logarithm of the first parameter as a double. A null value is passed
 * through, and a non-number throws.
 */
using System;
using ReportError = com.fenterel.bases.util.ReportError;
namespace com.fenterel.report.engine.function.math
{
	
	/// <summary> 表示log函数/o
	/// </summary>
	[Serializable]
	public class Log:Function
	{
		
		/// <summary> 构造函数/o
		/// </summary>
		public Log()
		{
		}

        /// <summary> 计算对象计算/o
        /// </summary>
        public override System.Object calculate()
        {
            if (paramList.Count == 0)
            {
                throw new ReportError("log函数参数为空");
            }
            Expression exp = (Expression) paramList[0];
            System.Object value = Variant2.getValue(exp.calculate());
            if (value == null)
                return value;

            if (!Variant2.isNumber(value))
            {
                throw new ReportError("log函数参数1应为数字");
            }

            // System.Math.Log returns NaN for negative input and negative infinity for zero, so
            // neither raises an error here.
            return (double)System.Math.Log(Variant2.doubleValue(value));
        }
	}
}
