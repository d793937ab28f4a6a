/*
 * Checks the syntax of table check formulas and records the problems it finds as text in
 * ResultString rather than returning a result. G_CheckSeparator1tan splits the input on spaces,
 * resets the shared l_Formula state for each statement, and passes the statement to
 * G_CheckSeparator2tan when it carries ";"-separated H= or L= definitions, or straight to
 * G_CheckComparetan otherwise. From there the checks descend through bracketed fractions,
 * comma-separated references, arithmetic expressions and ranges, each step using G_IsChkLicittan
 * to classify pieces. Every error goes through G_CheckErrortan. Only the constructor sets
 * ResultString empty, so one instance keeps adding messages across calls.
 */
using System;

namespace SolraDex.Stat.Web.DingZhi
{
    /// <summary>
    /// The public arrays and strings below are the symbol tables the parsing methods match against.
    /// The private fields hold state for the statement being checked and are written in one method
    /// and read in another, so the order of calls within a statement matters.
    /// </summary>
    public class ModVerifyTan
    {
        /// <summary>
        /// G_CheckComparetan looks for and splits on index 5, "=", to separate the two sides of a
        /// comparison.
        /// </summary>
        public string[] G_AryCompare = new string[6] { ">=", "<=", "<>", ">", "<", "=" };
        public string[] G_AryCompare_Invert = new string[6] { "<", ">", "=", "<=", ">=", "≠" };//比较符号反值
        /// <summary>
        /// Arithmetic symbols. Searches take the first entry present in this order, so "1-2+3"
        /// splits on "+" before "-". Loops that stop at Length - 1 leave "..." out, and the
        /// replacement checks start at index 2, so only "+" and "-" are allowed next to H or L.
        /// </summary>
        public string[] G_AryCompute = new string[5] { "+", "-", "*", "/", "..." };
        /// <summary>
        /// Operators between two bracketed fractions, such as the "]+[" in "[1,2]+[3,4]".
        /// G_CheckCompute1tan splits on these and puts the lost brackets back on each piece.
        /// </summary>
        public string[] G_AryCompute1 = new string[4] { "]+[", "]-[", "]*[", "]/[" };
        /// <summary>
        /// Range syntax: "," lists single rows or columns, and "..." spans from the left number to
        /// the right one, both ends included, so "2...4" covers three.
        /// </summary>
        public string[] G_AryRange = new string[2] { ",", "..." };
        /// <summary>
        /// Brackets that must wrap the left side of a comparison and each fraction on the right.
        /// </summary>
        public string[] G_AryFormula = new string[2] { "[", "]" };
        /// <summary>
        /// Statement separators: a space, CRLF and LF. G_CheckSeparator1tan splits on the first
        /// entry, a single space.
        /// </summary>
        public string[] G_ArySeparator1 = new string[3] { " ", (Convert.ToChar(13)).ToString() + (Convert.ToChar(10)).ToString(), (Convert.ToChar(10)).ToString() };
        /// <summary>
        /// Separates a comparison from its replacement definitions, as in "[H,1]=[H,2];H=1...3".
        /// </summary>
        public string G_Separator2 = ";";
        /// <summary>
        /// Separates the parts of one bracketed reference; G_CheckSeparator3tan reads the last two
        /// parts as row and then column.
        /// </summary>
        public string G_Separator3 = ",";
        /// <summary>
        /// Splits a right side into a prefix such as "D3" and the expression after it; see
        /// G_CheckCompute2tan.
        /// </summary>
        public string G_Separator4tan = ":";
        /// <summary>
        /// Row and column replacement symbols. A reference may use H or L only after an H= or L=
        /// definition has set l_Formula.H or l_Formula.L; otherwise error 14 is logged.
        /// </summary>
        public string[] G_AryReplace = new string[2] { "H", "L" };
        /// <summary>
        /// Display names for four kinds of check: row, column, row-and-column, and between tables.
        /// </summary>
        public string[] G_AryCheckType = new string[]
        {
            "行校核",
            "列校核",
            "行列校核",
            "表间校核"
        };
        /// <summary>
        /// Region prefixes; the message for error 17 describes N as inside the table and W as
        /// outside it. Matching is case-sensitive.
        /// </summary>
        public string[] G_AryRngCpt = new string[2] { "N", "W" };
        /// <summary>
        /// Prefix symbols that G_CheckCompute2tan searches for in a right side containing ":"
        /// before it splits that side.
        /// </summary>
        public string[] G_AryCompute2tan = new string[3] { "%", "m","D"};
        /// <summary>
        /// Error log, one "place|message;  " entry per problem, in the order the problems were
        /// found.
        /// </summary>
        public string ResultString;

        /// <summary>
        /// Range endpoints gathered by G_CheckRangetan, valid at indexes 0 through l_RngNum, and
        /// then checked for ascending order by G_RngIsOrdertan.
        /// </summary>
        private int[] L_AryRngOrd;
        private int[] L_AryRngElm;
        /// <summary>
        /// Index of the last entry in L_AryRngOrd, not a count. Callers set it to -1 before
        /// G_CheckRangetan, so the first endpoint lands at index 0 and the array is resized to hold
        /// only the new range.
        /// </summary>
        private int l_RngNum;
        private int l_RngCount;
        private string L_CheckString;
        /// <summary>
        /// Per-statement state: H and L mark that a row or column replacement is defined, HNum and
        /// LNum hold how many rows or columns a definition or reference spans, and HCmp and LCmp
        /// mark that it is an arithmetic expression. G_CheckSeparator1tan clears these before each
        /// statement.
        /// </summary>
        private T_Formula l_Formula;

        //错误信息设置
        public string G_CheckErrortan(int ErrCode, string errPlace)
        {
            // Maps ErrCode to its message, appends errPlace and the message to ResultString, and
            // returns the message. A code with no case leaves ErrMsg empty, and an entry is still
            // appended.
            string ErrMsg = "";
            switch (ErrCode)
            {
                case 0:
                    ErrMsg = "包含无效字符,无法解析。";
                    break;
                case 1:
                    ErrMsg = "计算式中不包含或包含多个逻辑关系符号。";
                    break;
                case 2:
                    ErrMsg = "一个计算式不能有多个逻辑关系符号。";
                    break;
                case 3:
                    ErrMsg = "计算式中行、列号必须为正整数";
                    break;
                case 4:
                    ErrMsg = "计算式中指定行（或列）范围应从小到大。";
                    break;
                case 5:
                    ErrMsg = "计算式中指定行（或列）范围应为正整数。";
                    break;
                case 6:
                    ErrMsg = "计算式中指定行（或列）范围不匹配。";
                    break;
                case 7:
                    ErrMsg = "计算式式中不允许同时指定多行多列。";
                    break;
                case 8:
                    ErrMsg = "计算式左侧未定义。";
                    break;
                case 9:
                    ErrMsg = "计算式右侧未定义。";
                    break;
                case 10:
                    ErrMsg = "格式错误，分式应用“[]”标识。";
                    break;
                case 11:
                    ErrMsg = "计算式中没有比较符，结构不完整。";
                    break;
                case 12:
                    ErrMsg = "计算式中指定行（或列）范围应按从小到大顺序定义。";
                    break;
                case 13:
                    ErrMsg = "套表、子表代号必须为整数。";
                    break;
                case 14:
                    ErrMsg = "没有定义行（或列）替换式";
                    break;
                case 15:
                    ErrMsg = "行、列位置错误。";
                    break;
                case 16:
                    ErrMsg = "定义行（或列）范围不能包含替换符号。";
                    break;
                case 17:
                    ErrMsg = "区域号定义必须以N(表内)或W（表外）为开头。(注意：N、W必须大写)";
                    break;
                case 18:
                    ErrMsg = "替换符只能用“+”、“-”运算符。";
                    break;
                case 19:
                    ErrMsg = "校核式中不能将行列同时作为计算式。";
                    break;
                case 20:
                    ErrMsg = "计算符后数字必须为数";
                    break;
                case 21:
                    ErrMsg = "计算符不可识别";
                    break;
                case 22:
                    ErrMsg = "计算年份过大，超过现在年份";
                    break;
                case 23:
                    ErrMsg = "计算年份必须为正整数";
                    break;
                case 24:
                    ErrMsg = "计算年份模糊，建议不要用这个年份";
                    break;        
            }
            // Example: checking "=[1,2]" logs code 8 and appends "=[1,2]|" followed by the
            // left-side-undefined message and ";  ". No caller in this class uses the return
            // value; they rely on this append.
            ResultString += errPlace + "|" + ErrMsg + ";  ";
            return ErrMsg;
        }
        /// <summary>
        /// Creates l_Formula at once because every check reads or writes its fields; ResultString
        /// starts empty here and is not cleared by any method of this class.
        /// </summary>
        public ModVerifyTan()
        {
            ResultString = "";
            l_Formula = new T_Formula();
        }
        #region//检查比较符

        /// <summary>
        /// Validates one comparison "left=right". The left side must be a bracketed reference whose
        /// content goes to G_CheckSeparator3tan; the right side goes to G_CheckCompute2tan when it
        /// contains ":" and to G_CheckCompute1tan otherwise. No "=" ends in error 11, and any
        /// number of sides other than two ends in error 1.
        /// </summary>
        public void G_CheckComparetan(string Checkstr)
        {
            string[] L_Ary;
            int ErrCode;
            // Stays -1 unless "=" is found, which routes to error 11 at the end.
            int l_WordFlag = -1;
            //现判断比较符是否有效
            for (int i = 0; i < G_AryCompare.Length; i++)
            {
                if (Checkstr.IndexOf(G_AryCompare[5]) >= 0)
                {
                    l_WordFlag = 5;
                    break;
                }
                else
                {
                    ErrCode = 2;
                    G_CheckErrortan(ErrCode, Checkstr);
                }
            }
            //比较符有效，继续往下检查
            if (l_WordFlag >= 0)
            {
                //仅放置一个比较符的时候
                L_Ary = System.Text.RegularExpressions.Regex.Split(Checkstr, G_AryCompare[5], System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                // Exactly two pieces means exactly one "="; "[1,2]=[3,4]=[5,6]" splits into three
                // pieces and logs error 1.
                if (L_Ary.Length == 2)
                {
                    for (int i = 0; i < L_Ary.Length; i++)
                    {
                        switch (i)
                        {
                            case 0:
                                CheckSide ChkSide = CheckSide.leftSide;
                                // Trim only decides emptiness; the untrimmed piece is tested next,
                                // so a space before "[" fails the bracket test with error 10.
                                if (L_Ary[i].Trim() == "")//左侧为空
                                {
                                    ErrCode = 8;
                                    G_CheckErrortan(ErrCode, Checkstr);
                                }
                                else
                                {

                                    //检查[]
                                    string strJS = L_Ary[i];
                                    // Both ends must be brackets; "[1,2]" becomes "1,2" before
                                    // G_CheckSeparator3tan. "[]" strips to nothing and logs error
                                    // 0, and a single "[" fails the end test and logs error 10.
                                    if (strJS.Substring(0, 1) == G_AryFormula[0] && strJS.Substring(strJS.Length - 1) == G_AryFormula[1])
                                    {
                                        strJS = L_Ary[i];
                                        if (strJS.Substring(0, 1) == G_AryFormula[0])
                                            strJS = strJS.Substring(1);
                                        if (strJS.Substring(strJS.Length - 1) == G_AryFormula[1])
                                            strJS = strJS.Substring(0, strJS.Length - 1);

                                        if (strJS.Trim() != "")
                                            G_CheckSeparator3tan(ChkSide, strJS);
                                        else
                                        {
                                            ErrCode = 0;
                                            G_CheckErrortan(ErrCode, Checkstr);
                                        }
                                    }
                                    else
                                    {
                                        ErrCode = 10;
                                        G_CheckErrortan(ErrCode, Checkstr);
                                    }

                                }
                                break;
                            case 1:
                                ChkSide = CheckSide.rightSide;
                                if (L_Ary[i].Trim() == "")//右侧为空
                                {
                                    ErrCode = 9;
                                    G_CheckErrortan(ErrCode, Checkstr);
                                }
                                else
                                {
                                    // A ":" marks a prefixed right side such as "D3:[1,2]"; plain
                                    // sides such as "[1,2]+[3,4]" go straight to the fraction
                                    // check.
                                    if (L_Ary[i].IndexOf(G_Separator4tan) >= 0)
                                        G_CheckCompute2tan(ChkSide, L_Ary[i]);
                                    else
                                        G_CheckCompute1tan(ChkSide, L_Ary[i]);
                                }
                                break;
                        }
                    }
                }
                else
                {
                    ErrCode = 1;
                    G_CheckErrortan(ErrCode, Checkstr);
                }
            }
            else
            {
                ErrCode = 11;
                G_CheckErrortan(ErrCode, Checkstr);
            }
        }
        #endregion

        #region//检查表达式
        /// <summary>
        /// Checks an arithmetic row or column expression such as "H+1" or "2*3". A whole element
        /// that G_IsChkLicittan accepts passes; a bare H or L passes only when its definition was
        /// seen; otherwise the text is split on the first operator found in G_AryCompute, and every
        /// piece that is not a valid element is checked again by recursion.
        /// </summary>
        public void G_CheckComputetan(CheckElement EleType, CheckSide ChkSide, string Checkstr)
        {
            int i;
            int l_WordFlag = -1;
            string[] L_Ary;
            int ErrCode;

            // For eleRow a bare "H", and for eleCol a bare "L", already pass here; the two letter
            // branches below handle the kinds that reject the letter, such as eleRowH and eleColl.
            if (G_IsChkLicittan(Checkstr, EleType))
            {

            }
            else if (Checkstr == G_AryReplace[0])//行替换符
            {
                if (!l_Formula.H)
                {
                    ErrCode = 14;
                    G_CheckErrortan(ErrCode, Checkstr);
                }
            }
            else if (Checkstr == G_AryReplace[1])//列替换符
            {
                if (!l_Formula.L)
                {
                    ErrCode = 14;
                    G_CheckErrortan(ErrCode, Checkstr);
                }
            }
            else
            {
                l_WordFlag = -1;
                //检查计算符
                for (i = 0; i < G_AryCompute.Length; i++)
                {
                    // The first operator in G_AryCompute order wins: "1-2+3" splits on "+" into
                    // "1-2" and "3", and the recursive call then splits "1-2" on "-".
                    if (Checkstr.IndexOf(G_AryCompute[i]) >= 0)
                    {
                        l_WordFlag = i;
                        break;
                    }
                }
                //存在计算符时
                if (l_WordFlag >= 0)
                {
                    //对检查语句进行拆分
                    L_Ary = System.Text.RegularExpressions.Regex.Split(Checkstr, System.Text.RegularExpressions.Regex.Escape(G_AryCompute[l_WordFlag]), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    // An empty first piece means the text starts with an operator: "-1" splits
                    // into "" and "1" and logs error 3. A trailing empty piece, as in "1+", is not
                    // a valid element, so it is re-checked and logs error 3 because it holds no
                    // operator.
                    if (L_Ary[0] != "")
                    {
                        for (i = 0; i < L_Ary.Length; i++)
                        {
                            if (!G_IsChkLicittan(L_Ary[i], EleType))
                            {
                                G_CheckComputetan(EleType, ChkSide, L_Ary[i]);
                            }
                        }
                    }
                    else
                    {
                        ErrCode = 3;
                        G_CheckErrortan(ErrCode, Checkstr);
                    }
                }
                else
                {
                    // Text that has no operator and is not a valid element, such as "x" or "07",
                    // gives error 3.
                    ErrCode = 3;
                    G_CheckErrortan(ErrCode, Checkstr);
                }
            }
        }
        #endregion

        #region//检查范围
        /// <summary>
        /// Collects the endpoints of a range into L_AryRngOrd, advancing l_RngNum for each. It
        /// splits on "," when present, else on "...", and calls itself for pieces that are not
        /// single numbers, so "1,3...5" stores 1, then 3 and 5. It does not count how many rows a
        /// span covers; G_GetRngNum1tan does that.
        /// </summary>
        public void G_CheckRangetan(CheckElement EleType, CheckSide ChkSide, string Checkstr)
        {
            int i;
            int l_WordFlag = -1;
            string[] L_Ary;
            int ErrCode;

            //检查范围符
            for (i = 0; i < G_AryRange.Length; i++)
            {
                // The "," test comes first, so a list is split before any span inside one of its
                // items.
                if (Checkstr.IndexOf(G_AryRange[i]) >= 0)
                {
                    l_WordFlag = i;
                    break;
                }
            }
            //存在范围符
            if (l_WordFlag >= 0)
            {
                //对检查语句进行拆分
                L_Ary = System.Text.RegularExpressions.Regex.Split(Checkstr, System.Text.RegularExpressions.Regex.Escape(G_AryRange[l_WordFlag]), System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                //生成内容数组
                for (i = 0; i < L_Ary.Length; i++)
                {
                    //当检查为数字行（或列）时
                    if (G_IsChkLicittan(L_Ary[i], EleType))
                    {
                        //添加到数组里
                        l_RngNum++;
                        // Array.Resize creates the array when it is null and otherwise keeps the
                        // leading entries; with l_RngNum starting at -1, the first call sizes it
                        // to 1 and drops endpoints left from an earlier range.
                        Array.Resize(ref L_AryRngOrd, l_RngNum + 1);
                        L_AryRngOrd[l_RngNum] = int.Parse(L_Ary[i]);
                    }
                    else
                    {
                        //进入检查模块
                        G_CheckRangetan(EleType, ChkSide, L_Ary[i]);
                    }
                }
            }
            else
            {
                // Reached for a piece with neither "," nor "...", such as the empty piece in
                // "1,,3" or a letter, and logged as error 3 with that piece as the place.
                ErrCode = 3;
                G_CheckErrortan(ErrCode, Checkstr);
            }
        }
        #endregion

        #region//检查行、列范围是否有序（为下一步计算做准备)
        /// <summary>
        /// Requires the collected endpoints to rise strictly: [1,3,5] passes, [1,5,3] fails at
        /// index 2, and [2,2] fails at index 1. Error 12 is logged once, at the first drop, with
        /// Checkstr as the place. With l_RngNum at 0 or less there is at most one endpoint and
        /// nothing to compare.
        /// </summary>
        public void G_RngIsOrdertan(string Checkstr)
        {
            if (l_RngNum > 0)
            {
                int ErrCode;
                for (int i = 1; i <= l_RngNum; i++)
                {
                    if (L_AryRngOrd[i] <= L_AryRngOrd[i - 1])
                    {
                        ErrCode = 12;
                        G_CheckErrortan(ErrCode, Checkstr);
                        break;
                    }
                }

            }
        }
        #endregion

        #region//得到范围总数
        /// <summary>
        /// Counts the rows or columns a range covers without touching L_AryRngOrd. Each
        /// ","-separated piece adds 1 when it is a single valid element, or its span size from
        /// G_GetRngNum2tan; a piece that is neither logs error 0 and adds nothing. Example:
        /// "1,3...5" gives 1 + 3 = 4.
        /// </summary>
        public int G_GetRngNum1tan(CheckElement EleType, string Checkstr)
        {
            string[] L_Ary;
            // This local hides the field of the same name, so counting leaves the endpoint state
            // from G_CheckRangetan as it was.
            int l_RngNum;

            l_RngNum = 0;

            // Without "," the whole text is treated as one span; text with neither "," nor "..."
            // counts as 0 and logs nothing.
            if (Checkstr.IndexOf(G_AryRange[0]) >= 0)
            {
                L_Ary = System.Text.RegularExpressions.Regex.Split(Checkstr, G_AryRange[0], System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                for (int i = 0; i < L_Ary.Length; i++)
                {
                    if (G_IsChkLicittan(L_Ary[i], EleType))
                        l_RngNum++;
                    else if (L_Ary[i].IndexOf(G_AryRange[1]) >= 0)
                        l_RngNum += G_GetRngNum2tan(EleType, L_Ary[i]);
                    else
                    {
                        int ErrCode = 0;
                        G_CheckErrortan(ErrCode, L_Ary[i]);
                    }
                }

            }
            else
                l_RngNum += G_GetRngNum2tan(EleType, Checkstr);

            return l_RngNum;
        }

        /// <summary>
        /// Returns the inclusive size of one "a...b" span, b - a + 1, so "2...6" gives 5. It
        /// returns 0 when there is no "...", when either end is not a valid element, or when the
        /// text holds more than one "..."; only that last case also logs error 0, as for
        /// "1...3...5".
        /// </summary>
        public int G_GetRngNum2tan(CheckElement EleType, string Checkstr)
        {
            string[] L_Ary;
            int l_RngNum;

            l_RngNum = 0;

            if (Checkstr.IndexOf(G_AryRange[1]) >= 0)
            {
                L_Ary = System.Text.RegularExpressions.Regex.Split(Checkstr, System.Text.RegularExpressions.Regex.Escape(G_AryRange[1]), System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                if (L_Ary.Length == 2)
                {

                    if (G_IsChkLicittan(L_Ary[0], EleType) && G_IsChkLicittan(L_Ary[1], EleType))
                    {
                        l_RngNum = int.Parse(L_Ary[1]) - int.Parse(L_Ary[0]) + 1;
                    }
                    else
                        l_RngNum = 0;

                }
                else
                {
                    l_RngNum = 0;
                    int ErrCode = 0;
                    G_CheckErrortan(ErrCode, Checkstr);
                }
            }
            else
                l_RngNum = 0;

            return l_RngNum;
        }
        #endregion

        #region//检查校核主线([1]和[2]之间：[1]==[2])//左右runaningnumber
        /// <summary>
        /// Checks a right side of the form "prefix:expression". A prefix may be empty, start with
        /// "%" and then hold anything, be exactly "m", or be "D" followed by digits or nothing; the
        /// expression after ":" goes to G_CheckCompute1tan. "D3:[1,2]" passes, "m5:[1,2]" logs
        /// error 21 and "Dx:[1,2]" logs error 20. When none of "%", "m" or "D" appears anywhere in
        /// the text, the method returns without checking or logging anything.
        /// </summary>
        public void G_CheckCompute2tan(CheckSide ChkSide, string Checkstr)
        {
            int i;
            int l_WordFlag = -1;
            string[] L_Ary;
            int ErrCode;
            l_WordFlag = -1;
            for (i = 0; i < G_AryCompute2tan.Length; i++)
            {
                if (Checkstr.IndexOf(G_AryCompute2tan[i]) >= 0)
                {
                    l_WordFlag = i;
                    break;
                }
            }
            if (l_WordFlag >= 0)
            {
                // The split must give exactly two parts; "D3:1:2" gives three and logs error 2.
                L_Ary = System.Text.RegularExpressions.Regex.Split(Checkstr, G_Separator4tan, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                if (L_Ary.Length == 2)
                {
                    for (i = 0; i < L_Ary.Length; i++)
                    {
                        switch (i)
                        {
                            case 0:
                               
                                ChkSide = CheckSide.leftSide;
                                if (L_Ary[i].Trim() == "")//如果:左侧为空
                                {
                                }
                                else
                                {
                                    // The blank test above leaves at least one character for
                                    // Substring(0, 1).
                                    string ComputeSymbol = L_Ary[0].Substring(0,1);
                                    if (ComputeSymbol != G_AryCompute2tan[0])
                                    {
                                        string strYear = L_Ary[0].Substring(1);
                                        if (IsNumeric(strYear))
                                        {
                                        }
                                        else
                                        {
                                            ErrCode = 20;
                                            G_CheckErrortan(ErrCode, Checkstr);
                                        }
                                        
                                        if (ComputeSymbol != G_AryCompute2tan[1])
                                        {
                                            if (ComputeSymbol != G_AryCompute2tan[2])
                                            {
                                                ErrCode = 21;
                                                G_CheckErrortan(ErrCode, Checkstr);
                                            }
                                        }
                                        else
                                        {
                                            // An "m" prefix may carry nothing after it: "m" alone
                                            // passes, while "m5" passes the digit test above and
                                            // then logs error 21 here.
                                            if (ComputeSymbol != L_Ary[0])
                                            {
                                                 ErrCode =21;
                                                 G_CheckErrortan(ErrCode, Checkstr);
                                            }
                                        }
                                            
                                    }
                                }
                                break;
                            case 1://右侧表间关系
                                ChkSide = CheckSide.rightSide;
                                if (L_Ary[i].Trim() == "")//右侧为空
                                {
                                    ErrCode = 0;
                                    G_CheckErrortan(ErrCode, Checkstr);
                                }
                                else
                                {
                                    // The expression after ":" is checked like any plain right
                                    // side, brackets included.
                                    G_CheckCompute1tan(ChkSide, L_Ary[i]);
                                }
                                break;
                        }
                    }
                }
                else
                {
                    ErrCode = 2;
                    G_CheckErrortan(ErrCode, Checkstr);
                }
            }

        }

        /// <summary>
        /// Splits the whole input on single spaces and checks each statement in turn. Before each
        /// one it clears l_RngCount and every l_Formula field, so H= or L= definitions from one
        /// statement never carry into the next. A statement holding ";" carries definitions and
        /// goes to G_CheckSeparator2tan; any other goes straight to G_CheckComparetan.
        /// </summary>
        public void G_CheckSeparator1tan(string Checkstr)
        {
            // A blank input returns at once and adds nothing to ResultString.
            if (Checkstr.Trim() == "") //空值
                return;
            string[] L_Ary1;

            L_Ary1 = System.Text.RegularExpressions.Regex.Split(Checkstr, G_ArySeparator1[0], System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            for (int i = 0; i < L_Ary1.Length; i++)
            {
                l_RngCount = 0;
                l_Formula.H = false;
                l_Formula.HNum = 0;
                l_Formula.L = false;
                l_Formula.LNum = 0;
                l_Formula.HCmp = false;
                l_Formula.LCmp = false;
                if (L_Ary1[i].IndexOf(G_Separator2) >= 0)
                    G_CheckSeparator2tan(L_Ary1[i]);
                else
                    G_CheckComparetan(L_Ary1[i]);
            }
        }
        /// <summary>
        /// Handles "comparison;H=...;L=..." and the two-part forms "comparison;H=..." or
        /// "comparison;L=...". Each definition value is a single number, an arithmetic expression,
        /// or a range, setting HNum or LNum to 1, to 1 with HCmp or LCmp true, or to the range
        /// size. The comparison in part 0 is checked last against these values.
        /// </summary>
        private void G_CheckSeparator2tan(string Checkstr)
        {
            string[] L_Ary;
            int i;
            if (Checkstr.Trim() == "") //空值
                return;
            L_Ary = System.Text.RegularExpressions.Regex.Split(Checkstr, G_Separator2, System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            int ErrCode;
            // Up to three parts are accepted; a fourth part logs error 0 with the comparison text
            // as the place.
            if (L_Ary.Length <= 3)
            {
                // The descending order makes the definitions in parts 1 and 2 take effect before
                // part 0's comparison is checked against them; in ascending order a reference to H
                // would log error 14 even with "H=1" present.
                for (i = L_Ary.Length - 1; i >= 0; i--)
                {
                    int l_WordFlag;
                    CheckElement cktype;
                    CheckSide ChkSide;
                    string tmpchk;
                    switch (i)
                    {
                        case 0:
                            G_CheckComparetan(L_Ary[i]);
                            break;
                        case 1://H=[]
                            cktype = CheckElement.eleRow;
                            ChkSide = CheckSide.rightSide;
                            tmpchk = ""; ;
                            // In the three-part form part 1 must begin "H=", and its value is
                            // checked as eleRow, which also accepts a bare "H".
                            if (L_Ary.Length == 3)
                            {
                                // Length above 2 demands a value after "H="; "H=" alone logs error
                                // 0.
                                if (L_Ary[i].Length > 2)
                                {
                                    tmpchk = L_Ary[i].Substring(2);
                                    #region//单个关系式
                                    if (L_Ary[i].Substring(0, 2) == G_AryReplace[0] + "=")
                                    {
                                        l_Formula.H = true;
                                        if (G_IsChkLicittan(L_Ary[i].Substring(2), cktype))
                                        {
                                            l_Formula.HNum = 1;
                                            l_Formula.HCmp = false;
                                        }
                                        else
                                        {
                                            // The operator search stops before "...", so "H=1...3"
                                            // is not taken as arithmetic and falls through to the
                                            // range test below.
                                            l_WordFlag = -1;
                                            //检查计算符
                                            for (int j = 0; j < G_AryCompute.Length - 1; j++)
                                            {
                                                if (L_Ary[i].IndexOf(G_AryCompute[j]) >= 0)
                                                {
                                                    G_CheckComputetan(cktype, ChkSide, tmpchk);
                                                    l_Formula.HNum = 1;
                                                    l_Formula.HCmp = true;
                                                    l_WordFlag = j;
                                                    break;
                                                }
                                            }

                                            if (l_WordFlag < 0)
                                            {
                                                //检查范围符
                                                for (int j = 0; j < G_AryRange.Length; j++)
                                                {
                                                    if (L_Ary[i].IndexOf(G_AryRange[j]) >= 0)
                                                    {
                                                        // Range path: l_RngNum = -1 restarts the endpoint
                                                        // list, G_CheckRangetan fills it, G_RngIsOrdertan
                                                        // checks order, and G_GetRngNum1tan supplies HNum.
                                                        // "H=1,3,5" gives endpoints [1,3,5] and HNum 3;
                                                        // "H=2...6" gives [2,6] and HNum 5.
                                                        l_RngNum = -1;
                                                        G_CheckRangetan(cktype, ChkSide, tmpchk);
                                                        G_RngIsOrdertan(L_Ary[i]);
                                                        int l_Num = G_GetRngNum1tan(cktype, tmpchk);
                                                        l_Formula.HNum = l_Num;
                                                        l_Formula.HCmp = false;

                                                        l_WordFlag = j;
                                                        break;
                                                    }
                                                }
                                            }
                                            // A value that is neither a number, an expression nor
                                            // a range, such as "H=x", logs error 0.
                                            if (l_WordFlag < 0)
                                            {
                                                ErrCode = 0;
                                                G_CheckErrortan(ErrCode, L_Ary[i]);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        ErrCode = 0;
                                        G_CheckErrortan(ErrCode, L_Ary[i]);
                                    }

                                    #endregion
                                }
                                else
                                {
                                    ErrCode = 0;
                                    G_CheckErrortan(ErrCode, L_Ary[i]);
                                }
                            }
                            else
                            {
                                // Two-part form: the single definition may be H or L. It is
                                // checked as eleRowH or eleColl, which accept digits only, and it
                                // sets one flag while clearing the other.
                                ChkSide = CheckSide.rightSide;
                                if (L_Ary[i].Length > 2)
                                {
                                    tmpchk = L_Ary[i].Substring(2);
                                    if (L_Ary[i].Substring(0, 2) == G_AryReplace[0] + "=" || L_Ary[i].Substring(0, 2) == G_AryReplace[1] + "=")
                                    {
                                        if (L_Ary[i].Substring(0, 2) == G_AryReplace[0] + "=")
                                        {
                                            l_Formula.H = true;
                                            l_Formula.L = false;
                                            cktype = CheckElement.eleRowH;
                                        }
                                        else
                                        {
                                            l_Formula.H = false;
                                            l_Formula.L = true;
                                            cktype = CheckElement.eleColl;
                                        }
                                        if (G_IsChkLicittan(L_Ary[i].Substring(2), cktype))
                                        {
                                            switch (cktype)
                                            {
                                                case CheckElement.eleRowH:
                                                    l_Formula.HNum = 1;
                                                    l_Formula.HCmp = false;
                                                    break;
                                                case CheckElement.eleColl:
                                                    l_Formula.LNum = 1;
                                                    l_Formula.LCmp = false;
                                                    break;

                                            }

                                        }
                                        else
                                        {
                                            // As in the three-part branch, "..." is kept out of
                                            // the operator search so spans reach the range test.
                                            l_WordFlag = -1;
                                            //检查计算符
                                            for (int j = 0; j < G_AryCompute.Length - 1; j++)
                                            {
                                                if (L_Ary[i].IndexOf(G_AryCompute[j]) >= 0)
                                                {
                                                    G_CheckComputetan(cktype, ChkSide, tmpchk);

                                                    switch (cktype)
                                                    {
                                                        case CheckElement.eleRowH:
                                                            l_Formula.HNum = 1;
                                                            l_Formula.HCmp = true;
                                                            break;
                                                        case CheckElement.eleColl:
                                                            l_Formula.LNum = 1;
                                                            l_Formula.LCmp = true;
                                                            break;

                                                    }
                                                    l_WordFlag = j;
                                                    break;
                                                }
                                            }

                                            if (l_WordFlag < 0)
                                            {
                                                //检查范围符
                                                for (int j = 0; j < G_AryRange.Length; j++)
                                                {
                                                    if (L_Ary[i].IndexOf(G_AryRange[j]) >= 0)
                                                    {
                                                        // Same range path as for part 1 above, writing HNum
                                                        // or LNum according to cktype; here the order check
                                                        // runs after the count.
                                                        l_RngNum = -1;
                                                        G_CheckRangetan(cktype, ChkSide, tmpchk);
                                                        int l_Num = G_GetRngNum1tan(cktype, tmpchk);
                                                        switch (cktype)
                                                        {
                                                            case CheckElement.eleRowH:
                                                                l_Formula.HNum = l_Num;
                                                                l_Formula.HCmp = false;
                                                                break;
                                                            case CheckElement.eleColl:
                                                                l_Formula.LNum = l_Num;
                                                                l_Formula.LCmp = false;
                                                                break;
                                                        }
                                                        G_RngIsOrdertan(L_Ary[i]);
                                                        l_WordFlag = j;
                                                        break;
                                                    }
                                                }
                                            }
                                            if (l_WordFlag < 0)
                                            {
                                                ErrCode = 0;
                                                G_CheckErrortan(ErrCode, L_Ary[i]);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        ErrCode = 0;
                                        G_CheckErrortan(ErrCode, L_Ary[i]);
                                    }
                                }
                                else
                                {
                                    ErrCode = 0;
                                    G_CheckErrortan(ErrCode, L_Ary[i]);
                                }
                            }

                            break;

                        // Part 2 exists only in the three-part form and must begin "L="; its value
                        // is checked as eleCol, so a bare "L" counts as one column.
                        case 2://L=[]
                            ChkSide = CheckSide.rightSide;
                            // A part shorter than two characters cannot hold "L=" and logs error
                            // 0; exactly "L=" passes this test but then finds no number, operator
                            // or range and also ends in error 0.
                            if (L_Ary[i].Length < 2)
                            {
                                ErrCode = 0;
                                G_CheckErrortan(ErrCode, L_Ary[i]);
                                break;
                            }
                            tmpchk = L_Ary[i].Substring(2);
                            if (L_Ary[i].Substring(0, 2) == G_AryReplace[1] + "=")
                            {
                                l_Formula.L = true;
                                cktype = CheckElement.eleColl;
                                if (G_IsChkLicittan(L_Ary[i].Substring(2), cktype))
                                {
                                    l_Formula.LNum = 1;
                                    l_Formula.LCmp = false;

                                }
                                else
                                {
                                    l_WordFlag = -1;
                                    for (int j = 0; j < G_AryCompute.Length - 1; j++)
                                    {
                                        //检查计算符
     
                                        if (L_Ary[i].IndexOf(G_AryCompute[j]) >= 0)
                                        {
                                            G_CheckComputetan(cktype, ChkSide, tmpchk);
                                            l_Formula.LNum = 1;
                                            l_Formula.LCmp = true;
                                            l_WordFlag = j;
                                            break;
                                        }
                                    }

                                    //检查范围符
                                    if (l_WordFlag < 0)
                                    {
                                        for (int j = 0; j < G_AryRange.Length; j++)
                                        {

                                            if (L_Ary[i].IndexOf(G_AryRange[j]) >= 0)
                                            {
                                                l_RngNum = -1;
                                                G_CheckRangetan(cktype, ChkSide, L_Ary[i].Substring(2));
                                                int l_Num = G_GetRngNum1tan(cktype, L_Ary[i].Substring(2));
                                                l_Formula.LNum = l_Num;
                                                l_Formula.LCmp = false;
                                                G_RngIsOrdertan(L_Ary[i]);
                                                l_WordFlag = j;
                                                break;
                                            }
                                        }
                                    }
                                    if (l_WordFlag < 0)
                                    {
                                        ErrCode = 0;
                                        G_CheckErrortan(ErrCode, L_Ary[i]);
                                    }
                                }
                            }
                            else
                            {
                                ErrCode = 0;
                                G_CheckErrortan(ErrCode, L_Ary[i]);
                            }
                            break;
                    }

                }
                // One statement may not define both H and L as arithmetic expressions, which gives
                // error 7; G_CheckSeparator3tan applies the same test after each reference.
                if (l_Formula.HCmp && l_Formula.LCmp)
                {
                    ErrCode = 7;
                    G_CheckErrortan(ErrCode, Checkstr);
                }

            }
            else
            {
                ErrCode = 0;
                G_CheckErrortan(ErrCode, L_Ary[0]);
            }
        }

        /// <summary>
        /// Checks the content of one bracketed reference, split on ",". The last two parts are the
        /// row and the column; parts before them name the table, sub-table and region, and 2 to 6
        /// parts are allowed. It first screens the use of H and L, then validates the prefix parts
        /// by count, and finally checks row and column one at a time against HNum and LNum, so that
        /// every matched item spans the same number of rows or columns.
        /// </summary>
        private void G_CheckSeparator3tan(CheckSide ChkSide, string Checkstr)
        {
            int i, j, k;
            int l_WordFlag = -1;
            string[] L_Ary;
            int ErrCode;
            string tmpchk = "";
            CheckElement ty;
            L_Ary = System.Text.RegularExpressions.Regex.Split(Checkstr, G_Separator3, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            // A single part cannot hold both row and column; error 0 is logged with an empty place
            // because tmpchk is still empty here.
            if (L_Ary.Length <= 1)
            {
                ErrCode = 0;
                G_CheckErrortan(ErrCode, tmpchk);
                return;
            }
            // Example: "N1,H,3" gives row "H" and column "3", with "N1" left as the prefix.
            string tmprw = L_Ary[L_Ary.Length - 2];
            string tmpcl = L_Ary[L_Ary.Length - 1];


            bool g_row = false;
            bool g_col = false;
            // A row containing H needs an H= definition (else error 14), may join it only with "+"
            // or "-" (else error 18), and may not be a "..." span (else error 16); the loops start
            // at index 2 to skip "+" and "-".
            if (tmprw.IndexOf(G_AryReplace[0]) >= 0)//判断是否存在行替换符
            {
                if (l_Formula.H)
                {
                    for (j = 2; j < G_AryCompute.Length; j++)
                    {
                        if (tmprw.IndexOf(G_AryCompute[j]) >= 0)
                        {
                            ErrCode = 18;
                            G_CheckErrortan(ErrCode, tmprw);
                            break;
                        }
                    }
                    // A reference to H counts as computed when the definition itself was an
                    // expression, such as "H=1+2".
                    if (l_Formula.HCmp) { g_row = true; }
                    for (j = 0; j < G_AryRange.Length; j++)
                    {
                        if (tmprw.IndexOf(G_AryRange[j]) >= 0)
                        {
                            ErrCode = 16;
                            G_CheckErrortan(ErrCode, tmprw);
                            break;
                        }
                    }
                }

                else
                {
                    ErrCode = 14;
                    G_CheckErrortan(ErrCode, tmprw);

                }
            }
            else
            {
                // Without H, any symbol from G_AryCompute, "..." included, marks the row as
                // computed for the error 19 test below.
                for (j = 0; j < G_AryCompute.Length; j++)
                {
                    if (tmprw.IndexOf(G_AryCompute[j]) >= 0)
                    {
                        g_row = true;
                        break;
                    }
                }
            }
            //检查列
            if (tmpcl.IndexOf(G_AryReplace[1]) >= 0)//判断是否存在列替换符
            {
                // The column screening follows the row rules above, using L, l_Formula.L and LCmp.
                if (l_Formula.L)
                {
                    for (j = 2; j < G_AryCompute.Length; j++)
                    {
                        if (tmpcl.IndexOf(G_AryCompute[j]) >= 0)
                        {
                            ErrCode = 18;
                            G_CheckErrortan(ErrCode, tmprw);
                            break;
                        }
                    }
                    if (l_Formula.LCmp) { g_col = true; }
                    for (j = 0; j < G_AryRange.Length; j++)
                    {
                        if (tmpcl.IndexOf(G_AryRange[j]) >= 0)
                        {
                            ErrCode = 16;
                            G_CheckErrortan(ErrCode, tmpcl);
                            break;
                        }
                    }
                }
                else
                {
                    ErrCode = 14;
                    G_CheckErrortan(ErrCode, tmprw);
                }
            }
            else
            {
                for (j = 0; j < G_AryCompute.Length; j++)
                {
                    if (tmpcl.IndexOf(G_AryCompute[j]) >= 0)
                    {
                        g_col = true;
                        break;
                    }
                }
            }
            //检查行、列同时为计算式
            if (g_col & g_row)
            {
                // Row and column may not both be computed: "1+2,3...4" logs error 19.
                ErrCode = 19;
                G_CheckErrortan(ErrCode, tmprw);
            }
            // Two to six parts are accepted; one part was handled above, and seven or more log
            // error 0 with the whole text as the place.
            if (L_Ary.Length == 2 || //计算式
                L_Ary.Length == 3 || //表|计算式
                L_Ary.Length == 4 || //表|替换|计算式
                L_Ary.Length == 5 || //表|替换| 计算范围|替换|计算式
                L_Ary.Length == 6    //类型|表|替换|计算范围|替换|计算式
                )
            {
                // Three parts: the prefix only needs to start with "W" or "N", and the method
                // returns here, so the row and column element checks below do not run for this
                // form.
                if (L_Ary.Length == 3)
                {
                    if (L_Ary[0].Substring(0, 1) == "W" || L_Ary[0].Substring(0, 1) == "N")
                    {
                        return;
                    }
                    else
                    {
                        ErrCode = 17;
                        G_CheckErrortan(ErrCode, L_Ary[0]);
                    }
                }
                if (L_Ary.Length == 2)
                {
                }
                if (L_Ary.Length == 5)
                {
                    
                    // Five parts starting with "Y": parts 1 and 2 must be whole-number table and
                    // sub-table codes. Any other five-part form reads parts 0 and 1 as those codes
                    // and part 2 as a region such as "N3".
                    if (L_Ary[0].Substring(0, 1) == "Y")
                    {
                        #region
                        
                        if (G_IsChkLicittan(L_Ary[1], CheckElement.EleTbl)
                            && G_IsChkLicittan(L_Ary[2], CheckElement.EleSubTbl))
                        {
                                
                        }
                        else
                        {
                            ErrCode = 13;
                            G_CheckErrortan(ErrCode, Checkstr);
                        }
                        #endregion
                    }
                    else
                    {
                        //检查类型参数(N,W)
                        if (G_IsChkLicittan(L_Ary[2], CheckElement.eleRng))
                        {
                        }
                        else
                        {
                            ErrCode = 17;
                            G_CheckErrortan(ErrCode, L_Ary[0]);
                        }
                        //检查表和次表参数
                        if (G_IsChkLicittan(L_Ary[0], CheckElement.EleTbl)
                            && G_IsChkLicittan(L_Ary[1], CheckElement.EleSubTbl))
                        {
                        }
                        else
                        {
                            ErrCode = 13;
                            G_CheckErrortan(ErrCode, Checkstr);
                        }
                    }
                }
                // Six parts starting with "Y": parts 1 and 2 are the codes and part 3 the region;
                // a six-part form without a leading "Y" gets no prefix checks.
                if (L_Ary.Length == 6)
                {
                    if (L_Ary[0].Substring(0, 1) == "Y")
                    {
                        //检查类型参数(N,W)
                        if (G_IsChkLicittan(L_Ary[3], CheckElement.eleRng))
                        {
                        }
                        else
                        {
                            ErrCode = 17;
                            G_CheckErrortan(ErrCode, L_Ary[0]);
                        }
                        //检查表和次表参数
                        if (G_IsChkLicittan(L_Ary[1], CheckElement.EleTbl)
                            && G_IsChkLicittan(L_Ary[2], CheckElement.EleSubTbl))
                        {
                        }
                        else
                        {
                            ErrCode = 13;
                            G_CheckErrortan(ErrCode, Checkstr);
                        }
                    }

                }

                // Row and column are checked in turn, the next-to-last part as eleRow and the last
                // as eleCol, which decides whether HNum, H and HCmp or LNum, L and LCmp apply.
                for (i = L_Ary.Length - 2; i < L_Ary.Length; i++)
                {
                    if (i == L_Ary.Length - 2)
                        ty = CheckElement.eleRow;
                    else
                        ty = CheckElement.eleCol;

                    // A plain number counts as one row or column. It matches when no range was
                    // defined or the definition also spans one; after "H=1,3,5" (HNum 3) a plain
                    // row "2" logs error 6.
                    if (G_IsChkLicittan(L_Ary[i], ty) && L_Ary[i].IndexOf(G_AryReplace[0]) < 0 && L_Ary[i].IndexOf(G_AryReplace[1]) < 0)
                    {
                        switch (ty)
                        {
                            case CheckElement.eleRow:
                                if (l_Formula.HNum == 0)
                                    l_Formula.HNum = 1;
                                else if (l_Formula.HNum == 1)
                                {
                                }
                                else
                                {
                                    ErrCode = 6;
                                    G_CheckErrortan(ErrCode, Checkstr);
                                }

                                break;
                            case CheckElement.eleCol:
                                if (l_Formula.LNum == 0)
                                    l_Formula.LNum = 1;
                                else if (l_Formula.LNum == 1)
                                {
                                }
                                else
                                {
                                    ErrCode = 6;
                                    G_CheckErrortan(ErrCode, Checkstr);
                                }
                                break;
                        }
                    }
                    else if (L_Ary[i].IndexOf(G_AryReplace[0]) >= 0)
                    {
                        // H is allowed only in the row position (else error 15) and only with an
                        // H= definition (else error 14); the expression, such as "H+1", then goes
                        // to G_CheckComputetan.
                        if (ty != CheckElement.eleRow)
                        {
                            ErrCode = 15;
                            G_CheckErrortan(ErrCode, L_Ary[i]);
                        }
                        else
                        {
                            if (!l_Formula.H)
                            {
                                ErrCode = 14;
                                G_CheckErrortan(ErrCode, L_Ary[i]);
                            }
                            else
                            {
                                G_CheckComputetan(ty, ChkSide, L_Ary[i]);
                            }
                        }
                    }
                    else if (L_Ary[i].IndexOf(G_AryReplace[1]) >= 0)
                    {
                        // L follows the same rules in the column position.
                        if (ty != CheckElement.eleCol)
                        {
                            ErrCode = 15;
                            G_CheckErrortan(ErrCode, L_Ary[i]);
                        }
                        else
                        {
                            if (!l_Formula.L)
                            {
                                ErrCode = 14;
                                G_CheckErrortan(ErrCode, L_Ary[i]);
                            }
                            else
                            {
                                G_CheckComputetan(ty, ChkSide, L_Ary[i]);
                            }
                        }
                    }
                    else
                    {
                        // Arithmetic without H or L, such as "1+2", counts as one row or column
                        // and sets HCmp or LCmp; it conflicts with an earlier range count above
                        // one and logs error 6.
                        l_WordFlag = -1;
                        //检查计算符
                        for (j = 0; j < G_AryCompute.Length - 1; j++)
                        {
                            if (L_Ary[i].IndexOf(G_AryCompute[j]) >= 0)
                            {
                                G_CheckComputetan(ty, ChkSide, L_Ary[i]);

                                switch (ty)
                                {
                                    case CheckElement.eleRow:
                                        if (l_Formula.HNum == 0)
                                        {
                                            l_Formula.HNum = 1;
                                            l_Formula.HCmp = true;
                                        }
                                        else if (L_Ary[i].IndexOf(G_AryReplace[0]) < 0 && l_Formula.HNum == 1)
                                            l_Formula.HCmp = true;
                                        else if (L_Ary[i].IndexOf(G_AryReplace[0]) >= 0 && l_Formula.H)
                                        {
                                        }
                                        else
                                        {
                                            ErrCode = 6;
                                            G_CheckErrortan(ErrCode, Checkstr);
                                        }
                                        break;
                                    case CheckElement.eleCol:
                                        if (l_Formula.LNum == 0)
                                        {
                                            l_Formula.LNum = 1;
                                            l_Formula.LCmp = true;
                                        }
                                        else if (L_Ary[i].IndexOf(G_AryReplace[1]) < 0 && l_Formula.LNum == 1)
                                            l_Formula.LCmp = true;
                                        else if (L_Ary[i].IndexOf(G_AryReplace[1]) >= 0 && l_Formula.L)
                                        {
                                        }
                                        else
                                        {
                                            ErrCode = 6;
                                            G_CheckErrortan(ErrCode, Checkstr);
                                        }

                                        break;

                                }
                                l_WordFlag = j;
                                break;
                            }
                        }

                        if (l_WordFlag < 0)
                        {
                            if (L_Ary[i].IndexOf(G_AryReplace[0]) < 0 && L_Ary[i].IndexOf(G_AryReplace[1]) < 0)
                            {
                                //检查范围符
                                for (j = 0; j < G_AryRange.Length; j++)
                                {
                                    if (L_Ary[i].IndexOf(G_AryRange[j]) >= 0)
                                    {
                                        // Only "..." can occur here, since the reference was
                                        // already split on ",". The span is collected, counted and
                                        // order-checked like a definition, and its count must
                                        // equal HNum or LNum when that is set: after "H=1,3,5" the
                                        // row "2...4" (3 rows) passes and "2...5" (4 rows) logs
                                        // error 6.
                                        l_RngNum = -1;
                                        G_CheckRangetan(ty, ChkSide, L_Ary[i]);
                                        int l_Num = G_GetRngNum1tan(ty, L_Ary[i]);
                                        switch (ty)
                                        {
                                            case CheckElement.eleRow:
                                                l_Formula.HCmp = false;
                                                if (l_Formula.HNum == 0)
                                                {
                                                    l_Formula.HNum = l_Num;
                                                }
                                                else if (l_Formula.HNum != l_Num)
                                                {
                                                    ErrCode = 6;
                                                    G_CheckErrortan(ErrCode, L_Ary[i]);
                                                }
                                                break;
                                            case CheckElement.eleCol:
                                                l_Formula.HCmp = true;
                                                if (l_Formula.LNum == 0)
                                                    l_Formula.LNum = l_Num;
                                                else if (l_Formula.LNum != l_Num)
                                                {
                                                    ErrCode = 6;
                                                    G_CheckErrortan(ErrCode, L_Ary[i]);
                                                }
                                                break;
                                            
                                        }
                                        G_RngIsOrdertan(L_Ary[i]);
                                        l_WordFlag = j;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                ErrCode = 16;
                                G_CheckErrortan(ErrCode, L_Ary[i]);
                            }
                        }
                        // Text with no operator and no span, such as "x" or "01", logs error 0.
                        if (l_WordFlag < 0)
                        {
                            ErrCode = 0;
                            G_CheckErrortan(ErrCode, L_Ary[i]);
                        }
                    }
                }
                // Computed rows and computed columns may not meet in one statement, giving error 7
                // as in G_CheckSeparator2tan.
                if (l_Formula.LCmp && l_Formula.HCmp)
                {
                    ErrCode = 7;
                    G_CheckErrortan(ErrCode, Checkstr);
                }
            }
            else
            {
                ErrCode = 0;
                G_CheckErrortan(ErrCode, Checkstr);
            }
        }
        #endregion

        #region//检查计算关系式
        /// <summary>
        /// Checks a side built from bracketed fractions joined by "]+[", "]-[", "]*[" or "]/[". It
        /// splits on the first such operator found, restores the brackets the split removed, and
        /// re-checks each piece, so "[a]+[b]-[c]" becomes "[a]" and "[b]-[c]", and the latter is
        /// split again on "]-[". A piece with no operator must be wrapped in brackets and goes,
        /// unwrapped, to G_CheckSeparator3tan.
        /// </summary>
        private void G_CheckCompute1tan(CheckSide ChkSide, string Checkstr)
        {
            int i;
            int l_WordFlag;
            string[] L_Ary;
            int ErrCode;
            string strJS = "";
            l_WordFlag = -1;
            for (i = 0; i < G_AryCompute1.Length; i++)
            {
                if (Checkstr.IndexOf(G_AryCompute1[i]) >= 0)
                {
                    l_WordFlag = i;
                    break;
                }
            }
            if (l_WordFlag >= 0)
            {
                L_Ary = System.Text.RegularExpressions.Regex.Split(Checkstr, System.Text.RegularExpressions.Regex.Escape(G_AryCompute1[l_WordFlag]), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                for (i = 0; i < L_Ary.Length; i++)
                {
                    // Example: "[1,2]+[3,4]" splits into "[1,2" and "3,4]"; the first regains "]",
                    // the last regains "[", and middle pieces of a longer chain regain both.
                    if (i == 0)
                    {
                        L_Ary[i] = L_Ary[i] + G_AryFormula[1];
                       
                    }
                    else if (i == L_Ary.Length - 1)
                    {
                        L_Ary[i] =  G_AryFormula[0] + L_Ary[i] ;
                    }
                    else
                    {
                        L_Ary[i] = G_AryFormula[0] + L_Ary[i] + G_AryFormula[1];
                    }
                    //检查[]分式合法性
                
                        G_CheckCompute1tan(ChkSide, L_Ary[i]);
                }
            }
            else
            {
                if (Checkstr.Trim() != "")//右侧非空
                {
                    //检查[]
                    strJS = Checkstr;
                    // Same bracket rule as for the left side in G_CheckComparetan: missing
                    // brackets give error 10 and empty brackets error 0.
                    if (strJS.Substring(0, 1) == G_AryFormula[0] && strJS.Substring(strJS.Length - 1) == G_AryFormula[1])
                    {
                        strJS = Checkstr;
                        if (strJS.Substring(0, 1) == G_AryFormula[0])
                            strJS = strJS.Substring(1);
                        if (strJS.Substring(strJS.Length - 1) == G_AryFormula[1])
                            strJS = strJS.Substring(0, strJS.Length - 1);

                        if (strJS.Trim() != "")
                            G_CheckSeparator3tan(ChkSide, strJS);
                        else
                        {
                            ErrCode = 0;
                            G_CheckErrortan(ErrCode, Checkstr);
                        }
                    }
                    else
                    {
                        ErrCode = 10;
                        G_CheckErrortan(ErrCode, Checkstr);
                    }
                }
                else
                {
                    ErrCode = 0;
                    G_CheckErrortan(ErrCode, Checkstr);
                }
            }
        }
        #endregion

        #region//判断检查元素
        /// <summary>
        /// Decides whether a piece is a single valid element of the given kind. Numbers must be
        /// bare ASCII digits with no sign or leading zero, since the text must equal its int.Parse
        /// round trip: "12" and "0" pass, "012" and "+1" fail. eleRow also accepts exactly "H",
        /// eleCol exactly "L", and eleRng needs "N" or "W" followed by such a number. Empty text
        /// always gives false.
        /// </summary>
        private bool G_IsChkLicittan(string ChkStr, CheckElement EleType)
        {
            bool isrv = false;
            {
                if (ChkStr != "")//非空
                {
                    string tmpStr;
                    switch (EleType)
                    {
                        case CheckElement.EleTbl:
                            isrv = false;
                            tmpStr = "";
                            if (IsNumeric(ChkStr))
                            {
                                if (ChkStr == int.Parse(ChkStr).ToString())
                                    isrv = true;
                                else
                                    isrv = false;
                            }
                            else
                                isrv = false;
                            break;
                        case CheckElement.EleSubTbl:
                            isrv = false;
                            tmpStr = "";
                            if (IsNumeric(ChkStr))
                            {
                                if (ChkStr == int.Parse(ChkStr).ToString())
                                    isrv = true;
                                else
                                    isrv = false;
                            }
                            else
                                isrv = false;
                            break;
                        case CheckElement.eleRng:
                            isrv = false;
                            tmpStr = "";
                            // A region code passes if it starts with "N" or "W". Its
                            // first character is then dropped, and the rest must be a plain
                            // number.
                            if (ChkStr.Substring(0, 1) == G_AryRngCpt[0] || ChkStr.Substring(0, 1) == G_AryRngCpt[1])
                            {
                                tmpStr = ChkStr.Substring(1);
                                if (tmpStr != "" && IsNumeric(tmpStr))
                                {
                                    // So "N3" passes, while "N03", "N" and "n3" fail.
                                    if (tmpStr == int.Parse(tmpStr).ToString())
                                        isrv = true;
                                    else
                                        isrv = false;
                                }
                                else
                                    isrv = false;
                            }
                            else
                                isrv = false;
                            break;
                        case CheckElement.eleRow:
                            isrv = false;
                            tmpStr = "";
                            if (IsNumeric(ChkStr))
                            {
                                if (ChkStr == int.Parse(ChkStr).ToString())
                                    isrv = true;
                                else
                                    isrv = false;
                            }
                            else
                            {
                                // Only the bare letter passes; "H+1" is not an element and reaches
                                // the callers' expression checks instead.
                                if (ChkStr == G_AryReplace[0])
                                    isrv = true;
                                else
                                    isrv = false;
                            }
                            break;
                        case CheckElement.eleCol:
                            isrv = false;
                            tmpStr = "";
                            if (IsNumeric(ChkStr))
                            {
                                if (ChkStr == int.Parse(ChkStr).ToString())
                                    isrv = true;
                                else
                                    isrv = false;
                            }
                            else
                            {
                                if (ChkStr == G_AryReplace[1])
                                    isrv = true;
                                else
                                    isrv = false;
                            }
                            break;
                        case CheckElement.eleRowH:
                            isrv = false;
                            tmpStr = "";
                            if (IsNumeric(ChkStr))
                            {
                                if (ChkStr == int.Parse(ChkStr).ToString())
                                    isrv = true;
                                else
                                    isrv = false;
                            }
                            else
                                isrv = false;
                            break;
                        case CheckElement.eleColl:
                            isrv = false;
                            tmpStr = "";
                            if (IsNumeric(ChkStr))
                            {
                                if (ChkStr == int.Parse(ChkStr).ToString())
                                    isrv = true;
                                else
                                    isrv = false;
                            }
                            else
                                isrv = false;
                            break;
                    }
                }
                else
                    isrv = false;
                return isrv;
            }
        }
        #endregion

        #region
        /// <summary>
        /// True only when every character is an ASCII digit '0' to '9'. An empty string has no
        /// character to fail and returns true, so a "D" prefix with nothing after it passes in
        /// G_CheckCompute2tan, and the eleRng case tests for empty text before calling this. A null
        /// string throws inside the try and returns false.
        /// </summary>
        private bool IsNumeric(string number)
        {
            try
            {
                for (int i = 0; i < number.Length; i++)
                {
                    if (number[i] < '0' || number[i] > '9')
                    {
                        return false;
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion
        /// <summary>
        /// Element kinds for G_IsChkLicittan. EleTbl, EleSubTbl, eleRowH and eleColl accept whole
        /// numbers only; eleRow and eleCol also accept the bare H or L; eleRng accepts a region
        /// code.
        /// </summary>
        public enum CheckElement
        {
            EleTbl = 0,
            EleSubTbl = 1,
            eleRng = 2,
            eleRow = 3,
            eleRowH = 4,
            eleCol = 5,
            eleColl = 6,
        }

        /// <summary>
        /// Which side of a comparison is being checked. It is passed down the calls, but no check
        /// in this class branches on its value.
        /// </summary>
        public enum CheckSide
        {
            leftSide = 0,
            rightSide = 1,
        }
    }
}
