/*
 * Returns true when the first parameter evaluates to a string that the data set resolves to a
 * column number of zero or more, and false for any other string.
 */
using System;
using ReportError = com.fenterel.bases.util.ReportError;
namespace com.fenterel.report.engine.function
{
	
	/// <summary> 判断是否为数据集字段名的函数//
	/// </summary>
	[Serializable]
	public class DSIsFieldName:DSFunction
	{
		
		/// <summary> 构造函数/o
		/// </summary>
		public DSIsFieldName()
		{
		}

        /// <summary> 计算对象计算/o
        /// </summary>
        public override System.Object calculate()
        {
            if (paramList.Count == 0)
            {
                throw new ReportError("fieldname函数参数列表为空");
            }
            Expression exp = (Expression)paramList[0];
            System.Object value = Variant2.getValue(exp.calculate());

            // A null or non-string value, numbers included, raises a ReportError instead of
            // returning false.
            if (value != null && value is System.String)
            {
                return ds.getColumnNo((System.String)value) >= 0;
            }
            throw new ReportError("filedname函数的参数只能是整数");
        }
	}
}
