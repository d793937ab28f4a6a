/*
 * Singleton division rule that Parser selects by the key "D"; GetStatement wraps the left
 * expression in parentheses and divides it by the right value, so "3+5" and "2" give "(3+5)/2".
 */
namespace SolraDex.Stat.Web.Template
{
    public class CalculateD : ICalculate
    {        
        public const string Operator = "D";
        private CalculateD() { }
        private static CalculateD instance = new CalculateD();
        public static CalculateD GetInstance()
        {
            return instance;
        }
        public string GetStatement(string leftValue, string rightValue)
        {
            string result = "(" + leftValue + ")/" + rightValue;
            return result;
        }
    }
}
