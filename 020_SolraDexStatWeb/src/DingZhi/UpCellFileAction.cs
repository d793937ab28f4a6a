/*
 * Stores an uploaded template cell file. The raw request body replaces the Stat_RptTemplate_Files
 * record keyed by curTid, and when the body is not empty the cached .cll file that
 * OpenCellTemplatesAction reads is rewritten too. Nothing happens without a curTid.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using NVelocity.Context;
using System.IO;
using SolraDex.ezWeb;
using System.Data;

namespace SolraDex.Stat.Web.DingZhi
{
    /// <summary>
    ///                把二进制数据插入数据库,
    /// </summary>
    class UpCellFileAction : Action
    {
        public UpCellFileAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string curTid = "";
            string sql = "";

            if (request["curTid"] != null)
                curTid = request[ "curTid" ];

            if (curTid != "")
            {
                sql = "select * from Stat_RptTemplate_Files where fileId = '" + curTid.Replace("'", "''") + "'";
                DataTable shuzuO = DataSource.ExecuteQuery(sql);
                // An existing record is deleted first, so the save below does not add a second
                // record for this template.
                if (shuzuO.Rows.Count > 0)
                {
                    sql = "delete from  Stat_RptTemplate_Files where fileId = '" + curTid.Replace("'", "''") + "'";
                        DataSource.ExecuteNonQuery(sql);
                }

                // The whole request body is taken as the file's bytes; no form fields are parsed
                // from it.
                byte[] CellTemplates = request.BinaryRead(request.TotalBytes );
                SolraDex.Stat.Data.Stat_RptTemplate_Files rglRT = new SolraDex.Stat.Data.Stat_RptTemplate_Files();

                // curTid must be GUID text, or new Guid throws FormatException.
                rglRT.FileId = new Guid(curTid);
                rglRT.FileName = curTid;
                rglRT.FileCellData = CellTemplates;
                SolraDex.Stat.Data.Stat_RptTemplate_FilesDAO rglRTDAO = new SolraDex.Stat.Data.Stat_RptTemplate_FilesDAO();
                rglRTDAO.Save(rglRT);

                string cellfile = Constant.AppPath + @"modules\stat\doc\temp\" + curTid + ".cll";
                // An empty upload is still saved to the database but leaves any cached file in
                // place.
                if (CellTemplates.Length != 0)
                {
                    if (File.Exists(cellfile))
                        File.Delete(cellfile);

                    FileStream fs = new System.IO.FileStream(cellfile, System.IO.FileMode.Create);
                    fs.Write(CellTemplates, 0, CellTemplates.Length);
                    fs.Close();
                }
            }
            return mapping.FindForward("succe");
        }
    }
}
