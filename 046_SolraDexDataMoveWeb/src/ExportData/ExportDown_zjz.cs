/*
 * Runs a whole-organisation export. It reads the A, B and D information set ids and the source and
 * destination fields from the request, then has ExportFile build the package under a new folder
 * named after the current tick. On success the relative path "tick/..." goes into the context as
 * "path". On failure the log file is zipped, and the zip's name goes into "LogZip" together with
 * an "ExportFailed" flag. Each step is written to a named log through WriteLog.
 */
using System;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Web;
using SolraDex.DataMove.Data;
using System.IO;
using System.Data.SqlClient;
using ICSharpCode.SharpZipLib.Zip;
using NVelocity.Context;
using SolraDex.ezWeb;

namespace SolraDex.DataMove.Web.ExportData
{
    internal class ExportDown_zjz : Action
    {
        /// <summary>
        /// This is a field initialiser, so the session is read when the action is constructed, and
        /// a missing NODE_ID makes construction throw.
        /// </summary>
        private string nodeid = HttpContext.Current.Session["NODE_ID"].ToString();

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string basePath = Constant.AppPath + @"modules\datamove\ZipFolder\DataExport\";
            // A tick value gives each request its own folder name. The same tick is put in front
            // of the returned path so the page can find the zip under DataExport.
            string tick = DateTime.Now.Ticks.ToString();
            basePath = basePath + "//" + tick + "//";
            WriteLog wl = new WriteLog("整建制导出日志");
            wl.SetFileName("整建制导出日志");
            try
            {
                wl.WriteLoge("整建制导出开始");
                string A_ids = InfsetDefineDao.GetAllInfsets("A", "2000");
                string B_ids = InfsetDefineDao.GetAllInfsets("B", "2000");
                string D_ids = InfsetDefineDao.GetAllInfsets("D", "2000");
                string fromOrganID = WebCommon.GetContextValue(form, request, "fromOrgan_value");
                string fromOrganName = WebCommon.GetContextValue(form, request, "fromOrgan");

                string o13 = WebCommon.GetContextValue(form, request, "C0317");
                string toNotLocalOrganName = WebCommon.GetContextValue(form, request,"toNotLocalOrgan");

                string exportPic = WebCommon.GetContextValue(form, request, "exportpic");

                wl.WriteLoge("整建制导出的组织ID:" + fromOrganID);
                wl.WriteLoge("整建制导出的组织名称:" + fromOrganName);
                wl.WriteLoge("导出的信息集 A_ids的值:" + A_ids);
                wl.WriteLoge("导出的信息集 B_ids的值:" + B_ids);
                wl.WriteLoge("导出的信息集 D_ids的值:" + D_ids);
                wl.WriteLoge("参数 exportPic的值:" + exportPic);

                bool IncludeMemPhoto = true;
                // Only "false", in any letter case, turns photos off; an empty string or any other
                // value keeps them. A null exportPic throws inside the try and is handled as a
                // failed export.
                if (exportPic.ToUpper() != "FALSE")
                {
                    IncludeMemPhoto = true;
                }
                else
                {
                    IncludeMemPhoto = false;
                }

                // Both calls run before ExportFile is constructed, and the export below depends on
                // this order.
                D01.GetAllIDsUnder("", fromOrganID);
                B01.GetB01IdsByOrgan();
                ExportFile ef = new ExportFile(fromOrganID, A_ids, B_ids, D_ids, "2000", fromOrganName, IncludeMemPhoto);
                ef.BagSource = CommonsMethod.BagSource.WZZ;
                ef.Path = basePath;
                // Only the part that exportZjz returns is appended after the tick folder name.
                string path = tick + "/" + ef.exportZjz(fromOrganID, fromOrganName, o13, toNotLocalOrganName);

                form.Ctx.Put("path", path);
                wl.WriteLoge("导出成功，导出的路径为:" + path);
            }
            catch (Exception ex)
            {
                form.Ctx.Put("ExportFailed", "ExportFailed");
                
                wl.WriteLoge("导出失败");
                wl.WriteLoge(ex.Message);
                wl.WriteLoge(ex.StackTrace);

                // files[0] is the log file. files[1] is a zip name made by removing every dot from
                // the log name and adding ".zip", so "log.txt" becomes "logtxt.zip". The same name
                // is given to the page.
                string[] files = new string[2];
                files[0] = wl.PPath + wl.FFileName;
                files[1] = wl.PPath + wl.FFileName.Replace(".", "") + ".zip";
                CompressData cd = new CompressData();
                cd.ZipFile(files);
                form.Ctx.Put("LogZip", wl.FFileName.Replace(".", "") + ".zip");
            }


            return mapping.FindForward("success");
        }


    }

}
