/*
 * Saves the first uploaded file as a zip under a tick-stamped name in the DataImport folder and
 * unzips it into a folder named after the upload. It then reports a success flag, a message and
 * the relative path of the workbook expected inside the archive. Only one file is handled per
 * request, and the request is always forwarded to "success".
 */
using System;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.ezWeb.Controller;
using System.IO;
using NVelocity;
using System.Data.SqlClient;
using SolraDex.GBXXGL.Data.DataMoveObbevik;

namespace SolraDex.GBXXGL.Web
{
    class LoadFileAction : SolraDex.ezWeb.Controller.Action
    {
        public override SolraDex.ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            string FilePath = "noFile";
            HttpFileCollection collect = request.Files;
            string strbasepath = Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\";
            // The tick count makes each upload's names distinct. Because no separator follows it,
            // the zip is saved as "<ticks><name>.zip" beside the folder, while extraction goes
            // into "<ticks>\<name>\".
            string preyr = System.DateTime.Now.Ticks.ToString();
            strbasepath += preyr;
            string result = "";
            Boolean flag = true;
            if (collect.Count > 0)
            {
                HttpPostedFile hpfile = collect[0];
                string strsavepath = hpfile.FileName;
                strsavepath = Path.GetFileName(strsavepath);
                // Any extension is dropped and ".zip" is forced: an upload named "data.rar" is
                // saved as "<ticks>data.zip".
                strsavepath = Path.GetFileNameWithoutExtension(strsavepath);
                FilePath = strbasepath + strsavepath + ".zip";
                // The base folder must exist before SaveAs can write into it.
                if (!Directory.Exists(Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\"))
                {
                    Directory.CreateDirectory(Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\");//如果不存在就创建file文件夹
                }
                hpfile.SaveAs(FilePath);//保存文件到固定路径
                try
                {
                    CompressData compress = new CompressData();
                    string[] unzipStr = { FilePath, strbasepath + "\\" + strsavepath + "\\" };
                    compress.UnZip(unzipStr);
                }
                catch (Exception eg)
                {
                    result = eg.Message;
                    flag = false;
                }
                // The path assumes the archive holds a workbook named after the archive itself. It
                // is still published when unzipping failed.
                form.Ctx.Put("FilePath", HttpUtility.HtmlEncode(preyr + "/" + strsavepath + "/" + strsavepath + ".xls"));
            }
            else
            {
                // With no file posted, issuccess stays true and only mess reports the empty
                // upload.
                result = "压缩文件包为空！";
            }
            form.Ctx.Put("issuccess", flag);
            form.Ctx.Put("mess", result);
            string path = "success";

            return mapping.FindForward(path);
        }
    }
}
