/*
 * The like operator node. It evaluates both operands and passes the two strings to
 * StringUtils.matches with its flag set to false, returning the boolean result. Exp throws, so
 * this node cannot be turned back into expression text.
 */
using System;
using com.fenterel.bases.util;
using com.fenterel.report.engine;

namespace com.fenterel.report.engine.operators
{
	
	public class Like:Node
	{
		public override bool Operator
		{
			get
			{
				return true;
			}
			
		}
		public override System.String Exp
		{
			get
			{
				throw new ReportError("非法操作符like");
			}
			
		}
		protected internal override bool Extended
		{
			get
			{
				return false;
			}
			
		}
				
		public Like()
		{
			// Operator priority 8 is fixed in the constructor.
			priority = 8;
		}
		
		public override System.Object calculate()
		{
			if (left == null)
				throw new ReportError("like操作缺少左操作数");
			if (right == null)
				throw new ReportError("like操作缺少右操作数");
			System.Object left_value = Variant2.getValue(left.calculate());
			System.Object right_value = Variant2.getValue(right.calculate());
			// A null operand makes the result false rather than null, and this is checked before
			// the type checks.
			if (left_value == null || right_value == null)
				return false;
			if (!(left_value is System.String))
				throw new ReportError("like操作的左操作数应为字符串");
			if (!(right_value is System.String))
				throw new ReportError("like操作的右操作数应为字符串");
			
			if (StringUtils.matches((System.String)left_value, (System.String)right_value, false))
				return true;
			else
				return false;
		}
	}
}
