/*
 * Evaluates the left operand to a DataSet, binds it to the right operand, and returns that
 * operand's result. The right operand must be a DSVariable or DSFunction; anything else raises
 * ReportError.
 */
using com.fenterel.bases.util;
using com.fenterel.report.dataset;

namespace com.fenterel.report.engine.function
{
public class DSMember  : Function
{
    public DSMember(){
      priority = 14;
    }

    public override object calculate()
     {
       if( left == null) throw new ReportError( "数据集取成员函数左操作数为空");
       if( right == null) throw new ReportError( "数据集取成员函数右操作数为空");
       object obj = left.calculate();
       if( !(obj is DataSet)) throw new ReportError( "数据集取成员函数左操作数不是数据集");
       // The dataset is stored on the right operand itself, replacing any dataset bound by an
       // earlier call.
       if( (object)right is DSVariable){
         ((DSVariable)(object)right).DS = (DataSet)obj;
         return right.calculate();
       }
       else if( (object)right is DSFunction){
         ((DSFunction)(object)right).DS = (DataSet)obj;
         return right.calculate();
       }
       else throw new ReportError( "数据集取成员函数右操作数不是数据集的函数");
     }

     protected internal override bool canOptimized()
     {
       return false;
     }

}
}
