/*
 * Stores a custom SQL source for one report cell. The cell is keyed by template Tid, region
 * relrid, rowid and colid. Any existing stat_rptrcdfn row for that key is deleted and a new one
 * inserted in the same batch, so each cell keeps exactly one definition. The SQL text goes into
 * JoinStr with IsSQL '1', and the outcome is reported under "result".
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
    class SaveSjyyAction : SolraDex.ezWeb.Controller.Action
    {

        public SaveSjyyAction()
            : base()
        {
        }
        public override ActionForward Execute(HttpRequest request,
            HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string tid = request["Tid"] == null ? "" : request["Tid"];
            string relrid = request["relrid"] == null ? "" : request["relrid"];
            string colid = request["colid"] == null ? "" : request["colid"];
            string rowid = request["rowid"] == null ? "" : request["rowid"];
            string sqlstr = request["sql"] == null ? "" : request["sql"];
            string description = request["desc"] == null ? "" : request["desc"];

            string sqlstr1 = sqlstr == null ? "" : sqlstr;
            // The <br> and <br1> markers are turned back into LF and CR first, then quotes are
            // doubled for embedding in the literal.
            sqlstr1 = sqlstr1.Replace("<br>", "\n").Replace("<br1>", "\r").Replace("'", "''");
            description = description.Replace("'", "''");
            tid = tid.Replace("'", "''");
            relrid = relrid.Replace("'", "''");
            colid = colid.Replace("'", "''");
            // Each key is quote-escaped once here and then reused unchanged in both the delete and
            // the insert.
            rowid = rowid.Replace("'", "''");

            string sql = " delete stat_rptrcdfn  where tid='" + tid + "' and relrid='" + relrid + "'  and colid='" + colid + "'  and rowid='" + rowid + "'";
            // Besides the keys, SQL text and description, every column gets a fixed value: empty
            // CdtStr and CrtCdt, OtherCdt '0', SqlTyp '10', and null for FldTjFnt, FldTjFntDsc and
            // JoinId.
            sql = sql + " insert stat_rptrcdfn([Tid],[RelRid] ,[RowId] ,[ColId] ,[JoinStr] ,[CdtStr] ,[SqlDesc] ,[CrtCdt] ,[OtherCdt] ,[SqlTyp] ,[FldTjFnt] ,[FldTjFntDsc] ,[JoinId] ,[IsSQL]) values('" + tid + "','" + relrid + "','" + rowid + "','" + colid + "','" + sqlstr1 + "','','" + description + "','','0','10',null,null,null,'1')";
            try
            {
                DataSource.ExecuteNonQuery(sql);
                form.Ctx.Put("result", "success");
            }
            catch (Exception e)
            {
                // On failure the exception object itself goes into the context.
                form.Ctx.Put("result", e);
            }          
            return mapping.FindForward("success");
        }
    }
}
