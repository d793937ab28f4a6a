/*
 * Replaces occurrences of one string with another in a source string through Sentence.replace,
 * after checking that the first three parameters evaluate to strings. The optional fourth
 * parameter, when it is Boolean false, changes the option value passed to Sentence.replace from 16
 * to 0. True, a null expression, or no fourth parameter keeps 16. Exp returns the calculated
 * string itself.
 */
using System;
using ReportError = com.fenterel.bases.util.ReportError;
using Sentence = com.fenterel.bases.util.Sentence;
using Variant2 = com.fenterel.report.engine.Variant2;
namespace com.fenterel.report.engine.function.strings
{
	
	/// <summary> 
	/// 字符串替换函数
	/// </summary>
	[Serializable]
	public class ReplaceString:Function
	{
		public override System.String Exp
		{
			get
			{
				return (System.String) calculate();
			}
			
		}
		
		/// <summary> 构造函数 </summary>
		public ReplaceString()
		{
		}
		
		/// <summary> 字符替换(FUNCTION),计算时为参数求值,
		/// 第4个参数为false时按不带选项的方式替换
		/// </summary>
		/// <returns>计算当前计算对象的结果
		/// </returns>
		public override System.Object calculate()
		{
			if (paramList.Count < 3)
			{
				throw new ReportError("ReplaceString\u51fd\u6570\u53c2\u6570\u9700\u8981\u81f3\u5c11\u4e09\u4e2a\u53c2\u6570\uff0c\u6e90\u5b57\u7b26\u4e32\u3001\u5c06\u8981\u88ab\u66ff\u6362\u7684\u5b57\u7b26\u4e32\u3001\u66ff\u6362\u540e\u7684\u5b57\u7b26\u4e32\uff0c\u5f15\u53f7\u91cc\u7684\u5b57\u7b26\u662f\u5426\u8981\u66ff\u6362");
			}
			Expression exp1 = (Expression) paramList[0];
			System.Object tmpObj = Variant2.getValue(exp1.calculate());
			// A null source, target or replacement returns null at once, before any later
			// parameter is evaluated. A non-string throws with its parameter number.
			if (tmpObj == null)
			{
				return tmpObj;
			}
			if (!(tmpObj is System.String))
			{
				throw new ReportError("ReplaceString\u51fd\u6570\u53c2\u65701\u5e94\u4e3a\u5b57\u7b26\u4e32");
			}
			System.String source = (System.String) tmpObj;
			
			Expression exp2 = (Expression) paramList[1];
			tmpObj = Variant2.getValue(exp2.calculate());
			if (tmpObj == null)
			{
				return tmpObj;
			}
			if (!(tmpObj is System.String))
			{
				throw new ReportError("ReplaceString\u51fd\u6570\u53c2\u65702\u5e94\u4e3a\u5b57\u7b26\u4e32");
			}
			System.String old = (System.String) tmpObj;
			
			Expression exp3 = (Expression) paramList[2];
			tmpObj = Variant2.getValue(exp3.calculate());
			if (tmpObj == null)
			{
				return tmpObj;
			}
			if (!(tmpObj is System.String))
			{
				throw new ReportError("ReplaceString\u51fd\u6570\u53c2\u65703\u5e94\u4e3a\u5b57\u7b26\u4e32");
			}
			System.String replacement = (System.String) tmpObj;
			if (paramList.Count > 3)
			{
				Expression exp4 = (Expression) paramList[3];
				if (exp4 != null)
				{
					tmpObj = Variant2.getValue(exp4.calculate());
					if (tmpObj is System.Boolean)
					{
						// Only an explicit false takes this branch. A non-Boolean fourth value
						// throws.
						if (!(((System.Boolean) tmpObj) == true))
						{
							return Sentence.replace(source, 0, old, replacement, 0);
						}
					}
					else
					{
						throw new ReportError("ReplaceString\u51fd\u6570\u53c2\u65704\u5e94\u4e3a\u5e03\u5c14\u578b");
					}
				}
			}
			return Sentence.replace(source, 0, old, replacement, 16);
		}
	}
}
