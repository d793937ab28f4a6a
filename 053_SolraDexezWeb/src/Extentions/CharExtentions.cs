/*
 * Tests whether a character lies in the CJK ideograph range U+4E00 to U+9FA5.
 */
using System.Text.RegularExpressions;

namespace SolraDex.ezWeb.Extentions
{
    public static class CharExtentions
    {
        public static bool IsChineseChar(this char c)
        {
            bool Result = Regex.IsMatch(c.ToString(), "[一-龥]");
            return Result;
        }
    }
}
