/*
 * Checks a submitted SQL text keyword by keyword and returns the analysis as a table. The text is
 * lowercased, then select, from, where and order by are tested in that order, each with its own
 * length (6, 4, 5, 8), stopping at the first failed test. The final flag and the text go to
 * SqlStatAnaly, whose table is put in the context as TblSql.
 */
using System;

using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.ezWeb.Controller;
using System.Data;
using SolraDex.XTDZ.Data.OutPutDZ;


namespace SolraDex.XTDZ.Web.OutputDZ
{
    public class AnalySqlStat : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string sql = request["sql"].ToString().ToLower();
            DataTable dt = null;
            bool issuccess = false;
            AnalySql analySql = new AnalySql();

            issuccess = analySql.SqlStat(sql, "select", 6);
            if (issuccess == true)
            {
                issuccess = analySql.SqlStat(sql, "from", 4);
                if (issuccess == true)
                {
                    issuccess = analySql.SqlStat(sql, "where", 5);
                    if (issuccess == true) issuccess = analySql.SqlStat(sql, "order by", 8);
                }
            }

            dt = analySql.SqlStatAnaly(sql, issuccess);
            form.Ctx.Put("TblSql", dt);
            return mapping.FindForward("success");
        }

    }
}
