/*
 * Previews what an export would contain for the chosen organisations. D01.GetAllIDsUnder runs with
 * the ids and idsThen request values, and everything after that reads DataExport_D01_temp. It
 * collects the organisation count, the B01 ids and their count, the per-category values from
 * A01.getPersonCount, and a text summary limited to organisations with PartyMana.CanMana = 1. All
 * results go into the template context, and when the organisation count is zero only "organCount"
 * is set. Any exception is written to a log file named after the current tick, and the page still
 * forwards to "success".
 */
namespace SolraDex.DataMove.Web.ExportData
{
    using SolraDex.ezWeb.Action;
    using SolraDex.ezWeb.Controller;
    using SolraDex.DataMove.Data;
    using System;
    using System.Collections;
    using System.Data;
    using System.Text;
    using System.Web;
    using NVelocity.Context;
    using SolraDex.ezWeb;

    internal class GetDanweiIdByOganIdAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// This is a field initialiser, so the session is read when the action is constructed.
        /// </summary>
        private string nodeid = HttpContext.Current.Session["NODE_ID"].ToString();

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            try
            {
                string ids = WebCommon.GetContextValue(form, request, "ids");
                string idsThen = WebCommon.GetContextValue(form, request,"idsThen");
                int organCount = 0;
                int unitCount = 0;
                D01.GetAllIDsUnder(ids, idsThen);
                // The cast to int works because SQL Server COUNT returns an int.
                organCount = (int)DataSource.ExecuteScalar(" select count(dmcod) from DataExport_D01_temp");
                
                form.Ctx.Put("organCount", organCount);

                IList arrIds = new ArrayList();
                StringBuilder b01Ids = new StringBuilder();
                
                // With an empty temp table nothing else is computed, so unitCount, danweiIds and
                // the person values stay unset for the template.
                if (organCount > 0)
                {
                    DataTable dt = B01.GetB01IdsByOrgan();
                    if (dt != null && dt.Rows.Count > 0)
                    {

                        StringBuilder sbdm = new StringBuilder();
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            // Builds a list such as "id1,id2," and passes it with "," to
                            // CommonsMethod.GetLastSignDelete before storing it as danweiIds.
                            sbdm.Append(dt.Rows[i][0]).Append(",");
                        }
                        form.Ctx.Put("danweiIds", CommonsMethod.GetLastSignDelete(sbdm.ToString(), ","));
                        unitCount = dt.Rows.Count;
                        form.Ctx.Put("unitCount", unitCount);
                    }
                    else
                    {
                        form.Ctx.Put("unitCount", 0);
                    }

                    string personSql = string.Empty;
                    // The organisation subquery is passed as SQL text, and A01.getPersonCount
                    // returns the full statement that is run next.
                    personSql = A01.getPersonCount(" select dmcod from DataExport_D01_temp");
                    DataTable pertable = DataSource.ExecuteQuery(personSql);
                    // The result is used only when it has exactly six rows. Each row's first
                    // column becomes a context key and its second column the value, so any other
                    // row count leaves all of these keys unset.
                    if (pertable != null && pertable.Rows.Count == 6)
                    {
                        for (int i = 0; i < pertable.Rows.Count; i++)
                        {
                            form.Ctx.Put(pertable.Rows[i][0] + "", pertable.Rows[i][1]);
                        }
                    }

                    // Has the same shape as the summary in ExportDownLogAction, with two
                    // differences. Every count is limited to temp-table organisations that appear
                    // in PartyMana with CanMana = 1, and there is no organisation count. The five
                    // single-row counts cross join into one row. Appending "" turns a null scalar
                    // into an empty string.
                    string personDesc = DataSource.ExecuteScalar("SELECT  '上报人数' + LTRIM(STR(a.total)) + '名，其中党员' + LTRIM(STR(b.P1)) + '名、申请入党'"
                                                    + "        + LTRIM(STR(c.P2)) + '名、减员与调出人员' + LTRIM(STR(d.P3)) + '名、流动党员'"
                                                    + "         + LTRIM(STR(e.P4)) + '名。' [PersonDesc] "
                                                    + " FROM    ( SELECT    COUNT(1) [total]"
                                                    + "           FROM      A01"
                                                    + "           WHERE     bjxa0112 IN ( SELECT    DmCod"
                                                    + "                                   FROM      dbo.DataExport_D01_temp WHERE DmCod IN (SELECT dmcod FROM dbo.PartyMana WHERE CanMana = 1) )"
                                                    + "         ) a ,"
                                                    + "         ( SELECT    COUNT(1) [P1]"
                                                    + "           FROM      A01"
                                                    + "           WHERE     bjxa0112 IN ( SELECT    DmCod"
                                                    + "                                     FROM      dbo.DataExport_D01_temp WHERE DmCod IN (SELECT dmcod FROM dbo.PartyMana WHERE CanMana = 1))"
                                                    + "                     AND bjxa0111 = 'P1'"
                                                    + "         ) b ,"
                                                    + "         ( SELECT    COUNT(1) [P2]"
                                                    + "           FROM      A01"
                                                    + "           WHERE     bjxa0112 IN ( SELECT    DmCod"
                                                    + "                                    FROM      dbo.DataExport_D01_temp WHERE DmCod IN (SELECT dmcod FROM dbo.PartyMana WHERE CanMana = 1))"
                                                    + "                     AND bjxa0111 = 'P2'"
                                                    + "         ) c ,"
                                                    + "         ( SELECT    COUNT(1) [P3]"
                                                    + "           FROM      A01"
                                                    + "           WHERE     bjxa0112 IN ( SELECT    DmCod"
                                                    + "                                     FROM      dbo.DataExport_D01_temp WHERE DmCod IN (SELECT dmcod FROM dbo.PartyMana WHERE CanMana = 1))"
                                                    + "                     AND bjxa0111 = 'P3'"
                                                    + "         ) d ,"
                                                    + "         ( SELECT    COUNT(1) [P4]"
                                                    + "           FROM      A01"
                                                    + "           WHERE     bjxa0112 IN ( SELECT    DmCod"
                                                    + "                                     FROM      dbo.DataExport_D01_temp WHERE DmCod IN (SELECT dmcod FROM dbo.PartyMana WHERE CanMana = 1))"
                                                    + "                     AND bjxa0111 = 'P4'"
                                                    + "         ) e ") + "";
                    form.Ctx.Put("ExportPersonDesc", personDesc);
                }
            }
            catch (Exception e)
            {
                // Only the exception message is written, with no stack trace, to a new file named
                // from the current ticks plus ".bdsofttxt".
                WriteLog wf = new WriteLog(DateTime.Now.Ticks.ToString() + ".bdsofttxt");
                wf.WriteLoge(e.Message);
            }

            return mapping.FindForward("success");
        }
    }
}
