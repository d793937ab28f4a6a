/*
 * Holds actions for organisation relations: one stores an organisation check result, two clear the
 * move-out or move-in history logs, and a base action places a data source in the context. The
 * clear actions read recIDs with context priority, refuse text that IsIdList rejects, and
 * otherwise splice it into the WHERE clause; with no recIDs, every row of the log table is
 * targeted. The move-out action first reads each row's zip path and empties the matching export
 * folder, then deletes the rows. Every action forwards to "success"; failures are reported only
 * through the "err" context entry.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Data.SqlClient;
using System.Data;
using SolraDex.Dyxxgl.Data;

namespace SolraDex.Dyxxgl.Web.ZuzhiGuanxi
{
    class CheckOrgAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Indexing the request returns null for a missing parameter, and calling ToString on
            // that throws NullReferenceException, so both orgId and nodeid must be sent.
            string tagID = request["orgId"].ToString();
            string shiftOrgId = request["nodeid"].ToString();
            bool flag = Data.Organ.FlagOfOrgan(shiftOrgId, tagID);

            form.Ctx.Put("flag", flag);

            return mapping.FindForward("success");
        }
    }
    class ClearMemberMoveOutHistoryListAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Only the exact text "true" keeps the zhengjianzhi out-log table and the DataMove
            // export folder; any other value, including empty, switches to the ZuzhiGuanxi table,
            // column and folder set below.
            string isZjz = WebCommon.GetContextValue(form, request, "isZjz") ?? "";
            string exportPath = SolraDex.ezWeb.Constant.AppPath + @"modules\datamove\ZipFolder\DataExport\";

            string tableName = "zhengjianzhiOutLog";
            string zipExportField = "zhengjianzhiOutZipPath";
            string recordIdField = "RecordId_OutLog";
            string webpath = "/modules/DataMove/ZipFolder/DataExport/";
            if (isZjz != "true")
            {
                exportPath = SolraDex.ezWeb.Constant.AppPath + @"modules\dyxxgl\view\Manage\ZuzhiGuanxi\ZipFolder\DataExport";
                recordIdField = "RecordId_zzgxOut";
                tableName = "ZuzhiGuanxiOutLog";
                zipExportField = "ZuzhiGuanxiOutZipPath";
            }
            //  判断是否存在recIDs，控制执行的sql语句
            string recIDs = WebCommon.GetContextValue(form, request, "recIDs");
            // recIDs is pasted into SQL text, so anything that is not a plain ID list is refused
            // here; on refusal, nothing is read or deleted.
            if (!string.IsNullOrEmpty(recIDs) && !WebCommon.IsIdList(recIDs))
            {
                form.Ctx.Put("err", "failed");
                return mapping.FindForward("success");
            }
            // For recIDs "3,5" this gives " where RecordId in (3,5)"; empty recIDs gives no
            // condition, so the later DELETE removes every row.
            string recIDsWhereCondition = string.IsNullOrEmpty(recIDs) ? "" : " where RecordId in (" + recIDs + ")";
            string recIDsWhereCondition2 = string.IsNullOrEmpty(recIDs) ? "" : " where " + recordIdField + " in (" + recIDs + ")";

            try
            {


                // The paths are read before the DELETE because they are stored only in these rows;
                // once the rows are gone, the folders could no longer be located.
                System.Data.DataTable dt2 = SolraDex.DataMove.Data.DataSource.ExecuteQuery("select [" + zipExportField + "] from " + tableName + " " + recIDsWhereCondition);
                if (dt2 != null && dt2.Rows.Count > 0)
                {
                    for (int i = 0; i < dt2.Rows.Count; i++)
                    {
                        if (dt2.Columns.Contains(zipExportField) && !string.IsNullOrEmpty(dt2.Rows[i][zipExportField].ToString()))
                        {
                            // Example: "/modules/DataMove/ZipFolder/DataExport/abc/out.zip" loses
                            // the web prefix to become "abc/out.zip"; the part before the first
                            // slash, "abc", is kept and combined with exportPath. If no slash
                            // remains, Substring(0, -1) throws, the catch sets err, and the DELETE
                            // is skipped.
                            string zippath = dt2.Rows[i][zipExportField].ToString().Replace(webpath, "");
                            zippath = zippath.Substring(0, zippath.IndexOf("/"));
                            zippath = System.IO.Path.Combine(exportPath, zippath);
                            DeleteFile(zippath);
                        }
                    }
                }

                // This runs only if every folder step above succeeded; any exception skips it and
                // leaves the log rows in place.
                SolraDex.DataMove.Data.DataSource.ExecuteNonQuery("DELETE FROM " + tableName + recIDsWhereCondition);
            }
            catch (Exception ex)
            {
                // The exception is swallowed, so callers see only err = "failed", with no detail.
                form.Ctx.Put("err", "failed");
            }

            return mapping.FindForward("success");
        }

        /// <summary>
        /// Deletes files depth-first through all subfolders but leaves the directories themselves
        /// in place; a path that does not exist is ignored.
        /// </summary>
        private void DeleteFile(string dir)
        {

            //递归删除所有文件

            if (System.IO.Directory.Exists(dir))

            {

                //判断该文件夹下是否有子文件夹

                string[] childDir = System.IO.Directory.GetDirectories(dir);

                for (int i = 0; i < childDir.Length; i++)
                {

                    DeleteFile(childDir[i]);

                }



                //删除该文件夹下的所有文件

                string[] files = System.IO.Directory.GetFiles(dir);

                for (int i = 0; i < files.Length; i++)
                {

                    System.IO.File.Delete(files[i]);

                }

            }

        }

    }

    class ClearMemberMoveInHistoryListAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string exportPath = SolraDex.ezWeb.Constant.AppPath + @"modules\datamove\ZipFolder\DataExport\";

            string tableName = "zhengjianzhiInLog";
            string zipExportField = "zhengjianzhiInErrZipPath";
            string webpath = "/modules/DataMove/ZipFolder/DataExport/";

            //  判断是否存在recIDs，控制执行的sql语句
            string recIDs = WebCommon.GetContextValue(form, request, "recIDs");
            if (!string.IsNullOrEmpty(recIDs) && !WebCommon.IsIdList(recIDs))
            {
                form.Ctx.Put("err", "failed");
                return mapping.FindForward("success");
            }
            string recIDsWhereCondition = string.IsNullOrEmpty(recIDs) ? "" : " where RecordId in (" + recIDs + ")";

            try
            {
                // Reads the error-zip paths of the targeted rows, and each path is trimmed to its
                // first folder under exportPath as in the move-out action. A path with no slash
                // after the prefix throws, so the rows are kept and err is set.
                System.Data.DataTable dt2 = SolraDex.DataMove.Data.DataSource.ExecuteQuery("select [" + zipExportField + "] from " + tableName + " " + recIDsWhereCondition);
                if (dt2 != null && dt2.Rows.Count > 0)
                {
                    for (int i = 0; i < dt2.Rows.Count; i++)
                    {
                        if (dt2.Columns.Contains(zipExportField) && !string.IsNullOrEmpty(dt2.Rows[i][zipExportField].ToString()))
                        {
                            string zippath = dt2.Rows[i][zipExportField].ToString().Replace(webpath, "");
                            zippath = zippath.Substring(0, zippath.IndexOf("/"));
                            zippath = System.IO.Path.Combine(exportPath, zippath);
                        }
                    }
                }

                SolraDex.DataMove.Data.DataSource.ExecuteNonQuery("DELETE FROM " + tableName + recIDsWhereCondition);
            }
            catch (Exception ex)
            {
                form.Ctx.Put("err", "failed");
            }

            return mapping.FindForward("success");
        }

        private void DeleteFile(string dir)
        {

            //递归删除所有文件

            if (System.IO.Directory.Exists(dir))

            {

                //判断该文件夹下是否有子文件夹

                string[] childDir = System.IO.Directory.GetDirectories(dir);

                for (int i = 0; i < childDir.Length; i++)
                {

                    DeleteFile(childDir[i]);

                }



                //删除该文件夹下的所有文件

                string[] files = System.IO.Directory.GetFiles(dir);

                for (int i = 0; i < files.Length; i++)
                {

                    System.IO.File.Delete(files[i]);

                }

            }

        }

    }

    //继承action父类,用于执行前执行的方法

    public class dyxxglbase : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // A new DataSource is created on every call and placed under "dataSource" for later
            // readers of the same context.
            form.Ctx.Put("dataSource", new SolraDex.Dyxxgl.Data.DataSource());

            return mapping.FindForward("success");
        }
    }
}
