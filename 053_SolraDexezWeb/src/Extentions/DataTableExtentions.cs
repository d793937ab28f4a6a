/*
 * Turns a DataTable into a list of Hashtables, one per row, keyed by column name.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace SolraDex.ezWeb.Extentions
{
    public static class DataTableExtentions
    {
        public static List<Hashtable> ToObjectCollection(this DataTable o)
        {
            List<Hashtable> ret = new List<Hashtable>();
            foreach (DataRow r in o.Rows)
            {
                Hashtable ht = new Hashtable(o.Columns.Count);
                foreach (DataColumn d in o.Columns)
                {
                    // Values are stored as they are, so database nulls stay DBNull. An empty table
                    // gives an empty list.
                    ht[d.ColumnName] = r[d];
                }
                ret.Add(ht);
            }
            return ret;
        }
    }
}
