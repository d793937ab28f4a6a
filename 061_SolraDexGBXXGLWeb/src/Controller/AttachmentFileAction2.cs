/*
 * Handles uploading, deleting and re-annotating a person's attachment files, then lists all of
 * that person's files for the page. Execute reads the request values and fills in defaults. It
 * resolves the catalogue name from s_attachment_catalog, runs Save, Delete or Update according to
 * Type, and always reloads the file list into the "files" context entry. Save writes each accepted
 * file under a per-request folder and queues its database inserts into one batched call. Delete
 * removes the stored file, its folder if that folder is now empty, and the database rows.
 * GetMaxPoder supplies the next display order for new files.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Security;
using System.Data;
using SolraDex.DBLog.Web;
using SolraDex.ezWeb.Log;
using System.IO;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// 添加，删除记录Action。
    /// </summary>
    public class AttachmentFileAction2 : Action
    {

        /// <summary>
        /// 执行添加，删除记录Action。
        /// </summary>
        /// <param name="actionMapping">与此Form相关联的ActionMapping</param>
        /// <param name="actionForm">提交此请求的Action</param>
        /// <param name="request">Http请求</param>
        /// <param name="response">返回结果</param>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Only Save reads this collection; Delete and Update work purely from the FID, XID and
            // remark values.
            HttpFileCollection files = request.Files;
            // Null results become empty strings, so every later default check compares against ""
            // only.
            string strA00 = WebCommon.GetContextValue(form, request, "a00") ?? "";
            string strXID = WebCommon.GetContextValue(form, request, "xid") ?? "";
            string strFID = WebCommon.GetContextValue(form, request, "fid") ?? "";
            string strCatalogID = WebCommon.GetContextValue(form, request, "CatalogID") ?? "";
            string strType = WebCommon.GetContextValue(form, request, "Type") ?? "";
            string strBeizhu = WebCommon.GetContextValue(form, request, "beizhu") ?? "";            
            string strNodeID = UserRight.GetNodeId();//机构ID
            string strCreator = UserRight.GetUserId();//创建人
            // An empty CatalogID falls back to a fixed catalogue GUID. Either way the ID is
            // lower-cased, so Save and its inserts get the lower-case form, while the catalogue
            // lookup below upper-cases it again.
            strCatalogID = strCatalogID == "" ? "D294DAD6-69C5-477A-861A-F4264D48576F".ToLower() : strCatalogID.ToLower();
            // A missing A00 is replaced by a fixed GUID-shaped string, so the Save model and the
            // listing query below always receive a value.
            strA00 = strA00 == "" ? "00000000-0000-0000-0000-000000000000" : strA00;
            //附件目录分类 根据唯一标识切割获取目录名称
            Dictionary<string, string> dic_Catalog = GetDic_Catalog();
            // The lookup key is the upper-cased ID. An ID not in s_attachment_catalog gets the
            // name "自定义", which Save then uses as a folder name on disk.
            string strCatalogName = dic_Catalog.Keys.Contains(strCatalogID.ToUpper()) ? dic_Catalog[strCatalogID.ToUpper()] : "自定义";
            // When no XID is passed, a new GUID is generated, so Delete in that case receives an
            // XID that no existing row has.
            strXID = strXID == "" ? Guid.NewGuid().ToString() : strXID;
            // Any other Type value, including an empty one, changes nothing and only reloads the
            // list below.
            switch (strType)
            {
                case "Save":
                    Save(files, strCatalogID, strCatalogName, strA00, strXID, strBeizhu,form);
                    break;
                case "Delete":
                    Delete(strFID, strXID);
                    break;
                case "Update":
                    Update(strFID, strBeizhu);
                    break;
            }
            // the person's files, through the records of the catalogue sets they hang on (A47, A15, A38b: RecordID is the XID)
            form.Ctx.Put("files", DataSource.ExecuteQueryDs("SELECT f.FID, x.XID, f.FileName, f.beizhu, f.ContentLength, f.CreateDate, f.CID"
                + " FROM s_attachment_file f JOIN S_Attachment_File_XID x ON x.FID = f.FID"
                + " WHERE x.XID IN (SELECT RecordID FROM A47 WHERE A00 = @a00 UNION SELECT RecordID FROM A15 WHERE A00 = @a00"
                + " UNION SELECT RecordID FROM A38b WHERE A00 = @a00) ORDER BY f.CID, f.Porder",
                new MySql.Data.MySqlClient.MySqlParameter[] { new MySql.Data.MySqlClient.MySqlParameter("@a00", strA00) }).Tables[0]);

            // Every Type ends at the same "success" forward; the outcome of Save reaches the page
            // only through the "msg" context entry.
            return mapping.FindForward("success");
        }

        #region 附件目录分类

        /// <summary>
        /// Builds a CID-to-CATALOGNAME map, taking column 0 as the key and column 1 as the value.
        /// Execute then looks it up by the upper-cased catalogue ID.
        /// </summary>
        private Dictionary<string, string> GetDic_Catalog()
        {
            Dictionary<string, string> dic_Catalog = new Dictionary<string, string>();
            string sql = " select CID,CATALOGNAME FROM s_attachment_catalog ";
            DataTable dt = DataSource.ExecuteQuery(sql);
            dic_Catalog = SolraDex.GBXXGL.Data.CommonHelper.DataTableHelper.ConvertDataTableToDictionary(dt, 0, 1);
            return dic_Catalog;
        }

        #endregion

        /// <summary>
        /// 转义SQL字符串中的特殊字符
        /// </summary>
        /// <param name="value">原始值</param>
        /// <returns></returns>
        private static string EscapeSql(string value)
        {
            // Doubles backslashes and single quotes so the value can sit inside a quoted MySQL
            // string literal; for example O'Neil\a becomes O''Neil\\a. Null input becomes an empty
            // string.
            return (value ?? "").Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="strFID"></param>
        /// <param name="strBeizhu"></param>
        private void Update(string strFID, string strBeizhu)
        {
            // string.Format fills {0} with the escaped FID and {1} with the escaped remark. An FID
            // that matches no row updates nothing and raises no error.
            string strSql = "UPDATE s_attachment_file SET beizhu='{1}' WHERE FID='{0}';";
            strSql = string.Format(strSql, EscapeSql(strFID), EscapeSql(strBeizhu));
            DataSource.ExecuteNonQuery(strSql);
            
        }

        /// <summary>
        /// 保存附件
        /// </summary>
        /// <param name="files">文件集合</param>
        /// <param name="strCatalogID">类别ID</param>
        /// <param name="strCatalogName">类别名称</param>
        /// <param name="strA00">A00</param>
        /// <param name="strXID">XID</param>
        /// <param name="strBeizhu">备注</param>
        private void Save(HttpFileCollection files, string strCatalogID, string strCatalogName, string strA00, string strXID, string strBeizhu, ActionForm form)
        {
            // Missing settings become empty strings. An empty size disables the size check, while
            // the type setting is matched with a plain Contains below.
            string strAttPath = ConfigurationManager.AppSettings["RMBAttachmentFilePath"] ?? "";//配置附件上传目录
            string strAttSize = ConfigurationManager.AppSettings["RMBAttachmentFileSize"] ?? "";//配置附件大小
            string strAttType = ConfigurationManager.AppSettings["RMBAttachmentFileType"] ?? "";//配置附件类型
            string strAppPath = HttpContext.Current.Request.PhysicalApplicationPath;
            string strFilePath = "";
            int intContentLength = 0;
            string strFileName = "";
            string strNoneName = "";
            string strContentType = "";
            string strRelativePath = "";
            string strExistsPath = "";
            string strSaveFilePath = "";
            // One Ticks value is shared by the whole request, so every file in this upload lands
            // in the same folder and gets the same name suffix.
            string strTicks = DateTime.Now.Ticks.ToString();
            string strFID = "";
            string strNodeID = UserRight.GetNodeId();//机构ID
            string strCreator = UserRight.GetUserId();//创建人
            string strSql = "";//SQL结果

            SolraDex.GBXXGL.Data.ModelAttachmentFileSave sqlExcuteModel = default(SolraDex.GBXXGL.Data.ModelAttachmentFileSave);
            // Parameters from every accepted file are collected here so that one ExecuteQueryDs
            // call after the loop can run all inserts together.
            List<MySql.Data.MySqlClient.MySqlParameter> parms = new List<MySql.Data.MySqlClient.MySqlParameter>();//SQL参数

            //附件存储目录
            strRelativePath = "Resource\\" + strAttPath.Trim('\\') + "\\" + strCatalogName + "\\" + strTicks + "\\";
            strSaveFilePath = strAppPath + strRelativePath;
            if (string.IsNullOrEmpty(strAttPath.Trim().Trim('\\')))
            {
                strAttPath = "attachment";
            }
            // With no uploaded files, nothing is written and no message is set.
            if (files.Count > 0)
            {
                // Any exception, whether from one file or from the batched SQL, drops the whole
                // ticks folder, including files already saved in this request. No rows exist yet
                // at that point, because the SQL runs only after the loop.
                try
                {
                    for (int i = 0; i < files.Count; i++)
                    {
                        // Each file gets its own FID.
                        strFID = System.Guid.NewGuid().ToString();
                        HttpPostedFile file = files[i];
                        strFilePath = file.FileName.Replace("\\", "\\\\");
                        intContentLength = file.ContentLength;
                        // Turning '/' into '\' lets Path.GetFileName strip client folders sent
                        // with either separator; for example, C:/docs/a.pdf gives a.pdf.
                        strFileName = Path.GetFileName(file.FileName.Replace('/', '\\'));
                        // The name is split at the last dot: report.v2.pdf gives report.v2 and
                        // pdf. A name with no dot makes LastIndexOf return -1, so Substring throws
                        // and the catch block handles the request.
                        strNoneName = strFileName.Substring(0, strFileName.LastIndexOf("."));
                        strContentType = strFileName.Substring(strFileName.LastIndexOf(".") + 1);
                        // The stored name carries the ticks suffix, for example
                        // report.v2_<ticks>.pdf.
                        strFileName = strNoneName + "_" + strTicks + "." + strContentType;

                        // The size setting is in megabytes: "10" allows up to 10 * 1024 * 1024 =
                        // 10485760 bytes. A rejected file only sets msg and the loop moves on to
                        // the next file.
                        if (!string.IsNullOrEmpty(strAttSize) && intContentLength > int.Parse(strAttSize) * 1024 * 1024)
                        {
                            form.Ctx.Put("msg", "上传附件大小不能超过" + strAttSize.ToString() + "MB。");
                        }
                        else if (!strAttType.Contains(strContentType.ToLower()))
                        {
                            form.Ctx.Put("msg", "上传附件类型只限" + strAttType + "。");
                        }
                        else
                        {
                            //relativePath拼接
                            strRelativePath = "\\\\" + strAttPath.Trim('\\') + "\\\\" + strCatalogName + "\\\\" + strTicks + "\\\\" + strFileName;
                            //exists检测路径
                            strExistsPath = strSaveFilePath + strFileName;
                            // The folder is created on the first accepted file, so an upload where
                            // every file is rejected leaves no folder behind.
                            if (!Directory.Exists(strSaveFilePath))
                            {
                                Directory.CreateDirectory(strSaveFilePath);
                            }

                            // The file is written to disk before its rows are queued, so any later
                            // failure relies on the catch block to remove it.
                            file.SaveAs(strExistsPath);


                            sqlExcuteModel = new SolraDex.GBXXGL.Data.ModelAttachmentFileSave()
                            {
                                A00 = strA00,//A00(若没有则传全0）
                                FID = strFID,//File唯一标识
                                Creator = strCreator,//创建人
                                UpdateDate = null,//修改时间
                                Comment = strFileName,//备注
                                Porder = (GetMaxPoder(strCatalogID, strA00) + i + 1).ToString(),//顺序（文件在所属节点下的排序）
                                FilePath = "",//文件路径
                                ContentLength = intContentLength.ToString(),//文件大小
                                ContentType = strContentType,//文件类型
                                RelativePath = strRelativePath,//相对路径
                                NodeID = strNodeID,//机构ID
                                FType = "0",//文件类型（已经废弃，默认为0用于备用）
                                FileName = strFileName,//文件名称
                                CID = strCatalogID,//类别ID
                                XID = System.Guid.NewGuid().ToString(),//XID
                                CreateDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),//创建时间
                                Beizhu = strNoneName//备注
                            };

                            // SQL text from all accepted files is concatenated.
                            // GetSqlString_InsertX also receives the catalogue ID and the loop
                            // index.
                            strSql += sqlExcuteModel.GetSqlString_Insert();
                            strSql += sqlExcuteModel.GetSqlString_InsertX(strCatalogID, i);
                            parms.AddRange(sqlExcuteModel.Parameters);
                        }
                    }
                    // One database call runs every queued insert along with its collected
                    // parameters.
                    DataSource.ExecuteQueryDs(strSql, parms.ToArray());
                    form.Ctx.Put("msg", "上传成功！");

                }
                catch (Exception ex)
                {
                    // Only the disk side is undone here; "上传失败！" replaces any earlier per-file
                    // message.
                    DropDirectory(strSaveFilePath);
                    form.Ctx.Put("msg", "上传失败！");
                }                
            }
        }

        /// <summary>
        /// 获取人员及A47信息
        /// </summary>
        /// <param name="a00">对应人员A00</param>
        /// <returns></returns>
        private DataTable GetData(string a00)
        {
            DataTable dt = new DataTable();
            string strSql = "   select *  from A01  left join A47 ON A47.A00 = A01.A00 where A01.A00 = '" + EscapeSql(a00) + "' ";
            dt = DataSource.ExecuteQuery(strSql);
            return dt;
        }

        /// <summary>
        /// 删除附件
        /// </summary>
        /// <param name="strFID"></param>
        /// <param name="strXID"></param>
        private void Delete(string strFID, string strXID)
        {
            #region 根据FID获取文件并且删除

            string strAppPath = HttpContext.Current.Request.PhysicalApplicationPath;
            string relativePath = "";
            string strSavefile = "";
            string strDelPath = "";
            string strRealDelPath = "";

            // Looks up the stored relative path of the file by its FID.
            string sqlSelectFile = " select fid,relativepath from s_attachment_file where fid = '{0}' ";
            sqlSelectFile = string.Format(sqlSelectFile, EscapeSql(strFID));
            DataTable dtFile = DataSource.ExecuteQuery(sqlSelectFile);

            // When the FID has no row, the path stays empty and no stored file matches the rebuilt
            // path; the database delete below still runs.
            if (dtFile.Rows.Count > 0)
            {
                relativePath = dtFile.Rows[0]["relativepath"].ToString();
            }
            // Leading backslashes are trimmed so the stored path joins cleanly after Resource\,
            // giving the physical location that Save wrote to.
            strSavefile = strAppPath + "Resource\\" + relativePath.TrimStart('\\');

            if (File.Exists(strSavefile))
            {
                File.Delete(strSavefile);
            }

            // Taking the text before the last backslash gives the per-upload ticks folder that
            // held the file.
            strDelPath = strSavefile.Substring(0, strSavefile.LastIndexOf("\\"));//删除的路径
            if (Directory.Exists(strDelPath))
            {
                // The folder is removed only when it is empty, so other files from the same upload
                // stay in place.
                int intFileNumber = Directory.GetFileSystemEntries(strDelPath).Length;
                if (intFileNumber > 0)
                {
                }
                else
                {
                    Directory.Delete(strDelPath);
                }
            }
            #endregion

            // Only FID and XID are set, and GetSqlString_Delete builds its statement and
            // parameters from these two values.
            SolraDex.GBXXGL.Data.ModelAttachmentFileSave sqlExcuteModel = new SolraDex.GBXXGL.Data.ModelAttachmentFileSave()
            {
                FID = strFID,
                XID = strXID
            };
            string strSql = sqlExcuteModel.GetSqlString_Delete();
            DataSource.ExecuteQueryDs(strSql, sqlExcuteModel.Parameters.ToArray());
        }

        /// <summary>
        /// 递归删除文件
        /// </summary>
        /// <param name="tmpFile"></param>
        private static void DropDirectory(string tmpFile)
        {
            // Deletes the folder recursively, together with all its contents; a folder that does
            // not exist is ignored.
            if (Directory.Exists(tmpFile))
            {
                Directory.Delete(tmpFile, true);
            }
        }

        /// <summary>
        /// 根据目录获取对应表的最大顺序
        /// </summary>
        /// <param name="strCatalogID">目录ID</param>
        /// <param name="a00">对应人员A00</param>
        /// <returns></returns>
        private int GetMaxPoder(string strCatalogID,string a00)
        {
            int result=0;
            string strSql = "";
            string strPoder = "";
            // Each of the three known catalogue IDs chooses one table (A47, A15 or A38b). That
            // table's records for the person are joined to their files through
            // S_Attachment_File_XID, and ifnull turns "no files" into 0.
            switch (strCatalogID.ToUpper())
            {
                case "6DA5BE2C-F17F-46AB-A859-AC7C9809B8F9":
                    strSql = " select ifnull(MAX(S_Attachment_File.Porder),0) \r\n                                    from A47\r\n                                    inner join S_Attachment_File_XID on A47.RecordID = S_Attachment_File_XID.XID\r\n                                    inner\r\n                                    join S_Attachment_File on S_Attachment_File_XID.FID = S_Attachment_File.FID\r\n                                    where a00 = '" + EscapeSql(a00) + "'";
                    break;
                case "DB5FA93E-7501-48F9-8DFC-27B9F47F109C":
                    strSql = " select ifnull(MAX(S_Attachment_File.Porder),0) \r\n                                    from A15\r\n                                    inner join S_Attachment_File_XID on A15.RecordID = S_Attachment_File_XID.XID\r\n                                    inner\r\n                                    join S_Attachment_File on S_Attachment_File_XID.FID = S_Attachment_File.FID\r\n                                    where a00 = '" + EscapeSql(a00) + "'";
                    break;
                case "BAF64B99-AA8C-4149-A951-1A256110A1F6":
                    strSql = " select ifnull(MAX(S_Attachment_File.Porder),0) \r\n                                    from A38b\r\n                                    inner join S_Attachment_File_XID on A38b.RecordID = S_Attachment_File_XID.XID\r\n                                    inner\r\n                                    join S_Attachment_File on S_Attachment_File_XID.FID = S_Attachment_File.FID\r\n                                    where a00 = '" + EscapeSql(a00) + "'";
                    break;
            }
            DataTable dt = DataSource.ExecuteQuery(strSql);
            if (dt.Rows.Count > 0)
            {
                strPoder = dt.Rows[0][0].ToString();
            }
            // An empty first cell, or no rows at all, gives 0; otherwise the text is converted, so
            // "4" gives 4.
            result = strPoder == "" ? 0 : Convert.ToInt32(strPoder);
            return result;
        }
    }
}
