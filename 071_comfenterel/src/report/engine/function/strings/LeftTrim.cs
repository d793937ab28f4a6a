/*
 * Implements left_trim: a null passes through, non-strings raise ReportError, and leading
 * characters for which Char.IsWhiteSpace is true are cut.
 */
using System;
using com.fenterel.bases.util;

namespace com.fenterel.report.engine.function.strings {
	public class LeftTrim:Function{
		public LeftTrim()
		{
		}
		public override System.Object calculate()
		{
			if (paramList.Count == 0)
			{
				throw new ReportError("left_trim函数参数为空");
			}
			Expression obj0 = ((Expression) paramList[0]);
			System.Object oV = Variant2.getValue(obj0.calculate());
			if (oV == null)
				return oV;
			if (! (oV is System.String))
			{
				throw new ReportError("left_trim函数参数1应为字符串");
			}
			System.String s = (System.String) oV;
			int i = 0;
			for (i = 0; i < s.Length; ++i)
			{
				if (!System.Char.IsWhiteSpace(s[i]))
				{
					// Without leading whitespace the same string is returned; empty or
					// all-whitespace input falls through to "".
					if (i == 0)
					{
						return s;
					}
					else
					{
						return s.Substring(i);
					}
				}
			}
			return "";
		}
	}
}
