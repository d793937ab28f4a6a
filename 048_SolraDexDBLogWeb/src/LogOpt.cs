/*
 * Serves one log-management web request, where OptType picks one of three jobs: exporting filtered
 * log rows to XML and zipping them, unpacking an uploaded zip and classifying its log, or deleting
 * filtered rows from a log table. Export and clear pick their rows the same way: TableName is
 * upper-cased, becomes AUDITDATALOG when IsAuditLog is set for BAP_OP_LOG, and then goes through
 * FilterLog.GetLogByType and GetFilterLogData. Results reach the view through form.Ctx keys, and
 * every branch forwards to "success". Relative file paths are resolved against Constant.AppPath.
 */
using System;
using System.Text;

using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Util;
using ActionMapping = SolraDex.ezWeb.Action.ActionMapping;
using ActionForward = SolraDex.ezWeb.Action.ActionForward;
using ActionForm = SolraDex.ezWeb.Action.ActionForm;
using HttpRequest = System.Web.HttpRequest;
using HttpResponse = System.Web.HttpResponse;
using System.IO;
using NVelocity.Context;
using SolraDex.BAP.Util.DB;
using System.Data;
using ICSharpCode.SharpZipLib.Zip;
using System.Configuration;
using SolraDex.BAP.Util;
using System.Web;

namespace SolraDex.DBLog.Web
{
    /// <summary>
    /// Request handler whose Execute dispatches on OptType to the private log helpers below.
    /// </summary>
    class LogOpt : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // A missing OptType becomes empty and falls to the default branch, so only the forward
            // happens.
            string OptType = request["OptType"] ?? "";
            // The configured temp folder is the default; a Path request value replaces it, and
            // only READLOG reads logpath.
            string logpath = System.Configuration.ConfigurationSettings.AppSettings["LogPath"] + "TempLogPath\\";
            if (request["Path"] != null)
            {
                logpath = request["Path"].ToString();
            }
            switch (OptType.ToUpper())
            {
                case "BACKUP":
                    // BACKUP always uses the configured temp folder, and its bool result is
                    // discarded.
                    this.BackUpLog(System.Configuration.ConfigurationSettings.AppSettings["LogPath"] + "TempLogPath\\", request, response);
                    break;
                case "READLOG":
                    // ReadLog yields the path of the last extracted zip entry, or an empty string
                    // when the upload could not be saved.
                    string filepath = this.ReadLog(logpath);
                    #region  判断要上传的日志文件类型

                    DataTable dt = new DataTable();
                    DataSet ds = new DataSet();
                    try
                    { 
                        // An empty or unreadable path, or text that is not XML, throws here and
                        // lands in the catch that sets "empty".
                        ds.ReadXml(filepath);

                        // This is the table name BackUpLog writes, so an exported file can be read
                        // back; if the table is absent dt is null and the Rows access throws into
                        // the catch.
                        dt = ds.Tables["日志信息"];

                        string logType = "bap_op_log";

                        // Column checks pick the log type: ACCESSVALUE means user access,
                        // LogContent means error log, anything else is the operation log; a file
                        // with zero rows keeps bap_op_log.
                        if (dt.Rows.Count >0)
                        {
                            if (dt.Columns.Contains("ACCESSVALUE"))
                            {
                                logType = "bap_useraccess_log";
                            }
                            else if (dt.Columns.Contains("LogContent"))
                            {
                                logType = "error_log";
                            }
                            else
                            {
                                logType = "bap_op_log";
                            }
                        }
                        // Path and type travel as one value joined by '*', e.g.
                        // "...\Log_Upload\a.xml*error_log".
                        form.Ctx.Put("Filepath", filepath + "*" + logType);
                    }
                    catch (Exception ex)
                    {
                        form.Ctx.Put("empty", "true");
                    }

       
                    #endregion

                    // Set even when "empty" was set, so the view can tell that a load was tried.
                    form.Ctx.Put("loaded", "true");
                    break;
                case "CLEARLOG":
                    #region  清空日志
                    {
                        // ClearLog reads TableName from the request again to pick rows; this copy
                        // is only used for the allow-list and the delete statement.
                        string TableName = request["TableName"] ?? "";
                        this.ClearLog(request, TableName);
                    }
                    #endregion
                    break;
                default:
                    break;
            }


            return mapping.FindForward("success");

        }
        /// <summary>
        /// 备份日志
        /// </summary>
        /// <param name="strPath"></param>
        /// <param name="request"></param>
        /// <param name="response"></param>
        private bool BackUpLog(string strPath, HttpRequest request, HttpResponse response)
        {
            try
            {
                // CreateFolder first deletes an existing folder with all its contents, so each
                // backup starts from an empty temp folder.
                if (this.CreateFolder(strPath))
                {
                    // Indexing a missing TableName throws, which the outer catch turns into false.
                    string TableName = request["TableName"].ToString();
                    // The current time becomes the file name, with ':' and '/' replaced by '-' so
                    // the date-time text doesn't create path parts.
                    string fname = System.DateTime.Now.ToString();
                    fname = fname.Replace(':', '-');
                    fname = fname.Replace('/', '-');
                    string filename = strPath + fname;

                    #region 数据下载
                    filename += ".xml";
                    string path = Constant.AppPath;
                    // Path.Combine keeps filename as it is when it is already absolute; otherwise
                    // it is resolved under AppPath.
                    string savePath = Path.GetFullPath(Path.Combine(path, filename));



                    DataSet ds = new DataSet();
                    // 设置tablename为logtype | 增加默认查询
                    string LogType = request["TableName"] ?? "";
                    if (LogType != "")
                    {
                        LogType = LogType.ToUpper();
                    }
                    if (!string.IsNullOrEmpty(request["IsAuditLog"]))
                    {
                        if (LogType == "BAP_OP_LOG")
                        {
                            LogType = "AUDITDATALOG";
                        }
                    }
                    DataTable dt = FilterLog.GetLogByType(request, LogType);
                    DataTable dtnew = FilterLog.GetFilterLogData(request, dt);
                    // READLOG looks for this table name when it reads an uploaded file.
                    dtnew.TableName = "日志信息";
                    // A copy is added so the DataSet holds its own table instance and not the one
                    // returned by the filter.
                    ds.Tables.Add(dtnew.Copy());
                    ds.WriteXml(savePath);

                    
                    #endregion

                    // Zips the whole temp folder, new XML included; the bool result is ignored.
                    this.CreateZip(response);

                }
                // Also reached when CreateFolder fails, in which case nothing was written.
                return true;
            }
            catch (Exception e)
            {
                string msg = e.Message;
                return false;
            }
        }

        /// <summary>
        /// 解压上传的zip文件，返回其中xml文件的路径
        /// </summary>
        /// <param name="strPath"></param>
        private String ReadLog(string strPath)
        {
            // Element 0 is the client file path and element 1 the extraction base; UnZip appends
            // Log_Upload\ to the base.
            string[] paras = new string[2] { strPath, ConfigurationSettings.AppSettings["LogPath"] + "TempLogPath\\" };
            string xml = this.UnZip(paras);
            return xml;
           
        }


        /// <summary>
        /// 日志清空
        /// </summary>
        /// <param name="request"></param>
        /// <param name="tableName"></param>
        private bool ClearLog(HttpRequest request, string tableName)
        {
            try
            {
                string LogType = request["TableName"] ?? "";
                if (LogType != "")
                {
                    LogType = LogType.ToUpper();
                }
                if (!string.IsNullOrEmpty(request["IsAuditLog"]))
                {
                    if (LogType == "BAP_OP_LOG")
                    {
                        LogType = "AUDITDATALOG";
                    }
                }
                DataTable dt = FilterLog.GetLogByType(request, LogType);
                DataTable dtnew = FilterLog.GetFilterLogData(request, dt);

                Int64 intRow = 0;
                StringBuilder sbId = new StringBuilder();
                string sqlText = "";
                // With no matching rows the database is not touched and the method returns true.
                if (dtnew.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtnew.Rows)
                    {
                        // Each LOG_ID is quoted with inner quotes doubled, e.g. O'1 becomes
                        // 'O''1',; the trailing comma is trimmed when the statement is built.
                        sbId.Append("'" + Convert.ToString(dr["LOG_ID"]).Replace("'", "''") + "',");
                    }

                    string upperTableName = (tableName ?? "").ToUpper();
                    // Only these two tables may be cleared; any other name returns false even when
                    // rows were found.
                    if (upperTableName != "BAP_OP_LOG" && upperTableName != "BAP_USERACCESS_LOG")
                    {
                        return false;
                    }
                    // With ids 1 and 2 this becomes "delete from BAP_OP_LOG where LOG_ID in
                    // ('1','2')", keeping tableName in its original case.
                    sqlText = "delete from " + tableName + " where LOG_ID in (" + sbId.ToString().TrimEnd(',') + ")";
                    try
                    {
                        DataSource.ExecuteNonQuery(sqlText);


                    }
                    catch (Exception ex)
                    {
                        return false;
                    }
                }



                return true;
            }
            catch
            {
                return false;
            }


        }

        /// <summary>
        /// 判断文件夹是否存在且创建文件夹
        /// </summary>
        /// <param name="folderName">文件夹名称</param>
        /// <returns></returns>
        public bool CreateFolder(string folderName)
        {
            // An existing folder is deleted recursively first, so whatever was in it is lost.
            if (Directory.Exists(folderName))//如果文件夹已经存在则删除
            {
                try
                {
                    Directory.Delete(folderName, true);
                }
                catch
                {
                    return false;
                }
            }

            //创建新的文件夹
            try
            {
                string path = Constant.AppPath;
                string folder = Path.GetFullPath(Path.Combine(path, folderName));
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
            }
            catch (Exception e)
            {
                string msg = e.Message;
                return false;
            }

            return true;
        }
        /// <summary>
        /// args[0] is the uploaded file's client path and args[1] the base folder; the result is
        /// the last extracted file's path, or empty when nothing was extracted.
        /// </summary>
        public string UnZip(string[] args)
        {
            #region 解压缩个代码
            string localPath = args[1] + "Log_Upload\\";
            string file = args[0];
            string xmlName = "";

            // UploadFile runs twice, once as a check and once for the path; each call empties the
            // folder and saves the first posted file again.
            if (this.UploadFile(localPath, file) != "")
            { // 要解压 zip 文件即的路径／名称

                string fileName = this.UploadFile(localPath, file);


                ZipInputStream s = new ZipInputStream(File.OpenRead(fileName));


                ZipEntry theEntry;
                // Each entry is read from the stream in sequence; entry data must be read before
                // the next GetNextEntry call.
                while ((theEntry = s.GetNextEntry()) != null)
                {

                    string directoryName = Path.GetDirectoryName(localPath);
                    string fileNameZIP = Path.GetFileName(theEntry.Name);


                    // 生成解压目录
                    if (!Directory.Exists(directoryName))
                        Directory.CreateDirectory(directoryName);


                    //解压文件到指定的目录
                    if (fileNameZIP != String.Empty)
                    {
                        // Entries whose full path resolves outside localPath are skipped.
                        if (!IsInsideFolder(localPath, localPath + theEntry.Name))
                        {
                            continue;
                        }
                        // Both '/' and '\' separators are handled so that nested entries get their
                        // subfolders created.
                        if (theEntry.Name.IndexOf("/") != -1)  //zip压缩包中包含有目录存放文件
                        {
                            DirectoryInfo dir = new DirectoryInfo(localPath + theEntry.Name.Substring(0, theEntry.Name.LastIndexOf("/")));
                            if (!dir.Exists)
                            {
                                dir.Create();
                            }
                        }
                        if (theEntry.Name.IndexOf("\\") != -1)  //zip压缩包中包含有目录存放文件
                        {
                            DirectoryInfo dir = new DirectoryInfo(localPath + theEntry.Name.Substring(0, theEntry.Name.LastIndexOf("\\")));
                            if (!dir.Exists)
                            {
                                dir.Create();
                            }
                        }
                        FileStream streamWriter = File.Create(localPath + theEntry.Name);
                        // Overwritten for each entry, so the last file extracted wins, whatever
                        // its extension.
                        xmlName = localPath + theEntry.Name;
                        int size = 2048;
                        byte[] data = new byte[2048];
                        // Copies the entry in 2048-byte chunks until Read returns 0.
                        while (true)
                        {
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
                s.Close();
            }
            #endregion

            return xmlName;
        }

        /// <summary>
        /// Adding a trailing separator keeps "C:\a\Log" from matching "C:\a\LogX\f"; the prefix
        /// check ignores case.
        /// </summary>
        internal static bool IsInsideFolder(string baseFolder, string target)
        {
            string basePath = Path.GetFullPath(baseFolder);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(target).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        public string UploadFile(string DesPath, string localPath)
        {
            int intLastIndex = localPath.LastIndexOfAny(new char[] { '\\', '/' }) + 1;
            string fileName = localPath.Substring(intLastIndex, localPath.Length - intLastIndex);

            // Empties DesPath before saving, removing any earlier extraction.
            CreateFolder(DesPath);
            try
            {

                System.Web.HttpFileCollection files = System.Web.HttpContext.Current.Request.Files;

                // Only the first posted file is saved; with none posted the path is still
                // returned, though no file exists there.
                if (files.Count > 0)
                {
                    System.Web.HttpPostedFile postedFile = files[0];
                    postedFile.SaveAs(DesPath + "\\" + fileName);
                }
                return DesPath + "\\" + fileName;
            }
            catch (Exception ex)
            {
                return "";
            }

        }

        /// <summary>
        /// Zips the configured TempLogPath folder into "日志文件.zip" under AppPath and returns false
        /// on any error.
        /// </summary>
        public bool CreateZip(HttpResponse response )
        {

            //文件夹

            string dirPath = Path.GetFullPath(Path.Combine(Constant.AppPath, ConfigurationSettings.AppSettings["LogPath"] + "TempLogPath"));

            string zipPath = Path.GetFullPath(Constant.AppPath + "日志文件.zip");

            //如果同名则删除
            try
            {
                // Any existing zip of the same name is deleted first so that ZipFolder writes a
                // fresh archive.
                if (File.Exists(zipPath))
                {
                    File.Delete(zipPath);
                }

                // ServerDir is set to the same folder before ZipFolder is called.
                ZipUtil.ServerDir = dirPath;
                ZipUtil.ZipFolder(dirPath, zipPath);
                return true;
            }
            catch { return false; }
            
        }



    }
}
