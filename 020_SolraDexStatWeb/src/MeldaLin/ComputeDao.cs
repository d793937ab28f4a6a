/*
 * Evaluates one compute formula for a unit and turns each cell it targets into a CellNode holding
 * the computed value. The formula is split at its comparison expression into a left part that
 * names the target cell and a right part that gives the value. The H and L placeholders are
 * expanded over every range the Parser extracts. Each expanded right part is computed from rows of
 * the unit's Stat_RptData table, which is loaded once and then filtered in memory. Parser does all
 * the string cutting and Evaluator does all the arithmetic, while this class sequences the two and
 * looks up cell values.
 */
using System;
using System.Collections;
using System.Data;
using System.Text.RegularExpressions;
using System.Web;
using SolraDex.Stat.Web.Check;
using SolraDex.Stat.Data;

namespace SolraDex.Stat.Web.MeldaLin{ 
	/// <summary>
	/// ComputeDao 的摘要说明。
	/// </summary>
	public class ComputeDao
	{
		public ComputeDao()
		{
		}
        /// <summary>
        /// An empty formula returns null, not an empty list, so callers must test for both.
        /// Otherwise the result is an ArrayList of CellNode, which is empty when no left part
        /// resolves to a row and column.
        /// </summary>
        public ArrayList GetComputeNodes(string ComputeFomulaSource, string uid,string cid, string tid)
        {
            if (ComputeFomulaSource == "")
            {
                return null;
            }
            else
            {
                ArrayList al = new ArrayList();
                Parser parser = new Parser();
                // Every row for this uid is fetched once, and each term below filters this
                // DataTable with Select instead of querying again. Brackets in cid are doubled so
                // the value stays inside the bracketed table name, and quotes in uid are doubled
                // so it stays inside the literal.
                string sql = "select * from [Stat_RptData" + (cid + "").Replace("]", "]]") + "] where uid='" + (uid + "").Replace("'", "''") + "'";
                DataTable dt = DataSource.ExecuteQuery(sql);
                string FomulaSource = ComputeFomulaSource;

                string compareexp = parser.GetCompareExp(FomulaSource);
                string[] replacehranges = parser.GetReplaceHRange(FomulaSource);
                string[] replacelranges = parser.GetReplaceLRange(FomulaSource);
                FomulaSource = parser.RemoveReplacePart(FomulaSource);
                // compareexp is used as a regex pattern. The split must yield at least two pieces:
                // the text before it becomes the left part and the text after it becomes the right
                // part, and any further pieces are ignored.
                string[] unitformulas = Regex.Split(FomulaSource, compareexp);
                string leftpart = unitformulas[0];
                string rightpart = unitformulas[1];
                // The outer loop runs over H ranges and the inner loop over L ranges, so every
                // pair gives one candidate cell. For example, 2 H ranges and 3 L ranges give 6
                // evaluations. An empty range array produces no nodes at all.
                foreach (string replacehrange in replacehranges)
                {
                    // Each range starts again from the unsubstituted template. Without the copy,
                    // the first replacement would consume every H and later ranges would have
                    // nothing to replace. Regex.Replace changes every uppercase H in the text.
                    string curleftpart = leftpart;
                    if (Regex.IsMatch(curleftpart, "H"))
                    {
                        curleftpart = Regex.Replace(curleftpart, "H", replacehrange);
                        curleftpart = parser.GetStrReplacement(curleftpart);
                    }
                    string currightpart = rightpart;
                    if (Regex.IsMatch(currightpart, "H"))
                    {
                        currightpart = Regex.Replace(currightpart, "H", replacehrange);
                        currightpart = parser.GetStrReplacement(currightpart);
                    }

                    foreach (string replacelrange in replacelranges)
                    {
                        // The same per-iteration copy is made for L, taken from the H-substituted
                        // parts of the current outer iteration.
                        string curleftpart1 = curleftpart;
                        if (Regex.IsMatch(curleftpart1, "L"))
                        {
                            curleftpart1 = Regex.Replace(curleftpart1, "L", replacelrange);
                            curleftpart1 = parser.GetStrReplacement(curleftpart1);
                        }
                        string currightpart1 = currightpart;
                        if (Regex.IsMatch(currightpart1, "L"))
                        {
                            currightpart1 = Regex.Replace(currightpart1, "L", replacelrange);
                            currightpart1 = parser.GetStrReplacement(currightpart1);
                        }
                        //计算本单元
                        int relrid = -1;
                        int row = -1;
                        int col = -1;
                        double val = 0;
                        ArrayList relridlist = new ArrayList();
                        ArrayList rowidlist = new ArrayList();
                        ArrayList colidlist = new ArrayList();
                        ArrayList vallist = new ArrayList();

                        // A left part counts as a target only when it is wrapped in square
                        // brackets. Otherwise row and col stay -1 and no node is added. The text
                        // "N<n>,row,col" gives relrid n, "W<n>,row,col" gives relrid -n, and plain
                        // "row,col" gives relrid 1. For example, "[W3,5,2]" yields relrid -3, row
                        // 5, col 2. The N test runs first and looks at the whole text.
                        if (Regex.IsMatch(curleftpart1, @"^\[") && Regex.IsMatch(curleftpart1, @"\]$"))
                        {
                            relrid = 1;
                            curleftpart1 = parser.RemoveMidBracket(curleftpart1);
                            string[] datainfos = Regex.Split(curleftpart1, @"\,");
                            if (Regex.IsMatch(curleftpart1, "N"))
                            {
                                relrid = Convert.ToInt32(Regex.Replace(datainfos[0], "N", ""));
                                row = Convert.ToInt32(datainfos[1]);
                                col = Convert.ToInt32(datainfos[2]);
                            }
                            else if (Regex.IsMatch(curleftpart1, "W"))
                            {
                                relrid = Convert.ToInt32(Regex.Replace(datainfos[0], "W", ""));
                                relrid = Convert.ToInt32("-" + relrid);
                                row = Convert.ToInt32(datainfos[1]);
                                col = Convert.ToInt32(datainfos[2]);
                            }
                            else
                            {
                                row = Convert.ToInt32(datainfos[0]);
                                col = Convert.ToInt32(datainfos[1]);
                            }
                        }
                        // A bracketed right part is parsed term by term. Any other right part must
                        // be a plain number and is read at the else branch.
                        if (Regex.IsMatch(currightpart1, @"^\[") && Regex.IsMatch(currightpart1, @"\]$"))
                        {
                            // The relrid is set per term. A term with no N or W prefix uses 1.
                            string curextrelrid = "1";
                            // computeinfos holds the terms, and outcomputeexparray holds the
                            // operators between them. Operator k-1 joins term k to the running
                            // expression.
                            string[] computeinfos = parser.GetStrByComputeExp(currightpart1);

                            string outcomputeexp = parser.GetOuterComputeExp(currightpart1);

                            char[] outcomputeexparray = parser.GetComputeExpArray(outcomputeexp);

                            // calResult builds one expression string, starting from "0", and is
                            // evaluated only once after all terms. For example, terms worth 4 and
                            // 6 joined by "-" give "0+4-6", which is -2.
                            string calResult = "0";
                            for (int k = 0; k < computeinfos.Length; k++)
                            {
                                // tid and relrid are reset for every term, so a prefix or an own
                                // tid on one term does not carry over to the next.
                                string curextrtid = tid;
                                curextrelrid = "1";
                                string curunitformula = computeinfos[k];
                                curunitformula = parser.RemoveMidBracket(curunitformula);
                                // A term with four comma fields names its own tid through
                                // Parser.GetTid. Other terms read rows of the tid that was passed
                                // in.
                                if (curunitformula.Split(',').Length == 4)
                                {
                                    curextrtid = parser.GetTid(curunitformula);
                                }
                                //计算所使用的本期同胞资料的行列范围
                                if (Regex.IsMatch(curunitformula, "N"))
                                {
                                    // The first field and its comma are removed, and the number
                                    // after N becomes relrid. For example, "N2,5,3" gives relrid
                                    // "2" and leaves "5,3". String.Replace removes every
                                    // occurrence of that text, not only the first.
                                    string rmstr = curunitformula.Split(',')[0] + ",";
                                    string tmpopera = Regex.Replace(curunitformula, "N", "");
                                    curextrelrid = tmpopera.Substring(0, tmpopera.IndexOf(','));
                                    curunitformula = curunitformula.Replace(rmstr, "");
                                }
                                if (Regex.IsMatch(curunitformula, "W"))
                                {
                                    string rmstr = curunitformula.Split(',')[0] + ",";
                                    string tmpopera = Regex.Replace(curunitformula, "W", "");
                                    curextrelrid = "-" + tmpopera.Substring(0, tmpopera.IndexOf(','));
                                    curunitformula = curunitformula.Replace(rmstr, "");
                                }

                                string calOperator = "+";
                                if (k != 0)
                                {
                                    calOperator = outcomputeexparray[k - 1].ToString();
                                }
                                double tmpResult = 0;
                                bool bIsSingleCell = false;
                                string strRowRange = "";
                                string strColRange = "";
                                // Exactly two fields mean a row range and a column range. Any
                                // other shape is taken as a literal number and must parse as a
                                // double.
                                if (curunitformula.Split(',').Length == 2)
                                {
                                    strRowRange = curunitformula.Split(',')[0];
                                    strColRange = curunitformula.Split(',')[1];
                                }
                                else
                                {
                                    strRowRange = "";
                                    strColRange = "";
                                    bIsSingleCell = true;
                                }
                                if (bIsSingleCell)                  //非区间取数据
                                    tmpResult = Convert.ToDouble(curunitformula);
                                else
                                {                                   //区间取数 
                                    // Three dots in a row inside a range are expanded by
                                    // Parser.ReplaceTrippleDot before the ids are split apart.
                                    if (Regex.IsMatch(strRowRange, @"\.{3}"))
                                    {
                                        strRowRange = parser.ReplaceTrippleDot(strRowRange);
                                    }
                                    if (Regex.IsMatch(strColRange, @"\.{3}"))
                                    {
                                        strColRange = parser.ReplaceTrippleDot(strColRange);
                                    }
                                    string[] strRowIDs = parser.RemoveComputeExp(strRowRange);
                                    string[] strColIDs = parser.RemoveComputeExp(strColRange);
                                    // Only a term whose row side or column side is a single id is
                                    // looked up. When both sides are lists, none of the branches
                                    // below runs and the term adds 0.
                                    if (strRowIDs.Length == 1 || strColIDs.Length == 1)    //行列其一为单独数据项
                                    {

                                        string strRowOper = "+", strColOper = "+";
                                        if (strRowIDs.Length != 1 && strColIDs.Length == 1)
                                        {
                                            strRowOper = parser.GetComputeExp(strRowRange);
                                            char[] strOpers = strRowOper.ToCharArray();
                                            string[] strRowIDx = parser.RemoveComputeExp(strRowRange);
                                            string editColID = strColRange;
                                            string calOpera = "+";
                                            // Cells are folded into tmpResult one by one, and each
                                            // step is evaluated on its own, so no operator
                                            // precedence applies across steps. For example, rows
                                            // 1,2,3 with operators "+-" and values 10, 3 and 2
                                            // give 10, then 13, then 11. With "+*" the result
                                            // would be (a+b)*c.
                                            for (int i = 0; i < strRowIDx.Length; i++)
                                            {
                                                if (i != 0)
                                                    calOpera = Convert.ToString(strOpers[i - 1]);
                                                // All four keys are matched as text. A cell with no
                                                // row counts as "0", and when several rows match
                                                // only the first is used.
                                                string Condition = "tid='" + curextrtid + "' and rowid='" + strRowIDx[i] +
                                                    "' and colid='" + editColID + "' and relrid='" + curextrelrid + "'";

                                                string colVal = "0";
                                                if (dt.Select(Condition).Length > 0)
                                                {
                                                    // Parser.GetValByVType converts the stored value
                                                    // according to its v_type before it enters the
                                                    // expression.
                                                    string curVal = dt.Select(Condition)[0]["val"].ToString();
                                                    string curVType = dt.Select(Condition)[0]["v_type"].ToString();
                                                    colVal = parser.GetValByVType(curVal, curVType);
                                                }
                                                // Negative values are wrapped in parentheses, so
                                                // "5-" followed by -3 becomes "5-(-3)" and not
                                                // "5--3".
                                                if (Convert.ToDouble(colVal) < 0)
                                                    colVal = "(" + colVal + ")";

                                                string strExec = Convert.ToString(tmpResult) + calOpera + colVal;
                                                tmpResult = Evaluator.EvalToDouble(strExec);
                                            }
                                        }
                                        else if (strRowIDs.Length == 1 && strColIDs.Length != 1)
                                        {
                                            strColOper = parser.GetComputeExp(strColRange);
                                            char[] strOpers = strColOper.ToCharArray();
                                            string[] strColIDx = parser.RemoveComputeExp(strColRange);
                                            string editRowID = strRowRange;
                                            string calOpera = "+";
                                            for (int i = 0; i < strColIDx.Length; i++)
                                            {
                                                if (i != 0)
                                                    calOpera = Convert.ToString(strOpers[i - 1]);
                                                string Condition = "tid='" + curextrtid + "' and colid='" + strColIDx[i] +
                                                    "' and rowid='" + editRowID + "' and relrid='" + curextrelrid + "'";

                                                string colVal = "0";
                                                if (dt.Select(Condition).Length >0)
                                                {
                                                    string curVal = dt.Select(Condition)[0]["val"].ToString();
                                                    string curVType = dt.Select(Condition)[0]["v_type"].ToString();
                                                    colVal = parser.GetValByVType(curVal, curVType);
                                                }
                                                if (Convert.ToDouble(colVal) < 0)
                                                    colVal = "(" + colVal + ")";

                                                string strExec = Convert.ToString(tmpResult) + calOpera + colVal;
                                                tmpResult = Evaluator.EvalToDouble(strExec);
                                            }
                                        }
                                        else
                                        {
                                            // When both sides are single ids, one cell is looked
                                            // up and added to 0.
                                            string curcalopera = "+";
                                            string currowid = strRowRange;
                                            string curcolid = strColRange;

                                            string Condition = "tid='" + curextrtid + "' and colid='" + curcolid +
                                                "' and rowid='" + currowid + "' and relrid='" + curextrelrid + "'";

                                            string hzval = "0";
                                            if (dt.Select(Condition).Length > 0)
                                            {
                                                string curVal = dt.Select(Condition)[0]["val"].ToString();
                                                string curVType = dt.Select(Condition)[0]["v_type"].ToString();
                                                hzval = parser.GetValByVType(curVal, curVType);
                                            }
                                            if (Convert.ToDouble(hzval) < 0)
                                                hzval = "(" + hzval + ")";

                                            string strExec = Convert.ToString(tmpResult) + curcalopera + hzval;
                                            tmpResult = Evaluator.EvalToDouble(strExec);
                                        }
                                    }
                                }
                                calResult += calOperator + tmpResult;
                            }
                            val = Evaluator.EvalToDouble(calResult);
                        }
                        else
                        {
                            val = Convert.ToDouble(currightpart1);
                        }

                        // Only a bracketed left part sets row and col, so other formulas compute a
                        // value but produce no node.
                        if ((col != -1) && (row != -1))
                        {
                            //计算单元格需要的数据
                            CellNode cn = new CellNode();
                            cn.Col = col;
                            cn.Row = row;
                            cn.Relrid = relrid;
                            cn.Val = val;
                            cn.Cid = cid;
                            cn.Tid = tid;
                            cn.Uid = uid;
                            al.Add(cn);
                        }
                    }
                }
              return al;
            }
        }
    }
}
