/*
 * Accepts a bracketed target followed by "=[]", an empty right-hand side, optionally followed by
 * ";H=a...b" parts, matching anywhere in the text.
 */
using System.Text.RegularExpressions;

namespace SolraDex.Stat.Web.Template.Formula
{
    public class CheckerRowAndCol:ICheck
    {
        public static readonly string Pattern = @"\[[H|\d+],[L|\d+]\]=\[\](;H=\d+\.\.\.\d+)?(;H=\d+\.\.\.\d+)?";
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
