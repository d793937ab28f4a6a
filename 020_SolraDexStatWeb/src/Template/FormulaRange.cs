/*
 * Singleton rule registered in Parser under "...". Parse expands "a...b" into the inclusive
 * integers from a to b, so "2...5" gives [2, 3, 4, 5].
 */
using System;
using System.Collections.Generic;

namespace SolraDex.Stat.Web.Template
{
    public class FormulaRange : IFormula
    {
        public const string Operator = "...";
        private FormulaRange() { }
        private static FormulaRange instance = new FormulaRange();
        public static FormulaRange GetInstance()
        {
            return instance;
        }
        public System.Collections.IList Parse(String expression)
        {
            System.Collections.IList result = new System.Collections.ArrayList();

            string[] cmps = expression.Split(new string[]{Operator} , StringSplitOptions.None);

            int startValue = 0;
            // Bounds that do not parse become 0, and a start above the end yields an empty list.
            // Text without "..." has no cmps[1] and throws IndexOutOfRangeException.
            int.TryParse(cmps[0], out startValue);

            int endValue = 0;
            int.TryParse(cmps[1], out endValue);

            for (int i = startValue; i <= endValue; i++)
            {
                result.Add(i);
            }

            return result;
        }
    }
}
