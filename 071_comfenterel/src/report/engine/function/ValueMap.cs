/*
 * Implements map(keys, values). The current cell's value is looked up in the keys list, and the
 * value at the same index in the values list is returned. If either argument is not a list, or
 * nothing matches, the result is null.
 */
using System.Collections;

namespace com.fenterel.report.engine.function
{
    /// <summary>
    ///    映射值
    /// </summary>
    public class ValueMap : Function
    {
        public const string NAME = "map";
        public const string CLASS = "com.fenterel.report.engine.function.ValueMap";

        public ValueMap()
        {
        }
        
        public override object calculate()
        {
            if (paramList.Count != 2)
            {
                throw new com.fenterel.bases.util.ReportError("map函数参数数目应为2");            
            }
            Expression exp1 = (Expression)paramList[0];
            Expression exp2 = (Expression)paramList[1];
            if(exp1==null||exp2==null) 
            {
                throw new com.fenterel.bases.util.ReportError("map函数参数为空");            
            }            
            
            object value1 = exp1.calculate();
            object value2 = exp2.calculate();


            if (value1 is IList && value2 is IList) 
            {
                IList arr1 = (IList)value1;
                IList arr2 = (IList)value2;
                //减少循环求值的次数
                object v1 = cs.Current.getValue(false);
                for (int i=0, len=arr1.Count; i<len; i++) 
                {
                    object t = Variant2.getValue(arr1[i]);
                    // The first matching key wins. If the values list is too short for that index,
                    // later matches are also past its end, so the call ends with null. Example:
                    // keys [a,b,c] with values [1,2] and current value c gives null.
                    if (Variant2.equals(v1 , t)) 
                    {
                        if (arr2.Count > i) 
                        {
                            object r = Variant2.getValue( arr2[i] ) ;
                            return r;
                        }
                    }
                }
            }

            return null;
        }

        protected internal override bool canOptimized()
        {
            // Returns false because the result depends on cs.Current and not only on the parameter
            // values.
            return false;
        }
    }
}
