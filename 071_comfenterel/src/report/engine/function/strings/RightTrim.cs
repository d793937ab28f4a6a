/*
 * Implements right_trim: a null passes through, non-strings raise ReportError, and trailing
 * characters for which Char.IsWhiteSpace is true are cut.
 */
using System;

using com.fenterel.bases.util;

namespace com.fenterel.report.engine.function.strings {
	public class RightTrim:Function {
		public RightTrim() {}
		public override System.Object calculate() {
			if (paramList.Count == 0)
			{
				throw new ReportError("right_trim函数参数为空");
			}
			Expression obj0 = (Expression) paramList[0];
			System.Object oV = Variant2.getValue(obj0.calculate());
			if (oV == null)
				return oV;
			if (! (oV is System.String))
			{
				throw new ReportError("right_trim函数参数1应为字符串");
			}
			System.String s = (System.String) oV;
			int i = 0;
			for (i = s.Length - 1; 0 <= i; --i)
			{
				if (!System.Char.IsWhiteSpace(s[i]))
				{
					break;
				}
			}
			// i ends at -1 for empty or all-whitespace input; "ab  " instead stops at i=1, and
			// Substring(0, 2) gives "ab".
			if (i < 0)
			{
				return "";
			}
			return s.Substring(0, (i + 1) - (0));
		}
	}
}
