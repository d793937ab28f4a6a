/*
 * Provides string helpers for a formula notation. In it, terms in square brackets are joined by
 * the operators * / + -, ";" separates a trailing replacement part that holds H= and L= lists,
 * "a...b" stands for a run of whole numbers, and N or W prefixes mark row numbers. The methods
 * work through regular expressions and splitting. Arithmetic on the resulting text is handed to
 * Evaluator.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections;

namespace SolraDex.XTDZ.Data
{
    public partial class Parser
    {

        /**
         * 判断集合中每个值是否为零
         */
        public bool IsAllEmptyValue(string obj, string obj2)
        {

            // Each operator becomes ";" so that both expressions split into their operands. The
            // result is true as soon as any token is not exactly "0". So "0+0" with "0*5" gives
            // true, and "0" with "0-0" gives false. The check compares text, so "0.0" and an empty
            // operand both count as non-zero.
            obj = Regex.Replace(obj, "[*/+-]", ";");
            obj2 = Regex.Replace(obj2, "[*/+-]", ";");


            string outExp = obj + ";" + obj2;
            string[] outExpArr = outExp.Split(';');
            foreach (string s in outExpArr)
            {
                if (s.ToString() != "0")
                {
                    return true;
                }
            }
            return false;
        }

        public int O2Int(object value)
        {
            // Convert.ToInt32 returns 0 for null and throws FormatException for text that isn't an
            // integer.
            return Convert.ToInt32(value);
        }

        /**
         * 获取所有含替换符的替换词
         * @param obj 计算表达式
         * @return 正则表达式规则“[]你好[Z]” 替换词为你好，Z表示星期几
         */
        public string GetStrReplacement(string obj)
        {
            // Only comma items that contain Z are rewritten. If the item has "[" followed by
            // digits and then Z, the text after the last "[" is taken. Otherwise the text before
            // the first "]" is taken. Z is removed from that text, the rest is evaluated, and the
            // result replaces that text in the item. Items are joined again with commas, and the
            // final comma is dropped, so empty input returns "".
            string s = "";
            foreach (string o in obj.Split(','))
            {
                string objTemp = o;
                if (Regex.IsMatch(objTemp, "Z"))
                {
                    char splitStr = '[';
                    string strValue = "";
                    if (Regex.IsMatch(objTemp, "\\[\\d+Z"))
                    {
                        splitStr = '[';
                        strValue = objTemp.Split(splitStr)[objTemp.Split(splitStr).Length - 1];
                    }
                    else
                    {
                        splitStr = ']';
                        strValue = objTemp.Split(splitStr)[0];
                    }
                    string str = Regex.Replace(strValue, "Z", "");
                    str = Evaluator.EvalToString(str);

                    // strValue is escaped, so characters like "+" or "(" in it match literally.
                    objTemp = Regex.Replace(objTemp, Regex.Escape(strValue), str);
                }
                s = s + objTemp + ",";
            }

            return s.Substring(0, s.Length - 1); ;
        }

        /**
         * 获取所有外部计算公式
         */
        public string[] GetStrByComputeExp(string obj)
        {
            // Only an operator that sits between "]" and "[" splits terms, so operators inside a
            // term stay where they are. For example, "[a,1]+[b,2]" becomes "[a,1;b,2]", then
            // "a,1;b,2", giving "a,1" and "b,2".
            obj = Regex.Replace(obj, @"\][*/+-]\[", ";");
            obj = RemoveMidBracket(obj);
            string[] outComputeExp = obj.Split(';');
            return outComputeExp;
        }


        /// <summary>
        /// 获取所有外部计算公式字段
        /// </summary>
        /// <param name="obj">公式</param>
        public string GetOuterComputeExp(string obj)
        {
            // This removes commas, a digit directly followed by an operator, all remaining digits,
            // "...", brackets, and the letters N and W. For example, "[N3,5]+[W2,7]" is reduced to
            // "+".
            obj = Regex.Replace(obj, @"\,|\d[*/+-]|\d|\.{3}|\[|\]|N|W", "");
            return obj;
        }


        public string GetCompareExp(string checkfomula)
        {
            // The test is IndexOf > 0, so a sign found at the very start is ignored. Signs are
            // tried in the order of G_AryCompare, and the first one found is returned. When none
            // is found, the result is string.Empty.
            foreach (string comparesign in Expression.G_AryCompare)
            {
                if (checkfomula.IndexOf(comparesign) > 0)
                {
                    return comparesign;
                }
            }
            return string.Empty;
        }

        public string[] GetReplaceRangeByRemoveTrippleDot(string obj)
        {
            string[] retArray;
            // The whole string must be "start...end", or Convert.ToInt32 throws. For example,
            // "3...6" becomes "3;6". The loop runs for i = 1 and 2 and adds 4 and 5, which gives
            // "3,4,5,6". The loop always counts up from start, so "3...4" gives "3,4". Text
            // without "..." is just split on commas.
            if (Regex.IsMatch(obj, @"\.{3}"))
            {
                string newstr = Regex.Replace(obj, @"\.{3}", ";");
                int dotIndex = newstr.IndexOf(';');

                int start = Convert.ToInt32(newstr.Substring(0, dotIndex));
                int end = Convert.ToInt32(newstr.Substring(dotIndex + 1));
                int range = Math.Abs((start - end));
                string intnum = Convert.ToString(start);
                string temp = string.Empty;
                for (int i = 1; i < range; i++)
                {
                    intnum = Convert.ToString(Convert.ToInt32(intnum) + 1);
                    temp = temp + intnum + ",";
                }
                temp = "," + temp;
                newstr = Regex.Replace(newstr, ";", temp);
                retArray = newstr.Split(',');
            }
            else
            {
                retArray = obj.Split(',');

            }
            return retArray;

        }

        /// <summary>
        /// 得到计算表达式
        /// </summary>
        public string GetComputeExp(string checkfomula)
        {
            // Only runs of digits are removed, so "12+3*4" becomes "+*". Brackets, commas and
            // letters stay.
            string keyset = "[0-9]+";
            string computeExp = Regex.Replace(checkfomula, keyset, "");
            return computeExp;

        }

        public char[] GetComputeExpArray(string computeExp)
        {
            return computeExp.ToCharArray();
        }

        //解析H公式替换区间
        public string[] GetReplaceHRange(string obj)
        {
            string hstr = string.Empty;
            string[] retStr = new string[1] ;
            // The test looks for H anywhere in obj, but the list is read only from the first ";"
            // section that contains "H=". If there is no such section, hstr stays empty.
            if (Regex.IsMatch(obj, @"H"))
            {
                string[] hreplaceArray = Regex.Split(obj, ";");
                foreach (string o in hreplaceArray)
                {
                    if (Regex.IsMatch(o, @"H="))
                    {
                        hstr = o;
                        break;
                    }
                }
                hstr = Regex.Replace(hstr, @"H=", "");
                string temReplaceStr = "";
                string[] dotRangeArray = hstr.Split(',');
                foreach (string o in dotRangeArray)
                {
                    // Each comma item is joined with "+", and items with "..." are expanded first.
                    // For example, "H=1,3...5" becomes "1+3+4+5" before it is passed to
                    // GetReplaceRange.
                    if (Regex.IsMatch(o, @"\.{3}"))
                    {
                        temReplaceStr = temReplaceStr + "+" + ReplaceTrippleDot(o);
                    }
                    else
                    {
                        temReplaceStr = temReplaceStr + "+" + o;
                    }
                }
                temReplaceStr = Regex.Replace(temReplaceStr, @"^\+", "");
                hstr = Regex.Replace(temReplaceStr, @"\,", @"\+");
                retStr = GetReplaceRange(hstr);
            }
            else
            {
                // Without H, the input comes back unchanged as the only element.
                retStr[0] = obj;

            }
            return retStr;
        }
        //解析L公式替换区间
        public string[] GetReplaceLRange(string obj)
        {
            string lstr = string.Empty;
            string[] retStr=new string[1];
            // This works like GetReplaceHRange, but it looks for L and an "L=" section.
            if (Regex.IsMatch(obj, @"L"))
            {
                string[] lreplaceArray = Regex.Split(obj, ";");
                foreach (string o in lreplaceArray)
                {
                    if (Regex.IsMatch(o, @"L="))
                    {
                        lstr = o;
                        break;
                    }
                }
                lstr = Regex.Replace(lstr, @"L=", "");

                string temReplaceStr = "";
                string[] dotRangeArray = lstr.Split(',');
                foreach (string o in dotRangeArray)
                {
                    if (Regex.IsMatch(o, @"\.{3}"))
                    {
                        temReplaceStr = temReplaceStr + "+" + ReplaceTrippleDot(o);
                    }
                    else
                    {
                        temReplaceStr = temReplaceStr + "+" + o;
                    }
                }
                temReplaceStr = Regex.Replace(temReplaceStr, @"^\+", "");
                lstr = Regex.Replace(temReplaceStr, @"\,", @"\+");
                retStr = GetReplaceRange(lstr);
            }
            else
            {
                retStr[0] = obj;

            }
            return retStr;
        }

        /// <summary>
        /// 去掉引号
        /// </summary>
        public string RemoveSQuote(string obj)
        {
            return Regex.Replace(obj, @"\'", "");
        }

        /// <summary>
        /// 去掉N与W字母
        /// </summary>
        public string RemoveNorW(string obj)
        {
            // An N or W code is removed only when a comma follows it. For example, "N3,W12,5"
            // becomes "5", while a trailing "N3" stays.
            return Regex.Replace(obj, @"W[0-9]+\,|N[0-9]+\,", "");
        }

        public string[] RemoveComputeExp(string checkfomula)
        {
            // A leading operator gives an empty first element. For example, "-5+2" splits into "",
            // "5" and "2".
            return Regex.Split(checkfomula, @"[*/+-]");
        }

        /// <summary>
        /// 除公式中大括号
        /// </summary>
        public string RemoveBigBracket(string obj)
        {
            return Regex.Replace(obj, @"\{|\}", "");
        }

        /// <summary>
        /// 除去中括号
        /// </summary>
        public string RemoveMidBracket(string obj)
        {
            return Regex.Replace(obj, @"\[|\]", "");
        }

        /// <summary>
        /// 移除小括号
        /// </summary>
        public string RemoveSmallBracket(string obj)
        {
            return Regex.Replace(obj, @"\(|\)", "");
        }

        /// <summary>
        /// 去掉空格
        /// </summary>
        public string RemoveSpace(string obj)
        {
            return Regex.Replace(obj, @" ", "");
        }


        public string RemoveReplaceExp(string checkfomula)
        {
            // Only the text before the first ";" is kept, and then "H," and "L," are removed. For
            // example, "[H,a]+[L,b];H=1" gives "[a]+[b]".
            checkfomula = checkfomula.Split(';')[0];
            checkfomula = Regex.Replace(checkfomula, @"H\,|L\,", "");
            return checkfomula;
        }

        public string RemoveReplacePart(string checkfomula)
        {
            checkfomula = checkfomula.Split(';')[0];
            return checkfomula;
        }

        /**
         * 替换省略号
         */
        public string ReplaceTrippleDot(string obj)
        {

            // The operand that holds "..." must split into exactly two numbers, or a bare
            // Exception is thrown. Input with no "..." also throws. For example, "1+3...5" becomes
            // "1+3;5", the last operand found with ";" is "3;5", and the result is "1+3+4+5".
            // Adjacent numbers, such as "3...4", become "3+4".
            string obj1 = Regex.Replace(obj, @"\.{3}", ";");
            int dotIndex = obj1.IndexOf(';');
            string obj2 = Regex.Replace(obj1, @"[*/+-]", ",");
            string[] aryReplaceObj2 = obj2.Split(',');
            string tempStr = "";
            foreach (string s in aryReplaceObj2)
            {
                if (Regex.IsMatch(s, @"\;"))
                {
                    tempStr = s;

                }
            }
            if (tempStr.Split(';').Length != 2)
            {
                throw new Exception();
            }

            int start = Convert.ToInt32(tempStr.Split(';')[0]);
            int end = Convert.ToInt32(tempStr.Split(';')[tempStr.Split(';').Length - 1]);

            int range = Math.Abs((start - end));
            string intnum = Convert.ToString(start);
            string temp = string.Empty;
            for (int i = 1; i < range; i++)
            {
                intnum = Convert.ToString(Convert.ToInt32(intnum) + 1);
                temp = temp + intnum + "+";
            }
            temp = "+" + temp;
            obj1 = Regex.Replace(obj1, ";", temp);
            return obj1;

        }

        /**
         * 取得报表号等于符合的集合
         */
        public ArrayList GetTidArray(string obj)
        {

            ArrayList retArray = new ArrayList();
            // Terms are split the same way as in GetStrByComputeExp, braces are removed too, and
            // the first comma field of each term is kept. For example, "{[x,1]+[y,2]}" gives x and
            // y.
            obj = Regex.Replace(obj, @"\][*/+-]\[", ";");
            obj = RemoveMidBracket(obj);
            obj = RemoveBigBracket(obj);
            foreach (string s in obj.Split(';'))
            {
                retArray.Add(s.Split(',')[0]);
            }
            return retArray;

        }

        public ArrayList ComStr2Arr(string obj)
        {
            ArrayList retArray = new ArrayList();
            foreach (char c in obj)
            {
                retArray.Add(c.ToString());
            }
            return retArray;
        }

        /**
         * 获取问卷编号 
         */
        public string GetTid(string obj)
        {

            string retVal = string.Empty;
            obj = RemoveMidBracket(obj);
            obj = RemoveBigBracket(obj);
            foreach (string s in obj.Split(','))
            {
                // Only the length is checked. A Guid written in its hyphenated form is 36
                // characters long. If no field has that length, the result is empty.
                if (s.Length == 36)
                {
                    retVal = s;
                    break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// 剔除字符串中的tid
        /// </summary>
        public string RemoveTidArray(string obj, ArrayList tidArray)
        {
            foreach (string s in tidArray)
            {
                // Each entry followed by a comma is used as a regular-expression pattern, without
                // escaping. Hyphenated Guid text matches itself literally. A tid at the very end,
                // with no comma after it, is not removed.
                string tidstring = s + ",";
                obj = Regex.Replace(obj, tidstring, "");
            }
            return obj;

        }

        /**
         * 获取复制行号
         * @param obj
         */
        public string GetRelRid(string obj)
        {
            string retRid = "";
            // W is looked for in the whole of obj, but only the first comma field is converted.
            // For example, "W2,5" gives "-2", and "N3,5" gives "3".
            if (Regex.IsMatch(obj, "W"))
            {
                retRid = "-" + Regex.Replace(obj.Split(',')[0], "W", "");
            }
            else
            {
                retRid = Regex.Replace(obj.Split(',')[0], "N", "");
            }
            return retRid;
        }

        /**
         * 通过VType获取实际值
         * @param val
         * @param vtype
         */
        public string GetValByVType(string val, string vtype)
        {
            // Both values are parsed first, so non-numeric text throws FormatException before
            // evaluation. For example, val "12345" with vtype "2" sends "12345/100" to Evaluator.
            double valnum = Convert.ToDouble(val);
            double vtypenum = Convert.ToDouble(vtype);
            double power = Math.Pow(10, vtypenum);
            string realstr = val + "/" + power;
            return Evaluator.EvalToString(realstr);
        }

        /**
         * 获取数据库中金额字段
         * @param val
         */
        public double GetVal(double val)
        {

            // Math.Round rounds midpoints to even by default. The value is rounded to two decimals
            // and then multiplied by 100 through Evaluator. For example, 3.14159 becomes 3.14 and
            // then "3.14*100".
            val = Math.Round(val, 2);
            string realstr = val + "*" + (Math.Pow(10, 2));
            return Evaluator.EvalToDouble(realstr);
        }

        /**
         * 获取标准转换小数
         * @param val
         */
        public double GetStandardVal(double val)
        {
            val = Math.Round(val, 2);
            return val;
        }

        /**
         * 对小数进行二进制转换
         * @param val
         */
        public double ReDealVal(double val)
        {
            string realstr = "";
            // Only values whose default text contains "." are changed. For example, 1.23456 goes
            // through "1.23456*100", which is 123.456 and rounds to 123. Then "123*0.01" gives
            // 1.23.
            if (Regex.IsMatch(val.ToString(), "\\."))
            {
                realstr = val + "*" + (Math.Pow(10, 2));
                realstr = Convert.ToString(Math.Round(Evaluator.EvalToDouble(realstr))) + "*" + (Math.Pow(10, -2));
                val = Evaluator.EvalToDouble(realstr);

            }
            return val;
        }

    }
}
