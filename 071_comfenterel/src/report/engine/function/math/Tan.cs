/*
 * Implements tan(n), where n is in radians, using System.Math.Tan on the double value of the
 * argument. Example: tan(0) returns 0.0.
 */
using System;

namespace com.fenterel.report.engine.function.math
{
    /// <summary>
    ///    求正切
    /// </summary>
    public class Tan : Function
    {
        public Tan()
        {
        }
        //double tan(n); n弧度
        public override object calculate()
        {
            if( paramList.Count == 0 )
            {
                throw new com.fenterel.bases.util.ReportError("tan函数参数为空");		
            }
            Expression param = (Expression)paramList[0];
            object param1 = Variant2.getValue(param.calculate());
            // Null is returned unchanged; any value that is not a number throws a ReportError.
            if(param1==null)return param1;
            if( !Variant2.isNumber(param1) )
            {             
                throw new com.fenterel.bases.util.ReportError("tan函数参数1应为数字");		
            }              
            return System.Math.Tan( Variant2.doubleValue( param1 ) );
        }
    }
}
