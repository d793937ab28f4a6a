/*
 * Handles server requests from an in-browser Office editor. Each request is parsed by
 * iMsgServer2015 in JSON mode, and its OPTION message chooses whether a file is loaded or saved;
 * the same object then writes the reply. OfficeServer2015 resolves the posted FILENAME against a
 * temp folder or its Document and PDF subfolders. OfficeServer2015forDanweiziliao instead serves a
 * file named by a URL-encoded "path" query value. Before a path reaches disk it must pass
 * IsUnderFolder, and within a request the calls run Load, GetMsgByName, MsgTextClear, the file
 * operation, then Send.
 */
using System;
using System.IO;
using System.Text;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using System.Data.SqlClient;
using SolraDex.ezWeb.Template;
using NVelocity;
using SolraDex.Report.Data;
using SolraDex.ezWeb.Action;
using System.Web;
namespace SolraDex.Report.Web.iWebOffice
{
    public class OfficeServer2015 : SolraDex.ezWeb.Controller.Action
    {
        private string mOption;
        private string mUserName;
        private string mRecordID;
        private string mFileName;
        private string mTemplate;
        private string mFileType;
        private Byte[] mFileBody;
        private int mFileSize = 0;
        private string mFilePath;
        /// <summary>
        /// A new instance is assigned at the start of every Execute, so message text from an
        /// earlier request is not carried into the next one.
        /// </summary>
        private iMsgServer2015 MsgObj = null;

        /// <summary>
        /// Returns null on every path, including after a swallowed exception. The reply is written
        /// straight to the response by Send rather than by forwarding.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            MsgObj = new iMsgServer2015();

            //获取文件盘符 
            string sTempPath = System.Configuration.ConfigurationManager.AppSettings["Temp_File"];
            string sTemplatePath = System.Configuration.ConfigurationManager.AppSettings["TEMPLATE_DOC_PATH"];
            // An absent or empty Temp_File setting falls back to the application path plus the
            // report temp folder.
            if ((sTempPath ?? "") == "")
            { 
                sTempPath = Constant.AppPath + ReportConstant.TEMP_FILE_PATH;
            }
            if ((mTemplate ?? "") == "")
            {
                sTemplatePath = Constant.AppPath + ReportConstant.TEMPLATE_DOC_PATH;
            }

            try
            {
                MsgObj.setSendType("JSON");
                MsgObj.Load(request);

                mOption = MsgObj.GetMsgByName("OPTION");
                mUserName = MsgObj.GetMsgByName("USERNAME");
                if (mOption == "LOADFILE")
                {
                    mRecordID = MsgObj.GetMsgByName("RECORDID");
                    mFileName = MsgObj.GetMsgByName("FILENAME");
                    // Clears the incoming message text after the needed fields are read, so the
                    // reply does not echo the request fields back.
                    MsgObj.MsgTextClear();
                    //文件名加入盘符 
                    string sLoadFolder = sTempPath;
                    sTempPath += mFileName;
                    if (IsUnderFolder(sLoadFolder, sTempPath) && MsgObj.MsgFileLoad(sTempPath))
                    {

                    }
                }
                else if (mOption == "SAVEFILE")
                {
                    mRecordID = MsgObj.GetMsgByName("RECORDID");
                    mFileName = MsgObj.GetMsgByName("FILENAME");
                    MsgObj.MsgTextClear();
                    // Saved documents go to a Document subfolder of the temp path. Unlike the
                    // LOADFILE branch, sTempPath is left unchanged here.
                    string sSaveFolder = sTempPath + "\\Document\\";
                    string sSavePath = sSaveFolder + mFileName;
                    if (IsUnderFolder(sSaveFolder, sSavePath) && MsgObj.MsgFileSave(sSavePath))
                    {
                    }
                }
                else if (mOption == "SAVEPDF")
                {
                    mRecordID = MsgObj.GetMsgByName("RECORDID");
                    mFileName = MsgObj.GetMsgByName("FILENAME");
                    MsgObj.MsgTextClear();
                    // PDF output is stored under its own PDF subfolder and passes the same
                    // containment check as the other branches.
                    string sPdfFolder = sTempPath + "\\PDF\\";
                    string sPdfPath = sPdfFolder + mFileName;
                    if (IsUnderFolder(sPdfFolder, sPdfPath) && MsgObj.MsgFileSave(sPdfPath))
                    {
                    }
                }
                // Send runs for every OPTION, including unrecognised ones, so the client always
                // gets a reply unless an exception occurs first.
                MsgObj.Send(response);
            }
            catch (Exception err)
            {

            }
            return null;
        }

        /// <summary>
        /// Both paths are normalised with GetFullPath, so ".." segments are resolved before the
        /// case-insensitive prefix test. For example, folder "C:\Temp" and path "C:\Temp\..\x.doc"
        /// give root "C:\Temp\" and full path "C:\x.doc", so the result is false. The trailing
        /// separator added to root stops "C:\Temp2\a" from matching "C:\Temp".
        /// </summary>
        internal static bool IsUnderFolder(string folder, string path)
        {
            string root = Path.GetFullPath(folder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Reads the whole file into one array with a single Read call, and the length is cast to
        /// int. A read-only file has its attributes replaced by Archive alone first. If the file
        /// does not exist, reading FileInfo.Length throws.
        /// </summary>
        private Byte[] GetFileBody(string strFullFileName)
        {
            Byte[] objFile = new byte[0];

            System.IO.FileInfo objFileInfo = new System.IO.FileInfo(strFullFileName);
            if (objFileInfo.Exists)
            {
                if ((objFileInfo.Attributes & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
                {
                    System.IO.File.SetAttributes(strFullFileName, System.IO.FileAttributes.Archive);
                }
            }

            objFile = new Byte[objFileInfo.Length];

            System.IO.FileStream fs = new System.IO.FileStream(strFullFileName, System.IO.FileMode.Open);
            fs.Read(objFile, 0, (int)objFileInfo.Length);

            fs.Close();

            return objFile;
        }

    }
    /// <summary>
    /// 单位资料公文管理
    /// </summary>
    public class OfficeServer2015forDanweiziliao : SolraDex.ezWeb.Controller.Action
    {
        private string mOption;
        private string mUserName;
        private string mRecordID;
        private string mFileName; 
        private iMsgServer2015 MsgObj = null;

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string path = request["path"] ?? "";
            path = HttpUtility.UrlDecode(path, System.Text.Encoding.UTF8);
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            // A non-empty path outside the ResourceFile folder is blanked, so LOADFILE is given an
            // empty path instead of the requested one. The folder is built from the application
            // base directory with its last ten characters removed.
            if (path != "" && !OfficeServer2015.IsUnderFolder(baseDir.Substring(0, baseDir.Length - 10) + "ResourceFile", path)) path = ""; //单位资料只在ResourceFile下

            MsgObj = new iMsgServer2015();

            try
            {
                MsgObj.setSendType("JSON");
                MsgObj.Load(request);

                mOption = MsgObj.GetMsgByName("OPTION");
                mUserName = MsgObj.GetMsgByName("USERNAME");
                if (mOption == "LOADFILE")
                {
                    MsgObj.MsgTextClear();
                    MsgObj.MsgFileLoad(path);
                    if (MsgObj.MsgFileLoad(path))
                    {

                    }
                }
                else if (mOption == "SAVEFILE")
                {
                    // SAVEFILE and SAVEPDF here only read RECORDID and FILENAME and clear the
                    // message text; this method writes nothing to disk for them.
                    mRecordID = MsgObj.GetMsgByName("RECORDID");
                    mFileName = MsgObj.GetMsgByName("FILENAME");
                    MsgObj.MsgTextClear();
                }
                else if (mOption == "SAVEPDF")
                {
                    mRecordID = MsgObj.GetMsgByName("RECORDID");
                    mFileName = MsgObj.GetMsgByName("FILENAME");
                    MsgObj.MsgTextClear();
                }
                MsgObj.Send(response);
            }
            catch (Exception err)
            {

            }
            return null;
        }

        /// <summary>
        /// Works the same as OfficeServer2015.GetFileBody: a read-only file's attributes are reset
        /// to Archive, then the full length is read in one call.
        /// </summary>
        private Byte[] GetFileBody(string strFullFileName)
        {
            Byte[] objFile = new byte[0];

            System.IO.FileInfo objFileInfo = new System.IO.FileInfo(strFullFileName);
            if (objFileInfo.Exists)
            {
                if ((objFileInfo.Attributes & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
                {
                    System.IO.File.SetAttributes(strFullFileName, System.IO.FileAttributes.Archive);
                }
            }

            objFile = new Byte[objFileInfo.Length];

            System.IO.FileStream fs = new System.IO.FileStream(strFullFileName, System.IO.FileMode.Open);
            fs.Read(objFile, 0, (int)objFileInfo.Length);

            fs.Close();

            return objFile;
        }

    }
}
