using System;
using com.fenterel.bases.util;

namespace com.fenterel.report.engine.function.convert {
	///<summary> 把对象转换成浮点数double
	///</summary>
	public class ToDouble:Function {
	
		public ToDouble() : base() {
		}
    
		/// <summary> 函数值计算</summary>
    /// <returns> 计算结果</returns>
    public override object calculate() {
			if (paramList.Count == 0) {
        throw new ReportError("double函数参数为空");
			}
			Expression param = (Expression)paramList[0];
			
			object obj = Variant2.getValue(param.calculate());
			
			if (obj == null) return obj;
			
			if (obj is string) {
				try {
					// Parsing uses the current culture's decimal separator.
					return double.Parse((string)obj);
				}
				catch (FormatException) {
        throw new ReportError("double函数不能将非法字符串转换成浮点数");
				}
			}
			else if (obj is double) {
				return obj;
			}
			else if (obj is ValueType) {
				return (double) Convert.ToDouble((ValueType)obj);
			}
			else
        throw new ReportError("double函数参数1应为合法字符串或数字");
		}
	}
}
