/*
 * Treats oldValue as a regular expression matched ignoring case, then replaces the exact text of
 * each match with newValue, so pattern "abc" turns "ABC abc" into "x x".
 */
using System.Text.RegularExpressions;
namespace SolraDex.Stat.Web.StringExtend
{
    static class StringOperateExtend
    {
        #region 替换功能的扩展替换字符串中的关键字序，对某些关键字敏感
        public static string ReplaceCaseInsensitive(this string str, string oldValue, string newValue)
        {
            MatchCollection mc = Regex.Matches(str, oldValue, RegexOptions.IgnoreCase);
            foreach (Match m in mc)
            {
                str = str.Replace(m.ToString(), newValue);
            }
            return str;
        }
        #endregion

    }
}
