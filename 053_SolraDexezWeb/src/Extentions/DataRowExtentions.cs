/*
 * Copies a DataRow's values onto an object's public properties whose names exactly match column
 * names. Each value is converted from its string form by the Parse extension for the property
 * type.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;

namespace SolraDex.ezWeb.Extentions
{
    public static class DataRowExtentions
    {
        public static void BindToObject(this DataRow r, object o)
        {
            DataTable dt = r.Table;
            Type t = o.GetType();
            PropertyInfo[] ps = t.GetProperties();
            foreach (DataColumn c in dt.Columns)
            {
                String columnName = c.ColumnName;
                PropertyInfo p = ps.FirstOrDefault(pt => pt.Name == columnName);
                if (p == null)
                {
                    continue;
                }
                // DBNull is not null here, so it reaches Parse as an empty string.
                if (r[columnName] == null)
                {
                    continue;
                }
                object v = r[columnName].ToString().Parse(p);
                p.SetValue(o, v, null);
            }
        }
    }
}
