/*
 * Parses report cell formulas of the form left=right. FormulaCalcUnit splits an expression at the
 * equals sign into a FormulaCalcLeft and a FormulaCalcRight. The right side then yields its
 * operators, the bracketed position strings between them, and a list of N or W counts. Where
 * asked, the H and L placeholders are first replaced by caller values.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions ;

namespace SolraDex.XTDZ.Data
{
    /// <summary>
    /// Holds the text left of the equals sign; it adds nothing to Formula beyond the constant.
    /// </summary>
    public class FormulaCalcLeft : Formula
    {
        public const string Spliter = ",";

        public FormulaCalcLeft(string expression)
            : base(expression)
        {
        }
    }

    public class FormulaCalcRight : Formula
    {
        public const string Spliter = ",";

        public FormulaCalcRight(string expression)
            : base(expression)
        {
        }

        /// <summary>
        /// 获得运算符
        /// </summary>
        public char[] GetOperators( string H , string L )
        {
            // Both placeholders are substituted first, so their values are stripped along with the
            // other digits.
            string experssion = this.Expression.Replace("H", H).Replace("L", L);
            // Whatever survives the removal of commas, digits, digit-operator pairs, three dots,
            // brackets, N and W is taken as the operator list. For "[1]+[2]" only "+" remains. An
            // operator directly after a digit is removed with it, so "[1+2]" yields none.
            experssion = Regex.Replace(experssion, "\\,|\\d[*/+-]|\\d|\\.{3}|\\[|\\]|N|W", string.Empty);
            return experssion.ToCharArray();
        }

        /// <summary>
        /// 获得位置数组
        /// </summary>
        public string[] GetPositions()
        {
            // Splits on a closing bracket, operator and opening bracket, so "[1]+[2]" gives "[1"
            // and "2]": the outer brackets stay on the first and last pieces.
            string[] positions = Regex.Split(this.Expression, "\\][*/+-]\\[");
            return positions;
        }

        public IList<string> GetRels()
        {
            IList<string> lst = new List<string>();
            // Each N or W followed by digits contributes its digits, and each bracketed number
            // contributes "1", in match order; "N3,[1]+[2]" gives 3, 1, 1.
            MatchCollection mcll = Regex.Matches(this.Expression, @"((N|W)\d+)|(\[\d+\])");
            foreach (Match item in mcll)
            {
                if (Regex.IsMatch(item.Value, @"N|W"))
                {
                    lst.Add(Regex.Replace(item.Value, "(N|W)", ""));
                }
                else
                {
                    lst.Add("1");
                }
            }
            return lst;
        }

        /// <summary>
        /// 获得位置数组
        /// </summary>
        public string[] GetPositions( string H , string L )
        {
            string formula = this.Expression.Replace("H", H).Replace("L", L);
            if (Regex.IsMatch(formula, @"N|W"))
            {
                // Removes each N or W count together with its trailing comma, so "N3,[1]+[2]" is
                // split as "[1]+[2]".
                formula = Regex.Replace(formula, @"(N|W)\d+\,", "");
            }
            string[] positions = Regex.Split(formula, "\\][*/+-]\\[");
            return positions;
        }
    }

    /// <summary>
    /// 公式用于可运算单元格的运算
    /// </summary>
    public class FormulaCalcUnit : Formula
    {
        public const string Spliter = "=";

        private FormulaCalcLeft fcl;

        private FormulaCalcRight fcr;

        public FormulaCalcUnit(string expression)
            : base(expression)
        {
            // Only the first two pieces are used; an expression with no equals sign throws
            // IndexOutOfRangeException at leftRight[1].
            string[] leftRight = expression.Split("=".ToCharArray());
            fcl = new FormulaCalcLeft(leftRight[0]);
            fcr = new FormulaCalcRight(leftRight[1]);
        }

        public FormulaCalcLeft FCL
        {
            get { return fcl; }
        }

        public FormulaCalcRight FCR
        {
            get { return fcr; }
        }
    }
}
