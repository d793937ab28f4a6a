/*
 * Accepts an uploaded package and saves it as a zip under DataImport with a tick-count prefix. It
 * extracts the zip to a matching subfolder and runs CheckAgent over the result. The relative
 * folder path goes into the context, and naming or saving failures go to the "error" forward.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Checksum;

using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.DataMove.Data;
using System.IO;

namespace SolraDex.DataMove.Web.ImportData
{
    class LoadFileAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            HttpFileCollection files = request.Files;
            string resultType = "";
            if (request["resultType"] != null)
            {
                resultType = request["resultType"].ToString();
            }

            // Caller-chosen forward name, defaulting to "success" when absent or empty.
            resultType = resultType == "" ? "success" : resultType;

            string FolderPath = DateTime.Now.Ticks.ToString();
            string FilePath = ezWeb.Constant.AppPath + "modules\\datamove\\ZipFolder\\DataImport\\" + FolderPath;

            string fileName = "noFile";
            string fileName1 = "";
            WriteLog log = new WriteLog("数据上传日志");
            try
            {
                if (files.Count > 0)
                {
                    HttpPostedFile file = files[0];
                    fileName1 = file.FileName;
                    // Keeps the part after the last slash or backslash, then drops the extension.
                    // A name with no dot makes Substring(0, -1) throw, and the outer catch reports
                    // it as an access-denied error.
                    fileName1 = fileName1.Substring(fileName1.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
                    fileName1 = fileName1.Substring(0, fileName1.LastIndexOf("."));//查出不带后缀的名字
                    // FilePath has no trailing separator here. With ticks 638 and upload
                    // C:\x\pkg.zip, the zip is saved as DataImport\638pkg.zip, while extraction
                    // targets DataImport\638\pkg\.
                    fileName = FilePath + fileName1 + ".zip";
                    log.WriteLoge("保存文件名为:" + fileName);
                    if (!Directory.Exists(ezWeb.Constant.AppPath + "modules\\datamove\\ZipFolder\\DataImport\\"))
                    {
                        Directory.CreateDirectory(ezWeb.Constant.AppPath + "modules\\datamove\\ZipFolder\\DataImport\\");
                    }
                    file.SaveAs(fileName);

                    string[] aa = new string[2];
                    aa[0] = fileName;
                    aa[1] = FilePath + "\\" + fileName1 + "\\";
                    log.WriteLoge("2参数分别为：" + aa[0].ToString() + "|" + aa[1].ToString());

                    // Extraction errors are only logged; the path is still reported and CheckAgent
                    // still runs.
                    try
                    {
                        CompressData cd = new CompressData();
                        cd.UnZip(aa);
                    }
                    catch (Exception ex)
                    {
                        log.WriteLoge(ex.Message);
                    }

                    log.WriteLoge("返回到页面上的路径FilePath/" + FolderPath + "/" + fileName1);
                    // For the example above this is "638/pkg", with a forward slash.
                    form.Ctx.Put("FilePath", FolderPath + "/" + fileName1);
                    CheckAgent aaa = new CheckAgent(aa[1]);
                    aaa.FromXML();
                }
                return mapping.FindForward(resultType);
            }
            catch (Exception e)
            {
                log.WriteLoge(e.Message);
                form.Ctx.Put("error", "文件:" + fileName1 + "的访问被拒绝。");
                return mapping.FindForward("error");
            }
        }

        /// <summary>
        /// Deletes depth-first: every subdirectory is emptied and removed before this directory's
        /// files go, leaving the directory empty. This is required because DirectoryInfo.Delete()
        /// without arguments fails on a non-empty directory.
        /// </summary>
        private void deleteDir(string path)
        {
            DirectoryInfo dir = new DirectoryInfo(path);
            DirectoryInfo[] dirs = dir.GetDirectories();
            FileInfo[] files = dir.GetFiles();
            foreach (DirectoryInfo tdir in dirs)
            {
                deleteDir(tdir.FullName + "\\");
            }

            foreach (FileInfo sfile in files)
            {
                File.Delete(sfile.FullName);
            }
            dir.Delete();
        }
    }
}
