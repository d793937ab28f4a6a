/*
 * Reads both BJJA9901 and BJJA9914 from BJJA99 for a list of person ids, as nvarchar(500) text
 * keyed by selectedid. It returns null when every id is blank.
 */
using System;
using System.Data;
using SolraDex.ezWeb;
using NHibernate;
using SolraDex.DXA.Adapter.Common;
namespace SolraDex.Dyxxgl.Data
{
    public class BJJA99Dao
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
                // Removes the leading quote and the trailing quote and comma. For example,
                // 'p','q', becomes p','q, and the surrounding ('...') turns that into ('p','q').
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

                // Ids missing from BJJA99 are left out rather than returned with nulls.
                sqlstr = "select A00 as selectedid,convert(nvarchar(500),BJJA9901) as BJJA9901,convert(nvarchar(500),BJJA9914) as BJJA9914 from BJJA99  where A00 in ('" + condition + "')";
                DataTable Dt = DataSource.ExecuteQuery(sqlstr);
                return Dt;
            }
        }

    }
}
