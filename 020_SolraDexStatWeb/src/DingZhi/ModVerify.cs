/*
 * Checks the syntax of text check formulas and collects coded error messages in ResultString as it
 * goes. G_CheckSeparator1 is the entry point: it splits the input into formulas at spaces and
 * resets the shared l_Formula state for each one. A formula with ";" definitions (H= for rows, L=
 * for columns) goes through G_CheckSeparator2, which records the definitions before its comparison
 * part reaches G_CheckCompare. G_CheckCompare splits at the comparison operator and sends each
 * side to G_CheckAreaRC (types 0 and 1) or to G_CheckCompute1 and G_CheckSeparator3 (types 2 and
 * 3). These rely on G_CheckCompute, G_CheckRange, the range counters and G_IsChkLicit, with
 * l_Formula and the L_AryRngOrd/l_RngNum buffer carrying results between calls.
 */
using System;


namespace SolraDex.Stat.Web.DingZhi
{
    /// <summary>
    /// Each instance holds per-formula state in l_Formula and the range buffer
    /// L_AryRngOrd/l_RngNum, which the check methods read and overwrite as they run, so calls on
    /// one instance belong to one check at a time. Errors are reported only by appending to
    /// ResultString through G_CheckError.
    /// </summary>
    public class ModVerify
    {
        /// <summary>
        /// Tells which side of the comparison operator a term came from: G_CheckCompare passes
        /// leftSide for the text before the operator and rightSide for the text after it, and the
        /// definition parts handled by G_CheckSeparator2 pass rightSide. The value is handed down
        /// through the check methods unchanged.
        /// </summary>
        public enum CheckSide
        {
            leftSide = 0,
            rightSide = 1
        }

        /// <summary>
        /// Selects the token rule applied by G_IsChkLicit. EleTbl, EleSubTbl, eleRowH and eleColl
        /// accept only a number of one to three digits without a leading zero. eleRow also accepts
        /// the bare placeholder "H", and eleCol accepts the bare "L". eleRng accepts "N" or "W"
        /// followed by one or two such digits. eleRowH and eleColl reject the bare placeholder,
        /// which matters where G_CheckSeparator2 applies them to the text after "H=" or "L=".
        /// </summary>
        public enum CheckElement
        {
            EleTbl = 0,
            EleSubTbl = 1,
            eleRng = 2,
            eleRow = 3,
            eleRowH = 4,
            eleCol = 5,
            eleColl = 6
        }

        #region 变量定义
        /// <summary>
        /// Comparison operators searched by G_CheckCompare in array order; the first one found
        /// inside a formula decides where that formula is split into its two sides.
        /// </summary>
        public string[] G_AryCompare;
        /// <summary>
        /// Entry i is the logical negation of G_AryCompare[i]: "&gt;=" pairs with "&lt;",
        /// "&lt;&gt;" with "=", and "=" with "≠".
        /// </summary>
        public string[] G_AryCompare_Invert;//条件(计算机存储)翻译为文本的比较符号
        /// <summary>
        /// Arithmetic operators; G_CheckCompute and G_CheckSeparator3 take the first one present in
        /// array order, so "1+2*3" is split at "+" before "*". Loops bounded by Length - 1 leave
        /// out "...". Loops starting at index 2 look only at "*", "/" and "...", the operators that
        /// G_CheckSeparator3 refuses next to a placeholder with code 18.
        /// </summary>
        public string[] G_AryCompute;
        /// <summary>
        /// Separators between whole bracketed terms of the form "[x]+[y]", tried by G_CheckCompute1
        /// in array order; each one includes the closing and opening bracket around the operator.
        /// </summary>
        public string[] G_AryCompute1;
        /// <summary>
        /// Row or column range notation: "," lists single members ("1,3,5") and "..." spans from
        /// one number to another ("1...3"). G_CheckRange tries "," first, so a mixed list such as
        /// "1,3...5" is split at the commas and the span is handled by recursion.
        /// </summary>
        public string[] G_AryRange;
        /// <summary>
        /// Opening and closing bracket that enclose a term; G_CheckAreaRC and G_CheckCompute1 test
        /// a term's first and last characters against these two strings.
        /// </summary>
        public string[] G_AryFormula;
        /// <summary>
        /// Formula separators; G_CheckSeparator1 splits its input at entry 0, a single space, so
        /// one formula cannot itself contain a space.
        /// </summary>
        public string[] G_ArySeparator1;

        /// <summary>
        /// ";" separates a formula's comparison from its H= and L= definitions (G_CheckSeparator2);
        /// the "," in G_Separator3 separates the fields inside a bracketed term (G_CheckAreaRC,
        /// G_CheckReplace_FirstElement, G_CheckSeparator3).
        /// </summary>
        public string G_Separator2;
        public string G_Separator3;
        /// <summary>
        /// Placeholders: "H" is allowed in a formula only after an "H=" part has set l_Formula.H,
        /// and "L" only after an "L=" part has set l_Formula.L. Using either one without its
        /// definition reports code 14.
        /// </summary>
        public string[] G_AryReplace;
        public string[] G_AryCheckType;
        /// <summary>
        /// Leading letters of an area code under the eleRng rule of G_IsChkLicit; the comparison is
        /// case-sensitive, so "n1" fails while "N1" and "W1" pass.
        /// </summary>
        public string[] G_AryRngCpt;
        /// <summary>
        /// Filled by G_CheckRange: each single member is parsed and stored at index l_RngNum after
        /// the increment, with Array.Resize growing the array one slot at a time. G_RngIsOrder then
        /// reads entries 0 to l_RngNum.
        /// </summary>
        private int[] L_AryRngOrd;  //为校核式指定区域顺序时使用
        private int[] L_AryRngElm;  //表示行列替换式的区域个数
        /// <summary>
        /// Index of the last filled L_AryRngOrd entry, so -1 means empty. Each call to G_CheckRange
        /// from another method is preceded by setting it to -1, which makes the first member land
        /// at index 0.
        /// </summary>
        private int l_RngNum;

        public string G_Separator4tan;

        public string[] G_AryCompute2tan;

        /// <summary>
        /// Accumulated report: each G_CheckError call appends "place|message;  ". Only the
        /// constructor empties it, so messages from earlier G_CheckSeparator1 calls on the same
        /// instance stay in front of later ones.
        /// </summary>
        public string ResultString;
        private string L_CheckString;

        /// <summary>
        /// State of the formula being checked, reset by G_CheckSeparator1 before each formula. H
        /// and L record that an "H=" or "L=" definition was seen, HNum and LNum the member count
        /// that a definition or a row/column field produced, and HCmp and LCmp whether that field
        /// was a computation. G_CheckSeparator2 writes it before the comparison is parsed, and
        /// G_CheckRange, G_CheckCompute and G_CheckSeparator3 read it.
        /// </summary>
        private T_Formula l_Formula;
        #endregion

        #region 程序代码
        /// <summary>
        /// 定义错误信息
        /// </summary>
        /// <param name="ErrCode">错误代码</param>
        /// <param name="errCheckTypeId">校核检查类型标示</param>
        /// <param name="errPlace">校核式</param>
        /// <returns></returns>
        public string G_CheckError(int ErrCode, int errCheckTypeId, string errPlace)
        {
            // Builds the message for one code. A code outside 0 to 21 leaves sMsg empty, and the
            // place is still appended to ResultString with that empty message.
            string sMsg = "";

            switch (ErrCode)
            {
                case 0:
                    sMsg = "包含无效字符,无法解析。";
                    break;
                case 1:
                    sMsg = "校核式中不包含或包含多个逻辑关系符号。";
                    break;
                case 2:
                    sMsg = "一个校核式不能有多个逻辑关系符号。";
                    break;
                case 3:
                    sMsg = "校核式中行、列号必须为正整数";
                    break;
                case 4:
                    sMsg = "校核式中指定行（或列）范围应从小到大。";
                    break;
                case 5:
                    sMsg = "校核式中指定行（或列）范围应为正整数。";
                    break;
                case 6:
                    sMsg = "校核式中指定行（或列）范围不匹配。";
                    break;
                case 7:
                    sMsg = "校核式中不允许同时指定行列为计算式。";
                    break;
                case 8:
                    sMsg = "校核式左侧未定义。";
                    break;
                case 9:
                    sMsg = "校核式右侧未定义。";
                    break;
                case 10:
                    sMsg = "格式错误，分式应用“[]”标识。";
                    break;
                case 11:
                    sMsg = "校核式中没有比较符，结构不完整。";
                    break;
                case 12:
                    sMsg = "校核式中指定行（或列）范围应按从小到大顺序定义。";
                    break;
                case 13:
                    sMsg = "套表、子表代号必须为整数。";
                    break;
                case 14:
                    sMsg = "没有定义行（或列）替换式";
                    break;
                case 15:
                    sMsg = "行、列位置错误。";
                    break;
                case 16:
                    sMsg = "定义行（或列）范围不能包含替换符号。";
                    break;
                case 17:
                    sMsg = "区域号定义必须以N(表内)或W（表外）为开头。(注意：N、W必须大写)";
                    break;
                case 18:
                    sMsg = "替换符只能用“+”、“-”运算符。";
                    break;
                case 19:
                    sMsg = "校核式中不能将行列同时作为计算式。";
                    break;
                case 20:
                    sMsg = "定义替换式的校核式中，第一个成员必须包含替换式。";
                    break;
                case 21:
                    sMsg = "SQL语句语法错误";
                    break;
            }

            // Appends in the form place + "|" + message + ";  ". For example, G_CheckError(3, 0,
            // "1a") adds "1a|", then the code 3 text, then ";  ".
            ResultString += errPlace + "|" + sMsg + ";  ";
            return sMsg;
        }

        /// <summary>
        /// Fills every token table the check methods read and creates l_Formula, so an instance is
        /// ready as soon as it is built. The methods index these arrays directly and depend on the
        /// positions set here.
        /// </summary>
        public ModVerify()
        {
            G_AryCompare = new string[6];
            // Two-character operators come before the one-character ones they contain. With ">"
            // ahead of ">=", "1>=2" would split at ">" into "1" and "=2"; with this order it
            // splits into "1" and "2". "<>" likewise comes before "<" and ">".
            G_AryCompare[0] = ">=";
            G_AryCompare[1] = "<=";
            G_AryCompare[2] = "<>";
            G_AryCompare[3] = ">";
            G_AryCompare[4] = "<";
            G_AryCompare[5] = "=";

            G_AryCompare_Invert = new string[6];

            G_AryCompute = new string[5];

            G_AryCompute1 = new string[4];

            G_AryRange = new string[2];

            G_AryFormula = new string[2];

            G_ArySeparator1 = new string[3];

            G_AryReplace = new string[2];
            G_AryCheckType = new string[4];
            G_AryRngCpt = new string[2];
            G_AryCompute2tan = new string[3];

            G_AryCheckType[0] = "行校核";
            G_AryCheckType[1] = "列校核";
            G_AryCheckType[2] = "行列校核";
            G_AryCheckType[3] = "表间校核";

            G_AryCompare_Invert[0] = "<";
            G_AryCompare_Invert[1] = ">";
            G_AryCompare_Invert[2] = "=";
            G_AryCompare_Invert[3] = "<=";
            G_AryCompare_Invert[4] = ">=";
            G_AryCompare_Invert[5] = "≠";

            G_AryCompute[0] = "+";
            G_AryCompute[1] = "-";
            G_AryCompute[2] = "*";
            G_AryCompute[3] = "/";
            G_AryCompute[4] = "...";

            G_AryCompute1[0] = "]+[";
            G_AryCompute1[1] = "]-[";
            G_AryCompute1[2] = "]*[";
            G_AryCompute1[3] = "]/[";

            G_AryCompute2tan[0] = "%";
            G_AryCompute2tan[1] = "m";
            G_AryCompute2tan[2] = "D";

            G_AryRange[0] = ",";
            G_AryRange[1] = "...";

            G_AryFormula[0] = "[";
            G_AryFormula[1] = "]";

            G_ArySeparator1[0] = " ";
            G_ArySeparator1[1] = '\r'.ToString() + '\n'.ToString();
            G_ArySeparator1[2] = '\n'.ToString();

            G_Separator2 = ";";
            G_Separator3 = ",";
            G_Separator4tan = ":";

            G_AryReplace[0] = "H";
            G_AryReplace[1] = "L";

            G_AryRngCpt[0] = "N";
            G_AryRngCpt[1] = "W";

            l_Formula = new T_Formula();
            ResultString = "";
        }
        /// <summary>
        /// Reports code 12 when the members G_CheckRange stored in L_AryRngOrd are not strictly
        /// increasing, so it must run after G_CheckRange has filled the buffer for the same text.
        /// With l_RngNum at 0 or -1 there is no pair to compare and nothing is reported. Example:
        /// "1,3,3" stores 1, 3, 3; at i = 2 the entry 3 is not above 3, giving one code 12.
        /// </summary>
        public void G_RngIsOrder(int CheckTypeId, string Checkstr)
        {
            int i1;
            if (l_RngNum > 0)
            {
                for (int i = 1; i <= l_RngNum; i++)
                {
                    // Each entry is compared with the one before it. The loop stops at the first
                    // failure, so one call reports code 12 at most once.
                    if (L_AryRngOrd[i] <= L_AryRngOrd[i - 1])
                    {
                        i1 = 12;
                        G_CheckError(i1, CheckTypeId, Checkstr);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 返回区域的个数
        /// </summary>
        /// <param name="CheckTypeId"></param>
        /// <param name="EleType"></param>
        /// <param name="Checkstr"></param>
        /// <returns></returns>
        public int G_GetRngNum1(int CheckTypeId, CheckElement EleType, string Checkstr)
        {
            string[] sAry_str;
            int i1, i2, ii;
            int i = 0;
            // Counts the members of a row or column list. Each comma field that is a single valid
            // value counts 1, and each field with "..." adds its span from G_GetRngNum2. Example:
            // "1,3...5" gives 1 from "1" and 3 from "3...5", so 4. A field that is neither reports
            // code 0 and adds nothing. A comma has no special meaning in a regular expression, so
            // it is used as the split pattern unescaped.
            if (Checkstr.IndexOf(G_AryRange[0]) >= 0)
            {
                sAry_str = System.Text.RegularExpressions.Regex.Split(Checkstr, G_AryRange[0],
                    System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                for (ii = 0; ii < sAry_str.Length; ii++)
                {
                    if (G_IsChkLicit(sAry_str[ii], EleType))
                        i++;
                    else
                    {
                        if (sAry_str[ii].IndexOf(G_AryRange[1]) >= 0)
                            i = i + G_GetRngNum2(CheckTypeId, EleType, sAry_str[ii]);
                        else
                        {
                            i1 = 0;
                            G_CheckError(i1, CheckTypeId, sAry_str[ii]);
                        }
                    }

                }
            }
            else
                i = G_GetRngNum2(CheckTypeId, EleType, Checkstr);
            return i;
        }

        /// <summary>
        /// Digits-only test, ASCII '0' to '9' only. An empty string is not numeric. A null string
        /// throws inside the loop and is turned into false by the catch.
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
                return number.Length > 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Tests one token against the rule for EleType and returns true only for an exact match.
        /// It reports no errors itself; the callers decide which code a failed test gets.
        /// </summary>
        private bool G_IsChkLicit(string ChkStr, CheckElement EleType)
        {
            bool blTemp = false;
            string ss;

            switch (EleType)
            {
                case CheckElement.EleTbl:
                    blTemp = false;
                    ss = "";
                    // The Length < 4 test keeps int.Parse inside int range.
                    if (IsNumeric(ChkStr) && ChkStr.Length < 4)
                    {
                        // The round trip through int.Parse rejects leading zeros: "012" becomes
                        // "12" and no longer matches, while "0" and "12" pass.
                        if (ChkStr == int.Parse(ChkStr).ToString())
                            blTemp = true;
                        else
                            blTemp = false;
                    }
                    else
                    {
                        blTemp = false;
                    }
                    break;
                case CheckElement.EleSubTbl:
                    blTemp = false;
                    ss = "";
                    if (IsNumeric(ChkStr) && ChkStr.Length < 4)
                    {
                        if (ChkStr == int.Parse(ChkStr).ToString())
                            blTemp = true;
                        else
                            blTemp = false;
                    }
                    else
                    {
                        blTemp = false;
                    }
                    break;
                case CheckElement.eleRng:
                    blTemp = false;
                    ss = "";
                    // An area code starts with "N" or "W". The test reads the first character, so
                    // ChkStr must not be empty here, since Substring(0, 1) throws on an empty
                    // string.
                    if (ChkStr.Substring(0, 1) == G_AryRngCpt[0] || ChkStr.Substring(0, 1) == G_AryRngCpt[1])
                    {
                        ss = ChkStr.Substring(1);
                        // The length limit applies to the whole token, letter included, so "N12"
                        // passes and "N123" does not.
                        if (IsNumeric(ss) && ChkStr.Length < 4)
                        {
                            // The round-trip rejects leading zeros such as "N01". A bare "N"
                            // leaves an empty number part, which IsNumeric refuses.
                            if (ss == int.Parse(ss).ToString())
                                blTemp = true;
                            else
                                blTemp = false;

                        }
                        else
                        {
                            blTemp = false;
                        }
                    }
                    else
                    {
                        blTemp = false;
                    }
                    break;
                case CheckElement.eleRow:
                    blTemp = false;
                    ss = "";
                    if (IsNumeric(ChkStr) && ChkStr.Length < 4)
                    {
                        if (ChkStr == int.Parse(ChkStr).ToString())
                            blTemp = true;
                        else
                            blTemp = false;

                    }
                    else
                    {
                        // For eleRow the bare placeholder "H" also passes, which lets a row field
                        // read just "H"; callers that must tell the two apart test for "H"
                        // separately.
                        if (ChkStr == G_AryReplace[0]) blTemp = true; else blTemp = false;
                    }
                    break;
                case CheckElement.eleCol:
                    blTemp = false;
                    ss = "";
                    if (IsNumeric(ChkStr) && ChkStr.Length < 4)
                    {
                        if (ChkStr == int.Parse(ChkStr).ToString())
                            blTemp = true;
                        else
                            blTemp = false;

                    }
                    else
                    {
                        // Likewise, eleCol also accepts the bare placeholder "L".
                        if (ChkStr == G_AryReplace[1]) blTemp = true; else blTemp = false;
                    }
                    break;
                case CheckElement.eleRowH:
                    blTemp = false;
                    ss = "";
                    // eleRowH and eleColl take numbers only. Where G_CheckSeparator2 applies them
                    // to the text after "H=" or "L=", "H" or "L" alone is therefore not taken as a
                    // single value.
                    if (IsNumeric(ChkStr) && ChkStr.Length < 4)
                    {
                        if (ChkStr == int.Parse(ChkStr).ToString())
                            blTemp = true;
                        else
                            blTemp = false;

                    }
                    else
                    {
                        blTemp = false;
                    }
                    break;
                case CheckElement.eleColl:
                    blTemp = false;
                    ss = "";
                    if (IsNumeric(ChkStr) && ChkStr.Length < 4)
                    {
                        if (ChkStr == int.Parse(ChkStr).ToString())
                            blTemp = true;
                        else
                            blTemp = false;

                    }
                    else
                    {
                        blTemp = false;
                    }
                    break;
            }
            return blTemp;
        }

        /// <summary>
        /// 返回区域的个数
        /// </summary>
        /// <param name="CheckTypeId"></param>
        /// <param name="EleType"></param>
        /// <param name="Checkstr"></param>
        /// <returns></returns>
        public int G_GetRngNum2(int CheckTypeId, CheckElement EleType, string Checkstr)
        {
            // Counts the members of one span "a...b" as 1 + b - a; for example, "2...5" gives 4.
            // Text without "..." gives 0. A span whose ends are not both valid values also gives
            // 0, without an error.
            string[] sAry_str;
            int i1, i2, ii;
            int i = 0;
            string ss;
            ii = 0;
            if (Checkstr.IndexOf(G_AryRange[1]) >= 0)
            {
                // "..." must be escaped because each dot would otherwise match any character.
                sAry_str = System.Text.RegularExpressions.Regex.Split(Checkstr,
                    System.Text.RegularExpressions.Regex.Escape(G_AryRange[1]),
                    System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                // Exactly two ends are required; "1...2...3" splits into three parts and reports
                // code 0.
                if (sAry_str.Length == 2)
                {
                    if (G_IsChkLicit(sAry_str[0], EleType) && G_IsChkLicit(sAry_str[1], EleType))
                    {
                        // No order check happens here, so "5...2" yields 1 + 2 - 5 = -2. The
                        // callers in G_CheckSeparator2 and G_CheckSeparator3 run G_RngIsOrder on
                        // the same text, and that call reports the descending span.
                        i = 1 + int.Parse(sAry_str[1]) - int.Parse(sAry_str[0]);
                    }
                    else
                        i = 0;
                }
                else
                {
                    i = 0;
                    i1 = 0;
                    G_CheckError(i1, CheckTypeId, Checkstr);
                }

            }
            else
                i = 0;
            return i;
        }

        /// <summary>
        /// 检查区域定义是否合法
        /// </summary>
        /// <param name="CheckTypeId"></param>
        /// <param name="Checkstr"></param>
        public void G_CheckAreaRC(int CheckTypeId, CheckElement EleType, CheckSide ChkSide,
            string Checkstr)
        {
            // Checks one side of a type 0 or 1 comparison. The side is either wrapped in "[...]"
            // or has no brackets at all. Inside, "area,expression" splits at the comma into an
            // area code and an expression, while text without a comma is a bare expression;
            // expressions go to G_CheckCompute. Checkstr must be non-empty, which G_CheckCompare
            // ensures by skipping blank sides. A side with only one bracket reports code 10.
            string ss;
            int i1;
            string[] sAry_str;
            if (Checkstr.Substring(0, 1) == G_AryFormula[0]
                && (Checkstr.Substring(Checkstr.Length - 1) == G_AryFormula[1]))
            {
                // Drops the brackets, so "[N1,1+2]" becomes "N1,1+2".
                ss = Checkstr.Substring(1, Checkstr.Length - 2);
                if (ss.IndexOf(G_Separator3) >= 0)
                {
                    // Only types 0 and 1 are split at the comma here, and only the first two comma
                    // fields are examined.
                    switch (CheckTypeId)
                    {
                        case 0:
                        case 1:
                            sAry_str = System.Text.RegularExpressions.Regex.Split(ss, G_Separator3,
                            System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                            // The first field must be an area code such as "N1" or "W12". A bad
                            // code is reported as code 0 in this bracketed form and as code 17 in
                            // the unbracketed form below.
                            if (G_IsChkLicit(sAry_str[0], CheckElement.eleRng))
                            {
                            }
                            else
                            {
                                i1 = 0;
                                G_CheckError(i1, CheckTypeId, Checkstr);
                            }
                            // An empty second field, as in "N1,", is accepted without an
                            // expression check. Otherwise, "1+2" in "N1,1+2" is split at "+" by
                            // G_CheckCompute and both numbers pass.
                            if (sAry_str[1] != "")
                                G_CheckCompute(CheckTypeId, EleType, ChkSide, sAry_str[1]);
                            break;
                    }
                }
                else
                {
                    G_CheckCompute(CheckTypeId, EleType, ChkSide, ss);
                }
            }
            else
            {
                // Reached when the brackets do not enclose the whole side. This test separates "no
                // bracket at all" from "only one of them", such as "[1+2" or "1+2]", which goes to
                // code 10.
                if (Checkstr.Substring(0, 1) != G_AryFormula[0]
                && (Checkstr.Substring(Checkstr.Length - 1) != G_AryFormula[1]))
                {
                    ss = Checkstr;
                    if (ss.IndexOf(G_Separator3) >= 0)
                    {
                        switch (CheckTypeId)
                        {
                            case 0:
                            case 1:
                                sAry_str = System.Text.RegularExpressions.Regex.Split(ss, G_Separator3,
                                System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                                if (G_IsChkLicit(sAry_str[0], CheckElement.eleRng))
                                {
                                }
                                else
                                {
                                    i1 = 17;
                                    G_CheckError(i1, CheckTypeId, Checkstr);
                                }
                                if (sAry_str[1] != "")
                                    G_CheckCompute(CheckTypeId, EleType, ChkSide, sAry_str[1]);
                                break;
                        }
                    }
                    else
                        G_CheckCompute(CheckTypeId, EleType, ChkSide, ss);
                }
                else
                {
                    i1 = 10;
                    G_CheckError(i1, CheckTypeId, Checkstr);
                }
            }
        }

        /// <summary>
        /// Returns true, meaning code 20 should be reported, when the first bracketed term of the
        /// part before the first ";" has comma fields, its row field lacks "H" and its column field
        /// lacks "L". It returns false when there is no ";", no complete "[...]" or no comma inside
        /// the first brackets. Example: "[N1,2,3]&gt;=0;H=1...3" gives true, while
        /// "[N1,H,3]&gt;=0;H=1...3" gives false.
        /// </summary>
        private bool G_CheckReplace_FirstElement(int CheckTypeId, string Checkstr)
        {
            bool bl = false;
            if (Checkstr.IndexOf(G_Separator2) >= 0)
            {
                string[] sAry_ele = System.Text.RegularExpressions.Regex.Split(Checkstr, G_Separator2,
                        System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                string[] tAry_str;
                string rs, cs;
                int i, i0 = -1, i1 = 0;
                string sa = "";
                i = 0;
                // i0 stays -1 until the first "[" is found, including a "[" at index 0.
                for (; i < sAry_ele[0].Length; i++)
                {
                    if (i0 < 0 && sAry_ele[0].Substring(i, 1) == G_AryFormula[0])
                        i0 = i;
                    else
                        if (i0 >= 0 && sAry_ele[0].Substring(i, 1) == G_AryFormula[1])
                        {
                            // The scan stops at the first "]" after the first "[", so only the
                            // first bracketed term is looked at.
                            i1 = i;
                            break;
                        }

                }

                // sa is the text between the first "[" and the next "]".
                // "1+[N1,H,3]" gives "N1,H,3".
                if (i0 >= 0 && i1 > 0)
                    sa = sAry_ele[0].Substring(i0 + 1, i1 - i0 - 1);

                if (sa != "" && sa.IndexOf(G_Separator3) >= 0)   //应用独立的分式，1+[X+Y]
                {
                    tAry_str = System.Text.RegularExpressions.Regex.Split(sa, G_Separator3,
                        System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    // These indexes need at least two comma fields, which the comma test above
                    // ensures.
                    rs = tAry_str[tAry_str.Length - 2];
                    cs = tAry_str[tAry_str.Length - 1];

                    // The row field is the next-to-last comma field and the column field the last,
                    // the same positions G_CheckSeparator3 uses. "H" anywhere in the row field, or
                    // "L" anywhere in the column field, is enough to return false.
                    if (rs.IndexOf(G_AryReplace[0]) >= 0 || cs.IndexOf(G_AryReplace[1]) >= 0)
                        bl = false;
                    else
                        bl = true;

                }
            }
            return bl;
        }

        /// <summary>
        /// 计算式两端操作符为[x]+[]+[]+[]格式
        /// </summary>
        /// <param name="CheckTypeId"></param>
        /// <param name="ChkSide"></param>
        /// <param name="Checkstr"></param>
        private void G_CheckCompute1(int CheckTypeId, CheckSide ChkSide, string Checkstr)
        {
            int i;
            string[] sAry_str;
            int i_findkey = -1;
            int i1;
            string sa = "";

            i_findkey = -1;
            // Looks for the first separator of G_AryCompute1 in array order. The search uses
            // IndexOf, so brackets and operator are matched as literal text.
            for (i = 0; i < G_AryCompute1.Length; i++)
            {
                if (Checkstr.IndexOf(G_AryCompute1[i]) >= 0)
                {
                    i_findkey = i;
                    break;
                }
            }
            // G_CheckCompare sends type 0 and 1 sides to G_CheckAreaRC, so reaching this method
            // with those types reports code 0 straight away.
            switch (CheckTypeId)
            {
                case 0:
                case 1:
                    i1 = 0;
                    G_CheckError(i1, CheckTypeId, Checkstr);
                    break;

                case 2:
                case 3:
                    if (i_findkey >= 0)
                    {
                        sAry_str = System.Text.RegularExpressions.Regex.Split(Checkstr,
                        G_AryCompute1[i_findkey],
                        System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                        for (i = 0; i < sAry_str.Length; i++)
                        {
                            // Splitting removes the "]" and "[" around the operator. The first
                            // piece gets its "]" back, the last piece its "[", and the middle
                            // pieces both, before each piece is checked again by recursion.
                            if (i == 0) sAry_str[i] = sAry_str[i] + G_AryFormula[1];
                            else
                            {
                                if (i == sAry_str.Length - 1)
                                    sAry_str[i] = G_AryFormula[0] + sAry_str[i];
                                else
                                    sAry_str[i] = G_AryFormula[0] + sAry_str[i] + G_AryFormula[1];
                            }
                            G_CheckCompute1(CheckTypeId, ChkSide, sAry_str[i]);
                        }
                    }
                    else
                    {
                        // Without a separator the text is one term. It must be "[" ... "]" with
                        // non-blank content, which goes on to G_CheckSeparator3. "[]" or "[ ]"
                        // reports code 0, a term missing a bracket reports code 10, and blank text
                        // reports code 0.
                        if (Checkstr.Trim() != "")
                        {
                            sa = Checkstr;
                            if (sa.Substring(0, 1) == G_AryFormula[0]
                                && (sa.Substring(sa.Length -
                                1) == G_AryFormula[1]))
                            {
                                sa = Checkstr;
                                // Both bracket tests hold here, so one "[" and one "]" are
                                // removed; for example, "[N1,H,3]" becomes "N1,H,3".
                                if (sa.Substring(0, 1) == G_AryFormula[0]) sa = sa.Substring(1);
                                if (sa.Substring(sa.Length - 1) == G_AryFormula[1])
                                    sa = sa.Substring(0, sa.Length - 1);
                                if (sa.Trim() != "")
                                    G_CheckSeparator3(CheckTypeId, ChkSide, sa);
                                else
                                {
                                    i1 = 0;
                                    G_CheckError(i1, CheckTypeId, Checkstr);
                                }
                            }
                            else
                            {
                                i1 = 10;
                                G_CheckError(i1, CheckTypeId, Checkstr);
                            }
                        }
                        else
                        {
                            i1 = 0;
                            G_CheckError(i1, CheckTypeId, Checkstr);
                        }
                    }

                    break;
            }

        }

        /// <summary>
        /// 分号检测
        /// </summary>
        /// <param name="CheckTypeId"></param>
        /// <param name="Checkstr"></param>
        private void G_CheckSeparator2(int CheckTypeId, string Checkstr)
        {
            // Handles a type 2 or 3 formula that contains ";". Part 0 is the comparison. With
            // three parts, part 1 must be a row definition "H=..." and part 2 a column definition
            // "L=..."; with two parts, part 1 may be either. The text of each definition is a
            // single number, a computation with "+", "-", "*" or "/", or a range list, and the
            // result is written into l_Formula. More than three parts reports code 0.
            string[] sAry_str;
            int i, i_CmpKey1;
            int i1 = 0;
            int j, ii;
            int jj;

            CheckSide ss;
            CheckElement ce;
            string tt;

            // A blank formula is skipped without any error.
            if (Checkstr.Trim() == "") return;
            sAry_str = System.Text.RegularExpressions.Regex.Split(Checkstr, G_Separator2,
                        System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            if (sAry_str.Length <= 3)
            {
                // The parts are visited from last to first so the definitions set l_Formula.H,
                // l_Formula.L and the counts before part 0 is compared. In forward order, a
                // comparison using "H" would meet an unset flag in G_CheckSeparator3 and report
                // code 14.
                for (i = sAry_str.Length - 1; i >= 0; i--)
                {

                    switch (i)
                    {
                        case 0:
                            G_CheckCompare(CheckTypeId, sAry_str[i]);
                            break;
                        case 1://判断是行替换式
                            {
                                tt = "";
                                // With three parts, this part may only define rows. "L=2" here
                                // reports code 0, and so does any part of two characters or fewer,
                                // such as "H=".
                                if (sAry_str.Length == 3)
                                {
                                    if (sAry_str[i].Length > 2)
                                    {
                                        tt = sAry_str[i].Substring(2);
                                        if (sAry_str[i].Substring(0, 2) == G_AryReplace[0] + "=")
                                        {
                                            l_Formula.H = true;
                                            // A single row value gives the definition one member
                                            // and no computation; for example, "H=5" sets HNum to
                                            // 1.
                                            if (G_IsChkLicit(tt, CheckElement.eleRow))
                                            {
                                                l_Formula.HNum = 1;
                                                l_Formula.HCmp = false;

                                            }
                                            else
                                            {
                                                i_CmpKey1 = -1;
                                                // The bound Length - 1 leaves "..." out of this
                                                // search, so "H=1...3" is not taken as a computation
                                                // and falls to the range branch below. Example:
                                                // "H=1+2" matches "+", passes "1+2" to
                                                // G_CheckCompute and counts as one computed member.
                                                for (ii = 0; ii < G_AryCompute.Length - 1; ii++)
                                                {
                                                    if (sAry_str[i].IndexOf(G_AryCompute[ii]) >= 0)
                                                    {
                                                        G_CheckCompute(CheckTypeId, CheckElement.eleRow, CheckSide.rightSide, tt);
                                                        l_Formula.HNum = 1;
                                                        l_Formula.HCmp = true;
                                                        i_CmpKey1 = ii;
                                                        break;
                                                    }
                                                }
                                                if (i_CmpKey1 < 0)
                                                {
                                                    // A "," or "..." list: l_RngNum is set to -1 so
                                                    // G_CheckRange fills L_AryRngOrd from index 0,
                                                    // G_RngIsOrder then checks that it ascends, and
                                                    // G_GetRngNum1 counts it. Example: "H=1,3...5"
                                                    // stores 1, 3 and 5, passes the order check and sets
                                                    // HNum to 4.
                                                    for (ii = 0; ii < G_AryRange.Length; ii++)
                                                    {
                                                        if (sAry_str[i].IndexOf(G_AryRange[ii]) >= 0)
                                                        {

                                                            l_RngNum = -1;
                                                            G_CheckRange(CheckTypeId, CheckElement.eleRow, CheckSide.rightSide, tt);
                                                            G_RngIsOrder(CheckTypeId, sAry_str[i]);
                                                            j = G_GetRngNum1(CheckTypeId, CheckElement.eleRow, tt);
                                                            l_Formula.HNum = j;
                                                            l_Formula.HCmp = false;
                                                            i_CmpKey1 = ii;
                                                            break;
                                                        }
                                                    }
                                                }
                                                // Text after "H=" that is neither a value, a
                                                // computation nor a range, such as "H=a", reports
                                                // code 0.
                                                if (i_CmpKey1 < 0)
                                                {
                                                    jj = 0;
                                                    G_CheckError(jj, CheckTypeId, sAry_str[i]);
                                                }

                                            }

                                        }
                                        else
                                        {
                                            jj = 0;
                                            G_CheckError(jj, CheckTypeId, sAry_str[i]);
                                        }
                                    }
                                    else
                                    {
                                        jj = 0;
                                        G_CheckError(jj, CheckTypeId, sAry_str[i]);
                                    }
                                }
                                else
                                {
                                    // With two parts, the single definition may be for rows or
                                    // columns. The stricter eleRowH or eleColl rule is used, so
                                    // "H=H" or "L=L" is not accepted as a single value and ends in
                                    // code 0.
                                    ss = CheckSide.rightSide;
                                    if (sAry_str[i].Length > 2)
                                    {
                                        tt = sAry_str[i].Substring(2);
                                        if (sAry_str[i].Substring(0, 2) == G_AryReplace[0] + "=" ||
                                            sAry_str[i].Substring(0, 2) == G_AryReplace[1] + "=")
                                        {
                                            if (sAry_str[i].Substring(0, 2) == G_AryReplace[0] + "=")
                                            {
                                                l_Formula.H = true;
                                                l_Formula.L = false;
                                                ce = CheckElement.eleRowH;

                                            }
                                            else
                                            {
                                                l_Formula.H = false;
                                                l_Formula.L = true;
                                                ce = CheckElement.eleColl;
                                            }
                                            if (G_IsChkLicit(tt, ce))
                                            {
                                                switch (ce)
                                                {
                                                    case CheckElement.eleRow:
                                                        l_Formula.HNum = 1;
                                                        l_Formula.HCmp = false;
                                                        break;
                                                    case CheckElement.eleCol:
                                                        l_Formula.LNum = 1;
                                                        l_Formula.LCmp = false;
                                                        break;
                                                }
                                            }
                                            else
                                            {
                                                i_CmpKey1 = -1;
                                                for (ii = 0; ii < G_AryCompute.Length - 1; ii++)
                                                {
                                                    if (sAry_str[i].IndexOf(G_AryCompute[ii]) >= 0)
                                                    {
                                                        G_CheckCompute(CheckTypeId, ce, CheckSide.rightSide, tt);
                                                        switch (ce)
                                                        {
                                                            case CheckElement.eleRow:
                                                                l_Formula.HNum = 1;
                                                                l_Formula.HCmp = true;
                                                                break;
                                                            case CheckElement.eleCol:
                                                                l_Formula.LNum = 1;
                                                                l_Formula.LCmp = true;
                                                                break;
                                                        }
                                                        i_CmpKey1 = ii;
                                                        break;
                                                    }
                                                }

                                                if (i_CmpKey1 < 0)
                                                {
                                                    for (ii = 0; ii < G_AryRange.Length; ii++)
                                                    {
                                                        if (sAry_str[i].IndexOf(G_AryRange[ii]) >= 0)
                                                        {
                                                            l_RngNum = -1;
                                                            G_CheckRange(CheckTypeId, ce, CheckSide.rightSide, tt);
                                                            j = G_GetRngNum1(CheckTypeId, ce, tt);
                                                            switch (ce)
                                                            {
                                                                case CheckElement.eleRow:
                                                                    l_Formula.HNum = j;
                                                                    l_Formula.HCmp = false;
                                                                    break;
                                                                case CheckElement.eleCol:
                                                                    l_Formula.LNum = j;
                                                                    l_Formula.LCmp = false;
                                                                    break;
                                                            }
                                                            G_RngIsOrder(CheckTypeId, sAry_str[i]);
                                                            i_CmpKey1 = ii;
                                                            break;
                                                        }
                                                    }
                                                }
                                                if (i_CmpKey1 < 0)
                                                {
                                                    jj = 0;
                                                    G_CheckError(jj, CheckTypeId, sAry_str[i]);
                                                }

                                            }


                                        }
                                        else
                                        {
                                            jj = 0;
                                            G_CheckError(jj, CheckTypeId, sAry_str[i]);
                                        }
                                    }
                                    else
                                    {
                                        jj = 0;
                                        G_CheckError(jj, CheckTypeId, sAry_str[i]);
                                    }
                                }
                            }
                            break;
                        // In a three-part formula the last part must define columns with "L=". Its
                        // text follows the same value, computation and range rules as the row
                        // definition, and the result is recorded in LNum and LCmp.
                        case 2://判断是列替换式
                            {
                                ss = CheckSide.rightSide;
                                // As in part 1, a part of two characters or fewer is reported as
                                // code 0.
                                tt = sAry_str[i].Length > 2 ? sAry_str[i].Substring(2) : "";
                                if (sAry_str[i].Length > 2 && sAry_str[i].Substring(0, 2) == G_AryReplace[1] + "=")
                                {
                                    l_Formula.L = true;
                                    ce = CheckElement.eleColl;
                                    if (G_IsChkLicit(tt, ce))
                                    {
                                        l_Formula.LNum = 1;
                                        l_Formula.LCmp = false;
                                    }
                                    else
                                    {
                                        i_CmpKey1 = -1;
                                        for (ii = 0; ii < G_AryCompute.Length - 1; ii++)
                                        {
                                            if (sAry_str[i].IndexOf(G_AryCompute[ii]) >= 0)
                                            {
                                                G_CheckCompute(CheckTypeId, CheckElement.eleColl, CheckSide.rightSide, tt);
                                                l_Formula.LNum = 1;
                                                l_Formula.LCmp = true;
                                                i_CmpKey1 = ii;
                                                break;
                                            }
                                        }
                                        if (i_CmpKey1 < 0)
                                        {
                                            for (ii = 0; ii < G_AryRange.Length; ii++)
                                            {
                                                if (sAry_str[i].IndexOf(G_AryRange[ii]) >= 0)
                                                {
                                                    l_RngNum = -1;
                                                    G_CheckRange(CheckTypeId, CheckElement.eleColl, CheckSide.rightSide,
                                                        sAry_str[i].Substring(2));
                                                    j = G_GetRngNum1(CheckTypeId, CheckElement.eleColl, sAry_str[i].Substring(2));
                                                    l_Formula.LNum = j;
                                                    l_Formula.LCmp = false;
                                                    G_RngIsOrder(CheckTypeId, sAry_str[i]);
                                                    i_CmpKey1 = ii;
                                                    break;
                                                }

                                            }
                                        }
                                        if (i_CmpKey1 < 0)
                                        {
                                            jj = 0;
                                            G_CheckError(jj, CheckTypeId, sAry_str[i]);
                                        }

                                    }
                                }
                                else
                                {
                                    jj = 0;
                                    G_CheckError(jj, CheckTypeId, sAry_str[i]);
                                }


                            }
                            break;
                    }

                }
                // The check runs after all parts, so HCmp and LCmp may have been set by the
                // definitions or by the fields checked in part 0. If both are set, code 7 is
                // reported.
                if (l_Formula.HCmp && l_Formula.LCmp)
                {
                    jj = 7;
                    G_CheckError(jj, CheckTypeId, Checkstr);
                }
            }
            else
            {
                jj = 0;
                G_CheckError(jj, CheckTypeId, Checkstr);
            }
        }

        /// <summary>
        /// 空格检查
        /// 一个表格区域拆分为多个分式检查
        /// </summary>
        /// <param name="Checkstr"></param>
        public void G_CheckSeparator1(int CheckTypeId, string Checkstr)
        {

            // Blank input is ignored. Example: with type 2, "[N1,H,3]>=0;H=1...3 [N2,1,2]<5"
            // yields two formulas. The first goes through G_CheckSeparator2, and the second goes
            // straight to G_CheckCompare.
            if (Checkstr.Trim() == "") return;
            int i, i1;
            // The input is split at single spaces. Two spaces in a row, or a leading or trailing
            // space, leave an empty formula, which G_CheckCompare reports as code 11 because it
            // has no comparison operator.
            string[] sAry_str = System.Text.RegularExpressions.Regex.Split(Checkstr, G_ArySeparator1[0],
                                System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            for (i = 0; i < sAry_str.Length; i++)
            {
                i1 = 0;
                // l_Formula is shared by all the check methods, so its flags and counts are
                // cleared before each formula. Without this, an "H=" definition from one formula
                // would allow "H" in the next.
                l_Formula.H = false;
                l_Formula.HNum = 0;
                l_Formula.L = false;
                l_Formula.LNum = 0;
                l_Formula.HCmp = false;
                l_Formula.LCmp = false;
                l_Formula.typeid = CheckTypeId;
                // For types 2 and 3, a formula with definitions must use a placeholder in its
                // first bracketed term. G_CheckReplace_FirstElement decides this, and code 20 is
                // reported with the whole input as its place.
                if (sAry_str[i].IndexOf(G_Separator2) >= 0 && (CheckTypeId == 2 || CheckTypeId == 3))
                {
                    if (G_CheckReplace_FirstElement(CheckTypeId, sAry_str[i]))
                        G_CheckError(20, CheckTypeId, Checkstr);
                }
                // Types 0 and 1 go straight to G_CheckCompare. Types 2 and 3 go through
                // G_CheckSeparator2 when they contain ";". A CheckTypeId outside 0 to 3 matches no
                // case, so its formula is not examined.
                switch (CheckTypeId)
                {
                    case 0:
                    case 1://行\列校核
                        G_CheckCompare(CheckTypeId, sAry_str[i]);
                        break;
                    case 2://行列校核
                        if (sAry_str[i].IndexOf(G_Separator2) >= 0)
                        {
                            G_CheckSeparator2(CheckTypeId, sAry_str[i]);
                        }
                        else
                        {
                            G_CheckCompare(CheckTypeId, sAry_str[i]);
                        }
                        break;
                    case 3://表间校核
                        if (sAry_str[i].IndexOf(G_Separator2) >= 0)
                        {
                            G_CheckSeparator2(CheckTypeId, sAry_str[i]);
                        }
                        else
                        {
                            G_CheckCompare(CheckTypeId, sAry_str[i]);
                        }
                        break;
                }

            }
        }

        /// <summary>
        /// Checks a row or column list and records its single members in L_AryRngOrd for
        /// G_RngIsOrder; the caller sets l_RngNum to -1 first. A single valid value needs nothing
        /// more. Otherwise the placeholder rules come first: a placeholder inside its own eleRowH
        /// or eleColl definition is code 0, and one used without its definition is code 14. The
        /// text is then split at the first range separator present. Text with no separator reports
        /// code 3, for example "1+2".
        /// </summary>
        public void G_CheckRange(int CheckTypeId, CheckElement EleType, CheckSide ChkSide, string Checkstr)
        {
            int i;
            string[] sAry_str;
            int i1;
            int i1_range_key = -1;
            if (G_IsChkLicit(Checkstr, EleType))
            {
            }
            else
            {
                if (EleType == CheckElement.eleRowH && Checkstr.IndexOf(G_AryReplace[0]) >= 0)
                {
                    i1 = 0;
                    G_CheckError(i1, CheckTypeId, Checkstr);
                }
                else
                {
                    if (EleType == CheckElement.eleColl && Checkstr.IndexOf(G_AryReplace[1]) >= 0)
                    {
                        i1 = 0;
                        G_CheckError(i1, CheckTypeId, Checkstr);
                    }
                    else
                    {
                        if (Checkstr.IndexOf(G_AryReplace[0]) >= 0 && !l_Formula.H)
                        {
                            i1 = 14;
                            G_CheckError(i1, CheckTypeId, Checkstr);
                        }
                        else
                        {
                            if (Checkstr.IndexOf(G_AryReplace[1]) >= 0 && !l_Formula.L)
                            {
                                i1 = 14;
                                G_CheckError(i1, CheckTypeId, Checkstr);
                            }
                            else
                            {
                                i1_range_key = -1;
                                // The first separator found in G_AryRange order wins, so "1,3...5"
                                // is split at the commas and "3...5" comes back through recursion
                                // as its own span.
                                for (i = 0; i < G_AryRange.Length; i++)
                                {
                                    if (Checkstr.IndexOf(G_AryRange[i]) >= 0)
                                    {
                                        i1_range_key = i;
                                        break;
                                    }
                                }
                                if (i1_range_key >= 0)
                                {
                                    sAry_str = System.Text.RegularExpressions.Regex.Split(Checkstr,
                                            System.Text.RegularExpressions.Regex.Escape(G_AryRange[i1_range_key]),
                                            System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                                    for (i = 0; i < sAry_str.Length; i++)
                                    {
                                        // Each valid piece is parsed and stored in the next slot;
                                        // "1,3...5" leaves l_RngNum at 2 with entries 1, 3 and 5.
                                        if (G_IsChkLicit(sAry_str[i], EleType))
                                        {
                                            l_RngNum++;
                                            Array.Resize(ref L_AryRngOrd, l_RngNum + 1);
                                            L_AryRngOrd[l_RngNum] = int.Parse(sAry_str[i]);
                                        }
                                        else
                                            G_CheckRange(CheckTypeId, EleType, ChkSide, sAry_str[i]);
                                    }
                                }
                                else
                                {
                                    i1 = 3;
                                    G_CheckError(i1, CheckTypeId, Checkstr);
                                }
                            }
                        }
                    }



                }

            }
        }

        /// <summary>
        /// Checks an arithmetic expression of valid tokens recursively. A single valid token
        /// passes; otherwise the text is split at the first operator present in G_AryCompute order,
        /// and each piece that is not a valid token is checked the same way. Example: "1+2*3"
        /// splits at "+" into "1" and "2*3", and the recursion splits "2*3" at "*". Text with no
        /// operator reports code 3, so the empty piece left by "1+" also reports code 3.
        /// </summary>
        public void G_CheckCompute(int CheckTypeId, CheckElement EleType, CheckSide ChkSide, string Checkstr)
        {
            int i;
            string[] sAry_str;
            int i1;
            int i1_cmp_key = -1;
            string ss;
            switch (CheckTypeId)
            {
                case 0:
                case 1:
                    if (G_IsChkLicit(Checkstr, EleType))
                    {
                    }
                    else
                    {
                        i1_cmp_key = -1;
                        for (i = 0; i < G_AryCompute.Length; i++)
                        {
                            if (Checkstr.IndexOf(G_AryCompute[i]) >= 0)
                            {
                                i1_cmp_key = i;
                                break;
                            }
                        }
                        if (i1_cmp_key >= 0)
                        {
                            // The backslash keeps "+" and "*" from being read as
                            // regular-expression quantifiers.
                            string s = "\\" + G_AryCompute[i1_cmp_key];
                            sAry_str = System.Text.RegularExpressions.Regex.Split(Checkstr,
                                    s,
                                    System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                            for (i = 0; i < sAry_str.Length; i++)
                            {
                                if (G_IsChkLicit(sAry_str[i], EleType))
                                {
                                }
                                else
                                    G_CheckCompute(CheckTypeId, EleType, ChkSide, sAry_str[i]);
                            }
                        }
                        else
                        {
                            i1 = 3;
                            G_CheckError(i1, CheckTypeId, Checkstr);
                        }
                    }
                    break;
                case 2:
                case 3:
                    if (G_IsChkLicit(Checkstr, EleType))
                    {
                    }
                    else
                    {
                        // For types 2 and 3, "H" inside an eleRowH text or "L" inside an eleColl
                        // text is code 0. A placeholder whose definition was not seen, with
                        // l_Formula.H or l_Formula.L false, is code 14.
                        if (Checkstr.IndexOf(G_AryReplace[0]) >= 0 && EleType == CheckElement.eleRowH)//被替换后的哪一行
                        {
                            i1 = 0;
                            G_CheckError(i1, CheckTypeId, Checkstr);
                        }
                        else
                        {
                            if (Checkstr.IndexOf(G_AryReplace[1]) >= 0 && EleType == CheckElement.eleColl)//被替换后的哪一列
                            {
                                i1 = 0;
                                G_CheckError(i1, CheckTypeId, Checkstr);
                            }

                            else
                            {
                                if (Checkstr.IndexOf(G_AryReplace[0]) >= 0 && !l_Formula.H)
                                {
                                    i1 = 14;
                                    G_CheckError(i1, CheckTypeId, Checkstr);
                                }
                                else
                                {
                                    if (Checkstr.IndexOf(G_AryReplace[1]) >= 0 && !l_Formula.L)
                                    {
                                        i1 = 14;
                                        G_CheckError(i1, CheckTypeId, Checkstr);
                                    }
                                    else
                                    {
                                        i1_cmp_key = -1;
                                        for (i = 0; i < G_AryCompute.Length; i++)
                                        {
                                            if (Checkstr.IndexOf(G_AryCompute[i]) >= 0)
                                            {
                                                i1_cmp_key = i;
                                                break;
                                            }
                                        }
                                        if (i1_cmp_key >= 0)
                                        {
                                            // Regex.Escape makes the chosen operator literal, the
                                            // dots of "..." included.
                                            sAry_str = System.Text.RegularExpressions.Regex.Split(Checkstr,
                                                    System.Text.RegularExpressions.Regex.Escape(G_AryCompute[i1_cmp_key]),
                                                    System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                                            for (i = 0; i < sAry_str.Length; i++)
                                            {
                                                if (G_IsChkLicit(sAry_str[i], EleType))
                                                {
                                                }
                                                else
                                                    G_CheckCompute(CheckTypeId, EleType, ChkSide, sAry_str[i]);
                                            }
                                        }
                                        else
                                        {
                                            i1 = 3;
                                            G_CheckError(i1, CheckTypeId, Checkstr);
                                        }
                                    }
                                }

                            }

                        }

                    }
                    break;

            }


        }

        /// <summary>
        /// Splits a formula at its comparison operator and checks both sides. Types 0 and 1 use
        /// G_CheckAreaRC, with row rules for type 0 and column rules for type 1; types 2 and 3 use
        /// G_CheckCompute1. No operator reports code 11, and more than one occurrence of the chosen
        /// operator reports code 1.
        /// </summary>
        public void G_CheckCompare(int CheckTypeId, string Checkstr)
        {
            string[] sAry_str;
            int i1, i1_cmp_key;
            int iErr;
            CheckElement ce;
            CheckSide cs;
            string ss;

            i1 = 0;
            i1_cmp_key = -1;
            for (i1 = 0; i1 < G_AryCompare.Length; i1++)
            {

                if (Checkstr.IndexOf(G_AryCompare[i1]) >= 0)
                {
                    i1_cmp_key = i1;
                    break;
                }
            }

            if (i1_cmp_key >= 0)
            {
                // The comparison operators contain no regular-expression metacharacters, so they
                // serve as split patterns unescaped.
                sAry_str = System.Text.RegularExpressions.Regex.Split(Checkstr, G_AryCompare[i1_cmp_key],
                        System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                // Exactly two sides are needed; "1=2=3" splits into three and reports code 1.
                if (sAry_str.Length == 2)
                {
                    for (i1 = 0; i1 < sAry_str.Length; i1++)
                    {
                        switch (i1)
                        {
                            case 0:
                                cs = CheckSide.leftSide;
                                // A side that is empty or only spaces reports code 8 on the left,
                                // for example ">=5", and code 9 on the right.
                                if (sAry_str[i1].Trim() != "")
                                {
                                    switch (CheckTypeId)
                                    {
                                        case 0:
                                            ce = CheckElement.eleRow;
                                            G_CheckAreaRC(CheckTypeId, ce, cs, sAry_str[i1]);
                                            break;
                                        case 1:
                                            ce = CheckElement.eleCol;
                                            G_CheckAreaRC(CheckTypeId, ce, cs, sAry_str[i1]);
                                            break;
                                        case 2:
                                            G_CheckCompute1(CheckTypeId, cs, sAry_str[i1]);
                                            break;
                                        case 3:
                                            G_CheckCompute1(CheckTypeId, cs, sAry_str[i1]);
                                            break;

                                    }

                                }
                                else
                                {
                                    iErr = 8;
                                    G_CheckError(iErr, CheckTypeId, Checkstr);
                                }
                                break;
                            case 1:
                                cs = CheckSide.rightSide;
                                if (sAry_str[i1].Trim() != "")
                                {
                                    switch (CheckTypeId)
                                    {
                                        case 0:
                                            ce = CheckElement.eleRow;
                                            G_CheckAreaRC(CheckTypeId, ce, cs, sAry_str[i1]);
                                            break;
                                        case 1:
                                            ce = CheckElement.eleCol;
                                            G_CheckAreaRC(CheckTypeId, ce, cs, sAry_str[i1]);
                                            break;
                                        case 2:
                                            // On the right side of types 2 and 3, a plain digit
                                            // constant such as the "0" in "[N1,H,3]>=0" needs no
                                            // further check. Anything else goes to
                                            // G_CheckCompute1, which reports code 10 if it is not
                                            // bracketed.
                                            if (!IsNumeric(sAry_str[i1]))
                                                G_CheckCompute1(CheckTypeId, cs, sAry_str[i1]);
                                            break;
                                        case 3:
                                            if (!IsNumeric(sAry_str[i1]))
                                                G_CheckCompute1(CheckTypeId, cs, sAry_str[i1]);
                                            break;
                                    }

                                }
                                else
                                {
                                    iErr = 9;
                                    G_CheckError(iErr, CheckTypeId, Checkstr);
                                }
                                break;

                        }
                    }
                }
                else
                {
                    i1 = 1;
                    G_CheckError(i1, CheckTypeId, Checkstr);
                }
            }
            else
            {
                i1 = 11;
                G_CheckError(i1, CheckTypeId, Checkstr);
            }

        }

        /// <summary>
        /// Checks the comma fields of one bracketed term for types 2 and 3. The last two fields are
        /// the row and column specifications. Type 2 accepts 2 or 3 fields, the third being a
        /// leading area code. Type 3 accepts 4 to 6 fields, with fields 0 and 1 checked as numeric
        /// codes and, when there are exactly 5, field 2 checked as an area code. The placeholder
        /// and computation rules are checked first; then each specification is matched against the
        /// flags and counts that G_CheckSeparator2 recorded in l_Formula.
        /// </summary>
        private void G_CheckSeparator3(int CheckTypeId, CheckSide ChkSide, string Checkstr)
        {
            int i, j;//字符串在区域替换后的被替换式的位置
            string[] sAry_str;
            int i1, i_range_key = -1;
            int ii;
            string ss, s_block;
            CheckElement ce;
            string tt = "";

            i = 0;
            sAry_str = System.Text.RegularExpressions.Regex.Split(Checkstr, G_Separator3,
                                                   System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            if (sAry_str.Length > 1)
            {
                // Whatever the layout, the row and column specifications are the last two fields;
                // in "N1,H,3" the row is "H" and the column is "3".
                tt = sAry_str[sAry_str.Length - 2];
                s_block = sAry_str[sAry_str.Length - 1];
                bool is_cmp_rh = false, is_cmp_cl = false;

                // A row specification containing "H" needs a row definition, or code 14 is
                // reported. It may combine the placeholder only with "+" or "-": "H*2" reports
                // code 18, and "H...3" reports both code 18 and code 16.
                if (tt.IndexOf(G_AryReplace[0]) >= 0)
                {
                    if (l_Formula.H)
                    {
                        for (i = 2; i < G_AryCompute.Length; i++)//"%"，“...”在标定域中不能判断
                        {
                            if (tt.IndexOf(G_AryCompute[i]) >= 0)
                            {
                                i1 = 18;
                                G_CheckError(i1, CheckTypeId, tt);
                                break;
                            }
                        }

                        // A row definition that was a computation (HCmp) makes this row
                        // specification count as computed for code 19.
                        if (l_Formula.HCmp) { is_cmp_rh = true; }


                        for (i = 0; i < G_AryRange.Length; i++)
                        {
                            if (tt.IndexOf(G_AryRange[i]) >= 0)
                            {
                                i1 = 16;
                                G_CheckError(i1, CheckTypeId, tt);
                                break;
                            }
                        }

                    }
                    else
                    {
                        i1 = 14;
                        G_CheckError(i1, CheckTypeId, tt);
                    }
                }
                else
                {
                    // Without "H", any operator of G_AryCompute, "..." included, marks the row
                    // specification as computed. The column specification below follows the same
                    // steps with "L".
                    for (i = 0; i < G_AryCompute.Length; i++)
                    {
                        if (tt.IndexOf(G_AryCompute[i]) >= 0)
                        {
                            is_cmp_rh = true;//调用mod编写的校核式行操作中不能进行列操作
                            break;
                        }
                    }
                }
                if (s_block.IndexOf(G_AryReplace[1]) >= 0)
                {
                    if (l_Formula.L)
                    {
                        for (i = 2; i < G_AryCompute.Length; i++)
                        {
                            if (s_block.IndexOf(G_AryCompute[i]) >= 0)
                            {
                                i1 = 18;
                                G_CheckError(i1, CheckTypeId, tt);
                                break;
                            }
                        }
                        if (l_Formula.LCmp) { is_cmp_cl = true; }


                        for (i = 0; i < G_AryRange.Length; i++)
                        {
                            if (s_block.IndexOf(G_AryRange[i]) >= 0)
                            {
                                i1 = 16;
                                G_CheckError(i1, CheckTypeId, s_block);
                                break;
                            }
                        }

                    }
                    else
                    {
                        i1 = 14;
                        G_CheckError(i1, CheckTypeId, tt);
                    }
                }
                else
                {
                    for (i = 0; i < G_AryCompute.Length; i++)
                    {
                        if (s_block.IndexOf(G_AryCompute[i]) >= 0)
                        {
                            is_cmp_cl = true;
                            break;
                        }
                    }
                }
                // A computed row and a computed column in one term report code 19. For
                // "N1,1+2,3*4", the loop below also sets HCmp and LCmp, so code 7 follows at the
                // end.
                if (is_cmp_cl && is_cmp_rh)
                {
                    i1 = 19;
                    G_CheckError(i1, CheckTypeId, tt);
                }
                if ((CheckTypeId == 2 && (sAry_str.Length == 2 || sAry_str.Length == 3)) || (CheckTypeId == 3
                    && (sAry_str.Length == 4 || sAry_str.Length == 5 || sAry_str.Length == 6)))
                {
                    if (CheckTypeId == 2)
                    {
                        if (sAry_str.Length == 3)
                        {
                            // In the three-field type 2 layout, the first field must be an area
                            // code such as "N1"; otherwise code 17 is reported.
                            if (G_IsChkLicit(sAry_str[0], CheckElement.eleRng))
                            {
                            }
                            else
                            {
                                i1 = 17;
                                G_CheckError(i1, CheckTypeId, sAry_str[0]);
                            }
                        }
                    }
                    if (CheckTypeId == 3)
                    {
                        if (sAry_str.Length == 5)
                        {
                            if (G_IsChkLicit(sAry_str[2], CheckElement.eleRng))
                            {
                            }
                            else
                            {
                                i1 = 17;
                                G_CheckError(i1, CheckTypeId, Checkstr);
                            }
                        }
                        // Type 3 needs its first two fields to be plain numbers of up to three
                        // digits, or code 13 is reported.
                        if (G_IsChkLicit(sAry_str[0], CheckElement.EleTbl) && G_IsChkLicit(sAry_str[1], CheckElement.EleSubTbl))
                        {
                        }
                        else
                        {
                            i1 = 13;
                            G_CheckError(i1, CheckTypeId, Checkstr);
                        }
                    }
                    // The loop visits only the last two fields: first the row specification with
                    // eleRow rules, then the column specification with eleCol rules.
                    ii = sAry_str.Length - 2;
                    for (i = ii; i < sAry_str.Length; i++)
                    {
                        if (i == sAry_str.Length - 2)
                            ce = CheckElement.eleRow;
                        else
                            ce = CheckElement.eleCol;
                        if (G_IsChkLicit(sAry_str[i], ce) && sAry_str[i].IndexOf(G_AryReplace[0]) < 0 && sAry_str[i].IndexOf(G_AryReplace[1]) < 0) //替换式可为单个元素
                        {
                            switch (ce)
                            {
                                case CheckElement.eleRow:
                                    // A plain number counts as one member and must agree with any
                                    // count already recorded. An HNum or LNum of 0 becomes 1, and
                                    // 1 is accepted. Anything larger, such as the 3 left by
                                    // "H=1...3" in a three-part formula, reports code 6.
                                    if (l_Formula.HNum == 0)
                                        l_Formula.HNum = 1;
                                    else
                                    {
                                        if (l_Formula.HNum == 1)
                                        {
                                        }
                                        else
                                        {
                                            i1 = 6;
                                            G_CheckError(i1, CheckTypeId, Checkstr);
                                        }
                                    }
                                    break;
                                case CheckElement.eleCol:
                                    if (l_Formula.LNum == 0)
                                        l_Formula.LNum = 1;
                                    else
                                    {
                                        if (l_Formula.LNum == 1)
                                        {
                                        }
                                        else
                                        {
                                            i1 = 6;
                                            G_CheckError(i1, CheckTypeId, Checkstr);
                                        }
                                    }
                                    break;
                            }
                        }
                        else
                        {
                            // A placeholder must sit in its own position: "H" in the column field
                            // or "L" in the row field is code 15, and an undefined placeholder is
                            // code 14. Otherwise the field, for example "H+1", is checked as an
                            // expression by G_CheckCompute.
                            if (sAry_str[i].IndexOf(G_AryReplace[0]) >= 0)
                            {
                                if (ce != CheckElement.eleRow)
                                {
                                    i1 = 15;
                                    G_CheckError(i1, CheckTypeId, sAry_str[i]);
                                }
                                else
                                {
                                    if (!l_Formula.H)
                                    {
                                        i1 = 14;
                                        G_CheckError(i1, CheckTypeId, sAry_str[i]);
                                    }
                                    else
                                    {
                                        G_CheckCompute(CheckTypeId, ce, ChkSide, sAry_str[i]);
                                    }
                                }
                            }
                            else
                            {
                                if (sAry_str[i].IndexOf(G_AryReplace[1]) >= 0)
                                {
                                    if (ce != CheckElement.eleCol)
                                    {
                                        i1 = 15;
                                        G_CheckError(i1, CheckTypeId, sAry_str[i]);
                                    }
                                    else
                                    {
                                        if (!l_Formula.L)
                                        {
                                            i1 = 14;
                                            G_CheckError(i1, CheckTypeId, sAry_str[i]);
                                        }
                                        else
                                        {
                                            G_CheckCompute(CheckTypeId, ce, ChkSide, sAry_str[i]);
                                        }
                                    }
                                }
                                else
                                {
                                    i_range_key = -1;
                                    // A field without a placeholder that contains an operator,
                                    // "..." included, is checked by G_CheckCompute and counts as
                                    // one computed member. A recorded count above 1 does not match
                                    // and reports code 6. Example: "1+2" as the row field sets
                                    // HNum to 1 and HCmp to true.
                                    for (j = 0; j < G_AryCompute.Length; j++)
                                    {
                                        if (sAry_str[i].IndexOf(G_AryCompute[j]) >= 0)
                                        {
                                            G_CheckCompute(CheckTypeId, ce, ChkSide, sAry_str[i]);
                                            switch (ce)
                                            {
                                                case CheckElement.eleRow:

                                                    if (l_Formula.HNum == 0)
                                                    {
                                                        l_Formula.HNum = 1;
                                                        l_Formula.HCmp = true;
                                                    }
                                                    else
                                                    {
                                                        if (sAry_str[i].IndexOf(G_AryReplace[0]) < 0 && l_Formula.HNum == 1)
                                                            l_Formula.HCmp = true;
                                                        else
                                                        {
                                                            if (sAry_str[i].IndexOf(G_AryReplace[0]) >= 0 && l_Formula.H)
                                                            {

                                                            }
                                                            else
                                                            {
                                                                i1 = 6;
                                                                G_CheckError(i1, CheckTypeId, Checkstr);
                                                            }
                                                        }
                                                    }

                                                    break;
                                                case CheckElement.eleCol:
                                                    if (l_Formula.LNum == 0)
                                                    {
                                                        l_Formula.LNum = 1;
                                                        l_Formula.LCmp = true;
                                                    }
                                                    else
                                                    {
                                                        if (sAry_str[i].IndexOf(G_AryReplace[1]) < 0 && l_Formula.LNum == 1)
                                                            l_Formula.LCmp = true;
                                                        else
                                                        {
                                                            if (sAry_str[i].IndexOf(G_AryReplace[1]) >= 0 && l_Formula.L)
                                                            {

                                                            }
                                                            else
                                                            {
                                                                i1 = 6;
                                                                G_CheckError(i1, CheckTypeId, Checkstr);
                                                            }
                                                        }
                                                    }
                                                    break;
                                            }
                                            i_range_key = j;
                                            break;
                                        }

                                    }
                                    if (i_range_key < 0)
                                    {
                                        if (sAry_str[i].IndexOf(G_AryReplace[0]) < 0 && sAry_str[i].IndexOf(G_AryReplace[1]) < 0)
                                        {
                                            for (j = 0; j < G_AryRange.Length; j++)
                                            {
                                                if (sAry_str[i].IndexOf(G_AryRange[j]) >= 0)
                                                {
                                                    l_RngNum = -1;
                                                    G_CheckRange(CheckTypeId, ce, ChkSide, sAry_str[i]);
                                                    ii = G_GetRngNum1(CheckTypeId, ce, sAry_str[i]);
                                                    switch (ce)
                                                    {
                                                        case CheckElement.eleRow:
                                                            l_Formula.HCmp = false;
                                                            if (l_Formula.HNum == 0)
                                                            {
                                                                l_Formula.HNum = ii;
                                                            }
                                                            else
                                                            {
                                                                if (l_Formula.HNum != ii)
                                                                {
                                                                    i1 = 6;
                                                                    G_CheckError(i1, CheckTypeId, sAry_str[i]);
                                                                }
                                                            }
                                                            break;
                                                        case CheckElement.eleCol:
                                                            l_Formula.HCmp = true;
                                                            if (l_Formula.LNum == 0)
                                                                l_Formula.LNum = ii;
                                                            else
                                                            {
                                                                if (l_Formula.LNum != ii)
                                                                {
                                                                    i1 = 6;
                                                                    G_CheckError(i1, CheckTypeId, sAry_str[i]);
                                                                }
                                                            }
                                                            break;
                                                    }
                                                    G_RngIsOrder(CheckTypeId, sAry_str[i]);
                                                    i_range_key = j;
                                                    break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            i1 = 16;
                                            G_CheckError(i1, CheckTypeId, sAry_str[i]);
                                        }
                                    }
                                    // A field that matches none of the forms, such as "1a",
                                    // reports code 0.
                                    if (i_range_key < 0)
                                    {

                                        i1 = 0;
                                        G_CheckError(i1, CheckTypeId, sAry_str[i]);
                                    }

                                }
                            }
                        }

                    }
                    // If both specifications count as computed, whether here or in the
                    // definitions, code 7 is reported against the column field.
                    if (l_Formula.LCmp && l_Formula.HCmp)
                    {
                        i1 = 7;
                        G_CheckError(i1, CheckTypeId, sAry_str[sAry_str.Length - 1]);
                    }
                }
                else
                {
                    // A field count outside the accepted layouts, for example four fields for type
                    // 2, reports code 0.
                    i1 = 0;
                    G_CheckError(i1, CheckTypeId, sAry_str[sAry_str.Length - 1]);
                }

            }
            else
            {
                // A term without any comma, such as "[5]", has no row and column pair and reports
                // code 0.
                i1 = 0;
                G_CheckError(i1, CheckTypeId, Checkstr);
            }



        }
        #endregion 程序代码

    }


}
