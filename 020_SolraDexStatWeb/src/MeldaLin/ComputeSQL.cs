/*
 * Turns a cell-comparison formula into a list of CellNodeSQL nodes that pair the cell named on the
 * left of the comparison with the stored SQL of the cells named on the right. GetComputeNodes
 * loads the template's Stat_RptCellSQL rows once. Parser then strips the H and L range clauses and
 * splits the formula at its comparison operator, and every H value is expanded against every L
 * value. For each expanded pair the left side yields relrid, row and column, and the right side is
 * resolved factor by factor into sql5 texts joined with " ★ ". A pair produces a node only when
 * both sides resolve completely; one missing cell drops that pair.
 */
using System;
using System.Data.SqlClient;
using System.Collections;
using System.Data;
using SolraDex.Stat.Data;
using SolraDex.Stat.Web.Check;

namespace SolraDex.Stat.Web.MeldaLin
{
    /// <summary>
    /// 获得sql计算式节点
    /// </summary>
    public class ComputeSQL
    {
        public ComputeSQL()
        {

        }

        /*[(N费用支出 ★ 5060,C) + 1,(E-I）]*/   /*可以处理L,H,数值和字符的复合情况*/
        public ArrayList GetComputeNodes(string ComputeFomulaSource, string tid)
        {
            // Only an empty formula returns null; every other input returns a list, which is empty
            // when no H/L pair resolves.
            if (ComputeFomulaSource == "") return null;
            ArrayList rtList = new ArrayList();
            Parser parser = new Parser();

            // All cell lookups below filter this one in-memory table with DataTable.Select instead
            // of querying per cell, so the template's rows are read once per call.
            string strSql = @"select * from [Stat_RptCellSQL] where tid='" + tid.Replace("'", "''") + "'";
            DataTable dtRptCellSql = DataSource.ExecuteQuery(strSql);

            string strFormula = ComputeFomulaSource;

            //连续区域运算,区域替换，主要指L或H行列替换

            //得到字符串中的比较运算状况如< >
            string comparison = parser.GetCompareExp(strFormula);

            // Both range lists must be read before RemoveReplacePart strips their clauses from the
            // formula. An empty list for either makes the nested loops below run zero times, so no
            // nodes are returned.
            string[] ranges = parser.GetReplaceHRange(strFormula);
            string[] ranges2 = parser.GetReplaceLRange(strFormula);
            strFormula = parser.RemoveReplacePart(strFormula);

            // The comparison text is used as a regular expression pattern. The formula must
            // contain it, because the right side is read from parts[1] and a split with a single
            // part throws IndexOutOfRangeException here. Any text after a second match is ignored.
            string[] parts=System.Text.RegularExpressions.Regex.Split(strFormula,comparison);
            string leftPart = parts[0];
            string rightPart = parts[1];

            // Outer expansion: each H value is written into both sides before the inner loop
            // writes each L value. A formula with 3 H values and 2 L values is therefore evaluated
            // as 6 separate left/right pairs. Regex.Replace swaps every H character in a side.
            foreach (string argR in ranges)
            {
                string tempLeft = leftPart;
                // GetStrReplacement runs only on a side that actually contained H; a side without
                // it passes through unchanged.
                if (System.Text.RegularExpressions.Regex.IsMatch(tempLeft, "H"))
                {
                    tempLeft = System.Text.RegularExpressions.Regex.Replace(tempLeft, "H", argR);
                    tempLeft = parser.GetStrReplacement(tempLeft);
                }

                string tempRight = rightPart;
                if (System.Text.RegularExpressions.Regex.IsMatch(tempRight, "H"))
                {
                    tempRight = System.Text.RegularExpressions.Regex.Replace(tempRight, "H", argR);
                    tempRight = parser.GetStrReplacement(tempRight);
                }

                // Fresh copies are taken from tempLeft and tempRight on every pass, so each L
                // value starts from the H-expanded text rather than from the previous L
                // substitution.
                foreach (string argL in ranges2)
                {
                    string strTempL = tempLeft;
                    if (System.Text.RegularExpressions.Regex.IsMatch(strTempL, "L"))
                    {
                        strTempL = System.Text.RegularExpressions.Regex.Replace(strTempL, "L", argL);
                        strTempL = parser.GetStrReplacement(strTempL);
                    }

                    string strTempR = tempRight;
                    if (System.Text.RegularExpressions.Regex.IsMatch(strTempR, "L"))
                    {
                        strTempR = System.Text.RegularExpressions.Regex.Replace(strTempR, "L", argL);
                        strTempR = parser.GetStrReplacement(strTempR);
                    }

                    // -1 marks row and column as unresolved. They stay -1 when the left side is
                    // not a bracketed reference, and then no node is added for this pair.
                    int intRelrId = -1;
                    int intRow = -1;
                    int intCol = -1;
                    string strCBSQL = "";
                    string strYZ_SQL = "";

                    ArrayList alRow = new ArrayList();
                    ArrayList alColumn = new ArrayList();
                    ArrayList alDataType = new ArrayList();
                    ArrayList alIsSum = new ArrayList();

                    //获取差样式选择的sql
                    if (System.Text.RegularExpressions.Regex.IsMatch(strTempL, @"^\[") && System.Text.RegularExpressions.Regex.IsMatch(strTempL, @"\]$"))
                    {
                        // relrid defaults to 1 for a plain [row,col] reference; only an N or W
                        // prefix overrides it.
                        intRelrId = 1;
                        //除去左右中括号
                        strTempL = parser.RemoveMidBracket(strTempL);
                        string[] strSplits = System.Text.RegularExpressions.Regex.Split(strTempL, @"\,");
                        if (System.Text.RegularExpressions.Regex.IsMatch(strTempL, "N"))
                        {
                            // N form: [N3,5,2] splits into N3, 5 and 2, giving relrid 3, row 5 and
                            // column 2. The test looks for an N anywhere in the stripped text, not
                            // only at the start.
                            intRelrId = Convert.ToInt32(System.Text.RegularExpressions.Regex.Replace(strSplits[0], "N", ""));
                            intRow = Convert.ToInt32(strSplits[1]);
                            intCol = Convert.ToInt32(strSplits[2]);
                        }
                        //申报表采集的后续年度公式:W2004
                        else if (System.Text.RegularExpressions.Regex.IsMatch(strTempL, "W"))
                        {
                            intRelrId = Convert.ToInt32(System.Text.RegularExpressions.Regex.Replace(strSplits[0], "W", ""));
                            // W form stores the number negated, so [W2004,5,2] gives relrid -2004
                            // with row 5 and column 2, keeping it distinct from an N reference
                            // with the same number.
                            intRelrId =Convert.ToInt32("-"+intRelrId);

                            intRow = Convert.ToInt32(strSplits[1]);
                            intCol = Convert.ToInt32(strSplits[2]);

                        }
                        else
                        {
                            // Plain form [5,2] gives row 5 and column 2; a non-numeric field makes
                            // Convert.ToInt32 throw FormatException out of the method.
                            intRow = Convert.ToInt32(strSplits[0]);
                            intCol = Convert.ToInt32(strSplits[1]);
                        }

                    }

                    // The right side resolves to SQL only when it starts with [ and ends with ];
                    // otherwise strCBSQL becomes empty and the pair yields no node.
                    if (System.Text.RegularExpressions.Regex.IsMatch(strTempR, @"^\[") && System.Text.RegularExpressions.Regex.IsMatch(strTempR, @"\]$"))
                    {
                        // strRelrId is declared outside the factor loop, so a relrid set by an N
                        // or W factor is kept by later factors that carry neither prefix.
                        string strRelrId = "1";

                        // strComFact holds each bracketed factor and strCalcArray the operators
                        // between them, so operator i-1 sits between factor i-1 and factor i.
                        string[] strComFact = parser.GetStrByComputeExp(strTempR);//带[]的分成数组
                        string strComputeExp = parser.GetOuterComputeExp(strTempR);//取外层的计算公式
                        char[] strCalcArray = parser.GetComputeExpArray(strComputeExp);//取出外层计算式的符号数组

                        // strArrayTemp accumulates the resolved SQL of all factors. It is reset to
                        // empty as soon as one factor fails, which discards the whole right side.
                        string strArrayTemp = ""; 
                        string strArrayTempYZ = "";

                        for (int i = 0; i < strComFact.Length; i++)
                        {
                            // Each factor starts from the caller's tid; a factor with four comma
                            // fields takes its tid from parser.GetTid instead.
                            string strTidTemp = tid;
                            string strCBComPartSQL = strComFact[i];
                            //除去左右中括号
                            strCBComPartSQL = parser.RemoveMidBracket(strCBComPartSQL);
                            //如果是4标准式[1,A,N]
                            if (strCBComPartSQL.Split(',').Length == 4)
                            {
                                strTidTemp = parser.GetTid(strCBComPartSQL);
                            }

                            if (System.Text.RegularExpressions.Regex.IsMatch(strCBComPartSQL, "N"))
                            {
                                //去除,前的部分
                                string strXYReplace = strCBComPartSQL.Split(',')[0] + ",";
                                string strTemp = System.Text.RegularExpressions.Regex.Replace(strCBComPartSQL, "N", "");
                                // For N3,5,2 the N is removed to give 3,5,2, and the text before
                                // the first comma (3) becomes strRelrId. The original first field
                                // plus its comma (N3,) is then cut, leaving 5,2.
                                strRelrId = strTemp.Substring(0, strTemp.IndexOf(','));
                                strCBComPartSQL = strCBComPartSQL.Replace(strXYReplace, "");
                            }
                            //申报表采集的后续年度公式:W2004
                            if (System.Text.RegularExpressions.Regex.IsMatch(strCBComPartSQL, "W"))
                            {
                                //去除,前的部分
                                string strXYReplace = strCBComPartSQL.Split(',')[0] + ",";
                                string strTemp = System.Text.RegularExpressions.Regex.Replace(strCBComPartSQL, "W", "");
                                // Same as the N case but with a leading minus: W2004,5,2 leaves
                                // 5,2 and strRelrId -2004, the same sign used for W on the left
                                // side.
                                strRelrId="-"+strTemp.Substring(0, strTemp.IndexOf(','));
                                strCBComPartSQL = strCBComPartSQL.Replace(strXYReplace, "");
                            }
                            string strCalcChar = "+";
                            if (i != 0)
                            {
                                strCalcChar = Convert.ToString(strCalcArray[i - 1]);
                            }
                            string strCBSQL1 = "";
                            string strXStr = "";
                            string strYStr = "";
                            bool ComCellFact = false;
                            // After prefix removal a factor must be exactly row,col. Any other
                            // field count sets ComCellFact and leaves strCBSQL1 empty, which
                            // clears the accumulated SQL below.
                            if (strCBComPartSQL.Split(',').Length == 2)
                            {
                                strXStr = strCBComPartSQL.Split(',')[0];
                                strYStr = strCBComPartSQL.Split(',')[1];
                            }
                            else
                            {//外层计算公式的一部分可以是一个变量N费用支出,也可以是一个子式[1,2,1]+[1,2,2+3] 
                                strXStr = "";
                                strYStr = "";
                                ComCellFact = true;
                            }

                            if (ComCellFact)
                            {
                                //外层计算公式的一部分可以是一个变量N费用支出,也可以是一个子式[1,2,1]+[1,2,2+3]
                                strCBSQL1 = "";
                            }
                            else
                            {
                                //相加的计算式
                                if (System.Text.RegularExpressions.Regex.IsMatch(strXStr, @"\.{3}"))
                                {
                                    // A coordinate containing ... is expanded by ReplaceTrippleDot
                                    // before RemoveComputeExp splits it into parts.
                                    strXStr = parser.ReplaceTrippleDot(strXStr);
                                }
                                if (System.Text.RegularExpressions.Regex.IsMatch(strYStr, @"\.{3}"))
                                {
                                    strYStr = parser.ReplaceTrippleDot(strYStr);
                                }
                                //去掉横纵坐标中计算式的成分
                                string[] strXParts = parser.RemoveComputeExp(strXStr);
                                string[] strYParts = parser.RemoveComputeExp(strYStr);
                                // Only one axis may list several parts. When rows and columns both
                                // have more than one part, neither branch runs, strCBSQL1 stays
                                // empty and the right side is discarded.
                                if (strXParts.Length == 1 || strYParts.Length == 1)
                                {
                                    string strXcharArray = "+";
                                    string strYcharArray = "+";
                                    // Several rows, one column: each row is looked up against the
                                    // same column. With rows 1+2 and column 3, the result is the
                                    // sql5 of (1,3), then " ★ ", then the sql5 of (2,3).
                                    if (strXParts.Length != 1 && strYParts.Length == 1)
                                    {
                                        strXcharArray = parser.GetComputeExp(strXStr);
                                        char[] strXCalcArray = strXcharArray.ToCharArray();
                                        string[] strCRow = parser.RemoveComputeExp(strXStr);
                                        string strCCol = strYStr;
                                        string strCalcMark = "+";
                                        for (int j = 0; j < strCRow.Length; j++)
                                        {
                                            if (j != 0)
                                            {
                                                strCalcMark = Convert.ToString(strXCalcArray[j - 1]);
                                            }
                                            // Filter expression for DataTable.Select over the rows
                                            // loaded at the top; all four fields, including relrid
                                            // as text, must match exactly.
                                            string str_FindSql = "tid='" + strTidTemp + "' and rowid='" + strCRow[j] + "' and colid='" + strCCol + "' and relrid='" + strRelrId + "'";
                                            string str_Value = "";
                                            if (dtRptCellSql.Select(str_FindSql).Length != 0)
                                            {
                                                // Only the first matching row's sql5 is used;
                                                // further rows for the same cell are ignored.
                                                string strPSQl = dtRptCellSql.Select(str_FindSql)[0]["sql5"].ToString();
                                                str_Value = strPSQl;
                                            }

                                            if (str_Value != "")
                                            {
                                                if (strCBSQL1 == "")
                                                {
                                                    strCBSQL1 = str_Value;
                                                }
                                                else
                                                {
                                                    strCBSQL1 = strCBSQL1 + " ★ " + str_Value;
                                                }

                                            }
                                            else
                                            {
                                                // One missing or empty sql5 voids the whole factor:
                                                // strCBSQL1 is cleared and the loop stops, and the
                                                // check after the branches then clears strArrayTemp
                                                // too.
                                                strCBSQL1 = "";
                                                break;
                                            }

                                        }

                                    }
                                    else if (strXParts.Length == 1 && strYParts.Length != 1)
                                    {
                                        // One row, several columns: mirror of the branch above,
                                        // walking the columns against the single row.
                                        strYcharArray = parser.GetComputeExp(strYStr);
                                        char[] strYCalcArray = strYcharArray.ToCharArray();
                                        string[] strCCol = parser.RemoveComputeExp(strYStr);
                                        string strCRow = strXStr;
                                        string strCalcMark = "+";
                                        for (int j = 0; j < strCCol.Length; j++)
                                        {
                                            if (j != 0)
                                            {
                                                strCalcMark = Convert.ToString(strYCalcArray[j - 1]);
                                            }
                                            string str_FindSql = "tid='" + strTidTemp + "' and colid='" + strCCol[j] + "' and rowid='" + strCRow + "' and relrid='" + strRelrId + "'";
                                            string strP_Value = "";
                                            if (dtRptCellSql.Select(str_FindSql).Length != 0)
                                            {
                                                string strPSQl = dtRptCellSql.Select(str_FindSql)[0]["sql5"].ToString();
                                                strP_Value = strPSQl;
                                            }
                                            if (strP_Value != "")
                                            {
                                                if (strCBSQL1 == "")
                                                {
                                                    strCBSQL1 = strP_Value;
                                                }
                                                else
                                                {
                                                    strCBSQL1 = strCBSQL1 + " ★ " + strP_Value;
                                                }

                                            }
                                            else
                                            {
                                                strCBSQL1 = "";
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Both axes hold a single part, so the factor is one cell
                                        // looked up directly.
                                        string strCRow = strXStr;
                                        string strCCol = strYStr;
                                        string str_FindSql = "tid='" + strTidTemp + "' and colid='" + strCCol + "' and rowid='" + strCRow + "' and relrid='" + strRelrId + "'";
                                        string strP_Value = "";
                                        if (dtRptCellSql.Select(str_FindSql).Length != 0)
                                        {
                                            string strPSQl = dtRptCellSql.Select(str_FindSql)[0]["sql5"].ToString();
                                            strP_Value = strPSQl;
                                        }

                                        if (strP_Value != "")
                                        {
                                            if (strCBSQL1 == "")
                                            {
                                                strCBSQL1 = strP_Value;
                                            }
                                            else
                                            {
                                                strCBSQL1 = strCBSQL1 + " ★ " + strP_Value;
                                            }

                                        }
                                        else
                                        {
                                            // Here strArrayTemp is cleared directly, and break
                                            // leaves the factor loop itself because no inner loop
                                            // encloses this branch.
                                            strCBSQL1 = "";
                                            strArrayTemp = "";
                                            break;
                                        }



                                    }
                                }

                            }

                            // Successful factors are joined in order with " ★ ". The first empty
                            // factor empties the result and stops the loop, so the right side
                            // resolves all or nothing.
                            if (strCBSQL1 != "")
                            {
                                if (strArrayTemp == "")
                                {
                                    strArrayTemp = strCBSQL1;
                                }
                                else
                                {

                                    strArrayTemp = strArrayTemp + " ★ " + strCBSQL1;

                                }


                            }
                            else
                            {
                                strArrayTemp = "";
                                break;
                            }


                        }

                        if (strRelrId == "1")
                        {
                            strCBSQL = strArrayTemp;
                        }
                        else
                        {

                            strCBSQL = strArrayTemp;

                        }



                    }

                    else
                    {
                        strCBSQL = "";

                    }


                    // A node is emitted only when the left side gave both coordinates and the
                    // right side gave non-empty SQL. The node carries the caller's tid even when
                    // factors took their tid from parser.GetTid.
                    if (intCol != -1 && intRow != -1 && strCBSQL != "")
                    {

                        CellNodeSQL CN = new CellNodeSQL();
                        CN.Col = intCol;
                        CN.Row = intRow;
                        CN.Relrid = intRelrId;
                        CN.strSQL = strCBSQL;
                        CN.Tid = tid;
                        rtList.Add(CN);
                       
                    }





                }


            }

            // rtList holds at most one node per H/L pair, in loop order.
            return rtList;

        }    


      

    }
}
