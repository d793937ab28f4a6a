/*
 * Static wrappers around Regex for listing, replacing, extracting and testing matches, and for
 * inserting text at a match. Most methods build a new Regex on each call with case-insensitive
 * matching. IsMatch is case-sensitive, and Fetch lets the caller choose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SolraDex.Framework.Text.RegularExpressions
{
    public class RegularExpression
    {
        /// <summary>
        /// 搜索
        /// </summary>
        public static List<string> Matches(string pattern, string input)
        {
            List<string> l_lstMatches = new List<string>();
            Regex regex = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);
            // Each match's whole text is collected: pattern \d+ on "a1b22" gives ["1","22"].
            MatchCollection matches = regex.Matches(input);
            Match match;
            for (int i = 0; i < matches.Count; i++)
            {
                match = matches[i];
                l_lstMatches.Add(match.Value);
            }
            return l_lstMatches;
        }

        /// <summary>
        /// 替换
        /// </summary>
        public static string Replace(string pattern, string input, string replacement)
        {
            string l_strReplaceValue = "";
            Regex regex = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);
            // Every non-overlapping match is replaced, and group references such as $1 in
            // replacement are expanded.
            l_strReplaceValue = regex.Replace(input, replacement);
            return l_strReplaceValue;
        }

        /// <summary>
        /// 替换第一个
        /// </summary>
        public static string ReplaceFirst(string pattern, string input, string replacement)
        {
            string l_strReplaceValue = input;
            Regex regex = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);
            MatchCollection l_mcCollection = regex.Matches(input);
            if (l_mcCollection.Count>0)
            {
                Match match = l_mcCollection[0];
                // Replacing once, starting at the first match's index, changes only that match:
                // pattern a on "banana" with "o" gives "bonana". When there is no match, the input
                // is returned unchanged.
                l_strReplaceValue=regex.Replace(input, replacement, 1, match.Index);
            }
           
            
            return l_strReplaceValue;
        }

        /// <summary>
        /// 匹配
        /// </summary>
        public static List<string> Fetch(string pattern, string input, bool ignoreCase = true)
        {
            List<string> l_lstMatches = new List<string>();
            Regex regex = null;
            if (ignoreCase)
            {
                regex = new Regex(pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }
            else
            {
                regex = new Regex(pattern);
            }
            MatchCollection matches = regex.Matches(input);
            for (int i = 0; i < matches.Count; i++)
            {
                // Each entry is the text of the group named match, so the pattern must define it,
                // as in (?<match>\d+).
                l_lstMatches.Add(matches[i].Result("${match}"));
            }
            return l_lstMatches;
        }

        /// <summary>
        /// 是否匹配
        /// </summary>
        public static bool IsMatch(string pattern, string input)
        {
            // Uses the static Regex.IsMatch with no options, so unlike the other helpers this
            // match is case-sensitive.
            return Regex.IsMatch(input, pattern);
        }

        /// <summary>
        /// 插入
        /// </summary>
        /// <param name="matchPosition">匹配位置，默认为0</param>
        /// <param name="insertBefore">前方插入，还是后方插入，默认为前方插入</param>
        /// <returns></returns>
        public static string Insert(string pattern, string input, string insert, int matchPosition = 0, bool insertBefore = true)
        {
            string l_strReplaceValue = input;
            Regex regex = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);
            MatchCollection mathces = regex.Matches(input);
            if (mathces.Count > 0)
            {
                // matchPosition is a zero-based index into the matches. It is read only when at
                // least one match exists; otherwise the input is returned unchanged.
                Match match = mathces[matchPosition];

                int inputLength = input.Length;
                string restInputLeft;//插入前方，除去插入字符后剩余字符串
                string restInputRight;//插入后方，除去插入字符后剩余字符串

                if (insertBefore)
                {
                    // Inserting before splits the input at the match's start, and inserting after
                    // splits it at the match's end. With pattern b on "abc" and insert "-", after
                    // gives "ab-c" and before gives "a-bc".
                    restInputLeft = input.Substring(0, match.Index);
                    restInputRight = input.Substring(match.Index, inputLength - match.Index);
                }
                else
                {
                    restInputLeft = input.Substring(0, match.Index + match.Length);
                    restInputRight = input.Substring(match.Index + match.Length, inputLength - (match.Index + match.Length));
                }
                l_strReplaceValue = restInputLeft + insert + restInputRight;
            }

            return l_strReplaceValue;
        }
    }
}
