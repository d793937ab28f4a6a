/*
 * Singleton percentage rule that Parser selects by the key "%"; GetStatement ignores rightValue
 * and scales the left expression by 100, so "1/4" gives "(1/4)* 100".
 */
namespace SolraDex.Stat.Web.Template
{
    public class CalculateM100 : ICalculate
    {
        public const string Operator = "%";
        private CalculateM100() { }
        private static CalculateM100 instance = new CalculateM100();
        public static CalculateM100 GetInstance()
        {
            return instance;
        }
        public string GetStatement(string leftValue, string rightValue)
        {
            string result = "(" + leftValue + ")* 100";
            return result;
        }
    }
}
