/*
 * Accepts text in which two numbers are joined by a comparison-sign character, optionally followed
 * by further operator and number terms; the match is unanchored.
 */
using System.Text.RegularExpressions;

namespace SolraDex.Stat.Web.Template.Formula
{
    public class CheckerRowOrCol:ICheck
    {
        public static readonly string Pattern = @"\d+[>=|<=|<>|>|<|=]\d+([+|-|*|/|\.\.\.]\d+)*";
        public bool Check(string formula)
        {            
            bool isMatch = Regex.IsMatch(formula, Pattern);
            if (isMatch)
            {
                return true;
            }
            return false;
        }
    }
}
