/*
 * Inequality operator node with priority 7: both operands must be present, and the result is the
 * boolean negation of Variant2.equals applied to their values, rendered as "(a!=b)".
 */
using System;
using com.fenterel.bases.util;
using com.fenterel.report.dataset;
namespace com.fenterel.report.engine.operators
{
	
	
	public class NotEquals:Node
	{
		override public bool Operator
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
		override public String Exp
		{

			get
			{
				if (left == null)
				{
					throw new ReportError("不等于操作缺少左操作数");
				}
				if (right == null)
				{
					throw new ReportError("不等于操作缺少右操作数");
				}
				return "(" + left.Exp + "!" + "=" + right.Exp + ")";
			}
			
		}
		
		public NotEquals():base()
		{
			priority = 7;
		}
		
		public override System.Object calculate()
		{
			if (left == null)
			{
				throw new ReportError("不等于操作缺少左操作数");
			}
			if (right == null)
			{
				throw new ReportError("不等于操作缺少右操作数");
			}
			// Left is evaluated before right.
			if (Variant2.equals(left.calculate(), right.calculate()))
			{
				return false;
			}
			else
			{
				return true;
			}
		}
	}
}
