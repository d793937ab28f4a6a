/*
 * Accepts an uploaded .zip or .rar package and unpacks it under ImportBag\{system}\{ticks}\, where
 * ticks is the current time, so each upload gets its own folder. Only the first posted file is
 * used. The relative folder of the unpacked package goes to the view as FilePath, the value the
 * import actions take as foldername. Extraction errors are only logged.
 */
using System;
using SolraDex.ezWeb.Action;
using static SolraDex.ezWeb.Constant;
using SolraDex.ezWeb.Controller;
using SolraDex.DataMoveObbevik.Data;
using System.Web;
using System.IO;

namespace SolraDex.DataMoveObbevik.Web
{
    class LoadFileAction: Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string system = WebCommon.GetContextValue(form, request, "system").ToUpper();
            int systemid = System.Convert.ToInt32(System.Web.HttpContext.Current.Session["SYSTEM_ID"]);
            if (system == "")
                system = systemid == 1011 ? "gb" : "party";

            WriteLog log = new WriteLog();
            string filePath = "noFile";

            HttpFileCollection files = request.Files;

            string systemtype = WebCommon.GetContextValue(form, request, "systemtype");
            string savePath = "";
            if (systemtype.IndexOf('$') != -1)
                systemtype = "WW";

            if (systemtype.ToLower() == "ww")
            {
                savePath = AppPath + "modules\\DataMoveObbevik\\ImportBag\\";
            }
            else
            {
                savePath = AppPath + "modules\\DataMoveObbevik\\ImportBag\\";  
            }
            string importRoot = savePath;
            savePath = savePath+system+"\\";

            // Example: system PARTY, ticks 123 and upload pkg.zip give savePath
            // ImportBag\PARTY\123. Because savePath has no trailing separator, the archive is
            // saved as ImportBag\PARTY\123pkg.zip and unpacked into ImportBag\PARTY\123\\pkg\.
            string ticks = System.DateTime.Now.Ticks.ToString();
            savePath +=ticks;

            // Nothing is saved unless a file was posted, the target stays under ImportBag, and the
            // name ends in .zip or .rar.
            if (files.Count > 0 && IsUnderFolder(savePath, importRoot) && IsPackageFile(files[0].FileName))
            {

                HttpPostedFile savFile = files[0];

                string fileName = savFile.FileName;
                FileInfo fi = new FileInfo(fileName);


                // Strips any client folder path and then the extension. IsPackageFile has already
                // ensured there is an extension to remove.
                fileName = fileName.Substring(fileName.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
                fileName = fileName.Substring(0, fileName.LastIndexOf("."));

                filePath = savePath + fi.Name;


                if (!Directory.Exists(savePath))
                {
                    Directory.CreateDirectory(savePath);
                }
                savFile.SaveAs(filePath);

                string[] disPath = new string[2];
                disPath[0] = filePath;
                disPath[1] = savePath + "\\" + fileName + "\\";
                try
                {
                    CompressData cd = new CompressData();
                    FileInfo file = new FileInfo(filePath);
                    // .rar files go to DecompressRAR. Everything else, which here can only be
                    // .zip, goes to UnZip with the archive path and target folder in a two-element
                    // array.
                    if (file.Extension.ToLower().Trim() == ".rar")
                    {
                        cd.DecompressRAR(filePath, savePath + "\\" + fileName + "\\", false);
                    }
                    else
                        cd.UnZip(disPath);
                }
                catch (Exception ex)
                {
                    log.WriteLoge("消息包上传出现错误:" + ex.Message.ToString());
                    log.WriteLoge("消息包上传路径为:" + filePath);
                }
                // Set even when extraction failed, and it matches the folder layout above, e.g.
                // "PARTY/123/pkg".
                form.Ctx.Put("FilePath", system+"/" + ticks + "/" + fileName);
                form.Ctx.Put("systemtype", systemtype);

            }
            return mapping.FindForward("success");

        }
        /// <summary>
        /// Decides by file extension only, ignoring case.
        /// </summary>
        private static bool IsPackageFile(string name)
        {
            string ext = Path.GetExtension(name).ToLower().Trim();
            return ext == ".zip" || ext == ".rar";
        }
        private static bool IsUnderFolder(string path, string baseFolder)
        {
            string full = Path.GetFullPath(path).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            string root = Path.GetFullPath(baseFolder).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}
