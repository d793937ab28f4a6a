/*
 * Writes one ImportDataLog row per call, tagged with the session's NODE_ID. It first makes sure
 * the NodeId column exists. The IsErrLog request value then picks one of two paths. One writes a
 * failure row that stores the request's logPath. The other writes a success row whose description
 * is built in SQL from counts over DataImport_D01_Temp and A01, then adds ImportOrganID rows that
 * tie each D00 in the temp table to the new row's RecordId. Errors from these statements are not
 * rethrown; they only set err to failed in the form context, and the action forwards to success
 * either way.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.DataMove.Data;

namespace SolraDex.DataMove.Web.ImportData
{
    /// <summary>
    /// Holds no state of its own; every value comes from the form, the request or the session on
    /// each call.
    /// </summary>
    class ImportDataLogAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// The session's NODE_ID is read before the try block, so a missing value throws out of
        /// this method instead of becoming err=failed. IsErrLog must equal the exact lowercase
        /// string true to log a failure; null, empty or any other value, such as True, takes the
        /// success path.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string path = SolraDex.ezWeb.Constant.AppPath + "modules\\datamove\\ZipFolder\\DataExport\\";
            string IsErrLog = WebCommon.GetContextValue(form, request, "IsErrLog");
            string logPath = WebCommon.GetContextValue(form, request, "logPath");
            string NodeID = HttpContext.Current.Session["NODE_ID"].ToString();
            try
            {
                // Adds the NodeId uniqueidentifier column only when sys.columns shows no such
                // column on ImportDataLog, so it can run on every call. Both inserts below name
                // NodeId and would fail on a table without it.
                SolraDex.DataMove.Data.DataSource.ExecuteNonQuery("IF NOT EXISTS (SELECT name FROM sys.columns WHERE OBJECT_ID = OBJECT_ID('ImportDataLog') AND name = 'NodeId') ALTER TABLE ImportDataLog ADD NodeId UNIQUEIDENTIFIER");
                if (IsErrLog == "true")
                {
                    // Doubling single quotes keeps a path such as D:\it's\err.zip inside the SQL
                    // literal as D:\it''s\err.zip; a null logPath is stored as an empty string.
                    string safeLogPath = (logPath ?? "").Replace("'", "''");
                    // The failure row gets the server time from GETDATE, a fixed failure
                    // description and the zip path. No RecordId is supplied and no ImportOrganID
                    // rows are written on this path. NodeID goes in as text and must convert to a
                    // uniqueidentifier.
                    SolraDex.DataMove.Data.DataSource.ExecuteNonQuery("INSERT INTO ImportDataLog(ImportDate,ImportDesc,ImportErrZipPath,NodeId )  SELECT GETDATE(),'导入失败','" + safeLogPath + "','" + NodeID + "'");
                }
                else
                {
                    // The RecordId is made here rather than in SQL because the ImportOrganID
                    // insert that follows needs the same value; that second statement is what
                    // links organisations to this log row. Unlike the counts, that insert takes
                    // every D00 in DataImport_D01_Temp, without the PartyMana filter.
                    string recordId = Guid.NewGuid().ToString();
                    // The description is one scalar subquery over six derived tables, a to f, each
                    // a single COUNT row, so their cross join yields exactly one row. Every count
                    // is limited to D00 values of DataImport_D01_Temp found in PartyMana with
                    // CanMana = 1. Table a counts A01 rows whose bjxa0112 is such a D00; b to e
                    // add bjxa0111 = P1 to P4; f counts the D00 values. LTRIM(STR(n)) turns 12
                    // into 12 without padding. With a=12, b=5, c=3, d=1, e=2, f=4, the text
                    // carries those numbers in that order; b to e need not sum to a.
                    SolraDex.DataMove.Data.DataSource.ExecuteNonQuery("INSERT INTO ImportDataLog(RecordId,ImportDate,ImportDesc,ImportErrZipPath,NodeId )  SELECT '" + recordId + "',GETDATE()" +
                                                                   ",(SELECT  '导入人数' + LTRIM(STR(a.total)) + '名，其中党员' + LTRIM(STR(b.P1)) + '名、申请入党' "
                                                                   + " + LTRIM(STR(c.P2)) + '名、减员与调出人员' + LTRIM(STR(d.P3)) + '名、流动党员'" +
                                                                     "        + LTRIM(STR(e.P4)) + '名。党组织' + LTRIM(STR(f.organCount)) + '个' "
                                                                   + " FROM " +
                                                                   "  ( " +
                                                                   "    SELECT  " +
                                                                   "    COUNT(1) [total] " +
                                                                   "    FROM " +
                                                                   "    A01 " +
                                                                   "    WHERE " +
                                                                   "    bjxa0112 IN " +
                                                                   "    ( " +
                                                                   "      SELECT  " +
                                                                   "      D00 " +
                                                                   "      FROM " +
                                                                   "         dbo.DataImport_D01_Temp" +
                                                                   "         WHERE D00 IN (SELECT dmcod FROM dbo.PartyMana WHERE CanMana = 1)" +
                                                                   "    ) " +
                                                                   "        ) a , " +
                                                                   "        ( " +
                                                                   "          SELECT  " +
                                                                   "          COUNT(1) [P1] " +
                                                                   "           FROM " +
                                                                   "           A01 " +
                                                                   "           WHERE " +
                                                                   "           bjxa0112 IN " +
                                                                   "          ( " +
                                                                   "           SELECT  " +
                                                                   "            D00 " +
                                                                   "           FROM " +
                                                                   "            dbo.DataImport_D01_Temp" +
                                                                   "         WHERE D00 IN (SELECT dmcod FROM dbo.PartyMana WHERE CanMana = 1)" +
                                                                   "          ) " +
                                                                   "         AND bjxa0111 = 'P1' " +
                                                                   "       ) b , " +
                                                                   "       ( " +
                                                                   "         SELECT  " +
                                                                   "         COUNT(1) [P2] " +
                                                                   "         FROM " +
                                                                   "           A01 " +
                                                                   "        WHERE " +
                                                                   "         bjxa0112 IN " +
                                                                   "        ( " +
                                                                   "       SELECT  " +
                                                                   "        D00 " +
                                                                   "        FROM " +
                                                                   "          dbo.DataImport_D01_Temp" +
                                                                   "         WHERE D00 IN (SELECT dmcod FROM dbo.PartyMana WHERE CanMana = 1)" +
                                                                   "        ) " +
                                                                   "       AND bjxa0111 = 'P2' " +
                                                                   "      ) c , " +
                                                                   "      ( " +
                                                                   "       SELECT  " +
                                                                   "       COUNT(1) [P3] " +
                                                                   "        FROM " +
                                                                   "        A01 " +
                                                                   "        WHERE " +
                                                                   "        bjxa0112 IN " +
                                                                   "        ( " +
                                                                   "        SELECT  " +
                                                                   "        D00 " +
                                                                   "        FROM " +
                                                                   "        dbo.DataImport_D01_Temp" +
                                                                   "         WHERE D00 IN (SELECT dmcod FROM dbo.PartyMana WHERE CanMana = 1)" +
                                                                   "        ) " +
                                                                   "       AND bjxa0111 = 'P3' " +
                                                                   "       ) d , " +
                                                                   "       ( " +
                                                                   "       SELECT  " +
                                                                   "       COUNT(1) [P4] " +
                                                                   "        FROM " +
                                                                   "        A01 " +
                                                                   "        WHERE " +
                                                                   "        bjxa0112 IN " +
                                                                   "        ( " +
                                                                   "         SELECT  " +
                                                                   "        D00 " +
                                                                   "        FROM " +
                                                                   "      dbo.DataImport_D01_Temp" +
                                                                   "         WHERE D00 IN (SELECT dmcod FROM dbo.PartyMana WHERE CanMana = 1)" +
                                                                   "        ) " +
                                                                   "       AND bjxa0111 = 'P4' " +
                                                                   "      ) e , " +
                                                                   "      ( " +
                                                                   "      SELECT  " +
                                                                   "      COUNT(D00) organCount " +
                                                                   "       FROM " +
                                                                   "        dbo.DataImport_D01_Temp" +
                                                                   "         WHERE D00 IN (SELECT dmcod FROM dbo.PartyMana WHERE CanMana = 1)" +
                                                                   "      ) f ),'','" + NodeID + "'");

                    //导入完成后，将组织机构ID写入日志id表
                    SolraDex.DataMove.Data.DataSource.ExecuteNonQuery(@" INSERT INTO ImportOrganID SELECT NEWID(), '" + recordId + "',D00 FROM DataImport_D01_Temp ");
                }

            }
            catch (Exception e)
            {
                // Any failure in the column guard or the inserts lands here. Statements that
                // already ran are not undone, so a success log row can exist without its
                // ImportOrganID rows. The exception itself is dropped and the view only sees err
                // set to failed.
                form.Ctx.Put("err", "failed");
            }

            // The forward is the same on success and failure; the page must check err in the
            // context to tell them apart.
            return mapping.FindForward("success");
        }
    }
}
