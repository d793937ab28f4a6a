/*
 * Builds the readable message for a failed report check. Each public Get...CheckError method first
 * passes both sides' results through Parser.ReDealVal. It then tests the sign of their difference
 * against the comparison operator. Only when the relation fails does it return an RptCheckErr
 * whose text names the cells involved; otherwise it returns null. The row, column and cross-table
 * variants turn the positions written in the formula into displayed numbers with getDisplayNum,
 * which reads area-definition, area-display and cell-merge tables. The cross-table variant loads
 * those tables itself for each template it names, and uses GetTNameArray to put each template's
 * cmpodr value into the text.
 */
using System;
using System.Collections;
using System.Data;
using SolraDex.Stat.Web.Check;
using SolraDex.Stat.Data;
using SolraDex.Stat.Web.DingZhi;

namespace SolraDex.Stat.Web.MeldaLin
{
    /// <summary>
    /// The class has no fields, so nothing carries over between calls and one instance can serve
    /// any number of checks; every result depends only on the arguments and on the queries the
    /// methods run.
    /// </summary>
    public class ErrorDao
    {
        /// <summary>
        /// 按行描述列 获得校验错误信息
        /// </summary>
        /// <param name="arrColDescL"></param>
        /// <param name="arrColDescR"></param>
        /// <param name="checkNode"></param>
        /// <param name="uid"></param>
        /// <param name="cid"></param>
        /// <param name="tid"></param>
        /// <param name="arrayCellNode"></param>
        /// <returns></returns>
        public RptCheckErr GetRowCheckError(string arrColDescL, string arrColDescR, string compareExp, RptCheckCdt checkNode, double leftResult, double rightResult, int i, string uid, string cid, string gid, string tid, ArrayList arrayCellNode, DataTable dtAreaDfn, DataTable dtAreaDfnDisplay, DataTable dtCellMerge)
        {
            //判断是否有报表错误
            Parser p = new Parser();
            // ReDealVal is applied before the difference is taken, so the comparison below and the
            // numbers printed in the message are the same adjusted values.
            leftResult = p.ReDealVal(leftResult);
            rightResult = p.ReDealVal(rightResult);
            // r is the signed gap left minus right, and the switch below reads only its sign or
            // whether it is zero; for example left 5 and right 7 give r = -2.
            double r = leftResult - rightResult;
            //获取校验公式
            string checkCdt = checkNode.checkCdt;
            //获取校验范围
            int checkScope = checkNode.checkScope;
            //获取校验类别
            int checkType = checkNode.checkType;
            //获取校验描述
            string checkDsc = checkNode.checkDsc;
            //校验错误信息
            string checkResult = "";
            //描述1
            string leftDesc = "";
            //描述2
            string rightDesc = "";
            // The first cell node supplies the area key relrid and the column used for the row
            // lookup. arrayCellNode must therefore hold at least one CellNode, or this index and
            // cast throw.
            int relrid = ((CellNode)arrayCellNode[0]).Relrid;

            int col = ((CellNode)arrayCellNode[0]).Col;
            // Turns the internal row i into the row number shown on the form. The first cell's
            // column picks the area and is the column in which merged cells are counted; if no
            // area matches, i is kept as is.
            i = this.getDisplayNum(relrid, col, i, dtAreaDfn, dtAreaDfnDisplay, dtCellMerge, "R");
            GetCheckDescAction check = new GetCheckDescAction();

            #region 行描述转换
            // The loop below splits arrColDescL into alternating runs. Characters that check.isNaN
            // rejects are gathered, parsed as a column number and mapped through getDisplayNum;
            // characters it accepts, such as separators, are copied unchanged.
            int index_rowDesc = 0;
            string temp_str = "";
            string rowDesc = "";
            // If isNaN rejects only digits, "3...5" is read as run 3, then run ..., then run 5; 3
            // and 5 are each replaced by their display numbers, and ... survives to be turned into
            // 到 below.
            for (int k = 0; k < arrColDescL.Length; ++k)
            {
                // Each inner while moves k past its run and stops at the end of the string. The
                // k-- that follows steps back one place, so the for loop's ++k lands on the first
                // character of the next run.
                while (!check.isNaN(arrColDescL.Substring(k, 1)))
                {
                    temp_str += arrColDescL.Substring(k, 1);
                    k++;
                    if (k == arrColDescL.Length)
                        break;
                }
                if (temp_str != "")
                {
                    k--;
                    // int.Parse throws on a run too long for an int, and this method has no catch,
                    // so such input ends the call with an exception.
                    index_rowDesc = int.Parse(temp_str);
                    temp_str = "";
                    // Column lookups pass row 1. The area chosen is therefore whichever area
                    // covers row 1 at that column, and merged cells are counted on row 1.
                    index_rowDesc = this.getDisplayNum(relrid, index_rowDesc, 1, dtAreaDfn, dtAreaDfnDisplay, dtCellMerge, "C");
                    rowDesc = rowDesc + index_rowDesc;
                }

                // If the previous run ended the string, k was stepped back onto its last
                // character; that character is rejected by the test here, so this loop adds
                // nothing and the for loop then ends.
                while (check.isNaN(arrColDescL.Substring(k, 1)))
                {
                    temp_str += arrColDescL.Substring(k, 1);
                    k++;
                    if (k == arrColDescL.Length)
                        break;
                }
                if (temp_str != "")
                {
                    k--;
                    rowDesc = rowDesc + temp_str;
                    temp_str = "";
                }
            }

            // An empty arrColDescL still produces the text 列 with no number in front of it.
            rowDesc += "列";

            // A range such as 3...5 becomes 3到5, and the sentence then speaks of the sum of the
            // values; without ... it speaks of a single value.
            if (rowDesc.IndexOf("...") > -1)
            {
                rowDesc = rowDesc.Replace("...", "到");
                leftDesc = "第" + i + "行第" + rowDesc + "的值的和";
            }
            else
            {
                leftDesc = "第" + i + "行第" + rowDesc + "的值";
            }
            // Minus signs in the description become 减. This runs before leftResult is appended, so
            // a negative result still shows its own minus sign.
            leftDesc = leftDesc.Replace("-", "减");


            // The right-hand description is built exactly as the left one, from arrColDescR, after
            // the shared scratch variables are reset.
            index_rowDesc = 0;
            temp_str = "";
            rowDesc = "";
            for (int k = 0; k < arrColDescR.Length; ++k)
            {
                while (!check.isNaN(arrColDescR.Substring(k, 1)))
                {
                    temp_str += arrColDescR.Substring(k, 1);
                    k++;
                    if (k == arrColDescR.Length)
                        break;
                }
                if (temp_str != "")
                {
                    k--;
                    index_rowDesc = int.Parse(temp_str);
                    temp_str = "";
                    index_rowDesc = this.getDisplayNum(relrid, index_rowDesc, 1, dtAreaDfn, dtAreaDfnDisplay, dtCellMerge, "C");
                    rowDesc = rowDesc + index_rowDesc;
                }

                while (check.isNaN(arrColDescR.Substring(k, 1)))
                {
                    temp_str += arrColDescR.Substring(k, 1);
                    k++;
                    if (k == arrColDescR.Length)
                        break;
                }
                if (temp_str != "")
                {
                    k--;
                    rowDesc = rowDesc + temp_str;
                    temp_str = "";
                }
            }
            rowDesc += "列";
            if (rowDesc.IndexOf("...") > -1)
            {
                rowDesc = rowDesc.Replace("...", "到");
                rightDesc = "第" + i + "行第" + rowDesc + "的值的和";
            }
            else
            {
                rightDesc = "第" + i + "行第" + rowDesc + "的值";
            }
            rightDesc = rightDesc.Replace("-", "减");
            #endregion

            string tag = "";
            string errTag = "";
            // A tag is set only when the stated relation does not hold. For example, >= with left
            // 5 and right 7 gives r = -2 < 0 and errTag 小于. An operator not listed here leaves
            // both tags empty, so no error is produced.
            switch (compareExp)
            {
                case ">":
                    if (r <= 0)
                    {
                        tag = " 应大于 ";
                        errTag = " 小于等于 ";
                    }
                    break;
                case "<":
                    if (r >= 0)
                    {
                        tag = " 应小于 ";
                        errTag = " 大于等于 ";
                    }
                    break;
                case ">=":
                    if (r < 0)
                    {
                        tag = " 应大于等于 ";
                        errTag = " 小于 ";
                    }
                    break;
                case "<=":
                    if (r > 0)
                    {
                        tag = " 应小于等于 ";
                        errTag = " 大于 ";
                    }
                    break;
                case "=":
                    if (r != 0)
                    {
                        tag = " 应等于 ";
                        errTag = " 不等于 ";
                    }
                    break;
                case "<>":
                    if (r == 0)
                    {
                        tag = " 应不等于 ";
                        errTag = " 等于 ";
                    }
                    break;
            }
            // The message reads left description, left value, the failing relation, right
            // description, right value, with no separators between them other than the spaces
            // inside errTag.
            if (tag + errTag != "")
                checkResult = leftDesc + leftResult + errTag + rightDesc + rightResult;
            #region 只列出当前信息，different error just one recond,this is no consideration section-Begin
            if (checkResult != "")
            {
                // Any remaining +, * or / anywhere in the whole message, descriptions and numbers
                // alike, is spelled out as a word with spaces around it.
                checkResult = checkResult.Replace("+", " 加 ").Replace("*", " 乘 ").Replace("/", " 除 ");
                // The error carries the check's description, its scope and type as strings, the
                // uid, cid and tid passed in, and the same ArrayList instance of cell nodes as its
                // range.
                RptCheckErr errInfo = new RptCheckErr();
                errInfo.checkDesc = checkDsc;
                errInfo.checkScope = Convert.ToString(checkScope);
                errInfo.checkType = Convert.ToString(checkType);
                errInfo.checkResult = checkResult;
                errInfo.cid = cid;
                errInfo.tid = tid;
                errInfo.uid = uid;
                errInfo.checkRange = arrayCellNode;
                return errInfo;
            }
            // null tells the caller that this check passed for row i.
            return null;
            #endregion
        }


        /// <summary>
        /// 按列描述行 获得校验错误信息
        /// </summary>
        /// <param name="arrRowDescL"></param>
        /// <param name="arrRowDescR"></param>
        /// <param name="checkNode"></param>
        /// <param name="uid"></param>
        /// <param name="cid"></param>
        /// <param name="tid"></param>
        /// <param name="arrayCellNode"></param>
        /// <returns></returns>
        public RptCheckErr GetColCheckError(string arrRowDescL, string arrRowDescR, string compareExp, RptCheckCdt checkNode, double leftResult, double rightResult, int i, string uid, string cid, string gid, string tid, ArrayList arrayCellNode, DataTable dtAreaDfn, DataTable dtAreaDfnDisplay, DataTable dtCellMerge)
        {
            //获取校验公式
            string checkCdt = checkNode.checkCdt;
            //获取校验范围
            int checkScope = checkNode.checkScope;
            //获取校验类别
            int checkType = checkNode.checkType;
            //获取校验描述
            string checkDsc = checkNode.checkDsc;
            //校验错误信息
            string checkResult = "";
            //描述1
            string leftDesc = "";
            //描述2
            string rightDesc = "";

            // The steps mirror GetRowCheckError with the two axes swapped: i is a column number
            // here, and the descriptions list row numbers.
            Parser p = new Parser();
            GetCheckDescAction check = new GetCheckDescAction();
            leftResult = p.ReDealVal(leftResult);
            rightResult = p.ReDealVal(rightResult);
            double r = leftResult - rightResult;

            int relrid = ((CellNode)arrayCellNode[0]).Relrid;

            // The first cell's row is used both to choose the area and as the row along which
            // merged cells are counted when column i is mapped.
            int row = ((CellNode)arrayCellNode[0]).Row;
            // If no area with this relrid contains column i at that row, or the area has no
            // display record, i stays unchanged.
            i = this.getDisplayNum(relrid, i, row, dtAreaDfn, dtAreaDfnDisplay, dtCellMerge, "C");

            #region 列描述转换
            // arrRowDescL is split the same way as in the row variant, but each numeric run is a
            // row number, mapped with type R and column 1.
            int index_colDesc = 0;
            string temp_str = "";

            string colDesc = "";
            for (int k = 0; k < arrRowDescL.Length; ++k)
            {
                while (!check.isNaN(arrRowDescL.Substring(k, 1)))
                {
                    temp_str += arrRowDescL.Substring(k, 1);
                    k++;
                    if (k == arrRowDescL.Length)
                        break;
                }
                if (temp_str != "")
                {
                    k--;
                    index_colDesc = int.Parse(temp_str);
                    temp_str = "";
                    // Row lookups pass column 1, so the area must cover column 1 and merged cells
                    // are counted in column 1 between the area's first row and this row.
                    index_colDesc = this.getDisplayNum(relrid, 1, index_colDesc, dtAreaDfn, dtAreaDfnDisplay, dtCellMerge, "R");
                    colDesc = colDesc + index_colDesc;
                }

                while (check.isNaN(arrRowDescL.Substring(k, 1)))
                {
                    temp_str += arrRowDescL.Substring(k, 1);
                    k++;
                    if (k == arrRowDescL.Length)
                        break;
                }

                if (temp_str != "")
                {
                    k--;
                    colDesc = colDesc + temp_str;
                    temp_str = "";
                }
            }
            // For example, with rows 2...4 and column i = 3 the left text becomes 第2到4行第3列值的和. A
            // single row 2 gives 第2行第3列的值.
            colDesc += "行";

            if (colDesc.IndexOf("...") > -1)
            {
                colDesc = colDesc.Replace("...", "到");
                leftDesc = "第" + colDesc + "第" + i + "列值的和";
            }
            else
            {
                leftDesc = "第" + colDesc + "第" + i + "列的值";
            }
            // Only the description is rewritten at this point; the numeric result is appended
            // later when the message is assembled.
            leftDesc = leftDesc.Replace("-", "减");

            // The right-hand description repeats the same split on arrRowDescR after the scratch
            // variables are reset.
            index_colDesc = 0;
            temp_str = "";
            colDesc = "";
            for (int k = 0; k < arrRowDescR.Length; ++k)
            {
                while (!check.isNaN(arrRowDescR.Substring(k, 1)))
                {
                    temp_str += arrRowDescR.Substring(k, 1);
                    k++;
                    if (k == arrRowDescR.Length)
                        break;
                }
                if (temp_str != "")
                {
                    k--;
                    index_colDesc = int.Parse(temp_str);
                    temp_str = "";
                    index_colDesc = this.getDisplayNum(relrid, 1, index_colDesc, dtAreaDfn, dtAreaDfnDisplay, dtCellMerge, "R");
                    colDesc = colDesc + index_colDesc;
                }


                while (check.isNaN(arrRowDescR.Substring(k, 1)))
                {
                    temp_str += arrRowDescR.Substring(k, 1);
                    k++;
                    if (k == arrRowDescR.Length)
                        break;
                }
                if (temp_str != "")
                {
                    k--;
                    colDesc = colDesc + temp_str;
                    temp_str = "";
                }
            }
            colDesc += "行";
            if (colDesc.IndexOf("...") > -1)
            {
                colDesc = colDesc.Replace("...", "到");
                rightDesc = "第" + colDesc + "第" + i + "列值的和";
            }
            else
            {
                rightDesc = "第" + colDesc + "第" + i + "列的值";
            }

            rightDesc = rightDesc.Replace("-", "减");

            #endregion

            string tag = "";
            string errTag = "";
            // The operator table is the same as in the row variant. For example, = with left 10
            // and right 10 passes, while <> with those values yields errTag 等于.
            switch (compareExp)
            {
                case ">":
                    if (r <= 0)
                    {
                        tag = " 应大于 ";
                        errTag = " 小于等于 ";
                    }
                    break;
                case "<":
                    if (r >= 0)
                    {
                        tag = " 应小于 ";
                        errTag = " 大于等于 ";
                    }
                    break;
                case ">=":
                    if (r < 0)
                    {
                        tag = " 应大于等于 ";
                        errTag = " 小于 ";
                    }
                    break;
                case "<=":
                    if (r > 0)
                    {
                        tag = " 应小于等于 ";
                        errTag = " 大于 ";
                    }
                    break;
                case "=":
                    if (r != 0)
                    {
                        tag = " 应等于 ";
                        errTag = " 不等于 ";
                    }
                    break;
                case "<>":
                    if (r == 0)
                    {
                        tag = " 应不等于 ";
                        errTag = " 等于 ";
                    }
                    break;
            }
            // As in the row variant, the numeric results are appended right after each description
            // when the message is assembled.
            if (tag + errTag != "")
                checkResult = leftDesc + leftResult + errTag + rightDesc + rightResult;
            #region 只列出当前信息，different error just one recond,this is no consideration section-Begin
            if (checkResult != "")
            {
                checkResult = checkResult.Replace("+", " 加 ").Replace("*", " 乘 ").Replace("/", " 除 ");
                RptCheckErr errInfo = new RptCheckErr();
                errInfo.checkDesc = checkDsc;
                errInfo.checkScope = Convert.ToString(checkScope);
                errInfo.checkType = Convert.ToString(checkType);
                errInfo.checkResult = checkResult;
                errInfo.cid = cid;
                errInfo.tid = tid;
                errInfo.uid = uid;
                errInfo.checkRange = arrayCellNode;
                return errInfo;
            }
            // null means the column check passed.
            return null;
            #endregion
        }

        /// <summary>
        /// 获取行列公式错误信息
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="cid"></param>
        /// <param name="gid"></param>
        /// <param name="tid"></param>
        /// <param name="checkNode"></param>
        /// <param name="compareExp"></param>
        /// <param name="leftResult"></param>
        /// <param name="rightResult"></param>
        /// <param name="arrRowDescL"></param>
        /// <param name="arrColDescL"></param>
        /// <param name="arrRowDescR"></param>
        /// <param name="arrColDescR"></param>
        /// <param name="arrRelRidL"></param>
        /// <param name="arrRelRidR"></param>
        /// <param name="arrCellNode"></param>
        /// <returns></returns>
        public RptCheckErr GetRowColCheckError(string uid, string cid, string gid, string tid, RptCheckCdt checkNode, String compareExp, double leftResult, double rightResult, ArrayList arrRowDescL, ArrayList arrColDescL, ArrayList arrRowDescR, ArrayList arrColDescR, ArrayList arrRelRidL, ArrayList arrRelRidR, ArrayList computeOuterExpCharL, ArrayList computeOuterExpCharR, ArrayList arrCellNode, DataTable dtAreaDfn, DataTable dtAreaDfnDisplay, DataTable dtCellMerge)
        {
            // Unlike the row and column variants, this method prints the row and column texts
            // exactly as given. It does not map them through getDisplayNum, and it receives the
            // area tables without reading them.
            Parser p = new Parser();
            leftResult = p.ReDealVal(leftResult);
            rightResult = p.ReDealVal(rightResult);
            double r = leftResult - rightResult;
            //获取校验公式
            string checkCdt = checkNode.checkCdt;
            //获取校验范围
            int checkScope = checkNode.checkScope;
            //获取校验类别
            int checkType = checkNode.checkType;
            //获取校验描述
            string checkDsc = checkNode.checkDsc;
            //校验错误信息
            string checkResult = "";
            //单个左描述
            string leftTempDesc = "";
            //单个右描述
            string rightTempDesc = "";
            //左描述拼接
            string tempDescL = "";
            //右描述拼接
            string tempDescR = "";
            // arrRowDescL, arrColDescL and arrRelRidL are read at the same index, so each must be
            // at least as long as arrRowDescL. computeOuterExpCharL[i-1] holds the operator
            // between item i-1 and item i.
            for (int i = 0; i < arrRowDescL.Count; ++i)
            {
                string outerCharTemp = "";
                string descTemp = "";
                string rowDesc = arrRowDescL[i].ToString();
                string colDesc = arrColDescL[i].ToString();
                int relrid = Convert.ToInt32(arrRelRidL[i]);
                // The first item has no leading operator. Only - is turned into words here; any
                // other operator is kept as a sign and spelled out by the final Replace.
                if (i != 0)
                {
                    outerCharTemp = computeOuterExpCharL[i - 1].ToString();
                    if(outerCharTemp == "-")
                    {
                        outerCharTemp = " 减 ";
                    }
                }
                descTemp = "第" + rowDesc + "行第" + colDesc + "列";
                // A negative relrid marks a supplementary item, shown by its absolute value minus
                // one; for example relrid -3 gives 补充资料第2个单元格. A relrid of 0 or more keeps the row
                // and column text.
                if (relrid < 0)
                {
                    string idx = relrid.ToString();
                    idx = idx.Replace("-","");
                    int idx_i = Convert.ToInt32(idx)-1;
                    descTemp = "补充资料第" + idx_i + "个单元格";
                }
                // The suffix is added to the accumulated text after each item. For example, items
                // 3/2 and 4/2 joined by + give 第3行第2列的值+第4行第2列的值 before the value is appended.
                tempDescL = tempDescL + outerCharTemp + descTemp;
                // After ... has been replaced it is gone from the accumulated text. The sum suffix
                // is therefore added only on an iteration whose own item brings a new ..., and 的值
                // is added otherwise.
                if(tempDescL.IndexOf("...")>-1)
                {
                    tempDescL = tempDescL.Replace("...", "到") + "值的和";
                }else
                {
                    tempDescL += "的值";
                }

                leftTempDesc = tempDescL;
            }
            // With no left items the text is just the number, so the message still reads value,
            // relation, value.
            if (tempDescL != "")
            {
                tempDescL += leftResult;
            }
            else
            {
                tempDescL = Convert.ToString(leftResult);
            }
            //右端描述值拼接
            for (int i = 0; i < arrRowDescR.Count; ++i)
            {
                string outerCharTemp = "";
                string descTemp = "";
                string rowDesc = arrRowDescR[i].ToString();
                string colDesc = arrColDescR[i].ToString();
                int relrid = Convert.ToInt32(arrRelRidR[i]);
                if (i != 0)
                {
                    outerCharTemp = computeOuterExpCharR[i - 1].ToString();
                    if (outerCharTemp == "-")
                    {
                        outerCharTemp = " 减 ";
                    }
                }
                descTemp = "第" + rowDesc + "行第" + colDesc + "列";
                if (relrid < 0)
                {
                        string idx = relrid.ToString();
                        idx = idx.Replace("-","");
                        int idx_i = Convert.ToInt32(idx)-1;
                        descTemp = "补充资料第" + idx_i + "个单元格";
                }

                // The same accumulation rule applies here, so each right-hand item carries its own
                // 的值 or 值的和 suffix.
                tempDescR = tempDescR + outerCharTemp + descTemp;
                if (tempDescR.IndexOf("...") > -1)
                {
                    tempDescR = tempDescR.Replace("...", "到") + "值的和";
                }
                else
                {
                    tempDescR += "的值";
                }
                rightTempDesc = tempDescR;
            }
            if (tempDescR != "")
            {
                tempDescR += rightResult;
            }
            else
            {
                tempDescR = Convert.ToString(rightResult);
            }
            string tag = "";
            string errTag = "";
            // The relation test is the same as in the other variants; an unknown operator again
            // yields no error.
            switch (compareExp)
            {
                case ">":
                    if (r <= 0)
                    {
                        tag = " 应大于 ";
                        errTag = " 小于等于 ";
                    }
                    break;
                case "<":
                    if (r >= 0)
                    {
                        tag = " 应小于 ";
                        errTag = " 大于等于 ";
                    }
                    break;
                case ">=":
                    if (r < 0)
                    {
                        tag = " 应大于等于 ";
                        errTag = " 小于 ";
                    }
                    break;
                case "<=":
                    if (r > 0)
                    {
                        tag = " 应小于等于 ";
                        errTag = " 大于 ";
                    }
                    break;
                case "=":
                    if (r != 0)
                    {
                        tag = " 应等于 ";
                        errTag = " 不等于 ";
                    }
                    break;
                case "<>":
                    if (r == 0)
                    {
                        tag = " 应不等于 ";
                        errTag = " 等于 ";
                    }
                    break;
            }
            // The values are already inside tempDescL and tempDescR, so only the relation word is
            // placed between the two texts.
            if (tag + errTag != "")
                checkResult = tempDescL + errTag +tempDescR ;

            #region 只列出当前信息，different error just one recond,this is no consideration section-Begin

            if (checkResult != "")
            {
                // + and / written in the formula, and * as well, become words here; a - between
                // items was already converted in the loops.
                checkResult = checkResult.Replace("+", " 加 ").Replace("*", " 乘 ").Replace("/", " 除 ");
                RptCheckErr errInfo = new RptCheckErr();
                errInfo.checkDesc = checkDsc;
                errInfo.checkResult = checkResult;
                errInfo.checkScope = Convert.ToString(checkScope);
                errInfo.checkType = Convert.ToString(checkType);
                errInfo.uid = uid;
                errInfo.cid = cid;
                errInfo.tid = tid;
                // The returned range is the caller's own ArrayList of cell nodes, not a copy made
                // here.
                errInfo.checkRange = arrCellNode;
                return errInfo;

            }

            // null means the left and right results satisfy compareExp.
            return null;
            #endregion
        }



        /// <summary>
        /// 跨表取数校验提示信息
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="cid"></param>
        /// <param name="gid"></param>
        /// <param name="tid"></param>
        /// <param name="checkNode"></param>
        /// <param name="compareExp"></param>
        /// <param name="leftResult"></param>
        /// <param name="rightResult"></param>
        /// <param name="tidArrayL"></param>
        /// <param name="tidArrayR"></param>
        /// <param name="arrRowDescL"></param>
        /// <param name="arrColDescL"></param>
        /// <param name="arrRowDescR"></param>
        /// <param name="arrColDescR"></param>
        /// <param name="arrRelRidL"></param>
        /// <param name="arrRelRidR"></param>
        /// <param name="arrCellNode"></param>
        /// <returns></returns>
        public RptCheckErr GetTableRelCheckError(string uid, string cid, string gid, string tid, RptCheckCdt checkNode, String compareExp, double leftResult, double rightResult, ArrayList tidArrayL,ArrayList tidArrayR, ArrayList arrRowDescL, ArrayList arrColDescL, ArrayList arrRowDescR, ArrayList arrColDescR, ArrayList arrRelRidL, ArrayList arrRelRidR, ArrayList computeOuterExpCharL, ArrayList computeOuterExpCharR, ArrayList arrCellNode, DataTable dtAreaDfn, DataTable dtAreaDfnDisplay, DataTable dtCellMerge)
        {
            // These three tables are reloaded for each non-supplementary item below and are what
            // getDisplayNum receives, instead of the dtAreaDfn, dtAreaDfnDisplay and dtCellMerge
            // arguments. They start empty, and getDisplayNum returns the raw number for an empty
            // area table.
            DataTable dtAdfn = new DataTable();
            DataTable dtAdfnDisplay = new DataTable();
            DataTable dtCM = new DataTable();
            Parser p = new Parser();
            leftResult = p.ReDealVal(leftResult);
            rightResult = p.ReDealVal(rightResult);
            double r = leftResult - rightResult;
            //获取校验公式
            string checkCdt = checkNode.checkCdt;
            //获取校验范围
            int checkScope = checkNode.checkScope;
            //获取校验类别
            int checkType = checkNode.checkType;
            //获取校验描述
            string checkDsc = checkNode.checkDsc;
            //校验错误信息
            string checkResult = "";
            //表名数组
            ArrayList tNameArrayL = new ArrayList();
            ArrayList tNameArrayR = new ArrayList();
            // Template names are fetched up front with one query per tid, so tNameArrayL[i]
            // belongs to tidArrayL[i]; the right side gets its own list.
            tNameArrayL = GetTNameArray(tidArrayL);
            tNameArrayR = GetTNameArray(tidArrayR);
            GetCheckDescAction check = new GetCheckDescAction();
            //左描述拼接
            string tempDescL = "";
            //单个左描述
            string leftTempDesc = "";
            //单个右描述
            string rightTempDesc = "";
            #region 左右单元格描述转换
            // The loop count comes from tidArrayL. tNameArrayL, arrRowDescL, arrColDescL and
            // arrRelRidL are read at the same index, so each must be at least that long.
            for (int i = 0; i < tidArrayL.Count; ++i)
            {
                string outerCharTemp = "";
                string descTemp = "";
                string tname = tNameArrayL[i].ToString();
                string rowDesc1 = arrRowDescL[i].ToString();
                string colDesc1 = arrColDescL[i].ToString();
                string tid1 = tidArrayL[i].ToString();

                int relrid = Convert.ToInt32(arrRelRidL[i]);
                string rowDesc = "";
                //补充指标取行列描述
                if (relrid < 0)
                {
                    // Supplementary items use the same numbering as in GetRowColCheckError; for
                    // example relrid -1 gives 补充资料第0个单元格, and no table is queried for them.
                    string idx = relrid.ToString();
                    idx = idx.Replace("-", "");
                    int idx_i = Convert.ToInt32(idx) - 1;
                    rowDesc = "补充资料第" + idx_i + "个单元格";
                }
                else
                {
                    int index_rowDesc = 0;
                    int index_colDesc = 0;
                    string temp_str = "";
                    string temp_str_col = "";

                    // The area definitions, their display records and the merged cells are loaded
                    // by this item's own tid, with single quotes doubled inside the quoted
                    // literal.
                    string sql = "select * from Stat_RptAreaDfn where tid='" + tid1.Replace("'", "''") + "'";
                    // A failing query is caught and ignored. The variable then keeps the table
                    // loaded for an earlier item, or the initial empty table.
                    try
                    {
                        dtAdfn = DataSource.ExecuteQuery(sql);
                    }
                    catch
                    {

                    }
                    sql = "select * from Stat_RptAreaDfnDisplay where tid='" + tid1.Replace("'", "''") + "'";
                    try
                    {
                        dtAdfnDisplay = DataSource.ExecuteQuery(sql);
                    }
                    catch
                    {

                    }
                    sql = "select * from stat_cellmerge where tid='" + tid1.Replace("'", "''") + "'";
                    try
                    {
                        dtCM = DataSource.ExecuteQuery(sql);
                    }
                    catch
                    {
                    }
                    // Any exception raised during conversion drops the partial text and uses the
                    // raw row and column text instead. Examples are int.Parse on an oversized run,
                    // or a non-integer value in the loaded tables.
                    try
                    {
                        //描述转换
                        rowDesc += "第";
                        // Row runs are mapped with type R and column 1, and column runs with type
                        // C and row 1, so each axis is looked up on the first line of the other
                        // axis.
                        for (int k = 0; k < rowDesc1.Length; ++k)
                        {
                            while (!check.isNaN(rowDesc1.Substring(k, 1)))
                            {
                                temp_str += rowDesc1.Substring(k, 1);
                                k++;
                                if (k == rowDesc1.Length)
                                    break;
                            }
                            if (temp_str != "")
                            {
                                k--;
                                index_rowDesc = int.Parse(temp_str);
                                temp_str = "";
                                index_rowDesc = this.getDisplayNum(relrid, 1, index_rowDesc, dtAdfn, dtAdfnDisplay, dtCM, "R");
                                rowDesc = rowDesc + index_rowDesc;
                            }

                            while (check.isNaN(rowDesc1.Substring(k, 1)))
                            {
                                temp_str += rowDesc1.Substring(k, 1);
                                k++;
                                if (k == rowDesc1.Length)
                                    break;
                            }
                            if (temp_str != "")
                            {
                                k--;
                                rowDesc = rowDesc + temp_str;
                                temp_str = "";
                            }
                        }
                        rowDesc += "行";

                        rowDesc += "第";
                        //描述转换
                        for (int k = 0; k < colDesc1.Length; ++k)
                        {
                            while (!check.isNaN(colDesc1.Substring(k, 1)))
                            {
                                temp_str_col += colDesc1.Substring(k, 1);
                                k++;
                                if (k == colDesc1.Length)
                                    break;
                            }
                            if (temp_str_col != "")
                            {
                                k--;
                                index_colDesc = int.Parse(temp_str_col);
                                temp_str_col = "";
                                // Column numbers go through the same area and merge lookup as
                                // rows, with the axes swapped, using this item's freshly loaded
                                // tables.
                                index_colDesc = this.getDisplayNum(relrid, index_colDesc, 1, dtAdfn, dtAdfnDisplay, dtCM, "C");
                                rowDesc = rowDesc + index_colDesc;
                            }
                            while (check.isNaN(colDesc1.Substring(k, 1)))
                            {
                                temp_str_col += colDesc1.Substring(k, 1);
                                k++;
                                if (k == colDesc1.Length)
                                    break;
                            }
                            if (temp_str_col != "")
                            {
                                k--;
                                rowDesc = rowDesc + temp_str_col;
                                temp_str_col = "";
                            }

                        }
                        // At this point rowDesc holds both parts, for example 第2行第3列, with display
                        // numbers in place of the formula's positions.
                        rowDesc += "列";
                    }
                    catch
                    {
                        // The fallback reuses the formula's row and column text exactly as
                        // written, including any ..., which later becomes 到.
                        rowDesc = "第" + rowDesc1 + "行第" + colDesc1 + "列";
                    }
                }
                if (i != 0)
                {
                    outerCharTemp = computeOuterExpCharL[i - 1].ToString();
                    if (outerCharTemp == "-")
                    {
                        outerCharTemp = " 减 ";
                    }
                }
                // Each item reads 第, then the template name, then 表中, then the cell text; for a
                // template whose cmpodr is A this gives 第A表中第2行第3列.
                descTemp = "第" + tname + "表中" + rowDesc;
                tempDescL = tempDescL + outerCharTemp + descTemp;
                // The suffix rule is the same as in GetRowColCheckError: 值的和 only on the iteration
                // that introduces ..., and 的值 otherwise.
                if (tempDescL.IndexOf("...") > -1)
                {
                    tempDescL = tempDescL.Replace("...", "到") + "值的和";
                }
                else
                {
                    tempDescL += "的值";
                }
                leftTempDesc = tempDescL;

            }
            // An empty tidArrayL leaves only the numeric left result in the text.
            if (tempDescL != "")
            {
                tempDescL += leftResult;
            }
            else
            {
                tempDescL = Convert.ToString(leftResult);
            }
            string tempDescR = "";
            // The right side repeats the left-side steps with tidArrayR and its parallel lists. It
            // shares the three table variables, so a failed query here leaves tables from the
            // previous item, which may be a left-side item.
            for (int i = 0; i < tidArrayR.Count; ++i)
            {
                string outerCharTemp = "";
                string descTemp = "";
                string tname = tNameArrayR[i].ToString();
                string rowDesc1 = arrRowDescR[i].ToString();
                string colDesc1 = arrColDescR[i].ToString();
                string tid2 = tidArrayR[i].ToString();

                int relrid = Convert.ToInt32(arrRelRidR[i]);
                string rowDesc = "";
                //补充指标取行列描述
                if (relrid < 0)
                {
                    string idx = relrid.ToString();
                    idx = idx.Replace("-", "");
                    int idx_i = Convert.ToInt32(idx) - 1;
                    rowDesc = "补充资料第" + idx_i + "个单元格";
                }
                else
                {
                    // The right item's templates are queried by tid2 just as the left item's were,
                    // replacing the tables used for the previous item.
                    string sql = "select * from Stat_RptAreaDfn where tid='" + tid2.Replace("'", "''") + "'";
                    try
                    {
                        dtAdfn = DataSource.ExecuteQuery(sql);
                    }
                    catch
                    {

                    }
                    sql = "select * from Stat_RptAreaDfnDisplay where tid='" + tid2.Replace("'", "''") + "'";
                    try
                    {
                        dtAdfnDisplay = DataSource.ExecuteQuery(sql);
                    }
                    catch
                    {

                    }
                    sql = "select * from stat_cellmerge where tid='" + tid2.Replace("'", "''") + "'";
                    try
                    {
                        dtCM = DataSource.ExecuteQuery(sql);
                    }
                    catch
                    {
                    }
                    int index_rowDesc = 0;
                    int index_colDesc = 0;
                    string temp_str = "";
                    string temp_str_col = "";
                    // The same fallback to raw row and column text applies if any step of the
                    // right-hand conversion throws.
                    try
                    {
                        //描述转换
                        rowDesc += "第";
                        for (int k = 0; k < rowDesc1.Length; ++k)
                        {
                            while (!check.isNaN(rowDesc1.Substring(k, 1)))
                            {
                                temp_str += rowDesc1.Substring(k, 1);
                                k++;
                                if (k == rowDesc1.Length)
                                    break;
                            }
                            if (temp_str != "")
                            {
                                k--;
                                index_rowDesc = int.Parse(temp_str);
                                temp_str = "";
                                index_rowDesc = this.getDisplayNum(relrid, 1, index_rowDesc, dtAdfn, dtAdfnDisplay, dtCM, "R");
                                rowDesc = rowDesc + index_rowDesc;
                            }

                            while (check.isNaN(rowDesc1.Substring(k, 1)))
                            {
                                temp_str += rowDesc1.Substring(k, 1);
                                k++;
                                if (k == rowDesc1.Length)
                                    break;
                            }
                            if (temp_str != "")
                            {
                                k--;
                                rowDesc = rowDesc + temp_str;
                                temp_str = "";
                            }
                        }
                        rowDesc += "行";

                        rowDesc += "第";
                        //描述转换
                        for (int k = 0; k < colDesc1.Length; ++k)
                        {
                            while (!check.isNaN(colDesc1.Substring(k, 1)))
                            {
                                temp_str_col += colDesc1.Substring(k, 1);
                                k++;
                                if (k == colDesc1.Length)
                                    break;
                            }
                            if (temp_str_col != "")
                            {
                                k--;
                                index_colDesc = int.Parse(temp_str_col);
                                temp_str_col = "";
                                index_colDesc = this.getDisplayNum(relrid, index_colDesc, 1, dtAdfn, dtAdfnDisplay, dtCM, "C");
                                rowDesc = rowDesc + index_colDesc;
                            }
                            while (check.isNaN(colDesc1.Substring(k, 1)))
                            {
                                temp_str_col += colDesc1.Substring(k, 1);
                                k++;
                                if (k == colDesc1.Length)
                                    break;
                            }
                            if (temp_str_col != "")
                            {
                                k--;
                                rowDesc = rowDesc + temp_str_col;
                                temp_str_col = "";
                            }

                        }
                        rowDesc += "列";
                    }
                    catch
                    {
                        rowDesc = "第" + rowDesc1 + "行第" + colDesc1 + "列";
                    }
                }
                if (i != 0)
                {
                    outerCharTemp = computeOuterExpCharR[i - 1].ToString();
                    if (outerCharTemp == "-")
                    {
                        outerCharTemp = " 减 ";
                    }
                }
                descTemp = "第" + tname + "表中" + rowDesc;
                tempDescR = tempDescR + outerCharTemp + descTemp;
                if (tempDescR.IndexOf("...") > -1)
                {
                    tempDescR = tempDescR.Replace("...", "到") + "值的和";
                }
                else
                {
                    tempDescR += "的值";
                }
                rightTempDesc = tempDescR;
            }
            // As on the left, with no right items the text is only the number.
            if (tempDescR != "")
            {
                tempDescR += rightResult;
            }
            else
            {
                tempDescR = Convert.ToString(rightResult);
            }
            #endregion
            string tag = "";
            string errTag = "";
            // The relation test matches the other variants; for example < with left 3 and right 3
            // gives r = 0 and errTag 大于等于.
            switch (compareExp)
            {
                case ">":
                    if (r <= 0)
                    {
                        tag = " 应大于 ";
                        errTag = " 小于等于 ";
                    }
                    break;
                case "<":
                    if (r >= 0)
                    {
                        tag = " 应小于 ";
                        errTag = " 大于等于 ";
                    }
                    break;
                case ">=":
                    if (r < 0)
                    {
                        tag = " 应大于等于 ";
                        errTag = " 小于 ";
                    }
                    break;
                case "<=":
                    if (r > 0)
                    {
                        tag = " 应小于等于 ";
                        errTag = " 大于 ";
                    }
                    break;
                case "=":
                    if (r != 0)
                    {
                        tag = " 应等于 ";
                        errTag = " 不等于 ";
                    }
                    break;
                case "<>":
                    if (r == 0)
                    {
                        tag = " 应不等于 ";
                        errTag = " 等于 ";
                    }
                    break;
            }
            // The layout is the left text with its value, the relation word, then the right text
            // with its value.
            if (tag + errTag != "")
                checkResult = tempDescL + errTag + tempDescR;

            #region 只列出当前信息，different error just one recond,this is no consideration section-Begin
            if (checkResult != "")
            {
                // Arithmetic signs left in the combined message are spelled out as words before
                // the error record is built.
                checkResult = checkResult.Replace("+", " 加 ").Replace("*", " 乘 ").Replace("/", " 除 ");
                RptCheckErr errInfo = new RptCheckErr();
                errInfo.checkScope = Convert.ToString(checkScope);
                errInfo.checkType = Convert.ToString(checkType);
                errInfo.checkDesc = checkDsc;
                errInfo.checkResult = checkResult;
                errInfo.uid = uid;
                errInfo.cid = cid;
                errInfo.tid = tid;
                errInfo.checkRange = arrCellNode;
                return errInfo;

            }
            return null;
            #endregion
        }

        /// <summary>
        /// 根据 tid，获取表名 cmpodr
        /// </summary>
        /// <param name="tidArray"></param>
        /// <returns></returns>
        private ArrayList GetTNameArray(ArrayList tidArray)
        {
            // The output has one entry per input tid in the same order; a repeated tid is simply
            // queried again.
            ArrayList tNameArray = new ArrayList();
            // foreach casts each element to string, so an element of any other type throws
            // InvalidCastException.
            foreach (string tid in tidArray)
            {
                // A null tid is left null and concatenates as an empty literal; otherwise single
                // quotes are doubled. top 1 keeps only the first cmpodr found.
                string sql_tname = "select top 1 cmpodr from Stat_RptTemplates Where tid='" + (tid == null ? tid : tid.Replace("'", "''")) + "'";
                // ToString is called on the scalar result directly, so every tid needs a result
                // that is not null.
                string cNameC = DataSource.ExecuteScalar(sql_tname).ToString();//根据tid取得到cname
                tNameArray.Add(cNameC);
            }
            return tNameArray;
        }

        /// <summary>
        /// 获取状态说明行 列对应的displayrownum displaycolnum
        /// </summary>
        /// <param name="relrid"></param>
        /// <param name="colid"></param>
        /// <param name="rowid"></param>
        /// <param name="dtAreaDfn"></param>
        /// <param name="dtAreaDfnDisplay"></param>
        /// <param name="dtCellMerge"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public int getDisplayNum(int relrid, int colid, int rowid, DataTable dtAreaDfn, DataTable dtAreaDfnDisplay, DataTable dtCellMerge, string type)
        {
            string sSql = "";
            int diaplayID = 0;
            // The fallback result is the input number itself: rowid for R and colid for C. Any
            // other type starts at 0 and is never changed by the code below.
            if (type == "R")
            {
                diaplayID = rowid;
            }
            if (type == "C")
            {
                diaplayID = colid;
            }
            //获取表模型
            if (dtAreaDfn.Rows.Count > 0)
            {
                // Only areas with this relrid are considered. The filter uses DataTable.Select
                // expression syntax with the value written as a quoted literal.
                sSql = "relrid='" + relrid + "'";
                if (dtAreaDfn.Select(sSql).Length > 0)
                {
                    // Every matching area is visited. The last one that contains the cell and has
                    // a display record decides the result.
                    foreach (DataRow row in dtAreaDfn.Select(sSql))
                    {
                        // RelCol, RelRow, RowNum and ColNum must hold integer text, or int.Parse
                        // throws.
                        string strRelCol = row["RelCol"].ToString();
                        int relCol = int.Parse(strRelCol);
                        strRelCol = row["RelRow"].ToString();
                        int relRow = int.Parse(strRelCol);
                        strRelCol = row["RowNum"].ToString();
                        int rowNum = int.Parse(strRelCol);
                        strRelCol = row["ColNum"].ToString();
                        int colNum = int.Parse(strRelCol);
                        // An area covers rows relRow to relRow + rowNum - 1 and columns relCol to
                        // relCol + colNum - 1; for example relRow 4 with rowNum 3 accepts rows 4,
                        // 5 and 6.
                        if (rowid >= relRow && rowid < relRow + rowNum && colid >= relCol && colid < relCol + colNum)
                        {
                            // The display record is looked up by the area's origin, and only its
                            // first match is used.
                            sSql = "relrid='" + relrid + "' AND RelRow='" + relRow + "' AND RelCol='" + relCol + "'";
                            if (dtAreaDfnDisplay.Select(sSql).Length > 0)
                            {
                                DataRow rowDisplay = dtAreaDfnDisplay.Select(sSql)[0];
                                strRelCol = rowDisplay["displayColNum"].ToString();
                                int displayColNum = int.Parse(strRelCol);
                                strRelCol = rowDisplay["displayRowNum"].ToString();
                                int displayRowNum = int.Parse(strRelCol);
                                if (type == "C")
                                {
                                    // This counts merge records on the same row from the area's
                                    // first column up to colid inclusive and subtracts them. For
                                    // example, displayColNum 2, relCol 5, colid 8 and one merge
                                    // record give 2 + 8 - 5 - 1 = 4.
                                    sSql = "relrid='" + relrid + "' AND colid>='" + relCol + "' AND rowid='" + rowid + "'  AND colid<='" + colid + "'";
                                    int cMergeCounts = dtCellMerge.Select(sSql).Length;
                                    diaplayID = displayColNum + colid - relCol - cMergeCounts;
                                }
                                if (type == "R")
                                {
                                    // The row version counts merge records in the same column from
                                    // relRow up to rowid. For example, displayRowNum 1, relRow 3,
                                    // rowid 6 and no merges give 1 + 6 - 3 = 4.
                                    sSql = "relrid='" + relrid + "' AND colid='" + colid + "' AND rowid>='" + relRow + "' AND rowid<='" + rowid + "'";
                                    int cMergeCounts = dtCellMerge.Select(sSql).Length;
                                    diaplayID = displayRowNum + rowid - relRow - cMergeCounts;
                                }
                            }

                        }
                    }
                }
            }
            // If no area covers the cell, or none has a display record, the fallback chosen at the
            // top is returned unchanged.
            return diaplayID;
        }
    }
}
