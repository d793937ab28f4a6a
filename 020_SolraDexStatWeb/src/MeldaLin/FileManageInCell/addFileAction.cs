/*
 * Saves files uploaded for a report cell into a folder named after the reporting unit, and records
 * each file in a table whose name carries the Cid period suffix. For each posted file it keeps
 * only the bare file name and skips server-run extensions. It then looks up the unit name by Uid,
 * writes the file to the physical template folder (replacing any same-named copy) and inserts a
 * row holding the web path. The outcome goes into the view context as success true or false, with
 * the exception message under err, and every path forwards to the success mapping.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;
using System.IO;

namespace SolraDex.Stat.Web.MeldaLin.FileManageInCell
{
    //嵌入文件上传
    public class addFileAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            try
            {
                // With no uploaded file the request ends as a failure, not as an empty success.
                if (request.Files.Count < 1)
                {
                    form.Ctx.Put("success", "false");
                    return mapping.FindForward("success");
                }
                HttpPostedFile newfile = null;
                String[] fileNames = null;
                String fileName = null;
                string savePath = null;
                string fileDir = null;
                string filePath = null;
                string insertsql = null;

                for (int i = 0; i < request.Files.Count; i++)
                {
                    newfile = request.Files[i];
                    string sFileName = newfile.FileName;
                    // Browsers may send a full client path, so the name is split on both slash
                    // kinds and only the last piece is kept, e.g. C:\docs\a.xls gives a.xls.
                    fileNames = sFileName.Split(new char[] { '\\', '/' });
                    fileName = fileNames[fileNames.Length - 1];
                    // A name the web server would run as a page or read as its settings is not stored.
                    if (fileName == "" || Array.IndexOf(new string[] { ".aspx", ".asmx", ".ashx", ".asax", ".ascx", ".axd", ".config", ".master", ".svc", ".rem", ".soap", ".cshtml", ".vbhtml" }, Path.GetExtension(fileName).ToLowerInvariant()) >= 0)
                        continue;
                    //防止问题:按照单位统计，不关联单位时，发布到是当前登录人所在的单位
                    string getunitsql = "select name from [Stat_RptUnits] where Uid = '" + SqlText(request["Uid"]) + "'";
                    // The unit name becomes a subfolder in both the web path and the disk path, so
                    // same-named files of different units land in different folders.
                    string unitname = DataSource.ExecuteScalar(getunitsql).ToString();
                    filePath = Path.Combine(StatWebConstant.Instance.TemplateTLJCIISPath, unitname);
                    filePath = Path.Combine(filePath, fileName);
                    // The stored web path uses forward slashes and always starts with a slash,
                    // e.g. a combined value tpl\U1\a.xls becomes /tpl/U1/a.xls.
                    filePath = filePath.Replace('\\', '/');
                    if (!filePath.StartsWith("/"))
                        filePath = "/" + filePath;

                    fileDir = Path.Combine(StatWebConstant.Instance.TemplateTLJCPath, unitname);
                    savePath = Path.Combine(fileDir, fileName);

                    if (!Directory.Exists(fileDir))
                        SolraDex.BAP.Util.FileUtil.CreateDirectory(fileDir);
                    // A same-named file in the unit folder is deleted first, so a re-upload
                    // replaces it on disk; earlier rows in the table are left alone and a new row
                    // is inserted.
                    if (File.Exists(savePath))
                        File.Delete(savePath);
                    newfile.SaveAs(savePath);

                    // Inside the bracketed table name ] is doubled in Cid; every value goes
                    // through SqlText.
                    insertsql = "insert into [Stat_RptDataFile" + (request["Cid"] ?? "").Replace("]", "]]") + "](Uid, Tid, RelRid, RowId, ColId,  FileName, valFile,UnitName)";
                    insertsql = insertsql + "values('" + SqlText(request["Uid"]) + "', '" + SqlText(request["Tid"]) + "', '" + SqlText(request["RelRid"]) + "', '" + SqlText(request["Row"]) + "', '" + SqlText(request["Col"]) + "', '" + SqlText(fileName) + "', '" + SqlText(filePath) + "', '" + SqlText(unitname) + "')";
                    DataSource.ExecuteNonQuery(insertsql);
                }
                form.Ctx.Put("success", "true");
            }
            catch (Exception ex)
            {
                // A failure after some files were already saved and inserted still reports false,
                // and those earlier files stay on disk and in the table.
                form.Ctx.Put("success", "false");
                form.Ctx.Put("err", ex.Message);
            }
            return mapping.FindForward("success");
        }

        /// <summary>
        /// Doubles single quotes for use inside a quoted SQL literal and turns null into an empty
        /// string.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }
    }
}
