/*
 * Parses its string parameter with DateTool.parseTime. Null passes through, a FormatException
 * becomes a ReportError with its message, and non-string values are rejected.
 */
using System;
using com.fenterel.bases.util;

namespace com.fenterel.report.engine.function.datetime
{
public class ToTime : Function{
  public ToTime(){}

  public override object calculate(){
    if( paramList.Count == 0){
      throw new ReportError("time函数参数列表为空");
    }
    Expression exp = (Expression)paramList[0];
    object value = Variant2.getValue( exp.calculate());
    if( value == null) return null;
    if( value is string){
      try{
        return DateTool.parseTime((string)value);
      }catch( FormatException ex){
        throw new ReportError( "time函数执行异常:" + ex.Message);
      }
    }
    else{
      throw new ReportError( "time函数参数应该为字符串");
    }

  }

}
}
