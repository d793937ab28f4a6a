/*
 * Holds one SQL expression text given to the constructor. The four other read-only properties
 * return fields that nothing in this class assigns, so they stay null.
 */
namespace SolraDex.SystemManage.Data.Sql
{
    public class Cell
    {
        private string expression;
        private string condition;
        private string order;
        private string select;
        private string from;

        public Cell(string expression)
        {
            this.expression = expression;
        }

        public string Expression
        {
            get { return expression; }
        }

        public string Condition
        {
            get { return condition; }
        }

        public string Order
        {
            get { return order; }
        }

        public string Select
        {
            get { return select; }
        }

        public string From
        {
            get { return from; }
        }
    }
}
