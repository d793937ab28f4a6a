using System;
namespace com.fenterel.report.engine.function
{
	/// <summary>
	/// 如果比较式为真则取则取出其后的值，并返回。如果比较式都不为真，取出最后一个值返回。
	///　case(比较式， 值. . .)
	///　比较式为 true/false：如果为 true 则取出之后的值返回计算出的数值 。
	///　值 ：比较式 为 true 是直接返回的数值。
	///　
	/// 参数1：比较式 Constant 无
	///　参数2：值 Constant or Variable or Method 无
	/// 　．
	///　．
	///　．
	///　参数2 * n-1：比较式 Constant 无
	///　参数2 * n ：值 Constant or Variable or Method 无
	///　例：
	///　　（<)　case(1>2,99,2>1,88,99) 　由于１<=２则　返回88 <br/>
	///　　（=)　case(5>2, 99,5=4,88,99) 　由于5>2　返回99 <br/>
	///　　（=>)　case(5>6,99,5=4,88,99) 　由于5<=6，5!=4　返回99 <br/>
	/// </summary>
	public class Case : Function
	{
		/// <summary>
		/// The whole case is evaluated here, and only the chosen result is turned into expression
		/// text.
		/// </summary>
		public override System.String Exp
		{
			get
			{
				// 计算paramList中的参数,返回结果
				return Variant2.getExp(calculate());
			}

		}
        public Case()
        {
        }
        public override System.Object calculate()
		{
			// 计算paramList中的参数,返回结果
            for (int i = 0, size = paramList.Count; i < size; i++)
			{
				Expression exp = (Expression) paramList[i];
				if (exp == null)
				{
                    throw new com.fenterel.bases.util.ReportError("case函数出现无效参数");
				}
				// 如果是最后一个参数，则返回参数计算的结果
				if (i < size - 1)
				{
					// 参数不是最后一个参数
					System.Object o = Variant2.getValue(exp.calculate());
					// 如果为true，则返回参数后一个参数计算的结果
					if (o is System.Boolean)
					{
						if (o.Equals(true))
						{
							Expression nextExp = (Expression) paramList[i + 1];
							if (nextExp == null)
							{
								throw new com.fenterel.bases.util.ReportError("case函数出现无效参数");
							}
							return nextExp.calculate();
						}
					}
					// 函数参数类型不正确
					else
					{
						throw new com.fenterel.bases.util.ReportError("case函数参数类型不正确");
					}
					// Skips the value that follows a false condition.
					i++;
				}
				else
				{
					return exp.calculate();
				}
			}
			// Reached only for an empty list or an even count with no true condition. In that case
			// the result is null.
			return null;
		}
	}
}
