/*
 * Takes uploaded .zip, .xls and .xlsx files, saves each one under attachment\TEMP with a fresh
 * GUID name, imports its spreadsheets and files matching photos, then builds the import-log tree
 * for the page. A zip is unpacked into a folder named after the same GUID, and spreadsheets and
 * images are gathered from that folder and two levels of subfolders. Each spreadsheet goes through
 * ImportHelper.ImportExcelFile, and the returned texts are joined into one message. An image named
 * X-Y.ext is matched to A01 on A0101 = X and A0184 = Y. The log query after the loop returns
 * per-day counts when no logtime is posted, and that day's entries when it is.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

namespace SolraDex.GBXXGL.Web.Controller
{
    public class ExcelImportCS : SolraDex.ezWeb.Controller.Action
    {
        public override SolraDex.ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            //全局变量
            string nodeId = HttpContext.Current.Session["NODE_ID"] + "";
            // This is the site root without a trailing backslash, because every relative path
            // joined to it starts with one.
            string serverPath = HttpContext.Current.Server.MapPath("~").TrimEnd('\\');
            string batch = "TEMP";
            string com = "";
            string strXlsAD = "";
            string fileEx = "";
            string filePath = "";
            string strMsg = "";
            List<string> xlsFilePaths = new List<string>();
            List<string> jpgAndpngFilePaths = new List<string>();
            string[] filePathPara = new string[2];

            //构造存放文件的路径
            string path = string.Format("\\attachment\\{0}", batch);
            // Physical folder for all uploads; it is created on first use just below.
            string destpath = string.Format(@"{0}\attachment\{1}", serverPath, batch);
            //如果目录不存在则创建目录
            if (!Directory.Exists(destpath))
            {
                Directory.CreateDirectory(destpath);
            }

            //组合Excel并zip文件
            HttpFileCollection files = request.Files;
            HttpPostedFile file = null;
            for (int i = 0; i < files.Count; i++)
            {
                file = files[i];
                if (file.FileName != "")
                {
                    //上传文件的扩展名，服务器物理路径
                    fileEx = Path.GetExtension(file.FileName);
                    string fileExLower = fileEx.ToLower();
                    // Uploads with any other extension are ignored and produce no message.
                    if (!(fileExLower.Equals(".zip") || fileExLower.Equals(".xls") || fileExLower.Equals(".xlsx")))
                    {
                        continue;
                    }
                    // The lists belong to one upload, so clearing them stops files found in an
                    // earlier zip from being imported again with this upload.
                    xlsFilePaths.Clear();
                    jpgAndpngFilePaths.Clear();
                    string uid = Guid.NewGuid().ToString();
                    // The GUID file name keeps two uploads with the same original name from
                    // overwriting each other.
                    filePath = string.Format("\\{0}\\{1}{2}", path, uid, fileEx);
                    string physicalPath = serverPath + filePath;
                    file.SaveAs(physicalPath);

                    filePathPara[0] = physicalPath;
                    // The second element is the folder the zip is unpacked into, named after the
                    // same GUID, so each zip gets its own folder; UnZip receives both paths in one
                    // array.
                    filePathPara[1] = serverPath + string.Format("\\{0}\\{1}\\", path, uid);

                    if (fileEx.ToLower().Equals(".zip"))
                    {
                        try
                        {
                            SolraDex.GBXXGL.Data.DataMoveObbevik.CompressData data = new Data.DataMoveObbevik.CompressData();
                            data.UnZip(filePathPara);
                            DirectoryInfo dirs = new DirectoryInfo(filePathPara[1]);
                            //遍历XLS文件
                            foreach (FileInfo fi in dirs.GetFiles())
                            {
                                if (fi.Extension.ToLower().Equals(".xls") || fi.Extension.ToLower().Equals(".xlsx"))
                                {
                                    xlsFilePaths.Add(fi.FullName);
                                }
                                if (fi.Extension.ToLower().Equals(".jpg") || fi.Extension.ToLower().Equals(".jpeg") || fi.Extension.ToLower().Equals(".png"))
                                {
                                    jpgAndpngFilePaths.Add(fi.FullName);
                                }
                            }
                            //遍历子文件夹中的excel文件
                            foreach (DirectoryInfo firstDir in dirs.GetDirectories())
                            {
                                foreach (FileInfo fi in firstDir.GetFiles())
                                {
                                    if (fi.Extension.ToLower().Equals(".xls") || fi.Extension.ToLower().Equals(".xlsx"))
                                    {
                                        xlsFilePaths.Add(fi.FullName);
                                    }
                                    if (fi.Extension.ToLower().Equals(".jpg") || fi.Extension.ToLower().Equals(".jpeg") || fi.Extension.ToLower().Equals(".png"))
                                    {
                                        jpgAndpngFilePaths.Add(fi.FullName);
                                    }                                    
                                }

                                foreach (DirectoryInfo seconDir in firstDir.GetDirectories())
                                {
                                    foreach (FileInfo fi in seconDir.GetFiles())
                                    {
                                        if (fi.Extension.ToLower().Equals(".xls") || fi.Extension.ToLower().Equals(".xlsx"))
                                        {
                                            xlsFilePaths.Add(fi.FullName);
                                        }
                                        if (fi.Extension.ToLower().Equals(".jpg") || fi.Extension.ToLower().Equals(".jpeg") || fi.Extension.ToLower().Equals(".png"))
                                        {
                                            jpgAndpngFilePaths.Add(fi.FullName);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                    }

                    bool isSuccess = true;
                    // No spreadsheet is collected for a direct .xls or .xlsx upload, so in that
                    // case the saved upload itself is imported.
                    if (xlsFilePaths.Count > 0)
                    {
                        foreach (string path_t in xlsFilePaths)
                        {
                            // Results from every file and every upload are appended to one string,
                            // which becomes the page's message.
                            strXlsAD += SolraDex.GBXXGL.Data.DataImportTool.ImportHelper.ImportExcelFile(path_t);
                        }
                    }
                    else
                    {
                        strXlsAD += SolraDex.GBXXGL.Data.DataImportTool.ImportHelper.ImportExcelFile(physicalPath);
                    }

                    string photoPath = string.Format(@"{0}\照片\", serverPath);
                    DataTable dt = new DataTable();
                    if (jpgAndpngFilePaths.Count > 0)
                    {
                        foreach (string path_t in jpgAndpngFilePaths)
                        {
                            string[] jpgPic = path_t.Split('\\');
                            // Only the file name is split. For example "...\A-B.jpg" gives "A" and
                            // "B.jpg", and a name without a hyphen is skipped.
                            string[] pic = jpgPic[jpgPic.Length - 1].Split('-');
                            if (pic.Length < 2)
                            {
                                continue;
                            }
                            string guimin = pic[0];
                            // Only the text before the first dot is kept, so "B.x.jpg" gives id
                            // "B", and any third hyphen-separated part is ignored.
                            string[] jp = pic[1].Split('.');
                            string id = jp[0];
                            string sqlstr = string.Format(@"SELECT A00 FROM A01 WHERE A0101 = '{0}' AND A0184 = '{1}';", SqlEscape(guimin), SqlEscape(id));
                            dt = DataSource.ExecuteQuery(sqlstr);
                            if (dt.Rows.Count > 0)
                            {
                                // Only the first matching A01 row is used. The photo is stored as
                                // {A00}.jpg in the photo folder whatever its original format,
                                // replacing any earlier file of that name.
                                string picName = "{" + dt.Rows[0][0].ToString() + "}.jpg";
                                string photofile = photoPath + picName;
                                File.Copy(path_t, photofile, true);
                                string picstr = string.Format(@"UPDATE A01 SET A0106 = '{0}' WHERE A00 = '{1}';", SqlEscape(picName), SqlEscape(dt.Rows[0][0].ToString()));
                                DataSource.ExecuteNonQuery(picstr);
                            }
                        }
                    }
                }
            }

            #region 查询新增记录

            // A00 is a static member of ImportHelper and is read only after all imports, so it
            // holds whatever the helper left after the last ImportExcelFile call.
            string A00 = SolraDex.GBXXGL.Data.DataImportTool.ImportHelper.A00.ToString();
            string nowUser = HttpContext.Current.Session["USER_ID"].ToString();

            string logtime = WebCommon.GetContextValue(form, request, "logtime");
            string optype = WebCommon.GetContextValue(form, request, "optype");
            if (string.IsNullOrEmpty(optype))
                optype = "excelImport";
            // The subquery selects every user in the current user's group, so the tree includes
            // imports done by the whole group.
            string userIds = "select USER_ID from BAP_USER where GroupID in (select GroupID from BAP_USER where User_ID = '{0}')";

            string sql = string.Empty;
            // Without logtime the query returns one row per log day, with a count and a generated
            // ID, marked as having children. With logtime it returns one row per log entry on that
            // day, each marked as having none.
            if (string.IsNullOrEmpty(logtime))
            {
                sql = "SELECT DATE_FORMAT(LOG_DATE,'%Y-%m-%d') AS info,'1' AS HasChildren,UUID() AS ID, 'time' AS datatype ,COUNT(DATE_FORMAT(LOG_DATE,'%Y-%m-%d')) AS childCount FROM BAP_OP_LOG l INNER JOIN A01 a ON l.OP_PK_VALUE = a.A00 WHERE OP_NAME = '{0}' AND OP_USER_ID in ({1}) AND NODEID = '{2}' GROUP BY date(LOG_DATE) ORDER BY date(LOG_DATE) DESC ";
                sql = string.Format(sql, SqlEscape(optype), string.Format(userIds, nowUser), nodeId);
            }
            else
            {
                // Info joins A0101, the GB22611 caption for A0104, and A0107 formatted as
                // year.month. The LEFT JOIN keeps people whose code has no caption.
                sql = "SELECT OP_PK_VALUE AS ID, CONCAT(A0101 ,',',GB22611.DmCpt ,',',DATE_FORMAT(A0107,'%Y.%m')) as Info,'0' AS HasChildren,'data' AS datatype ,DATE_FORMAT(LOG_DATE,'%Y-%m-%d') AS logdate ,a0101 FROM BAP_OP_LOG inner JOIN A01 ON OP_PK_VALUE = A00 LEFT JOIN GB22611 ON Dmcod = A0104 WHERE OP_NAME = '{0}' AND DATE_FORMAT(LOG_DATE,'%Y-%m-%d') = '{3}' AND OP_USER_ID in ({1})  AND NODEID = '{2}' ORDER BY LOG_DATE DESC ";
                sql = string.Format(sql, SqlEscape(optype), string.Format(userIds, nowUser), nodeId, SqlEscape(logtime));

            }
            IList nodemoreList = new ArrayList();
            // Each result row is copied into an ArrayList of DataRow that the view reads as
            // "nodes".
            DataTable dtable = DataSource.ExecuteQuery(sql);

            for (int i = 0; i < dtable.Rows.Count; i++)
            {
                nodemoreList.Add(dtable.Rows[i]);
            }

            #endregion

            form.Ctx.Put("message", strXlsAD);
            form.Ctx.Put("nodes", nodemoreList);
            form.Ctx.Put("isshow", "false");
            form.Ctx.Put("dataSource", new DataSource());
            form.Ctx.Put("A00", A00);

            return mapping.FindForward("success");
        }

        /// <summary>
        /// 转义SQL字符串中的特殊字符
        /// </summary>
        private static string SqlEscape(string value)
        {
            return (value ?? "").Replace("\\", "\\\\").Replace("'", "''");
        }
    }
}
