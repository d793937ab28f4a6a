/*
 * Singleton multiplication rule that Parser selects by the key "m"; GetStatement wraps the left
 * expression and multiplies it by the right value, so "3+5" and "10" give "(3+5)*10".
 */
namespace SolraDex.Stat.Web.Template
{
    public class CalculateM : ICalculate
    {
        public const string Operator = "m";
        private CalculateM() { }
        private static CalculateM instance = new CalculateM();
        public static CalculateM GetInstance()
        {
            return instance;
        }

        public string GetStatement(string leftValue, string rightValue)
        {
            string result = "(" + leftValue + ")*" + rightValue;
            return result;
        }
    }
}
