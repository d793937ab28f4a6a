/*
 * Deletes export history for the record ids in recIDs, or for every record when recIDs is empty.
 * For each record it removes the ExportOrganID rows, empties the folder that holds the record's
 * data zip, and then removes the ExportDataLog rows. The zip paths are read before the log rows
 * are deleted, so those two steps must stay in this order. ToIdList turns the id list into a
 * quoted SQL IN list, and DeleteFile walks the folder tree. Any exception sets "err" in the
 * template context, and the forward is always "success".
 */
namespace SolraDex.DataMove.Web.ExportData
{
    using SolraDex.DataMove.Data;
    using SolraDex.ezWeb.Action;
    using SolraDex.ezWeb.Controller;
    using System;
    using System.Data;
    using System.IO;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Web;
    using NVelocity.Context;
    using SolraDex.ezWeb;
    

    internal class ClearExportDownLogAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string exportPath = Constant.AppPath + @"modules\datamove\ZipFolder\DataExport\";
            string recId = WebCommon.GetContextValue(form, request,"recIDs");
            // Both WHERE clauses are built from the same id list, and an empty recIDs leaves both
            // blank, so both tables are cleared completely.
            string sql = string.IsNullOrEmpty(recId) ? "" : " where RecordId in (" + ToIdList(recId) + ")";
            string strForDelData = string.IsNullOrEmpty(recId) ? "" : " where ExportRecordId in (" + ToIdList(recId) + ")";
            try
            {
                // 删除DataExport数据
                DataSource.ExecuteNonQuery("DELETE FROM ExportOrganID" + strForDelData);

                // 删除ExportData里ExportDataZipPath字段下存储的相对路径对应的文件夹  及下面的文件
                DataTable dt = DataSource.ExecuteQuery("select [ExportDataZipPath] from ExportDataLog " + sql);
                if (dt != null && dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        if (dt.Columns.Contains("ExportDataZipPath"))
                        {
                            string epath = dt.Rows[i]["ExportDataZipPath"].ToString();
                            // Stored paths look like
                            // "/modules/DataMove/ZipFolder/DataExport/{tick}/{file}.zip".
                            // Stripping the prefix and cutting at the first slash leaves only the
                            // tick folder name. A value with no slash makes IndexOf return -1, so
                            // Substring throws and control goes to the catch below.
                            epath = epath.Replace("/modules/DataMove/ZipFolder/DataExport/", "");
                            epath = epath.Substring(0, epath.IndexOf("/"));
                            epath = System.IO.Path.Combine(exportPath, epath);
                            DeleteFile(epath);
                        }
                    }
                }
                DataSource.ExecuteNonQuery("DELETE FROM ExportDataLog" + sql);
            }
            catch (Exception ex)
            {
                form.Ctx.Put("err", "failed");
            }
            return mapping.FindForward("success");
        }

        /// <summary>
        /// Each comma-separated part is trimmed of spaces and single quotes. It is kept only if it
        /// is made of hex digits and dashes, and anything else becomes an empty quoted entry. For
        /// example, "a1-b2, x;y" gives "'a1-b2',''".
        /// </summary>
        private static string ToIdList(string ids)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string part in ids.Split(','))
            {
                string id = part.Trim().Trim('\'');
                if (sb.Length > 0)
                {
                    sb.Append(",");
                }
                sb.Append("'").Append(Regex.IsMatch(id, "^[0-9A-Fa-f-]+$") ? id : "").Append("'");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Recurses into the subfolders first and then deletes the files at each level. The folders
        /// themselves are left in place, and a folder that does not exist is skipped.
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
                string[] strs = Directory.GetFiles(dir);
                foreach (string eachStr in strs)
                {
                    File.Delete(eachStr);
                }
            }
        }
    }
}
