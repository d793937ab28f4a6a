/*
 * Splits each query template's WHERE text into single conditions and stores each distinct
 * condition once. Init reads every template with the 'where ' keyword removed and passes the rows
 * to insertBapQueryTemplateWhereR, which rebuilds that template's link rows.
 * insertBapQueryTemplateWhere finds or creates the shared condition row and returns its id.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;

namespace SolraDex.Query.Web.Model.Template
{
    class InitWhere
    {
        public static void Init()
        {
            string strInitWhere = "SELECT TemplateID,REPLACE(CAST(WhereSQL AS NVARCHAR(4000)),'where ','') as WhereSQL FROM dbo.BAP_QUERY_TEMPLATE";
            DataTable dtInitTemplateWhere = DataSource.ExecuteQuery(strInitWhere);
            insertBapQueryTemplateWhereR(dtInitTemplateWhere);
        }

        public static string insertBapQueryTemplateWhere(string where)
        {
            // Matching ignores spaces on both sides, so a = 1 and a=1 map to the same stored
            // condition; the caller must pass text with quotes already doubled.
            string strWhere = "select * from BAP_QUERY_TEMPLATE_WHERE where REPLACE(whereSql,' ','') = REPLACE('" + where + "',' ','')";
            DataTable dtWhere = DataSource.ExecuteQuery(strWhere);
            string whereId = "";

            // No match gives a new Guid and an insert; otherwise the first matching row's WhereID
            // is reused.
            if (dtWhere.Rows.Count == 0)
            {
                whereId = Guid.NewGuid().ToString();
                strWhere = "insert into BAP_QUERY_TEMPLATE_WHERE ( WhereID, WhereSql) values('{0}','{1}')";
                strWhere = string.Format(strWhere, whereId, where);

                DataSource.ExecuteNonQuery(strWhere);
            }
            else
            {
                whereId = dtWhere.Rows[0]["WhereID"].ToString();
            }

            return whereId;
        }

        public static void insertBapQueryTemplateWhereR(DataTable dt)
        {
            Regex r = new Regex("/\\s+/g");
            foreach (DataRow r1 in dt.Rows)
            {
                string templateId = r1["TemplateID"].ToString();
                // The delete and all inserts for a template are collected into one batch, so old
                // links are replaced in a single call; a template with no conditions only loses
                // its links.
                string strTemplateWhereR = " delete from BAP_QUERY_TEMPLATE_WHERE_R where templateid = '" + templateId + "'";
                // Line breaks and tabs become spaces, and AND or And becomes lowercase, so the
                // split below catches each connective; for example a=1 AND b=2 splits into a=1 and
                // b=2.
                string strWhereToBeSplie = r.Replace(r1["WhereSQL"].ToString().Replace("\r", " ").Replace("\n", " ").Replace("\t", " ").Replace(" AND ", " and ").Replace(" And ", " and "), " ");
                
                string [] arrWhere = new string[]{" and "};
                string[] whereArray = strWhereToBeSplie.Split(arrWhere, StringSplitOptions.RemoveEmptyEntries);
                for (int j = 0; j < whereArray.Length; j++)
                {
                    string whereId = insertBapQueryTemplateWhere(whereArray[j].Trim().Replace("'","''"));
                    string strTemplateWhereRe = " insert into BAP_QUERY_TEMPLATE_WHERE_R (rid, templateid, whereid) values (newid(),'{0}','{1}')";
                    strTemplateWhereRe = string.Format(strTemplateWhereRe, templateId, whereId);
                    strTemplateWhereR += strTemplateWhereRe;
                }

                DataSource.ExecuteNonQuery(strTemplateWhereR);
            }
        }


    }
}
