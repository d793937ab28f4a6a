/*
 * Holds one data-binding entry: a table and field name, an optional marker, an ordering number and
 * an identifier that starts as a fresh GUID per instance and can be replaced through Id.
 */
using System;

namespace SolraDex.Report.Web.Controller.WordReport
{
    /// <summary>
    /// 数据绑定项
    /// </summary>
    public class BindItem
    {
        private string table;
        private string field;
        private int order;
        private string marker;
        /// <summary>
        /// Assigned at construction, so two items built with the same table and field still carry
        /// distinct ids.
        /// </summary>
        private Guid id = Guid.NewGuid();
        /// <summary>
        /// Marker stays null with this constructor; Order is zero under both constructors until
        /// set.
        /// </summary>
        public BindItem(string table, string field)
        {
            this.table = table;
            this.field = field;
        }

        public BindItem(string table, string field, string marker)
        {
            this.table = table;
            this.field = field;
            this.marker = marker;
        }

        public Guid Id
        {
            set { id = value; }
            get { return id; }
        }

        public string Table
        {
            set { table = value; }
            get { return table; }
        }
        public string Field
        {
            set { field = value; }
            get { return field; }
        }

        public int Order
        {
            set { order = value; }
            get { return order; }
        }


        public string Marker
        {
            set { marker = value; }
            get { return marker; }
        }
    }
}
