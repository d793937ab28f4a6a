/*
 * Returns the last day of the month containing the argument date, which may be a DateTime or a
 * string parsed by Variant2.parseDate. A null argument is returned as null, and any other type
 * throws ReportError.
 */
using System;
using com.fenterel.bases.util;
namespace com.fenterel.report.engine.function.datetime
{
	/// <summary> 函数 monthend获得指定日期所在月份的月底日期
	/// monthend (2003-08-06) = 2003-08-31
	/// 
	/// </summary>
    public class MonthEnd : Function
    {
        public MonthEnd()
        {
        }
        public override System.Object calculate()
        {

            if (paramList.Count == 0)
            {
                throw new ReportError("monthend函数参数列表为空");
            }
            Expression exp = (Expression)paramList[0];
            System.Object obj = Variant2.getValue(exp.calculate());
            if (obj == null)
                return obj;
            if (obj is System.String)
            {
                // The string is replaced by the parse result, so the error message shows what
                // parseDate returned rather than the original text.
                obj = Variant2.parseDate((System.String)obj);
                if (!(obj is System.DateTime))
                {
                    throw new ReportError("字符串" + obj + "不能转换成日期");
                }
            }
            if (obj is System.DateTime)
            {
                return DateFactory.monthEnd((System.DateTime)obj);
            }
            else
            {
                throw new ReportError("monthend函数参数类型不正确，应为日期型或字符型");
            }
        }
    }
}
