/*
 * Binary equality node: calculate evaluates both operands and returns the result of
 * Variant2.equals as a boolean, and Exp renders "(left==right)"; both throw ReportError when an
 * operand is missing.
 */
using System;

namespace com.fenterel.report.engine.operators {

	public class Equals : Node
	{
		public override bool Operator
		{
			get
			{
				return true;
			}

		}
		protected internal override bool Extended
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
					throw new com.fenterel.bases.util.ReportError("等于操作缺少左操作数");
				}
				if (right == null)
				{
					throw new com.fenterel.bases.util.ReportError("等于操作缺少右操作数");
				}
				
				return '(' + left.Exp + "==" + right.Exp + ')';
			}

		}
		
		public Equals()
		{
			this.priority = 7;
		}
		
		public override System.Object calculate()
		{
			if (left == null)
			{
				throw new com.fenterel.bases.util.ReportError("等于操作缺少左操作数");
			}
			if (right == null)
			{
				throw new com.fenterel.bases.util.ReportError("等于操作缺少右操作数");
			}

            // Both operands are calculated before the comparison, with the left one first.
            if (Variant2.equals(left.calculate(), right.calculate())) {
				return true;
			}
			return false;
		}
	}
}
