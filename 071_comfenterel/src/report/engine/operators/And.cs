/*
 * Evaluates a logical AND node. Both operands must be present. The left is evaluated first, and a
 * false there returns false without evaluating the right. Otherwise the right operand's value,
 * after Variant2.getValue, is returned if it is a bool. A non-bool on either side raises
 * ReportError.
 */
using System;
using System.util;
using com.fenterel.bases.util;

namespace com.fenterel.report.engine.operators
{
	public class And : Node
	{
		
		/// <summary>
		/// 运算符是否，如果是运算符，返回true
		/// </summary>
		public override bool Operator{
			get{
				return true;
			}
		}

		protected internal override bool Extended{
			get {
				return false;
			}
		}


		/// <summary>
		/// 返回用到的计算公式表达式
		/// </summary>
		public override string Exp{
			get{
				if(left==null){
					throw new com.fenterel.bases.util.ReportError("and操作缺少左操作数");
				}
				if(right==null){
					throw new com.fenterel.bases.util.ReportError("and操作缺少右操作数");
				}
				// Example: operands rendering as a>1 and b<2 give (a>1&&b<2).
				return "("+left.Exp+"&&"+right.Exp+")";
			}
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		public And(){
			//运算优先级
			priority=3;
		}

		/// <summary>
		/// 求表达式值
		/// </summary>
		/// <returns>表达式的值</returns>
		public override object calculate(){
			if(left==null){
				throw new com.fenterel.bases.util.ReportError("and操作缺少左操作数");
			}
			if(right==null){
				throw new com.fenterel.bases.util.ReportError("and操作缺少右操作数");
			}

			object v=left.calculate();
			v=com.fenterel.report.dataset.Variant2.getValue(v);
			if(	v is bool){
				if(false.Equals(v)){
					return false;
				}
			}else{
				throw new com.fenterel.bases.util.ReportError("and操作左操作数应为布尔值");
			}

			v=right.calculate();
			v=com.fenterel.report.dataset.Variant2.getValue(v);
			if(	v is bool){
				// The left is true here, so the right value decides: true&&false yields false.
				return v;
			}else{
				throw new com.fenterel.bases.util.ReportError("and操作右操作数应为布尔值");
			}
		}
	}

}
