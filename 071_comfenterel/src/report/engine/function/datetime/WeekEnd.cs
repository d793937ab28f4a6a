/*
 * Implements weekend(date). It follows the same flow as the other date functions: null passes
 * through, a string is parsed with Variant2.parseDate, a DateTime goes to DateFactory.weekEnd, and
 * anything else throws.
 */
using System;
using com.fenterel.bases.util;

namespace com.fenterel.report.engine.function.datetime
{
	/// <summary>
	/// Summary description for WeekEnd.
	/// </summary>
	public class WeekEnd : Function
	{
		public WeekEnd()
		{
		}
		public override object calculate()
		{
			if(paramList.Count==0)
			{
				throw new com.fenterel.bases.util.ReportError("weekend函数参数列表为空");				
			}
			Expression param =(Expression)paramList[0];
			object val = Variant2.getValue(param.calculate());
			if(val==null)
				return val;
			if( val is String )
			{
				val = Variant2.parseDate( (String)val ); 
				if( !(val is DateTime) ) 
				    throw new ReportError("字符串"+val+"不能转换成日期");
			}
            if( val is DateTime ) 
				return DateFactory.weekEnd((DateTime)val) ;

			throw new com.fenterel.bases.util.ReportError("weekend函数参数类型不正确，应为日期型或字符型");
		}
	}
}
