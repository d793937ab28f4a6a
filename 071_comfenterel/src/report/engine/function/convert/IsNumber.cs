/*
 * Returns true when the first parameter is a string that Variant2.parse turns into a number, and
 * false for any other string. Null and non-string values throw a ReportError.
 */
using System;
using ReportError = com.fenterel.bases.util.ReportError;
namespace com.fenterel.report.engine.function.convert
{
	
	/// <summary> is_number(expression）判断字符串是否为数字
	/// </summary>
	[Serializable]
	public class IsNumber:Function
	{
		
		/// <summary> 构造函数
		/// </summary>
		public IsNumber()
		{
		}

        /// <summary> 是否数字类型的函数
        /// </summary>
        /// <returns>true,false;
        /// </returns>
        public override System.Object calculate()
        {
            if (paramList.Count == 0)
            {
                throw new ReportError("is_number函数参数为空");
            }

            Expression exp = (Expression)paramList[0];
            System.Object value_ = Variant2.getValue(exp.calculate());
            if (value_ is System.String)
            {
                // The text is parsed first, so only a string whose parsed value is numeric passes;
                // other strings give false rather than an error.
                if (Variant2.isNumber(Variant2.parse((System.String)value_)))
                {
                    return true;
                }
                return false;
            }
            throw new ReportError("is_number参数类型不正确");
        }
	}
}
