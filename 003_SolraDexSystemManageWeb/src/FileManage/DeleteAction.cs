/*
 * Deletes files in one of two modes chosen by the "type" parameter, then always forwards to
 * "success". It reports the outcome as "result", either "ok" or "failed", with "err" holding the
 * message on failure. Type "A" empties every directory listed in s_tempDirectory, each resolved
 * under the application path. Any other value deletes the semicolon-separated paths in "path",
 * checking each one with IsUnderAppPath first. In both modes deletion stops at the first
 * exception, and files already removed stay removed.
 */
using System;
using System.Data;
using System.Web;
using System.IO;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.SystemManage.Data;


namespace SolraDex.SystemManage.Web.FileManage
{
    /// <summary>
    /// DeleteAction 的摘要说明
    /// </summary>
    /// 
    /// <para>名称:DeleteAction</para>
    /// <para>说明:文件删除Action</para>
    ///

    class DeleteAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string str=request["type"];
            if (str == "A")
            {
                try
                {
                    string sql = "Select Path from s_tempDirectory";
                    string[] dirs;
                    DataTable dt = DataSource.ExecuteQuery(sql);
                    if (dt.Rows.Count > 0)
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            string path = ezWeb.Constant.AppPath + row["path"].ToString();
                            // Only files are removed, across all subdirectories, and the directory
                            // tree itself is left in place. A missing directory throws and ends
                            // the loop.
                            dirs = Directory.GetFiles(path, "*.*", SearchOption.AllDirectories);
                            foreach (string dir in dirs)
                            {
                                File.Delete(dir);
                            }
                        }
                    }
                    form.Ctx.Put("result","ok");
                }
                catch (Exception ex)
                {
                    form.Ctx.Put("err",ex.Message);
                    form.Ctx.Put("result", "failed");
                }
            }
            else
            {
                // Appending "" maps a missing path to an empty string. Split returns that as one
                // empty entry, GetFullPath rejects it, and the result becomes "failed".
                string path=request["path"]+"";
                try
                {
                    string[] dirs = path.Split(';');
                    foreach (string dir in dirs)
                    {
                        // Resolving to a full path first collapses ".." segments, so the prefix
                        // check below sees where the file really is. Relative entries resolve
                        // against the process's current directory.
                        string full = Path.GetFullPath(dir);
                        if (!IsUnderAppPath(full))
                        {
                            throw new UnauthorizedAccessException(dir);
                        }
                        File.Delete(full);
                    }
                    form.Ctx.Put("result", "ok");
                }
                catch (Exception ex)
                {
                    form.Ctx.Put("err", ex.Message);
                    form.Ctx.Put("result", "failed");
                }
            }
            return mapping.FindForward("success");
        }

        /// <summary>
        /// Returns true when fullPath lies inside the application path. When that path is empty,
        /// the current directory is used as the root instead.
        /// </summary>
        private static bool IsUnderAppPath(string fullPath)
        {
            string appPath = ezWeb.Constant.AppPath;
            string root = Path.GetFullPath(string.IsNullOrEmpty(appPath) ? "." : appPath);
            // Forcing exactly one trailing separator keeps sibling folders out. With root C:\app
            // the prefix becomes C:\app\, so C:\app\x.txt matches but C:\apple\x.txt does not.
            root = root.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}
