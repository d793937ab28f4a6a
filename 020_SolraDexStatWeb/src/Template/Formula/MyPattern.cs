namespace SolraDex.Stat.Web.Template.Formula
{
    /// <summary>
    /// 正则表达式库
    /// </summary>
    public static class MyPattern
    {
        /// <summary>
        /// 计算式模式
        /// </summary>
        public const string Calculate = @"\[[^\[]*\]";
        /// <summary>
        /// 表达式+运算模块模式
        /// </summary>
        public const string ExpressionWithOperator = @"\d*[\+|\-|\*|\/|\.\.\.]\d*";
        /// <summary>
        /// 表达式之间的间隔模式
        /// </summary>
        public const string OperatorBetweenMidBreak = @"\][\+|\-|\*|\/]\[";
        /// <summary>
        /// 运算符模式
        /// </summary>
        public const string Operator = @"[\+\-\*\/]";
        /// <summary>
        /// 运算符模式2,将...代表也看成一种运算
        /// </summary>
        public const string OperatorB = @"[\+\-\*\/]|\.{3}";
        /// <summary>
        /// 中括号 [ ]
        /// </summary>
        public const string MidBreak = @"\[|\]";
        /// <summary>
        /// 数字模式
        /// </summary>
        public const string Number = @"\d*";
        /// <summary>
        /// 范围模式
        /// <para>例如1...5</para>
        /// </summary>
        public const string Range = @"\d+\.{3}\d+";
    }
}
