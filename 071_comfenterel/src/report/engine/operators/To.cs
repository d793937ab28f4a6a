/*
 * Implements the binary "to" operator, which turns two numeric operands into an ArrayList of every
 * int from left to right inclusive. For example, 3 to 5 gives 3, 4, 5, and 5 to 3 gives an empty
 * list. The operator has no expression text, so Exp throws.
 */
using System.Collections;
using com.fenterel.bases.util;

namespace com.fenterel.report.engine.operators {
  public class To:Node {
    public override bool Operator {
      get { return true; }
      
    }
    protected internal override bool Extended {
      get { return true; }
      
    }
    public override string Exp {
      get {
        throw new ReportError("非法操作符to");
      }
      
    }
    public To() {
      priority = 1;
    }
    
    /// <summary> 计算表达式值
    /// </summary>
    /// <returns> 运算结果
    /// </returns>
    public override object calculate() {
      if (left == null) {
        throw new ReportError("to操作缺少左操作数");
      }
      // The left operand is evaluated and checked before the right operand is checked for
      // presence.
      object left_val = Variant2.getValue(left.calculate());
      int leftNum = 0;
      if (Variant2.isNumber(left_val)) {
        leftNum = Variant2.intValue(left_val);
      }
      else {
        throw new ReportError("to操作的左操作数应为数字");
      }
      if (right == null) {
        throw new ReportError("to操作缺少右操作数");
      }
      object r_val = Variant2.getValue(right.calculate());
      int rightNum = 0;
      if (Variant2.isNumber(r_val)) {
        rightNum = Variant2.intValue(r_val);
      }
      else {
        throw new ReportError("to操作的右操作数应为数字");
      }
      if (leftNum > rightNum) {
        return new ArrayList(0);
      }
      else {
        // The capacity equals the element count, rightNum - leftNum + 1, and the boxed ints are
        // added in ascending order.
        ArrayList v = new ArrayList(rightNum - leftNum + 1);
        for (int i = leftNum; i <= rightNum; i++) {
          v.Add(i);
        }
        return v;
      }
    }
  }
}
