/*
 * Deletes import log records together with their error zip files: those listed in the request's
 * recIDs, or all of them when recIDs is empty. ImportOrganID rows are removed first. Zip paths are
 * then read from ImportDataLog and the matching files under the DataImport folder are deleted, and
 * only then are the log rows removed. Any exception puts err "failed" into the context, and the
 * action still forwards to "success".
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Web;

using SolraDex.DataMove.Data;
using SolraDex.GBXXGL.Data;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

namespace SolraDex.DataMove.Web.ImportData
{
    /// <summary>
    /// 清空导入日志动作类
    /// </summary>
    class ClearImportLogAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// 覆写Execute方法
        /// </summary>
        /// <param name="request">The HTTP Request</param>
        /// <param name="response">The HTTP Response</param>
        /// <param name="form">The optional ActionForm</param>
        /// <param name="mapping">The ActionMapping used to select this instance</param>
        /// <returns>返回将用户重定向到相应地址的ActionForward实例</returns>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string physicalPath = Constant.AppPath + @"modules\datamove\ZipFolder\DataImport\";

            string recIDs = WebCommon.GetContextValue(form, request, "recIDs");
            // Each id is quoted before it is placed in both IN lists.
            string safeIDs = QuoteIDs(recIDs);
            string whereStr = string.IsNullOrEmpty(recIDs) ? "" : " where RecordId in (" + safeIDs + ")";
            string impRecStr = string.IsNullOrEmpty(recIDs) ? "" : " where ImportRecordId in (" + safeIDs + ")";

            try
            {
                DataSource.ExecuteNonQuery(@"DELETE FROM ImportOrganID" + impRecStr);
                // The zip paths must be read before the log rows are deleted, otherwise the files
                // could no longer be located.
                DataTable dt = DataSource.ExecuteQuery("select [ImportErrZipPath] from ImportDataLog " + whereStr);
                if (dt != null && dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        if (dt.Columns.Contains("ImportErrZipPath"))
                        {
                            // The stored value is a web path. Removing its virtual prefix leaves a
                            // name relative to physicalPath, and the replacement is
                            // case-sensitive.
                            string path = dt.Rows[i]["ImportErrZipPath"].ToString()
                                .Replace("/modules/DataMove/ZipFolder/DataImport/", "");
                            path = Path.Combine(physicalPath, path);
                            if (File.Exists(path))
                            {
                                File.Delete(path);
                            }
                        }
                    }
                }
                DataSource.ExecuteNonQuery("DELETE FROM ImportDataLog" + whereStr);
            }
            catch (Exception)
            {
                form.Ctx.Put("err", "failed");
            }

            return mapping.FindForward("success");
        }

        /// <summary>
        /// 将逗号分隔的记录编号转换为带引号的SQL字面量列表
        /// </summary>
        private static string QuoteIDs(string ids)
        {
            if (string.IsNullOrEmpty(ids))
            {
                return "";
            }

            List<string> quoted = new List<string>();
            foreach (string part in ids.Split(','))
            {
                // Surrounding spaces and quotes are stripped and empty parts are dropped, so "a,
                // 'b',,c" becomes "'a','b','c'".
                string id = part.Trim().Trim('\'').Trim();
                if (id != "")
                {
                    quoted.Add("'" + id.Replace("'", "''") + "'");
                }
            }
            return string.Join(",", quoted.ToArray());
        }

        /// <summary>
        /// Recursively deletes every file beneath dir but leaves the directories themselves. It
        /// does nothing when dir does not exist.
        /// </summary>
        private void DeleteFile(string dir)
        {
            if (Directory.Exists(dir))
            {
                string[] dirs = Directory.GetDirectories(dir);
                for (int i = 0; i < dirs.Length; i++)
                {
                    DeleteFile(dirs[i]);
                }

                string[] files = Directory.GetFiles(dir);
                for (int i = 0; i < files.Length; i++)
                {
                    string file = files[i];
                    File.Delete(file);
                }
            }
        }
    }
}
