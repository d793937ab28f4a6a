/*
 * Returns DateFactory.week for a date, or for a string first parsed by Variant2.parseDate. Null
 * passes through, and other types raise ReportError.
 */
using System;
using com.fenterel.bases.util;

namespace com.fenterel.report.engine.function.datetime
{
public class DayNumber : Function{
  public DayNumber(){}

  public override object calculate(){
    if( paramList.Count == 0){
      throw new ReportError("day_number函数参数列表为空");
    }

    Expression exp = (Expression)paramList[0];
    object value =  Variant2.getValue( exp.calculate());
    if(value == null) return value;
    if( value is string){
      value = Variant2.parseDate((string)value);
      // If parseDate does not return a DateTime, the error text shows what it did return.
      if( !(value is System.DateTime)){
        throw new ReportError( "字符串" + value + "不能转换成日期");
      }
    }
    if( value is System.DateTime){
      return DateFactory.week( (System.DateTime)value);
    }
    else{
      throw new ReportError("day_number函数参数类型不正确，应为日期型或字符型");
    }
  }
}
}
