/*
 * Parses the first parameter as a date, using the second as an exact format string with invariant
 * culture. A null in either yields null.
 */
using System;
using System.Globalization;
using com.fenterel.bases.util;

namespace com.fenterel.report.engine.function.datetime
{
public class DateTime2 : Function{

  public DateTime2(){}

 /**
  * 将符合指定格式的字符串转换成日期
  * @return Object
  */
 public override object calculate(){
   if( paramList.Count < 2){
    throw new ReportError("datetime2函数参数数目应为2");
   }
   Expression exp1 = (Expression) paramList[0];
   object o1 = Variant2.getValue( exp1.calculate());
   Expression exp2 = (Expression) paramList[1];
   object o2 = Variant2.getValue( exp2.calculate());
   if( o1 == null || o2 == null) return null;
   if( o1 is string){
     if( !(o2 is string)){
       throw new ReportError("datetime2函数参数2应为字符串");
     }

     try{
        System.DateTime d;
        // A string that does not match the format yields a DateTime of zero ticks instead of an
        // error.
        if (System.DateTime.TryParseExact((string)o1, (string)o2, CultureInfo.InvariantCulture, DateTimeStyles.None, out d)) 
          return d;
        return new System.DateTime(0);
     }catch( FormatException ex){
       throw new ReportError( "datetime2函数执行异常:" + ex.Message);
     }
   }
   else{
     throw new ReportError( "datetime2函数参数1应该为字符串");
   }
 }

}
}
