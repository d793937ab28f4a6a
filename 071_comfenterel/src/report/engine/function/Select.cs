/*
 * Implements the {} cell-selection operator. The left operand must evaluate to a CSVariable, whose
 * cells are collected. If a condition parameter is given, each cell in turn becomes cs.Current,
 * the condition is evaluated, and cells that yield false are dropped. Exp returns the expression
 * of the first remaining cell.
 */
using System;
using System.Collections;

namespace com.fenterel.report.engine.function
{
    /// <summary>
    ///    选择当前行中满足表达式的值
    /// </summary>
    public class Select : Function
    {
        public override String Exp
        {
            get { 
				// Runs the whole selection again on every read; it returns null when the result is
				// not a list or the list is empty.
				object r = calculate ();
				if (r is IList) 
				{
					IList list = (IList) r;
					if (list.Count > 0) 
						return Variant2.getExp (list[0]);
				}
				return null;
            }
        }

        public Select()
        {
            priority = 14;
        }

        public override object calculate()
        {
            if( left == null ) 
            {
                throw new com.fenterel.bases.util.ReportError("单元格选择函数{}缺少左操作数");
            }
            object value = left.calculate() ;
            if ( value == null ) 
            {
                // A null left value produces an empty list instead of an error.
                return new ArrayList(0);
            }
            if ( !(value is CSVariable) ) 
            {
                throw new  com.fenterel.bases.util.ReportError ( "单元格选择函数{}的左操作数应为单元格");
            }

            IList results = ((CSVariable) value).getCells( null );
            if( paramList.Count > 0 ) 
            {
                Expression expr = (Expression) paramList[0];
                // saveCurrent and resumeCurrent bracket the loop because the loop overwrites
                // cs.Current for every candidate cell.
                cs.saveCurrent();
                if( expr != null ) 
                {
                    // reverse loop over all cells, so that we can remove unqualified ones right in the iteration
                    for( int i=results.Count-1; i>=0; i-- ) 
                    {
                        ExtCell cell = (ExtCell ) results[i] ;
                        cs.Current = cell;
                        object o = Variant2.getValue( expr.calculate() );
                        // A null or non-boolean condition result throws, because only a Boolean
                        // passes this test.
                        if ( o is Boolean ) 
                        {
                            if ( o.Equals ( false ) ) 
                            {
                                results.RemoveAt (  i ) ;
                            }
                        }
                        else 
                        {
                            throw new com.fenterel.bases.util.ReportError ( "单元格选择函数{}的条件参数应返回布尔值");
                        }
                    }
                }
                cs.resumeCurrent();
            }

            return results;
        }
    }
} 
