/*
 * Lowercases its first parameter using the current culture's rules; null is returned unchanged,
 * and a non-string value raises ReportError.
 */
using System;
namespace com.fenterel.report.engine.function.strings
{

	
	public class Lower:Function
	{
		
		public Lower():base()
		{
		}
		
		/// <returns> the value of this node.
		/// </returns>
		/// <exception cref="ReportError">if an evaluation error.
		/// </exception>
		public override System.Object calculate()
		{
			// Only the first parameter is used; any further ones are ignored.
			if (paramList.Count == 0)
			{
				throw new com.fenterel.bases.util.ReportError("lower函数参数为空");
			}
			Expression parm = (com.fenterel.report.engine.Expression)paramList[0];
			Object value = com.fenterel.report.dataset.Variant2.getValue(parm.calculate());
			
			if (value == null)
				return value;
			
			if (!(value is System.String))
			{
				throw new com.fenterel.bases.util.ReportError("lower函数参数1应为字符串");
			}
			String v = (String) value;
			return v.ToLower();
		}
	}
}
