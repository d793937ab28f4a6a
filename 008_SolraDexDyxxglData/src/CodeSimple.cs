/*
 * Looks up a code's caption, dmcpt, in a given code table. It also formats one DataTable row as
 * log text.
 */
using System.Data;

namespace SolraDex.Dyxxgl.Data
{
    /// <summary>
    /// A table's code.
    /// </summary>
    public class CodeSimple
    {
        public string getCodeName(string codeid, string codeTable)
        {
            // codeTable is bracket-quoted and codeid is escaped before being put into the query.
            DataTable dt = DataSource.ExecuteQuery("SELECT dmcpt FROM " + QuoteTableName(codeTable) + " where dmcod='" + SqlText.Escape(codeid) + "'");

            // Takes the first match. The code must exist, since an empty result has no Rows[0].
            return dt.Rows[0]["dmcpt"].ToString();

        }

        /// <summary>
        /// Brackets each dot-separated part and doubles any ], so dbo.gb3304 becomes
        /// [dbo].[gb3304].
        /// </summary>
        private static string QuoteTableName(string name)
        {
            string[] parts = name.Split('.');
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i] = "[" + parts[i].Replace("]", "]]") + "]";
            }
            return string.Join(".", parts);
        }

        /// <summary>
        /// Writes name,value; for each column of row rowNum, for example a00,7;a0101,X;. An empty
        /// table gives an empty string, and rowNum must be below the row count.
        /// </summary>
        public static string getLogStringByDataTable(DataTable dt, int rowNum)
        {
            string strlog = "";
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Columns.Count; i++)
                {

                    strlog = strlog + dt.Columns[i].ColumnName + "," + dt.Rows[rowNum].ItemArray[i] + ";";

                }
            }
            return strlog;
        }
    }
}
