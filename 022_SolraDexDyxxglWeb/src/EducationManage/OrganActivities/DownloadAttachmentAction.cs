/*
 * Gathers the attachments of the selected organization-activity records into one zip for download.
 * selectedId is a run of 36-character ids. For each id the code reads the BJJD12 attachment list,
 * creates a folder for that activity inside a timestamped batch folder, and copies the files that
 * exist on disk into it. After all ids, the batch folder is zipped, and its relative path, or the
 * string "null" when no usable attachment entry was seen, is put into AttachmentZip. An empty
 * selection leaves AttachmentZip unset, and any exception is logged while the request still
 * forwards to success.
 */
using System.Web;
using SolraDex.DataMove.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.IO;
using log4net;
using NVelocity.Context;
using System.Data;
using SolraDex.Dyxxgl.Data;

namespace SolraDex.Dyxxgl.Web.EducationManage.OrganActivities
{
    //附件打包Action
    public class DownloadAttachmentAction : SolraDex.ezWeb.Controller.Action
    {
        ILog logger = LogManager.GetLogger(typeof(DownloadAttachmentAction));
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            //获取程序路径
            string strAppPath = SolraDex.ezWeb.Constant.AppPath;
            //获取页面传过来的需要导出附件的组织活动id集合
            string selectedId = WebCommon.GetContextValue(form, request, "selectedId");
            //创建temp目录名称
            string tempPath = @"images\ueditor\net\upload\file\temp\";
            //获取temp目录名称
            string filePath = @strAppPath + tempPath;

            // The temp directory is created on first use. Every batch folder and zip lives under
            // it, relative to the application path.
            try
            {
                if (!Directory.Exists(filePath))
                {//如果不存在，就创建文件夹
                    Directory.CreateDirectory(filePath);
                }

                //组织生活附件导出，同一个批次文件夹名称统一
                if (selectedId != "")
                {
                    // A second-level timestamp names the batch folder shared by every activity in
                    // this request. The zip path sent to the page is built from the same name.
                    string dateName = System.DateTime.Now.ToString("yyyyMMddhhmmss");
                    string dateFilePath = filePath + dateName;
                    if (!Directory.Exists(dateFilePath))
                    {//如果不存在
                        Directory.CreateDirectory(dateFilePath);
                    }

                    //判断是否有附件
                    bool hasAttachment = false;
                    //遍历有效组织活动ID
                    for (int i = 0; i < selectedId.Length / 36; i++)
                    {
                        //获取组织生活ID
                        string a00 = selectedId.Substring(36 * i, 36);
                        //查询该组织生活的附件
                        DataTable dtOrgActivity = SolraDex.DataMove.Data.DataSource.ExecuteQuery(string.Format(@"SELECT BJJD1203 FROM dbo.BJJD12 WHERE RecordID = '{0}' ", a00.Replace("'", "''")));
                        // Ids with no BJJD12 row are skipped silently. selectedId is cut into
                        // whole 36-character pieces, so a trailing fragment shorter than 36
                        // characters is ignored.
                        if (dtOrgActivity != null && dtOrgActivity.Rows.Count > 0) 
                        {//查询成功
                            //命名该组织生活文件夹名称
                            string activityTime = (SolraDex.DataMove.Data.DataSource.ExecuteScalar(string.Format(@"
                            SELECT  D01.D0101 + '-' + REPLACE(REPLACE((BJ053_BJJD1204.DmAbr2 + ''), char(13), ''),CHAR(10),'') + '-' + CONVERT(VARCHAR(10),BJJD1201,120)
                            FROM    BJJD12
                                    LEFT OUTER JOIN BJ053 BJ053_BJJD1204 ON BJ053_BJJD1204.DmCod = BJJD1204
                                    LEFT JOIN D01 ON D01.d00 = BJJD12.d00
		                            WHERE RecordID = '{0}'", a00.Replace("'", "''"))) + "") + System.DateTime.Now.ToString("HHmmssfff");
                            //创建新的文件夹路径
                            string newActivityFilePath = dateFilePath + @"\" + activityTime;
                            //创建文件夹
                            if (!Directory.Exists(newActivityFilePath))
                            {//如果不存在
                                // The folder name joins organization name, activity-type
                                // abbreviation with CR and LF removed, and the activity date as
                                // yyyy-mm-dd, then appends HHmmssfff. Two activities with the same
                                // organization, type and date therefore still get separate
                                // folders. A null scalar result leaves only the time part.
                                Directory.CreateDirectory(newActivityFilePath);
                            }

                            //该组织生活附件路径
                            string filePaths = dtOrgActivity.Rows[0]["BJJD1203"] != null ? dtOrgActivity.Rows[0]["BJJD1203"].ToString() : "";

                            //将附件路径切割
                            string[] strs = filePaths.Split('|');

                            //遍历附件
                            for (int j = 0; j < strs.Length; j++)
                            {
                                // Entries of 41 characters or fewer are skipped. Otherwise the
                                // file name is everything after the first 41 characters, so a
                                // 50-character entry gives a 9-character name. hasAttachment
                                // becomes true even when the file is missing on disk.
                                if (strs[j].Length > 41)
                                {//文件名成功
                                    //标记存在有效附件
                                    hasAttachment = true;
                                    //相对路径
                                    string relativePath = strs[j] != null ? strs[j] : "";
                                    //获取附件名称
                                    string fileName = relativePath.Substring(41) != null ? relativePath.Substring(41) : "";
                                    //附件绝对路径
                                    string fileAllPath = strAppPath + relativePath;
                                    //存在附件
                                    if (File.Exists(fileAllPath))
                                    {
                                        //将文件拷贝到新的文件夹内
                                        File.Copy(fileAllPath, newActivityFilePath + "\\" + fileName, true);
                                    }
                                }
                            }
                        }

                    }

                    // The first array element is the folder to pack and the second is the zip path
                    // written beside it.
                    if (hasAttachment)
                    {//存在附件
                        //压缩文件夹
                        string[] filesNamePath = { dateFilePath, dateFilePath + ".zip" };
                        CompressData compressData = new CompressData();
                        compressData.ZipFileMain(filesNamePath);

                        //将存放附件的压缩包名称传送到页面，供页面下载
                        form.Ctx.Put("AttachmentZip", tempPath + dateName + ".zip");
                    }
                    else
                    {//没有附件
                        // The page receives the literal text "null", not a null value.
                        form.Ctx.Put("AttachmentZip", "null");
                    }
                }

            }
            catch (System.Exception e)
            {
                // Only the message is logged, and folders or files already created stay in the
                // temp directory.
                logger.Error(e.Message);
            }

            return mapping.FindForward("success");
        }
    }

}
