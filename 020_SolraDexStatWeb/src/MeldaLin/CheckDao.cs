/*
 * Evaluates report audit rules against stored cell data and collects the rules that fail. Each
 * public method takes a rule node whose condition text holds one rule per CRLF-separated line. It
 * splits each rule on its comparison operator, expands placeholder labels, and builds numeric
 * expression strings from cell values read out of the Stat_RptData table named by cid. Parser
 * turns rule text into operands, operators, relrids and label ranges, Evaluator turns the built
 * strings into doubles, and ErrorDao turns the two computed sides into an RptCheckErr or null.
 * RowCheck walks every stored column id, ColCheck every row id, RowColCheck a pair of label ranges
 * within one report, and TableRelCheck the same ranges across the reports of one user.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Collections;
using SolraDex.Stat.Data;
using SolraDex.Stat.Web.Check;
namespace SolraDex.Stat.Web.MeldaLin
{
    /// <summary>
    /// 类型: CheckDao.cs
    /// 描述: 报表审核Dao(逻辑)
    /// 创建日期:2013-3-4
    /// </summary>
    public class CheckDao
    {
        /// <summary>
        /// Prepares a value for embedding between single quotes in the SQL built below by doubling
        /// each quote, so O'Brien becomes O''Brien and the literal still closes at the intended
        /// quote. A null input gives null, which string concatenation then treats as empty, so the
        /// where clause compares against ''.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Prepares a name for use inside square-bracket identifier quoting by doubling each
        /// closing bracket, so a cid of 5]x becomes 5]]x and [Stat_RptData5]]x] still ends at its
        /// final bracket. Null gives null, and the table name then becomes [Stat_RptData].
        /// </summary>
        private static string EscapeSqlName(string value)
        {
            return value == null ? null : value.Replace("]", "]]");
        }

        #region 行审核
        /// <summary>
        /// 行审核
        /// </summary>
        /// <param name="checkNode">审核节点</param>
        /// <param name="uid">用户id</param>
        /// <param name="cid">表类型id</param>
        /// <param name="gid">组织id  </param>
        /// <param name="tid">表id</param>
        /// <returns>错误列表</returns> 
        public ArrayList RowCheck(RptCheckCdt checkNode, string uid, string cid, string gid, string tid, System.Data.DataTable dtAreaDfn, System.Data.DataTable dtAreaDfnDisplay, System.Data.DataTable dtCellMerge)
        {
            // Starts true. Each evaluated column overwrites it with the result of
            // Parser.IsAllEmptyValue, and only a true result leads to an error lookup for that
            // column.
            bool isAllEmpty = true;
            // One parser and one error DAO serve every rule line and every column evaluated in
            // this call.
            Parser parser = new Parser();
            ErrorDao errDao = new ErrorDao();
            // Collects RptCheckErr objects from all rule lines in the order they are produced. It
            // is returned empty, not null, when no rule yields an error or when the first rule
            // line is empty.
            ArrayList arlErr = new ArrayList();
            // All spaces are stripped from the condition before splitting, so operands, labels and
            // operators are matched without blanks. checkCdt must not be null, or Regex.Replace
            // throws before any rule is read.
            string strRuleCdt = Regex.Replace(checkNode.checkCdt, " ", "");
            // Each CRLF-separated line is one independent rule. A condition written with bare LF
            // line breaks stays one line and is parsed as a single rule.
            string[] arrCdt = Regex.Split(strRuleCdt, "\r\n");
            // Descriptions are split the same way and paired with rules by index. Description text
            // keeps its spaces because only the condition was stripped.
            string[] arrDsc = Regex.Split(checkNode.checkDsc, "\r\n");
            for (int i = 0; i < arrCdt.Length; i++)
            {
                string strCdt = arrCdt[i].ToString();
                // The first empty line ends processing of the whole node, not just that line, so
                // rules after a blank line are never evaluated. A single trailing CRLF produces an
                // empty last element, and that element is stopped here.
                if (strCdt == "")
                {
                    break;
                }
                string strDsc = "";
                // With fewer description lines than rule lines, the rule text itself is used as
                // the description. For example, three rules and one description give descriptions
                // d1, rule2, rule3.
                if (i < arrDsc.Length)
                {
                    strDsc = arrDsc[i] == null ? "" : arrDsc[i];
                }
                else
                {
                    strDsc = strCdt;
                }
                int checkScope = checkNode.checkScope;
                int checkType = checkNode.checkType;
                // A per-line copy of the node, so the error built for this line carries only this
                // rule's text and description while keeping the node's scope and type.
                RptCheckCdt ruleNode = new RptCheckCdt();
                ruleNode.checkCdt = strCdt;
                ruleNode.checkDsc = strDsc;
                ruleNode.checkScope = checkScope;
                ruleNode.checkType = checkType;               
                // The data table name is built from cid, for example cid 12 gives
                // [Stat_RptData12]. The bracket escaping keeps the name inside the quoted
                // identifier.
                string DataObject = "[Stat_RptData" + EscapeSqlName(cid) + "]";
                // All stored cells of this user's report tid are loaded here and then searched in
                // memory with DataTable.Select for every operand. The query runs again for each
                // rule line.
                string strSql = "select * from " + DataObject + " where uid='" + EscapeSqlValue(uid) + "' and tid='" + EscapeSqlValue(tid) + "'";
                System.Data.DataTable dtRptData = DataSource.ExecuteQuery(strSql);
                // The comparison operator is found first because it drives the split below. It is
                // passed to Regex.Split as a pattern, so its characters are read with
                // regular-expression meaning.
                string compareFlag = parser.GetCompareExp(strCdt);
                // The label range that the H placeholder takes. One full pass over all columns is
                // made per entry, so an empty range means the rule yields no errors.
                string[] arrRange = parser.GetReplaceLRange(strCdt);
                // The range-definition part is removed so that only the comparison expression
                // remains for splitting.
                string replacePart = parser.RemoveReplacePart(strCdt);
                // A rule that splits into exactly two sides is evaluated. Any other count, such as
                // no operator found or the operator appearing twice, skips the rule silently, with
                // no error and no exception.
                string[] arrCom = Regex.Split(replacePart, compareFlag);
                try
                {
                    if (arrCom.Length == 2)
                    {
                        // The text before the operator is held as the right side and the text
                        // after it as the left side. These names carry through to the values and
                        // texts handed to the error DAO.
                        string rightExp = arrCom[0];
                        string leftExp = arrCom[1];
                        // Relrid starts at 1 and changes only when a side has the three-part form
                        // row,col,relrid.
                        string rightRelrid = "1";
                        string leftRelrid = "1";
                        //输入数据为浮点型的情况
                        foreach (string Hlable in arrRange)
                        {
                            // Each label starts again from the unreplaced sides, so one label's
                            // substitution never leaks into the next.
                            string rightStr = rightExp;
                            string leftStr = leftExp;
                            // Every uppercase H in the side is replaced by the current label,
                            // case-sensitively. Only a side that contained H goes through
                            // GetStrReplacement; a side without H is used as written for every
                            // label.
                            if (Regex.IsMatch(rightStr, "H"))
                            {
                                rightStr = Regex.Replace(rightExp, "H", Hlable);
                                rightStr = parser.GetStrReplacement(rightStr);
                            }
                            if (Regex.IsMatch(leftStr, "H"))
                            {
                                leftStr = Regex.Replace(leftExp, "H", Hlable);
                                leftStr = parser.GetStrReplacement(leftStr);
                            }
                            // Two commas mark the bracketed three-part form. The relrid is read
                            // out, then the brackets and N/W markers are removed so that only
                            // operand text remains. A side with fewer commas keeps the current
                            // relrid.
                            if (rightStr.Split(',').Length == 3)
                            {
                                rightRelrid = parser.GetRelRid(rightStr);
                                rightStr = parser.RemoveMidBracket(rightStr);
                                rightStr = parser.RemoveNorW(rightStr);
                            }
                            if (leftStr.Split(',').Length == 3)
                            {
                                leftRelrid = parser.GetRelRid(leftStr);
                                leftStr = parser.RemoveMidBracket(leftStr);
                                leftStr = parser.RemoveNorW(leftStr);
                            }
                            // The sides are saved before any ... expansion. The error DAO gets the
                            // rule as written after label replacement, while the expanded form is
                            // used for computation.
                            string rightOrg = rightStr;
                            string leftOrg = leftStr;
                            // A ... range is expanded by the parser into explicit operands before
                            // operands and operators are separated.
                            if (Regex.IsMatch(rightStr, @"\.{3}"))//校验公式有...
                            {
                                rightStr = parser.ReplaceTrippleDot(rightStr);
                            }
                            if (Regex.IsMatch(leftStr, @"\.{3}"))//校验公式有...
                            {
                                leftStr = parser.ReplaceTrippleDot(leftStr);
                            }
                            //有复杂计算公式,则只取计算类型
                            string[] arrRightComExp = parser.RemoveComputeExp(rightStr);
                            // Operands and operators are extracted separately. The operand list
                            // gives the row ids to read, and the operator string, turned into a
                            // char array, holds one operator per gap, so n operands use operators
                            // 0 to n-2.
                            string rightOutStr = parser.GetComputeExp(rightStr);
                            char[] rightSymArr = parser.GetComputeExpArray(rightOutStr);
                            string[] arrLeftComExp = parser.RemoveComputeExp(leftStr);
                            string leftOutStr = parser.GetComputeExp(leftStr);
                            char[] leftSymArr = parser.GetComputeExpArray(leftOutStr);
                            //行数据
                            System.Data.DataTable dtRow = DataSource.ExecuteQuery("select distinct colid from " + DataObject + " where uid='" + EscapeSqlValue(uid) + "' and tid='" + EscapeSqlValue(tid) + "'");
                            // Column ids come from a fresh distinct query on the same table for
                            // every label. Each column is checked on its own, so one rule line is
                            // tested once per stored column.
                            string[] arrCellRow = new string[dtRow.Rows.Count];
                            for (int i1 = 0; i1 < dtRow.Rows.Count; i1++)
                            {
                                // The column id is kept as text for the filters. It is later
                                // converted to an int for the error, so a non-numeric colid throws
                                // inside the try and is rethrown with the rule text.
                                arrCellRow[i1] = dtRow.Rows[i1]["colid"].ToString();//colid
                            }
                            // For each column, the right and left sides are built as arithmetic
                            // strings and evaluated. The CellNode list records every cell the rule
                            // touched in this column so the error can refer to them.
                            for (int wCol = 0; wCol < arrCellRow.Length; wCol++)//遍历每个Wcol
                            {
                                ArrayList arlCellNode = new ArrayList();//每行校验定义的存储单元节点
                                string wCell = arrCellRow[wCol];
                                string filter = string.Empty;
                                string filter2 = string.Empty;
                                double leftFormulaValue = 0;
                                double rightFormulaValue = 0;
                                string rightValue = "0";//每行右边公式拼接后的值
                                string leftValue;//每行左边公式拼接后的值
                                for (int j = 0; j < arrRightComExp.Length; j++)//所有右公式数值拼接
                                {
                                    string symbol = string.Empty;
                                    string wRow = arrRightComExp[j];
                                    // A cell node is recorded for every operand, even when no
                                    // stored value exists for that cell.
                                    arlCellNode.Add(new CellNode(wRow, wCell, tid, rightRelrid));
                                    // The first operand is always added to the leading 0. Operand
                                    // j uses the operator between operand j-1 and operand j.
                                    if (j != 0)
                                    {
                                        symbol = Convert.ToString(rightSymArr[j-1]);
                                    }
                                    else
                                    {
                                        symbol = "+";
                                    }
                                    // The filter is a DataTable expression with quoted literals,
                                    // so rowid, colid and relrid are compared as text against the
                                    // loaded rows.
                                    filter = "rowid='" + wRow + "' and colid='" + wCell + "' and relrid='" + rightRelrid + "'";
                                    string rightValueInCell = "0";
                                    // An absent cell contributes 0. A present one is converted
                                    // through GetValByVType using its v_type, taking the first row
                                    // when several match the filter.
                                    if (dtRptData.Select(filter).Length != 0)
                                    {
                                        string val=dtRptData.Select(filter)[0]["val"].ToString();
                                        string v_type=dtRptData.Select(filter)[0]["v_type"].ToString();
                                        rightValueInCell=parser.GetValByVType(val,v_type);
                                    }
                                    // Worked example: operands 3 and 4 joined by -, with cell
                                    // values 12 and absent, build "0+12-0", which evaluates to 12.
                                    rightValue = rightValue + symbol + rightValueInCell;
                                }
                                // The whole string is evaluated in a single call, so how mixed
                                // operators combine is decided by Evaluator, not by the build
                                // order.
                                rightFormulaValue = Evaluator.EvalToDouble(rightValue);
                                // leftValue is reset for each column, and the left side is built
                                // in the same way using leftRelrid.
                                leftValue = "0";
                                for (int j = 0; j < arrLeftComExp.Length; j++)//所有左公式数值拼接
                                {
                                    string symbol = string.Empty;
                                    string wRow = arrLeftComExp[j];
                                    arlCellNode.Add(new CellNode(wRow, wCell, tid, leftRelrid));
                                    if (j != 0)
                                    {
                                        symbol = Convert.ToString(leftSymArr[j - 1]);
                                    }
                                    else
                                    {
                                        symbol = "+";
                                    }
                                    filter2 = "rowid='" + wRow + "' and colid='" + wCell + "' and relrid='" + leftRelrid + "'";
                                    string leftValueInCell = "0";
                                    if (dtRptData.Select(filter2).Length != 0)
                                    {
                                        string val = dtRptData.Select(filter2)[0]["val"].ToString();
                                        string v_type = dtRptData.Select(filter2)[0]["v_type"].ToString();
                                        leftValueInCell = parser.GetValByVType(val, v_type);
                                    }
                                    leftValue = leftValue + symbol + leftValueInCell;
                                }
                                leftFormulaValue = Evaluator.EvalToDouble(leftValue);
                                // IsAllEmptyValue receives the built strings rather than the
                                // evaluated doubles.
                                isAllEmpty = parser.IsAllEmptyValue(rightValue, leftValue);
                                if (isAllEmpty)
                                {
                                    // Rules of this method go to GetColCheckError with both
                                    // evaluated values, the operator, the sides saved before ...
                                    // expansion, the column id as an int and the touched cells. A
                                    // null result adds nothing to the list.
                                    RptCheckErr err = errDao.GetColCheckError(rightOrg, leftOrg, compareFlag, ruleNode, rightFormulaValue, leftFormulaValue, Convert.ToInt32(wCell), uid, cid, gid, tid, arlCellNode, dtAreaDfn, dtAreaDfnDisplay, dtCellMerge);
                                    if (err != null)
                                    {
                                        arlErr.Add(err);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Attaches the failing rule line under errDsc for whoever catches the
                    // exception. Data.Add throws ArgumentException if the exception already
                    // carries that key. Exceptions from the query and parser calls made before the
                    // try reach the caller without this entry.
                    ex.Data.Add("errDsc", strCdt);
                    throw ex;
                }
            }
            // Errors from every evaluated rule line are returned together.
            return arlErr;
        }
        #endregion
        #region 列审核
        /// <summary>
        /// 列审核
        /// </summary>
        /// <param name="checkNode">审核节点</param>
        /// <param name="uid">用户id</param>
        /// <param name="cid">表类型id</param>
        /// <param name="gid">组织id</param>
        /// <param name="tid">表id</param>
        /// <returns>错误列表</returns>
        public ArrayList ColCheck(RptCheckCdt checkNode, string uid, string cid, string gid, string tid, System.Data.DataTable dtAreaDfn, System.Data.DataTable dtAreaDfnDisplay, System.Data.DataTable dtCellMerge)
        {
            // Same flow as RowCheck with rows and columns swapped. The placeholder is L, the label
            // range comes from GetReplaceHRange, and each distinct rowid is checked with the
            // rule's operands read as column ids.
            bool isAllEmpty = true;
            Parser parser = new Parser();
            ErrorDao errDao = new ErrorDao();
            ArrayList arlErr = new ArrayList();
            // Spaces are stripped and rules are split on CRLF exactly as in RowCheck, so the same
            // blank-line and description-pairing rules apply.
            string strRuleCdt = Regex.Replace(checkNode.checkCdt, " ", "");
            string[] arrCdt = Regex.Split(strRuleCdt, "\r\n");
            string[] arrDsc = Regex.Split(checkNode.checkDsc, "\r\n");
            for (int i = 0; i < arrCdt.Length; i++)
            {
                string strCdt = arrCdt[i].ToString();
                // An empty line stops all remaining rules of this node.
                if (strCdt == "")
                {
                    break;
                }
                string strDsc = "";
                if (i < arrDsc.Length)
                {
                    strDsc = arrDsc[i] == null ? "" : arrDsc[i];
                }
                else
                {
                    // The rule text replaces a missing description line.
                    strDsc = strCdt;
                }
                int checkScope = checkNode.checkScope;
                int checkType = checkNode.checkType;
                // Per-line node carried into the error, so the error shows only this line's rule
                // and description.
                RptCheckCdt ruleNode = new RptCheckCdt();
                ruleNode.checkCdt = strCdt;
                ruleNode.checkDsc = strDsc;
                ruleNode.checkScope = checkScope;
                ruleNode.checkType = checkType;
                // The report table is reloaded for each rule line, filtered to this user and
                // report tid.
                string DataObject = "[Stat_RptData" + EscapeSqlName(cid) + "]";
                string strSql = "select * from " + DataObject + " where uid='" + EscapeSqlValue(uid) + "' and tid='" + EscapeSqlValue(tid) + "'";
                System.Data.DataTable dtRptData = DataSource.ExecuteQuery(strSql);
                string compareFlag = parser.GetCompareExp(strCdt);
                // The L placeholder takes its values from the range returned by GetReplaceHRange.
                // Each entry gives one full pass over every row.
                string[] arrRange = parser.GetReplaceHRange(strCdt);
                string replacePart = parser.RemoveReplacePart(strCdt);
                // Exactly two sides are required; otherwise the rule is skipped without an error.
                string[] arrCom = Regex.Split(replacePart, compareFlag);
                try
                {
                    if (arrCom.Length == 2)
                    {
                        string rightExp = arrCom[0];
                        string leftExp = arrCom[1];
                        string rightRelrid = "1";
                        string leftRelrid = "1";
                        //输入数据为浮点型的情况
                        foreach (string Lable in arrRange)
                        {
                            string rightStr = rightExp;
                            string leftStr = leftExp;
                            // Each uppercase L is replaced by the current label and the side then
                            // goes through GetStrReplacement. A side without L is reused unchanged
                            // for every label.
                            if (Regex.IsMatch(rightStr, "L"))
                            {
                                rightStr = Regex.Replace(rightExp, "L", Lable);
                                rightStr = parser.GetStrReplacement(rightStr);
                            }
                            if (Regex.IsMatch(leftStr, "L"))
                            {
                                leftStr = Regex.Replace(leftExp, "L", Lable);
                                leftStr = parser.GetStrReplacement(leftStr);
                            }
                            // Three comma parts mean a relrid is given. It is taken out and the
                            // bracket and N/W markup stripped.
                            if (rightStr.Split(',').Length == 3)
                            {
                                rightRelrid = parser.GetRelRid(rightStr);
                                rightStr = parser.RemoveMidBracket(rightStr);
                                rightStr = parser.RemoveNorW(rightStr);
                            }
                            if (leftStr.Split(',').Length == 3)
                            {
                                leftRelrid = parser.GetRelRid(leftStr);
                                leftStr = parser.RemoveMidBracket(leftStr);
                                leftStr = parser.RemoveNorW(leftStr);
                            }
                            // Texts kept before ... expansion, for the error display.
                            string rightOrg = rightStr;
                            string leftOrg = leftStr;
                            if (Regex.IsMatch(rightStr, @"\.{3}"))//校验公式有...
                            {
                                rightStr = parser.ReplaceTrippleDot(rightStr);
                            }
                            if (Regex.IsMatch(leftStr, @"\.{3}"))//校验公式有...
                            {
                                leftStr = parser.ReplaceTrippleDot(leftStr);
                            }
                            //有复杂计算公式,则只取计算类型
                            string[] arrRightComExp = parser.RemoveComputeExp(rightStr);
                            // Here the operands are column ids, and the operators apply between
                            // consecutive columns of the current row.
                            string rightOutStr = parser.GetComputeExp(rightStr);
                            char[] rightSymArr = parser.GetComputeExpArray(rightOutStr);
                            string[] arrLeftComExp = parser.RemoveComputeExp(leftStr);
                            string leftOutStr = parser.GetComputeExp(leftStr);
                            char[] leftSymArr = parser.GetComputeExpArray(leftOutStr);
                            //行数据
                            System.Data.DataTable dtRow = DataSource.ExecuteQuery("select distinct rowid from " + DataObject + " where uid='" + EscapeSqlValue(uid) + "' and tid='" + EscapeSqlValue(tid) + "'");
                            // Distinct row ids are fetched for each label, and the rule is
                            // evaluated once per row.
                            string[] arrCellRow = new string[dtRow.Rows.Count];
                            for (int i1 = 0; i1 < dtRow.Rows.Count; i1++)
                            {
                                arrCellRow[i1] = dtRow.Rows[i1]["rowid"].ToString();
                            }
                            for (int wCol = 0; wCol < arrCellRow.Length; wCol++)//遍历每个Wrow
                            {
                                ArrayList arlCellNode = new ArrayList();//每行校验定义的存储单元节点
                                // The loop variable is named wCol but walks row ids; wRow is the
                                // row under test.
                                string wRow = arrCellRow[wCol];
                                string filter = string.Empty;
                                string filter2 = string.Empty;
                                double leftFormulaValue = 0;
                                double rightFormulaValue = 0;
                                string rightValue = "0";//每行右边公式拼接后的值
                                string leftValue ;//每行左边公式拼接后的值
                                for (int j = 0; j < arrRightComExp.Length; j++)//所有右公式数值拼接
                                {
                                    string symbol = string.Empty;
                                    // Each right-side operand is a column id paired with the
                                    // current row.
                                    string wCell = arrRightComExp[j];
                                    arlCellNode.Add(new CellNode(wRow, wCell, tid, rightRelrid));
                                    if (j != 0)
                                    {
                                        symbol = Convert.ToString(rightSymArr[j-1]);
                                    }
                                    else
                                    {
                                        symbol = "+";
                                    }
                                    // Text-literal filter on column, row and relrid.
                                    filter = "colid='" + wCell + "' and rowid='" + wRow + "' and relrid='" + rightRelrid + "'";
                                    string rightValueInCell = "0";
                                    // A missing cell counts as 0. Otherwise the first matching
                                    // row's val is converted according to its v_type.
                                    if (dtRptData.Select(filter).Length != 0)
                                    {
                                        string val = dtRptData.Select(filter)[0]["val"].ToString();
                                        string v_type = dtRptData.Select(filter)[0]["v_type"].ToString();
                                        rightValueInCell = parser.GetValByVType(val, v_type);
                                    }
                                    // With columns 2 and 5 joined by +, values 7 and 8 build
                                    // "0+7+8", which evaluates to 15.
                                    rightValue = rightValue + symbol + rightValueInCell;
                                }
                                rightFormulaValue = Evaluator.EvalToDouble(rightValue);
                                // The left side is rebuilt from 0 for every row.
                                leftValue = "0";
                                for (int j = 0; j < arrLeftComExp.Length; j++)//所有左公式数值拼接
                                {
                                    string symbol = string.Empty;
                                    string wCell = arrLeftComExp[j];
                                    arlCellNode.Add(new CellNode(wRow, wCell, tid, leftRelrid));
                                    if (j != 0)
                                    {
                                        symbol = Convert.ToString(leftSymArr[j-1]);
                                    }
                                    else
                                    {
                                        symbol = "+";
                                    }
                                    filter2 = "colid='" + wCell + "' and rowid='" + wRow + "' and relrid='" + leftRelrid + "'";
                                    string leftValueInCell = "0";
                                    if (dtRptData.Select(filter2).Length != 0)
                                    {
                                        string val = dtRptData.Select(filter2)[0]["val"].ToString();
                                        string v_type = dtRptData.Select(filter2)[0]["v_type"].ToString();
                                        leftValueInCell = parser.GetValByVType(val, v_type);
                                    }
                                    leftValue = leftValue + symbol + leftValueInCell;
                                }
                                leftFormulaValue = Evaluator.EvalToDouble(leftValue);
                                // The error lookup runs only when IsAllEmptyValue returns true for
                                // the two built strings.
                                isAllEmpty = parser.IsAllEmptyValue(rightValue, leftValue);
                                if (isAllEmpty)
                                {
                                    // Column rules go to GetRowCheckError with the row number.
                                    // Convert.ToInt32 throws for a non-numeric rowid, and the
                                    // catch below tags that exception.
                                    RptCheckErr err = errDao.GetRowCheckError(rightOrg, leftOrg, compareFlag, ruleNode, rightFormulaValue, leftFormulaValue,Convert.ToInt32(wRow), uid, cid, gid, tid, arlCellNode, dtAreaDfn, dtAreaDfnDisplay, dtCellMerge);
                                    if (err != null)
                                    {
                                        arlErr.Add(err);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Tags the exception with this rule line and rethrows it, as in RowCheck.
                    ex.Data.Add("errDsc", strCdt);
                    throw ex;
                }
            }
            // Returns errors from all rule lines, or an empty list.
            return arlErr;
        }
        #endregion
        #region 表列交叉审核
        /// <summary>
        /// 交叉审核
        /// </summary>
        /// <param name="checkNode">审核节点</param>
        /// <param name="uid">用户id</param>
        /// <param name="cid">表类型id</param>
        /// <param name="gid">组织id</param>
        /// <param name="tid">表id</param>
        /// <returns>错误列表</returns>
        public ArrayList RowColCheck(RptCheckCdt checkNode, string uid, string cid, string gid, string tid, System.Data.DataTable dtAreaDfn, System.Data.DataTable dtAreaDfnDisplay, System.Data.DataTable dtCellMerge)
        {
            // Handles rules that name individual cells by row and column. Both the H and L
            // placeholders are expanded, with one nested pass per pair of labels, and each side is
            // a sequence of terms whose values are read from this report's cells.
            bool isAllEmpty = true;
            ArrayList arlErr = new ArrayList();
            Parser parser = new Parser();
            ErrorDao errDao = new ErrorDao();
            string strRuleCdt = Regex.Replace(checkNode.checkCdt, " ", "");
            string[] arrCdt = Regex.Split(strRuleCdt, "\r\n");
            string[] arrDsc = Regex.Split(checkNode.checkDsc, "\r\n");
            for (int i = 0; i < arrCdt.Length; i++)
            {
                // A null element is mapped to empty, so the check below also ends processing on
                // it.
                string strCdt = arrCdt[i] == null ? "" : arrCdt[i];
                if (strCdt == "")
                {
                    break;
                }
                string strDsc = "";
                if (i < arrDsc.Length)
                {
                    strDsc = arrDsc[i] == null ? "" : arrDsc[i];
                }
                else
                {
                    strDsc = strCdt;
                }
                int checkScope = checkNode.checkScope;
                int checkType = checkNode.checkType;
                RptCheckCdt ruleNode = new RptCheckCdt();
                ruleNode.checkCdt = strCdt;
                ruleNode.checkDsc = strDsc;
                ruleNode.checkScope = checkScope;
                ruleNode.checkType = checkType;
                string compareFlag = parser.GetCompareExp(strCdt);
                // Two ranges are read: H labels for the outer loop and L labels for the inner one.
                // Two H labels and three L labels give six evaluations, and if either range is
                // empty the rule yields nothing.
                string[] arrRange1 = parser.GetReplaceHRange(strCdt);
                string[] arrRange = parser.GetReplaceLRange(strCdt);
                string replacePart = parser.RemoveReplacePart(strCdt);
                string[] arrCom = Regex.Split(replacePart, compareFlag);
                string DataObject = "[Stat_RptData" + EscapeSqlName(cid) + "]";
                string strSql = "select * from " + DataObject + " where uid='" + EscapeSqlValue(uid) + "' and tid='" + EscapeSqlValue(tid) + "'";
                // Data for this user and report tid is loaded after parsing, and every term of the
                // rule reads from this one table.
                System.Data.DataTable dtRptData = DataSource.ExecuteQuery(strSql);
                try
                {
                    if (arrCom.Length == 2)
                    {
                        string rightExp = arrCom[0];
                        string leftExp = arrCom[1];
                        // Outer pass: H is substituted once per H label, and the partly replaced
                        // sides feed the inner loop.
                        foreach (string Hlable in arrRange1)
                        {
                            string rightStrh = rightExp;
                            string leftStrh = leftExp;
                            if (Regex.IsMatch(rightStrh, "H"))
                            {
                                rightStrh = Regex.Replace(rightExp, "H", Hlable);
                                rightStrh = parser.GetStrReplacement(rightStrh);
                            }
                            if (Regex.IsMatch(leftStrh, "H"))
                            {
                                leftStrh = Regex.Replace(leftExp, "H", Hlable);
                                leftStrh = parser.GetStrReplacement(leftStrh);
                            }
                            // The inner pass starts from the H-replaced sides, so every L label is
                            // applied to the same base text.
                            foreach (string Lable in arrRange)
                            {
                                string rightStr = rightStrh;
                                string leftStr = leftStrh;
                                if (Regex.IsMatch(rightStr, "L"))
                                {
                                    rightStr = Regex.Replace(rightStrh, "L", Lable);
                                    rightStr = parser.GetStrReplacement(rightStr);
                                }
                                if (Regex.IsMatch(leftStr, "L"))
                                {
                                    leftStr = Regex.Replace(leftStrh, "L", Lable);
                                    leftStr = parser.GetStrReplacement(leftStr);
                                }
                                //输入数据为浮点型的情况
                                double leftFormulaValue = 0;
                                // Every collector below is created fresh for each label pair, so
                                // the error for one pair lists only its own cells, operators and
                                // relrids.
                                double rightFormulaValue = 0;
                                ArrayList arlRow = new ArrayList();
                                ArrayList arlCol = new ArrayList();
                                // arlBRow, arlBCol and arlRightRelRid gather the right side's
                                // unexpanded row part, column part and relrid per term. arlRow,
                                // arlCol and arlLeftRelRid do the same for the left side.
                                ArrayList arlBRow = new ArrayList();
                                ArrayList arlBCol = new ArrayList();
                                // arlSign holds the operators between right-side terms, and
                                // arlBSign holds those between left-side terms.
                                ArrayList arlSign = new ArrayList();
                                ArrayList arlBSign = new ArrayList();
                                ArrayList arlRightRelRid = new ArrayList();
                                ArrayList arlLeftRelRid = new ArrayList();
                                ArrayList arlCellNode = new ArrayList();
                                // Both side strings start at 0 so that each term can be appended
                                // with its operator, the first one with +.
                                string strRgtCmp = "0";
                                string strLftCmp = "0";
                                // A side with no comma holds no cell reference and is used
                                // verbatim as the expression, for example a plain number.
                                // Otherwise it is split into terms.
                                if (rightStr.Split(',').Length != 1)
                                {
                                    string rightTid = "";
                                    // Terms are split at the outer operators, and those operators
                                    // become arlSign, so term j (for j above 0) is joined by
                                    // arlSign[j-1].
                                    string[] arrRightComExp = parser.GetStrByComputeExp(rightStr);
                                    arlSign = parser.ComStr2Arr(parser.GetOuterComputeExp(rightStr));
                                    for (int j = 0; j < arrRightComExp.Length; j++)//所有右公式数值拼接
                                    {
                                        // The relrid resets to "1" for each term, as on the left
                                        // side.
                                        string rightRelrid = "1";
                                        string addFlag = "+";
                                        string strExp = arrRightComExp[j];
                                        if (j != 0)
                                        {
                                            addFlag = arlSign[j - 1].ToString();
                                        }
                                        // Brackets are removed from the term before its comma
                                        // count is tested.
                                        strExp = parser.RemoveMidBracket(strExp);
                                        // A two-part term containing W gets relrid 1 appended.
                                        // That sends it through the three-part path, where
                                        // RemoveNorW strips the W marker.
                                        if (strExp.Split(',').Length == 2 && Regex.IsMatch(strExp, "W"))//服务端加上relrid
                                        {
                                            strExp += ",1";
                                        }
                                        // Three parts: the relrid is read and the N/W markers are
                                        // removed, leaving row,col.
                                        if (strExp.Split(',').Length == 3)
                                        {
                                            rightRelrid = parser.GetRelRid(strExp);
                                            strExp = parser.RemoveNorW(strExp);
                                        }
                                        // trippleDot keeps the term before ... expansion. Its row
                                        // and column parts go to the error DAO, while the expanded
                                        // form is used for reading cells.
                                        string trippleDot = "";
                                        if (Regex.IsMatch(strExp, @"\.{3}"))//校验公式有...
                                        {
                                            trippleDot = strExp;
                                            strExp = parser.ReplaceTrippleDot(strExp);
                                        }
                                        else
                                        {
                                            trippleDot = strExp;
                                        }
                                        // Split(',')[1] needs at least one comma in the term. A
                                        // term without one throws IndexOutOfRangeException, which
                                        // the catch tags with the rule line.
                                        arlBRow.Add(trippleDot.Split(',')[0]);
                                        arlBCol.Add(trippleDot.Split(',')[1]);
                                        arlRightRelRid.Add(rightRelrid);
                                        string rowExp = strExp.Split(',')[0];
                                        string colExp = strExp.Split(',')[1];
                                        // The row part and the column part are each split into
                                        // operands, and their counts decide how many cells the
                                        // term covers.
                                        string[] arrRComExp = parser.RemoveComputeExp(rowExp);
                                        string[] arrCComExp = parser.RemoveComputeExp(colExp);
                                        double rightCellValue = 0;
                                        // A term covers a run of rows in one column, a run of
                                        // columns in one row, or a single cell. When both parts
                                        // have several operands, no branch runs, the term's value
                                        // stays 0 and no cell node is recorded.
                                        if (arrRComExp.Length == 1 || arrCComExp.Length == 1)
                                        {
                                            string rightRowOutStr = "+";
                                            string rightColOutStr = "+";
                                            if (arrRComExp.Length != 1 && arrCComExp.Length == 1)
                                            {
                                                //有复杂计算公式,则只取计算类型
                                                rightRowOutStr = parser.GetComputeExp(rowExp);
                                                // Several rows in one column: the column is fixed
                                                // and each row operand is read in turn, with
                                                // operator i2-1 between rows i2-1 and i2.
                                                char[] rightSymArr = parser.GetComputeExpArray(rightRowOutStr);
                                                string[] arrRComExp1 = parser.RemoveComputeExp(rowExp);
                                                rightTid = colExp;
                                                string highSign = "+";
                                                for (int i2 = 0; i2 < arrRComExp1.Length; i2++)
                                                {
                                                    // rowExp is overwritten with each single row id; the
                                                    // combined row text is not read again after this
                                                    // branch.
                                                    rowExp = arrRComExp1[i2].ToString();
                                                    // rightTid holds a column id here. Each cell read is
                                                    // recorded with the report tid.
                                                    arlCellNode.Add(new CellNode(rowExp, rightTid, tid, rightRelrid));
                                                    if (i2 != 0)
                                                    {
                                                        highSign = Convert.ToString(rightSymArr[i2 - 1]);
                                                    }
                                                    // Row, column and relrid are matched as text in the
                                                    // loaded table.
                                                    string filter = "rowid='" + rowExp + "' and colid='" + rightTid + "' and relrid='" + rightRelrid + "'";
                                                    string rightValueInCell = "0";
                                                    if (dtRptData.Select(filter).Length != 0)
                                                    {
                                                        string v_Type = Convert.ToString(dtRptData.Select(filter)[0]["v_Type"]);
                                                        string val = Convert.ToString(dtRptData.Select(filter)[0]["val"]);
                                                        rightValueInCell = parser.GetValByVType(val, v_Type);
                                                    }
                                                    // The running value is re-evaluated after every
                                                    // operand, so operators apply strictly left to
                                                    // right. Values 2, 3, 4 joined by + then * give
                                                    // 0+2=2, 2+3=5, 5*4=20.
                                                    string str = Convert.ToString(rightCellValue) + highSign + rightValueInCell;
                                                    rightCellValue = Evaluator.EvalToDouble(str);
                                                }
                                            }
                                            else if (arrRComExp.Length == 1 && arrCComExp.Length != 1)
                                            {
                                                // One row, several columns: the row stays fixed and
                                                // each column operand is read with the operators
                                                // between columns.
                                                rightColOutStr = parser.GetComputeExp(colExp);
                                                char[] rightSymArr = parser.GetComputeExpArray(rightColOutStr);
                                                string[] arrCComExp1 = parser.RemoveComputeExp(colExp);
                                                rowExp = rowExp;
                                                string highSign = "+";
                                                for (int i2 = 0; i2 < arrCComExp1.Length; i2++)
                                                {
                                                    // rightTid walks the column ids of the run.
                                                    rightTid = arrCComExp1[i2].ToString();
                                                    arlCellNode.Add(new CellNode(rowExp, rightTid, tid, rightRelrid));
                                                    if (i2 != 0)
                                                    {
                                                        highSign = Convert.ToString(rightSymArr[i2 - 1]);
                                                    }
                                                    string filter = "colid='" + rightTid + "' and rowid='" + rowExp + "' and relrid='" + rightRelrid + "'";
                                                    string rightValueInCell = "0";
                                                    if (dtRptData.Select(filter).Length != 0)
                                                    {
                                                        string v_Type = Convert.ToString(dtRptData.Select(filter)[0]["v_Type"]);
                                                        string val = Convert.ToString(dtRptData.Select(filter)[0]["val"]);
                                                        rightValueInCell = parser.GetValByVType(val, v_Type);
                                                    }
                                                    string str = Convert.ToString(rightCellValue) + highSign + rightValueInCell;
                                                    rightCellValue = Evaluator.EvalToDouble(str);
                                                }
                                            }
                                            else
                                            {
                                                // One row and one column: a single cell is read and
                                                // added to 0.
                                                string highSign = "+";
                                                rightTid = colExp;
                                                rowExp = rowExp;
                                                arlCellNode.Add(new CellNode(rowExp, rightTid, tid, rightRelrid));
                                                string filter = "colid='" + rightTid + "' and rowid='" + rowExp + "' and relrid='" + rightRelrid + "'";
                                                string rightValueInCell = "0";
                                                if (dtRptData.Select(filter).Length != 0)
                                                {
                                                    string v_Type = Convert.ToString(dtRptData.Select(filter)[0]["v_Type"]);
                                                    string val = Convert.ToString(dtRptData.Select(filter)[0]["val"]);
                                                    rightValueInCell = parser.GetValByVType(val, v_Type);
                                                }
                                                string str = Convert.ToString(rightCellValue) + highSign + rightValueInCell;
                                                rightCellValue = Evaluator.EvalToDouble(str);
                                            }
                                        }
                                        // The term's numeric value is appended as text with its
                                        // joining operator. Terms worth 15 and 4 joined by - give
                                        // "0+15-4".
                                        strRgtCmp += addFlag + rightCellValue;
                                    }
                                }
                                else
                                {
                                    // A side without commas is passed to Evaluator exactly as
                                    // written.
                                    strRgtCmp = rightStr;
                                }
                                // The right side's string is evaluated once, after all its terms
                                // are appended.
                                rightFormulaValue = Evaluator.EvalToDouble(strRgtCmp);
                                // The left side is built the same way, filling arlRow, arlCol,
                                // arlLeftRelRid and arlBSign.
                                if (leftStr.Split(',').Length != 1)
                                {
                                    string leftTid = "";
                                    // This relrid is declared outside the term loop but reset to
                                    // "1" for each left term, so it does not carry over between
                                    // terms.
                                    string leftRelrid = "1";
                                    string[] arrLeftComExp = parser.GetStrByComputeExp(leftStr);
                                    arlBSign = parser.ComStr2Arr(parser.GetOuterComputeExp(leftStr));
                                    for (int j = 0; j < arrLeftComExp.Length; j++)//所有左公式数值拼接
                                    {
                                        leftRelrid = "1";
                                        string strExp = arrLeftComExp[j];
                                        string addFlag = "+";
                                        if (j != 0)
                                        {
                                            addFlag = arlBSign[j - 1].ToString();
                                        }
                                        strExp = parser.RemoveMidBracket(strExp);
                                        // A two-part term containing W gets relrid 1 appended, as
                                        // on the right side.
                                        if (strExp.Split(',').Length == 2 && Regex.IsMatch(strExp, "W"))//服务端加上relrid
                                        {
                                            strExp += ",1";
                                        }
                                        if (strExp.Split(',').Length == 3)
                                        {
                                            leftRelrid = parser.GetRelRid(strExp);
                                            strExp = parser.RemoveNorW(strExp);
                                        }
                                        string trippleDot = "";
                                        if (Regex.IsMatch(strExp, @"\.{3}"))//校验公式有...
                                        {
                                            trippleDot = strExp;
                                            strExp = parser.ReplaceTrippleDot(strExp);
                                        }
                                        else
                                        {
                                            trippleDot = strExp;
                                        }
                                        // The left side's unexpanded row and column parts go into
                                        // arlRow and arlCol, the counterparts of arlBRow and
                                        // arlBCol.
                                        arlRow.Add(trippleDot.Split(',')[0]);
                                        arlCol.Add(trippleDot.Split(',')[1]);
                                        arlLeftRelRid.Add(leftRelrid);
                                        string rowExp = strExp.Split(',')[0];
                                        string colExp = strExp.Split(',')[1];
                                        string[] arrRComExp = parser.RemoveComputeExp(rowExp);
                                        string[] arrCComExp = parser.RemoveComputeExp(colExp);
                                        double leftCellValue = 0;
                                        // Same three shapes as on the right. A term with several
                                        // rows and several columns contributes 0 and records no
                                        // cells.
                                        if (arrRComExp.Length == 1 || arrCComExp.Length == 1)
                                        {
                                            string leftRowOutStr = "+";
                                            string leftColOutStr = "+";
                                            if (arrRComExp.Length != 1 && arrCComExp.Length == 1)
                                            {
                                                //有复杂计算公式,则只取计算类型
                                                leftRowOutStr = parser.GetComputeExp(rowExp);
                                                // Several rows in one column, with operator i2-1
                                                // between rows i2-1 and i2.
                                                char[] leftSymArr = parser.GetComputeExpArray(leftRowOutStr);
                                                string[] arrRComExp1 = parser.RemoveComputeExp(rowExp);
                                                leftTid = colExp;
                                                string highSign = "+";
                                                for (int i2 = 0; i2 < arrRComExp1.Length; i2++)
                                                {
                                                    rowExp = arrRComExp1[i2].ToString();
                                                    arlCellNode.Add(new CellNode(rowExp, leftTid, tid, leftRelrid));
                                                    if (i2 != 0)
                                                    {
                                                        highSign = Convert.ToString(leftSymArr[i2 - 1]);
                                                    }
                                                    string filter = "rowid='" + rowExp + "' and colid='" + leftTid + "' and relrid='" + leftRelrid + "'";
                                                    string leftValueInCell = "0";
                                                    if (dtRptData.Select(filter).Length != 0)
                                                    {
                                                        string v_Type = Convert.ToString(dtRptData.Select(filter)[0]["v_Type"]);
                                                        string val = Convert.ToString(dtRptData.Select(filter)[0]["val"]);
                                                        leftValueInCell = parser.GetValByVType(val, v_Type);
                                                    }
                                                    // Left-to-right running evaluation, as on the right
                                                    // side.
                                                    string str = Convert.ToString(leftCellValue) + highSign + leftValueInCell;
                                                    leftCellValue = Evaluator.EvalToDouble(str);
                                                }
                                            }
                                            else if (arrRComExp.Length == 1 && arrCComExp.Length != 1)
                                            {
                                                leftColOutStr = parser.GetComputeExp(colExp);
                                                // One row, several columns; leftTid walks the column
                                                // ids.
                                                char[] leftSymArr = parser.GetComputeExpArray(leftColOutStr);
                                                string[] arrCComExp1 = parser.RemoveComputeExp(colExp);
                                                rowExp = rowExp;
                                                string highSign = "+";
                                                for (int i2 = 0; i2 < arrCComExp1.Length; i2++)
                                                {
                                                    leftTid = arrCComExp1[i2].ToString();
                                                    arlCellNode.Add(new CellNode(rowExp, leftTid, tid, leftRelrid));
                                                    if (i2 != 0)
                                                    {
                                                        highSign = Convert.ToString(leftSymArr[i2 - 1]);
                                                    }
                                                    string filter = "colid='" + leftTid + "' and rowid='" + rowExp + "' and relrid='" + leftRelrid + "'";
                                                    string leftValueInCell = "0";
                                                    if (dtRptData.Select(filter).Length != 0)
                                                    {
                                                        string v_Type = Convert.ToString(dtRptData.Select(filter)[0]["v_Type"]);
                                                        string val = Convert.ToString(dtRptData.Select(filter)[0]["val"]);
                                                        leftValueInCell = parser.GetValByVType(val, v_Type);
                                                    }
                                                    string str = Convert.ToString(leftCellValue) + highSign + leftValueInCell;
                                                    leftCellValue = Evaluator.EvalToDouble(str);
                                                }
                                            }
                                            else
                                            {
                                                // A single cell, added to 0.
                                                string highSign = "+";
                                                leftTid = colExp;
                                                rowExp = rowExp;
                                                arlCellNode.Add(new CellNode(rowExp, leftTid, tid, leftRelrid));
                                                string filter = "colid='" + leftTid + "' and rowid='" + rowExp + "' and relrid='" + leftRelrid + "'";
                                                string leftValueInCell = "0";
                                                if (dtRptData.Select(filter).Length != 0)
                                                {
                                                    string v_Type = Convert.ToString(dtRptData.Select(filter)[0]["v_Type"]);
                                                    string val = Convert.ToString(dtRptData.Select(filter)[0]["val"]);
                                                    leftValueInCell = parser.GetValByVType(val, v_Type);
                                                }

                                                string str = Convert.ToString(leftCellValue) + highSign + leftValueInCell;
                                                leftCellValue = Evaluator.EvalToDouble(str);
                                            }
                                        }
                                        // Each left term's value is appended with its operator
                                        // from arlBSign.
                                        strLftCmp += addFlag + leftCellValue;
                                    }
                                }
                                else
                                {
                                    // A comma-free left side is used verbatim.
                                    strLftCmp = leftStr;
                                }
                                // The left side's string is evaluated once, after all its terms
                                // are appended.
                                leftFormulaValue = Evaluator.EvalToDouble(strLftCmp);
                                double diffValue = rightFormulaValue - leftFormulaValue;

                                // IsAllEmptyValue gets the built strings starting with 0 rather
                                // than the doubles, and only a true result leads to the error
                                // lookup.
                                isAllEmpty = parser.IsAllEmptyValue(strRgtCmp, strLftCmp);
                                if (isAllEmpty)
                                {
                                    // All per-pair collections go to GetRowColCheckError so the
                                    // error can refer to the cells on both sides. A null result
                                    // adds nothing.
                                    RptCheckErr err = errDao.GetRowColCheckError(uid, cid, gid, tid, ruleNode, compareFlag, rightFormulaValue, leftFormulaValue, arlBRow, arlBCol, arlRow,
                                        arlCol, arlRightRelRid, arlLeftRelRid, arlSign, arlBSign, arlCellNode, dtAreaDfn, dtAreaDfnDisplay, dtCellMerge);
                                    if (err != null)
                                    {
                                        arlErr.Add(err);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Tags and rethrows as in the other checks. Exceptions from the parsing and
                    // loading done before the try are not tagged.
                    ex.Data.Add("errDsc", strCdt);
                    throw ex;
                }
            }
            // Returns every error found across all rule lines and label pairs.
            return arlErr;
        }
        #endregion
        #region 表间交叉审核
        /// <summary>
        /// 交叉审核
        /// </summary>
        /// <param name="checkNode">审核节点</param>
        /// <param name="uid">用户id</param>
        /// <param name="cid">表类型id</param>
        /// <param name="gid">组织id</param>
        /// <param name="tid">表id</param>
        /// <returns>错误列表</returns>
        public ArrayList TableRelCheck(RptCheckCdt checkNode, string uid, string cid, string gid, string tid, System.Data.DataTable dtAreaDfn, System.Data.DataTable dtAreaDfnDisplay, System.Data.DataTable dtCellMerge)
        {
            // Like RowColCheck, but each term may belong to a different report of the same user,
            // so cells are matched by table id as well as by row, column and relrid.
            bool isAllEmpty = true;
            ArrayList arlErr = new ArrayList();
            Parser parser = new Parser();
            ErrorDao errDao = new ErrorDao();
            string strRuleCdt = Regex.Replace(checkNode.checkCdt, " ", "");
            string[] arrCdt = Regex.Split(strRuleCdt, "\r\n");
            string[] arrDsc = Regex.Split(checkNode.checkDsc, "\r\n");
            for (int i = 0; i < arrCdt.Length; i++)
            {
                string strCdt = arrCdt[i].ToString();
                // The first empty line ends processing of this node's rules.
                if (strCdt == "")
                {
                    break;
                }
                string strDsc = "";
                if (i < arrDsc.Length)
                {
                    strDsc = arrDsc[i] == null ? "" : arrDsc[i];
                }
                else
                {
                    strDsc = strCdt;
                }
                int checkScope = checkNode.checkScope;
                int checkType = checkNode.checkType;
                RptCheckCdt ruleNode = new RptCheckCdt();
                ruleNode.checkCdt = strCdt;
                ruleNode.checkDsc = strDsc;
                ruleNode.checkScope = checkScope;
                ruleNode.checkType = checkType;
                string compareFlag = parser.GetCompareExp(strCdt);
                // H labels drive the outer loop and L labels the inner one, so the number of
                // passes is the product of the two range sizes.
                string[] arrRange1 = parser.GetReplaceHRange(strCdt);
                string[] arrRange = parser.GetReplaceLRange(strCdt);
                string replacePart = parser.RemoveReplacePart(strCdt);
                string[] arrCom = Regex.Split(replacePart, compareFlag);
                string DataObject = "[Stat_RptData" + EscapeSqlName(cid) + "]";
                // There is no tid filter: every report of this user in the cid table is loaded,
                // because terms name their own tables. Each cell filter below adds the term's tid.
                string strSql = "select * from " + DataObject + " where uid='" + EscapeSqlValue(uid) + "'";
                System.Data.DataTable dtRptData = DataSource.ExecuteQuery(strSql);
                try
                {
                    if (arrCom.Length == 2)
                    {
                        string rightExp = arrCom[0];
                        string leftExp = arrCom[1];
                        // Outer pass over H labels.
                        foreach (string Hlable in arrRange1)
                        {
                            string rightStrh = rightExp;
                            string leftStrh = leftExp;
                            // Replacement starts from rightStrh, which still equals rightExp at
                            // this point.
                            if (Regex.IsMatch(rightStrh, "H"))
                            {
                                rightStrh = Regex.Replace(rightStrh, "H", Hlable);
                                rightStrh = parser.GetStrReplacement(rightStrh);
                            }
                            if (Regex.IsMatch(leftStrh, "H"))
                            {
                                leftStrh = Regex.Replace(leftStrh, "H", Hlable);
                                leftStrh = parser.GetStrReplacement(leftStrh);
                            }
                            // The inner pass applies each L label to the same H-replaced text.
                            foreach (string Lable in arrRange)
                            {
                                string rightStr = rightStrh;
                                string leftStr = leftStrh;
                                if (Regex.IsMatch(rightStr, "L"))
                                {
                                    rightStr = Regex.Replace(rightStrh, "L", Lable);
                                    rightStr = parser.GetStrReplacement(rightStr);
                                }
                                if (Regex.IsMatch(leftStr, "L"))
                                {
                                    leftStr = Regex.Replace(leftStrh, "L", Lable);
                                    leftStr = parser.GetStrReplacement(leftStr);
                                }
                                //输入数据为浮点型的情况
                                double leftFormulaValue = 0;
                                double rightFormulaValue = 0;
                                // arlTid holds the table ids of the right-side terms and arlBTid
                                // those of the left side. Both are filled before the terms are
                                // split.
                                ArrayList arlTid = new ArrayList();
                                ArrayList arlBTid = new ArrayList();
                                ArrayList arlRow = new ArrayList();
                                ArrayList arlCol = new ArrayList();
                                ArrayList arlBRow = new ArrayList();
                                ArrayList arlBCol = new ArrayList();
                                ArrayList arlSign = new ArrayList();
                                ArrayList arlBSign = new ArrayList();
                                ArrayList arlRightRelRid = new ArrayList();
                                ArrayList arlLeftRelRid = new ArrayList();
                                ArrayList arlCellNode = new ArrayList();
                                string strRgtCmp = "0";
                                string strLftCmp = "0";
                                // A side without commas skips table extraction and is evaluated
                                // verbatim.
                                if (rightStr.Split(',').Length != 1)
                                {
                                    string rightTid = "";
                                    // Table ids are pulled out of the side and then removed from
                                    // its text, so what remains splits into row,col terms as in
                                    // RowColCheck. Term j reads arlTid[j], so the side needs at
                                    // least as many table ids as terms, or the index throws
                                    // ArgumentOutOfRangeException.
                                    arlTid = parser.GetTidArray(rightStr);
                                    rightStr = parser.RemoveTidArray(rightStr, arlTid);
                                    string[] arrRightComExp = parser.GetStrByComputeExp(rightStr);
                                    arlSign = parser.ComStr2Arr(parser.GetOuterComputeExp(rightStr));
                                    for (int j = 0; j < arrRightComExp.Length; j++)//所有右公式数值拼接
                                    {
                                        // Table of the current term; it goes into the cell node
                                        // and into the filter.
                                        string curTid = arlTid[j].ToString();
                                        string rightRelrid = "1";
                                        string addFlag = "+";
                                        string strExp = arrRightComExp[j];
                                        if (j != 0)
                                        {
                                            addFlag = arlSign[j - 1].ToString();
                                        }
                                        // Brackets are removed before the comma count is tested.
                                        strExp = parser.RemoveMidBracket(strExp);
                                        // A two-part term containing W gets relrid 1 appended so
                                        // that RemoveNorW strips the marker.
                                        if (strExp.Split(',').Length == 2 && Regex.IsMatch(strExp, "W"))//服务端加上relrid
                                        {
                                            strExp += ",1";
                                        }
                                        if (strExp.Split(',').Length == 3)
                                        {
                                            rightRelrid = parser.GetRelRid(strExp);
                                            strExp = parser.RemoveNorW(strExp);
                                        }
                                        string trippleDot = "";
                                        if (Regex.IsMatch(strExp, @"\.{3}"))//校验公式有...
                                        {
                                            trippleDot = strExp;
                                            strExp = parser.ReplaceTrippleDot(strExp);
                                        }
                                        else
                                        {
                                            trippleDot = strExp;
                                        }
                                        // The unexpanded row and column parts of the right term,
                                        // for the error DAO.
                                        arlBRow.Add(trippleDot.Split(',')[0]);
                                        arlBCol.Add(trippleDot.Split(',')[1]);
                                        arlRightRelRid.Add(rightRelrid);
                                        string rowExp = strExp.Split(',')[0];
                                        string colExp = strExp.Split(',')[1];
                                        string[] arrRComExp = parser.RemoveComputeExp(rowExp);
                                        string[] arrCComExp = parser.RemoveComputeExp(colExp);
                                        double rightCellValue = 0;
                                        if (arrRComExp.Length == 1 || arrCComExp.Length == 1)
                                        {
                                            string rightRowOutStr = "+";
                                            string rightColOutStr = "+";
                                            if (arrRComExp.Length != 1 && arrCComExp.Length == 1)
                                            {
                                                //有复杂计算公式,则只取计算类型
                                                rightRowOutStr = parser.GetComputeExp(rowExp);
                                                // Operators here come straight from ToCharArray on
                                                // the operator string rather than from
                                                // GetComputeExpArray. Operator i2-1 joins rows i2-1
                                                // and i2.
                                                char[] rightSymArr = rightRowOutStr.ToCharArray();
                                                string[] arrRComExp1 = parser.RemoveComputeExp(rowExp);
                                                rightTid = colExp;
                                                string highSign = "+";
                                                for (int i2 = 0; i2 < arrRComExp1.Length; i2++)
                                                {
                                                    rowExp = arrRComExp1[i2].ToString();
                                                    // The cell node records the term's own table id
                                                    // instead of the report tid.
                                                    arlCellNode.Add(new CellNode(rowExp, rightTid, curTid, rightRelrid));
                                                    if (i2 != 0)
                                                    {
                                                        highSign = Convert.ToString(rightSymArr[i2 - 1]);
                                                    }
                                                    // The filter adds tid, so the same row and column in
                                                    // two reports are kept apart.
                                                    string filter = "tid='" + curTid + "' and rowid='" + rowExp + "' and colid='" + rightTid + "' and relrid='" + rightRelrid + "'";
                                                    string rightValueInCell = "0";
                                                    if (dtRptData.Select(filter).Length != 0)
                                                    {
                                                        string v_Type = Convert.ToString(dtRptData.Select(filter)[0]["v_Type"]);
                                                        string val = Convert.ToString(dtRptData.Select(filter)[0]["val"]);
                                                        rightValueInCell = parser.GetValByVType(val, v_Type);
                                                    }
                                                    // Running left-to-right evaluation, one operand at a
                                                    // time.
                                                    string str = Convert.ToString(rightCellValue) + highSign + rightValueInCell;
                                                    rightCellValue = Evaluator.EvalToDouble(str);
                                                }
                                            }
                                            else if (arrRComExp.Length == 1 && arrCComExp.Length != 1)
                                            {
                                                rightColOutStr = parser.GetComputeExp(colExp);
                                                // One row, several columns; the operators again come
                                                // from ToCharArray.
                                                char[] rightSymArr = rightColOutStr.ToCharArray();
                                                string[] arrCComExp1 = parser.RemoveComputeExp(colExp);
                                                rowExp = rowExp;
                                                string highSign = "+";
                                                for (int i2 = 0; i2 < arrCComExp1.Length; i2++)
                                                {
                                                    rightTid = arrCComExp1[i2].ToString();
                                                    arlCellNode.Add(new CellNode(rowExp, rightTid, curTid, rightRelrid));
                                                    if (i2 != 0)
                                                    {
                                                        highSign = Convert.ToString(rightSymArr[i2 - 1]);
                                                    }
                                                    string filter = "tid='" + curTid + "' and colid='" + rightTid + "' and rowid='" + rowExp + "' and relrid='" + rightRelrid + "'";
                                                    string rightValueInCell = "0";
                                                    if (dtRptData.Select(filter).Length != 0)
                                                    {
                                                        string v_Type = Convert.ToString(dtRptData.Select(filter)[0]["v_Type"]);
                                                        string val = Convert.ToString(dtRptData.Select(filter)[0]["val"]);
                                                        rightValueInCell = parser.GetValByVType(val, v_Type);
                                                    }
                                                    string str = Convert.ToString(rightCellValue) + highSign + rightValueInCell;
                                                    rightCellValue = Evaluator.EvalToDouble(str);
                                                }
                                            }
                                            else
                                            {
                                                // A single cell in the term's own table, added to 0.
                                                string highSign = "+";
                                                rightTid = colExp;
                                                rowExp = rowExp;
                                                arlCellNode.Add(new CellNode(rowExp, rightTid, curTid, rightRelrid));
                                                string filter = "tid='" + curTid + "' and colid='" + rightTid + "' and rowid='" + rowExp + "' and relrid='" + rightRelrid + "'";
                                                string rightValueInCell = "0";
                                                if (dtRptData.Select(filter).Length != 0)
                                                {
                                                    string v_Type = Convert.ToString(dtRptData.Select(filter)[0]["v_Type"]);
                                                    string val = Convert.ToString(dtRptData.Select(filter)[0]["val"]);
                                                    rightValueInCell = parser.GetValByVType(val, v_Type);
                                                }
                                                string str = Convert.ToString(rightCellValue) + highSign + rightValueInCell;
                                                rightCellValue = Evaluator.EvalToDouble(str);
                                            }
                                        }
                                        // The term's value is appended with its joining operator
                                        // from arlSign.
                                        strRgtCmp += addFlag + rightCellValue;
                                    }
                                }
                                else
                                {
                                    // A comma-free right side is used verbatim.
                                    strRgtCmp = rightStr;
                                }
                                rightFormulaValue = Evaluator.EvalToDouble(strRgtCmp);
                                if (leftStr.Split(',').Length != 1)
                                {
                                    string leftTid = "";
                                    // Left-side table ids are extracted and removed the same way.
                                    // Term j reads arlBTid[j].
                                    arlBTid = parser.GetTidArray(leftStr);
                                    leftStr = parser.RemoveTidArray(leftStr, arlBTid);
                                    string[] arrLeftComExp = parser.GetStrByComputeExp(leftStr);
                                    arlBSign = parser.ComStr2Arr(parser.GetOuterComputeExp(leftStr));
                                    for (int j = 0; j < arrLeftComExp.Length; j++)//所有左公式数值拼接
                                    {
                                        // Left term j reads from report arlBTid[j].
                                        string bTid = arlBTid[j].ToString();
                                        string leftRelrid = "1";
                                        string strExp = arrLeftComExp[j];
                                        // On the left side, the W check and the relrid read happen
                                        // before bracket removal, and the three-part check repeats
                                        // after RemoveMidBracket. When both match, the later read
                                        // sets leftRelrid.
                                        if (strExp.Split(',').Length == 2 && Regex.IsMatch(strExp, "W"))//服务端加上relrid
                                        {
                                            strExp += ",1";
                                        }
                                        if (strExp.Split(',').Length == 3)
                                        {
                                            leftRelrid = parser.GetRelRid(strExp);
                                            strExp = parser.RemoveNorW(strExp);
                                        }
                                        string addFlag = "+";
                                        if (j != 0)
                                        {
                                            addFlag = arlBSign[j - 1].ToString();
                                        }
                                        // Brackets are removed after the first relrid check.
                                        strExp = parser.RemoveMidBracket(strExp);
                                        if (strExp.Split(',').Length == 3)
                                        {
                                            leftRelrid = parser.GetRelRid(strExp);
                                            strExp = parser.RemoveNorW(strExp);
                                        }
                                        string trippleDot = "";
                                        if (Regex.IsMatch(strExp, @"\.{3}"))//校验公式有...
                                        {
                                            trippleDot = strExp;
                                            strExp = parser.ReplaceTrippleDot(strExp);
                                        }
                                        else
                                        {
                                            trippleDot = strExp;
                                        }
                                        // The unexpanded left row and column parts go into arlRow
                                        // and arlCol.
                                        arlRow.Add(trippleDot.Split(',')[0]);
                                        arlCol.Add(trippleDot.Split(',')[1]);
                                        arlLeftRelRid.Add(leftRelrid);
                                        string rowExp = strExp.Split(',')[0];
                                        string colExp = strExp.Split(',')[1];
                                        string[] arrRComExp = parser.RemoveComputeExp(rowExp);
                                        string[] arrCComExp = parser.RemoveComputeExp(colExp);
                                        double leftCellValue = 0;
                                        // Same three term shapes as on the right. A term with
                                        // several rows and several columns contributes 0.
                                        if (arrRComExp.Length == 1 || arrCComExp.Length == 1)
                                        {
                                            string leftRowOutStr = "+";
                                            string leftColOutStr = "+";
                                            if (arrRComExp.Length != 1 && arrCComExp.Length == 1)
                                            {
                                                //有复杂计算公式,则只取计算类型
                                                leftRowOutStr = parser.GetComputeExp(rowExp);
                                                char[] leftSymArr = leftRowOutStr.ToCharArray();
                                                string[] arrRComExp1 = parser.RemoveComputeExp(rowExp);
                                                leftTid = colExp;
                                                string highSign = "+";
                                                for (int i2 = 0; i2 < arrRComExp1.Length; i2++)
                                                {
                                                    rowExp = arrRComExp1[i2].ToString();
                                                    arlCellNode.Add(new CellNode(rowExp, leftTid, bTid, leftRelrid));
                                                    if (i2 != 0)
                                                    {
                                                        highSign = Convert.ToString(leftSymArr[i2 - 1]);
                                                    }
                                                    // The filter includes the left term's table id.
                                                    string filter = "tid='" + bTid + "' and rowid='" + rowExp + "' and colid='" + leftTid + "' and relrid='" + leftRelrid + "'";
                                                    string leftValueInCell = "0";
                                                    if (dtRptData.Select(filter).Length != 0)
                                                    {
                                                        string v_Type = Convert.ToString(dtRptData.Select(filter)[0]["v_Type"]);
                                                        string val = Convert.ToString(dtRptData.Select(filter)[0]["val"]);
                                                        leftValueInCell = parser.GetValByVType(val, v_Type);
                                                    }
                                                    // Left-to-right running evaluation, as on the right
                                                    // side.
                                                    string str = Convert.ToString(leftCellValue) + highSign + leftValueInCell;
                                                    leftCellValue = Evaluator.EvalToDouble(str);
                                                }
                                            }
                                            else if (arrRComExp.Length == 1 && arrCComExp.Length != 1)
                                            {
                                                leftColOutStr = parser.GetComputeExp(colExp);
                                                char[] leftSymArr = leftColOutStr.ToCharArray();
                                                string[] arrCComExp1 = parser.RemoveComputeExp(colExp);
                                                rowExp = rowExp;
                                                string highSign = "+";
                                                for (int i2 = 0; i2 < arrCComExp1.Length; i2++)
                                                {
                                                    leftTid = arrCComExp1[i2].ToString();
                                                    arlCellNode.Add(new CellNode(rowExp, leftTid, bTid, leftRelrid));
                                                    if (i2 != 0)
                                                    {
                                                        highSign = Convert.ToString(leftSymArr[i2 - 1]);
                                                    }
                                                    // Column-run filter with the left term's table id.
                                                    string filter = "tid='" + bTid + "' and colid='" + leftTid + "' and rowid='" + rowExp + "' and relrid='" + leftRelrid + "'";
                                                    string leftValueInCell = "0";
                                                    if (dtRptData.Select(filter).Length != 0)
                                                    {
                                                        string v_Type = Convert.ToString(dtRptData.Select(filter)[0]["v_Type"]);
                                                        string val = Convert.ToString(dtRptData.Select(filter)[0]["val"]);
                                                        leftValueInCell = parser.GetValByVType(val, v_Type);
                                                    }
                                                    string str = Convert.ToString(leftCellValue) + highSign + leftValueInCell;
                                                    leftCellValue = Evaluator.EvalToDouble(str);
                                                }
                                            }
                                            else
                                            {
                                                string highSign = "+";
                                                leftTid = colExp;
                                                rowExp = rowExp;
                                                // A single cell recorded with the left term's table
                                                // id.
                                                arlCellNode.Add(new CellNode(rowExp, leftTid, bTid, leftRelrid));
                                                string filter = "tid='" + bTid + "' and colid='" + leftTid + "' and rowid='" + rowExp + "' and relrid='" + leftRelrid + "'";
                                                string leftValueInCell = "0";
                                                if (dtRptData.Select(filter).Length != 0)
                                                {
                                                    string v_Type = Convert.ToString(dtRptData.Select(filter)[0]["v_Type"]);
                                                    string val = Convert.ToString(dtRptData.Select(filter)[0]["val"]);
                                                    leftValueInCell = parser.GetValByVType(val, v_Type);
                                                }

                                                string str = Convert.ToString(leftCellValue) + highSign + leftValueInCell;
                                                leftCellValue = Evaluator.EvalToDouble(str);
                                            }
                                        }
                                        // Each left term's value is appended with its operator
                                        // from arlBSign.
                                        strLftCmp += addFlag + leftCellValue;
                                    }
                                }
                                else
                                {
                                    strLftCmp = leftStr;
                                }
                                // The left side's string is evaluated once, after all its terms
                                // are appended.
                                leftFormulaValue = Evaluator.EvalToDouble(strLftCmp);

                                // Only a true result from IsAllEmptyValue on the built strings
                                // leads to an error lookup.
                                isAllEmpty = parser.IsAllEmptyValue(strRgtCmp, strLftCmp);
                                if (isAllEmpty)
                                {
                                    // Both table id lists are passed with the cell, relrid and
                                    // operator lists so the error can refer to cells across
                                    // reports. A null result adds nothing.
                                    RptCheckErr err = errDao.GetTableRelCheckError(uid, cid, gid, tid, ruleNode, compareFlag, rightFormulaValue, leftFormulaValue, arlTid, arlBTid,
                                        arlBRow, arlBCol, arlRow, arlCol, arlRightRelRid, arlLeftRelRid, arlSign, arlBSign, arlCellNode, dtAreaDfn, dtAreaDfnDisplay, dtCellMerge);
                                    if (err != null)
                                    {
                                        arlErr.Add(err);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Tags the exception with this rule line and rethrows it. Exceptions from the
                    // parsing and loading done before the try are not tagged.
                    ex.Data.Add("errDsc", strCdt);
                    throw ex;
                }
            }
            // Returns every error found across all rule lines and label pairs.
            return arlErr;
        }
        #endregion
    }
}
