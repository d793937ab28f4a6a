/*
 * Singleton rule registered in Parser under "+". Parse splits the expression on '+' and converts
 * each piece with int.TryParse, so pieces that are not integers, including empty ones, become 0;
 * "1+x+3" gives [1, 0, 3].
 */
using System;
using System.Collections.Generic;

namespace SolraDex.Stat.Web.Template
{
    public class FormulaAdd : IFormula
    {
        public const string Operator = "+";
        private FormulaAdd() { }
        private static FormulaAdd instance = new FormulaAdd();
        public static FormulaAdd GetInstance()
        {
            return instance;
        }
        public System.Collections.IList Parse(String expression)
        {
            System.Collections.IList result = new System.Collections.ArrayList();
            string[] cmps = expression.Split("+".ToCharArray());
            for (int i = 0; i < cmps.Length; i++)
            {
                int cmpValue = 0;
                int.TryParse(cmps[i], out cmpValue);
                result.Add(cmpValue);
            }
            return result;
        }
    }
}
