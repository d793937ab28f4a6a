/*
 * Implements like2(str, pattern[, ignoreCase]). It tests str against pattern with
 * StringUtils.matches and returns a bool. A null str or a null pattern gives false rather than an
 * error, while non-string values throw.
 */
using System;
using com.fenterel.report.engine;
using com.fenterel.bases.util;
namespace com.fenterel.report.engine.function.strings
{
	
	///<summary>like2(str1:str2) 字符串比较 ，
	///str1,目标字符串
	///str2,格式(str2中包含*，则是模糊匹配)
	///</summary>
	public class Like2 : Function
	{
		///<summary>构造函数
		///</summary>
		public Like2()
		{
		}
		
		///<summary>计算
		///</summary>
		public override System.Object calculate()
		{
			int paramCount = paramList.Count;
			if (paramCount < 2)
			{
				throw new ReportError("like2函数参数数目至少为2");
			}
			
			Expression param1 = (Expression) paramList[0];
			object param1Obj = Variant2.getValue(param1.calculate());
			if (param1Obj == null)
				return false;
			if (!(param1Obj is String))
				throw new ReportError("like2函数的第一个参数应为字符串");
			
			Expression param2 = (Expression) paramList[1];
			object param2Obj = Variant2.getValue(param2.calculate());
			if (param2Obj == null)
				return false;
			if (!(param2Obj is String))
				throw new ReportError("like2函数的第二个参数应为格式串");
			
			bool ignoreCase = false;
			// The optional third argument must evaluate to a Boolean. If that slot is empty or
			// missing, matching stays case-sensitive.
			if (paramCount >= 3)
			{
				Expression param3 = (Expression) paramList[2];
				if (param3 != null)
				{
					object param3Obj = Variant2.getValue(param3.calculate());
					if (!(param3Obj is Boolean))
						throw new ReportError("like2函数的第三个参数应为布尔值");
					ignoreCase = (bool)param3Obj;
				}
			}
			
			// The wildcard rules are those of StringUtils.matches; its result is returned
			// unchanged as a boolean.
			if (StringUtils.matches((System.String) param1Obj, (System.String) param2Obj, ignoreCase))
				return true;
			else
				return false;
		}
	}
}
