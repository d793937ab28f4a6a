/*
 * Turns report formulas into computed cells. GetComputeNodes expands a formula's H and L
 * replacement lists into one target cell per pair, looks up each source cell in the caller's
 * DataTable, and evaluates the joined arithmetic text. Lookups pass through three GetValue
 * overloads in a chain: the expression overload splits a bracketed pair, the table overload
 * filters rows on Relrid, rowid and colid, and the string overload scales the stored number by a
 * power of ten. GetRel turns a relation token into an integer id. The class keeps no state between
 * calls, so one instance can serve any number of formulas.
 */
using System;

using System.Collections.Generic;
using System.Data;
using NVelocity;


using System.Text.RegularExpressions;

namespace SolraDex.XTDZ.Data
{
    public class ComputeDao
    {

        public ComputeDao()
		{
		}

        /// <summary>
        /// 返回行层次的值
        /// 比如11+12这种格式的
        /// </summary>
        /// <param name="dtData"></param>
        /// <param name="areaID"></param>
        /// <param name="expression"></param>
        /// <returns></returns>
        private string GetValue(DataTable dtData, int areaID, string expression)
        {
            string strSplit = Expression.G_Separator3;//取逗号

            FormulaReplace fr = new FormulaReplace(expression);
            string newexpressoin = fr.TrimMidBreak();//将左右表达式都去掉中括号

            // Only the first two parts are used below: "[11,12]" becomes "11,12", giving left "11"
            // and right "12", and any third part is ignored.
            string[] arrayExps = newexpressoin.Split(strSplit.ToCharArray());//以逗号分割左右表达式

            if (arrayExps.Length == 1)//如果左右不是左右表达式，则返回表达式
            {
                return arrayExps[0];
            }

            string left = arrayExps[0];
            fr = new FormulaReplace(left);
            List<string> leftRngs = fr.GetReplaceRange();//取得左表达式中的替换符 行替换符

            string right = arrayExps[1];
            fr = new FormulaReplace(right);
            List<string> rightRngs = fr.GetReplaceRange();

            string aid = areaID.ToString();
            // The area id is passed on as the relation id, left as the row id and right as the
            // column id of the table lookup.
            if (leftRngs.Count == 1 && rightRngs.Count == 1)
            {
                string val = GetValue(dtData, aid, left, right);
                return val;
            }
            else if (rightRngs.Count > 1)
            {
                List<string> vals = new List<string>(); ;
                foreach (string r in rightRngs)
                {
                    string val = GetValue(dtData, aid, left, r);

                    vals.Add(val);
                }
                string strValue = string.Join("+", vals.ToArray());

                return Evaluator.EvalToString(strValue);
            }
            else if (leftRngs.Count >1)
            {
                List<string> vals = new List<string>(); ;
                foreach (string l in leftRngs)
                {
                    string val =GetValue(dtData, aid, l, right);
                    vals.Add(val);
                }
                string strValue = string.Join("+",vals.ToArray());
                return Evaluator.EvalToString(strValue);
            }
            else
            {
                string val = GetValue(dtData, aid, left, right);
                return val;
            }
        }


        /// <summary>
        /// 从数据集中得到数据
        /// </summary>
        /// <param name="dtData"></param>
        /// <param name="relID"></param>
        /// <param name="rowID"></param>
        /// <param name="colID"></param>
        /// <returns></returns>
        private string GetValue(DataTable dtData, string relID, string rowID, string colID)
        {
            // This value is returned when no row matches the filter.
            string val = "0";
            string rngFilter = string.Format("Relrid='{0}' and rowid='{1}' and colid='{2}'", relID, rowID, colID);
            DataRow[] drFind = dtData.Select(rngFilter);

            if (drFind.Length > 0)
            {
                // Only the first matching row is used, and its Val is scaled by its v_Type.
                val = GetValue(drFind[0]["Val"].ToString(), drFind[0]["v_Type"].ToString());
            }

            return val;
        }

        private string GetValue(string val, string vtype)
        {
            string finalVal = Convert.ToDouble(val) + "/" + Math.Pow(10.0, Convert.ToDouble(vtype));
            return Evaluator.EvalToString(finalVal);
        }

        /// <summary>
        /// 得到表间的关系ID
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private int GetRel(string val)
        {
            // Starts at 1, which is also the result when neither pattern matches.
            int ret = 1;

            // A token like "N2" loses its N and parses to 2.
            if (Regex.IsMatch(val, Expression.G_AryRngCpt[0]))//行
            {
                ret = int.Parse(Regex.Replace(val, Expression.G_AryRngCpt[0], ""));
            }
            else if (Regex.IsMatch(val, Expression.G_AryRngCpt[1]))//列
            {
                // A token like "W3" has its W replaced by a minus sign, so it parses to -3.
                ret = int.Parse(Regex.Replace(val, Expression.G_AryRngCpt[1], "-"));
            }
            else
            {//表
                ret = 1;
            }
            return ret;
        }
        /// <summary>
        /// 从表达式中获取计算单元返回出来
        /// </summary>
        /// <param name="ComputeFomulaSource"></param>
        /// <param name="dtData"></param>
        /// <param name="userID"></param>
        /// <param name="uID"></param>
        /// <param name="tID"></param>
        /// <returns></returns>
        public List<Cell> GetComputeNodes(String ComputeFomulaSource, DataTable dtData,String userID, string uID, string tID)
        {
            List<Cell> retLst = new List<Cell>();
            // A null or empty formula yields an empty list, not an error.
            if (string.IsNullOrEmpty(ComputeFomulaSource))
            {
                return retLst;
            }
            FormulaCalc fc = new FormulaCalc(ComputeFomulaSource);

            List<string> hRpain = fc.GetHReplaceRgange();
            List<string> lRpain = fc.GetLReplaceRgange();

            string expL = fc.FCU.FCL.Expression;
            string expR = fc.FCU.FCR.Expression;
            Daily_RptAreaDfnDAO dad = new Daily_RptAreaDfnDAO();
            System.Collections.IList lstArea = dad.GetDaily_RptAreaDfnByTid(tID);

            // One Cell is produced per (h, l) pair, so an empty H or L list gives no cells. Every
            // H and then every L in the left expression is replaced: "[N2,H,L]" with h "5" and l
            // "3" becomes "[N2,5,3]".
            foreach (string h in hRpain)
            {
                string newexpressionL = expL.Replace("H", h);
                foreach (string l in lRpain)
                {
                    string rightExpression = newexpressionL.Replace("L", l);

                    int rel = -1, row = -1, col = -1;

                    //拼接出需要返回的CELL：rel,row,col
                    rightExpression = rightExpression.Replace("[", string.Empty).Replace("]", string.Empty);
                    string[] relRowCol = rightExpression.Split(",".ToCharArray());

                    // Three parts are relation, row and column, so "N2,5,3" gives rel 2, row 5 and
                    // col 3. Two parts set the relation to 1. int.Parse throws if a part is not a
                    // plain integer after the replacement.
                    if (relRowCol.Length == 3)
                    {
                        rel = GetRel(relRowCol[0]);//获得表间的关系ID
                        row = int.Parse(relRowCol[1]);
                        col = int.Parse(relRowCol[2]);
                    }
                    else
                    {
                        rel = 1;
                        row = int.Parse(relRowCol[0]);
                        col = int.Parse(relRowCol[1]);
                    }



                    //得到此表达式中的rel 同时得到相应的区域单元

                    FormulaCalcRight fcr = fc.FCU.FCR;
                    string[] cells = fcr.GetPositions(h, l);
                    IList<string> rels = fcr.GetRels();
                    // The first relation listed on the right side, when there is one, overrides
                    // rel for the data lookups only; the Cell below keeps rel.
                    int srcRel = rel;
                    if (rels.Count > 0)
                    {
                        srcRel = int.Parse(rels[0]);
                    }

                    //得到操作符号
                    char[] operators = fcr.GetOperators(h, l);

                    ///拼接出区域的运算表达式
                    List<string> transCalcValue = new List<string>();

                    // The i-th operator, when there is one, follows the i-th value, so two
                    // operators '+' and '-' for three cells give "v0+v1-v2".
                    for (int i = 0; i < cells.Length; i++)
                    {
                        // Each position is resolved through the expression overload of GetValue,
                        // with srcRel as the area id.
                        string value = GetValue(dtData, srcRel, cells[i]);
                        transCalcValue.Add(value);
                        if (operators.Length > i)
                        {
                            transCalcValue.Add(operators[i].ToString());
                        }
                    }

                    //构建cell
                    Cell cl = new Cell(row.ToString(), col.ToString(), string.Empty, rel.ToString());
                    string finalExpression = string.Join(string.Empty, transCalcValue.ToArray());
                    cl.UserID = userID;
                    cl.Uid = uID;
                    cl.Tid = tID;
                    // The joined text is evaluated to a double. Row, column and relation are
                    // stored as strings, and the third Cell argument is left empty.
                    cl.Val = Evaluator.EvalToDouble(finalExpression);
                    retLst.Add(cl);
                }
            }

            return retLst;
        }
    }
}
