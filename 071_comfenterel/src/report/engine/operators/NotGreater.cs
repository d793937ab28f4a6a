/*
 * Implements the '<=' operator node. calculate compares both evaluated operands with
 * Variant2.compare and returns true when the result is zero or less. Exp rebuilds the text as a
 * parenthesised '<=' expression. Both members throw a ReportError when either operand is missing.
 */
using ReportError = com.fenterel.bases.util.ReportError;
namespace com.fenterel.report.engine.operators
{
	/// <summary> 不大于操作符
	/// </summary>
	public class NotGreater:Node
	{
		public override bool Operator
		{
			get
			{
				return true;
			}
			
		}
		override protected internal bool Extended
		{
			get
			{
				return false;
			}
			
		}
		public override System.String Exp
		{
			get
			{
				if (left == null)
				{
					throw new ReportError("\u4e0d\u5927\u4e8e\u64cd\u4f5c\u7f3a\u5c11\u5de6\u64cd\u4f5c\u6570");
				}
				if (right == null)
				{
					throw new ReportError("\u4e0d\u5927\u4e8e\u64cd\u4f5c\u7f3a\u5c11\u53f3\u64cd\u4f5c\u6570");
				}
				return "(" + left.Exp + "<=" + right.Exp + ")";
			}
			
		}
		public NotGreater()
		{
			// Uses priority 8, the same as the '>=' node.
			priority = 8;
		}
		// <=的优先级
        public override System.Object calculate()
        {
            if (left == null)
            {
                throw new ReportError("不大于操作缺少左操作数");
            }
            if (right == null)
            {
                throw new ReportError("不大于操作缺少右操作数");
            }

            // The left operand is evaluated before the right. However Variant2.compare orders
            // mixed-type or null values decides the result.
            if (com.fenterel.report.engine.Variant2.compare(left.calculate(), right.calculate()) <= 0)
            {
                return true;
            }

            return false;
        }
	}
}
