/*
 * Accepts text containing "[...]=[...]", where each bracket is empty or holds 36 word characters
 * and two numbers; the match is unanchored, so it may occur anywhere.
 */
using System.Text.RegularExpressions;

namespace SolraDex.Stat.Web.Template.Formula
{
    public class Checker2Template:ICheck
    {
        public static readonly string Pattern = @"\[(\w{36},\d+,\d+)?\]=\[(\w{36},\d+,\d+)?\]";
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
