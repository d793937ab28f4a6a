/*
 * Plain mutable holder that pairs an operator text with a calculation unit text; it has no logic
 * and checks neither value.
 */
using System;

namespace SolraDex.Stat.Web.Template.Formula
{
    public class Operator
    {
        private string oper;
        private string calculateUnit;
        public Operator(string oper, string calculateUnit)
        {
            this.oper = oper;
            this.calculateUnit = calculateUnit;
        }
        public String Oper
        {
            get { return oper; }
            set { oper = value; }
        }
        public String CalculateUnit
        {
            get { return calculateUnit; }
            set { calculateUnit = value; }
        }
    }
}
