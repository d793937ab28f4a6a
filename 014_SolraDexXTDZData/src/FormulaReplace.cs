/*
 * Expands replacement ranges written as segments such as "H=1...3,5;L=2" into explicit lists of
 * values, either for one letter or for the whole expression.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolraDex.XTDZ.Data
{
    /// <summary>
    /// 公式用于字符替换
    /// </summary>
    public class FormulaReplace : Formula
    {
        public const string Spliter = ";";

        public const string CharHReplacement = "H";
        public const string CharLReplacement = "L";
        public const string CharEquale = "=";
        public const string CharComma = ",";
        public const string CharDot = ".";
        public const string CharDotThree = "...";

        public FormulaReplace(string expression)
            : base(expression)
        {
        }

        public List<string> GetHReplaceRgange()
        {
            return GetReplaceRange("H");
        }
        public List<string> GetLReplaceRgange()
        {
            return GetReplaceRange("L");
        }
        public List<string> GetReplaceRange()
        {
            return GetReplaceRange(string.Empty);
        }
        /// <summary>
        /// Picks the segment that starts with HorL followed by "=", or the whole expression if none
        /// does. It then strips "HorL=", treats "+" as a comma, and expands each "a...b" into a to
        /// b inclusive. For "H=1...3,5;L=2" and H this gives 1, 2, 3, 5. An empty HorL uses the
        /// whole expression and removes every "=", and ";" is not split on. A letter absent from
        /// the expression yields one empty string.
        /// </summary>
        private List<string> GetReplaceRange(string HorL)
        {

            List<string> list = new List<string>();
            if (this.Expression.Contains(HorL))
            {
                string formula = HorL.Length == 0 ? this.Expression
                    : (this.Expression.Split(Spliter.ToCharArray()).Select(s => s.Trim()).FirstOrDefault(s => s.StartsWith(HorL + CharEquale)) ?? this.Expression);
                formula = formula.Replace(HorL + "=", string.Empty);
                formula = formula.Replace("+", ",");
                string[] var = formula.Split(",".ToCharArray());

                foreach (string item in var)
                {
                    if (item.Contains(CharDotThree))
                    {
                        string[] start_end = item.Replace(CharDotThree, ".").Split(".".ToCharArray());
                        // int.Parse throws FormatException for non-numeric bounds, and a start
                        // above the end adds nothing.
                        for (int i = int.Parse(start_end[0]); i <= int.Parse(start_end[1]); i ++ )
                        {
                            list.Add(i.ToString());
                        }
                    }
                    else
                    {
                        list.Add(item);
                    }
                }
            }
            else
            {
                list.Add(string.Empty);
            }
            return list;
        }
    }
}
