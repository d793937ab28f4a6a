namespace SolraDex.Stat.Web.Template
{
    /// <summary>
    /// Parses an expression; the meaning of the returned list belongs to each implementation.
    /// </summary>
    public interface IFormula
    {
        /// <summary>
        /// 解析表达式
        /// </summary>
        /// <param name="expression">表达式</param>
        /// <returns>返回结果由具体的子类决定 </returns>
        System.Collections.IList Parse(string expression);
    }
}
