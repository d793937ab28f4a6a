/*
 * Parser evaluates a cell formula against a DataTable whose rows hold RowID, ColID and Val. Parse
 * drops an optional "prefix:" part, swaps each bracketed unit for a looked-up value through
 * Calculate, keeps the single characters between units as operators, and hands the built
 * expression to Eval. The prefix picks an ICalculate from htCalculate that wraps the expression
 * before evaluation. Lookups filter on RowID and ColID as quoted text and take the Val of the
 * first matching row, or 0 when none match.
 */
using System;
using System.Text;
using System.Data;
using System.Text.RegularExpressions;
using System.Collections;
namespace SolraDex.Stat.Web.Template.Formula
{
    /// <summary>
    /// 解析器
    /// </summary>
    public class Parser
    {
        Hashtable htFormula;
        /// <summary>
        /// Keys equal the Operator constants of the three ICalculate singletons; Parse finds a rule
        /// by the prefix with its digits removed.
        /// </summary>
        Hashtable htCalculate;
        public Parser()
        {
            htFormula = new Hashtable();
            htFormula.Add("+", FormulaAdd.GetInstance());
            htFormula.Add("...", FormulaRange.GetInstance());


            htCalculate = new Hashtable();
            htCalculate.Add("%", CalculateM100.GetInstance());
            htCalculate.Add("m", CalculateM.GetInstance());
            htCalculate.Add("D", CalculateD.GetInstance());
        }

        /// <summary>
        /// Passes the text to Evaluator.EvalToObject and returns its result unchanged.
        /// </summary>
        public object Eval(string statement)
        {
            object result = SolraDex.Stat.Data.Evaluator.EvalToObject(statement);
            return result;
        }
        public object Parse(DataTable dtDataAll, string formula,bool hasReplaceFormula)
        {
            // A prefix such as "m100" sits before ':'; only the part after the first ':' is read
            // as units.
            string[] formulas = formula.Split(':');
            if (formulas.Length > 1)
            {
                formula = formulas[1];
            }

            // numChars holds whatever text remains once every bracketed unit is removed, so
            // "[1,2]+[1,3]" gives "+". The i-th character is appended after the i-th unit's value,
            // which expects one-character operators between units.
            char[] numChars = Regex.Replace(formula, @"\[[^\[]*\]", string.Empty).ToCharArray();
            MatchCollection mc = Regex.Matches(formula, @"\[[^\[]*\]");
            // Text with no bracketed unit is returned as it is, without evaluation.
            if (mc.Count == 0)
            {
                return formula;
            }
            StringBuilder sBuilder = new StringBuilder();
            for (int i = 0; i < mc.Count; i++)
            {
                string calculateUnit = mc[i].Value;
                //去除[或]
                calculateUnit = Regex.Replace(calculateUnit, @"\[|\]", string.Empty);
                object objCalculateUnit = Calculate(dtDataAll, calculateUnit,hasReplaceFormula);
                sBuilder.Append(objCalculateUnit);
                if (numChars.Length > i)
                {
                    sBuilder.Append(numChars[i]);
                }
            }
            string content = sBuilder.ToString();

            // For "m100:[1,2]+[1,3]" with values 5 and 7, content is "5+7", the key is "m" once
            // digits are removed, the number is "100", and the statement "(5+7)*100" evaluates to
            // 1200. An unknown prefix leaves content unwrapped. "%" has no digits, so an empty
            // number is passed and then ignored.
            if (formulas.Length > 1)
            {
                string keyCalculate = Regex.Replace(formulas[0], @"\d*", string.Empty);
                ICalculate calculate = htCalculate[keyCalculate] as ICalculate;
                if (calculate != null)
                {
                    content = calculate.GetStatement(content, Regex.Match(formulas[0], @"\d+").Value);
                }
            }
            return Eval(content);
        }
        /// <summary>
        /// Resolves one unit, already free of brackets, into a value. One part is returned as
        /// literal text, two parts are treated as row and column, and more than two parts give 0.
        /// </summary>
        private object Calculate(DataTable dtDataAll, string calculateUnit, bool hasReplaceFormula)
        {
            calculateUnit = Regex.Replace(calculateUnit, @"\[|\]", string.Empty);//去除[或]

            string strFilter = "RowID='{0}' and ColID='{1}'";
            string strCondition = string.Empty;
            string[] cmps = calculateUnit.Split(new char[] { ',' });
            if (cmps.Length == 1)
            {
                return calculateUnit;
            }
            if (cmps.Length == 2)
            {
                
                // When both parts contain an operator, each is evaluated to an index, so "1+1,2*2"
                // reads row 2, column 4; a result that is not an int becomes 0.
                if (Regex.IsMatch(cmps[0], @"[\+\-\*\/]") && Regex.IsMatch(cmps[1], @"[\+\-\*\/]"))
                {
                    int.TryParse(Eval(cmps[0]).ToString(), out int rowID);
                    int.TryParse(Eval(cmps[1]).ToString(), out int colID);
                    return GetDataByXY(dtDataAll, rowID, colID);
                }
                int startIndex = 0;
                MatchCollection mcOper = null;
                string[] _cmps = null;
                // Expands a range "a...b" inside a part into a sum of its indices, so "2...4"
                // becomes "2+3+4". The loop then stops at the first part holding an operator,
                // recording its numbers, its operators and which part it was.
                for (int i = 0; i < cmps.Length; i++)
                {
                    Match m = Regex.Match( cmps[i],@"\d+\.{3}\d+");
                    if (m.Success)
                    {
                        string val= m.Value;
                        cmps[i] = cmps[i].Replace(val, string.Empty);
                        _cmps = Regex.Split(val, @"[\+\-\*\/]|\.{3}");
                        int min = int.Parse(_cmps[0]);
                        int max = int.Parse(_cmps[1]);
                        
                        for (int j = min; j <= max; j++)
                        {
                            cmps[i] = cmps[i] + j.ToString() + "+";
                        }
                        cmps[i] = cmps[i].TrimEnd("+".ToCharArray());
                    }
                    if (Regex.IsMatch(cmps[i], @"[\+\-\*\/]"))
                    {
                        _cmps = Regex.Split(cmps[i], @"[\+\-\*\/]");
                        mcOper = Regex.Matches(cmps[i], @"[\+\-\*\/]");
                        startIndex = i;
                        break;
                    }
                }
                
                DataRow[] rows ;

                // Neither part has an operator, so this is a direct lookup of one row and column.
                if (mcOper == null)
                {
                    strCondition = string.Format(strFilter, cmps[0], cmps[1]);
                    rows = dtDataAll.Select(strCondition);
                    if (rows.Length > 0)
                    {
                        return rows[0]["Val"];
                    }
                    return 0;
                }

                
                // Each number of the operator part is looked up while the other part stays fixed,
                // and the values and operators are joined and evaluated. For "2...4,5", with Val
                // a, b and c at rows 2 to 4 of column 5, this evaluates "a+b+c", using 0 for any
                // missing row.
                if (hasReplaceFormula)
                {
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    for (int i = 0; i < _cmps.Length; i++)
                    {
                        if (startIndex == 0)
                        {
                            strCondition = string.Format(strFilter, _cmps[i], cmps[1]);
                        }
                        else
                        {
                            strCondition = string.Format(strFilter, cmps[0], _cmps[i]);
                        }
                        rows = dtDataAll.Select(strCondition);
                        if (rows.Length > 0)
                        {
                            sb.Append(rows[0]["Val"]);
                        }
                        else
                        {
                            sb.Append("0");
                        }

                        if (i < mcOper.Count)
                        {
                            sb.Append(mcOper[i].Value);
                        }
                    }
                    return Eval(sb.ToString());
                }
                else
                {
                    // Without replace formulas, each part is evaluated as an expression to give
                    // one index, so "2+3,5" reads row 5, column 5.
                    object rowID1 = Eval(cmps[0]);
                    object colID1 = Eval(cmps[1]);
                    strCondition = string.Format(strFilter, rowID1,colID1);
                    DataRow[] rows1 = dtDataAll.Select(strCondition);
                    if (rows1.Length > 0)
                    {
                        object val = rows1[0]["Val"];
                        return val;
                    }
                }
            }
            // Reached for more than two parts, or when the lookup above finds no row.
            return 0;
        }
        
        /// <summary>
        /// Looks up one integer position and returns the first matching row's Val, or 0 when no row
        /// matches.
        /// </summary>
        private object GetDataByXY(DataTable dtDataAll, int x, int y)
        {
            string strFilter = "RowID='{0}' and ColID='{1}'";
            string strCondition = string.Empty;
            strCondition = string.Format(strFilter, x, y);
            DataRow[] rows = dtDataAll.Select(strCondition);
            if(rows.Length>0)
            {
                return rows[0]["Val"];
            }

            return 0;
        }

    }
}
