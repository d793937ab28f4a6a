/*
 * Records one export attempt as a row in ExportDataLog, tagged with the node id from the session.
 * The NodeId column is added the first time if it is missing. A failed export (IsErrLog is "true")
 * stores only the error zip path. A successful export gets a new RecordId and a description built
 * from counts over the A01 rows whose bjxa0112 is in DataExport_D01_temp. It also gets one
 * ExportOrganID row for each organisation in that temp table, so the temp table must already hold
 * the exported organisations. Errors set "err" in the context, and the forward is always
 * "success".
 */
namespace SolraDex.DataMove.Web.ExportData
{
    using SolraDex.ezWeb.Action;
    using SolraDex.ezWeb.Controller;
    using System;
    using System.Web;
    using NVelocity.Context;
    using SolraDex.ezWeb;
    

    internal class ExportDownLogAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string f = WebCommon.GetContextValue(form, request, "IsErrLog");
            // logPath and the node id are pasted into SQL text, so SqlEscape doubles their single
            // quotes first.
            string p = SqlEscape(WebCommon.GetContextValue(form, request, "logPath"));
            // This runs before the try, so a session without NODE_ID throws here and is not caught
            // by this method.
            string WZZNODEID = SqlEscape(HttpContext.Current.Session["NODE_ID"].ToString());
            try
            {
                Data.DataSource.ExecuteNonQuery(@"IF NOT EXISTS (SELECT name FROM sys.columns WHERE OBJECT_ID = OBJECT_ID('ExportDataLog') AND name = 'NodeId') ALTER TABLE ExportDataLog ADD NodeId UNIQUEIDENTIFIER");
                if (f == "true")
                {
                    // The failure row gives no RecordId, so it takes the column's default. The
                    // path goes into ExportErrZipPath and ExportDataZipPath is left empty.
                    Data.DataSource.ExecuteNonQuery("INSERT INTO ExportDataLog(ExportDate,ExportDesc,ExportDataZipPath,ExportErrZipPath,NodeId ) "
                        + " SELECT GETDATE(),'导出失败','','" + p + "','"+WZZNODEID+"'");
                }
                else
                {
                    // The id is made here, not in SQL, so that the ExportOrganID insert below can
                    // reuse the same value.
                    string recordId = Guid.NewGuid().ToString();
                    // The subqueries a to f each return one count row, and their cross join gives
                    // a single row. The description is therefore one string: the total, then the
                    // counts for bjxa0111 values P1 to P4, then the number of organisations.
                    Data.DataSource.ExecuteNonQuery("INSERT INTO ExportDataLog(RecordId,ExportDate,ExportDesc,ExportDataZipPath,ExportErrZipPath,NodeId ) "
                        + " SELECT '" + recordId + "',GETDATE(),"
                        + "(SELECT '导出人数'+LTRIM(STR(a.total))+'名，其中党员'+LTRIM(STR(b.P1))+'名、申请入党'"
                        + "    +LTRIM(STR(c.P2))+'名、减员与调出人员'+LTRIM(STR(d.P3))+'名、流动党员'+LTRIM(STR(e.P4))+'名,党组织'+LTRIM(STR(f.organCount))+'个'"

                        + "  FROM ( SELECT COUNT(1)[total]"
                        + "           FROM A01"
                        + "          WHERE bjxa0112 IN (SELECT Dmcod FROM dbo.DataExport_D01_temp)"
                        + "        )a,"
                        + "  ( SELECT COUNT(1)[P1]"
                        + "      FROM A01"
                        + "     WHERE bjxa0112 IN (SELECT Dmcod FROM dbo.DataExport_D01_temp)"
                        + "       AND bjxa0111 = 'P1') b,"
                        + " ( SELECT COUNT(1)[P2]"
                        + "     FROM A01"
                        + "    WHERE bjxa0112 IN (SELECT Dmcod FROM dbo.DataExport_D01_temp)"
                        + "      AND bjxa0111 = 'P2')c,"
                        + " ( SELECT COUNT(1)[P3]"
                        + "    FROM A01"
                        + "   WHERE bjxa0112 IN (SELECT Dmcod FROM dbo.DataExport_D01_temp)"
                        + "     AND bjxa0111 = 'P3')d,"
                        + " ( SELECT COUNT(1)[P4]"
                        + "      FROM A01"
                        + "     WHERE bjxa0112 IN (SELECT Dmcod FROM dbo.DataExport_D01_temp)"
                        + "       AND bjxa0111 = 'P4') e,"
                        + " (SELECT COUNT(Dmcod) organCount FROM dbo.DataExport_D01_temp) f),'" + p + "','','" + WZZNODEID + "'");

                        // Runs only after the log insert succeeds. Each Dmcod becomes a row with a
                        // fresh NEWID and the shared recordId, and ClearExportDownLogAction later
                        // deletes these rows by ExportRecordId.
                        Data.DataSource.ExecuteNonQuery(" INSERT INTO ExportOrganID SELECT NEWID(), '" + recordId + "',Dmcod FROM DataExport_D01_temp ");
                }
            }
            catch (Exception ex)
            {
                form.Ctx.Put("err", "failed");                
            }
            return mapping.FindForward("success");
        }

        /// <summary>
        /// Null is returned unchanged, and "O'Brien" becomes "O''Brien".
        /// </summary>
        private static string SqlEscape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
