/*
 * Returns the column name at the integer position given by the first argument, looked up through
 * the data source's getColumnName.
 */
using System;
using com.fenterel.bases.util;


namespace com.fenterel.report.engine.function  
{
	public class DSFieldName : DSFunction 
	{
		public DSFieldName() 
		{
		}

		public override object calculate() 
		{
      if(paramList.Count == 0)
        throw new ReportError("fieldname函数参数列表为空");
      Expression param = (Expression)paramList[0];
		  object index = Variant2.getValue(param.calculate());
      // Only Int32 and Int64 values are accepted, so a decimal or double index such as 2.0 raises
      // an error.
      if(index is Int32 || index is Int64) {
		    // An Int64 outside the int range makes Convert.ToInt32 throw OverflowException.
		    int fieldIndex = Convert.ToInt32(index);
        return ds.getColumnName(fieldIndex);
      }	else
        throw new ReportError("filedname函数的参数只能是整数");
		}
	}
}
