/*
 * Saves the cell calculation rules for one report, identified by Tid, from the multi-line Compt
 * request text. GetComputeRCDfn uses Parser to split each non-empty line into two sides around a
 * comparison operator and to collect the H and L value lists. GetRLCompute then expands the
 * formula over every H and L pair into delete-and-insert statements for Stat_RptComputeRCDfn,
 * separated by '#'. Execute appends these to a batch that starts with a delete from
 * stat_rptcomputercdfn for the tid, leaving out statements already in the batch. It runs the batch
 * in one ExecuteNonQuery call and then puts a new DataSource in the context for the view.
 */
using System;
using System.Web;
using NVelocity.Context;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Stat.Web.Util;
using SolraDex.Stat.Web.Check;
using System.Text.RegularExpressions;

namespace SolraDex.Stat.Web.DingZhi
{
    class SetColorAction : Action
    {
        /// <summary>
        /// Execute
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        /// <param name="form"></param>
        /// <param name="mapping"></param>
        /// <returns></returns>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string tid = "";
            string compt = "";
            string forward = "success";
            // A missing or empty Tid leaves tid as an empty string, and the batch is still built
            // and run with that value.
            if ((request["Tid"] ?? "") != "")
            {
                tid = request["Tid"].ToString();
            }
            if ((request["Compt"] ?? "") != "")
            {
                compt = request["Compt"].ToString();
            }           
           
            // The batch opens by clearing this tid's rows; doubling single quotes keeps the tid
            // inside its SQL literal.
            string computeSql = " delete from stat_rptcomputercdfn where tid='{0}' ";
            computeSql = string.Format(computeSql, tid.Replace("'", "''"));
            if (compt != "")
            {
                // Windows line endings are normalised so that splitting on "\n" gives one formula
                // per line; blank lines are skipped below.
                compt = compt.Replace("\r\n",  "\n");
                string[] strArray = System.Text.RegularExpressions.Regex.Split(compt, "\n");
                foreach (string str in strArray)
                {
                    if (str != "")
                    {
                        // A line that fails to parse or convert stops the save, so the stored
                        // rules stay as they were.
                        try
                        {
                            string sql = GetComputeRCDfn(str, tid);
                            // The formula comes back as one statement per H and L pair, separated
                            // by '#'.
                            string[] arrStr=sql.Split('#');
                            for (int i = 0; i < arrStr.Length; i++)
                            {
                                // Any statement whose text already occurs in the batch is removed,
                                // so repeated pairs or repeated formula lines do not add the same
                                // delete and insert twice.
                                if (computeSql.IndexOf(arrStr[i]) > -1)
                                {
                                    sql = sql.Replace(arrStr[i], "");
                                }
                            }

                            // Each statement begins with a space, so dropping the separators still
                            // leaves the statements apart in the batch.
                            sql = sql.Replace("#", "");
                            computeSql += sql;
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                    }
                }
            }
            
            //修改数据库中的表
            DataSource.ExecuteNonQuery(computeSql);
            // By this point the deletion and every formula's statements have been sent to the
            // database in a single call.
            form.Ctx.Put("dataSource", new DataSource());
            return mapping.FindForward(forward);
        }
        /// <summary>
        /// 取得计算公式
        /// </summary>
        /// <param name="ComputeFomulaSource"></param>
        /// <param name="tid"></param>
        /// <returns></returns>
        public string GetComputeRCDfn(string ComputeFomulaSource,string tid)
        {
            string sql = "";
            // Execute never passes an empty formula, because it skips empty lines before calling
            // this method.
            if (ComputeFomulaSource == "")
            {
                return "";
            }

            //定义校验语法分析器
            Parser mParser = new Parser();

            //前台逗号全部去掉后得到的串
            string pSource;
            //比较表达式
            string CompareExp;
            //左边式
            string leftTotalSide;
            //右边式
            string rightTotalSide;
            //所有的H的可能取值的集合
            string[] RHRange;
            //所有的L的可能取值的集合
            string[] RLRange;

            pSource = ComputeFomulaSource;

            // The operator found here is used as a regex pattern to split the formula into its
            // left and right sides.
            CompareExp = mParser.GetCompareExp(pSource);

            // These arrays are the values substituted for H and L in GetRLCompute; each H value is
            // paired with every L value.
            RHRange = mParser.GetReplaceHRange(pSource);
            RLRange = mParser.GetReplaceLRange(pSource);

            //将替换部分(<...>)全部移除
            pSource = mParser.RemoveReplacePart(pSource);

            //双等号两边的表式式
            string[] totalSide = System.Text.RegularExpressions.Regex.Split(pSource, CompareExp);

            // This needs at least two parts. A formula without the comparison operator throws
            // here, and the caller stops the save.
            leftTotalSide = totalSide[0];
            rightTotalSide = totalSide[1];

            sql = GetRLCompute(tid, RHRange, RLRange, leftTotalSide, rightTotalSide);
            // Drops the space and '#' after the final statement, so callers can split on '#'
            // without an empty last piece. If no H or L values exist, the string is empty,
            // Substring throws, and the save stops.
            sql=sql.Substring(0, sql.Length-2);
            return sql;
        }

        /// <summary>
        /// 获取左右公式的计算公式
        /// </summary>
        /// <param name="RHRange"></param>
        /// <param name="RLRange"></param>
        /// <param name="lTotalSide"></param>
        /// <param name="rTotalSide"></param>
        /// <returns></returns>
        public string GetRLCompute(string tid, string[] RHRange, string[] RLRange, string lTotalSide, string rTotalSide)
        {
            // Loops over H values in the outer loop and L values in the inner loop. Each pair adds
            // one statement followed by '#', in that order.
            string sql = "";
            //定义校验语法分析器
            Parser mParser = new Parser();
            //对RLRange的替换
            foreach (string rh in RHRange)
            {
                // Each H value is substituted into fresh copies of both sides, and
                // GetStrReplacement then reworks the substituted text; a side without an uppercase
                // H is kept as it is.
                string left = lTotalSide;
                if (System.Text.RegularExpressions.Regex.IsMatch(left, "H"))
                {
                    left = System.Text.RegularExpressions.Regex.Replace(left, "H", rh);
                    left = mParser.GetStrReplacement(left);
                }
                string right = rTotalSide;
                if (System.Text.RegularExpressions.Regex.IsMatch(right, "H"))
                {
                    right = System.Text.RegularExpressions.Regex.Replace(right, "H", rh);
                    right = mParser.GetStrReplacement(right);
                }
                // i counts L values under the current H and restarts for each H; it is incremented
                // before use, so the first L value writes inpfrq 1.
                int i = 0;
                foreach (string rl in RLRange)
                {
                    string leftSide = left;
                    if (System.Text.RegularExpressions.Regex.IsMatch(leftSide, "L"))
                    {
                        leftSide = System.Text.RegularExpressions.Regex.Replace(leftSide, "L", rl);
                        leftSide = mParser.GetStrReplacement(leftSide);
                    }
                    string rightSide = right;
                    if (System.Text.RegularExpressions.Regex.IsMatch(rightSide, "L"))
                    {
                        rightSide = System.Text.RegularExpressions.Regex.Replace(rightSide, "L", rl);
                        rightSide = mParser.GetStrReplacement(rightSide);
                    }
                    // These stay -1 unless the left side is a single [..] term.
                    int rowID = -1;
                    int colID = -1;
                    int ket_data_id = -1;
                    if (System.Text.RegularExpressions.Regex.IsMatch(leftSide, @"^\[") && System.Text.RegularExpressions.Regex.IsMatch(leftSide, @"\]$"))
                    {
                        rowID = 1;
                        leftSide = mParser.RemoveMidBracket(leftSide);
                        string[] bracketArray = System.Text.RegularExpressions.Regex.Split(leftSide, @"\,");
                        // There are three forms. N3,5,7 gives row 3, column 5, ket 7. W3,5,7 gives
                        // row -3. A plain 5,7 gives column 5 and ket 7 with row 1. The N and W
                        // tests look at the whole text, not only the first field.
                        if (System.Text.RegularExpressions.Regex.IsMatch(leftSide, "N"))
                        {
                            rowID = System.Convert.ToInt32(System.Text.RegularExpressions.Regex.Replace(bracketArray[0], "N", ""));

                            colID = System.Convert.ToInt32(bracketArray[1]);
                            ket_data_id = System.Convert.ToInt32(bracketArray[2]);
                        }
                        else
                            if (System.Text.RegularExpressions.Regex.IsMatch(leftSide, "W"))
                            {
                                rowID = System.Convert.ToInt32(System.Text.RegularExpressions.Regex.Replace(bracketArray[0], "W", ""));
                                // Putting "-" in front of the parsed number makes the row
                                // negative, so W4 gives -4.
                                rowID = System.Convert.ToInt32("-" + rowID);

                                colID = System.Convert.ToInt32(bracketArray[1]);
                                ket_data_id = System.Convert.ToInt32(bracketArray[2]);
                            }
                            else
                            {
                                colID = System.Convert.ToInt32(bracketArray[0]);
                                ket_data_id = System.Convert.ToInt32(bracketArray[1]);
                            }
                    }
                    // rightComputeStr stays empty unless the right side starts with '[' and ends
                    // with ']'.
                    string rightComputeStr = "";
                    if (System.Text.RegularExpressions.Regex.IsMatch(rightSide, @"^\[") && System.Text.RegularExpressions.Regex.IsMatch(rightSide, @"\]$"))
                    {
                        // bfrq starts at "1" and is not reset for each bracket, so a bracket
                        // without an N or W prefix reuses the value from an earlier bracket.
                        string bfrq = "1";
                        //右边所有[...]的数组
                        string[] bracketStrArray = mParser.GetStrByComputeExp(rightSide);
                        //右边[..]外的计算符集合
                        string outComputeExp = mParser.GetOuterComputeExp(rightSide);
                        // Operator j-1 of this list joins bracket j to the text built so far; the
                        // first bracket uses "+".
                        char[] outComputeExpArray = mParser.GetComputeExpArray(outComputeExp);
                        for (int j = 0; j < bracketStrArray.Length; j++)
                        {
                            string comString = bracketStrArray[j];

                            comString = mParser.RemoveMidBracket(comString);
                            // An N prefix sets bfrq and removes the first field, so N2,a,b gives
                            // bfrq "2" and leaves "a,b". A W prefix does the same with a minus
                            // sign, so W2,a,b gives "-2".
                            if (System.Text.RegularExpressions.Regex.IsMatch(comString, "N"))
                            {
                                string str1 = comString.Split(',')[0] + ",";
                                string comStr1 = System.Text.RegularExpressions.Regex.Replace(comString, "N", "");
                                bfrq = comStr1.Substring(0, comStr1.IndexOf(','));
                                comString = comString.Replace(str1, "");
                            }
                            if (System.Text.RegularExpressions.Regex.IsMatch(comString, "W"))
                            {
                                string str2 = comString.Split(',')[0] + ",";
                                string comStr2 = System.Text.RegularExpressions.Regex.Replace(comString, "W", "");
                                bfrq = "-" + comStr2.Substring(0, comStr2.IndexOf(','));
                                comString = comString.Replace(str2, "");
                            }
                            string oneComputeExp = "+";
                            if (j != 0)
                            {
                                oneComputeExp = outComputeExpArray[j - 1].ToString();
                            }
                            // Once any prefix is removed, a bracket with fewer than two fields
                            // throws here and stops the save.
                            string oneBracketNa = comString.Split(',')[0];
                            string oneBracketCs = comString.Split(',')[1];
                            //如果中间含有3个以上连续的点,视为“到”,进行替换
                            if (System.Text.RegularExpressions.Regex.IsMatch(oneBracketNa, @"\.{3}"))
                            {
                                oneBracketNa = mParser.ReplaceTrippleDot(oneBracketNa);
                            }
                            if (System.Text.RegularExpressions.Regex.IsMatch(oneBracketCs, @"\.{3}"))
                            {
                                oneBracketCs = mParser.ReplaceTrippleDot(oneBracketCs);
                            }

                            // RemoveComputeExp splits a field on its operators; more than one
                            // piece means the field lists several values.
                            string[] oneBracketNaArray = mParser.RemoveComputeExp(oneBracketNa);
                            string[] oneBracketCsArray = mParser.RemoveComputeExp(oneBracketCs);
                            //如果是一个的话，无可换行部分
                            if (oneBracketNaArray.Length == 1 || oneBracketCsArray.Length == 1)
                            {
                                string oneBracketNaComExp = "+"; string oneBracketCsComExp = "+";
                                string oneExpression = "";
                                // When the first field has several pieces and the second has one,
                                // one bracket is written per piece. With first field a+b, second c
                                // and bfrq 1, the result is [1,a,c]+[1,b,c].
                                if (oneBracketNaArray.Length != 1 && oneBracketCsArray.Length == 1)
                                {
                                    //如果不为1则有换行部分，此时应该是纵栏不等于一个的话
                                    oneBracketNaComExp = mParser.GetComputeExp(oneBracketNa);
                                    char[] oneBracketNaComExpArray = oneBracketNaComExp.ToCharArray();
                                    string[] oneBracketNaArrayTemp = mParser.RemoveComputeExp(oneBracketNa);
                                    string oneBracketCsArrayTemp = oneBracketCs;
                                    string oneComputeExpTemp = "+";
                                    for (int k = 0; k < oneBracketNaArrayTemp.Length; k++)
                                    {
                                        if (k != 0)
                                        {
                                            oneComputeExpTemp = System.Convert.ToString(oneBracketNaComExpArray[k - 1]);
                                        }
                                        // For k = 0, a non-empty rightComputeStr is extended with
                                        // "+", which is the starting value of oneComputeExpTemp.
                                        oneExpression = "[" + bfrq + "," + oneBracketNaArrayTemp[k] + "," + oneBracketCsArrayTemp + "]";
                                        if (rightComputeStr == "")
                                        {
                                            rightComputeStr = oneExpression;
                                        }
                                        else
                                        {
                                            rightComputeStr = rightComputeStr + oneComputeExpTemp + oneExpression;
                                        }
                                    }
                                }
                                else if (oneBracketNaArray.Length == 1 && oneBracketCsArray.Length != 1)
                                {
                                    //条件可以参考上面相反的
                                    //如果不为1则有换行部分，此时应该是横栏不等于一个的话
                                    oneBracketCsComExp = mParser.GetComputeExp(oneBracketCs);
                                    char[] oneBracketCsComExpArray = oneBracketCsComExp.ToCharArray();
                                    string[] oneBracketCsArrayTemp = mParser.RemoveComputeExp(oneBracketCs);
                                    string oneBracketNaArrayTemp = oneBracketNa;
                                    string oneComputeExpTemp = "+";
                                    for (int k = 0; k < oneBracketCsArrayTemp.Length; k++)
                                    {
                                        if (k != 0)
                                        {
                                            oneComputeExpTemp = System.Convert.ToString(oneBracketCsComExpArray[k - 1]);
                                        }
                                        oneExpression = "[" + bfrq + "," + oneBracketNaArrayTemp + "," + oneBracketCsArrayTemp[k] + "]";
                                        if (rightComputeStr == "")
                                        {
                                            rightComputeStr = oneExpression;
                                        }
                                        else
                                        {
                                            rightComputeStr = rightComputeStr + oneComputeExpTemp + oneExpression;
                                        }
                                    }
                                }
                                else
                                {
                                    //获取公式
                                    oneExpression = "[" + bfrq + "," + oneBracketNa + "," + oneBracketCs + "]";
                                    // When both fields are single pieces, the bracket is appended
                                    // whole, joined by its outer operator. For example, [1,x,y]
                                    // followed by [2,a,b] with "-" gives [1,x,y]-[2,a,b].
                                    if (rightComputeStr == "")
                                    {
                                        rightComputeStr = oneExpression;
                                    }
                                    else
                                    {
                                        rightComputeStr = rightComputeStr + oneComputeExp + oneExpression;
                                    }
                                }

                            }
                        }
                    }
                    i = i + 1;

                    // Deleting the matching row before the insert means saving a formula again
                    // replaces its rows instead of adding more. The format arguments fill relrid
                    // with rowID, rowid with colID, colid with ket_data_id and inpfrq with i.
                    string computeSql = @" delete from Stat_RptComputeRCDfn where tid='{0}' and relrid='{1}' and rowid='{2}' and colid='{3}' and inpfrq='{4}'
                                        insert into Stat_RptComputeRCDfn select '{0}','{1}','{2}','{3}','{4}','{5}' ";
                    // Only tid and the built expression need quote doubling; the other four values
                    // are integers.
                    computeSql = string.Format(computeSql, (tid ?? "").Replace("'", "''"), rowID, colID, ket_data_id, i, rightComputeStr.Replace("'", "''"));
                    // The trailing '#' is the separator that Execute splits on and that
                    // GetComputeRCDfn trims from the end.
                    sql = sql + computeSql +"#";
                }
            }

            return sql;
        }
    }
}
