/*
 * Reads the BJJA9901 value from BJJA99 for a list of person ids and returns each id as selectedid.
 * It returns null when no id is non-blank.
 */
using System;
using System.Data;
using SolraDex.ezWeb;
using NHibernate;
using SolraDex.DXA.Adapter.Common;
namespace SolraDex.Dyxxgl.Data
{
    public class BJJA9901Dao
    {
        public DataTable Gets_BJJA9901ByIds(string[] ids)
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
                // Cuts off the first quote and the trailing quote and comma. For example, 'a','b',
                // becomes a','b, and the query's own ('...') wraps that back into ('a','b').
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


                // Ids with no BJJA99 row are simply absent from the result.
                sqlstr = "select A00 as selectedid,BJJA9901 from BJJA99  where A00 in ('" + condition + "')";
                DataTable Dt = DataSource.ExecuteQuery(sqlstr);
                return Dt;
            }
        }

    }
}
