/*
 * Evaluates the first argument, requires it to be a string and returns it after
 * Escape.removeEscAndQuote. A null value is returned as null.
 */
using com.fenterel.bases.util;
using com.fenterel.report.cellset;
namespace com.fenterel.report.engine.function.strings {
	public class QuoteRemover : Function {
		/// <summary>
		/// Exp returns the calculated, unquoted text rather than an expression string, so reading
		/// Exp evaluates the argument.
		/// </summary>
		public override string Exp {
			get {
				return (string)calculate();
			}

		}
		public QuoteRemover() {
		}
		public override object calculate() {
			if(paramList.Count==0) {
				throw new com.fenterel.bases.util.ReportError("rmvquote函数参数为空");
			}
			Expression exp1 = (Expression)paramList[0];
			object obj1 = Variant2.getValue(exp1.calculate());
			if(obj1==null)
				return obj1;
			if(!(obj1 is string)) {
				throw new com.fenterel.bases.util.ReportError("rmvquote函数参数1应为字符串");
			}
			string v1 = (string)obj1;
			return Escape.removeEscAndQuote(v1);

		}


	}
}
