/*
 * Sums the first parameter over the rows of the dataset's current group. An optional second
 * parameter is passed to the group filter.
 */
using com.fenterel.bases.util;
using com.fenterel.report.dataset;

namespace com.fenterel.report.engine.function
{
public class DSSum
    : DSFunction
{
    public DSSum(){}

    public override object calculate(){
      if( paramList.Count == 0){
        throw new ReportError("sum函数参数列表为空");
      }
      Expression expCol = (Expression)paramList[0];
      Expression expRow=null;
      if( paramList.Count >1  ){
        expRow = (Expression)paramList[1];
      }
      Group group = ds.CurrentGroup;
      group = group.filter( expRow );
      int rowCount = group.RowCount;

      object result = null;
      for(int i=0; i<rowCount; i++){
        Row row = group.getRow(i);
        // Null values are skipped; the first non-null value seeds the total and later ones are
        // combined with Variant2.add.
        object cur = Variant2.getSingleValue( row.evaluate( expCol));
        if( cur == null){
          continue;
        }
        if( result == null) result = cur;
        else result = Variant2.add( result, cur);
      }
      // With no rows or only nulls, the result is the double 0.
      if( result == null) return 0d;
      else return result;
    }

}
}
