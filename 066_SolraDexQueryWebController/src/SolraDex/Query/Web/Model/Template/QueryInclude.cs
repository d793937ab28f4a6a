/*
 * Reports, for one person and one query template, which of the template's stored conditions that
 * person meets. personCheck builds a query prefix from the template's main table, key field and
 * join text. For each condition linked to the template, it appends the condition and lets
 * personWhereCheck run the query. Each result becomes a BAP_QUERY_TEMPLATE_WHERE_R holding the
 * condition's id, text, description and pass flag.
 */
using System;
using System.Collections;
using System.Data;

namespace SolraDex.Query.Web.Model.Template
{
    class QueryInclude
    {
        public static ArrayList personCheck(string personA00,string templateID)
        {
            string safeTemplateID = (templateID ?? "").Replace("'", "''");
            string sql = "select * from BAP_QUERY_TEMPLATE where templateID = '" + safeTemplateID + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            string leftSql = "select distinct {0}.{1} from {0} {2} where {0}.{1} = '{3}' and ";
            // Assumes the template row exists. With MainTable A01, MainField A00 and person p, the
            // prefix reads select distinct A01.A00 from A01 <JoinSQL> where A01.A00 = 'p' and,
            // ready for one condition to be appended.
            leftSql = String.Format(leftSql, dt.Rows[0]["MainTable"], dt.Rows[0]["MainField"], dt.Rows[0]["JoinSQL"], (personA00 ?? "").Replace("'", "''"));

            sql = "select * from BAP_QUERY_TEMPLATE_WHERE_R INNER JOIN BAP_QUERY_TEMPLATE_WHERE ON BAP_QUERY_TEMPLATE_WHERE_R.WhereID = BAP_QUERY_TEMPLATE_WHERE.WhereID where templateid = '" + safeTemplateID + "'";
            dt = DataSource.ExecuteQuery(sql);

            ArrayList whereArray = new ArrayList ();
            foreach (DataRow r in dt.Rows)
            {
                string whereId = r["WhereID"].ToString();
                string whereSql = r["WhereSql"].ToString();
                string whereDsc = r["WhereDsc"].ToString();
                // One database query runs per linked condition.
                bool check = personWhereCheck(leftSql,r["WhereSql"].ToString());
                whereArray.Add(new BAP_QUERY_TEMPLATE_WHERE_R(whereId,whereSql,whereDsc,check));
            }
            return whereArray;
        }

        public static bool personWhereCheck(string leftSql,string whereSql)
        {
            // Returns true when the combined query returns any row, meaning the person's key
            // passes that condition.
            DataTable dtCheck = DataSource.ExecuteQuery(leftSql + whereSql);
            if (dtCheck.Rows.Count  > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    class BAP_QUERY_TEMPLATE_WHERE_R
    {
        private string whereId;
        private string whereSql;
        private string whereDsc;
        private bool whereCheck;

        public string WhereId
        {
            get { return whereId; }
            set { whereId = value; }
        }

        public string WhereSql
        {
            get { return whereSql; }
            set { whereSql = value; }
        }

        public string WhereDsc
        {
            get { return whereDsc; }
            set { whereDsc = value; }
        }

        public bool WhereCheck
        {
            get { return whereCheck; }
            set { whereCheck = value; }
        }


        public BAP_QUERY_TEMPLATE_WHERE_R(string swhereId,string swhereSql, string swhereDsc,bool swhereCheck)
        {
            WhereId = swhereId;
            WhereSql = swhereSql;
            WhereDsc = swhereDsc;
            WhereCheck = swhereCheck;
        }
    }

}
