/*
 * Shared token tables for parsing report formulas: comparison and arithmetic operators, bracket
 * and separator characters, and the H/L and N/W placeholder letters. All members are public static
 * fields, so a change to any array is seen by every caller. G_AryCompare_Invert is index-aligned
 * with G_AryCompare, with each entry negating its partner, such as >= with <. G_Separator3 splits
 * left and right expressions, and G_AryRngCpt supplies the N and W tokens that GetRel strips.
 */
namespace SolraDex.XTDZ.Data
{
    /// <summary>
    /// 表达式静态类
    /// </summary>
    public static class Expression
    {
        /// <summary>
        /// 比较符 
        /// </summary>
        public static string[] G_AryCompare = { ">=", "<=", "<>", ">", "<", "=" };
        /// <summary>
        /// 反转比较符
        /// </summary>
        public static string[] G_AryCompare_Invert = { "<", ">", "=", "<=", ">=", "" };
       /// <summary>
       /// 运算符
       /// </summary>
        public static string[] G_AryCompute = { "+", "-", "*", "/", "..." };
        /// <summary>
        /// Operators with the brackets of their two operands attached, as in "[1]+[2]".
        /// </summary>
        public static string[] G_AryCompute1 = { "]+[", "]-[", "]*[", "]/[" };
        /// <summary>
        /// 超强运算符
        /// </summary>
        public static string[] G_AryCompute2tan = { "%", "m", "D" };
        /// <summary>
        /// 范围符
        /// </summary>
        public static string[] G_AryRange = { ",", "..." };

        /// <summary>
        /// 普通表达式的使用的分界符 ["和"]
        /// </summary>
        public static string[] G_AryFormula = { "[", "]" };
        /// <summary>
        /// 维度分隔符
        /// </summary>
        public static string[] G_ArySeparator1 = { " ", "/r/n" };
        /// <summary>
        /// 约束表达式分隔符
        /// </summary>
        public static string G_Separator2 = ";";
        /// <summary>
        /// 左右表达式中的分隔符 ,
        /// </summary>
        public static string G_Separator3 = ",";
        /// <summary>
        /// 超强运算符中区域的分隔符,
        /// </summary>
        public static string G_Separator4tan = ":";

        /// <summary>
        /// 行替换符
        /// </summary>
        public static string[] G_AryReplace = { "H", "L" };
        /// <summary>
        /// 行列替换符
        /// </summary>
        public static string[] G_AryRngCpt = { "N", "W" };
        public static string[] G_AryCheckType = { "У", "У", "У", "У" };
    }
}
