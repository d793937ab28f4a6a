/*
 * Groups eight settable string properties into one object, with no logic, null defaults and no
 * checks on any value.
 */
using SolraDex.Stat.Data;
using SolraDex.Stat.Web.Template.Formula;
using log4net;

namespace SolraDex.Stat.Web.Template
{
    class SQL5CellModel
    {
        public string MainSql { get; set; }

        public string MainTable { get; set; }

        public string MainField { get; set; }

        public string Tid { get; set; }

        public string RelRid { get; set; }

        public string RowId { get; set; }

        public string ColId { get; set; }

        public string Condition { get; set; }
    }
}
