/*
 * Shows an upload form when no action is posted. Otherwise it saves every posted file under
 * uploadfiles in the application path. Each stored name is the node id, an unpadded timestamp to
 * the minute, an underscore and the client file name. The first file that is too large or has a
 * blocked type stops the loop with the error forward, but files saved before it stay on disk.
 */
using System;
using System.Web;
using System.IO;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// 上传文件
    /// PostParams:action--uploadfile或success；另有文件form
    /// </summary>
    public class UploadFileAction : ezWeb.Controller.Action
    {
        public UploadFileAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            HttpFileCollection files = request.Files;
            string action = request["action"] ?? "";

            // The first request has no action, so it only renders the form.
            if (action == "")//上传
            {
                form.Ctx.Put("action", "uploadfile");
                return mapping.FindForward("first");
            }
            else//操作
            {
                #region 操作一 上传文件，暂存
                if (files.Count > 0)
                {
                    //遍历每个file，并保存到服务器上
                    for (int i = 0; i < files.Count; i++)
                    {
                        HttpPostedFile hpf = files[i];
                        // The size check is done per file. Earlier files in the same request have
                        // already been written.
                        if (hpf.ContentLength > 10484644)
                        {
                            form.Ctx.Put("error", "文件大小超过限制!");
                            return mapping.FindForward("error");
                        }
                        string rid_nodeID = UserRight.GetNodeId();

                        // The parts are not zero-padded, so different times can give the same
                        // text. For example, month 1 day 11 and month 11 day 1 both give "111".
                        // Files with the same name saved in the same minute overwrite each other.
                        string time = System.DateTime.Now.Year.ToString() + System.DateTime.Now.Month.ToString() + System.DateTime.Now.Day.ToString() + System.DateTime.Now.Hour.ToString() + System.DateTime.Now.Minute.ToString();
                        string fileName = rid_nodeID + time + "";

                        string filename_sgl = hpf.FileName;
                        // Splits on both separators so that a full client path is cut down to its
                        // last segment.
                        string[] filename_name = filename_sgl.Split('\\', '/');
                        string filename_name2 = filename_name[filename_name.Length - 1];
                        if (IsServerExecutable(filename_name2))
                        {
                            form.Ctx.Put("error", "不允许上传该类型文件!");
                            return mapping.FindForward("error");
                        }
                        fileName = fileName + "_" + filename_name2;
                        if (fileName == string.Empty)
                        {
                            form.Ctx.Put("error", "文件名不能为空!");
                            return mapping.FindForward("error");
                        }
                        // The existing file is deleted, then SaveAs writes the new one.
                        string savePath = ezWeb.Constant.AppPath + "\\\\uploadfiles\\\\" + fileName;
                        string showPath = "\\\\uploadfiles\\\\" + fileName;
                        string fileContentType = hpf.ContentType;
                        byte[] fileContents = new byte[hpf.ContentLength];
                        hpf.InputStream.Read(fileContents, 0, hpf.ContentLength);

                        if (File.Exists(savePath))
                            File.Delete(savePath);

                        hpf.SaveAs(savePath);
                    }
                }
                form.Ctx.Put("action", "success");
                return mapping.FindForward("success");
                #endregion
            }
        }

        /// <summary>
        /// Returns true for names the server would run or serve as active content, meaning blocked
        /// extensions and any name containing a colon. Trailing dots and spaces are removed first,
        /// so "x.aspx." and "x.aspx " are checked as ".aspx".
        /// </summary>
        private static bool IsServerExecutable(string name)
        {
            string trimmed = name.TrimEnd('.', ' ');
            if (trimmed.IndexOf(':') >= 0)
                return true;
            // The comparison ignores case, so ".ASPX" matches ".aspx". A name with no extension
            // gives "" and is allowed.
            string ext = Path.GetExtension(trimmed).ToLowerInvariant();
            string[] blocked = { ".aspx", ".asp", ".ashx", ".asmx", ".ascx", ".asax", ".asa", ".axd", ".cer", ".cdx", ".config", ".cshtml", ".vbhtml", ".master", ".svc", ".soap", ".rem", ".shtml", ".shtm", ".stm", ".php" };
            return Array.IndexOf(blocked, ext) >= 0;
        }
    }
}
