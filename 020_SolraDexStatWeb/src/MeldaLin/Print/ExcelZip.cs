/*
 * Packs one folder of generated Excel reports into a zip archive. The folder is located under the
 * configured template zip path, inside 报表Excel, then the session user's id, then the requested
 * dirName. The archive is written beside the folder with the same name plus ".zip". Any failure,
 * including a dirName that points outside the user's folder, is logged, and the page still
 * forwards to "success" but without zipFileName in the context.
 */
using System;
using System.IO;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.Stat.Data;
using SolraDex.BAP.Util;

namespace SolraDex.Stat.Web.MeldaLin.Print
{
    class ExcelZip : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            try
            {
                //临时文件夹名字
                string dirName = request["dirName"];

                string zipPath = StatWebConstant.Instance.TemplateZIPPath;
                // Trailing backslashes and spaces are removed so that Path.Combine adds exactly
                // one separator.
                zipPath = (zipPath ?? "").TrimEnd(new char[] { '\\', ' ' });

              
                string serverDir = Path.Combine(zipPath, "报表Excel");
                serverDir = Path.Combine(serverDir, HttpContext.Current.Session["user_id"] + "");
                // userDir ends with a separator, so the prefix check below cannot accept a sibling
                // folder. For example, a user folder ending in "\42" will not match a path ending
                // in "\423".
                string userDir = Path.GetFullPath(serverDir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                serverDir = Path.Combine(serverDir, dirName);
                // dirName is resolved to an absolute path before comparing. A value like "..\43"
                // resolves outside the user's folder, fails this test and throws.
                if (!Path.GetFullPath(serverDir).StartsWith(userDir, StringComparison.OrdinalIgnoreCase))
                {
                    throw new ArgumentException("dirName");
                }

                //压缩文件名；
               string zipFileName = serverDir.TrimEnd(new char[] { '\\', ' ' }) + ".zip";

                // ZipUtil keeps its base folder in a static setting, so it is assigned right
                // before ZipFolder uses it.
                ZipUtil.ServerDir = serverDir;
                ZipUtil.ZipFolder(serverDir.Trim(new char[] { '\\', '/', ' ' }), zipFileName.Trim(new char[] { '\\', '/', ' ' }));
                // The view receives only the folder name, not the full server path.
                form.Ctx.Put("zipFileName", dirName);
            }
            catch (Exception e)
            {
                log.Error(e.Message);
                log.Error(e.StackTrace);
            }

            return mapping.FindForward("success");
        }
        log4net.ILog log = log4net.LogManager.GetLogger(typeof(ExcelZip));
    }
}
