/*
 * Sums C04.C0404 per person over one year and a list of months and returns selectedid with the
 * total. Persons with no matching rows are not in the result.
 */
using System;
using System.Data;
using SolraDex.ezWeb;
using NHibernate;
using SolraDex.DXA.Adapter.Common;
namespace SolraDex.Dyxxgl.Data
{
    public class C0404Dao
    {
        public DataTable Gets_C0404ByIds(string[] ids,string mon_th,string ye_ar)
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
                // Trims the outer quote and the trailing quote and comma, so 'a','b', becomes
                // a','b inside the query's ('...').
                wherestr = wherestr.Substring(1, wherestr.Length - 3);
            }
            // Turns a month list such as 1,2,3 into 1','2','3, which sits between the quotes of in
            // ('...'). Months must be unpadded to match the cast.
            mon_th = SqlText.Escape(mon_th).Replace(",", "','");
            if (wherestr.Trim() == "" || wherestr.Trim() == null)
            {
                return null;
            }
            else
            {
                string sqlstr = "";
                string condition = wherestr;


                // group by a00 gives one total per person across all the listed months.
                sqlstr = "select A00 as selectedid,sum(C0404)C0404 from C04  where A00 in ('" + condition + "')"+
                "and cast(year(c0407) as varchar(4)) in ('"+SqlText.Escape(ye_ar)+"')"+
                "and cast(month(c0407) as varchar(2)) in ('"+mon_th+"')"+
                "group by a00";
                DataTable Dt = DataSource.ExecuteQuery(sqlstr);
                return Dt;
            }
        }

    }
}
