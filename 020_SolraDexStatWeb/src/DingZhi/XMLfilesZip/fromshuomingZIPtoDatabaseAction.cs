/*
 * Receives an uploaded zip of report-description XML files and loads its template export
 * definitions into the database. Execute checks the system number, calls ProcessZip, and turns the
 * shared result field into a forward; only the exact text 接收成功 counts as success. ProcessZip saves
 * the upload under TemplateZIPPath after clearing that folder's subdirectories, then UnZipFile
 * extracts it into a folder named after the archive. In one transaction, all
 * Stat_RptTemplatesExpDfn rows are replaced with those from the matching XML file. Failures return
 * as exceptions tagged through Exception.Data with an extra message or the table name.
 */
namespace SolraDex.Stat.Web.DingZhi.XMLfilesZip
{
    using System;
    using System.IO;
    using System.Data;
    using System.Web;
    using SolraDex.ezWeb.Action;
    using SolraDex.ezWeb.Controller;
    using SolraDex.Stat.Data;
    using NVelocity.Context;
    using System.Collections;
    using System.Data.SqlClient;
    using System.Text.RegularExpressions;
    using SolraDex.Stat.Web.Util;
    class fromshuomingZIPtoDatabaseAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Set by Execute and ProcessZip, then read back by Execute to choose the forward and the
        /// message shown.
        /// </summary>
        string result;
        int systemID;
        string nodeID;
        string cid ;

        public fromshuomingZIPtoDatabaseAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string success = "success";
            result = "开始接收报表说明";
            string systemID_ = new SysUtil().SystemID;
            nodeID = new SysUtil().NodeID;
            systemID = Convert.ToInt32(systemID_);
            // Convert.ToInt32 turns a null system id into 0, which takes this branch; non-numeric
            // text throws before reaching it.
            if (systemID == 0)
            {
                result = "系统号不对，请联系开发人员";
            }
            else
            {
                try
                {
                    ProcessZip(request, systemID);
                }
                catch (Exception ex)
                {
                    result = "执行过程中出现异常";
                    string errStr = ex.Message;
                    // ProcessZip attaches errMessage when saving the upload fails, adding a hint
                    // about the configured path.
                    if (ex.Data["errMessage"] + "" != "")
                    {
                        errStr += ex.Data["errMessage"];
                    }
                    // Line breaks become ^ so the message is a single line before it is logged.
                    errStr = Regex.Replace(errStr, "\\r\\n", "^");

                    result = result + ex.Data["tablename"] + errStr;

                    SysUtil.log(result);


                    string parrent = "[^\\u4e00-\\u9fa5A-Za-z]";
                    result = Regex.Replace(result, parrent, "");
                }
                // Anything other than the exact success text fails. Messages carrying the
                // exception prefix go under exception, and all others go under error.
                if (result != "接收成功")
                {
                    success = "failed";
                    if (result.IndexOf("执行过程中出现异常") != -1)//如果数据问题，打印报错信息
                    {
                        form.Ctx.Put("exception", result);
                    }
                    else
                    {
                        form.Ctx.Put("error", result);
                    }
                }
                else
                {
                    success = "success";
                }
            }
            form.Ctx.Put("result", result);
            return mapping.FindForward(success);
        }

        public void ProcessZip(HttpRequest r, int systemID)
        {
            // With no uploaded file, a message is set and the method returns normally, so Execute
            // reports an error rather than an exception.
            if (r.Files.Count < 1)
            {
                result = "报表说明中没有文件";
            }
            else
            {
                HttpPostedFile file = r.Files[0];
                string filePathName = file.FileName;
                // Only the part after the last \ or / is kept, since the posted name can include a
                // client-side path.
                string[] splitStr = filePathName.Split(new char[] { '\\', '/' });
                string fileName = splitStr[splitStr.Length - 1];
                string filePath = System.IO.Path.Combine(StatWebConstant.Instance.TemplateZIPPath, fileName);//路径拼接

                if (File.Exists(filePath))
                {
                    File.Delete(filePath);//删除存在的文件
                }

                // Every subdirectory of the upload folder is deleted recursively, removing earlier
                // extraction folders before this archive is unpacked.
                string[] dirs = System.IO.Directory.GetDirectories(StatWebConstant.Instance.TemplateZIPPath);
                if (dirs.Length != 0)
                {
                    for (int i = 0; i < dirs.Length; i++)
                    {
                        string s = dirs[i];
                        System.IO.Directory.Delete(s, true);
                    }
                }

                /*保存zip文件*/
                try
                {
                    r.Files[0].SaveAs(filePath);
                }
                catch (Exception ex)
                {
                    ex.Data["errMessage"] = "在stat/config下的配置文件中的虚拟路径在硬盘中无法找到，请检查该路径！";
                    throw ex;
                }
                            

                int sign = 0;
                // The check is case-sensitive, so a name ending in .ZIP is deleted and rejected.
                if (!filePath.EndsWith(".zip"))
                {
                    File.Delete(filePath);
                    result = "报表说明格式错误，只能接收.zip后缀的文件";//提示格式错误
                }
                else
                {
                    // Every occurrence of .zip in the path is removed, e.g. ...\pkg.zip extracts
                    // into ...\pkg.
                    string fileOut = filePath.Replace(".zip", ""); //解压文件夹
                    /*解压压缩包*/
                    UnZipFile(filePath, fileOut);

                    DirectoryInfo storage = new DirectoryInfo(fileOut);
                    // Only top-level XML files are listed, but UnZipFile flattens entries, so
                    // files from subfolders of the archive also land here.
                    FileInfo[] FileInfos = storage.GetFiles("*.xml", SearchOption.TopDirectoryOnly);//取出解压文件夹下的所有xml文件信息
                    ArrayList arraylist = new ArrayList();
                    ArrayList rightFile = new ArrayList();

                    for (int i = 0; i < FileInfos.Length; i++)
                    {
                        arraylist.Add(FileInfos[i].Name.ToLower());//取出xml文件名称，小写后保存到arraylist中
                    }
                    // Names are lowercased and reversed from the order GetFiles returned, then
                    // mapped back to full paths; stat_rptpostil_files.xml is left out of
                    // rightFile.
                    arraylist.Reverse();  //倒序排列文件名

                    for (int k = 0; k < arraylist.Count; k++)//按arraylist顺序取出文件全路径
                    {
                        for (int p = 0; p < FileInfos.Length; p++)
                        {
                            if (arraylist[k].ToString() == FileInfos[p].Name.ToLower())
                            {
                                if (arraylist[k].ToString() == "stat_rptpostil_files.xml")
                                {
                                    sign = p;
                                    break;
                                }
                                rightFile.Add(FileInfos[p].FullName); //取出文件全路径
                                break;
                            }
                        }
                    }
                    SqlConnection cn = DataSource.getConnection();
                    SqlCommand cmd;
                    SqlTransaction tran;
                    cmd = cn.CreateCommand();
                    // One transaction covers the delete and all inserts, so a failure part way
                    // through leaves the table unchanged.
                    tran = cn.BeginTransaction();
                    cmd.Connection = cn;
                    cmd.Transaction = tran;
                    string tablename = String.Empty;
                    try
                    {
                        for (int i = 0; i < rightFile.Count; i++)
                        {
                            string fileOO = rightFile[i].ToString();
                            string[] sTemp = fileOO.Split(new char[] { Path.DirectorySeparatorChar });
                            tablename = sTemp[sTemp.Length - 1].Replace(".xml", "");
                            // Only the file named stat_rpttemplatesexpdfn, compared
                            // case-insensitively, changes data; other listed files are passed
                            // over.
                            if (tablename.ToLower() == "stat_rpttemplatesexpdfn") //删除Stat_RptTemplatesExpDfn下数据，重新向此表中按读取xml数据，否者主键冲突
                            {
                                string sqlStr1 = "delete  FROM Stat_RptTemplatesExpDfn ";
                                cmd.CommandText = sqlStr1;
                                cmd.ExecuteNonQuery();

                                string filePath2 = fileOO;
                                DataSet ds1 = new DataSet();
                                // ReadSchema applies the schema embedded in the XML. Only the
                                // first table is used, and its columns 0 to 10 are bound by
                                // position to @p0 to @p10 as strings.
                                ds1.ReadXml(filePath2, XmlReadMode.ReadSchema);
                                if (ds1.Tables.Count > 0)
                                {
                                    foreach (DataRow dr in ds1.Tables[0].Rows)
                                    {
                                        string sqlStr2 = @"INSERT INTO stat_rpttemplatesexpdfn(tid,orderid,NAME,description,stylefile,startrow,totalrowid,totalcolid,countcol,flag,datasrc)
                                                        VALUES(@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10)";
                                        cmd.CommandText = sqlStr2;
                                        cmd.Parameters.Clear();
                                        for (int c = 0; c <= 10; c++)
                                        {
                                            cmd.Parameters.AddWithValue("@p" + c, dr[c].ToString());
                                        }
                                        cmd.ExecuteNonQuery();
                                    }
                                }
                            }
                        }
                        tran.Commit();
                    }
                    catch (Exception e)
                    {
                        // The table being processed is recorded in Data so Execute can include it
                        // in the message; then the transaction is rolled back.
                        if (tablename != "")
                        {
                            e.Data["tablename"] = tablename;
                        }
                        tran.Rollback();
                        throw e;
                    }
                    finally
                    {
                        cn.Close();
                    }
                    // Success is set only after the commit; any exception skips this line.
                    result = "接收成功";
                }
            }
        }
        public void UnZipFile(string ZipFile, string UnZipFilePath)
        {
            // A missing archive is ignored silently, leaving nothing to list.
            if (File.Exists(ZipFile))
            { //判断要解压的文件是否存在
                if (!Directory.Exists(UnZipFilePath)) //如果不存在就Create
                    SolraDex.BAP.Util.FileUtil.CreateDirectory(UnZipFilePath);
                ICSharpCode.SharpZipLib.Zip.ZipInputStream s = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(File.OpenRead(ZipFile));
                ICSharpCode.SharpZipLib.Zip.ZipEntry theEntry;
                while ((theEntry = s.GetNextEntry()) != null)
                {
                    // Path.GetFileName drops folders inside the archive. Directory entries give an
                    // empty name and are skipped, and same-named files from different folders
                    // overwrite each other.
                    string fileName = Path.GetFileName(theEntry.Name);

                    if (fileName != String.Empty)//创建指定的文件到指定的路径
                    {
                        string filePath = UnZipFilePath + "\\" + fileName;
                        FileStream streamWriter = File.Create(filePath);
                        // Entry data is copied in 2048-byte chunks until Read returns 0 at the end
                        // of the entry.
                        int size = 2048;
                        byte[] data = new byte[2048];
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
        }
    }
}
