/*
 * Accepts a calculation formula: a target "[row,col]" written with numbers or H and L, then "=",
 * an optional "%:", "m<n>:" or "D<n>:" prefix, then bracketed units joined by + - * /, with
 * optional ";H=a...b" and ";L=a...b" suffixes, e.g. "[3,4]=m100:[1,2]+[1,3]".
 */
using System;
using System.Text.RegularExpressions;

namespace SolraDex.Stat.Web.Template.Formula
{
    public class CheckerCalculate:ICheck
    {
        public static readonly string Pattern = "\r\n" +
            @"\[(H|\d+),(L|\d+)\]" + "\r\n" +
            "=" + "\r\n" +
            @"((\%|m\d+|D\d+):)?" + "\r\n" +
            @"\[\d+,\d+(([\+\-\*\/]|\.{3})\d+)*\]([\+\-\*\/]\[\d+,\d+(([\+\-\*\/]|\.{3})\d+)*\])*(;H=\d+\.{3}\d+)?(;L=\d+\.{3}\d+)?" + "\r\n";
        public bool Check(string formula)
        {
            // Removing Environment.NewLine strips the layout breaks placed between the pattern's
            // parts before matching.
            bool isMatch = Regex.IsMatch(formula, Pattern.Replace(Environment.NewLine, string.Empty));
            if (isMatch)
            {
                return true;
            }
            return false;
        }
    }
}
