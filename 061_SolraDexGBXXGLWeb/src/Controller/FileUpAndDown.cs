/*
 * Handles a single multipart file upload. It works out a storage folder under a ResourceFile
 * directory near the application, checks the total already recorded for the B00 code against a
 * configured size limit, then saves the file under a GUID-prefixed name and records it in the
 * database. Execute drives the flow: it calls CheckFolder and createFolder to prepare directories,
 * CheckSumSize to sum the FileSize values already stored, and uploadNewFile to insert the file row
 * and its parent relation row. SqlValue escapes values placed into those SQL strings, and results
 * reach the view through form.Ctx as Msg, isOK and strFileNames.
 */
using System;
using SolraDex.ezWeb.Action;
using System.Web;
using System.IO;
using System.Web.Configuration;
using System.Data;
namespace SolraDex.GBXXGL.Web.Controller
{
    public class FileUpAndDown : SolraDex.ezWeb.Controller.Action
    {
        private string isnqgbzl = "";
        public FileUpAndDown()
        {
        }

        /// <summary>
        /// Reads request values, turning null into empty strings, then prepares folders, checks the
        /// quota, and saves and records the file. The quota check runs before SaveAs, so a rejected
        /// file is neither written to disk nor inserted.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            isnqgbzl = request["isnqgbzl"] ?? "";
            string orderDwid = request["orderDwid"]??""; //上传时为文件夹的ID

            string B00 = request["B00"]??"";//文件夹的机构编码
            string QuanXian = request["QuanXian"]??""; 
            string PID = request["PID"]??"";
            string forward = "success";

            string javascriptStr = "";

            if ((forward == null) || forward.Equals(""))
            {
                forward = "success";
            }
            bool isUp = true;//判断是否上传成功
            string message = "";

            string dataType = request["datatype"]??"";

            #region 检查文件夹是否存在及创建工作
            string rootpath = System.AppDomain.CurrentDomain.BaseDirectory;
            // Drops the last 10 characters of the application base directory and appends
            // ResourceFile, so the storage root sits at that trimmed path rather than inside the
            // base directory.
            string deskpath = rootpath.Substring(0, rootpath.Length - 10) + "ResourceFile";//桌面目录
            if (!CheckFolder(deskpath))
            {
                createFolder(deskpath);
            }
            string uploadPath;
            //判断目录是否存在
            if (dataType == "1")
            {
                // A datatype of "1" selects PersonFile; any other value, including empty, selects
                // DeptFile.
                uploadPath = deskpath + "\\PersonFile";
                if (!CheckFolder(uploadPath))
                {
                    createFolder(uploadPath);
                }

            }
            else
            {
                uploadPath = deskpath + "\\DeptFile";
                if (!CheckFolder(uploadPath))
                {
                    createFolder(uploadPath);
                }
            }
            // Only the last segment of B00 is kept as the subfolder name, so "a\\b" becomes "b",
            // and ".." is cleared; an empty B00 leaves uploadPath2 as the type folder followed by
            // a trailing separator.
            string b00Folder = Path.GetFileName(B00.Replace("\\", "/"));
            if (b00Folder == "..") b00Folder = "";
            string uploadPath2 = uploadPath + "\\" + b00Folder;
            if (!CheckFolder(uploadPath2))
            {
                createFolder(uploadPath2);
            }
            #endregion
            #region 读取上传控件返回的值，获取文件大小，上传物理存储，然后在数据库中添加数据
            // Only the first posted file is handled; any further files in the request are ignored.
            HttpPostedFile multipartFile = request.Files[0];
            //获取文件大小
            int lengthBit = request.Files[0].ContentLength;
            //转化成KB
            double lengthKB = Convert.ToDouble(Convert.ToDouble(lengthBit) / Convert.ToDouble(1024));

            //本机构下总的文件大小
            //获取配置文件的单位资料总大小值
            string danweiZiLiaoString = WebConfigurationManager.AppSettings["DanWeiZiLiaoSumSize"].ToString();
            string GeRenZiLiaoString = WebConfigurationManager.AppSettings["GeRenZiLiaoSumSize"].ToString();

            //自己添加方法用于判断
            bool isOk = CheckSumSize(dataType, lengthKB, B00, danweiZiLiaoString, GeRenZiLiaoString);

            // When the quota check fails, saving and database work are skipped and only isUp is
            // set to false.
            if (isOk)
            {
                //获取文件ContentType
                string fileContentType = request.Files[0].ContentType;
                //获取文件名
                string deskStrFileName = Path.GetFileName(request.Files[0].FileName.Replace("\\", "/"));
                //上传文件，将文件流输出到
                string guid = Guid.NewGuid().ToString();
                //上传的文件存放的位置
                string strFileName = uploadPath2 + "\\" + guid + deskStrFileName;
                // The GUID prefix keeps names unique within the folder, so "plan.doc" is saved as
                // "<guid>plan.doc"; this full physical path is both stored in FilePath and
                // returned as strFileNames.
                request.Files[0].SaveAs(strFileName);

                javascriptStr = strFileName;

                //以下开始添加文件信息到fileTable
                //从文件名中进一步获得文件名和扩展名
                int separatorChar = deskStrFileName.LastIndexOf(".");
                // Splits on the last dot, so "report.v2.docx" gives name "report.v2" and nameExt
                // "docx".
                string name = deskStrFileName.Substring(0, separatorChar);
                string nameExt = deskStrFileName.Substring(deskStrFileName.LastIndexOf(".") + 1,
                        deskStrFileName.Length - deskStrFileName.LastIndexOf(".") - 1);

                string Gid = "";
                // When QuanXian is "1", the group ID is looked up from BAP_USER for the current
                // user and node; concatenating the result with "" turns a null result into an
                // empty string.
                if (QuanXian == "1")
                {
                    string userMemuUserId = UserRight.GetUserId();
                    string userMenuNodeId = UserRight.GetNodeId();

                    string sql = "select groupId from BAP_USER where user_ID = '" + userMemuUserId + "' and nodeID = '" + userMenuNodeId + "'";
                    Gid = DataSource.ExecuteScalar(sql)+"";

                }
                else
                {
                    Gid = "00000000-0000-0000-0000-000000000000";
                }
                //最后上传数据到数据库
                uploadNewFile(name, nameExt, B00, PID, strFileName, Gid, dataType, lengthKB);
            }
            else
            {
                //上传失败
                isUp = false;
            }

            #endregion
            // The message text depends only on dataType; the view reads isOK to know whether the
            // upload actually happened.
            if (dataType == "1")
            {
                message = "个人资料上传空间已满,上传失败！";
            }
            else
            {
                message = "单位资料上传空间已满,上传失败！";
            }
            form.Ctx.Put("Msg", message);

            form.Ctx.Put("isOK", isUp);
            form.Ctx.Put("strFileNames", javascriptStr);
            // forward is always "success" here, so the same mapping is used whether or not the
            // file was saved.
            return mapping.FindForward(forward);
        }

        #region 检查文件夹是否存在及创建工作
        /// <summary>
        /// 检查指定的上传文件存放文件夹是否存在
        /// </summary>
        /// <param name="folderPath">上传文件存放的物理目录</param>
        /// <returns>true：存在，false：不存在</returns>
        public static bool CheckFolder(string folderPath)
        {
            return Directory.Exists(folderPath);
        }
        /// <summary>
        /// 创建指定的文件夹
        /// </summary>
        /// <param name="folderPath">文件夹名</param>
        /// <returns>成功：返true；失败：返false</returns>
        public static bool createFolder(string folderPath)
        {
            // CreateDirectory also creates any missing parent folders, and the method returns true
            // in every case that does not throw.
            if (!Directory.Exists(folderPath))
            {

                Directory.CreateDirectory(folderPath);
            }
            return true;
        }
        #endregion
        /// <summary>
        /// 上传新文件
        /// 文件和文件夹使用同一个数据库
        /// </summary>
        ///<param name="folderName">返回文件夹名称，无扩张名</param>
        ///<param name="nameExt">返回文件的扩展名</param>
        ///<param name="b00">返回文件夹的ID，用于确定数据库中父ID</param>
        /// <param name="Path">文件存放的物理存储路径</param>
        /// <returns> true：添加到数据库成功，false：添加到数据库失败</returns>
        public bool uploadNewFile(string folderName, string nameExt, string b00, string ParentID, string Path, string Gid, string DataType, double lengthBit)
        {
            // Inserts the file row with IsFolder '0', FID set to b00 and FileSize set to the KB
            // value Execute passes as lengthBit. It then inserts a relation row tying the new
            // RecordID to its parent, and it returns true whenever neither insert throws.
            bool isSuccess = true;
            string userID = Convert.ToString(HttpContext.Current.Session["User_ID"]);
            string userName = Convert.ToString(HttpContext.Current.Session["User_Name"]);
            DateTime uploadTime = DateTime.Now;
            DateTime UpdateTime = DateTime.Now;
            Guid recordID = Guid.NewGuid();

            string sql = "INSERT INTO DeptAndPersonFile([RecordID],[FID],[FName],[NameExt],[FilePath],UploadUserID,UploadUserName,IsFolder,UploadTime,UpdateTime,GroupID,DataType,FileSize,attachmentTimeStatus) "+
                "VALUES('{0}','{1}','{2}','{3}','{4}','{5}','{6}','0','{7}','{8}','{9}','{10}','{11}',1)";
            string sqlAdd = string.Format(sql, recordID, SqlValue(b00), SqlValue(folderName), SqlValue(nameExt), SqlValue(Path), SqlValue(userID), SqlValue(userName), uploadTime, UpdateTime, SqlValue(Gid), SqlValue(DataType),lengthBit);
            DataSource.ExecuteNonQuery(sqlAdd);

            //添加到关系表
            if (string.IsNullOrEmpty(ParentID))
            {
                // With no PID, the file's parent in the relation table is the B00 value itself.
                ParentID = b00;
            }
            // newid() gives the relation row its own ID from the database, separate from the
            // file's recordID.
            string sql1 = "INSERT INTO DeptAndPersonFile_Relation([RecordID],[FRecID],ParentFRecID) VALUES(newid(),'{0}','{1}')";
            string sqlAdd1 = string.Format(sql1, recordID, SqlValue(ParentID));
            DataSource.ExecuteNonQuery(sqlAdd1);

            return isSuccess;


        }
        /// <summary>
        /// 确定存储空间总大小是否超出，服务器中的配置文件配置的大小，文件大小必须小于该值
        /// </summary>
        /// <param name="dataType"></param>
        /// <param name="lengthbit"></param>
        /// <param name="b00"></param>
        /// <returns></returns>
        public bool CheckSumSize(string dataType, double lengthbit, string b00, string danweiSize, string gerenSize)
        {
            // Empty or missing config values fall back to 5 for unit files and 1 for personal
            // files.
            if (danweiSize == "" || danweiSize == null)
            {
                danweiSize = "5";
            }
            if (gerenSize == "" || gerenSize == null)
            {
                gerenSize = "1";
            }
            double danweiSizeDouble = Convert.ToDouble(danweiSize);
            double gerenSizeDouble = Convert.ToDouble(gerenSize);
            bool returnbool = true;
            DataTable dt = new DataTable();
            // The sum covers every row with this FID regardless of DataType.
            string sql = "select SUM(FileSize) from DeptAndPersonFile where FID='" + SqlValue(b00) + "'";
            dt = DataSource.ExecuteQuery(sql);
            //当前总大小
            string tempSize = dt.Rows[0][0] +"";
            // A SUM over no rows yields a database null, which the "" concatenation turns into an
            // empty string and then into 0.
            if(tempSize=="" || tempSize==null)
            {
                tempSize = "0";
            }
            double beforeSize = Convert.ToDouble(tempSize);
            //总共大小和当前上传文件的大小
            double totalsize = beforeSize + lengthbit;

            if (dataType == "1")
            {
                // Sizes are in KB, so the limit is the configured number times 1048576 KB. With
                // gerenSize "1", a stored 1048000 KB plus a 1000 KB upload totals 1049000 and is
                // rejected, while a total of exactly 1048576 still passes.
                if (totalsize > 1048576 * gerenSizeDouble)
                    returnbool = false;
            }
            else
            {
                if (totalsize > 1048576 * danweiSizeDouble)
                    returnbool = false;
            }

            return returnbool;
        }

        /// <summary>
        /// 转义字符串中的单引号，用于拼接SQL语句
        /// </summary>
        private static string SqlValue(string value)
        {
            // Doubles single quotes so a value stays inside its quoted SQL literal: "it's" becomes
            // "it''s", and null becomes "".
            return (value ?? "").Replace("'", "''");
        }
    }
}
