/*
 * Two string functions: Trim strips whitespace from both ends and LeftTrim strips it from the
 * start only. Both return a null argument unchanged and throw ReportError for any non-string
 * value.
 */
using System;
using com.fenterel.bases.util;
namespace com.fenterel.report.engine.function.strings
{
	/// <summary> 函数 trim过滤掉字符串两端空格
	/// trim(string)
	/// 
	/// </summary>
    public class Trim : Function
    {
        public Trim()
        {
        }

        public override System.Object calculate()
        {

            if (paramList.Count == 0)
            {
                throw new ReportError("trim函数参数为空");
            }
            Expression exp = (Expression)paramList[0];
            System.Object obj = Variant2.getValue(exp.calculate());
            if (obj == null)
                return obj;
            if (!(obj is System.String))
            {
                throw new ReportError("trim函数参数1应为字符串");
            }
            System.String str = (System.String)obj;
            // String.Trim removes every Unicode whitespace character at either end, not only
            // spaces.
            return str.Trim();

        }
    }
	
	/// <summary> 函数 left_trim过滤掉字符串左端空格
	/// left_trim(string)
	/// 
	/// </summary>
	public class LeftTrim:Function
	{
		public LeftTrim()
		{
		}
		public override System.Object calculate()
		{
			
			if (paramList.Count == 0)
			{
				throw new ReportError("left_trim函数参数为空" );
			}
			Expression exp = (Expression) paramList[0];
			System.Object obj = Variant2.getValue(exp.calculate());
            if (obj == null)
                return obj;
			if (!(obj is System.String))
			{
				throw new ReportError("left_trim函数参数1应为字符串" );
			}
			System.String str = (System.String) obj;
			System.Int32 st = 0;
			System.Int32 len = str.Length;
			st=0;
			// st stops at the first non-whitespace character, so "  ab " gives st = 2 and the
			// result "ab ", with trailing whitespace kept.
			for(;st < len; st++)
			{
				if (!System.Char.IsWhiteSpace(str[st]))
				{
					break;
				}
			}
		    // For an empty or all-whitespace string, st reaches the length and the result is an
		    // empty string.
		    if(st<str.Length)
				return str.Substring(st);
		    else
				return "";
		}
	}
}
