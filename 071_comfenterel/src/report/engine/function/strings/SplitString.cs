using System;
using System.Collections;
using com.fenterel.bases.util;
using com.fenterel.report.engine.function;

namespace com.fenterel.report.engine.function.strings
{
	
	/// <summary>
	/// 分割字符串
	/// <title>split(string,char[,skipEmpty])</title>
	/// <outline>general</outline>
    /// <syntax>
	/// split(str,separator[,skipEmpty])
	/// </syntax>
	/// <para>
	/// <function-label>split</function-label>函数从字符串<function-parameter>str</function-parameter>中
	/// 分割出两个相邻<function-parameter>separator</function-parameter>之间的字符串，放置到一个队中。
	/// 如果<function-parameter>skipEmpty</function-parameter>参数为真，则忽略"空"字符串，即有连续两个以上的
	/// <function-parameter>separator</function-parameter>的情况。
	/// <para>
	/// 比如，有一列数E，在10到20，20到30，...100到110之间取值，希望将代码1到10之间的数据放置在第二列，10
	/// 到20之间的数据放到第三列，20到30的代码放到第四列，这样可以在B1中填写公式<function-example>split(substr(E1,"到",3),"到")[1]</function-example>
	/// ，在C1中填写公式<function-example>split(substr(E1,"到",3),"到")[2]</function-example>，在D1中填写公式
	/// <function-example>split(substr(E1,"到",3),"到")[3]</function-example>，然后选择B1到D1，向下扩展，就可以得到结果。
	/// </para>
	/// </para>
	/// </summary>
	public class SplitString : Function
	{
		
		/// <summary>
		/// 指示是否是扩展函数
		/// </summary>
		/// <returns>是否是扩展函数</returns>
		protected internal override bool Extended
		{
			get
			{
				return true;
			}
			
		}

		public SplitString():base()
		{
		}
		
		public override object calculate()
		{
			if (paramList.Count < 2)
			{
				throw new com.fenterel.bases.util.ReportError("split函数参数个数为2个");
			}
			com.fenterel.report.engine.Expression exp0, exp0_Chk;
			exp0_Chk = ((com.fenterel.report.engine.Expression) paramList[0]);
			exp0 = exp0_Chk;
			Object str_param = Variant2.getValue(exp0.calculate());
			// A first argument that is not a string, null included, is returned as it is and not
			// split.
			if (str_param is string)
			{
				com.fenterel.report.engine.Expression exp1, exp1_Chk;
				exp1_Chk = ((com.fenterel.report.engine.Expression) paramList[1]);
				exp1 = exp1_Chk;
				Object separator_param = Variant2.getValue(exp1.calculate());
				if (!(separator_param is string))
				{
					throw new com.fenterel.bases.util.ReportError("split函数第二个参数为分隔符表达式");
				}
				bool skipEmpty = false;
				if (paramList.Count > 2)
				{
					com.fenterel.report.engine.Expression exp2, exp2_Chk;
					exp2_Chk = ((com.fenterel.report.engine.Expression) paramList[2]);
					if (exp2_Chk != null)
					{
						exp2 = exp2_Chk;
						Object obj = Variant2.getValue(exp2.calculate());
						if (obj is bool)
						{
							skipEmpty = ((bool) obj);
						}
						else
						{
							throw new com.fenterel.bases.util.ReportError("split函数第三个参数为布尔型表达式");
						}
					}
				}
				// Only the ends of the whole string are trimmed here; the skipEmpty branch below
				// does not trim each piece, but the other branch does.
				string str = ((string) str_param).Trim();
				IList resultList = new ArrayList();
				// Only the first character of the trimmed separator is used, so "到到" splits on a
				// single "到". An empty or all-blank separator makes the index throw.
				char sep = ((string) separator_param).Trim()[0];
				if (!skipEmpty)
				{
					ArgumentTokenizer st = new ArgumentTokenizer(str, sep);
					while (st.hasNext())
					{
						string each = (st.next()).Trim();
						resultList.Add(each);
					}
				}
				else
				{
					// This branch keeps empty pieces between adjacent separators: "a,,b" gives
					// "a", "", "b", and a trailing separator adds a final "".
					int index = 0;
					while (true)
					{
						int nxindex = str.IndexOf(sep, index);
						if (nxindex < 0)
						{
							if (str.Length >= index)
							{
								resultList.Add(str.Substring(index));
							}
							break;
						}
						resultList.Add(str.Substring(index, (nxindex) - (index)));
						index = nxindex + 1;
					}
				}
				// An empty list comes back as null rather than as an empty list.
				return (resultList.Count == 0)?null:((object) resultList);
			}
			else
				return str_param;
		}
	} //public class SplitString
}
