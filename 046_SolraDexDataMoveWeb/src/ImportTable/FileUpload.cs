/*
 * Accepts an uploaded .zip, saves it under ZipFolder\ImportTable, and extracts its files into a
 * sibling folder named after the archive without its extension. On success the zip path, extract
 * path and the "moshi" request value go into the form context. The extract path is also stored in
 * session as "unZipFilePath", which GetFileName later reads. When nothing is saved, it forwards to
 * "success" without setting any of these.
 */
using System;
using System.Web;
using SolraDex.BAP.Util;
using SolraDex.DataMove.Data;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using ICSharpCode.SharpZipLib.Zip;

namespace SolraDex.DataMove.Web.ImportTable
{
    class FileUpload:Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            String strFlbwh = Constant.AppPath + @"modules\datamove\ZipFolder\ImportTable";
            string savedFile = "";
            // UploadFileSave returns "" both when no zip was posted and when saving threw.
            if ((savedFile = UploadFileSave(request, strFlbwh)) != "")
            {
                // Drops the last four characters, the ".zip" extension, so "…\data.zip" extracts
                // into "…\data".
                string unZipFilePath = savedFile.Substring(0, savedFile.Length - 4);
                string Moshi = request["moshi"] ?? "";
                UnZipFile(savedFile, unZipFilePath);
                form.Ctx.Put("ZipPath", savedFile);
                form.Ctx.Put("unZipFilePath", unZipFilePath);
                form.Ctx.Put("moshi", Moshi);
                HttpContext.Current.Session.Add("unZipFilePath", unZipFilePath);
                return mapping.FindForward("success");
            }
            else
                return mapping.FindForward("success");
        }

        /// <summary>
        /// Walks every posted file and keeps only those longer than one byte with a ".zip"
        /// extension in any case. It returns the path of the saved file, or "" if none qualified.
        /// </summary>
        public string UploadFileSave(HttpRequest request, string path)
        {
            string saved = "";
            try
            {
                HttpFileCollection uploadfiles = request.Files;
                for (int i = 0; i < uploadfiles.Count; i++)
                {
                    HttpPostedFile oneUploadedPicFile = uploadfiles[i];
                    if (oneUploadedPicFile.ContentLength > 1 && System.IO.Path.GetExtension(oneUploadedPicFile.FileName).ToLower() == ".zip")
                    {
                        //压缩包名
                        string filename = oneUploadedPicFile.FileName.Substring(oneUploadedPicFile.FileName.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
                        if (!System.IO.Directory.Exists(path))
                        {
                            System.IO.Directory.CreateDirectory(path);
                        }
                        //压缩包路径
                        path = path + "\\" + filename;
                        // An existing file with the same name is deleted so the new upload
                        // replaces it.
                        if (System.IO.File.Exists(path))
                        {
                            System.IO.File.Delete(path);
                        }
                        oneUploadedPicFile.SaveAs(path);
                        saved = path;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception is swallowed and reported as "", the same as no upload.
                return "";
            }
            return saved;
        }

        /// <summary>
        /// Reads the archive entry by entry and writes each file's bytes directly into
        /// UnZipFilePath. Folder structure inside the archive is flattened, so entries with the
        /// same file name overwrite each other. A missing zip file does nothing.
        /// </summary>
        public void UnZipFile(string ZipFile, string UnZipFilePath)
        {
            if (System.IO.File.Exists(ZipFile))
            {
                //解压目标文件夹
                if (!System.IO.Directory.Exists(UnZipFilePath))
                {
                    System.IO.Directory.CreateDirectory(UnZipFilePath);
                }
                ZipInputStream s = new ZipInputStream(System.IO.File.OpenRead(ZipFile));
                ZipEntry theEntry;
                while ((theEntry = s.GetNextEntry()) != null)
                {
                    // GetFileName strips the entry's directory part; directory entries end in a
                    // separator and yield an empty name, so they are skipped.
                    string fileName = System.IO.Path.GetFileName(theEntry.Name);
                    if (fileName != String.Empty)
                    {
                        System.IO.FileStream streamWriter = System.IO.File.Create(UnZipFilePath + "\\" + fileName);
                        int size = 2048;
                        byte[] data = new byte[2048];
                        while (true)
                        {
                            // Read returns 0 at the end of the current entry's data, which ends
                            // the copy loop for that entry.
                            size = s.Read(data, 0, data.Length);
                            if (size > 0)
                            {
                                streamWriter.Write(data, 0, size);
                            }
                            else
                            {
                                break;
                            }
                        }
                        streamWriter.Close();
                    }
                }
                // Closing the ZipInputStream also releases the underlying file stream.
                s.Close();
            }
        }
    }
}
