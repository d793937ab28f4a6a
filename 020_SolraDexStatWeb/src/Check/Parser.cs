/*
 * Breaks check-rule formula strings into parts with regular expressions and string splits, and
 * rounds or rescales numbers for the checks. A formula is split on ';' into a main part and
 * replacement parts such as "H=" and "L=". The main part is broken on operators, brackets and
 * commas into row and column pieces, and ranges written as "a...b" are expanded to every integer
 * between. GetReplaceHRange and GetReplaceLRange expand ranges with ReplaceTrippleDot and tag each
 * piece with Z through GetReplaceRange. That Z tag is what GetStrReplacement looks for before it
 * evaluates a piece with Evaluator. The class keeps no state of its own, so its methods can be
 * called in any order.
 */
using SolraDex.Stat.Data;
using System.Collections;
using System.Text.RegularExpressions;
using System;
using SolraDex.Stat.Web.MeldaLin;
namespace SolraDex.Stat.Web.Check
{
    /// <summary>
    ///描述:校核管理分析器。屏蔽掉底层函数的差异，使客户端程序更简洁易读。
    ///表达式说明：阿拉伯数字代表行，英文字母代表列。
    ///             不带方括号的数字代表实际列表列举：[10,11,12]把它们之间的“，”替换为+即可。
    ///             带方括号的代表范围：[10＋ｚ]:代表从10列到真正的最后一列。
    ///             [s＋ｚ]:代表从s列到真正的最后一列。s代表一个英文字母。
    ///             [10-ｚ]:代表从10列到真正的最后一列。
    ///             [s-ｚ]:代表从s列到真正的最后一列。
    ///             [·...·]:代表循环，“·”中间一定是一个数字，“...”代表循环。比如[1...10]是从第1列到第10列。
    ///
    ///             W1,[2..s],W3,W4-W7,W11代表一个式子。它的最后一列代表单位名。
    ///             W代表读取某单位的记录。
    /// </summary>
    public class Parser
    {
        /// <summary>
        /// judge two string value is empty or not
        /// </summary>
        /// <param name="obj">string value</param>
        /// <param name="obj2">string value</param>
        /// <returns>true if any part is not zero</returns>
        public bool IsAllEmptyValue(string obj,string obj2)
        {
            // Every operator becomes ';' in both strings, and the two are joined with ';' so their
            // pieces are checked together. For "0+0" and "0" the pieces are 0, 0 and 0, so the
            // result is false. Any other piece makes it true, including an empty one left by a
            // leading sign.
            string reStr = Regex.Replace(obj , "[*/+-]",";");
            string reStr2 = Regex.Replace(obj2 , "[*/+-]",";");
            string tempOb = reStr +";"+ reStr2;
            string[] objArr = tempOb.Split(';');
            foreach (string o in objArr)
            {
                if (o.ToString() != "0")
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Convert to Int
        /// </summary>
        /// <param name="value">string value</param>
        /// <returns>Convert</returns>
        public int O2Int(object value)
        {
            // Convert.ToInt32 on an object gives 0 for null and throws FormatException for text
            // that is not a whole number.
            return Convert.ToInt32(value);
        }
        /// <summary>
        /// GetStrReplacement
        /// </summary>
        /// <param name="obj">string value</param>
        /// <returns>string</returns>
        public string GetStrReplacement(string obj)
        {
            // Splits on ',' and rebuilds the list with a ',' after each piece, so the final
            // Substring drops the last comma; an empty input comes back empty.
            string re = "";
            string[] strArr = obj.Split(',');
            foreach (string o in strArr)
            {
                string p = o;

                //去掉Z，Z代表参考行
                if (Regex.IsMatch(p , "Z"))
                {
                    // Picks the text around the Z. If the piece has '[' directly before digits and
                    // Z, it takes the text after the last '['; otherwise it takes the text before
                    // the first ']'. For "5+1Z]" the picked text is "5+1Z", which loses its Z and
                    // goes to Evaluator.
                    char s = ']';
                    string tempStr = "";
                    if (Regex.IsMatch(p , @"\[\d+Z"))
                    {
                        s = '[';
                        tempStr = p.Split(s)[p.Split(s).Length - 1];
                    }
                    else
                    {
                        s = ']';
                        tempStr = p.Split(s)[0];
                    }

                    string tempStr3 = Regex.Replace(tempStr, "Z", "");
                    string reStr = Evaluator.EvalToString(tempStr3);
                    // The evaluated text replaces every occurrence of the picked text in the
                    // piece; Regex.Escape keeps characters such as '+' and '[' literal in the
                    // pattern.
                    p= Regex.Replace(p , Regex.Escape(tempStr), reStr);
                }
                re= re+ p+ ",";
            }
            return re.Substring(0,re.Length-1);
        }
        /// <summary>
        /// 根据表达式类似[10]+[11]-[12]得到数字组成的string型数组的方法。比如把"[13]-[13+z]+[13-z]"分解成"13,13z,13z"三部分。在外面判断这三部分应该请求哪个返回数据集的方法。
        /// </summary>
        /// <param name="obj">表达式</param>
        /// <returns></returns>
        public string[] GetStrByComputeExp(string obj)
        {
            // Each "]op[" seam between bracketed terms becomes ';' before the brackets are
            // stripped, so operators inside one bracket stay with their term: "[13]-[13+z]+[13-z]"
            // gives "13", "13+z" and "13-z".
            obj = Regex.Replace(obj, @"\][*/+-]\[", ";");
            obj = RemoveMidBracket(obj);

            string[] arr = obj.Split(';');
            return arr;
        }
        /// <summary>
        /// 获得除去中括号的表达式计算结果
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public string GetOuterComputeExp(string obj)
        {
            // The alternatives are tried in order at each position, so a digit followed by an
            // operator is removed together with that operator. Only operators after a non-digit,
            // such as ']', survive: "[10]+[11]-[12]" gives "+-", while "10+11" gives "".
            obj = Regex.Replace(obj,@"\,|\d[*/+-]|\d|\.{3}|\[|\]|N|W","");
            return obj;
        }
        /// <summary>
        /// 根据规则获取校核规则表达式比较符的方法。
        /// </summary>
        /// <param name="checkfomula">表达式</param>
        /// <returns></returns>
        public string GetCompareExp(string checkfomula)
        {
            string re = string.Empty;
            // Returns the first entry of Expression.G_AryCompare, in that array's order, that
            // occurs in the formula. IndexOf must be above 0, so a comparator at the very start is
            // not counted; no match gives an empty string.
            foreach (string o in Expression.G_AryCompare)
            {
                if (checkfomula.IndexOf(o) > 0)
                {
                    re = o;
                    break;
                }
            }
            return re;
        }
        /// <summary>
        /// Without "...", the input is simply split on ','. With it, the text on each side of "..."
        /// is parsed whole as an int, so any non-numeric text there throws FormatException. "3...6"
        /// gives 3, 4, 5, 6: the filler counts up from the first number and holds |x−y|−1 values,
        /// so "3...4" gives just 3 and 4.
        /// </summary>
        public string[] GetReplaceRangeByRemoveTrippleDot(string obj)
        {
            string[] re;
            if (System.Text.RegularExpressions.Regex.IsMatch(obj, @"\.{3}"))
            {
                //把"..."替换为";"
                string tempobj = Regex.Replace(obj, @"\.{3}", ";");
                int tempposition = tempobj.IndexOf(';');
                int tempx = Convert.ToInt32(tempobj.Substring(0, tempposition));
                int tempy = Convert.ToInt32(tempobj.Substring(tempposition + 1));
                int tempz = Math.Abs(tempx - tempy);
                string tempstr = Convert.ToString(tempx);
                string tempstr2 = string.Empty;
                for (int tempi = 1; tempi < tempz; tempi++)
                {
                    tempstr = Convert.ToString(Convert.ToInt32(tempstr) + 1);
                    tempstr2 = tempstr2 + tempstr + ",";
                }
                // The leading ',' plus the trailing one from the loop put commas on both sides of
                // the filler, so replacing ';' joins both ends and the filler into one comma list.
                tempstr2 = "," + tempstr2;
                tempobj = Regex.Replace(tempobj, ";", tempstr2);
                re = tempobj.Split(',');
            }
            else
            {
                re = obj.Split(',');
            }
            return re;
        }
        /// <summary>
        /// Strips every number that has a nonzero digit, with any leading zeros, and leaves
        /// operators, brackets and other symbols: "[10]+[11]" gives "[]+[]". A lone "0" does not
        /// match and stays.
        /// </summary>
        public string GetComputeExp(string checkfomula)
        {
            //获取计算公式部分
            string tempExp = @"0*[1-9][0-9]*";
            string re = Regex.Replace(checkfomula, tempExp, "");
            return re;
        }
        public char[] GetComputeExpArray(string computeExp)
        {
            return computeExp.ToCharArray();
        }
        /// <summary>
        /// When obj has no 'H' anywhere, returns a one-element array holding obj unchanged.
        /// Otherwise the first ';' part containing "H=" gives a comma list whose items, with ranges
        /// expanded by ReplaceTrippleDot, are joined with '+' and split again by GetReplaceRange:
        /// "x;H=1,3...5" gives 1Z, 3Z, 4Z, 5Z. If 'H' appears but no part has "H=", the result is
        /// just "Z".
        /// </summary>
        public string[] GetReplaceHRange(string obj)
        {
            string temp=string.Empty;
            string[] re=new string[1];
            if(Regex.IsMatch(obj,"H"))
            {
                string[] tempH = Regex.Split(obj, ";");
                foreach (string o in tempH)
                {
                    if (Regex.IsMatch(o, "H="))
                    {
                        temp = o;
                        break;
                    }
                }
                temp = Regex.Replace(temp, "H=", "");
                string tempStr = "";
                string[] tempstrarr = temp.Split(',');
                foreach (string o in tempstrarr)
                {
                    if (Regex.IsMatch(o, @"\.{3}"))
                    {
                        tempStr = tempStr + "+" + ReplaceTrippleDot(o);
                    }
                    else
                    {
                        tempStr = tempStr + "+" + o;
                    }
                }
                // Each item was added with a leading '+', so the first one is trimmed here.
                tempStr = Regex.Replace(tempStr, @"^\+", "");
                temp = Regex.Replace(tempStr, @"\,", @"\+");
                re = GetReplaceRange(temp);
            }
            else
            {
                re[0] = obj;
            }
            return re;
        }
        /// <summary>
        /// Mirrors GetReplaceHRange for the "L=" part and is triggered by any 'L' in obj.
        /// </summary>
        public string[] GetReplaceLRange(string obj)
        {
            string temp = string.Empty;
            string[] re = new string[1];
            if (Regex.IsMatch(obj, "L"))
            {
                string[] tempH = Regex.Split(obj, ";");
                foreach (string o in tempH)
                {
                    if (Regex.IsMatch(o, "L="))
                    {
                        temp = o;
                        break;
                    }
                }
                temp = Regex.Replace(temp, "L=", "");
                string tempStr="";
                string[] tempstrarr=temp.Split(',');
                foreach (string o in tempstrarr)
                {
                    if (Regex.IsMatch(o, @"\.{3}"))
                    {
                        tempStr = tempStr + "+" + ReplaceTrippleDot(o);
                    }
                    else
                    {
                        tempStr = tempStr + "+" + o;
                    }
                }
                tempStr = Regex.Replace(tempStr, @"^\+", "");
                temp = Regex.Replace(tempStr, @"\,", @"\+");
                re = GetReplaceRange(temp);
            }
            else
            {
                re[0] = obj;
            }
            return re;
        }
        /// <summary>
        /// Splits on '+' and adds "Z" to each piece, the tag GetStrReplacement looks for: "10+11"
        /// gives 10Z and 11Z, and an empty string gives a single "Z".
        /// </summary>
        public string[] GetReplaceRange(string obj)
        {
            string[] tempArr=Regex.Split(obj,@"\+");
            for (int tempI = 0; tempI < tempArr.Length; tempI++)
            {
                tempArr[tempI] = tempArr[tempI] + "Z";
            }
            return tempArr;
        }
        /// <summary>
        /// RemoveSQuote
        /// </summary>
        /// <param name="obj">string value</param>
        /// <returns>string</returns>
        public string RemoveSQuote(string obj)
        {
            return Regex.Replace(obj, @"\'", "");
        }
        /// <summary>
        /// RemoveNorW
        /// </summary>
        /// <param name="obj">string value</param>
        /// <returns>string</returns>
        public string RemoveNorW(string obj)
        {
            // Only an N or W number followed by a comma is removed, so "W1,[2...5],W3" keeps its
            // trailing "W3".
            return Regex.Replace(obj, @"W[0-9]+\,|N[0-9]+\,", "");
        }
        /// <summary>
        /// RemoveComputeExp
        /// </summary>
        /// <param name="checkfomula">string value</param>
        /// <returns>split string value</returns>
        public string[] RemoveComputeExp(string checkfomula)
        {

            // The '-' at the end of the character class is literal, so all four operators split; a
            // leading sign yields an empty first element.
            return Regex.Split(checkfomula, "[*/+-]");
        }
        /// <summary>
        /// RemoveBigBracket
        /// </summary>
        /// <param name="obj">string value</param>
        /// <returns>string</returns>
        public string RemoveBigBracket(string obj)
        {
            return Regex.Replace(obj, @"\{|\}", "");
        }
        /// <summary>
        /// RemoveMidBracket
        /// </summary>
        /// <param name="obj">string value</param>
        /// <returns>string</returns>
        public string RemoveMidBracket (string obj)
        {
            return Regex.Replace(obj, @"\[|\]", "");
        }
        /// <summary>
        /// RemoveSmallBracket
        /// </summary>
        /// <param name="obj">string value</param>
        /// <returns>string</returns>
        public string RemoveSmallBracket(string obj)
        {
            return Regex.Replace(obj, @"\(|\)", "");
        }
        /// <summary>
        /// RemoveSpace
        /// </summary>
        /// <param name="obj">string value</param>
        /// <returns>string</returns>
        public string RemoveSpace(string obj)
        {
            // Only the plain space character is removed; tabs and other whitespace stay.
            return Regex.Replace(obj, " ", "");
        }
        /// <summary>
        /// 去掉替换表达式后面的H,L,HL等部分
        /// </summary>
        /// <param name="checkfomula">校核规则表达式</param>
        /// <returns>返回描述的方法</returns>
        public string RemoveReplaceExp(string checkfomula)
        {
            // Keeps only the text before the first ';' (all of it when there is none) and drops
            // every "H," and "L,", so "W1,H,[10]+[11];H=1...3" becomes "W1,[10]+[11]".
            checkfomula = checkfomula.Split(';')[0];
            checkfomula = Regex.Replace(checkfomula, "H,|L,", "");
            return checkfomula;
        }
        /// <summary>
        /// RemoveReplacePart
        /// </summary>
        /// <param name="checkfomula">表达式</param>
        /// <returns>string</returns>
        public string RemoveReplacePart(string checkfomula)
        {
            checkfomula = checkfomula.Split(';')[0];
            return checkfomula;
        }
        /// <summary>
        /// 替换三个点的方法（在此方法将替换任何含三个点的算术表达式）
        /// </summary>
        /// <param name="obj">待替换的对象</param>
        /// <returns>返回替换后的对象</returns>
        public string ReplaceTrippleDot(string obj)
        {
            //寻找";"
            string tempStr = System.Text.RegularExpressions.Regex.Replace(obj, @"\.{3}", ";");
            int tempI = tempStr.IndexOf(';');
            //把符号-替换为$;
            string tempReStr = Regex.Replace(tempStr, @"\-", @"$");
            tempReStr = Regex.Replace(tempReStr, @"\+", "#");
            string tempstr2 = "";
            string tempstr3 = "";
            string[] tempstr4 = tempReStr.Split(',');
            foreach (string o in tempstr4)
            {
                string tempstrp4 = "";
                string[] tempstr5 = o.Split('$');
                foreach (string p in tempstr5)
                {
                    string[] tempstr6 = p.Split('#');
                    foreach (string q in tempstr6)
                    {
                        // A term that still holds ';' was a range. The numbers before the first
                        // ';' and after the last one bound it, and the filler counts up from the
                        // first. "3;5" becomes "3+4+5", so "1+3...5" comes back as "1+3+4+5".
                        if (Regex.IsMatch(q, @"\;"))
                        {
                            tempstr2 = q;
                            int tempx = Convert.ToInt32(tempstr2.Split(';')[0]);
                            int tempy = Convert.ToInt32(tempstr2.Split(';')[tempstr2.Split(';').Length - 1]);
                            int tempz = Math.Abs(tempx - tempy);
                            string tempstr = Convert.ToString(tempx);
                            string tempstr8 = string.Empty;
                            for (int tempi = 1; tempi < tempz; tempi++)
                            {
                                tempstr = Convert.ToString(Convert.ToInt32(tempstr) + 1);
                                tempstr8 = tempstr8 + tempstr + "+";
                            }
                            tempstr8 = "+" + tempstr8;
                            tempstrp4 = tempstrp4 + tempstr2.Replace(";", tempstr8) + "+";
                        }
                        else
                        {
                            tempstrp4 = tempstrp4 + q + "+";
                        }
                    }
                    // Drops the trailing '+' of the sum. The '-' added next joins the part that
                    // follows; the last one is trimmed after the loop.
                    tempstrp4 = tempstrp4.Substring(0, tempstrp4.Length - 1);
                    tempstrp4 = tempstrp4 + "-";
                }
                // Drops the '-' added after the last minus part before the item is joined to the
                // result with a ','.
                tempstrp4 = tempstrp4.Substring(0,tempstrp4.Length-1);
                tempstr3 = tempstr3 + tempstrp4 + ",";
            }
            // Removes the last comma; an empty input ends as an empty string.
            tempstr3 = tempstr3.Substring(0, tempstr3.Length - 1);
            return tempstr3;
        }
        /// <summary>
        /// GetTidArray
        /// </summary>
        /// <param name="obj">string value</param>
        /// <returns>ArrayList</returns>
        public ArrayList GetTidArray(string obj)
        {
            ArrayList tidArray=new ArrayList();
            // As in GetStrByComputeExp, each "]op[" seam becomes ';'. After brackets and braces
            // are removed, the first comma item of each term is kept: "[a,b]+[c,d]" gives a and c.
            obj = Regex.Replace(obj,@"\][*/+-]\[",";");
            obj = RemoveMidBracket(obj);
            obj = RemoveBigBracket(obj);

            string[] tempArr = obj.Split(';');
            foreach (string o in tempArr)
            {
                tidArray.Add(o.Split(',')[0]);
            }
            return tidArray;
        }
        /// <summary>
        /// 把字符串转化为数组的方法
        /// </summary>
        /// <param name="obj">待转化字符串</param>
        /// <returns>转化成的数组</returns>
        public ArrayList ComStr2Arr(string obj)
        {
            // Adds one single-character string per character, in order; an empty input gives an
            // empty list.
            ArrayList tidArray = new ArrayList();

            string tempStr = obj;
            foreach (char o in tempStr)
            {
                tidArray.Add(o.ToString());
            }
            return tidArray;
        }
        /// <summary>
        /// GetTid
        /// </summary>
        /// <param name="obj">string value</param>
        /// <returns>string</returns>
        public string GetTid(string obj)
        {
            // Returns the first comma item that is exactly 36 characters long once brackets and
            // braces are removed, or an empty string when no item has that length.
            string tempStr = string.Empty;

            obj = RemoveMidBracket(obj);
            obj = RemoveBigBracket(obj);

            string[] tempArr = obj.Split(',');
            foreach (string o in tempArr)
            {
                if (o.Length == 36)
                {
                    tempStr = o;
                    break;
                }
            }
            return tempStr;
        }
        /// <summary>
        /// 去掉关键字的方法
        /// </summary>
        /// <param name="obj">如{12,13,14,15}[11]- - {11,12,13}[15]为对象</param>
        /// <param name="tidArray">去掉的关键字数组</param>
        /// <returns>返回去掉关键字的对象</returns>
        public string RemoveTidArray(string obj, ArrayList tidArray)
        {
            // Each entry plus ',' is used as an unescaped regular expression, and every match is
            // removed. Only values followed by a comma go: removing "12" turns "{12,13,14}" into
            // "{13,14}".
            foreach (string o in tidArray)
            {
                string tempStr = o + ",";
                obj = Regex.Replace(obj, tempStr, "");
            }
            return obj;
        }
        /// <summary>
        /// GetRelRid
        /// </summary>
        /// <param name="obj">string value</param>
        /// <returns>string</returns>
        public string GetRelRid(string obj)
        {
            string re = "";
            // Any 'W' in obj selects the first branch, and only the first comma item is used:
            // "W3,[10]" gives "-3", and "N3,[10]" gives "3".
            if (Regex.IsMatch(obj, "W"))
            {
                re = "-" + Regex.Replace(obj.Split(',')[0], "W", "");
            }
            else
            { 
                 re = Regex.Replace(obj.Split(',')[0], "N", "");
            }
            return re;
        }
        /// <summary>
        /// 根据单位级别除以相关单位倍数的方法
        /// </summary>
        /// <param name="val">被除的数</param>
        /// <param name="vtype">倍数的指数（10的幂）</param>
        /// <returns>返回除以倍数后的结果</returns>
        public string GetValByVType(string val, string vtype)
        {
            // Both inputs are parsed as doubles, so non-numeric text throws FormatException before
            // anything is evaluated. The divisor is 10 to the power vtype: val "1500" with vtype
            // "3" builds "1500/1000" for Evaluator.
            double tempVal = Convert.ToDouble(val);
            double tempVType = Convert.ToDouble(vtype);
            double tempDouble = Math.Pow(10, tempVType);
            string tempStr = val + @"/" + tempDouble;
            return Evaluator.EvalToString(tempStr);
        }
        /// <summary>
        /// GetVal
        /// </summary>
        /// <param name="val">double value</param>
        /// <returns>double</returns>
        public double GetVal(double val)
        {
            // Rounds to two decimals with halves away from zero, then has Evaluator scale the
            // value by 100: 0.125 becomes 0.13 and the text "0.13*100".
            val = Math.Round(val, 2 , MidpointRounding.AwayFromZero);
            string tempStr = val + "*" + Math.Pow(10, 2);
            return Evaluator.EvalToDouble(tempStr);
        }
        /// <summary>
        /// GetStandardVal
        /// </summary>
        /// <param name="val">double value</param>
        /// <returns>返回四舍五入后的数</returns>
        public double GetStandardVal(double val)
        {

            // Halves round away from zero: 0.125 becomes 0.13, and -0.125 becomes -0.13.
            val = Math.Round(val, 2, MidpointRounding.AwayFromZero);
            return val;
        }
        /// <summary>
        /// 通过C#的Round函数处理后的值
        /// </summary>
        /// <param name="val">数</param>
        /// <returns>返回通过C#的Round函数处理后的值</returns>
        public double ReDealVal(double val)
        {
            string tempstr = "";
            // Only values whose text contains a '.' are changed; whole numbers come back as
            // passed. The value is scaled by 100 through Evaluator, rounded to an integer with
            // halves away from zero, then scaled back by 0.01: 0.125 gives 12.5, then 13, then the
            // text "13*0.01".
            if (Regex.IsMatch(val.ToString(),@"\."))
             {
                tempstr = val+"*" + Math.Pow(10, 2);
                tempstr = Math.Round(Evaluator.EvalToDouble(tempstr), MidpointRounding.AwayFromZero) + "*" + Math.Pow(10, -2);
                val = Evaluator.EvalToDouble(tempstr);
            }
            return val;
        }
    }
}
