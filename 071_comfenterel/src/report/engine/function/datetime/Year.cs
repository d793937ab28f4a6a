/*
 * Returns DateFactory.year for a date, or for a string first converted by Variant2.parseDate. Null
 * passes through, and an unparseable string or any other type raises ReportError.
 */
using System;
using com.fenterel.bases.util;

namespace com.fenterel.report.engine.function.datetime
{
public class Year : Function{
  public Year(){}

  public override object calculate(){
    if( paramList.Count == 0){
      throw new ReportError("year函数参数列表为空");
    }

    Expression exp = (Expression)paramList[0];
    object value =  Variant2.getValue( exp.calculate());
    if(value == null) return value;
    if( value is string){
      value = Variant2.parseDate((string)value);
      if( !(value is DateTime)){
        throw new ReportError( "字符串" + value + "不能转换成日期");
      }
    }
    if( value is DateTime){
      return DateFactory.year( (DateTime)value);
    }
    else{
      throw new ReportError("year函数参数类型不正确，应为日期型或字符型");
    }


  }
}
}
