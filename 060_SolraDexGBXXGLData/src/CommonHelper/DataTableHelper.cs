/*
 * Builds a string-to-string dictionary from two DataTable columns chosen by index, skipping rows
 * whose key is empty; a null table gives an empty dictionary.
 */
using System.Collections.Generic;
using System.Data;

namespace SolraDex.GBXXGL.Data.CommonHelper
{
    public static class DataTableHelper
    {
        public static Dictionary<string, string> ConvertDataTableToDictionary(DataTable dt, int columnindex_key, int columnindex_value) 
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            if (dt != null)
            {
                if (dt.Columns[columnindex_key] == null || dt.Columns[columnindex_value] == null)
                {
                    return null;
                }
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // DBNull.ToString() is empty, so database nulls in the key column are skipped
                    // as well.
                    if (dt.Rows[i][columnindex_key] == null || string.IsNullOrEmpty(dt.Rows[i][columnindex_key].ToString()))
                    {
                        continue;
                    }

                    // Dictionary.Add throws ArgumentException on a repeated key.
                    dict.Add(dt.Rows[i][columnindex_key].ToString(), dt.Rows[i][columnindex_value].ToString());
                }
            }
            return dict;
        }
    }
}
