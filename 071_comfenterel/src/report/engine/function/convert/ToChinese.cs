/*
 * Function that converts a number to Chinese uppercase text through StringUtils.toChinese. The
 * first parameter is required. The optional second and third must be booleans for keepCent and
 * fullFormat, and a null slot leaves that flag false.
 */
using System;
using com.fenterel.bases.util;
using com.fenterel.report.engine;

namespace com.fenterel.report.engine.function.convert
{
	/// <summary> 数字转换大写字母
	/// chn(10002003,true,true)
	///   第一个参数为数值，可取0~999999999999；
	///   第二个参数为是否仅转换整数，可省略，默认false
	///   第三个参数为是否转换成全角格式，可省略，默认false
	/// 
	/// </summary>
	/// <seealso cref="">
	/// com.fenterel.report.engine.function.Function
	/// </seealso>
	public class ToChinese:Function
	{
		public ToChinese():base()
		{
		}
		
		public override System.Object calculate() //throws ReportError
		{
			if (paramList.Count == 0)
			{
				throw new ReportError("chn函数参数列表为空");
			}
			Expression exp = (Expression) paramList[0];
			System.Object obj = Variant2.getValue(exp.calculate());
            // A null first value returns null instead of raising an error.
            if (obj == null) return null;
			if (!(obj is ValueType))
			{
				throw new ReportError("chn函数参数1应为数字");
			}
			bool keepCent = false;
			bool fullFormat = false;
			if (paramList.Count > 1)
			{
				exp = (Expression) paramList[1];
				if (exp != null)
				{
					System.Object obj1 = Variant2.getValue(exp.calculate());
					if (!(obj1 is bool))
						throw new ReportError("chn函数参数2应为布尔型");
					keepCent = ((bool) obj1);
				}
			}
			if (paramList.Count > 2)
			{
				exp = (Expression) paramList[2];
				if (exp != null)
				{
					System.Object obj1 = Variant2.getValue(exp.calculate());
					if (!(obj1 is bool))
						throw new ReportError("chn函数参数3应为布尔型");
					fullFormat = ((bool) obj1);
				}
			}
			long val_Renamed;
			// Convert.ToInt64 rounds a fractional value to the nearest integer, with halves going
			// to the even number (2.5 gives 2, 3.5 gives 4), before conversion.
			val_Renamed = (System.Convert.ToInt64((System.ValueType) obj));
			return StringUtils.toChinese(val_Renamed, keepCent, fullFormat);
		}
	}
}
