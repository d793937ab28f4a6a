/*
 * A plain data holder for one query operator row: an integer Id, UseTyp, operator text, display
 * Name, Element, Type and ForType. QueryOperatorDAO matches ForType and Type by substring. All
 * string fields start empty and the integers start at 0.
 */
using System;

namespace SolraDex.Query.Data
{
    public class QueryOperator
    {
        private int id;
        private string useTyp = "";

        /// <summary>
        /// The underscore is needed because operator is a C# keyword.
        /// </summary>
        private string _operator = "";

        private string name = "";

        private int element;

        private string type = "";

        private string forType = "";

        public QueryOperator()
        {
        }

        public int Id
        {
            set { this.id = value; }
            get { return this.id; }
        }

        public string UseTyp
        {
            set { this.useTyp = value; }
            get { return this.useTyp; }
        }

        public string Operator
        {
            set { this._operator = value; }
            get { return this._operator; }
        }

        public string Name
        {
            set { this.name = value; }
            get { return this.name; }
        }

        public int Element
        {
            set { this.element = value; }
            get { return this.element; }
        }

        public string Type
        {
            set { this.type = value; }
            get { return this.type; }
        }

        public string ForType
        {
            set { this.forType = value; }
            get { return this.forType; }
        }
    }
}
