/*
 * Reports whether the first parameter is text that DateTime.Parse accepts using format info taken
 * from the current culture. Null returns false.
 */
using System;
using ReportError = com.fenterel.bases.util.ReportError;
namespace com.fenterel.report.engine.function.convert
{
	
	/// <summary> is_time(expression）判断字符串是否为时间
	/// </summary>
	[Serializable]
	public class IsTime:Function
	{
		
		/// <summary> 构造函数
		/// </summary>
		public IsTime()
		{
		}

        /// <summary> 是否是时间类型的函数
        /// </summary>
        /// <returns>true,false;
        /// </returns>
        public override System.Object calculate()
        {
            if (paramList.Count == 0)
            {
                throw new ReportError("is_time函数参数为空");
            }

            Expression exp = (Expression)paramList[0];
            System.Object value_ = Variant2.getValue(exp.calculate());
            if (value_ == null)
                return false;

            // A non-string value throws rather than returning false.
            if (!(value_ is System.String))
            {
                throw new ReportError("is_time函数参数1应为字符串");
            }
            System.Globalization.DateTimeFormatInfo df = SupportClass.GetDateTimeFormatInstance(-1, 2, System.Globalization.CultureInfo.CurrentCulture);
            // Text with a '-' after its first character is rejected before parsing, so hyphenated
            // dates always give false. Only a FormatException from the parse maps to false.
            if (((System.String)value_).IndexOf('-') > 0)
                return false;
            try
            {
                DateTime dd = DateTime.Parse((String)value_, df);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }
	}
}
