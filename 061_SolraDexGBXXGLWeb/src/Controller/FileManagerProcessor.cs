/*
 * Handles the file manager for unit and personal documents. Records are rows of DeptAndPersonFile,
 * and the tree is built from parent links in DeptAndPersonFile_Relation. Execute chooses one
 * operation from OperateType, matched without regard to case, calls the helper method for it and
 * puts result and errorMsg, or search or open data, into the form context. The forward name starts
 * as "success", becomes "search" or an open-type name for some operations, and is always replaced
 * by "nqgbzlsearch" when isnqgbzl is "true". The isnqgbzl field is set at the start of Execute and
 * read later by FileSearch, so FileSearch's filter depends on Execute having run first on the same
 * instance.
 */
using System;
using System.Linq;
using System.Text;
using SolraDex.ezWeb.Action;
using System.Web;
using System.Web.Security;
using SolraDex.GBXXGL.Web.Model;
using System.IO;
using SolraDex.GBXXGL.Web.gerenanddanweiziliao;
using System.Data;
using System.Data.SqlClient;
using SolraDex.DXA.Adapter.JalviRex;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// 优化文件管理
    /// </summary>
    public class FileManagerProcessor : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Holds the request's isnqgbzl flag for the current call. FileSearch reads it to add the
        /// attachment-type filter, and the end of Execute reads it to pick the forward.
        /// </summary>
        private string isnqgbzl = "";
        public FileManagerProcessor()
        { }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            isnqgbzl = request["isnqgbzl"] ?? "";
            string RecordID = request["RecordID"] ?? "";
            string FRecordID = request["FRecordID"] ?? "";
            string OperateType = request["OperateType"] ?? "";
            string folderName = request["wenjianjiaName"] ?? "";
            // orderDwid is used as the owning ID (FID) of the records, and as the root parent when
            // no parent is given.
            string b00 = request["orderDwid"] ?? "";
            //B00或A00
            string MoveToRID = request["MoveToRID"] ?? "";
            string IsFolder = request["IsFolder"] ?? "";
            string ViewType = request["ViewType"] ?? "";
            string ID = request["ID"] ?? "";
            string ParentFRecID = request["ParentFRecID"] ?? "";
            string DataType = request["DataType"] ?? "";

            string strnode = request["markid"] ?? "";
            string fj = request["Filetxt"] ?? "";

            // Only the powerset branch uses GroupID. It keeps the all-zero value unless markid is
            // "1", in which case the group of the current user and node is read from BAP_USER. A
            // missing row gives an empty string.
            string GroupID = "00000000-0000-0000-0000-000000000000";

            if (strnode == "1")
            {

                string userId = UserRight.GetUserId();
                string nodeId = UserRight.GetNodeId();
                string strGs = "select groupId from BAP_USER where user_ID = '" + SqlText(userId) + "' and nodeID = '" + SqlText(nodeId) + "'";
                GroupID = DataSource.ExecuteScalar(strGs) + "";
            }
            string error = "success";
            if (error == "")
            {
                error = "success";
            }

            bool flag = true;
            bool checkflag = true;
            string errorMsg = "";
            // Each branch compares upper-cased strings, so "NewFolder" and "NEWFOLDER" both match.
            // An unrecognised OperateType puts nothing into the context and forwards "success".
            if (OperateType.ToUpper() == "newfolder".ToUpper())
            {
                //新建文件夹
                checkflag = CheckFolder(folderName, b00, ParentFRecID, IsFolder, OperateType);
                // CheckFolder returning true means an item with the same case-sensitive name and
                // IsFolder value already exists under the parent, so nothing is created.
                if (checkflag == true)
                {
                    flag = false;
                    errorMsg = "“" + folderName + "”已经存在！";
                }
                else
                {
                    // A folder made from this screen always gets attachmentType "0".
                    checkflag = NewFolder(folderName, b00, ParentFRecID, DataType, "0");
                    if (checkflag == false)
                    {
                        flag = false;
                        errorMsg = "新建文件夹失败！";
                    }
                }
                form.Ctx.Put("result", flag);
                form.Ctx.Put("errorMsg", errorMsg);
            }
            else if (OperateType.ToUpper() == "rename".ToUpper())
            {
                //重命名
                checkflag = CheckFolder(folderName, b00, ParentFRecID, IsFolder, OperateType);
                // Renaming runs the same duplicate-name check against the siblings under
                // ParentFRecID before changing the name.
                if (checkflag == true)
                {
                    flag = false;
                    errorMsg = "“" + folderName + "”已经存在！";
                }
                else
                {
                    checkflag = reNameFile(folderName, FRecordID);
                    if (checkflag == false)
                    {
                        flag = false;
                        errorMsg = "重命名失败！";
                    }
                }
                form.Ctx.Put("result", flag);
                form.Ctx.Put("errorMsg", errorMsg);
            }
            else if (OperateType.ToUpper() == "delete".ToUpper())
            {
                //删除
                checkflag = CheckFolder(folderName, b00, FRecordID, IsFolder, OperateType);
                // For delete, FRecordID is passed in the parent position, so CheckFolder reports
                // whether any relation row has this record as its parent. Any child blocks the
                // delete.
                if (checkflag == true)
                {
                    flag = false;
                    errorMsg = "“" + folderName + "”存在下级目录,删除失败！";
                }
                else
                {
                    checkflag = DeleteFile(FRecordID);
                    if (checkflag == false)
                    {
                        flag = false;
                        errorMsg = "删除失败！";
                    }
                }
                form.Ctx.Put("result", flag);
                form.Ctx.Put("errorMsg", errorMsg);
            }
            else if (OperateType.ToUpper() == "movefolder".ToUpper())
            {
                //移动
                checkflag = MoveFile(FRecordID, MoveToRID);

                // MoveFile returns true whenever its update runs and throws if it fails, so this
                // message is shown only if that return value changes.
                if (checkflag == false)
                {
                    flag = false;
                    errorMsg = "移动失败！";
                }
                form.Ctx.Put("result", flag);
                form.Ctx.Put("errorMsg", errorMsg);
            }
            else if (OperateType.ToUpper() == "download".ToUpper())
            {
                //文件下载
                checkflag = Download(FRecordID);
                // When the record and the file both exist, Download writes the file and calls
                // Response.End, which in ASP.NET ends the request. The context writes below are
                // then skipped. A missing file still returns true.
                if (checkflag == false)
                {
                    flag = false;
                    errorMsg = "下载失败！";
                }
                form.Ctx.Put("result", flag);
                form.Ctx.Put("errorMsg", errorMsg);
            }
            else if (OperateType.ToUpper() == "powerset".ToUpper())
            {
                //权限设置
                checkflag = PowerSet(FRecordID, GroupID);

                // The group assigned is the one chosen at the top of Execute: the user's group
                // when markid is "1", otherwise the all-zero ID.
                if (checkflag == false)
                {
                    flag = false;
                    errorMsg = "修改权限失败！";
                }
                form.Ctx.Put("result", flag);
                form.Ctx.Put("errorMsg", errorMsg);
            }
            else if (OperateType.ToUpper() == "search".ToUpper())
            {
                //搜索
                string userId = UserRight.GetUserId();
                // The group is looked up here whatever markid is, so the search always filters by
                // the current user's group.
                string nodeId = UserRight.GetNodeId();
                string strGs = "select groupId from BAP_USER where user_ID = '" + SqlText(userId) + "' and nodeID = '" + SqlText(nodeId) + "'";
                string groupID = DataSource.ExecuteScalar(strGs) + "";
                error = "search";
                // GetUnitName returns "id,name". If no row matches it returns an empty string, and
                // the [1] index below then throws. A name that contains a comma is cut at that
                // comma.
                string UnitString = GetUnitName(b00, DataType);
                form.Ctx.Put("UnitID", UnitString.Split(',')[0]);
                form.Ctx.Put("UnitName", UnitString.Split(',')[1]);
                DataTable dt = FileSearch(fj, b00, groupID);

                if (dt.Rows.Count < 1)
                {
                    flag = false;
                    errorMsg = "搜索失败！";
                }

                // Reads the DanWeiZiLiaoString app setting. If the setting is missing, ToString on
                // null throws.
                string uploadGeShi = System.Web.Configuration.WebConfigurationManager.AppSettings["DanWeiZiLiaoString"].ToString();
                form.Ctx.Put("UploadGeShi", uploadGeShi);
                form.Ctx.Put("dataList", dt);
            }
            else if (OperateType.ToUpper() == "checkfile".ToUpper())
            {
                //验证文件是否存在
                checkflag = CheckFileExist(FRecordID);
                // CheckFileExist returns false both for an unknown record and for a path
                // FileManager.CheckFile rejects.
                if (checkflag == false)
                {
                    flag = false;
                    errorMsg = "未找到文件路径打开失败，请联系管理人员！";
                }
                form.Ctx.Put("result", flag);
                form.Ctx.Put("errorMsg", errorMsg);
            }
            else if (OperateType.ToUpper() == "OpenWord".ToUpper())
            {
                // Requires an existing record, because Rows[0] is read without a count check. The
                // forward is picked by substring: "xls" anywhere in NameExt gives openExcel (so
                // .xlsx counts), otherwise "doc" gives openWord, and everything else gives
                // openPDF.
                error = "";
                string strsel = "select FilePath,FName,NameExt from [DeptAndPersonFile] where [RecordID]='{0}'";
                strsel = string.Format(strsel, SqlText(FRecordID));
                DataTable dtsel = DataSource.ExecuteQuery(strsel);

                string filepath = dtsel.Rows[0][0].ToString();
                string fileName = dtsel.Rows[0][1].ToString();
                string endname = dtsel.Rows[0][2] + "";
                if (endname.ToLower().IndexOf("xls") > -1)
                {
                    error = "openExcel";
                }
                else if (endname.ToLower().IndexOf("doc") > -1)
                {
                    error = "openWord";
                }
                else
                {
                    error = "openPDF";
                }

                // Every backslash is doubled, so C:\a\b.doc is passed on as C:\\a\\b.doc.
                string filepath1 = filepath.Replace("\\", "\\\\");
                form.Ctx.Put("WenjianFilePath", filepath1);
                // Both guid and file receive the stored FName.
                form.Ctx.Put("guid", fileName);
                form.Ctx.Put("file", fileName);
            }

            // This override runs after every branch, so it also replaces the open-type and search
            // forwards.
            if (isnqgbzl == "true")
            {
                error = "nqgbzlsearch";
            }

            return mapping.FindForward(error);
        }


        /// <summary>
        /// 同一父节点下新建重名文件判断
        /// </summary>
        /// <param name="folderName"></param>
        /// <param name="b00"></param>
        /// <param name="ParentFRecID"></param>
        /// <param name="IsFolder"></param>
        /// <param name="OperateType"></param>
        /// <returns>bool</returns>
        public bool CheckFolder(string folderName, string b00, string ParentFRecID, string IsFolder, string OperateType)
        {
            // An empty parent means the item sits at the root, which is keyed by the owning ID
            // b00.
            if (ParentFRecID == "")
            {
                ParentFRecID = b00;
            }
            bool flag = false;
            // In delete mode only the parent matters: any relation row under it counts as a
            // blocking child, whatever its name or type.
            if (OperateType.ToUpper() == "delete".ToUpper())
            {
                string strsel = "select * from [DeptAndPersonFile_Relation] where [ParentFRecID]='{0}'";
                strsel = string.Format(strsel, SqlText(ParentFRecID));
                DataTable dtsel = DataSource.ExecuteQuery(strsel);
                if (dtsel.Rows.Count > 0)
                {
                    flag = true;
                }
            }
            else
            {
                // The Chinese_PRC_CS_AS collation makes the name comparison case- and
                // accent-sensitive, so "Report" and "report" count as different names.
                string strsel = "select * from DeptAndPersonFile dap inner join DeptAndPersonFile_Relation dapr on dap.RecordID=dapr.FRecID where [FID]='{0}' and ParentFRecID='{1}' and [FName] COLLATE Chinese_PRC_CS_AS ='{2}' and IsFolder='{3}'";
                strsel = string.Format(strsel, SqlText(b00), SqlText(ParentFRecID), SqlText(folderName), SqlText(IsFolder));
                DataTable dtsel = DataSource.ExecuteQuery(strsel);
                if (dtsel.Rows.Count > 0)
                {
                    flag = true;
                }
            }
            return flag;
        }
        /// <summary>
        /// 目录新建
        /// </summary>
        /// <param name="folderName"></param>
        /// <param name="b00"></param>
        /// <param name="ParentID"></param>
        /// <param name="DataType"></param>
        /// <param name="attachmentType">此属性上报时取得附件类型</param>
        /// <returns>bool</returns>
        public bool NewFolder(string folderName, string b00, string ParentID, string DataType, string attachmentType)
        {
            // Creates the folder on disk through FileManager first. Its return value becomes the
            // method's result, but the two inserts below run whatever it returned.
            bool flag = true;
            string UploadType = "";
            flag = FileManager.NewFolderPath(folderName, b00, DataType);
            string UploadUserID = HttpContext.Current.Session["User_ID"] + "";
            string UploadUserName = HttpContext.Current.Session["User_Name"] + "";
            // DataType "1" gives UploadType 1 and any other value gives 0. The value is written
            // unquoted into the numeric DataType column.
            if (DataType == "1")
            {
                UploadType = "1";
            }
            else
            {
                UploadType = "0";
            }

            DateTime dt = System.DateTime.Now;
            DateTime dt2 = System.DateTime.Now;
            string GroupID = "00000000-0000-0000-0000-000000000000";
            Guid RecordID = Guid.NewGuid();
            string FilePath = FileManager.ReturnNewFolderPath(folderName, b00, DataType);
            // New folders get IsFolder 1, an empty extension, the all-zero GroupID and
            // attachmentTimeStatus 1. DeleteFile later sets that status to 0 instead of removing
            // the row.
            string strInstertDAPF = "INSERT INTO DeptAndPersonFile([RecordID],[FID],[GroupID],[FName],[NameExt],[FilePath],UploadUserID,UploadUserName,IsFolder,UploadTime,UpdateTime,DataType,attachmentType,attachmentTimeStatus) VALUES('{0}','{1}','{2}','{3}','','{4}','{5}','{6}','1','{7}','{8}',{9},'{10}',1)";
            strInstertDAPF = string.Format(strInstertDAPF, RecordID, SqlText(b00), GroupID, SqlText(folderName), SqlText(FilePath), SqlText(UploadUserID), SqlText(UploadUserName), dt, dt2, UploadType, SqlText(attachmentType));
            DataSource.ExecuteNonQuery(strInstertDAPF);

            string FID = b00;
            // The format string has only two placeholders, so ParentFRecID receives ParentID and
            // the extra FID argument is not used. An empty ParentID is stored as an empty string.
            string strInstertDAPFR = "INSERT INTO DeptAndPersonFile_Relation([RecordID],[FRecID],ParentFRecID) VALUES(newid(),'{0}','{1}')";
            strInstertDAPFR = string.Format(strInstertDAPFR, RecordID, SqlText(ParentID), FID);
            DataSource.ExecuteNonQuery(strInstertDAPFR);

            return flag;
        }
        /// <summary>
        /// 重命名
        /// </summary>
        /// <param name="folderName"></param>
        /// <param name="FRecordID"></param>
        /// <returns></returns>
        public bool reNameFile(string folderName, string FRecordID)
        {
            // Only the FName column changes. FilePath and the name on disk stay as they were, and
            // the method returns true unless the update throws.
            bool flag = true;
            string strUpd = "update DeptAndPersonFile set FName='{0}' where RecordID='{1}' ;";
            strUpd = string.Format(strUpd, SqlText(folderName), SqlText(FRecordID));
            DataSource.ExecuteNonQuery(strUpd);
            return flag;
        }
        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="FRecordID"></param>
        /// <returns>bool</returns>
        public bool DeleteFile(string FRecordID)
        {
            // Requires an existing record, because Rows[0] is read without a count check. An empty
            // FilePath skips the disk step.
            bool flag = true;
            string strsel = "select FilePath from DeptAndPersonFile where RecordID='{0}' ;";
            strsel = string.Format(strsel, SqlText(FRecordID));
            DataTable dt = new DataTable();

            dt = DataSource.ExecuteQuery(strsel);
            string file = dt.Rows[0][0].ToString();

            if (file != "")
            {
                try
                {
                    // Only attributes exactly equal to Directory take the recursive branch. Any
                    // filesystem exception is ignored, so the record below is marked whether or
                    // not the disk delete worked.
                    System.IO.FileAttributes attr = System.IO.File.GetAttributes(file);
                    if (attr == System.IO.FileAttributes.Directory)
                    {
                        System.IO.Directory.Delete(file, true);
                    }
                    else
                    {
                        System.IO.File.Delete(file);
                    }
                }
                catch (Exception)
                { }
            }
            // The row is kept and only flagged with attachmentTimeStatus 0. Its relation row stays
            // in place.
            string strUpd = "update DeptAndPersonFile set attachmentTimeStatus=0 where RecordID='{0}';";
            strUpd = string.Format(strUpd, SqlText(FRecordID));
            DataSource.ExecuteNonQuery(strUpd);
            return flag;
        }
        /// <summary>
        /// 移动文件
        /// </summary>
        /// <param name="FRecordID"></param>
        /// <param name="MoveToRID"></param>
        /// <returns></returns>
        public bool MoveFile(string FRecordID, string MoveToRID)
        {
            // Moving only re-points the parent link. No name check is made, and FilePath and the
            // files on disk do not change.
            string strUpdRel = "update DeptAndPersonFile_Relation set ParentFRecID='{0}' where FRecID='{1}' ;";
            strUpdRel = string.Format(strUpdRel, SqlText(MoveToRID), SqlText(FRecordID));
            DataSource.ExecuteNonQuery(strUpdRel);
            return true;
        }
        /// <summary>
        /// 文件下载
        /// </summary>
        /// <param name="rID"></param>
        /// <returns></returns>
        public bool Download(string rID)
        {

            // Returns false only when no record exists. A record whose file is missing returns
            // true without writing anything.
            string strsel = "select FilePath from DeptAndPersonFile where RecordID='{0}'";
            strsel = string.Format(strsel, SqlText(rID));
            DataTable dt = new DataTable();

            dt = DataSource.ExecuteQuery(strsel);
            if (dt.Rows.Count > 0)
            {
                string filename = dt.Rows[0][0].ToString();
                string filepath = filename;

                if ((File.Exists(filepath)))
                {
                    // The download name is the text after the last backslash, URL-encoded for the
                    // Content-Disposition header.
                    string strFileName = filepath.Substring(filepath.LastIndexOf("\\") + 1);
                    FileInfo info = new FileInfo(filepath);
                    // The buffered output is cleared first so only the file bytes are sent.
                    // Content-Length is taken from the file's size on disk.
                    HttpContext.Current.ApplicationInstance.Response.Clear();
                    HttpContext.Current.ApplicationInstance.Response.ClearContent();
                    HttpContext.Current.ApplicationInstance.Response.ClearHeaders();
                    HttpContext.Current.ApplicationInstance.Response.AddHeader("Content-Disposition", "attachment;filename=" + HttpUtility.UrlEncode(strFileName));
                    HttpContext.Current.ApplicationInstance.Response.AddHeader("Content-Length", info.Length.ToString());
                    HttpContext.Current.ApplicationInstance.Response.AddHeader("Content-Transfer-Encoding", "binary");
                    HttpContext.Current.ApplicationInstance.Response.ContentType = "application/octet-stream";
                    HttpContext.Current.ApplicationInstance.Response.ContentEncoding = System.Text.Encoding.GetEncoding("gb2312");
                    HttpContext.Current.ApplicationInstance.Response.WriteFile(info.FullName);
                    HttpContext.Current.ApplicationInstance.Response.Flush();
                    HttpContext.Current.ApplicationInstance.Response.End();
                }
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// 权限设置
        /// </summary>
        /// <param name="fileid"></param>
        /// <param name="GroupID"></param>
        /// <returns></returns>
        public bool PowerSet(string fileid, string GroupID)
        {
            // ExecuteScalar is used to run the update. Any exception from it is turned into a
            // false result.
            string strSql = "UPDATE DeptAndPersonFile SET GroupID='" + SqlText(GroupID) + "' WHERE RecordID='" + SqlText(fileid) + "'";

            try
            {
                DataSource.ExecuteScalar(strSql);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// 文件搜索
        /// </summary>
        /// <param name="filetxt"></param>
        /// <param name="b00"></param>
        /// <param name="groupID"></param>
        /// <returns></returns>
        public DataTable FileSearch(string filetxt, string b00, string groupID)
        {
            DataTable dt = new DataTable();
            string strworksql = "";
            // The attachment-type filter applies only to the folder half of the union. The file
            // half is never filtered by attachmentType.
            if (isnqgbzl == "true")
            {
                strworksql = " and attachmentType in (select dmcod from attachmentType) ";
            }
            // Folders (IsFolder=1) and files (IsFolder=0) under owner b00 match when their GroupID
            // is the caller's group or the all-zero ID. The search text is wrapped in %, so an
            // empty text matches every name, and % or _ in the text act as wildcards. UNION also
            // drops duplicate rows.
            string strSql = "select * from DeptAndPersonFile where (GroupID='" + SqlText(groupID) + "' OR  GroupID='00000000-0000-0000-0000-000000000000') and FID='" + SqlText(b00) + "' and IsFolder=1 and FName like '%" + SqlText(filetxt) + "%'"+strworksql;
            strSql += " union select * from DeptAndPersonFile where (GroupID='" + SqlText(groupID) + "' OR  GroupID='00000000-0000-0000-0000-000000000000') and FID='" + SqlText(b00) + "' and IsFolder=0 and FName like '%" + SqlText(filetxt) + "%'";

            // On a query error the method returns the fresh DataTable, which has no columns and no
            // rows.
            try
            {
                dt = DataSource.ExecuteQuery(strSql);
                return dt;
            }
            catch (Exception)
            {
                return dt;
            }
        }
        /// <summary>
        /// 取得单位名称
        /// </summary>
        /// <param name="b00"></param>
        /// <param name="DataType"></param>
        /// <returns></returns>
        public string GetUnitName(string b00, string DataType)
        {
            string result = "";
            string strSql = "";
            // DataType "1" reads the person table A01 (A00, A0101). Any other value reads the unit
            // table B01 (B00, B0108).
            if (DataType == "1")//个人
            {
                strSql = "SELECT A00,A0101 FROM A01 WHERE A00='" + SqlText(b00) + "'";
            }
            else
            {
                strSql = "select B00,B0108 from B01 where B00='" + SqlText(b00) + "'";//单位
            }
            DataTable dt = DataSource.ExecuteQuery(strSql);
            if (dt.Rows.Count > 0)
            {
                result = dt.Rows[0][0].ToString() + "," + dt.Rows[0][1].ToString();
            }
            return result;
        }
        /// <summary>
        /// 检验文件是否存在
        /// </summary>
        /// <param name="fileid"></param>
        /// <returns></returns>
        public bool CheckFileExist(string fileid)
        {
            // The query and the Rows[0] read are both inside the try, so an unknown record gives
            // false instead of an exception.
            string strsel = "select FilePath,FName from [DeptAndPersonFile] where [RecordID]='{0}'";
            strsel = string.Format(strsel, SqlText(fileid));
            try
            {
                DataTable dtsel = DataSource.ExecuteQuery(strsel);
                string filepath = dtsel.Rows[0][0].ToString();
                return FileManager.CheckFile(filepath);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Doubles single quotes before the value is placed inside a quoted SQL literal; null
        /// becomes empty.
        /// </summary>
        private static string SqlText(string value)
        {
            return (value ?? "").Replace("'", "''");
        }
    }
}
