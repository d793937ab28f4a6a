/*
 * Logical negation node with only a right operand. Exp renders (!right), and calculate negates a
 * boolean right value, rejecting anything else, including null.
 */
using System;
using com.fenterel.bases.util;

namespace com.fenterel.report.engine.operators
{
	/// <summary>
	/// not 表达式
	/// </summary>
	public class Not : Node
	{
		/// <summary>
		/// 是否需要为了计算该节点对左右进行计算
		/// </summary> 
		protected internal override bool Extended
		{
			get
			{
				// Returning false tells the engine not to evaluate the operands on this node's
				// behalf.
				return false;
			}
		}
	
		/// <summary> 返回节点对应的表达式串 </summary> 
		public override string Exp
		{
			get
			{
				if (right == null)
				{
					throw new ReportError("not操作缺少右操作数");
				}	
				return "(!" + right.Exp + ")";
			}
		}
	  
		/// <summary> 构造一个求右边数的反 </summary> 
		public Not()
		{
			priority = 13;
		}
	   
		/// <summary> 计算表达式的值 </summary> 
		public override object calculate()
		{
			if (right == null)
			{
				throw new ReportError("not操作缺少右操作数");
			}	
			
			object r = right.calculate();
			r = Variant2.getValue(r);
			if (r is bool)
			{
				// True becomes false, and any other boolean, which can only be false, becomes
				// true.
				if (true.Equals(r))
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			else
			{
				throw new ReportError("not操作的右操作数应为布尔值");
			}
		}
	}
}
