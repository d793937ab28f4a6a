/*
 * Receives one uploaded package and stores it under modules\gbxxgl\ZipFolder\DataImport\ of the
 * application path, in a folder named after the current tick count. Only the first posted file is
 * used: a .zip is saved and handed to CompressData.UnZip, and a .lrm is saved twice without
 * unpacking. The page context always gets issuccess and mess, gets FilePath as "ticks/name"
 * whenever a file was posted, and control always forwards to "success".
 */
using System;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Runtime;
using System.Web;
using SolraDex.ezWeb;
using System.IO;
using SolraDex.GBXXGL.Data.DataMoveObbevik;

namespace SolraDex.GBXXGL.Web
{
    /// <summary>
    /// 执行上传文件支持
    /// </summary>
    class LoadFileActionRMImport : SolraDex.ezWeb.Controller.Action
    {
        #region 公共方法
        /// <summary>
        /// 执行Action
        /// </summary>
        /// <param name="request">页面请求对象</param>
        /// <param name="response">页面响应对象</param>
        /// <param name="form">Action的ActionForm</param>
        /// <param name="mapping">Action的ActionMapping</param>
        /// <returns>Action执行之后的ActionForward</returns>
        public override ActionForward Execute(
                HttpRequest request,
                HttpResponse response,
                ActionForm form,
                ActionMapping mapping)
        {
            string UriA = "noFile";
            HttpFileCollection Files = request.Files;

            string SourcePath = Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\";

            string FolderName = DateTime.Now.Ticks.ToString();
            SourcePath += FolderName;

            string msg = "";
            bool success = true;
            //读取转换压缩数据包
            CompressData CZip = new CompressData();

            if (Files.Count > 0)
            {
                HttpPostedFile File = Files[0];
                string FileName = File.FileName;
                //得到不带路径的文件名
                FileName = FileName.Substring(FileName.LastIndexOf("\\") + 1);
                FileName = FileName.Substring(FileName.LastIndexOf("/") + 1);

                int DotIndex = FileName.LastIndexOf(".");
                string FileType = DotIndex >= 0 ? FileName.Substring(DotIndex + 1) : "";

                FileName = DotIndex >= 0 ? FileName.Substring(0, DotIndex) : FileName;

                if (!Directory.Exists(Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\"))
                {
                    Directory.CreateDirectory(Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\");
                }

                // The comparison is case-sensitive, so "ZIP" or "LRM" matches neither branch; such
                // a file is not saved, but FilePath is still put below.
                if (FileType == "zip")
                {
                    UriA = SourcePath + FileName + ".zip";
                    File.SaveAs(UriA);
                    string ExtractPath = SourcePath + "\\" + FileName + "\\";

                    try
                    {
                        // UnZip gets the saved archive path and ExtractPath in one array; any
                        // exception becomes mess with issuccess false instead of leaving the
                        // action.
                        CZip.UnZip(new string[] { UriA, ExtractPath });
                    }
                    catch (Exception Err)
                    {
                        msg = Err.Message;
                        success = false;
                    }
                }
                else if (FileType == "lrm")
                {
                    if (!Directory.Exists(SourcePath))
                    {
                        Directory.CreateDirectory(SourcePath);
                    }
                    if (!Directory.Exists(SourcePath + "\\" + FileName))
                    {
                        Directory.CreateDirectory(SourcePath + "\\" + FileName);
                    }
                    // SourcePath has no separator after the ticks, so this copy lands directly in
                    // DataImport as "<ticks><name>.lrm", while the second copy goes into
                    // <ticks>\<name>\, the folder FilePath names and where LoadPersonAction looks
                    // for *.lrm files.
                    UriA = SourcePath + FileName + ".lrm";
                    string st = SourcePath + "\\" + FileName + "\\" + FileName + ".lrm";
                    File.SaveAs(UriA);
                    File.SaveAs(st);
                    success = true;
                    msg = "";
                }

                form.Ctx.Put("FilePath", HttpUtility.HtmlEncode(FolderName + "/" + FileName));
            }
            else
            {
                msg = "压缩文件包为空,或未选中文件";
            }
            form.Ctx.Put("issuccess", success);
            form.Ctx.Put("mess", msg);
            string forw = "success";
            return mapping.FindForward(forw);
        }
        #endregion
    }
}
