/*
 * Saves one check point of a report template in a single batch. The batch first makes sure a
 * Stat_RptCheckPoint row exists for template Tid and point id QTid. It then updates either the
 * row's SQL text or its description and name, depending on Type. The context receives "success",
 * or the exception object on failure.
 */
using System;
using System.Web;
using NVelocity.Context;
using SolraDex.BAP.Util;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Stat.Data;


namespace SolraDex.Stat.Web.DingZhi
{
    class SaveLjjhAction : SolraDex.ezWeb.Controller.Action
    {

        public SaveLjjhAction()
            : base()
        {
        }
        public override ActionForward Execute(HttpRequest request,
            HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string qtid = request["QTid"] == null ? "" : request["QTid"];
            string tid = request["Tid"] == null ? "" : request["Tid"];
            string type = request["Type"] == null ? "" : request["Type"];

            string sql = "";
            // {0} is the template id and {1} the point id, which is also used as orderId for a new
            // row. The insert runs only when the row is missing, so repeated saves keep one row
            // and the update that follows always finds it.
            sql = @"IF NOT EXISTS (SELECT * FROM dbo.Stat_RptCheckPoint WHERE tid='{0}' AND id ='{1}' )
                    BEGIN
	                    INSERT INTO Stat_RptCheckPoint(id,Tid,orderId) VALUES('{1}','{0}','{1}')
                    END	  ";
            sql = String.Format(sql, tid.Replace("'", "''"), qtid.Replace("'", "''"));

            if (type == "sql")
            {
                string sqlstr = request["sql"] == null ? "" : request["sql"];
                // The client sends line feeds as <br> and carriage returns as <br1>, and they are
                // restored before storage. For example, "a<br1><br>b" becomes "a\r\nb". Quotes are
                // doubled only afterwards, when the text is placed in the statement.
                sqlstr = sqlstr.Replace("<br>", "\n").Replace("<br1>", "\r");
                sql = sql + " update Stat_RptCheckPoint set sqlstr='" + sqlstr.Replace("'", "''") + "'"
                         + "  where tid='" + tid.Replace("'", "''") + "' and id='" + qtid.Replace("'", "''") + "' ";
            }
            else
            {
                // Any Type other than "sql", including an empty one, saves the description,
                // writing the same text into both sqldesc and sqlname.
                string description = request["description"] == null ? "" : request["description"];
                description = description.Replace("<br>", "\n").Replace("<br1>", "\r");
                sql = sql + " update Stat_RptCheckPoint set sqldesc='" + description.Replace("'", "''") + "'" +
                                           ",sqlname='" + description.Replace("'", "''") + "'"
                          + "  where tid='" + tid.Replace("'", "''") + "' and id='" + qtid.Replace("'", "''") + "' ";
            }
            try
            {
                DataSource.ExecuteNonQuery(sql);
                form.Ctx.Put("result", "success");
            }
            catch (Exception e)
            {
                // The context gets the exception object itself, not just its message.
                form.Ctx.Put("result", e);
            }          
            return mapping.FindForward("success");
        }
    }
}
