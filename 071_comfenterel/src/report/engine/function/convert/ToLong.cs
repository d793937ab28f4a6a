/*
 * Converts its first parameter to a long: null passes through, strings are parsed, longs return
 * unchanged, and other numbers go through Convert.ToInt64.
 */
using System;
using com.fenterel.bases.util;

namespace com.fenterel.report.engine.function.convert
{
public class ToLong : Function{
  public ToLong(){}

  public override object calculate(){
    if( paramList.Count == 0){
      throw new ReportError("long函数参数为空");
    }
    Expression exp = (Expression)paramList[0];
    object value = Variant2.getValue( exp.calculate());
    if( value == null) return value;
    if(value is string){
      try{
        return long.Parse((string)value);
      }catch( FormatException){
        throw new ReportError( "long函数不能将非法字符串转换成长整数");
      }
    }
    else if( value is long){
      return value;
    }
    else if( NumberUtils.isNumber( value)){
      // Convert.ToInt64 rounds fractions to the nearest even integer, so 2.5 gives 2 and 3.5 gives
      // 4.
      return System.Convert.ToInt64( value);
    }else throw new ReportError( "long函数参数1应为合法字符串或数字");
  }
}
}
