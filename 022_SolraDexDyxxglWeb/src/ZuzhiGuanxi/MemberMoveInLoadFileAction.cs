/*
 * Receives an uploaded transfer package, saves it as a zip under the DataImport folder and
 * extracts it. It then gives the page a relative path, which MemberMoveInAddAction later appends
 * to the same folder and checks. The current tick count keeps separate uploads from sharing names.
 */
using System;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.IO;
using NVelocity.Context;
using SolraDex.Dyxxgl.Data.Person;
using SolraDex.Dyxxgl.Data;
using SolraDex.DataMove.Data;
using System.Web;
using Aspose.Cells;


namespace SolraDex.Dyxxgl.Web.ZuzhiGuanxi
{
    class MemberMoveInLoadFileAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Stays "noFile", and nothing is put into the context, when no file was posted.
            string FilePath = "noFile";
            WriteLog datamove_logWriter = new WriteLog("数据上传日志");
            System.Web.HttpFileCollection files = request.Files;
            string Filepath = SolraDex.ezWeb.Constant.AppPath + "modules\\dyxxgl\\view\\Manage\\ZuzhiGuanxi\\ZipFolder\\DataImport\\"; //指定保存到的路径   
            string newFileName = System.DateTime.Now.Ticks.ToString();//名称供压缩文件解压两次使用
            // No separator is added between the tick value and the file name. With ticks 123 and
            // an upload "pkg.zip", the zip is saved as "...DataImport\123pkg.zip" and extracted to
            // "...DataImport\123\pkg\".
            Filepath = Filepath + newFileName;
            if (files.Count > 0)
            { //如果选择了文件
                HttpPostedFile file = files[0];
                string filename = file.FileName;
                // The name is first cut at the last backslash, so a full client path such as
                // "C:\a\pkg.zip" gives "pkg.zip". The extension is then dropped.
                filename = Path.GetFileName(filename.Substring(filename.LastIndexOf("\\") + 1));//根据文件名包含后辍的情况下获得纯文件名
                filename = Path.GetFileNameWithoutExtension(filename);
                FilePath = Filepath + filename + ".zip";//要保存的路径名包括文件名
                datamove_logWriter.WriteLoge("保存文件名为:" + FilePath);
                if (!Directory.Exists(SolraDex.ezWeb.Constant.AppPath + "modules\\dyxxgl\\view\\Manage\\ZuzhiGuanxi\\ZipFolder\\DataImport\\"))
                {
                    Directory.CreateDirectory(SolraDex.ezWeb.Constant.AppPath + "modules\\dyxxgl\\view\\Manage\\ZuzhiGuanxi\\ZipFolder\\DataImport\\");
                }
                file.SaveAs(FilePath);
                string[] parameter1 = new string[2];
                parameter1[0] = FilePath; //[0]表示默认的文件所在位置
                parameter1[1] = Filepath + "\\" + filename + "\\";//[1]表示默认的缓存文件目录
                datamove_logWriter.WriteLoge("2参数分别为：" + parameter1[0].ToString() + "|" + parameter1[1].ToString());
                try
                {
                    CompressData compressData = new CompressData();
                    compressData.UnZip(parameter1);//进行文件解压
                }
                catch (Exception e)
                {
                    // An extraction error is only logged, and the path is still returned to the
                    // page.
                    datamove_logWriter.WriteLoge(e.Message);
                }
                datamove_logWriter.WriteLoge("返回到页面上的路径FilePath/" + newFileName + "/" + filename);
                form.Ctx.Put("FilePath", newFileName + "/" + filename);     //返回到页面上的路径
            }
            return mapping.FindForward("success");
        }
        /// <summary>
        /// Recursively deletes a folder: subfolders first, then its files, then the folder itself,
        /// because DirectoryInfo.Delete without recursion needs the folder to be empty.
        /// </summary>
        private void deleteDir(string path)
        {
            DirectoryInfo dir = new DirectoryInfo(path);
            DirectoryInfo[] dirs = dir.GetDirectories();
            FileInfo[] files = dir.GetFiles();
            foreach (DirectoryInfo item in dirs)
            {
                deleteDir(item.FullName + @"\");
            }
            foreach (FileInfo item in files)
            {
                File.Delete(item.FullName);
            }
            dir.Delete();
        }
    }
}
