/*
 * Holds the shared token tables for parsing check and calculation formulas: comparison and
 * arithmetic operators, range and formula markers, separators, replacement and area symbols, and
 * the names of the check types.
 */
namespace SolraDex.Stat.Web.MeldaLin
{
    /// <summary>
    /// The fields are public and static, so every caller shares the same arrays. Two-character
    /// comparison operators come before their one-character prefixes, so a scan in array order
    /// meets "&gt;=" before "&gt;". Each G_AryCompare_Invert entry is the negation of the
    /// G_AryCompare entry at the same index: "&gt;=" pairs with "&lt;" and "=" with "≠". "..."
    /// appears both as an operator and as a range symbol. G_AryCheckType follows the errCheckTypeId
    /// order documented on Error.GetCheckError.
    /// </summary>
    public static class Expression
    {
        /// <summary>
        /// 比较符合
        /// </summary>
        public static string[] G_AryCompare = {">=", "<=", "<>", ">", "<", "="};
        /// <summary>
        /// 比较符合
        /// </summary>
        public static string[] G_AryCompare_Invert = {"<", ">", "=", "<=", ">=", "≠"};
        /// <summary>
        /// 计算符合
        /// </summary>
        public static string[] G_AryCompute = {"+", "-", "*", "/", "..."};
        /// <summary>
        /// 计算符合
        /// </summary>
        public static string[] G_AryCompute1 = {"]+[", "]-[", "]*[", "]/["};
        /// <summary>
        /// 替换符号的计算符合
        /// </summary>
        public static string[] G_AryCompute2tan = {"%","m","D"};
        /// <summary>
        /// 范围符号
        /// </summary>
        public static string[] G_AryRange = {",", "..."};
        /// <summary>
        /// 公式标识符
        /// </summary>
        public static string[] G_AryFormula = {"[", "]"};
        /// <summary>
        /// 分割符(区域与区域间的一个分割符)
        /// </summary>
        public static string[] G_ArySeparator1 = {" ", "/r/n"};
        /// <summary>
        /// 分割符(校核式间最外层的分割符)
        /// </summary>
        public static string G_Separator2 = ";";
        /// <summary>
        /// 分割符(同一表内、一个区域内的（行或列）范围的分割符)
        /// </summary>
        public static string G_Separator3 = ",";
        /// <summary>
        /// 分割符(校核式间的分割符)
        /// </summary>
        public static string G_Separator4tan = ":";
        /// <summary>
        /// 替换符号
        /// </summary>
        public static string[] G_AryReplace = {"H", "L"};
        /// <summary>
        /// 区域符号
        /// </summary>
        public static string[] G_AryRngCpt = {"N", "W"};
        /// <summary>
        /// 校核类别
        /// </summary>
        public static string[] G_AryCheckType = {"行校核", "列校核", "行列校核", "表间校核"};
    }
}
