/*
 * Collects the value of each argument into one ArrayList, in argument order, so that another
 * function can take the whole set as a single value.
 */
using System.Collections;

using com.fenterel.bases.util;

using com.fenterel.report.cellset;
using com.fenterel.report.engine;
using com.fenterel.report.engine.expression;

namespace com.fenterel.report.engine.function
{
	/// <summary>
	/// 产生值的列表
	/// <title>valueList</title>
	/// <outline>general</outline>
	/// <syntax>valueList(value1,value2,...)</syntax>
	/// <para>
	/// <function-label>valueList</function-label> 函数用于产生一个包含了
	/// 所有参数所代表的值的结果集。常用在inlist
	/// 函数和enum函数中。
	/// <function-parameter>value</function-parameter>可以是任意的表达式。
	/// 比如
	/// <function-example>valueList(A1,A2)</function-example>
	/// 可以替换A1到A2所代表的区域的值。
	/// <function-example>从enum函数中我们可以了解valueList如何使用。</function-example>
	/// <function-note>定义扩展函数时，不应使用列表名做函数名，否则将会产生未知错误。比如valueList是一个referenced函数，则已经
	/// 定义的扩展函数中，不应有valueList函数。否则系统在解析valueList函数时可能会报异常。而且存盘后该扩展函数也会丢失。</function-note>
	/// </para>
	/// </summary>
	public class ValueList2 : com.fenterel.report.engine.function.Function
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

		public ValueList2() : base()
		{
		}

		/// <summary>
		/// 计算函数的值
		/// </summary>
		/// <returns>返回函数的值</returns>
		public override object calculate()
		{
			ArrayList values = new ArrayList();
			for (int i = 0, size = paramList.Count; i < size; i++)
			{
				Expression values_Chk = (Expression) paramList[i];
				object value_Renamed = null;
				if (values_Chk != null)
				{
					// Unlike most functions here, the result is not passed through
					// Variant2.getValue.
					value_Renamed = values_Chk.calculate();
					if (value_Renamed is CSVariable)
					{
						// A CSVariable result is replaced by what getCells(null) returns for it.
						// That is added as one element rather than spread out.
						value_Renamed = ((CSVariable) value_Renamed).getCells((IList) null);
					}
					values.Add(value_Renamed);
				}
				else
				{
					// A null argument adds a null, so element i always belongs to argument i and
					// the list has exactly as many elements as there are arguments.
					values.Add(null);
				}
			}
			return values;
		}
	} //public class ValueList2
}
