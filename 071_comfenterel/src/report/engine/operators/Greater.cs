/*
 * Expression-tree node for the ">" operator. calculate evaluates the left operand and then the
 * right, and returns true only when Variant2.compare puts the left one above the right. Exp
 * renders the node as "(left>right)" for debugging. Both Exp and calculate throw ReportError when
 * either operand is missing.
 */
using System;
using com.fenterel.bases.util;

namespace com.fenterel.report.engine.operators
{
	public class Greater : Node
	{
        /// <summary> 是否运算符
        /// 
        /// </summary>
        public override bool Operator
        {
            get { return true; }
        }

        /// <summary>
        /// 是否支持扩展，如向量计算a.field+b.field
        /// </summary>
        protected internal override bool Extended
        {
            get
            {
                // False means the node does not take part in vector-style extension across fields.
                return false;
            }
        }

        /// <summary> 取得表达式串，缺少操作数时报错
        /// 
        /// </summary>
        /// <returns> 表达式串，快速调试用
        /// </returns>
        public override System.String Exp
        {
            get
            {
                if (left == null)
                {
                    throw new ReportError("大于操作缺少左操作数");
                }
                if (right == null)
                {
                    throw new ReportError("大于操作缺少右操作数");
                }

                return "(" + left.Exp + ">" + right.Exp + ")";
            }
        }

		public Greater()
		{
			priority = 8;
		}

        /// <summary> 按照范畴取得计算结果，如取得a(i)</summary>
        public override System.Object calculate()
        {
            if (left == null)
            {
                throw new ReportError("大于操作缺少左操作数");
            }
            if (right == null)
            {
                throw new ReportError("大于操作缺少右操作数");
            }

			// Any positive compare result counts as greater, so equal operands give false, as does
			// a smaller left operand.
			if(Variant2.compare(left.calculate(), right.calculate())>0)
			{
				return true;
			}
			else
				return false;
        }
	}
}
