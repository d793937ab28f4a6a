/*
 * Reads BJJA9914 from BJJA99 for a list of person ids and converts it to nvarchar(500) text with
 * the id as selectedid. It returns null when no id is non-blank.
 */
using System;
using System.Data;
using SolraDex.ezWeb;
using NHibernate;
using SolraDex.DXA.Adapter.Common;
namespace SolraDex.Dyxxgl.Data
{
    public class BJJA9914Dao
    {
        public DataTable Gets_BJJA99ByIds(string[] ids)
        {
            string wherestr = "";
            for (int i = 0; i < ids.Length; i++)
            {
                if (ids[i].Trim() != "")
                {
                    wherestr = wherestr + "'" + SqlText.Escape(ids[i].ToString()) + "',";
                }
            }
            if (wherestr.Length != 0)
            {
                // Strips the outer quote and the trailing quote and comma. For example, 'x','y',
                // becomes x','y, which the ('...') in the query restores to ('x','y').
                wherestr = wherestr.Substring(1, wherestr.Length - 3);
            }

            if (wherestr.Trim() == "" || wherestr.Trim() == null)
            {
                return null;
            }
            else
            {
                string sqlstr = "";
                string condition = wherestr;


                // Ids that have no BJJA99 row produce no output row.
                sqlstr = "select A00 as selectedid,convert(nvarchar(500),BJJA9914) as BJJA9914 from BJJA99  where A00 in ('" + condition + "')";
                DataTable Dt = DataSource.ExecuteQuery(sqlstr);
                return Dt;
            }
        }

    }
}
