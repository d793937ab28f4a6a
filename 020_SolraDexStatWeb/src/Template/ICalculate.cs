namespace SolraDex.Stat.Web.Template
{
    /// <summary>
    /// Builds a statement that joins a left and right expression, for example left = right.
    /// </summary>
    public interface ICalculate
    {
        /// <summary>
        /// 生成计算表达式 
        /// <para>生成左值和右值的关系,例如:左值=右值。</para>
        /// </summary>
        /// <param name="leftValue">左值的表达式</param>
        /// <param name="rightValue">右值的表达式</param>
        string GetStatement(string leftValue, string rightValue);
    }
}
