/*
 * Stages a server file for download. The requested path is made absolute, checked to lie under the
 * application path, then copied by file name into the template ZIP folder. The outcome goes into
 * the form context as result "ok" with the file name, or "failed" with the error message.
 */
using System;


using SolraDex.Stat.Web;
using SolraDex.ezWeb.Action;
using SolraDex.SystemManage.Data;

namespace SolraDex.SystemManage.Web.FileManage
{
    class DownloadAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string downPath = request["path"] + "";
            try
            {
                downPath = System.IO.Path.GetFullPath(downPath);
                if (!IsUnderBasePath(downPath))
                    throw new UnauthorizedAccessException("Access to the path is denied.");
                System.IO.FileInfo dinfo = new System.IO.FileInfo(downPath);
                string temppath = StatWebConstant.Instance.TemplateZIPPath + "\\" + dinfo.Name;
                if (System.IO.File.Exists(temppath))
                    System.IO.File.Delete(temppath);
                System.IO.File.Copy(downPath, temppath, true);
                form.Ctx.Put("result", "ok");
                form.Ctx.Put("_fileName", dinfo.Name);
            }
            catch(Exception err)
            {
                form.Ctx.Put("err", err.Message);
                form.Ctx.Put("result", "failed");
            }
            return mapping.FindForward("success");
        }

        private static bool IsUnderBasePath(string fullPath)
        {
            string basePath = ezWeb.Constant.AppPath + "";
            string sep = System.IO.Path.DirectorySeparatorChar.ToString();
            string root = System.IO.Path.GetFullPath(basePath == "" ? "." : basePath);
            // The trailing separator stops a sibling folder such as C:\app2 from matching the base
            // C:\app as a plain prefix.
            if (!root.EndsWith(sep))
                root += sep;
            return (fullPath.TrimEnd(System.IO.Path.DirectorySeparatorChar) + sep).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}
