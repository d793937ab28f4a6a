/*
 * Lists files for the file manager. With a path in the request, it resolves that path against the
 * application path, refuses anything outside it, and lists every file in that directory tree. With
 * no path, it does the same for every directory stored in s_tempDirectory. Each file becomes an
 * editable MyFileInfo with its name, full path and an empty description, and the list goes to the
 * view under "files" along with a result flag.
 */
using System;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Data;
using System.Collections;
using SolraDex.SystemManage.Data.MyFileInfo;

using SolraDex.SystemManage.Data;
namespace SolraDex.SystemManage.Web.FileManage
{
    class ShowAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            try
            {
                String path = string.Concat(request["path"], "");
                if (path != "")
                {
                    // The request path is appended directly to AppPath, so one side must supply
                    // the separator: "C:\app" plus "docs" resolves to "C:\appdocs".
                    path = System.IO.Path.GetFullPath(ezWeb.Constant.AppPath + path);
                    if (!IsUnderBasePath(path))
                        throw new UnauthorizedAccessException("Access to the path is denied.");
                    IList files = new ArrayList();
                    // A missing directory is not an error; the view simply gets an empty list.
                    if (System.IO.Directory.Exists(path))
                    {
                        // AllDirectories makes the listing recursive, so files in nested folders
                        // appear in one flat list with their full paths.
                        string[] flsarr = System.IO.Directory.GetFiles(path, "*.*", System.IO.SearchOption.AllDirectories);
                        foreach (string s in flsarr)
                        {
                            System.IO.FileInfo info = new System.IO.FileInfo(s);
                            MyFileInfo obj = new MyFileInfo();
                            obj.filename = info.Name;
                            obj.filepath = info.FullName;
                            obj.filedesc = "";
                            obj.isEditable = true;
                            files.Add(obj);
                        }
                    }
                    form.Ctx.Put("files", files);
                }
                else
                {
                    IList files = new ArrayList();
                    string sql = "Select path from s_tempDirectory";
                    DataTable data = DataSource.ExecuteQuery(sql);
                    foreach (DataRow row in data.Rows)
                    {
                        // Each stored path is appended to AppPath, and directories that do not
                        // exist are skipped without notice.
                        path = ezWeb.Constant.AppPath + row["path"].ToString();
                        if (System.IO.Directory.Exists(path))
                        {
                            string[] flsarr = System.IO.Directory.GetFiles(path, "*.*", System.IO.SearchOption.AllDirectories);
                            foreach (string s in flsarr)
                            {
                                System.IO.FileInfo info = new System.IO.FileInfo(s);
                                MyFileInfo obj = new MyFileInfo();
                                obj.filename = info.Name;
                                obj.filepath = info.FullName;
                                obj.filedesc = "";
                                obj.isEditable = true;
                                files.Add(obj);
                            }
                        }
                    }
                    form.Ctx.Put("files", files);
                }
                form.Ctx.Put("result", "ok");
            }
            catch (Exception e)
            {
                // Any failure, including a refused path or a failed query, yields result "failed"
                // with the message, and the view is still shown through "success".
                form.Ctx.Put("result", "failed");
                form.Ctx.Put("err", e.Message);
            }
            return mapping.FindForward("success");

        }

        private static bool IsUnderBasePath(string fullPath)
        {
            // Same check as in DownloadAction: an empty AppPath falls back to the current
            // directory.
            string basePath = ezWeb.Constant.AppPath + "";
            string sep = System.IO.Path.DirectorySeparatorChar.ToString();
            string root = System.IO.Path.GetFullPath(basePath == "" ? "." : basePath);
            if (!root.EndsWith(sep))
                root += sep;
            return (fullPath.TrimEnd(System.IO.Path.DirectorySeparatorChar) + sep).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}
