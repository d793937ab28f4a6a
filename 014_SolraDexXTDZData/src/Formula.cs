/*
 * Immutable holder for a formula's text: the constructor stores it, Expression returns it, and
 * TrimMidBreak returns a copy with every square bracket removed, so "[11,12]" gives "11,12".
 */
using System;


namespace SolraDex.XTDZ.Data
{
    /// <summary>
    /// 表达式类
    /// </summary>
    public class Formula
    {
        private string expression;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="expression"></param>
        public Formula(string expression)
        {
            this.expression = expression;
        }

        /// <summary>
        /// 表达式文本
        /// </summary>
        public string Expression
        {
            get { return expression; }
        }

        /// <summary>
        /// 去表达式文本中的表达式分隔符，即中括号
        /// </summary>
        /// <returns></returns>
        public String TrimMidBreak()
        {
            // A null expression makes this throw NullReferenceException.
            return expression.Replace("[", string.Empty).Replace("]", string.Empty);
        }   
 
    }



  
}
